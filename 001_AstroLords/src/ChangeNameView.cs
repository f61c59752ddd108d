/*
 * Lets the player request a new name: it shows the current name and a price, checks the typed name
 * against a pattern, then asks to confirm the spend before sending the change and closing the
 * popup. The price depends on whether the configured sciences have been studied.
 */
using AstroLords.Domain;
using AstroLords.Services;
using System.Text.RegularExpressions;
using UnityEngine;

public class ChangeNameView : MonoBehaviour
{
    [SerializeField]
    UILabel _currName;
    [SerializeField]
    UIInput _newName;

    [SerializeField]
    EntityContainerView _price;

    void OnEnable()
    {
        _currName.text = AstroLords.Player.PlayerModel.CurrPlayerName;
        _newName.text = string.Empty;

        _price.SetEntityContainer(GetChangeNamePrice(), null);
    }

    public void OnApplyPressed()
    {
        if (ValidateNewName())
        {
            SpendingConfirmationPopup.Show((confirmed) =>
            {
                if (!confirmed)
                    return;
                BaseService<AstroLords.Services.ProfileService>.instance.changeUserName(_newName.text);
                PopUpController.Instance.closePopup();
            }, AstroLordsLocalization.getValue("CHANGE_NAME_CONFIRMATION_QUESTION"), GetChangeNamePrice());
        }
    }
    public static EntityContainer GetChangeNamePrice()
    {
        // Uses PriceWithScience when AreSciencesStudied reports the requirements met, otherwise
        // PriceWithoutScience.
        return ScienceService.AreSciencesStudied(ConfigUserName.Instance.ChangeNameConfig.ScienceRequirements) ?
            ConfigUserName.Instance.ChangeNameConfig.PriceWithScience : ConfigUserName.Instance.ChangeNameConfig.PriceWithoutScience;
    }

    bool ValidateNewName()
    {
        // The whole input must be 3 to 12 characters from the class; for example Ab_12 passes and
        // ab fails on length.
        if (!Regex.Match(_newName.text, @"^([A-Za-z0-9\\s=_+-]{3,12})$").Success)
        {
            PopUpController.Instance.showAlertWithMessageKey("INVALID_NAME");
            return false;
        }
        return true;
    }
}
