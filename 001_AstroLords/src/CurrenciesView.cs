/*
 * Shows the shown player's credits, deuterium and tritium in labels and wires the settings, wiki,
 * deuterium-purchase and tritium-sale buttons to control-panel actions. Awake subscribes to
 * resource changes of the current player. Each notification calls UpdateData, which reads counts
 * from BaseView2.ShownPlayer rather than from the observed player. Start fills the labels once,
 * attaches the button handlers, schedules an avatar load and subscribes to own-avatar changes when
 * an avatar texture is assigned; OnDestroy undoes each of these subscriptions. The payment page is
 * chosen from platform flags, and in one branch only after a login request whose response is
 * parsed into a map from auth type to account id.
 */
using AstroLords.Observers;
using AstroLords.Player;
using Astrolords.Site.Scripts;
using UnityEngine;
using Assets.Scripts.GUI.Popups.DeuteriumExchangeGUIScripts;
using Astrolords.Datatypes;
using Assets.Scripts.AstroLords.Config;
using System.Collections.Generic;
using System;

public class CurrenciesView : MonoBehaviour, IObserver
{
    [SerializeField]
    private UILabel _credits;
    [SerializeField]
    private UILabel _deuterium;
    [SerializeField]
    private UILabel _tritium;


    [SerializeField]
    private UIEventListener _wikiButton;
    [SerializeField]
    private GameObject _wikiParent;

    [SerializeField]
    private UIEventListener _settingsButton;

	private PlayerModel _observedPlayer;

    [SerializeField]
    private UITexture _avatarTexture;

    /// <summary>
    /// The notification argument is ignored and the labels always refresh from the shown player, so
    /// Start can pass null.
    /// </summary>
    public void UpdateData(IObservable data)
    {
        _credits.text = ClassExtensions.ToResourceString(BaseView2.ShownPlayer.EntitiesCount(EntityType.Credits));
        _deuterium.text = ClassExtensions.ToResourceString(BaseView2.ShownPlayer.EntitiesCount(EntityType.Deuterium));
        _tritium.text = ClassExtensions.ToResourceString(BaseView2.ShownPlayer.EntitiesCount(EntityType.Tritium));
    }

    private void Awake()
    {
        // Keeps its own reference so OnDestroy removes the observer from this same player even if
        // CurrPlayer changes later.
        _observedPlayer = PlayerModel.CurrPlayer;
        _observedPlayer.AddResourceObserver(this);

        AppGlobalVariables.getUIStrategy.handleHangarControlPanel(base.gameObject);

        if (_wikiParent != null)
        {
            // The wiki button group is visible only when the current portal config has a non-empty
            // wiki URL; the check is skipped when no parent is assigned.
            _wikiParent.SetActive(!String.IsNullOrEmpty(ConfigGamePortals.GetCurr().WikiURL));
        }
    }

    private void Start()
    {
        UpdateData(null);
        // These handlers are removed again in OnDestroy with the matching -= lines.
        _settingsButton.onClick += ControlPanel.ShowSettings;
        _wikiButton.onClick += ControlPanel.OnWikiClicked;

        // Loads the avatar once after the delay of 2; RegisterAvatarUpdate then keeps it current
        // on later own-avatar changes.
        MonoBehaviourInstance.ExecuteAfterDelay(2, UpdateAvatar);
        RegisterAvatarUpdate();
    }

    private void OnDestroy()
    {
        _observedPlayer.RemoveResourceObserver(this);
        _observedPlayer = null;
        _settingsButton.onClick -= ControlPanel.ShowSettings;
        _wikiButton.onClick -= ControlPanel.OnWikiClicked;

        // Uses the same condition as RegisterAvatarUpdate, so it removes only a subscription that
        // was actually made.
        if (_avatarTexture != null)
        {
            PlayerShortInfoManager.OnOwnAvatarChanged -= UpdateAvatar;
        }
    }

    public void OnBuyDeuteriumButtonClicked(GameObject go)
    {
        ControlPanel.ShowBuyDeuterium();
    }

