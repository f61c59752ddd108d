/*
 * Static controller that loads player profiles from the server into cached ProfileModel instances
 * and handles gifts, battle replays and a delayed replays popup. GetRecentModel chains
 * SendGetPersonalData and then SendGetProfileData, fills one model, and registers it in the cache
 * before calling back. Saving or deleting a replay re-fetches the list through GetBattleReplays so
 * the cached own model matches the server. OnLogin must run before any lookup because it creates
 * the model cache. Init creates the buffable that ReplayLimit reads, and Update, which counts with
 * Time.deltaTime, runs the countdown that OpenRepaysWhenPossible starts.
 */
using AstroLords.Buffs;
using AstroLords.Domain;
using AstroLords.Domain.Profile;
using AstroLords.Notifications;
using AstroLords.Player;
using Astrolords.Datatypes;
using Assets.Scripts.AstroLords.Config;
using Assets.Scripts.AstroLords.Net;
using System;
using System.Collections.Generic;

using UnityEngine;


public class ProfileController2
{
    /// <summary>
    /// Raised for a profile notification only after the current player's model has been refreshed,
    /// so handlers can read the updated profile.
    /// </summary>
    public static event Action<ProfileGift> OnGiftReceived;

    /// <summary>
    /// Seconds of unblocked frames to wait before opening the replays view.
    /// </summary>
    private const float DelayBeforeShowReplays = 1.0f;
    /// <summary>
    /// Player whose replays are waiting to be shown; null or empty means no request is pending.
    /// </summary>
    private static string _replaysOwnerName;
    private static float _remainingDelay;

    /// <summary>
    /// The current player's personal data, reused by SendGetPersonalData. It is cleared on login
    /// and in Init so a new session fetches it again.
    /// </summary>
    private static PersonalData _ownPersonalData;

    public static void OnLogin()
    {
        // Replaces the cache and drops models left from a previous session; GetCached and Add need
        // it to exist.
        ProfileModel.Init();

        NotificationManager.NotificationReceived += OnNotificationReceived;

        _ownPersonalData = null;
    }

    public static void OnLogout()
    {
        NotificationManager.NotificationReceived -= OnNotificationReceived;

        // The buffable exists only after Init, so logging out before Init leaves nothing to
        // destroy.
        if (ReplayLimitBuffable != null)
        {
            ReplayLimitBuffable.Destroy();
            ReplayLimitBuffable = null;
        }
    }
    private static void OnNotificationReceived(Notification notification)
    {
        if (!notification.IsProfile)
            return;

        // With no subscribers the profile is not refreshed at all.
        if (OnGiftReceived != null)
        {
            // forceUpdate bypasses the expiry check so the new gift is included; the handler runs
            // whatever the outcome of the request.
            GetRecentModel(PlayerModel.CurrPlayerName, true, delegate(ProfileModel model, string error)
            {
                OnGiftReceived(((ProfileNotification)notification).profileGift);
            });
        }
    }

    /// <summary>
    /// A cached model that is fresh, with no forced update, is returned at once with an empty
    /// error. Otherwise personal data is fetched first and profile data second, and a failure at
    /// either step reports a null model.
    /// </summary>
    public static void GetRecentModel(string name, bool forceUpdate, Action<ProfileModel, string> onResponse)
    {
        ProfileModel oldModel = ProfileModel.GetCached(name);
        if (oldModel != null && !oldModel.Expired && !forceUpdate)
        {
            onResponse(oldModel, string.Empty);
            return;
        }

        // Reusing the cached instance means observers already attached to it receive the update.
        ProfileModel model;
        if (oldModel == null)
            model = new ProfileModel();
        else
            model = oldModel;

        SendGetPersonalData(name, delegate(PersonalData personalData)
            {
                if (personalData == null)
                {
                    // The personal data path carries no error string, so a generic code is
                    // reported.
                    onResponse(null, AppGlobalConstants.ErrorCodes.Unknown);
                    return;
                }
                model.UpdatePersonalData(personalData);

                SendGetProfileData(name, delegate(ProfileData profileData, string error)
                {
                    if (profileData == null)
                    {
                        onResponse(null, error);
                        return;
                    }
                    model.UpdateProfileData(profileData);

                    // Checked again after the asynchronous calls because another request may have
                    // cached the same name in the meantime; adding only when the name is absent
                    // avoids a duplicate key.
                    oldModel = ProfileModel.GetCached(name);
                    if (oldModel == null)
                        ProfileModel.Add(model);

                    onResponse(model, error);
                });
        });
    }

