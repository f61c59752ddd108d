/*
 * Button that opens the premium-ship purchase popup for a skill. Data updates and
 * UpdateAccessibility both store the skill. UpdateAccessibility also switches the labels and the
 * enabled state by whether the lord already owns the premium ship at that skill's tree index.
 * OnClick passes the stored skill on to the popup.
 */
using UnityEngine;

public class BuyPremiumShipButton : DataButtonObserverBehaviour
{
    [SerializeField] private UILabel _upgradeShipLabel;
    [SerializeField] private UILabel _shipUpgradedLabel;
    [SerializeField] private GameObject _enableOnPiloting;
    private AstroLords.Domain.SkillInfo _shownSkill;

    protected override void DataHasChanged(string key, object data)
    {
        _shownSkill = data as AstroLords.Domain.SkillInfo;
    }

    public void UpdateAccessibility(AstroLords.Domain.SkillInfo shownSkill)
    {
        _shownSkill = shownSkill;
        AstroLords.Domain.LordInfo lord = shownSkill.lord;

        gameObject.SetActive(true);

        // When true, the upgrade label is hidden, the upgraded label and piloting object are
        // shown, and the button is disabled, which in turn makes OnClick do nothing.
        bool isShipPremiumByInd = lord.IsShipPremiumByInd(_shownSkill.GetConfig().SkillIndInTree);
        _upgradeShipLabel.gameObject.SetActive(!isShipPremiumByInd);
        _shipUpgradedLabel.gameObject.SetActive(isShipPremiumByInd);
        GetComponent<UIButton>().isEnabled = !isShipPremiumByInd;

        if (_enableOnPiloting != null)
            _enableOnPiloting.SetActive(isShipPremiumByInd);
    }

    public void OnClick()
    {
        // The click needs both a stored skill and an enabled button; if either is missing, nothing
        // happens.
        if (_shownSkill == null || !GetComponent<UIButton>().isEnabled)
            return;

        ShowBuyPremiumShipPopup(_shownSkill);
    }

    static void ShowBuyPremiumShipPopup(AstroLords.Domain.SkillInfo bestPilotingSkill)
    {
        // The skill is sent as the single element of the popup's data array.
        PopUpController.Instance.showPopUpWithData("Hangar/BuyPremiumShipPopup", new object[] { bestPilotingSkill });
    }
}
