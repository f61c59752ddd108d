/*
 * Fills the base screen's top control panel and hosts its button handlers. Start defers setup by
 * one frame, then subscribes to the once-a-second timer and to shown-base changes; OnDestroy
 * removes those subscriptions. Shown-base changes drive the avatar and the own, other, ally and
 * enemy indicators. The timer refreshes the server time, and Update redraws the clock and the
 * asteroid expiration alert every frame. The static handlers for deuterium purchase, tritium
 * withdrawal, wiki and settings choose a destination by platform and build flags.
 */
using Assets.Scripts.AstroLords.Config;

using Assets.Scripts.GUI.Popups.DeuteriumExchangeGUIScripts;
using Assets.Scripts.Quests;
using UnityEngine;

using AstroLords.AccountSettings;

using AstroLords.Shop;
using AstroLords.InternalMail;
using AstroLords.UI.Rating;
using Assets.Scripts.Clean.Configuration;
using Assets.Scripts.Utilities;
using AstroLords.Quests;
using Astrolords.Datatypes;
using AstroLords.Player;
using AstroLords.Domain.Missions;
using AstroLords.Premium;
using Assets.Scripts.AstroLords.Apple;
/// <summary>
/// Control panel on base screen
/// </summary>
[System.Obsolete]
public class ControlPanel : MonoBehaviour
{
	#region Fields

	public const string UnknownCount = "???";

	[SerializeField]
	UILabel _clockLable = null;

	[SerializeField]
	AvatarView _avatar = null;

	[SerializeField]
	AvatarView _avatar2 = null;

	[SerializeField]
	GameObject _currPlayerShown = null;

	[SerializeField]
	GameObject _otherPlayerShown = null;

	[SerializeField]
	GameObject _enemyPlayerShown = null;

	[SerializeField]
	GameObject _allyPlayerShown = null;

	[SerializeField]
	UILabel _accessLevelLabel = null;

	[SerializeField]
	GameObject _encyclopediaParent = null;

	/// <summary>
	/// When set, the deferred Start setup asks AppUtils to keep fixing NGUI anchors under this
	/// transform.
	/// </summary>
	[SerializeField]
	bool _fixingNGUIAnchors = false;

	[SerializeField]
	UILabel _time;

	[SerializeField]
	UILabel _asteroidExpirationLabel;

	[SerializeField]
	UILabel _asteroidExpirationTime;

	[SerializeField]
	GameObject _asteroidExpirationAlert;

	#endregion

	#region Methods

	#region Unity

	void Start ()
	{
		// Everything here runs a frame later. The handler is called once directly to show the
		// current state, and only then subscribed for later base changes.
		MonoBehaviourInstance.ExecuteAtNextFrame(delegate
		{
			if (_encyclopediaParent != null)        
			{
				// The encyclopedia button is shown only when the current portal config has a
				// non-empty wiki URL.
				_encyclopediaParent.SetActive(!string.IsNullOrEmpty(ConfigGamePortals.GetCurr().WikiURL));
			}

			SingleTimer.Instance.OnceASecond += Timer_OnceASecond;

			OnShownBaseChanged();
			AstroLords.Player.BaseView2.OnCurrentIndexBaseChanged += OnShownBaseChanged;

			if(_fixingNGUIAnchors) AppUtils.StartFixingNGUIAnchors(this.transform);

			ShowResources();
		});
	}

	void SetAvatar()
	{
		// In the base scene the avatar follows the player whose base is shown; in other scenes it
		// shows the current player. An empty name leaves both avatars unchanged.
		string avatarHolder = (Scene.CurrentSceneName == "base") ? AstroLords.Player.BaseView2.ShownPlayer.Name : AstroLords.Player.PlayerModel.CurrPlayerName;
		if (string.IsNullOrEmpty(avatarHolder))
		{
			return;
		}

		if (_avatar != null)
		{
			_avatar.SetUser(avatarHolder);
		}
		if (_avatar2 != null)
		{
			_avatar2.SetUser(avatarHolder);
		}
	}

	void OnDestroy()
	{
		SingleTimer.Instance.OnceASecond -= Timer_OnceASecond;
		PlayerShortInfoManager.OnOwnAvatarChanged -= SetAvatar;
		AstroLords.Player.BaseView2.OnCurrentIndexBaseChanged -= OnShownBaseChanged;
	}


