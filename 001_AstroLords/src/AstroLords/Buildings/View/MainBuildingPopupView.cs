/*
 * Builds the text of a popup for the main building of the base that Player.BaseView2 currently
 * shows: income, storage fill, buffs, production per tab, energy and asteroid details. OnEnable
 * does nearly all the work in one pass. It reads ShownBase and ShownPlayer, writes every assigned
 * label and slider, and calls helpers that sum conveyor output or ordered counts over the base's
 * buildings. Buff texts come from a Buff built on a predicate path, with the player's buff
 * multipliers and additions summed against it. While the popup is open, Update refreshes only the
 * lifetime label. OnEnable subscribes the extend-lifetime click handler and OnDisable removes it,
 * so the two must stay paired.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Assets.Scripts.AstroLords.Config;
using Assets.Scripts.Base.Logic;
using Assets.Scripts.Clean.Configuration;
using AstroLords.Base;
using AstroLords.Base.Buildings;
using AstroLords.Buffs;
using UnityEngine;
using AstroLords.News;
using AstroLords.Shared;
using AstroLords.Services;
using AstroLords.UI;

namespace AstroLords.Buildings.View
{
    /// <summary>
    /// Most writers null-check their serialized reference before using it, so a prefab can leave
    /// the labels it does not show unassigned.
    /// </summary>
    public class MainBuildingPopupView : MonoBehaviour
    {
        /// <summary>
        /// Shown only when the viewed base belongs to the player and BasesService reports spies on
        /// the current base.
        /// </summary>
        [SerializeField] private GameObject _enemySpiesDetected;

        #region Resources

        [SerializeField]
        private UILabel _labelIncomeMining;

        /// <summary>
        /// Despite the income grouping, UpdateOrdersCount fills this label with the summed ordered
        /// count of assigned People conveyors, not with an hourly rate. The weapons and minibots
        /// labels below are filled the same way.
        /// </summary>
        [SerializeField] private UILabel _labelIncomeWorkers;

        [SerializeField] private UILabel _labelIncomeWeapons;

        [SerializeField] private UILabel _labelIncomeMinibots;

        [SerializeField] private UILabel _labelIncomePower;

        [SerializeField] private UILabel _labelIncomeScience;

        #endregion

        #region Склад

        /// <summary>
        /// Storage labels show "count/capacity" for the shown base. The matching sliders below show
        /// count divided by capacity and turn red when the category is over its limit.
        /// </summary>
        [SerializeField]
        private UILabel _labelStorageCrystals;

        [SerializeField] private UILabel _labelStoragePeople;
        [SerializeField] private UILabel _labelStorageWeapons;
        [SerializeField] private UILabel _labelStorageMinibots;
        [SerializeField] private UILabel _labelStorageMicrochips;

        [SerializeField] private UISlider _progressBarStorageCrystals;
        [SerializeField] private UISlider _progressBarStoragePeople;
        [SerializeField] private UISlider _progressBarStorageWeapons;
        [SerializeField] private UISlider _progressBarStorageMinibots;
        [SerializeField] private UISlider _progressBarStorageMicrochips;

        #endregion

        #region Бафы бонус

        /// <summary>
        /// GetBuffsSummingText fills these labels. FillBuffsOnMainPage then hides most of them when
        /// their text is exactly "+0%".
        /// </summary>
        [SerializeField] private UILabel _labelBuffIncomeMining;
        [SerializeField] private UILabel _labelBuffIncomeWorkers;
        [SerializeField] private UILabel _labelBuffIncomeWeapons;
        [SerializeField] private UILabel _labelBuffIncomeMinibots;
        [SerializeField] private UILabel _labelBuffIncomePower;
        [SerializeField] private UILabel _labelBuffIncomeScience;
        [SerializeField] private UILabel _labelBuffResourceCapacity;

        #endregion

        #region Кибы

        [SerializeField]
        private UILabel _labelCyborgsTabProduction;

        [SerializeField] private UILabel _labelCyborgsTabStoring;

        #endregion

        #region Science

        [SerializeField]
        private UILabel _labelScienceTabProduction;

        #endregion

        #region Кристалы

        [SerializeField]
        private UILabel _labelCrystalsTabProduction;

        [SerializeField] private UILabel _labelCrystalsTabStorage;

        #endregion

        #region Энергия

        [SerializeField]
        private UILabel _labelGenerationEnergy;

        [SerializeField] private UILabel _labelConsumptionEnergy;

        #endregion

        #region Оружие

        [SerializeField]
        private UILabel _labelWeaponTabProduction;

        [SerializeField] private UILabel _labelWeaponTabStorage;

        #endregion

        #region Наноботы

        [SerializeField]
        private UILabel _labelMinibotsTabProduction;

        [SerializeField] private UILabel _labelMinibotsTabStoragingMinibots;
        [SerializeField] private UILabel _labelMinibotsTabStoragingMicrochips;

        #endregion

        [SerializeField] private UIEventListener _improvementsButton;

        [SerializeField] private MainBuildingPanel _panelCurrentMainBuilding;

        [SerializeField] private UILabel _labelLifeTime;
        [SerializeField] private UIEventListener _btnExtendLifetime;
        [SerializeField] private GameObject _btnChangeModel;
        [SerializeField] private UISprite _asteroidIcon;

        [SerializeField] private UILabel _asteroidTypeName;
        [SerializeField] private UILabel _asteroidTypeInfo;

        [SerializeField] private UILabel _labelEnergyProduction;
        [SerializeField] private UILabel _labelScienceProduction;
        /// <summary>
        /// ShowPanel fills these "2" labels with level-based maximums from
        /// MainBuildingUpgradeLevelView.CalcMainBuildingParameters, not with the live capacities
        /// that GetStorageCapacity gives the storage labels above.
        /// </summary>
        [SerializeField] private UILabel _labelStoragePeople2;
        [SerializeField] private UILabel _labelStorageCrystals2;
        [SerializeField] private UILabel _labelStorageMinibots2;
        [SerializeField] private UILabel _labelStorageMicrochips2;
        [SerializeField] private UILabel _labelStorageShells;

        [SerializeField] private UILabel _asteroidNameLabel;
        [SerializeField] private UIInput _asteroidInput;

        [SerializeField] private MainBuildingUpgradeLevelView _levelView;

        /// <summary>
        /// Rebuilds all content from the currently shown base each time the popup becomes active.
        /// Apart from the lifetime label handled in Update, values stay as written until the next
        /// enable.
        /// </summary>
        private void OnEnable()
        {
            // For an alien player nothing is written and the click handler is not added. The
            // removal in OnDisable then leaves the delegate unchanged, because removing a handler
            // that was never added has no effect.
            if (Player.BaseView2.ShownPlayer.IsAlien)
            {
                return;
            }

            if (_enemySpiesDetected != null)
            {
                _enemySpiesDetected.SetActive(Player.BaseView2.IsPlayersBase &&
                                              BaseService<BasesService>.instance.isCurrentBaseContainsSpies);
            }

            // ShowPanel also refreshes the asteroid name and the asteroid selection panel. It
            // writes nothing when the base has no main building.
            ShowLevelView();
            ShowPanel();

            if (_improvementsButton != null)
            {
                // Ownership is decided by comparing player names, so the button shows only on the
                // current player's own view.
                _improvementsButton.gameObject.SetActive(Player.BaseView2.ShownPlayer.Name ==
                                                         Player.PlayerModel.CurrPlayer.Name);
            }

            UpdateOrdersCount();

            #region Resources

            if (_labelIncomeMining != null)
            {
                // Income is followed by a localized per-hour suffix, producing text such as "120 /
                // " plus the CURRENTBUILDING_HOUR string.
                var income = Player.BaseView2.ShownBase.MineralsIncomePerHour;
                _labelIncomeMining.text = income.ToString();
                _labelIncomeMining.text += " / " + AstroLordsLocalization.getValue("CURRENTBUILDING_HOUR");
            }

            #region FreeEnergy/EnergyGenerationByHour

            if (_labelIncomePower != null)
            {
                // The colour tags are NGUI markup, and "[-]" ends a colour. With FreeEnergy 12,
                // generation 40 and consumption 28, the text is "12 / 40 (28)" with only the 28 in
                // blue. With FreeEnergy 0 or below, the whole text is wrapped in red.
                if (Player.BaseView2.ShownBase.FreeEnergy > 0)
                {
                    _labelIncomePower.text = Player.BaseView2.ShownBase.FreeEnergy + " / " +
                                             Player.BaseView2.ShownBase.EnergyGeneration + " ([5555FF]" +
                                             Player.BaseView2.ShownBase.EnergyConsumption + "[-])";
                }
                else
                {
                    _labelIncomePower.text = "[FF0000]" + Player.BaseView2.ShownBase.FreeEnergy + " / " +
                                              Player.BaseView2.ShownBase.EnergyGeneration + " (" +
                                              Player.BaseView2.ShownBase.EnergyConsumption + ")[-]";
                }
            }

            #endregion

            #region Science/ScienceGenerationBy hour

            if (_labelIncomeScience != null)
            {
                _labelIncomeScience.text = string.Format("{0} / {1}", Player.BaseView2.ShownBase.ScienceGeneration.ToString(),
                    AstroLordsLocalization.getValue("CURRENTBUILDING_HOUR"));
            }

            #endregion

            #endregion

            #region Storages

            // Counts are read once here and reused by the labels, sliders and weapons tab below,
            // so all of them show the same snapshot.
            var resourcesCount = Player.BaseView2.ShownBase.EntitiesCountByCategoryOnBase(EntityCategory.Resource);
            var peopleCount = Player.BaseView2.ShownBase.EntitiesCountByCategoryOnBase(EntityCategory.People);
            var shellsCount = Player.BaseView2.ShownBase.EntitiesCountByCategoryOnBase(EntityCategory.Shell);
            var minibotsCount = Player.BaseView2.ShownBase.EntitiesCountByCategoryOnBase(EntityCategory.Minibot);
            var microchipsCount = Player.BaseView2.ShownBase.EntitiesCountByCategoryOnBase(EntityCategory.Microchip);

            if (_labelStorageCrystals != null)
            {
                _labelStorageCrystals.text = resourcesCount + "/" +
                                             Player.BaseView2.ShownBase
                                                 .GetStorageCapacity(EntityCategory.Resource);
            }

            if (_labelStoragePeople != null)
            {
                _labelStoragePeople.text = peopleCount + "/" +
                                           Player.BaseView2.ShownBase.GetStorageCapacity(EntityCategory.People);
            }

            if (_labelCyborgsTabStoring != null)
            {
                _labelCyborgsTabStoring.text = peopleCount + "/" +
                                               Player.BaseView2.ShownBase.GetStorageCapacity(EntityCategory.People);
            }

            if (_labelStorageWeapons != null)
            {
                _labelStorageWeapons.text = shellsCount + "/" +
                                            Player.BaseView2.ShownBase.GetStorageCapacity(EntityCategory.Shell);
            }

            if (_labelStorageMinibots != null)
            {
                _labelStorageMinibots.text = minibotsCount + "/" +
                                             Player.BaseView2.ShownBase.GetStorageCapacity(EntityCategory.Minibot);
            }

            if (_labelStorageMicrochips != null)
            {
                _labelStorageMicrochips.text = microchipsCount + "/" +
                                               Player.BaseView2.ShownBase
                                                   .GetStorageCapacity(EntityCategory.Microchip);
            }

            if (_progressBarStoragePeople != null)
            {
                // Red marks an over-limit category; otherwise the bar uses RGB (0, 140, 190).
                _progressBarStoragePeople.foreground.GetComponent<UISprite>().color = Player.BaseView2.ShownBase.IsOverlimit(EntityCategory.People) 
                    ? Color.red 
                    : new Color(0, 140 / 255f, 190 / 255f);

                // Casting to float avoids integer division. For example, 150 people with capacity
                // 200 gives 0.75 rather than 0.
                _progressBarStoragePeople.sliderValue = (float) peopleCount /
                                                        Player.BaseView2.ShownBase.GetStorageCapacity(
                                                            EntityCategory.People);
            }

            if (_progressBarStorageCrystals != null)
            {
                _progressBarStorageCrystals.foreground.GetComponent<UISprite>().color = Player.BaseView2.ShownBase.IsOverlimit(EntityCategory.Resource) 
                    ? Color.red 
                    : new Color(0, 140 / 255f, 190 / 255f);

                _progressBarStorageCrystals.sliderValue = (float) resourcesCount /
                                                          Player.BaseView2.ShownBase.GetStorageCapacity(
                                                              EntityCategory.Resource);
            }

            if (_progressBarStorageWeapons != null)
            {
                _progressBarStorageWeapons.foreground.GetComponent<UISprite>().color = Player.BaseView2.ShownBase.IsOverlimit(EntityCategory.Shell) 
                    ? Color.red 
                    : new Color(0, 140 / 255f, 190 / 255f);

                _progressBarStorageWeapons.sliderValue = (float) shellsCount /
                                                         Player.BaseView2.ShownBase.GetStorageCapacity(
                                                             EntityCategory.Shell);
            }

            if (_progressBarStorageMinibots != null)
            {
                _progressBarStorageMinibots.foreground.GetComponent<UISprite>().color = Player.BaseView2.ShownBase.IsOverlimit(EntityCategory.Minibot) 
                    ? Color.red 
                    : new Color(0, 140 / 255f, 190 / 255f);

                _progressBarStorageMinibots.sliderValue = (float) minibotsCount /
                                                          Player.BaseView2.ShownBase.GetStorageCapacity(
                                                              EntityCategory.Minibot);
            }

            if (_progressBarStorageMicrochips != null)
            {
                _progressBarStorageMicrochips.foreground.GetComponent<UISprite>().color = Player.BaseView2.ShownBase.IsOverlimit(EntityCategory.Microchip) 
                    ? Color.red 
                    : new Color(0, 140 / 255f, 190 / 255f);

                _progressBarStorageMicrochips.sliderValue = (float) microchipsCount /
                                                            Player.BaseView2.ShownBase.GetStorageCapacity(
                                                                EntityCategory.Microchip);
            }

            #endregion

            // The crystals tab shows MineralsIncomePerHour and the Resource storage, with red text
            // when over the limit.
            CalculateCrystalsTabProduction();
            CalculateCrystalsTabStorage();

            if (_labelCyborgsTabProduction != null)
            {
                // The hourly rate from running conveyors is rounded to the nearest whole number
                // for display.
                int revenueInHourPeople = Mathf.RoundToInt(
                    GetTotalProductionByCategory(new List<EntityCategory> {EntityCategory.People}));
                _labelCyborgsTabProduction.text = revenueInHourPeople.ToString();
            }

            if (_labelScienceTabProduction != null)
            {
                // This tab reads the player's research point generation, while the resources
                // section above reads the base's ScienceGeneration.
                _labelScienceTabProduction.text = string.Format("{0} / {1}",
                    Player.BaseView2.ShownPlayer.ResearchPoinsGeneration.ToString(),
                    AstroLordsLocalization.getValue("CURRENTBUILDING_HOUR"));
            }

            if (_labelWeaponTabProduction != null)
            {
                int revenueInHourShells =
                    Mathf.RoundToInt(GetTotalProductionByCategory(new List<EntityCategory> {EntityCategory.Shell}));
                _labelWeaponTabProduction.text = revenueInHourShells.ToString();
            }

            if (_labelWeaponTabStorage != null)
            {
                _labelWeaponTabStorage.text = shellsCount + "/" +
                                              Player.BaseView2.ShownBase.GetStorageCapacity(EntityCategory.Shell);

                // Turns red when shells are over their storage limit and white otherwise, matching
                // the crystals and nano tabs.
                _labelWeaponTabStorage.color = Player.BaseView2.ShownBase.IsOverlimit(EntityCategory.Shell) 
                    ? Color.red 
                    : Color.white;
            }

            FillNanoPanel();
        
            #region Энергия

            if (_labelGenerationEnergy != null)
            {
                _labelGenerationEnergy.text = Player.BaseView2.ShownBase.EnergyGeneration.ToString();
            }

            if (_labelConsumptionEnergy != null)
            {
                _labelConsumptionEnergy.text = Player.BaseView2.ShownBase.EnergyConsumption.ToString();
            }

            #endregion

            if (_btnExtendLifetime != null)
            {
                // This subscription is paired with the removal in OnDisable. Without the removal,
                // each enable would add another handler, and one click would open the prompt once
                // per enable.
                _btnExtendLifetime.onClick += onBtnExtendedLifetimeClick;
            }

            if (_btnChangeModel != null)
            {
                _btnChangeModel.SetActive(Player.BaseView2.IsPlayersBase);
            }

            FillBuffsOnMainPage();

            SetAsteroidIcon();

            if (_labelLifeTime != null)
            {
                // Cleared so that text from a previously shown base does not linger. Update writes
                // a new value only when isShowExpireAtByAsteroidTime returns true for the base's
                // expiration time.
                _labelLifeTime.text = string.Empty;
            }

            if (_btnExtendLifetime != null)
            {
                // The extend button is hidden for the base with Index 0 and shown for any higher
                // index.
                GameObjectUtils.setActive(_btnExtendLifetime.gameObject,
                    Player.BaseView2.ShownBase.Index > 0);
            }

            SetAsteroidTypeInfo(Player.BaseView2.ShownBase.Type);

            // Runs last and only sets the name input's character limit from BasesConfig.
            OnEnablePanel();
        }

        /// <summary>
        /// Sums the hourly output of every conveyor whose result type maps to one of the given
        /// categories. It walks every building on the shown base and skips any that is not an
        /// IReadonlyProducingBuildingModel.
        /// </summary>
        private float GetTotalProductionByCategory(List<EntityCategory> categories)
        {
            float revenueInHour = 0;

            foreach (var buildingModel in Player.BaseView2.ShownBase.Buildings)
            {
                var producingBuildingModel = buildingModel as IReadonlyProducingBuildingModel;
                if (producingBuildingModel == null)
                {
                    continue;
                }

                var conveyorModels = producingBuildingModel.Conveyors;

                foreach (var conveyorModel in conveyorModels)
                {
                    // Conveyors are matched by the category of their result type, so several
                    // entity types can count toward one category.
                    if (categories.Contains(Entity.EntityTypeToCategory(conveyorModel.ResultType)))
                    {
                        //Result is in hours, because of Mill
                        var revenueInHourConveyor = 3600000f / conveyorModel.DurationPerOneProduct;

                        // Only running, assigned conveyors add to the sum. The constant 3,600,000
                        // is the number of milliseconds in an hour, so a duration of 60000 gives
                        // 60 per hour and 90000 gives 40; together they sum to 100.
                        if (conveyorModel.IsPaused || !conveyorModel.IsAssigned)
                        {
                            revenueInHourConveyor = 0;
                        }
                        else
                        {
                            revenueInHour += revenueInHourConveyor;
                        }
                    }
                }
            }

            return revenueInHour;
        }

        /// <summary>
        /// Name and description both come from AsteroidPopup, keyed by the base type.
        /// </summary>
        private void SetAsteroidTypeInfo(BasesConfig.BaseType asteroid)
        {
            if (_asteroidTypeName != null)
            {
                _asteroidTypeName.text = AsteroidPopup.GetAsteroidTypeName(asteroid);
            }

            if (_asteroidTypeInfo != null)
            {
                _asteroidTypeInfo.text = AsteroidPopup.GetAsteroidTypeInfo(asteroid);
            }
        }

        /// <summary>
        /// Picks the icon sprite by base type and resizes it with MakePixelPerfect. The icon is
        /// re-shown here because OnDisable hides it.
        /// </summary>
        private void SetAsteroidIcon()
        {
            if (_asteroidIcon != null)
            {
                _asteroidIcon.spriteName = AtlasManager.GetBaseIconPicName(Player.BaseView2.ShownBase.Type);
                _asteroidIcon.MakePixelPerfect();
                _asteroidIcon.gameObject.SetActive(true);
            }
        }

        /// <summary>
        /// Fills the nano tab. Production combines Minibot and Microchip conveyors into one rounded
        /// hourly number. Storage counts by EntityType through EntitiesCountOnBase, while the
        /// storage section in OnEnable counts by category.
        /// </summary>
        private void FillNanoPanel()
        {
            var appUIStrategy = AppGlobalVariables.getUIStrategy;

            if (_labelMinibotsTabProduction != null)
            {
                var revenueInHour =
                    Mathf.RoundToInt(GetTotalProductionByCategory(new List<EntityCategory>
                    {
                        EntityCategory.Minibot,
                        EntityCategory.Microchip
                    }));

                _labelMinibotsTabProduction.text = string.Format("{0}", revenueInHour);
            }

            #region Storage

            if (_labelMinibotsTabStoragingMinibots != null)
            {
                _labelMinibotsTabStoragingMinibots.text =
                    string.Format("{0}/{1}",
                        Player.BaseView2.ShownBase.EntitiesCountOnBase(EntityType.Minibot),
                        Player.BaseView2.ShownBase.GetStorageCapacity(EntityCategory.Minibot));
                
                _labelMinibotsTabStoragingMinibots.color = Player.BaseView2.ShownBase.IsOverlimit(EntityCategory.Minibot) 
                    ? Color.red 
                    : Color.white;
            }

            if (_labelMinibotsTabStoragingMicrochips != null)
            {
                _labelMinibotsTabStoragingMicrochips.text = string.Format("{0}/{1}",
                    Player.BaseView2.ShownBase.EntitiesCountOnBase(EntityType.Microchip),
                    Player.BaseView2.ShownBase.GetStorageCapacity(EntityCategory.Microchip));
                
                _labelMinibotsTabStoragingMicrochips.color = Player.BaseView2.ShownBase.IsOverlimit(EntityCategory.Microchip) 
                    ? Color.red 
                    : Color.white;
            }

            #endregion
        }

        /// <summary>
        /// Public and static, so it can be called without an instance. It still reads the globally
        /// shown base index and player.
        /// </summary>
        public static string GetScienceBuffsSummingText()
        {
            return GetBuffsSummingText(string.Format("/BASE_INDEX/{0}/RESEARCH_POINTS_GENERATION", Player.BaseView2.ShownBase.Index));
        }

        /// <summary>
        /// Turns a buff predicate path into display text. It totals the shown player's multiplier
        /// buffs and additive buffs that apply to that predicate.
        /// </summary>
        private static string GetBuffsSummingText(string FullPredicate)
        {
            // The Buff has an empty macros dictionary and a null third argument. Here it serves
            // only as the query passed to the summing calls.
            var buff = new Buff(new BuffConfig(FullPredicate), new Dictionary<BuffConfig.MacrosPredicate, long>(), null);

            float procent = Player.BaseView2.ShownPlayer.Buffs.GetMultipliersSumm(buff);
            float additionSum = Player.BaseView2.ShownPlayer.Buffs.GetAdditionsSumm(buff);

            string summingText = string.Empty;
            // The additive part comes first and the percent part is appended. Additions of 5 and
            // multipliers of 10 give "+5+10%", additions alone give "+5", and both zero leave the
            // text empty.
            if (additionSum != 0)
            {
                summingText = string.Format("+{0}", additionSum);
            }

            if (procent != 0)
            {
                summingText += string.Format("+{0}%",
                    procent);
            }

            return summingText;
        }

        /// <summary>
        /// Writes every buff label first, then decides visibility in a second pass, because
        /// visibility depends on the text just written.
        /// </summary>
        private void FillBuffsOnMainPage()
        {
            if (_labelBuffIncomeMining != null)
            {
                _labelBuffIncomeMining.text =
                    GetBuffsSummingText(
                        string.Format("BASE_INDEX/{0}/BUILDING_INDEX/*/BUILDING_TYPE/MAIN/PRODUCT_TYPE/MINERALS/CONSTRUCTION_SLOT/PERFORMANCE",
                            Player.BaseView2.ShownBase.Index));
            }

            if (_labelBuffIncomeWorkers != null)
            {
                _labelBuffIncomeWorkers.text =
                    GetBuffsSummingText(string.Format("BASE_INDEX/{0}/BUILDING_INDEX/*/BUILDING_TYPE/HABITAT/PRODUCT_TYPE/Worker/CONSTRUCTION_SLOT/PERFORMANCE",
                        Player.BaseView2.ShownBase.Index));
            }

            if (_labelBuffIncomeWeapons != null)
            {
                _labelBuffIncomeWeapons.text =
                    GetBuffsSummingText("BASE_INDEX/{0}/BUILDING_INDEX/*/BUILDING_TYPE/{1}/PRODUCT_TYPE/{2}/CONSTRUCTION_SLOT/PERFORMANCE");
            }

            if (_labelBuffIncomeMinibots != null)
            {
                _labelBuffIncomeMinibots.text =
                    GetBuffsSummingText(string.Format("BASE_INDEX/{0}/BUILDING_INDEX/*/BUILDING_TYPE/MINIBOTS_PLANT/PRODUCT_TYPE/MINIBOT/CONSTRUCTION_SLOT/PERFORMANCE",
                        Player.BaseView2.ShownBase.Index));
            }

            if (_labelBuffIncomePower != null)
            {
                _labelBuffIncomePower.text =
                    GetBuffsSummingText(string.Format("BASE_INDEX/{0}/ENERGY_GENERATION", Player.BaseView2.ShownBase.Index));
            }

            if (_labelBuffIncomeScience != null)
            {
                _labelBuffIncomeScience.text = GetScienceBuffsSummingText();
            }

            if (_labelBuffResourceCapacity != null)
            {
                _labelBuffResourceCapacity.text =
                    GetBuffsSummingText(string.Format("BASE_INDEX/{0}/CATEGORY/RESOURCE/CAPACITY", Player.BaseView2.ShownBase.Index));
            }

            // A label stays visible unless its text equals "+0%" exactly.
            // _labelBuffResourceCapacity is not toggled here.
            if (_labelBuffIncomeMinibots != null)
            {
                _labelBuffIncomeMinibots.gameObject.SetActive(_labelBuffIncomeMinibots.text != "+0%");
            }

            if (_labelBuffIncomeMining != null)
            {
                _labelBuffIncomeMining.gameObject.SetActive(_labelBuffIncomeMining.text != "+0%");
            }

            if (_labelBuffIncomePower != null)
            {
                _labelBuffIncomePower.gameObject.SetActive(_labelBuffIncomePower.text != "+0%");
            }

            if (_labelBuffIncomeScience != null)
            {
                _labelBuffIncomeScience.gameObject.SetActive(_labelBuffIncomeScience.text != "+0%");
            }

            if (_labelBuffIncomeWeapons != null)
            {
                _labelBuffIncomeWeapons.gameObject.SetActive(_labelBuffIncomeWeapons.text != "+0%");
            }

            if (_labelBuffIncomeWorkers != null)
            {
                _labelBuffIncomeWorkers.gameObject.SetActive(_labelBuffIncomeWorkers.text != "+0%");
            }
        }

        /// <summary>
        /// Runs every frame while the popup is active, but writes the label only when the base's
        /// expiration time should be shown.
        /// </summary>
        private void Update()
        {
            if (BaseModel.isShowExpireAtByAsteroidTime(Player.BaseView2.ShownBase.ExpirationTime) && _labelLifeTime != null)
            {
                _labelLifeTime.text = AsteroidPopup.GetLocalizedRemainingTime(Player.BaseView2.ShownBase.ExpirationTime);
            }
        }

        /// <summary>
        /// The clicked GameObject is ignored. The prompt is opened with a null argument.
        /// </summary>
        private void onBtnExtendedLifetimeClick(GameObject go)
        {
            AsteroidPopup.ShowExtendLifeTimePrompt(null);
        }

        /// <summary>
        /// Writes the float hourly mineral income as text.
        /// </summary>
        private void CalculateCrystalsTabProduction()
        {
            if (_labelCrystalsTabProduction != null)
            {
                _labelCrystalsTabProduction.text = CalculateCrystalProduction().ToString();
            }
        }

        /// <summary>
        /// Returns the base's hourly mineral income as a float.
        /// </summary>
        private float CalculateCrystalProduction()
        {
            return Player.BaseView2.ShownBase.MineralsIncomePerHour;
        }

        /// <summary>
        /// Shows Resource count over Resource capacity and colours the text red when over the
        /// limit.
        /// </summary>
        private void CalculateCrystalsTabStorage()
        {
            if (_labelCrystalsTabStorage != null)
            {
                int currentCapacity =
                    Player.BaseView2.ShownBase.EntitiesCountByCategoryOnBase(EntityCategory.Resource);
                int maxCapacity =
                    Player.BaseView2.ShownBase.GetStorageCapacity(EntityCategory.Resource);

                _labelCrystalsTabStorage.text = string.Format("{0}/{1}", currentCapacity, maxCapacity);
                _labelCrystalsTabStorage.color = Player.BaseView2.ShownBase.IsOverlimit(EntityCategory.Resource) 
                    ? Color.red 
                    : Color.white;
            }
        }

        /// <summary>
        /// Undoes OnEnable's visible state: it hides the improvements button and asteroid icon and
        /// removes the click handler, so the next enable starts from a known state.
        /// </summary>
        private void OnDisable()
        {
            if (_improvementsButton != null)
            {
                _improvementsButton.gameObject.SetActive(false);
            }

            if (_asteroidIcon != null)
            {
                _asteroidIcon.gameObject.SetActive(false);
            }

            if (null != _btnExtendLifetime)
                _btnExtendLifetime.onClick -= onBtnExtendedLifetimeClick;
        }

        /// <summary>
        /// Counts units already ordered, not hourly output. It sums OrderedCount of assigned
        /// conveyors in production buildings, separately for People, Shell and Minibot results.
        /// Unlike GetTotalProductionByCategory it ignores IsPaused, so ordered units on paused
        /// conveyors are still counted.
        /// </summary>
        private void UpdateOrdersCount()
        {
            int peopleInOrders = 0;
            int shellInOrders = 0;
            int minibotInOrders = 0;

            var buildings = Player.BaseView2.ShownBase.Buildings;
            foreach (var buildingModel in buildings)
            {
                // A building must both be marked as a production building in its configuration and
                // implement IReadonlyProducingBuildingModel to be counted.
                if (buildingModel.Configuration.IsProductionBuilding)
                {
                    var producingBuildingModel = buildingModel as IReadonlyProducingBuildingModel;
                    if (producingBuildingModel == null)
                    {
                        continue;
                    }

                    var conveyorModels = producingBuildingModel.Conveyors;
                    foreach (var conveyorModel in conveyorModels)
                    {
                        if (conveyorModel.IsAssigned)
                        {
                            // The checks are independent ifs, but a result type maps to one
                            // category, so each conveyor adds to at most one total.
                            if (Entity.EntityTypeToCategory(conveyorModel.ResultType) == EntityCategory.People)
                            {
                                peopleInOrders += conveyorModel.OrderedCount;
                            }

                            if (Entity.EntityTypeToCategory(conveyorModel.ResultType) == EntityCategory.Shell)
                            {
                                shellInOrders += conveyorModel.OrderedCount;
                            }

                            if (Entity.EntityTypeToCategory(conveyorModel.ResultType) == EntityCategory.Minibot)
                            {
                                minibotInOrders += conveyorModel.OrderedCount;
                            }
                        }
                    }
                }
            }

            if (_labelIncomeWorkers != null)
            {
                _labelIncomeWorkers.text = peopleInOrders.ToString();
            }

            if (_labelIncomeWeapons != null)
            {
                _labelIncomeWeapons.text = shellInOrders.ToString();
            }

            if (_labelIncomeMinibots != null)
            {
                _labelIncomeMinibots.text = minibotInOrders.ToString();
            }
        }

        #region MainBuildingPanel

        /// <summary>
        /// Shows the level-based maximums of the main building and then refreshes the asteroid
        /// name. It returns before touching any label when the base has no main building.
        /// </summary>
        public void ShowPanel()
        {

            var mainBuilding = Player.BaseView2.ShownBase.GetBuildingByType(EntityType.MainBuilding);
            if (mainBuilding == null)
            {
                return;
            }

            int resourcesCountMax;
            int minibotCountMax;
            int microshipCountMax;
            int shellCountMax;
            int peopleCoutMax;
            int enegrot;
            int sciencrPerHour;

            // All seven values are derived from the main building level alone, not from buffs or
            // current stock.
            MainBuildingUpgradeLevelView.CalcMainBuildingParameters(mainBuilding.Level,
                out resourcesCountMax, out minibotCountMax, out microshipCountMax, out shellCountMax, out peopleCoutMax,
                out enegrot, out sciencrPerHour);

            if (_labelStorageCrystals2 != null)
            {
                _labelStorageCrystals2.text = resourcesCountMax.ToString();
            }

            if (_labelStorageMinibots2 != null)
            {
                _labelStorageMinibots2.text = minibotCountMax.ToString();
            }

            if (_labelStorageMicrochips2 != null)
            {
                _labelStorageMicrochips2.text = microshipCountMax.ToString();
            }

            if (_labelStorageShells != null)
            {
                _labelStorageShells.text = shellCountMax.ToString();
            }

            if (_labelStoragePeople2 != null)
            {
                _labelStoragePeople2.text = peopleCoutMax.ToString();
            }

            if (_labelEnergyProduction != null)
            {
                _labelEnergyProduction.text = enegrot.ToString();
            }

            if (_labelScienceProduction != null)
            {
                _labelScienceProduction.text = sciencrPerHour.ToString();
            }

            UpdateAsteroidName();
        }

        /// <summary>
        /// Limits typed asteroid names to BasesConfig's maximum name length.
        /// </summary>
        private void OnEnablePanel()
        {
            if (_asteroidInput != null)
            {
                _asteroidInput.maxChars = BasesConfig.Instance.MaxNameLength;
            }
        }

        /// <summary>
        /// Passes the typed name to the rename prompt. The callback refreshes the name label
        /// whatever the changed flag reports.
        /// </summary>
        public void OnAsteroidNameChanged()
        {
            AsteroidPopup.ShowChangeAsteroidNamePrompt(_asteroidInput.text, (changed) => { UpdateAsteroidName(); });
        }

        /// <summary>
        /// Shows the base's current name and also refreshes AsteroidSelectionPanelView, so the
        /// selection list shows the same name.
        /// </summary>
        public void UpdateAsteroidName()
        {
            if (_asteroidNameLabel != null)
            {
                _asteroidNameLabel.text = Player.BaseView2.ShownBase.Name;
            }

            AsteroidSelectionPanelView.UpdateAsteroidSelectionPanel();
        }

        #endregion

        /// <summary>
        /// Opens the news view through NewsView's static Show.
        /// </summary>
        public void OnShowNewsClick()
        {
            NewsView.Show();
        }

        /// <summary>
        /// Does nothing when no level view is assigned; otherwise it starts the view at the main
        /// building's current level.
        /// </summary>
        private void ShowLevelView()
        {
            if (_levelView == null)
            {
                return;
            }
            _levelView.InitLevel(Player.BaseView2.ShownBase.MainBuilding.Level);
        }

        /// <summary>
        /// Opens the asteroid popup through AsteroidPopup's static Show.
        /// </summary>
        public void OnShowAsteroidPressed()
        {
            AsteroidPopup.Show();
        }
    }
}
