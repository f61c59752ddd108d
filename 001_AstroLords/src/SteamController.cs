/*
 * Connects the game to the Steamworks API through a single component that survives scene loads.
 * Start claims the static Instance only if no controller exists yet and the Pro licence check
 * passes; otherwise it disables itself. It then registers Steam callbacks and call results that
 * route asynchronous replies into its handlers. Most public static entry points check that
 * Instance is set and enabled before they request an auth ticket, unlock achievements, upload a
 * leaderboard score, invite a friend, open an overlay page or report installed DLC. Auth requests
 * share a pending flag, a stored callback and a timeout coroutine, and the leaderboard upload
 * reads the score that UpdateLeaderboard saved in _points.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using Steamworks;
using Assets.Scripts.AstroLords.Config;
using AstroLords.Quests;
using AstroLords.Player;
using Assets.Scripts.Base.Logic;
using Assets.Scripts.AstroLords.Net;

public class SteamController : MonoBehaviour
{
    protected Callback<SteamServersConnected_t> m_SteamServersConnected;
    protected Callback<SteamServerConnectFailure_t> m_SteamServerConnectFailure;
    protected Callback<GetAuthSessionTicketResponse_t> m_GetAuthSessionTicketResponse;
    protected Callback<ValidateAuthTicketResponse_t> m_ValidateAuthTicketResponse;
    protected Callback<UserAchievementStored_t> m_UserAchievementStored;
    protected Callback<UserStatsReceived_t> m_UserStatsReceived;
    protected Callback<GameOverlayActivated_t> m_GameOverlayActivated;
    private SteamLeaderboard_t m_SteamLeaderboard;
    private SteamLeaderboardEntries_t m_SteamLeaderboardEntries;
    /// <summary>
    /// Each call result is created once in Start and reused; Set binds one pending SteamAPICall_t
    /// to its handler.
    /// </summary>
    private CallResult<LeaderboardScoreUploaded_t> LeaderboardScoreUploaded;
    private CallResult<LeaderboardFindResult_t> LeaderboardFindResult;
    private CallResult<StoreAuthURLResponse_t> OnStoreAuthURLResponseCallResult;
    /// <summary>
    /// Buffer filled by GetAuthSessionTicket; m_pcbTicket receives the number of bytes actually
    /// written, and only that many bytes form the token.
    /// </summary>
    private byte[] m_Ticket;
    private uint m_pcbTicket;
    private HAuthTicket m_HAuthTicket;
    private GameObject m_VoiceLoopback;

    /// <summary>
    /// Set when a ticket request starts and cleared only in OnGetAuthSessionTicketResponse; the
    /// timeout coroutine leaves it set.
    /// </summary>
    private bool _getAuthTokenInProcess;
    /// <summary>
    /// The caller's completion callback; the timeout and the success path null it after invoking
    /// it, so a ticket response that arrives after the timeout reports nothing to the caller.
    /// </summary>
    private Action<bool> _onGetAuthTokenResponse;
    /// <summary>
    /// Handle to the 4-second timeout, kept so the ticket response can stop it.
    /// </summary>
    private Coroutine _authTimeoutWaiting;

    /// <summary>
    /// Achievement names set during this session; only key presence matters, and the value is
    /// always 1.
    /// </summary>
    private Dictionary<string, int> localSendedDictionary;

    /// <summary>
    /// Score held between UpdateLeaderboard and the find-result handler, truncated from float, e.g.
    /// 12.9 becomes 12.
    /// </summary>
    private int _points;

    /// <summary>
    /// The first controller that passed the checks in Start; any later duplicate disables itself.
    /// </summary>
    public static SteamController Instance
    {
        get;
        private set;
    }

    /// <summary>
    /// Raised with the hex token once a ticket arrives successfully.
    /// </summary>
    public static event Action<string> LoginSuccessfulEvent;

    /// <summary>
    /// Raised with the EResult name when the ticket request fails.
    /// </summary>
    public static event Action<string> LoginFalledEvent;

    /// <summary>
    /// Awake runs on every copy before the duplicate check in Start, so a duplicate also persists
    /// across scenes but stays disabled.
    /// </summary>
    private void Awake()
    {
        // Link the gameObject to this component with
        // DontDestroyOnLoad so it will stay no matter what scene we're on.
        DontDestroyOnLoad(gameObject);
    }

    // Use this for initialization
    private void Start()
    {
        // If the first controller fails the licence check, Instance stays null, and every guarded
        // entry point becomes a no-op.
        if (Instance != null || Application.HasProLicense() == false)
        {
            enabled = false;
            return;
        }

        Instance = this;
        // Registrations are kept in fields so that they stay referenced for the lifetime of the
        // component.
        m_SteamServersConnected = Callback<SteamServersConnected_t>.Create(OnSteamServersConnected);
        m_SteamServerConnectFailure = Callback<SteamServerConnectFailure_t>.Create(OnSteamServerConnectFailure);
        m_GetAuthSessionTicketResponse = Callback<GetAuthSessionTicketResponse_t>.Create(OnGetAuthSessionTicketResponse);
        m_ValidateAuthTicketResponse = Callback<ValidateAuthTicketResponse_t>.Create(OnValidateAuthTicketResponse);
        OnStoreAuthURLResponseCallResult = CallResult<StoreAuthURLResponse_t>.Create(OnStoreAuthURLResponse);
        LeaderboardFindResult = CallResult<LeaderboardFindResult_t>.Create(OnLeaderboardFindResult);
        LeaderboardScoreUploaded = CallResult<LeaderboardScoreUploaded_t>.Create(OnLeaderboardScoreUploaded);
        m_UserAchievementStored = Callback<UserAchievementStored_t>.Create(OnUserAchievementStored);
        m_UserStatsReceived = Callback<UserStatsReceived_t>.Create(OnUserStatsReceived);

        // Every quest state change goes to UpdateQuest, which forwards only quests whose status is
        // Completed.
        QuestsModel.Instance.OnQuestStateChanged += UpdateQuest;
        localSendedDictionary = new Dictionary<string, int>();
        m_GameOverlayActivated = Callback<GameOverlayActivated_t>.Create(OnGameOverlayActivated);
    }

    private void UpdateQuest(long changedQuestId, string questName)
    {
        var questModel = QuestsModel.Instance.GetQuestByName(questName, false);
        if (questModel != null && questModel.Status == QuestStatus.Completed)
        {
            SendCompletedQuest(questName);
        }
    }



    /// <summary>
    /// Fails at once with false if no enabled controller exists, and returns without calling back
    /// if a request is already pending. Otherwise it waits until the Steam client API responds and
    /// then requests a ticket, whose result arrives in OnGetAuthSessionTicketResponse.
    /// </summary>
    public static void GetAuthKeyAfterInitialized(Action<bool> onResponse = null)
	{
		if (SteamController.Instance == null || !SteamController.Instance.enabled)
		{
            if (onResponse != null)
		    {
                onResponse(false);
		    }
			return;
		}
        // The rejected caller's onResponse is never invoked.
        if (Instance._getAuthTokenInProcess)
        {
            Debug.LogError("Cant call SendGetAuthKey before prev call responses");
            return;
        }
        Debug.Log("Waiting steam initialization, time=" + Time.time);
        // The timeout starts before the wait for initialization, so the time spent waiting counts
        // toward the 4 seconds.
        Instance._authTimeoutWaiting = Instance.StartCoroutine(Instance.WaitForAuthKeyReceivingTimeout());
        Instance._getAuthTokenInProcess = true;
        Instance._onGetAuthTokenResponse = onResponse;
        GameController.ExecuteAfterConditionSatisfied(() => IsSteamInited(), () =>
        {
            Debug.Log("IsSteamInited==true, time=" + Time.time);
            // A fresh 1024-byte buffer is used for each request.
            Instance.m_Ticket = new byte[1024];
            Instance.m_HAuthTicket = SteamUser.GetAuthSessionTicket( Instance.m_Ticket, 1024, out Instance.m_pcbTicket );
        });
	}

	/// <summary>
	/// Any exception from the availability test is treated as not initialized.
	/// </summary>
	public static bool IsSteamInited()
	{
        bool success = true;
        try
        {
            InteropHelp.TestIfAvailableClient();
        }
        catch (Exception)
        {
            success = false;
        }
        return success;
	}

    /// <summary>
    /// Returns the text after the last "auth=" in the first argument that contains it; for
    /// "--auth=ABC", LastIndexOf gives 2, plus 5 is 7, and the result is "ABC". If no argument
    /// contains it, the result is empty.
    /// </summary>
    private string GetAuthKey(string[] arguments)
    {
        Debug.Log("GetAuthKey(string[]) called");
        foreach (string arg in arguments)
        {
            if (arg.Contains("auth="))
            {
                Debug.Log(arg);
                int idx = arg.LastIndexOf("auth=") + "auth=".Length;
                return arg.Substring(idx);
            }
        }
        Debug.Log("We have no authkey");
        return string.Empty;
    }

    void OnGetAuthSessionTicketResponse(GetAuthSessionTicketResponse_t pCallback)
    {
        // The timeout is stopped first so it cannot report false after the real response.
        StopCoroutine(_authTimeoutWaiting);
        _authTimeoutWaiting = null;
        _getAuthTokenInProcess = false;
        Debug.Log("OnGetAuthSessionTicketResponse called, result = " + pCallback.m_eResult);
        // The failure path invokes the callback but does not clear it.
        if (pCallback.m_eResult != EResult.k_EResultOK)
        {
            if (LoginFalledEvent != null)
            {
                LoginFalledEvent(pCallback.m_eResult.ToString());
            }
            if (_onGetAuthTokenResponse != null)
            {
                _onGetAuthTokenResponse(false);
            }
            return;
        }

        // Only the written bytes are encoded; BitConverter gives "0A-1B" for {0x0A, 0x1B}, and
        // removing the dashes leaves "0A1B".
        var authKeyBytes = new byte[m_pcbTicket];
        Array.Copy(m_Ticket, authKeyBytes, m_pcbTicket);
        var authKey = BitConverter.ToString(authKeyBytes).Replace("-", string.Empty);
        // Stored globally so other code can read the token.
        AppGlobalVariables.AuthTokenSteam = authKey;

        Debug.Log("Steam auth token received.");
        if (LoginSuccessfulEvent != null)
        {
            LoginSuccessfulEvent(authKey);
        }
        if (_onGetAuthTokenResponse != null)
        {
            _onGetAuthTokenResponse(true);
        }
        _onGetAuthTokenResponse = null;

    }

    /// <summary>
    /// If the caller's callback is still pending after 4 seconds, it receives false.
    /// </summary>
    IEnumerator WaitForAuthKeyReceivingTimeout()
    {
        yield return new WaitForSeconds(4.0f);
        if (_onGetAuthTokenResponse != null)
        {
            _onGetAuthTokenResponse(false);
        }
        _onGetAuthTokenResponse = null;
    }

    /// <summary>
    /// This handler and the next three only log what Steam reported.
    /// </summary>
    void OnValidateAuthTicketResponse(ValidateAuthTicketResponse_t pCallback)
    {
        Debug.Log("OnValidateAuthTicketResponse");
        print("[" + ValidateAuthTicketResponse_t.k_iCallback + " - ValidateAuthTicketResponse] - " + pCallback.m_SteamID + " -- " + pCallback.m_eAuthSessionResponse + " -- " + pCallback.m_OwnerSteamID);
        Debug.Log(pCallback.GetHashCode() + " " + pCallback.m_eAuthSessionResponse + " " + pCallback.m_OwnerSteamID + " " + pCallback.m_SteamID);
    }

    void OnSteamServersConnected(SteamServersConnected_t pCallback)
    {
        Debug.Log("OnSteamServersConnected");
        print("[" + SteamServersConnected_t.k_iCallback + " - SteamServersConnected]");
    }

    void OnSteamServerConnectFailure(SteamServerConnectFailure_t pCallback)
    {
        Debug.Log("OnSteamServerConnectFailure, result = " + pCallback.m_eResult);
        print("[" + SteamServerConnectFailure_t.k_iCallback + " - SteamServerConnectFailure] - " + pCallback.m_eResult);
    }

    void OnStoreAuthURLResponse(StoreAuthURLResponse_t pCallback, bool bIOFailure)
    {
        Debug.Log("OnStoreAuthURLResponse, result = " + bIOFailure);
        print("[" + StoreAuthURLResponse_t.k_iCallback + " - StoreAuthURLResponse] - " + pCallback.m_szURL);
    }

    /// <summary>
    /// Only counts 2 to 6 unlock anything, e.g. 4 gives "setCaptain4"; other counts do nothing.
    /// </summary>
    public static void SetNewCaptain(int count)
    {
        if (Instance == null || !Instance.enabled)
        {
            return;
        }
        if (count == 2)
        {
            SetAchievement("setCaptain2");
        }
        else if (count == 3)
        {
            SetAchievement("setCaptain3");
        }
        else if (count == 4)
        {
            SetAchievement("setCaptain4");
        }
        else if (count == 5)
        {
            SetAchievement("setCaptain5");
        }
        else if (count == 6)
        {
            SetAchievement("setCaptain6");
        }
    }

    /// <summary>
    /// Only counts 2 and 6 unlock an achievement.
    /// </summary>
    public static void SetNewAsteroid(int count)
    {
        if (Instance == null || !Instance.enabled)
        {
            return;
        }

        if (count == 2)
        {
            SetAchievement("setAsteroid2");
        }
        else if(count == 6)
        {
            SetAchievement("setAsteroid6");
        }
    }

    /// <summary>
    /// Has no guard of its own; SetAchievement performs every check.
    /// </summary>
    public static void SendActionUserCompleteTutorial()
    {
        SetAchievement("UserCompleteTutorial");
    }

    public static void SendUserReachedMiddleTutorial()
    {
        SetAchievement("UserReachedMiddleTutorial");
    }

    /// <summary>
    /// Looks up the friend whose 64-bit ID, written in decimal, equals friendId, and sends a game
    /// invite with an empty connect string. On success, onComplete is handed to SaveExternalInvite;
    /// otherwise it receives false.
    /// </summary>
    public static void InvitePlayer(string friendId, Action<bool> onComplete)
    {
        if (Instance == null || !Instance.enabled)
        {
            if (onComplete != null)
            {
                onComplete(false);
            }
            return;
        }

        // An ID of 0 marks that no friend matched.
        CSteamID id = new CSteamID(0);
        var friendCount = SteamFriends.GetFriendCount(EFriendFlags.k_EFriendFlagAll);

        for (int i = 0; i < friendCount; ++i)
        {
            var currentId = SteamFriends.GetFriendByIndex(i, EFriendFlags.k_EFriendFlagAll);
            // This is a string comparison, so friendId must be exactly the decimal form of the ID.
            if (currentId.m_SteamID.ToString() == friendId)
            {
                id = currentId;
                break;
            }
        }

        if (id.m_SteamID == 0)
        {
            if (onComplete != null)
            {
                onComplete(false);
            }
            return;
        }

		// The friend is invited first, and the server record is saved only after Steam accepts the
		// invite.
		var successInviting = SteamFriends.InviteUserToGame(id, string.Empty);
		if (successInviting)
		{
			NetworkCommandsProcessor.Instance.SaveExternalInvite(
				friendId, AuthType.STEAM, onComplete);
		}
		else if (onComplete != null)
		{
			onComplete(false);
		}
    }


    /// <summary>
    /// The checks are independent, and only levels 5, 10 and 50 unlock anything.
    /// </summary>
    public static void SendGeneralLevelUp(int level)
    {
        if (Instance == null || !Instance.enabled)
        {
            return;
        }

        if (level == 5)
        {
            SetAchievement("GeneralLevelUp5level");
        }

        if (level == 10)
        {
            SetAchievement("GeneralLevelUp10level");
        }

        if (level == 50)
        {
            SetAchievement("GeneralLevelUp50level");
        }
    }

    /// <summary>
    /// No guard here; SetAchievement performs the checks.
    /// </summary>
    public static void SendUpgradeMainBuidingToLevel(int level)
    {
        if (level == 10)
            SetAchievement("UpgradeMainBuidingToLevel10");
    }

    /// <summary>
    /// The quest name is mapped through config, and a null or empty mapping means the quest has no
    /// achievement.
    /// </summary>
    public static void SendCompletedQuest(string quest)
    {
        var achievementName = QuestsVisualizationConfig.Instance.GetSteamAchivementName(quest);
        if (string.IsNullOrEmpty(achievementName))
        {
            return;
        }
        SetAchievement(achievementName);
    }

    /// <summary>
    /// Checks, in order, the controller, the licence, the Steam build flag, and whether the
    /// achievement was already recorded.
    /// </summary>
    public static void SetAchievement(string achi)
    {
        if (Instance == null || !Instance.enabled)
        {
            return;
        }

        if (!Application.HasProLicense())
        {
            return;
        }

        if (!AppGlobalVariables.ForSteam)
        {
            return;
        }

        // Skips names already saved on the server or set earlier this session.
        if (QuestsController.ClientDataOnServerExists(achi) || Instance.localSendedDictionary.ContainsKey(achi))
        {
            return;
        }

        // Only when Steam accepts the achievement are the stats stored and the local and server
        // records written; a refused call leaves no record, so a later call tries again.
        if (SteamUserStats.SetAchievement(achi))
        {
            Instance.StoreStats();
            Instance.localSendedDictionary.Add(achi, 1);
            QuestsController.SaveClientDataOnServer(achi, 1);
        }
    }

    private void StoreStats()
    {
        print("StoreStats() - " + SteamUserStats.StoreStats());
    }

    void OnUserAchievementStored(UserAchievementStored_t pCallback)
    {
        print("[" + UserAchievementStored_t.k_iCallback + " - UserAchievementStored] - " + pCallback.m_nGameID + " -- " + pCallback.m_bGroupAchievement + " -- " + pCallback.m_rgchAchievementName + " -- " + pCallback.m_nCurProgress + " -- " + pCallback.m_nMaxProgress);
    }

    void OnUserStatsReceived(UserStatsReceived_t pCallback)
    {
        print("[" + UserStatsReceived_t.k_iCallback + " - UserStatsReceived] - " + pCallback.m_nGameID + " -- " + pCallback.m_eResult + " -- " + pCallback.m_steamIDUser);
    }

    void OnUserStatsReceived(UserStatsReceived_t pCallback, bool bIOFailure)
    {
        print("[" + 1102 + " - UserStatsReceived] - " + pCallback.m_nGameID + " -- " + pCallback.m_eResult + " -- " + pCallback.m_steamIDUser);
    }

    /// <summary>
    /// Uses two asynchronous steps: the score is saved now, the "OverAll" board is looked up, and
    /// OnLeaderboardFindResult uploads the score once the board is found.
    /// </summary>
    public static void UpdateLeaderboard(float points)
    {
        if (Instance == null || !Instance.enabled)
        {
            return;
        }
        if (!AppGlobalVariables.ForSteam)
        {
            return;
        }

        // A second call before the find result arrives overwrites this value, so the upload sends
        // the latest score.
        Instance._points = (int)points;
        SteamAPICall_t hSteamAPICall = SteamUserStats.FindLeaderboard("OverAll");
        Instance.LeaderboardFindResult.Set(hSteamAPICall);
        print("FindLeaderboard(\"Feet Traveled\") - " + hSteamAPICall);
    }

    void OnLeaderboardScoreUploaded(LeaderboardScoreUploaded_t pCallback, bool bIOFailure)
    {
        print("[" + LeaderboardScoreUploaded_t.k_iCallback + " - LeaderboardScoreUploaded] - " + pCallback.m_bSuccess + " -- " + pCallback.m_hSteamLeaderboard + " -- " + pCallback.m_nScore + " -- " + pCallback.m_bScoreChanged + " -- " + pCallback.m_nGlobalRankNew + " -- " + pCallback.m_nGlobalRankPrevious);
    }

    void OnLeaderboardFindResult(LeaderboardFindResult_t pCallback, bool bIOFailure)
    {
        print("[" + LeaderboardFindResult_t.k_iCallback + " - LeaderboardFindResult] - " + pCallback.m_hSteamLeaderboard + " -- " + pCallback.m_bLeaderboardFound);
        // A nonzero value means the board exists; otherwise nothing is uploaded.
        if (pCallback.m_bLeaderboardFound != 0)
        {
            m_SteamLeaderboard = pCallback.m_hSteamLeaderboard;
            // ForceUpdate replaces the stored entry even when the new score is lower.
            SteamAPICall_t hSteamAPICall = SteamUserStats.UploadLeaderboardScore(m_SteamLeaderboard, ELeaderboardUploadScoreMethod.k_ELeaderboardUploadScoreMethodForceUpdate, _points, null, 0);
            LeaderboardScoreUploaded.Set(hSteamAPICall);
            print("UploadLeaderboardScore(" + m_SteamLeaderboard + ", ELeaderboardUploadScoreMethod.k_ELeaderboardUploadScoreMethodForceUpdate, " + _points + ", null, 0) - " + hSteamAPICall);
        }
    }

    /// <summary>
    /// Asks Steam to open the page in the overlay, then waits up to 1.7 seconds for the
    /// overlay-activated callback and shows an alert if it never arrives.
    /// </summary>
    public static void OpenUrl(string Url)
    {
        if (Instance == null || !Instance.enabled)
        {
            return;
        }
        if (!AppGlobalVariables.ForSteam)
        {
            return;
        }
        SteamFriends.ActivateGameOverlayToWebPage(Url);
        MonoBehaviourInstance.Instance.StartCoroutine(Instance.CheckOverlayActivation((activationeHappened) =>
        {
            if (!activationeHappened)
            {
                PopUpController.Instance.showAlertWithMessageKey("STEAM_URL_OPEN_ERROR_OVERLAY_DISABLED");
            }
        }));
    }

    /// <summary>
    /// Updated only by OnGameOverlayActivated.
    /// </summary>
    public static bool OverlayActive
    {
        get;
        private set;
    }

    /// <summary>
    /// Checks the flag before the first wait, so an overlay that is already active reports true at
    /// once. It then adds deltaTime at the end of each frame until 1.7 seconds have passed, which
    /// is about 102 frames at 60 fps.
    /// </summary>
    private IEnumerator CheckOverlayActivation(Action<bool> onResponse)
    {
        const float timeout = 1.7f;
        var elapsedTime = 0.0f;
        do
        {
            if (OverlayActive)
            {
                if (onResponse != null)
                {
                    onResponse(true);
                }
                yield break;
            }

            yield return new WaitForEndOfFrame();
            elapsedTime += Time.deltaTime;
        }
        while (elapsedTime < timeout);

        if (onResponse != null)
        {
            onResponse(false);
        }
    }

    /// <summary>
    /// Any nonzero m_bActive counts as active.
    /// </summary>
    void OnGameOverlayActivated(GameOverlayActivated_t pCallback)
    {
        Debug.Log("[" + GameOverlayActivated_t.k_iCallback + " - GameOverlayActivated] - " + pCallback.m_bActive);
        OverlayActive = pCallback.m_bActive != 0;
    }

    /// <summary>
    /// For each DLC index, an installed DLC counts as bought, and one whose app ID is missing from
    /// the server's ALL_STEAM_DLC_IDS list is posted to the server.
    /// </summary>
    public static void NotifyServerAboutBoughtDLC()
    {
        if (Instance == null || !Instance.enabled)
        {
            return;
        }

        int numberOfDLCs = SteamApps.GetDLCCount();
        for (var i = 0; i < numberOfDLCs; ++i)
        {
            AppId_t appId;
            bool available;
            string name;
            const int maxLength = 2048; 
            bool success = SteamApps.BGetDLCDataByIndex(i, out appId, out available, out name, maxLength);
            bool installed = SteamApps.BIsDlcInstalled(appId);
            bool bought = installed;
            // The server list is fetched again for each DLC index.
            var allDlcs = QuestsController.GetClientDataArrayOnServer("ALL_STEAM_DLC_IDS");
            var appIdStr = appId.m_AppId.ToString();
            // A null list counts as not registered, so the DLC is posted.
            bool registeredOnServer = allDlcs != null && allDlcs.Contains(appIdStr);
            if (bought && !registeredOnServer)
            {
                NotifyServerAboutBoughtDLC(appId);
            }
        }
    }

    /// <summary>
    /// Posts the player's Steam ID and the DLC app ID as decimal strings to the configured URL.
    /// </summary>
    private static void NotifyServerAboutBoughtDLC(AppId_t appId)
    {
        var url = ConfigMaster.SteamIAPURL;
        Debug.Log("NotifyServerAboutBoughtDLC to " + url);
        var form = new WWWForm();
        form.AddField("steamid", SteamUser.GetSteamID().m_SteamID.ToString());
        form.AddField("dlcId", appId.m_AppId.ToString());
        var www = new WWW(url, form);

        // The coroutine only yields the request until it finishes; the response is not read.
        Instance.StartCoroutine(NotifyingServerAboutBoughtDLC(www));
    }

    private static IEnumerator NotifyingServerAboutBoughtDLC(WWW www)
    {
        yield return www;
    }

    /// <summary>
    /// Runs only in Steam builds, and then checks DLC after the asteroid achievement.
    /// </summary>
    public static void OnLogin()
    {
        if (!AppGlobalVariables.ForSteam)
        {
            return;
        }

        // The asteroid count is applied only when the base shown belongs to the current player.
        if (BaseView2.ShownPlayer.Id == PlayerModel.CurrPlayer.Id)
        {
            SetNewAsteroid(BaseModel.BasesCount);
        }

        NotifyServerAboutBoughtDLC();
    }
}
