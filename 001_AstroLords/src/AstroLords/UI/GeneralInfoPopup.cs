/*
 * Shows a general info popup with a title, a description, an optional icon, an optional count line
 * and optional buy buttons. Every public helper ends in the seven-argument Show. That method opens
 * the prefab and picks the description label by whether any icon is given. It resolves the icon's
 * atlas by checking which atlas holds the sprite, then toggles the count label and the buy
 * buttons. The end-of-fight helpers pass localized texts with a fixed sprite name, while
 * ShowEnergy and ShowShells can add a count read from the base currently shown.
 */
using System;
using AstroLords.Buildings.View;
using AstroLords.Player;
using Assets.Scripts.AstroLords.Config;
using UnityEngine;
using AstroLords.Domain;

namespace AstroLords.UI
{
    public class GeneralInfoPopup : PopupNoParameters
    {
        [SerializeField] private UILabel _title;
        [SerializeField] private UILabel _description;
		[SerializeField] private UILabel _description2;
        [SerializeField] private UIDraggablePanel _descriptionDraggable;
		[SerializeField] private UIDraggablePanel _descriptionDraggable2;
        [SerializeField] private UISprite _ico;
        [SerializeField] private UISprite _skillIco;
        [SerializeField] private UILabel _countablesLabel;
        [SerializeField] private GameObject _buyButtons;

        /// <summary>
        /// With showCountOnBase the count reads free energy over generation, so 40 and 100 give "40
        /// / 100"; without it no count line appears.
        /// </summary>
        public static void ShowEnergy(bool showCountOnBase)
        {
            Show(AstroLordsLocalization.getValue("ENERGY_TITLE"), AstroLordsLocalization.getValue("ENERGY_DESCRIPTION"),
                AtlasManager.GetEntityPicName(EntityType.Energy), string.Empty,
                showCountOnBase ? BaseView2.ShownBase.FreeEnergy + " / " + BaseView2.ShownBase.EnergyGeneration : string.Empty, false, false);
        }

        /// <summary>
        /// The count is shells on the shown base over its shell storage capacity, for example
        /// "3/5", and this helper turns the buy buttons on.
        /// </summary>
        public static void ShowShells(bool showCountOnBase)
        {
            Show(AstroLordsLocalization.getValue("SHELLS_TITLE"), AstroLordsLocalization.getValue("SHELLS_DESCRIPTION"),
                    AtlasManager.GetEntityCategoryPicName(EntityCategory.Shell),
                    string.Empty,
                    showCountOnBase ? (BaseView2.ShownPlayer.EntitiesCountByCategoryOnBase(EntityCategory.Shell, BaseView2.ShownBaseId) + "/" + BaseView2.ShownBase.GetStorageCapacity(EntityCategory.Shell)) : string.Empty, 
                    true, false);
        }

        public static void ShowKillsCount()
        {
            Show(AstroLordsLocalization.getValue("END_FIGHT_KILLS_COUNT_TITLE"), 
                AstroLordsLocalization.getValue("END_FIGHT_KILLS_COUNT_DESCRIPTION"), 
                "frag");
        }

        public static void ShowDeathesCount()
        {
            Show(AstroLordsLocalization.getValue("END_FIGHT_DEATH_COUNT_TITLE"),
                AstroLordsLocalization.getValue("END_FIGHT_DEATH_COUNT_DESCRIPTION"), 
                "death");
        }

        public static void ShowExperianceInfo()
        {
            Show(AstroLordsLocalization.getValue("END_FIGHT_EXPERIANCE_TITLE"),
                AstroLordsLocalization.getValue("END_FIGHT_EXPERIANCE_DESCRIPTION"), 
                "icon_star_big");
        }

        public static void ShowRewardInfo()
        {
            Show(AstroLordsLocalization.getValue("END_FIGHT_REWARD_TITLE"),
                AstroLordsLocalization.getValue("END_FIGHT_REWARD_DESCRIPTION"), 
                "credit_ico");
        }

