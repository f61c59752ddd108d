/*
 * Keeps one shared queue of advisor notifications and decides which one the advisor view shows.
 * Game callbacks for mail, game events, mission departures, alerts, tutorial tips and battle
 * invites build notification models, and AddNotification pushes each one to the front of the
 * queue. Removal works by numeric id or by the source's string id (letter or event id). Update,
 * when called, hides a shown notification if the view asks for auto-hiding, and shows the queue
 * head once the view is free. All queue state is static; Init hooks the event-slot and arena
 * events, and Destroy detaches the same two handlers.
 */
using System;
using System.Collections.Generic;
using Arena;
using AstroLords.Domain.Events;
using AstroLords.Quests;
using AstroLords.Tutorial;
using AstroLords.UI.Events;
using Battle;

//Singleton
public class AdvisorNotificationController : IAdvisorNotificationSoundSource
{
    /// <summary>
    /// Sound hooks of IAdvisorNotificationSoundSource; each is raised by the handler for the
    /// matching kind of notification: invites, tutorial tips and mail reads.
    /// </summary>
    public event Action OnInviteToBattleSound;
    public event Action OnTutorialTipSound;
    public event Action OnMailReadSound;

    #region Properties
    public static AdvisorNotificationController Instance
    {
        get { return _instance; }
    }
    #endregion
    
    #region Initialization
    public static void Init()
    {
        // Static event subscriptions. Destroy removes exactly these two handlers, so calling Init
        // twice without Destroy in between would deliver each press and invite twice.
        EventSlotObserverBuilder.OnEventTweenButtonPressed += Instance.OnEventTweenButtonPressed;
        ArenaModel.onInviteReceived += OnInviteToBattleReceived;
    }

    public static void Destroy()
    {
        EventSlotObserverBuilder.OnEventTweenButtonPressed -= Instance.OnEventTweenButtonPressed;
        ArenaModel.onInviteReceived -= OnInviteToBattleReceived;
    }
    #endregion

    /// <summary>
    /// Created eagerly so that Instance already exists when Init subscribes its instance handler.
    /// </summary>
    private static AdvisorNotificationController _instance = new AdvisorNotificationController();
    // notification that is currently shown; if null, nothing is shown
    private static AdvisorNotificationModel _shownNotification;
    /// <summary>
    /// Pending queue with the head first. The shown notification stays in it at index 0 until it is
    /// removed or Update drops it.
    /// </summary>
    private static List<AdvisorNotificationModel> _notifications = new List<AdvisorNotificationModel>();

    /// <summary>
    /// While BattleClient.BattleEntered is true, AddNotification discards every notification whose
    /// source is not listed here.
    /// </summary>
    private static List<AdvisorNotificationModel.SourceType> _allowedNotificationsInBattle =
        new List<AdvisorNotificationModel.SourceType> {
            AdvisorNotificationModel.SourceType.BattleInvite, 
            AdvisorNotificationModel.SourceType.Tutorial};

    /// <summary>
    /// Source of ids for notifications built on the client. Each creator decrements it before use,
    /// so the first ids handed out are -10001, -10002 and so on.
    /// </summary>
    private static long _idOnClient = -10000L;

    #region Unity
    public void Update()
    {
        if (AdvisorNotificationView.Instance == null)
        {
            return;
        }
        // update advisor when necessary
        if (_shownNotification != null && AdvisorNotificationView.Instance.ShouldAutoHide)
        {
            RemoveNotification(_shownNotification);
        }
        // When the view is free, a notification still marked as shown is dropped from the queue
        // and the head is shown next. For example, with [A shown, B], A is removed, then B is
        // shown and becomes _shownNotification.
        if (AdvisorNotificationView.Instance.CanShowNotification)
        {
            if (_shownNotification != null)
            {
                _notifications.Remove(_shownNotification);
                _shownNotification = null;
            }
            // Only the head is checked, so while it cannot be shown, later entries wait behind it.
            if (_notifications.Count > 0 && _notifications[0].CanBeShown)
            {
                AdvisorNotificationView.Instance.Show(_notifications[0]);
                _shownNotification = _notifications[0];
            }
        }
    }
    #endregion