    /// <summary>
    /// The profile model must already be cached, usually through GetRecentModel. If it is missing,
    /// an error is logged and onResponse is never called. Replays are fetched only when older than
    /// the model's interval, and onResponse receives the model even if that fetch fails.
    /// </summary>
    public static void GetRecentReplays(string name, bool forceUpdate, Action<ProfileModel> onResponse)
    {
        ProfileModel model = ProfileModel.GetCached(name);
        if (model == null)
        {
            Debug.LogError("Cant show replays profile model should exist first");
            return;
        }

        if (model.ReplaysExpired)
        {
            GetBattleReplays(model, delegate(bool success)
            {
                onResponse(model);
            });
        }
        else
        {
            onResponse(model);
        }
    }

    /// <summary>
    /// Only records the request; Update opens the view later. A second call replaces the name and
    /// restarts the full delay.
    /// </summary>
    public static void OpenRepaysWhenPossible(string playerName)
    {
        _replaysOwnerName = playerName;
        _remainingDelay = DelayBeforeShowReplays;
    }

    /// <summary>
    /// The countdown advances only on frames when popups are initialised, no battle or replay
    /// command is under way, and no scene is loading. Blocked frames are not counted, so at 60 fps
    /// the view opens after about 60 unblocked frames.
    /// </summary>
    public static void Update()
    {
        if (string.IsNullOrEmpty(_replaysOwnerName))
            return;

        if (PopUpController.Instance == null || !PopUpController.Instance.PopupsInitedNotBetweenScene)
            return;

        if (BattleClient.BattleEntered || Battle.BattleRepeatController.Instance.GetBattleReplayCommandSent)
            return;

        if (!string.IsNullOrEmpty(LoadingSceneController.Instance.LoadingSceneName))
            return;

        _remainingDelay -= Time.deltaTime;

        if (_remainingDelay > 0)
            return;

        // Clearing the name stops the countdown until the next request.
        ProfileView2.Show(_replaysOwnerName,true);
        _replaysOwnerName = null;
    }

    /// <summary>
    /// Rebuilds the replay limit from the configured initial value and destroys any previous
    /// buffable so only one remains. PlayerModel.CurrPlayer must already be set.
    /// </summary>
    public static void Init()
    {
        int limit = ConfigBattleRepeat.Instance.InitialLimit;
        if (ReplayLimitBuffable != null)
            ReplayLimitBuffable.Destroy();
        ReplayLimitBuffable = new BuffableInt(limit, "/USER/BATTLE_REPEAT/LIMIT/", PlayerModel.CurrPlayer.Id, new PredicatesCollection());
        _ownPersonalData = null;
    }

    public static BuffableInt ReplayLimitBuffable { get; private set; }
    /// <summary>
    /// Usable only after Init; before it, and after logout, ReplayLimitBuffable is null.
    /// </summary>
    public static int ReplayLimit { get { return ReplayLimitBuffable.Value; } }

    /// <summary>
    /// For the current player, personal data is requested once and then served from
    /// _ownPersonalData. For any other name no request is sent: a local record with only the name
    /// and empty email and avatar fields is passed back synchronously.
    /// </summary>
    private static void SendGetPersonalData(string name, Action<PersonalData> onResponse)
    {
        if (name == PlayerModel.CurrPlayerName)
        {
            if (_ownPersonalData != null)
            {
                if (onResponse != null)
                    onResponse(_ownPersonalData);
            }
            else
            {
                CommandData requestData = new CommandData(ServerCommand.ProfileGetPersonalData);
                NetworkCommandsProcessor.SendToServer(requestData, delegate(CommandData responseData, CommandData requestData2)
                {
                    PersonalData personalData = new PersonalData(responseData);
                    // Stored so that later calls for the own profile skip the request.
                    _ownPersonalData = personalData;
                    if (onResponse != null)
                        onResponse(personalData);
                });
            }
        }
        else
        {
            if (onResponse != null)
            {
                PersonalData personalData = new PersonalData(name, string.Empty, string.Empty);
                onResponse(personalData);
            }
        }
    }