	void OnShownBaseChanged()
	{
		// Returns early until both the shown player and the current player exist.
		if (AstroLords.Player.BaseView2.ShownPlayer == null || AstroLords.Player.PlayerModel.CurrPlayer == null)
		{
			return;
		}

		SetAvatar();
		bool isCurrPlayer = AstroLords.Player.BaseView2.ShownPlayer.Id == AstroLords.Player.PlayerModel.CurrPlayer.Id;
		if (_currPlayerShown != null)
		{
			_currPlayerShown.SetActive(isCurrPlayer);
		}
		if (_otherPlayerShown != null)
		{
			_otherPlayerShown.SetActive(!isCurrPlayer);
		}
		// Ally and enemy indicators are updated only when another player is shown. For the own
		// base they keep their last state.
		if (!isCurrPlayer)
		{
			if (_allyPlayerShown != null)
			{
				_allyPlayerShown.SetActive(AstroLords.Player.BaseView2.ShownPlayer.IsAlly);
			}
			if (_enemyPlayerShown != null)
			{
				_enemyPlayerShown.SetActive(!AstroLords.Player.BaseView2.ShownPlayer.IsAlly);
			}
		}
		if (_accessLevelLabel != null)
		{
			// Shows the access level as its underlying enum integer.
			_accessLevelLabel.text = ((int)AstroLords.Player.BaseView2.ShownBase.AccessLevel).ToString();
		}
	}

	#endregion



	#region Buttons

	public void OnShopButtonClick(GameObject sender)
	{
		ShopView2.Show();
	}

	private void OnScienceButtonClick(GameObject go)
	{
		ScienceViewPopup.Show();
	}

	public static void onAuctionButtonClick(GameObject gameObject)
	{
		// The auction opens only once the "auction" science is studied at level 1. Otherwise an
		// alert with a message key is shown.
		if (!AstroLords.Services.BaseService<AstroLords.Services.ScienceService>.instance.Storage.IsScienceStudied("auction", 1))
		{
			PopUpController.Instance.showAlertWithMessageKey("AUCTION_NOT_ENABLED");
		}
		else
		{
			PopUpController.Instance.showPopUp("auction");
		}
	}

	private void OnDiplomacyButtonClick(GameObject go)
	{
		DiplomacyPopup.Show();
	}

	private void OnInternalMailButtonClick(GameObject go)
	{
		MailPopupView.Show();
	}

	private void OnMissionsButtonClick(GameObject go)
	{
		MissionsPopup.Show();
	}

	public void OnAuctionButtonClick(GameObject gameObject)
	{
		AuctionView.Show();
	}

	public void OnSettingsButtonClicked()
	{
		ShowSettings(null);
	}

	public static void ShowSettings(GameObject sender)
	{
		GraphicsSettingBehaviour.Show();
	}

	public void OnRatingButtonClick(GameObject go)
	{
		RatingView.Show(null);
	}

	public void OnNotImplementedButtonClicked(GameObject go)
	{
		PopUpController.Instance.showAlertWithMessageKey(AppGlobalConstants.ErrorCodes.FeatureInDevelopment);
	}

	public void OnWikiPressed()
	{
		OnWikiClicked(null);
	}

	public static void OnWikiClicked(GameObject go)
	{
		if (string.IsNullOrEmpty(ConfigGamePortals.GetCurr().WikiURL))
		{
			return;
		}
		URLTools.OpenURL(ConfigGamePortals.GetCurr().WikiURL, AstroLordsLocalization.getValue("WIKIPEDIA_TITLE"));
		AstroLords.Quests.QuestsController.Instance.OnWikiClicked();
	}

	public void OnSellTritiumButtonClicked(GameObject go)
	{
        PaymentMethodSelection.Show();
	}

	public void OnBuyDeuteriumButtonClicked()
	{
		ShowBuyDeuterium();
	}

	public static void ShowBuyDeuterium()
	{
		// The checks run in order. Disabled IAP stops everything. Mobile, Mac store and Bazaar
		// builds use the in-app purchase popup. Standalone Windows or macOS players open the
		// payments frame. Any other platform opens a payment URL.
		if (AppGlobalVariables.IAPDisabled)
		{
			return;
		}

		if (AppGlobalVariables.IsMobile || AppGlobalVariables.ForMacStore || AppGlobalVariables.ForIranBazaar)
		{
			PopUpController.Instance.showPopUp("DeuteriumExchangeGUI/IAPPopup");
		}
		else if (Application.platform == RuntimePlatform.WindowsPlayer || Application.platform == RuntimePlatform.OSXPlayer)
		{
			FrameController.Instance.OpenPaymentsFrame();
		}
		else
		{
			OpenPaymentURL();
		}
	}

