/*
 * Popup offering to buy the premium ship tied to a piloting skill. On new data it fills in the
 * ship image, the current skill level's buffs for that ship and the deuterium price. It then
 * compares the skill's tree index with the lord's best piloting skill to show a buy button, a
 * required-skill notice, or neither. Buying closes this popup and the skill view before the
 * general controller is asked to make the purchase.
 */
using UnityEngine;
using System.Collections.Generic;
using AstroLords.Domain;
using AstroLords.Generals;

public class BuyPremiumShipPopup : BaseDataTypeObserverBehaviour<SkillInfo>
{
    [SerializeField] private UISprite _icon;

    [SerializeField] private UILabel _requiredDeuterium;

    [SerializeField] private UILabel _currLevelBuffs;
    
    [SerializeField] private UIDraggablePanel _descriptionDraggable;

    [SerializeField] private GameObject _requiredSkillParent;
    [SerializeField] private UILabel _requiredSkillLabel;

    [SerializeField] private GameObject _buyButtonParent;

    private SkillInfo _shownSkill;

    protected override void DataHasChanged(string key, SkillInfo data)
    {
        if (data == null)
            return;

        // Scale is reset before the content is laid out.
        transform.localScale = Vector3.one;
        _shownSkill = data;

        ShipType premiumShipType = _shownSkill.GetConfig().ShipConfig.PremiumShipType;
        AtlasManager.SetBigImageForShip(premiumShipType, _icon);
        _icon.MakePixelPerfect();
        // After pixel-perfect sizing, the icon is scaled down to fit within 330 by 200.
        NGUIUtils.ClampSpriteScaleRelatively(_icon, 330, 200);

        SkillConfigInfo skillConfig = data.GetConfig();
        SkillLevelConfigInfo currSkillLevelInfo = data.currLevelConfig;
        if (currSkillLevelInfo != null)
        {
            // The level's buffs go in the premium slot, so they are drawn inside the color tag;
            // with no level config the label is cleared.
            ShowBuffs(_currLevelBuffs, null, currSkillLevelInfo.GetBuffsForShip(true, skillConfig.ShipConfig));
        }
        else
        {
            ShowBuffs(_currLevelBuffs, null, null);
        }

        _requiredDeuterium.text = skillConfig.ShipConfig.PremiumShipPrice.Deuterium.ToString();

        LordInfo lord = data.lord;
        // Worked case with the best piloting skill at index 3: this skill at 2 hides both the buy
        // button and the notice, at 4 shows the notice naming this skill at level 1, and at 3
        // shows only the buy button.
        int requiredPilotingSkillInd = lord.BestPilotingSkill.SkillIndInTree;
        int thisPilotingSkillInd = skillConfig.SkillIndInTree;

        if (requiredPilotingSkillInd > thisPilotingSkillInd)
        {
            _buyButtonParent.SetActive(false);
            _requiredSkillParent.SetActive(false);
        }
        else if (requiredPilotingSkillInd < thisPilotingSkillInd)
        {
            _buyButtonParent.SetActive(false);

            // The argument order produces the title, then the localized level word, then the
            // number 1.
            _requiredSkillLabel.text = string.Format("{0}, {2}{1}", skillConfig.GetLocalizedTitle(), 1, AstroLordsLocalization.getValue("HANGAR_SKILLS_LEVEL"));
            _requiredSkillParent.SetActive(true);
        }
        else
        {
            // required skill level == current skill level
            _buyButtonParent.SetActive(true);
            _requiredSkillParent.SetActive(false);
        }

        // Returns the description scroll to its start for the new content.
        if (_descriptionDraggable != null)
            _descriptionDraggable.ResetPosition();
    }

    /// <summary>
    /// Writes one line per visible buff, as its view plus its limits. Premium buffs are wrapped in
    /// an NGUI color tag and closed with [-], so an empty premium list still writes an empty tag
    /// pair. Both lists null leaves the label empty.
    /// </summary>
    private void ShowBuffs(UILabel label, List<BuffInfo> buffs, List<BuffInfo> premiumBuffs)
    {
        if (label == null)
            return;

        string text = string.Empty;
        if (buffs != null)
        {
            foreach (var buff in buffs)
            {
                if (!buff.IsVisible)
                    continue;
                
                text += buff.GetLocalizedBuffView() + " " + buff.LocalizedBuffLimitsView + "\n";
            }
        }

        if (premiumBuffs != null)
        {
            text += "[F800FF]";
            foreach (var buff in premiumBuffs)
            {
                if (!buff.IsVisible)
                    continue;

                text += buff.GetLocalizedBuffView() + " " + buff.LocalizedBuffLimitsView + "\n";
            }
            text += "[-]";
        }

        label.text = text;
    }
    
    public void OnClosePressed(GameObject sender) {
        PopUpController.Instance.closePopup();   
    }

    private void OnBuyPressed(GameObject sender)
    {
        // The popup and skill view close before the purchase request is sent.
        PopUpController.Instance.closePopup();
        SkillInfoView.Close();
        GeneralController.BuyPremiumShip(_shownSkill.lord);
    }
}
