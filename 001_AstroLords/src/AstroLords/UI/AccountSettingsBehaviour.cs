/*
 * Fills the account settings labels from observed PersonalData and routes the name and avatar
 * buttons to their popups. DataHasChanged is the base observer's callback. It ignores null data
 * and keeps the latest data in the public info field. It copies the name into two labels and the
 * email into a third, then sets the placeholder on all three password inputs to a localized text.
 */
using UnityEngine;
using Jeeves = DependencyInjection.Jeeves;
using AstroLords.Player;
using AstroLords.Domain.Profile;
using AstroLords.Domain.Faction;
using AstroLords.Configs;
using AstroLords.UI;
using AstroLords.Services;

// ReSharper disable CheckNamespace
namespace AstroLords.UI {
  // ReSharper restore CheckNamespace
  public class AccountSettingsBehaviour:BaseDataTypeObserverBehaviour<PersonalData> {
    [SerializeField]
    private UILabel _name1;
    [SerializeField]
    private UILabel _name2;
    [SerializeField]
    private UIInput _currentPassword;
    [SerializeField]
    private UIInput _newPassword;
    [SerializeField]
    private UIInput _newPasswordConfirm;
    [SerializeField]
    private UILabel _email;
    
    public PersonalData info;
    
    /// <summary>
    /// This is only the initial placeholder; every non-null data change overwrites it with the
    /// localized text.
    /// </summary>
    private string _defaultString= "You can type here ";

    protected override void DataHasChanged (string key, PersonalData data) {
      if(data == null) return;
      
      info = data;
      
      _name1.text = data.Name;
      _name2.text = data.Name;
      _email.text = data.Email;

      _defaultString =  AstroLordsLocalization.getValue("YOU_CAN_TYPE_HERE");
      _currentPassword.label.text = _defaultString;
      _newPassword.label.text = _defaultString;
      _newPasswordConfirm.label.text = _defaultString;

    }

    public void OnChangeNameBtnClick () {
     // Passes this behaviour itself as the popup's only data item.
     AppFacade.PopUpController.showPopUpWithData("Profile/ProfileChangeNamePopUp", new object[] {this});
    }
    
    public void OnChangeAvatarBtnClick () {
      AccountSettingsView2.Show(AccountSettingsView2.Tabs.Avatar);
    }

    /// <summary>
    /// True when the current player has a LOGIN-type authorization method, as read from the shared
    /// auth-methods model.
    /// </summary>
    private bool LoginExists {
      get {
       return AccountSettings.AuthMethodsModel.CurrPlayerInstance.AuthorizationMethodExists(Assets.Scripts.AstroLords.Config.AuthType.LOGIN);
      }
    }
  }
}