	private static void OpenPaymentURL()
	{

		// This request does not return early, so the portal branches below still run. Its response
		// opens a URL of its own.
		if(AppGlobalVariables.ForEvvitra)
		{
			AccountSettingsController.SendGetLoginRequestForSteam(OnAuthTypesReceivedForSteam);
		}

		if (AppGlobalVariables.ForRALMETEC)
		{
			// RALMETECManager fills in the parameters of the RALMETEC payment URL before it is
			// opened.
			string url = ConfigGamePortals.GetCurr().PaymentURL;
			url = RALMETECManager.Instance.FillPaymentURLParams(url);
			URLTools.OpenURL(url);
		}
		else
		{
			string url = string.Empty;		
			if (AppGlobalVariables.ForSteam)
			{
				string urlTemplate = ConfigGamePortals.GetCurr().PaymentSteamURL;

				// The Steam URL is formatted with the Steam auth token only after the key arrives.
				// On failure an alert is shown and nothing opens. The return below keeps the plain
				// payment URL from opening in the Steam case.
				SteamController.GetAuthKeyAfterInitialized((bool success) => {

					WaitingTimerPopup.Hide();

					if (!success)
					{
						PopUpController.Instance.showAlertWithMessageKey("RENEW_STEAM_AUTH_TOKEN_FAILED");
						return;
					}

					Debug.Log("Paying with steam auth token");
					url = string.Format(urlTemplate, AppGlobalVariables.AuthTokenSteam);
					URLTools.OpenURL(url);

				});

				return;
			}
			else
			{
				url = ConfigGamePortals.GetCurr().PaymentURL;
			}
			URLTools.OpenURL(url);      
		}
	}

	static private void OnAuthTypesReceivedForSteam(CommandData responseData, CommandData requestData)
	{
		// Looks up the token for the client's current auth type. A token containing "stm_" gets
		// the Steam payment URL, formatted with the lowercase client language and the Evvitra auth
		// token; any other token opens the portal's plain payment URL.
		var authTokenDictionary = ParceAuthTypeReceive(responseData);
		string authToken = authTokenDictionary [AppGlobalVariables.authType];

		if (authToken.Contains ("stm_")) {			
			string urlTemplate = ConfigGamePortals.GetCurr().PaymentSteamURL;
			string url = string.Format (urlTemplate, AppGlobalVariables.ClientLanguage.ToLower(), AppGlobalVariables.AuthTokenEvvitra);
			URLTools.OpenURL(url);
		}
		else
		{
			URLTools.OpenURL(ConfigGamePortals.GetCurr().PaymentURL);
		}
	}

	static private System.Collections.Generic.Dictionary<AuthType, string> ParceAuthTypeReceive(CommandData responseData)
	{
		// Maps each server key present in the response to its AuthType and leaves out absent keys.
		// Each AuthType is added by at most one branch, so Add never meets a duplicate key.
		var authTypeDictionary = new System.Collections.Generic.Dictionary<AuthType, string>();
		if (responseData.ContainsKey("login"))
		{
				authTypeDictionary.Add(AuthType.LOGIN, responseData.GetString("login"));
		}
		if (responseData.ContainsKey("FACEBOOK"))
		{
				authTypeDictionary.Add(AuthType.FACEBOOK, responseData.GetString("FACEBOOK"));
		}
		if (responseData.ContainsKey("GOOGLE"))
		{
				authTypeDictionary.Add(AuthType.GOOGLE, responseData.GetString("GOOGLE"));
		}
		if (responseData.ContainsKey("APPLE"))
		{
				authTypeDictionary.Add(AuthType.APPLE_GAMECENTER, responseData.GetString("APPLE"));
		}
		if (responseData.ContainsKey("VK"))
		{
				authTypeDictionary.Add(AuthType.VK, responseData.GetString("VK"));
		}
		if (responseData.ContainsKey("TWITTER"))
		{
				authTypeDictionary.Add(AuthType.TWITTER, responseData.GetString("TWITTER"));
		}
		if (responseData.ContainsKey("IFA"))
		{
				authTypeDictionary.Add(AuthType.DEVICE, responseData.GetString("IFA"));
		}
		if (responseData.ContainsKey("EVVITRA"))
		{
				authTypeDictionary.Add(AuthType.EVVITRA, responseData.GetString("EVVITRA"));
		}
		if (responseData.ContainsKey("IPLAYER"))
		{
				authTypeDictionary.Add(AuthType.IPLAYER, responseData.GetString("IPLAYER"));
		}
		if (responseData.ContainsKey("GAME_XP"))
		{
				authTypeDictionary.Add(AuthType.GAMEXP, responseData.GetString("GAME_XP"));
		}
		return authTypeDictionary;
	}