    #region Public
    private void AddNotification(AdvisorNotificationModel notification)
    {
        if (notification == null)
        {
            return;
        }
        // Notifications from sources not allowed in battle are lost, not deferred.
        if (BattleClient.BattleEntered && !_allowedNotificationsInBattle.Contains(notification.Source))
        {
            return;
        }
        if (_shownNotification != null)
        {
            AdvisorNotificationModel prevNotification = _shownNotification;
            // The shown notification is removed, which hides the view, and then reinserted, and
            // the new one goes in front of it. With A shown and queue [A,B], adding C gives
            // [C,A,B], so A comes back after C is dismissed.
            RemoveNotification(_shownNotification.Id);
            _notifications.Insert(0, prevNotification);
            _shownNotification = null;
        }
        _notifications.Insert(0, notification);
    }

    public void OnMailReceived(string id, string localizedText)
    {
        // Mail keeps the letter id as its StringId, so OnMailRead can find the notification later
        // by that letter id.
        _idOnClient--;
        AdvisorNotificationModel notification = new AdvisorNotificationModel(AdvisorNotificationModel.SourceType.Mail, _idOnClient, localizedText,
            Advisors.DIPLOMAT, id);
        AddNotification(notification);
    }

    public void OnMailRead(string letterId)
    {
        // If no queued notification carries this letter id, nothing is removed, but the sound is
        // still raised.
        RemoveNotification(letterId);
        OnMailReadSound();
    }

    public void OnEventReceived(BaseEventInfo eventInfo)
    {
        // Exploration-mission events are dropped when their notifications are switched off in
        // settings, or while the science popup is active.
        if (eventInfo.type == EventsType.EXPLORATION_MISSION && !GraphicsSettingBehaviour.ExplorationNotificationsEnabled)
        {
            return;
        }
        if (eventInfo.type == EventsType.EXPLORATION_MISSION && ScienceViewPopup.Instance != null 
                                                              && ScienceViewPopup.Instance.gameObject.activeInHierarchy)
        {
            return;
        }
        // The text and the advisor come from the item data looked up for this event.
        BaseEventItemData data = EventsController.getEventItemDataByItem(eventInfo);
        // Each game event gets its own client id; it is removed through StringId.
        _idOnClient--;
        AdvisorNotificationModel notification = new AdvisorNotificationModel(AdvisorNotificationModel.SourceType.GameEvent, _idOnClient, data.localizationInfo.Description,
            data.localizationInfo.Advisor, eventInfo.id);
        AddNotification(notification);
    }

    /// <summary>
    /// A notification with a non-empty StringId is removed through the first queue entry that
    /// shares that StringId; any other notification is removed by its own Id.
    /// </summary>
    private void RemoveNotification(AdvisorNotificationModel notification)
    {
        if (!string.IsNullOrEmpty(notification.StringId))
        {
            RemoveNotification(notification.StringId);
        }
        else
        {
            RemoveNotification(notification.Id);
        }
    }

    /// <summary>
    /// The view is hidden only if this id belongs to the shown notification; then the first queue
    /// entry with this id is removed. An id that is not in the queue changes nothing.
    /// </summary>
    private void RemoveNotification(long id)
    {
        if (_shownNotification != null && _shownNotification.Id == id)
        {
            if (AdvisorNotificationView.Instance != null)
            {
                AdvisorNotificationView.Instance.Hide();
            }
            _shownNotification = null;
        }
        for (int i = 0; i < _notifications.Count; i++)
        {
            if (_notifications[i].Id == id)
            {
                _notifications.RemoveAt(i);
                break;
            }
        }
    }

    private void RemoveNotification(string stringId)
    {
        // -1 means no queue entry has this string id, and in that case nothing is removed.
        long id = GetIdByStringId(stringId);
        if (id != -1L)
        {
            RemoveNotification(id);
        }
    }