    /// <summary>
    /// The own profile uses a request with no parameters, while another player is identified by
    /// "interactingUserName". profileData is null whenever the response carries an error, and the
    /// error string is passed on in both cases.
    /// </summary>
    public static void SendGetProfileData(string name, Action<ProfileData, string> onResponse)
    {
        if (name == PlayerModel.CurrPlayerName)
        {
            CommandData requestData = new CommandData(ServerCommand.ProfileGetProfileData);
            NetworkCommandsProcessor.SendToServer(requestData, delegate(CommandData responseData, CommandData requestData2)
            {
                string error = NetworkCommandsProcessor.GetError(responseData);
                ProfileData profileData = null;
                if (string.IsNullOrEmpty(error))
                    profileData = new ProfileData(responseData, true, null);
                if (onResponse != null)
                    onResponse(profileData, error);
            });
        }
        else
        {
            CommandData requestData = new CommandData(ServerCommand.ProfileGetOtherProfile);
            requestData.SetString("interactingUserName", name);
            NetworkCommandsProcessor.SendToServer(requestData, delegate(CommandData responseData, CommandData requestData2)
            {
                // Makes the player known to PlayerModel, so ProfileModel.UpdateProfileData can
                // later look it up and update its generals.
                PlayerModel player = PlayerModel.GetPlayer(name);
                if (player == null)
                    PlayerModel.AddPlayer(name, false, false);
                string error = NetworkCommandsProcessor.GetError(responseData);
                ProfileData profileData = null;
                if (string.IsNullOrEmpty(error))
                    profileData = new ProfileData(responseData, false, name);
                if (onResponse != null)
                    onResponse(profileData, error);
            });
        }
    }

    /// <summary>
    /// The request carries name, type, category and text; deuterium is used only to lower the local
    /// count after the server reports success. On success a confirmation is shown, and the gift is
    /// added to the recipient's cached model, if there is one, with the server time "servt". On
    /// failure only an alert keyed by the server error is shown.
    /// </summary>
    public static void SendUserGift(string name, string type, GiftCategory category, string text, int deuterium)
    {
        CommandData requestData = new CommandData(ServerCommand.ProfileSendUserGift);
        requestData.SetString("interactingUserName", name);
        requestData.SetString("type", type);
        requestData.SetString("category", category.ToString());
        requestData.SetString("text", text);

        NetworkCommandsProcessor.SendToServer(requestData, delegate(CommandData responseData, CommandData requestData2)
        {
            if (!NetworkCommandsProcessor.GetSuccess(responseData))
            {
                PopUpController.Instance.showAlertWithMessageKey(NetworkCommandsProcessor.GetError(responseData));
                return;
            }

            PopUpController.Instance.showLocalizedMessage("PROFILE_GIFT_SEND");
            PlayerModel.CurrPlayer.SubtractFromEntitiesCount(EntityType.Deuterium, deuterium);

            ProfileModel model = ProfileModel.GetCached(name);
            long sendTime = responseData.GetLong("servt");

            if (model != null)
                model.AddGift(PlayerModel.CurrPlayerName, type, category, text, sendTime);
        });
    }
    
    /// <summary>
    /// Own replays are requested without a name, and another player's replays by "name". On success
    /// the "saved" and "recentlyFinished" arrays under "data" become RepeatInfo lists that are
    /// stored on the model, and true is reported. On failure false is reported and the model is
    /// left unchanged. A null model still sends the request as the current player.
    /// </summary>
    public static void GetBattleReplays(ProfileModel model, Action<bool> onResponse)
    {
        CommandData requestData = new CommandData(ServerCommand.ProfileGetBattleRepeats);

        if (model != null && model.Name != PlayerModel.CurrPlayerName)
        {
            requestData.SetString("name", model.Name);
        }
        NetworkCommandsProcessor.SendToServer(requestData, delegate(CommandData responseData, CommandData requestData2)
        {
            if (!NetworkCommandsProcessor.GetSuccess(responseData))
            {
                if (onResponse != null)
                    onResponse(false);
                return;
            }
            List<RepeatInfo> savedRepeats = new List<RepeatInfo>();
            List<RepeatInfo> recentlyFinishedRepeats = new List<RepeatInfo>();

            CommandData data = responseData.GetCommandData("data");
            foreach (CommandData repeatData in data.GetArray("saved"))
                savedRepeats.Add(new RepeatInfo(repeatData));

            data = responseData.GetCommandData("data");
            foreach (CommandData repeatData in data.GetArray("recentlyFinished"))
                recentlyFinishedRepeats.Add(new RepeatInfo(repeatData));

            if (model != null)
                model.UpdateReplays(savedRepeats, recentlyFinishedRepeats);
            if (onResponse != null)
                onResponse(true);
        });
    }