	public static void OnWithdrawTritiumButtonClicked()
	{
		// Standalone Windows and macOS players open the withdrawal frame. The URL is used only on
		// other platforms.
		string url = ConfigGamePortals.GetCurr().WithdrawTritiumURL;
		if (Application.platform == RuntimePlatform.WindowsPlayer || Application.platform == RuntimePlatform.OSXPlayer)
		{
			FrameController.OpenWithdrawTritiumFrame();
		}
		else
		{
			URLTools.OpenURL(url);
		}
	}

	#endregion

	#region Specific

	private void Timer_OnceASecond()
	{
		// Called by SingleTimer once a second, after Start's deferred subscription.
		ShowResources();
	}

	private void ShowResources()
	{
		// Skipped while no base is shown or a battle has been entered.
		if (AstroLords.Player.BaseView2.ShownBase == null || BattleClient.BattleEntered)
		{
			return;
		}

		if (_time != null)
		{
			_time.text = AppGlobalVariables.ServerTick.ToTimeString();
		}
	}

	#endregion

	void Update()
	{
		UpdateAsteroidExpirationLabel();
		UpdateClock();
	}

	private void UpdateClock()
	{
		if (_clockLable != null)
		{
			// Redrawn every frame from Update as 24-hour hours:minutes:seconds.
			_clockLable.text = AppGlobalVariables.ShownTime.ToString("HH:mm:ss");
		}
	}

	private void UpdateAsteroidExpirationLabel()
	{
		if (AstroLords.Player.BaseView2.ShownPlayer == null || _asteroidExpirationAlert == null)
		{
			return;
		}
		// A result of -1 means no base is close to expiring, which hides the alert.
		long expiredBaseId = GetSoonExpiredBaseId();
		if (expiredBaseId == -1)
		{
			_asteroidExpirationAlert.SetActive(false);
			return;
		}
		
		var expiredBaseModel = AstroLords.Player.BaseView2.ShownPlayer.GetBaseModel(expiredBaseId);
		// Time left is the base's expiration time minus the current server tick. It feeds both the
		// separate time label and, through GetSoonExpiredText, the alert text.
		var timeLeft = expiredBaseModel.ExpirationTime - AppGlobalVariables.ServerTick;
		var timeString = timeLeft.ToDayHourMinutesSecondsString(3);
		var text = GetSoonExpiredText(expiredBaseId);

		_asteroidExpirationAlert.SetActive(true);
		if (_asteroidExpirationLabel != null)
		{
			_asteroidExpirationLabel.text = text;
		}
		if (_asteroidExpirationTime != null)
		{
			_asteroidExpirationTime.text = timeString;
		}
	}

	public void OnAsteroidExpirationPressed()
	{
		long expiredBaseId = GetSoonExpiredBaseId();
		// Shows the same text as the alert label, passed to the popup as its message key.
		var text = GetSoonExpiredText(expiredBaseId);
		PopUpController.Instance.showAlertWithMessageKey(text);
	}

	string GetSoonExpiredText(long baseId)
	{
		var expiredBaseModel = AstroLords.Player.BaseView2.ShownPlayer.GetBaseModel(baseId);
		var timeLeft = expiredBaseModel.ExpirationTime - AppGlobalVariables.ServerTick;
		var timeString = timeLeft.ToDayHourMinutesSecondsString(3);
		// The localized format takes the base name as {0} and the time left as {1}.
		var format = AstroLordsLocalization.getValue("GAME_ASTEROID_EXPIRATION_TOP_PANEL_ALERT");
		return string.Format(format, expiredBaseModel.Name, timeString);
	}

	long GetSoonExpiredBaseId()
	{
		if (AstroLords.Player.BaseView2.ShownPlayer == null)
		{
			return -1;
		}

		// Only the player's own bases are checked. Bases with ExpirationTime 0 are skipped, and
		// the first remaining base, in Bases order, with less than
		// LifetimeExpireUINotificationInterval left wins. For example, with an interval of 86400
		// and a base expiring 3600 ticks from now, timeLeft is 3600 and that base's id is
		// returned. An already expired base has negative time left and also qualifies.
		if (AstroLords.Player.BaseView2.IsPlayersBase)
		{
			foreach (var baseModel in AstroLords.Player.BaseView2.ShownPlayer.Bases)
			{
				if (baseModel.ExpirationTime == 0)
				{
					continue;
				}
				var timeLeft = baseModel.ExpirationTime - AppGlobalVariables.ServerTick;
				if (timeLeft < BasesConfig.Instance.LifetimeExpireUINotificationInterval)
				{
					return baseModel.Id;
				}
			}
		}
		return -1;
	}

	public void OnPremiumPressed()
	{
		PremiumServicesView.Show();
	}
	#endregion
}