         public static void ShowTropheysCount()
        {
            Show(AstroLordsLocalization.getValue("END_FIGHT_TROPHY_TITLE"),
                AstroLordsLocalization.getValue("END_FIGHT_TROPHY_DESCRIPTION"), 
                "trophey");
        }
        public static void ShowEarnedMicrochipsCount()
        {
            Show(AstroLordsLocalization.getValue("END_FIGHT_EARNED_MICROCHIPS_TITLE"),
                AstroLordsLocalization.getValue("END_FIGHT_EARNED_MICROCHIPS_DESCRIPTION"), 
                AtlasManager.GetEntityPicName(EntityType.Microchip));
        }

        public static void ShowEarnedMineralsCount()
        {
            Show(AstroLordsLocalization.getValue("END_FIGHT_EARNED_MINERALS_TITLE"),
                AstroLordsLocalization.getValue("END_FIGHT_EARNED_MINERALS_DESCRIPTION"), 
                AtlasManager.GetEntityPicName(EntityType.Minerals));
        }

        public static void ShowEarnedCreditsCount()
        {
            Show(AstroLordsLocalization.getValue("END_FIGHT_EARNED_CREDITS_TITLE"),
                AstroLordsLocalization.getValue("END_FIGHT_EARNED_CREDITS_DESCRIPTION"), 
                AtlasManager.GetEntityPicName(EntityType.Credits));
        }

        public static void ShowEarnedTritiumCount()
        {
            Show(AstroLordsLocalization.getValue("END_FIGHT_EARNED_TRITIUM_TITLE"),
                AstroLordsLocalization.getValue("END_FIGHT_EARNED_TRITIUM_DESCRIPTION"),
                AtlasManager.GetEntityPicName(EntityType.Tritium));
        }

        public static void ShowLostMinibotsCount()
        {
            Show(AstroLordsLocalization.getValue("END_FIGHT_LOST_MINIBOTS_TITLE"),
                AstroLordsLocalization.getValue("END_FIGHT_LOST_MINIBOTS_DESCRIPTION"), 
                "minibot_icon_big");
        }

        /// <summary>
        /// Short form used by the end-of-fight helpers: the sprite goes to the main icon, with no
        /// count and no buy buttons.
        /// </summary>
        public static void Show(string title, string description, string spriteName)
        {
            Show(title, description, spriteName, string.Empty, string.Empty, false, false);
        }

        /// <summary>
        /// Sends the sprite to the skill icon instead of the main icon.
        /// </summary>
        public static void ShowSkill(string title, string description, string spriteName)
        {
            Show(title, description, string.Empty, spriteName, string.Empty, false, false);
        }

        /// <summary>
        /// Shows a science entry with its localized title, the description of its shown level
        /// config, and its picture as a skill icon.
        /// </summary>
        public static void ShowScienceInfo(ScienceInfo scienceInfo)
        {
            Show(scienceInfo.getLocalizedTitle, scienceInfo.showedCurrentLevelConfig.levelDescription, string.Empty, scienceInfo.getLocalizedPictureName, string.Empty, false, false);
        }