    public void OnAdvisorClosed()
    {
        // Logs and does nothing when no notification is marked as shown.
        if (_shownNotification == null)
        {
            UnityEngine.Debug.Log("Error in OnAdvisorClosed");
            return;
        }
        
        RemoveNotification(_shownNotification.Id);
    }
    #endregion

    #region Private
    /// <summary>
    /// Linear search that returns the Id of the first entry whose StringId equals the argument, or
    /// -1 if there is none.
    /// </summary>
    private long GetIdByStringId(string stringId)
    {
        for (int i = 0; i < _notifications.Count; i++)
        {
            if (_notifications[i].StringId == stringId)
            {
                return _notifications[i].Id;
            }
        }
        return -1L;
    }

    public void ClearNotifications()
    {
        // Walks backwards because each removal shrinks the list; walking forwards would skip
        // entries.
        for (int i = _notifications.Count - 1; i >= 0; i--)
        {
            RemoveNotification(_notifications[i].Id);
        }
        // Reset even when the shown notification was no longer in the queue.
        _shownNotification = null;
    }

    private void OnEventTweenButtonPressed(string id)
    {
        RemoveNotification(id);
    }

    public void OnMissionDepartured()
    {
        // Mission-departure notifications are the only kind that AdvisorNotificationItemView hides
        // automatically.
        _idOnClient--;
        string message = AstroLordsLocalization.getValue("GAME_MISSION_DEPARTED");
        AdvisorNotificationModel notification = new AdvisorNotificationModel(AdvisorNotificationModel.SourceType.MissionDeparture, _idOnClient, message, 
            Advisors.SPY, null);
        AddNotification(notification);
    }

    public void OnAlertShown(string messageKey)
    {
        // messageKey is a localization key; the alert is voiced by the MAIN advisor.
        _idOnClient--;
        string message = AstroLordsLocalization.getValue(messageKey);
        AdvisorNotificationModel notification = new AdvisorNotificationModel(AdvisorNotificationModel.SourceType.Alert, _idOnClient, message,
            Advisors.MAIN, null);
        AddNotification(notification);
    }

    public void OnTutorialTipReceived(string tipKey, Advisors tipAdvisor)
    {
        // The queue is emptied first, so the tutorial tip ends up as the only notification left.
        ClearNotifications();
        _idOnClient--;
        string message = AstroLordsLocalization.getValue(tipKey);
        AdvisorNotificationModel notification = new AdvisorNotificationModel(AdvisorNotificationModel.SourceType.Tutorial, _idOnClient, message,
            tipAdvisor, null);
        AddNotification(notification);
        OnTutorialTipSound();
    }

    public static void OnInviteToBattleReceived(PresetBattleModel invite)
    {
        // Deferred until popups are initialized, so battle state and scene are read when the
        // callback runs, not when the invite arrives.
        GameController.Instance.WaitForPopupsInitedAndCall(() =>
                                                                {
                                                                    // In battle, the invite becomes an advisor
                                                                    // notification, since BattleInvite is allowed there.
                                                                    // Outside battle, the invitation window opens unless
                                                                    // the scene is "fight". The sound is raised whenever
                                                                    // Instance is set.
                                                                    if (BattleClient.BattleEntered)
                                                                    {
                                                                        string message = AstroLordsLocalization.getValue("YOU_HAVE_INVITE_TO_BATTLE");
                                                                        AdvisorNotificationModel notification = new AdvisorNotificationModel(AdvisorNotificationModel.SourceType.BattleInvite, -1L, message,
                                                                            Advisors.MILITARIST, null);
                                                                        if (Instance != null)
                                                                        {
                                                                            Instance.AddNotification(notification);
                                                                        }
                                                                    }
                                                                    else if (Scene.CurrentScene != "fight")
                                                                    {
                                                                        InvitationArrivedWindow.Show(invite);
                                                                    }
                                                                    if (Instance != null)
                                                                        Instance.OnInviteToBattleSound();
                                                                });
    }
    #endregion
}