    /// <summary>
    /// Picks one of three routes. With ForBisbog it requests login data and lets
    /// OnAuthTypesReceivedForSteam decide. With ForSteam it formats PaymentSteamURL with the Steam
    /// auth token as the single argument. Otherwise it opens PaymentURL unchanged.
    /// </summary>
    private static void OpenURL()
    {
        if (AppGlobalVariables.ForBisbog)
        {
            AstroLords.AccountSettings.AccountSettingsController.SendGetLoginRequestForSteam(OnAuthTypesReceivedForSteam);
        }
        else
        {
            string finalUrl = String.Empty;
            if (AppGlobalVariables.ForSteam)
            {
                var urlPattern = ConfigGamePortals.GetCurr().PaymentSteamURL;
                finalUrl = string.Format(urlPattern, AppGlobalVariables.AuthTokenSteam);
                URLTools.OpenURL(finalUrl);
                return;
            }


            finalUrl = ConfigGamePortals.GetCurr().PaymentURL;
            URLTools.OpenURL(finalUrl);
        }
    }

    private static void OnAuthTypesReceivedForSteam(CommandData responseData, CommandData requestData)
    {
        // Reads the account id stored under the client's current auth type in the parsed response.
        Dictionary<AuthType, string> authData = ParceAuthTypeReceive(responseData);
        var testAccountId = authData[AppGlobalVariables.authType];
        Debug.Log(testAccountId);
        if (testAccountId.Contains("stm_"))//if this is account fed to steam
        {
            string pattern = ConfigGamePortals.GetCurr().PaymentSteamURL;
            // Here the pattern gets two arguments, the lower-cased client language as {0} and the
            // token as {1}, unlike the single token used in OpenURL's ForSteam branch.
            string finalUrl = string.Format(pattern, AppGlobalVariables.ClientLanguage.ToLower(), AppGlobalVariables.AuthTokenEvvitra);
            URLTools.OpenURL(finalUrl);
        }
        else
        {
            URLTools.OpenURL(ConfigGamePortals.GetCurr().PaymentURL);
        }
    }

    /// <summary>
    /// Each entry is added only when its response key is present, so an empty response gives an
    /// empty dictionary. Some server keys differ from the enum names: "login" maps to LOGIN,
    /// "APPLE" to APPLE_GAMECENTER, "IFA" to DEVICE and "GAME_XP" to GAMEXP.
    /// </summary>
    private static Dictionary<AuthType, string> ParceAuthTypeReceive(CommandData responseData)
    {
        Dictionary<AuthType, string> dict = new Dictionary<AuthType, string>();
        if (responseData.ContainsKey("login"))
        {
            dict.Add(AuthType.LOGIN, responseData.GetString("login"));
        }

        if (responseData.ContainsKey("FACEBOOK"))
        {
            dict.Add(AuthType.FACEBOOK, responseData.GetString("FACEBOOK"));
        }

        if (responseData.ContainsKey("GOOGLE"))
        {
            dict.Add(AuthType.GOOGLE, responseData.GetString("GOOGLE"));
        }

        if (responseData.ContainsKey("APPLE"))
        {
            dict.Add(AuthType.APPLE_GAMECENTER, responseData.GetString("APPLE"));
        }

        if (responseData.ContainsKey("VK"))
        {
            dict.Add(AuthType.VK, responseData.GetString("VK"));
        }

        if (responseData.ContainsKey("TWITTER"))
        {
            dict.Add(AuthType.TWITTER, responseData.GetString("TWITTER"));
        }

        if (responseData.ContainsKey("IFA"))
        {
            dict.Add(AuthType.DEVICE, responseData.GetString("IFA"));
        }

        if (responseData.ContainsKey("BISBOG"))
        {
            dict.Add(AuthType.BISBOG, responseData.GetString("BISBOG"));
        }

        if (responseData.ContainsKey("IPLAYER"))
        {
            dict.Add(AuthType.IPLAYER, responseData.GetString("IPLAYER"));
        }

        if (responseData.ContainsKey("GAME_XP"))
        {
            dict.Add(AuthType.GAMEXP, responseData.GetString("GAME_XP"));
        }

        return dict;
    }

    public void OnSellTritiumButtonClicked(GameObject go)
    {
        PaymentMethodSelection.Show();
    }

    private void RegisterAvatarUpdate()
    {
        // The subscription is made only when a texture is assigned, because UpdateAvatar writes
        // into _avatarTexture.
        if (_avatarTexture != null)
        {
            PlayerShortInfoManager.OnOwnAvatarChanged += UpdateAvatar;
        }
    }

    private void UpdateAvatar()
    {
        // Requests the current player's avatar by name and places it into the assigned texture.
        PlayerShortInfoManager.GetAvatar(PlayerModel.CurrPlayer.Name, _avatarTexture, null);
    }
}
