/*
 * Drives the premium services popup, switching between account, global and local tabs by showing
 * one tab view and recolouring the tab backgrounds. Show opens the popup, initialises the tabs,
 * selects the account tab and syncs the show-all checkboxes with a graphics setting. The static
 * proposition methods store the wanted service and an optional callback in static fields before
 * opening the popup. When the view is disabled, the tabs are hidden and the callback is told
 * whether the service is now active. Local propositions chain a second callback that also checks
 * the purchase belongs to the requested base or lord.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using AstroLords.Domain;
using AstroLords.Player;
using Assets.Scripts.AstroLords;
using Assets.Scripts.Base.Logic;

namespace AstroLords.Premium
{

  public class PremiumServicesView : MonoBehaviour
  {
    /// <summary>
    /// Account is the default value, so _shownTab holds Account before any tab is chosen.
    /// </summary>
    private enum Tabs
    {
      Account,
      Global,
      Local
    }

    // Names of the premium services that other parts of the client check by key.
    public static class ServicesKeys
    {
      public const string UNLIMITED_CHAT_MODE = "UNLIMITED_CHAT_MODE";
    }

    [SerializeField]
    private PremiumAccountTabView _accountTab;
    [SerializeField]
    private GlobalPremiumServicesTabView _globalTab;
    [SerializeField]
    private LocalPremiumServicesTabView _localTab;
    [SerializeField]
    private UISprite _accountTabBackground;
    [SerializeField]
    private UISprite _globalTabBackground;
    [SerializeField]
    private UISprite _localTabBackground;

    [SerializeField]
    private Color _activeTabBackgroundColor;
    [SerializeField]
    private Color _inactiveTabBackgroundColor;

    private Tabs _shownTab;
    [SerializeField]
    private List<CheckboxWith3States> _showAllServices;
        

    private void Awake()
    {
                
    }

    private void OnEnable()
    {
      // Resets the scale to 1 and force-redraws the remembered tab each time the popup is enabled.
      transform.localScale = Vector3.one;
      UpdateShownTab(_shownTab, true);
    }

    private void OnDisable()
    {
      // Disabling the view hides all tabs and resolves any pending purchase proposition.
      Destroy();
    }

    public void Close()
    {
      PopUpController.Instance.closePopup();
      PremiumServicesController.Instance.ShowBuySubscriptionPopupIfNeeded();
    }

    private void InitTabs()
    {
      _accountTab.Init();
      _globalTab.Init();
      _localTab.Init();
    }

    private void ShowDefaultTab()
    {
      UpdateShownTab(Tabs.Account, true);
    }

    private void Destroy()
    {
      _accountTab.Hide();
      _globalTab.Hide();
      _localTab.Hide();
      CheckBuyServiceProposition();
    }

    public void OnAccountTabClicked()
    {
      UpdateShownTab(Tabs.Account, false);
    }

    public void OnGlobalTabClicked()
    {
      UpdateShownTab(Tabs.Global, false);
    }

    public void OnLocalTabClicked()
    {
      UpdateShownTab(Tabs.Local, false);
    }

    /// <summary>
    /// Does nothing when the requested tab is already shown, unless force is true. Force is used on
    /// enable, on open and after the show-all toggle, so the tab content is refreshed even though
    /// the tab does not change.
    /// </summary>
    private void UpdateShownTab(Tabs tab, bool force)
    {
      if (_shownTab == tab && !force)
      {
        return;
      }
      // All tabs are hidden and dimmed first, so only the chosen one ends up shown and
      // highlighted.
      HideShownTab();
      _shownTab = tab;
      switch (_shownTab)
      {
        case Tabs.Account:
          _accountTab.Show();
          _accountTabBackground.color = _activeTabBackgroundColor;
          break;
        case Tabs.Global:
          _globalTab.Show();
          _globalTabBackground.color = _activeTabBackgroundColor;
          break;
        case Tabs.Local:
          _localTab.Show();
          _localTabBackground.color = _activeTabBackgroundColor;
          break;
      }
    }

    private void HideShownTab()
    {
      _accountTabBackground.color = _inactiveTabBackgroundColor;
      _globalTabBackground.color = _inactiveTabBackgroundColor;
      _localTabBackground.color = _inactiveTabBackgroundColor;
      _accountTab.Hide();
      _globalTab.Hide();
      _localTab.Hide();
    }

    public static PremiumServicesView Show()
    {
      PremiumServicesView view = PopUpController.Instance.showPopUp("Premium/PremiumServicesPopup").GetComponent<PremiumServicesView>();
      // InitTabs runs before ShowDefaultTab, so every tab view is initialised before any of them
      // is shown.
      view.InitTabs();
      view.ShowDefaultTab();
      view._showAllServices.ForEach(s => s.SetState(GraphicsSettingBehaviour.ShowAllPremiumServices
        ? CheckboxWith3States.States.Checked
        : CheckboxWith3States.States.Unchecked));
      return view;
    }

    /// <summary>
    /// Name of the service waiting for a purchase result. A non-null value marks an open
    /// proposition, and CheckBuyServiceProposition resets it to null.
    /// </summary>
    private static string _premiumServiceToBuy;
    private static Action<bool> _onPremiumServiceBoughtResponse;

    public static void ShowBuyServiceProposition(string question, string serviceName, Action<bool> onResponse = null)
    {
      // A second proposition while one is pending only logs an error, then overwrites the pending
      // name and callback.
      if (_premiumServiceToBuy != null)
        Debug.LogError("Cant show ShowBuyServiceProposition before previous was closed");

      _premiumServiceToBuy = serviceName;
      _onPremiumServiceBoughtResponse = onResponse;

      var service = PremiumServicesConfig.Instance.Configs[serviceName];
      var view = Show();
      // Subscription and premium-account services stay on the account tab that Show selected. The
      // question is shown as a message only if one is given, and no proposition item is shown.
      if (service.Type == PremiumServicesConfig.PremiumServiceType.PREMIUM_SUBSCRIPTION
         || service.Type == PremiumServicesConfig.PremiumServiceType.PREMIUM_ACCOUNT)
      {
        if (!string.IsNullOrEmpty(question))
          PopUpController.Instance.showMessage(question);
        return;
      }

      // Any other service switches to the global or local tab, then shows the matching proposition
      // item.
      if (service.Type == PremiumServicesConfig.PremiumServiceType.GLOBAL)
        view.OnGlobalTabClicked();
      else
        view.OnLocalTabClicked();
      PremiumServicePropositionItemView.ShowProposition(question, serviceName);
    }

    public static void ShowBuyPremiumAccountProposition(string question, Action<bool> onResponse)
    {
      ShowBuyServiceProposition(question, PremiumAccountTabView.CurrPremiumAccountServiceName, onResponse);
    }

    private void CheckBuyServiceProposition()
    {
      if (_premiumServiceToBuy == null)
        return;

      // The service counts as bought when the model lists at least one active service under the
      // pending name.
      var activeServices = BaseModel.PremiumServices.GetServices(_premiumServiceToBuy);
      bool serviceBought = activeServices.Count > 0;
      if (_onPremiumServiceBoughtResponse != null)
        _onPremiumServiceBoughtResponse(serviceBought);
      // Cleared after the callback has run, so the callback can still read the pending name.
      _premiumServiceToBuy = null;
    }

    private static Action<bool> _onCertainLocalPremiumServiceBoughtResponse;
    /// <summary>
    /// Both ids are -1 until a local proposition sets them, and generalId stays -1 when no lord is
    /// given.
    /// </summary>
    private static long _baseIdToBuyService = -1;
    private static long _generalIdToBuyService = -1;

    public static void ShowBuyLocalServiceProposition(string question, string serviceName, long baseId, long generalId = -1, Action<bool> onResponse = null)
    {
      _onCertainLocalPremiumServiceBoughtResponse = onResponse;

      bool isGlobalService = PremiumServicesConfig.Instance.Configs[serviceName].Type
        == PremiumServicesConfig.PremiumServiceType.GLOBAL;
      // A global service only logs an error, and the proposition still proceeds.
      if (isGlobalService)
        Debug.LogError("PremiumServicesView.ShowBuyLocalServiceProposition called for global service");
      _baseIdToBuyService = baseId;
      _generalIdToBuyService = generalId;
      // The general proposition's callback slot receives CheckBuyLocalServiceProposition, while
      // the caller's callback waits in its own static field.
      ShowBuyServiceProposition(question, serviceName, CheckBuyLocalServiceProposition);
    }

    /// <summary>
    /// Runs from inside CheckBuyServiceProposition before _premiumServiceToBuy is cleared, which is
    /// why it can still look that name up.
    /// </summary>
    private static void CheckBuyLocalServiceProposition(bool serviceBought)
    {
      if (_onCertainLocalPremiumServiceBoughtResponse == null)
        return;

      if (!serviceBought)
      {
        _onCertainLocalPremiumServiceBoughtResponse(false);
        return;
      }

      var activeServices = BaseModel.PremiumServices.GetServices(_premiumServiceToBuy);
      // Reports true on the first active service tied to the requested base or lord. For example,
      // a base-related service with BaseId 42 matches a proposition made for base 42.
      foreach (var s in activeServices)
      {
        var baseRelatedService = s as BaseRelatedPremiumService;
        if (baseRelatedService != null)
        {
          if (baseRelatedService.BaseId == _baseIdToBuyService)
          {
            _onCertainLocalPremiumServiceBoughtResponse(true);
            return;
          }
        }
        var lordRelatedService = s as LordRelatedPremiumService;
        if (lordRelatedService != null)
        {
          if (lordRelatedService.LordId == _generalIdToBuyService)
          {
            _onCertainLocalPremiumServiceBoughtResponse(true);
            return;
          }
        }
      }
      // No active service matched the requested base or lord.
      _onCertainLocalPremiumServiceBoughtResponse(false);
    }

    /// <summary>
    /// Both auto-service helpers pass no question and no lord id.
    /// </summary>
    public static void ShowBuyAutoexplorationServiceProposition(long baseId, Action<bool> onResponse = null)
    {
      ShowBuyLocalServiceProposition(null, PremiumServicesConfig.AutoExplorationServiceName, baseId, -1, onResponse);
    }

    public static void ShowBuyAutoespionageServiceProposition(long baseId, Action<bool> onResponse = null)
    {
      ShowBuyLocalServiceProposition(null, PremiumServicesConfig.AutoEspionageServiceName, baseId, -1, onResponse);
    }

    [SerializeField]
    private UILabel _promocodeInuptLabel;

    public void OnPromocodeInfoPressed()
    {
      ShowPromocodeInfo();
    }

    public void OnPromocodeApplyPressed()
    {
      // An empty promocode field shows the info alert instead of applying a code.
      if (string.IsNullOrEmpty(_promocodeInuptLabel.text))
      {
        ShowPromocodeInfo();
        return;
      }
      PremiumServicesController.Instance.ApplyPromocode(_promocodeInuptLabel.text);
    }

    private void ShowPromocodeInfo()
    {
      AlertWithLink.Show("PREMIUM_PROMOCODE_INFO", ConfigGamePortals.GetCurr().PromocodesSellingLink);
    }
        
    public void OnShowAllCheckboxChanged()
    {
      // Flips the shared setting, then syncs every checkbox and forces the current tab to redraw.
      GraphicsSettingBehaviour.ShowAllPremiumServices = !GraphicsSettingBehaviour.ShowAllPremiumServices;
      _showAllServices.ForEach(s => s.SetState(GraphicsSettingBehaviour.ShowAllPremiumServices
        ? CheckboxWith3States.States.Checked
        : CheckboxWith3States.States.Unchecked));
      UpdateShownTab(_shownTab, true);
    }
  }

}
