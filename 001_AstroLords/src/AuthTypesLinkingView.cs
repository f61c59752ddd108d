/*
 * Lists the link/unlink rows, showing only those whose auth type appears in the config's allowed
 * list, and shows a "no items" object when none is allowed. On enable, if the auth methods model
 * is not initialised yet, a waiting indicator stays up until the server request returns; otherwise
 * the rows refresh at once.
 */
using System.Collections.Generic;
using AstroLords.AccountSettings;
using Assets.Scripts.AstroLords.Config;
using UnityEngine;

/// <summary>
/// List of auth types linking items (link/unlink buttons)
/// </summary>
public class AuthTypesLinkingView : MonoBehaviour {

  [SerializeField]
  private List<AuthTypeLinkingView> _authItems;
  [SerializeField]
  private UIGrid _grid;
  [SerializeField]
  private GameObject _noItems;
  [SerializeField]
  private WaitingArrowWithBlackout _waiting;

  private void OnEnable () {
    if (!AuthMethodsModel.CurrPlayerInstance.Inited) {
      _waiting.ShowWaiting();
      // The success flag is ignored, so the rows refresh and the indicator hides either way.
      AccountSettingsController.SendGetAuthMethods((success) => {
        UpdateView();
      });
    }
    else {
      UpdateView();
    }
  }

  private void UpdateView () {
    _waiting.Hide();
    var isContainsAuth = false;
    foreach (var item in _authItems) {
      var isAllowed = false;
      foreach (var auth in ConfigMaster.Instance.LinkingAllowedAuthTypes) {
        if (item.Auth == auth) {
          isAllowed = true;
          break;
        }
      }
      item.gameObject.SetActive(isAllowed);
      item.UpdateView();
      isContainsAuth |= isAllowed;
    }
    _noItems.SetActive(!isContainsAuth);
  }
}
