/*
 * Opens the profile account settings popup and selects a tab, using the Tabs value's integer as
 * the tab index, so enum order must match the tab buttons' order.
 */
using UnityEngine;
using AstroLords.AccountSettings;
using AstroLords.Tutorial;

public class AccountSettingsView2 : MonoBehaviour
{
    [SerializeField]
    private TabButtonsView _tabs;

    /// <summary>
    /// Opens on the Password tab, the first Tabs value.
    /// </summary>
    public static void Show()
    {
        Show(Tabs.Password);
    }

    public static void Show(Tabs tab)
    {
        var view = PopUpController.Instance.showPopUp("Profile/ProfileAccountSettingsPopup").GetComponent<AccountSettingsView2>();
        view._tabs.SetSelected((int)tab);
    }

    public enum Tabs
    {
        Password,
        Avatar,
        Name
    }
}