    /// <summary>
    /// After a successful save the own replay list is fetched again so it includes the new entry,
    /// and onResponse reports that refresh's result with an empty error. A failed save reports
    /// false with the server error.
    /// </summary>
    public static void SendSaveBattleReplay(string id, string name, Action<bool, string> onResponse)
    {
        CommandData requestData = new CommandData(ServerCommand.ProfileSaveBattleRepeat);

        requestData.SetString("battleId", id);
        requestData.SetString("name", name);

        NetworkCommandsProcessor.SendToServer(requestData, delegate(CommandData responseData, CommandData requestData2)
        {
            if (!NetworkCommandsProcessor.GetSuccess(responseData))
            {
                if (onResponse != null)
                    onResponse(false, NetworkCommandsProcessor.GetError(responseData));
                return;
            }

            // The confirmation appears before the refresh completes.
            PopUpController.Instance.showAlertWithMessageKey("REPLAY_SAVED");

            ProfileModel model = ProfileModel.GetCached(PlayerModel.CurrPlayer.Name);
            GetBattleReplays(model, delegate(bool success)
            {
                if (onResponse != null)
                    onResponse(success, string.Empty);
            });

        });
    }

    /// <summary>
    /// Identified by battle id only. After a successful delete the own list is re-fetched so the
    /// removed entry disappears, and onResponse reports that fetch's result.
    /// </summary>
    public static void SendDeleteBattleRepeat(RepeatInfo battleRepeat, Action<bool> onResponse)
    {
        CommandData requestData = new CommandData(ServerCommand.ProfileDeleteBattleRepeat);

        requestData.SetString("battleId", battleRepeat.id);

        NetworkCommandsProcessor.SendToServer(requestData, delegate(CommandData responseData, CommandData requestData2)
        {
            if (!NetworkCommandsProcessor.GetSuccess(responseData))
            {
                if (onResponse != null)
                    onResponse(false);
                return;
            }

            ProfileModel model = ProfileModel.GetCached(PlayerModel.CurrPlayer.Name);
            ProfileController2.GetBattleReplays(model, delegate(bool success)
            {
                if (onResponse != null)
                    onResponse(success);
            });

        });
    }

    /// <summary>
    /// Builds one LordInfo per entry of "lords", so an empty array gives an empty list. Without
    /// playerName the lords are bound to the player shown in BaseView2; a name unknown to
    /// PlayerModel binds them to id -1.
    /// </summary>
    public static List<LordInfo> ParseLords(CommandData data, string playerName = null)
    {
        List<LordInfo> lords = new List<LordInfo>();

        foreach (CommandData generalTroopData in data.GetArray("lords"))
        {
            LordInfo lord = new LordInfo();

            long playerId;
            if (string.IsNullOrEmpty(playerName))
                playerId = BaseView2.ShownPlayer.Id;
            else
            {
                PlayerModel player = PlayerModel.GetPlayer(playerName);
                if (player == null)
                    playerId = -1;
                else
                    playerId =player.Id;
            }

            lord.ApplyCommandData(generalTroopData, playerId);


            lords.Add(lord);
        }

        return lords;
    }

    /// <summary>
    /// Changes only the cached own model; if it is not cached, nothing is recorded locally.
    /// </summary>
    public static void AddAward(string awardName)
    {
        ProfileModel model = ProfileModel.GetCached(PlayerModel.CurrPlayerName);
        if (model == null)
            return;
        model.AddAward(awardName);
    }
}