        /// <summary>
        /// The popup instance comes from PopUpController, and every field write below targets that
        /// new instance.
        /// </summary>
        public static void Show(string title, string description, string spriteName, string skillAtlasSpriteName, string count, bool isBuyButtonsEnable, bool showMainAdvisor)
        {
            var i = PopUpController.Instance.showPopUp("General/GeneralInfoPopup").GetComponent<GeneralInfoPopup>();
            i._title.text = title;

            // The description sits beside an icon when either sprite name is set; with no icon it
            // moves to _description2, and if that label is missing no description is shown.
            bool showIconSprite = !string.IsNullOrEmpty(spriteName) || !string.IsNullOrEmpty(skillAtlasSpriteName);
			if ( !showIconSprite )
			{
                i._description.gameObject.SetActive(false);
                if (i._description2 != null) {
                    i._description2.text = description;
                    i._description2.gameObject.SetActive(true);
                }
			}
			else {
            	i._description.text = description;
                i._description.gameObject.SetActive(true);
                if (i._description2 != null) {
                    i._description2.gameObject.SetActive(false);
                }
			}
			
			// Both scroll panels are reset so a reused popup does not open scrolled.
			if (i._descriptionDraggable != null) {
				i._descriptionDraggable.ResetPosition();
			}
			if (i._descriptionDraggable2 != null) {
				i._descriptionDraggable2.ResetPosition();
			}
            
            // The count row starts hidden and is shown again below only for a non-empty count.
            i._countablesLabel.transform.parent.gameObject.SetActive(false);
            // A main sprite name wins over a skill sprite: the main icon is shown and the skill
            // icon hidden, and only without a main sprite can the skill icon appear.
            if (string.IsNullOrEmpty(spriteName))
            {
                i._ico.gameObject.SetActive(false);
                if (i._skillIco != null)
                {
                    if (string.IsNullOrEmpty(skillAtlasSpriteName))
                    {
                        i._skillIco.gameObject.SetActive(false);
                    }
                    else
                    {
                        i._skillIco.spriteName = skillAtlasSpriteName;
                        i._skillIco.gameObject.SetActive(true);
                        i._skillIco.MakePixelPerfect();
                    }
                }
            }
            else
            {
                if (i._skillIco != null)
                {
                    i._skillIco.gameObject.SetActive(false);
                }
                
                string atlasName; 
                // The atlas is chosen by probing: on mobile UI, MobileAtlas if it holds the
                // sprite, else MobileIconsAtlas; otherwise HangarAtlas if it holds it, else
                // MainGUIAtlas, which is not checked.
                if (AppGlobalVariables.MobileUI) {
                    if(AtlasManager.GetAtlasByName("MobileAtlas").GetSprite(spriteName) != null) {
                        atlasName = "MobileAtlas";
                    }else{
                        atlasName = "MobileIconsAtlas";
                    }
                }
                else { 
                    if (AtlasManager.GetAtlasByName("HangarAtlas").GetSprite(spriteName) != null)
                    {
                        atlasName = "HangarAtlas";
                    }
                    else
                    {
                        atlasName = "MainGUIAtlas";
                    }
                }
                UIAtlas atlas = AtlasManager.GetAtlasByName(atlasName); 
                i._ico.atlas        = atlas;
                i._ico.spriteName   = spriteName;
                i._ico.gameObject.SetActive(true);
                i._ico.gameObject.SetActive(true);
                i._ico.MakePixelPerfect();
                // After MakePixelPerfect sets the sprite's native size, its scale is clamped
                // against 150 by 150.
                NGUIUtils.ClampSpriteScaleRelatively(i._ico, 150, 150);
            }
            
            if (!String.IsNullOrEmpty(count))
            {
                i._countablesLabel.text = count;
                i._countablesLabel.transform.parent.gameObject.SetActive(true);
            }
            else
            {
                i._countablesLabel.transform.parent.gameObject.SetActive(false);
            }

            // The scale is reset to one and the buy buttons follow the flag.
            i.transform.localScale = Vector3.one;
            i._buyButtons.SetActive(isBuyButtonsEnable);
        }

        /// <summary>
        /// Shows text only, with true as the last argument: no icon, no count and no buy buttons.
        /// </summary>
        public static void ShowWithMainAdvisor(string title, string description)
        {
            Show(title, description, string.Empty, string.Empty, string.Empty, false, true);
        }

        public void Close()
        {
            PopUpController.Instance.closePopup();
        }

        private void OpenShop()
        {
            PopUpController.Instance.closePopup();
            AstroLords.Shop.ShopView2.Show();
        }

        private void OpenMarket()
        {
            // Closes this popup before opening the market through BuildingPopup.
            PopUpController.Instance.closePopup();
            BuildingPopup.OpenMarket();
        }
    }
}
