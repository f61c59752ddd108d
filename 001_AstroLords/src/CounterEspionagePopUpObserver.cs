/*
 * Drives the counter-espionage popup, in which the player sends spies against a user's activity on
 * one of their bases. When new data is bound it records the selected base, refreshes a cooldown
 * countdown, shows the send button only when spies are chosen, and shows the other user's avatar.
 * A once-a-second timer keeps the countdown current while the popup is enabled. The slider buttons
 * change the spy count by one and push the data back to the bindings.
 */
using UnityEngine;
using System;
using AstroLords.Base;
using AstroLords.Domain;
using AstroLords.Domain.Base;
using AstroLords.UI.Missions;
using AstroLords.Missions;
using Assets.Scripts.Utilities;
using AstroLords.Domain.Missions;
using AstroLords.Players;
using AstroLords.Services;
using AstroLords.Ui.Tooltip;
using AstroLords.Buffs;
using AstroLords.Configs;
using System.Linq;
using Assets.Scripts.MessageSystem;

public class CounterEspionagePopUpObserver : BaseRecursiveDataTypeObserverBehaviour<CounterEspionagePopUpData>
{
    [SerializeField] private GameObject _timeObject;
    [SerializeField] private UILabel _timelabel;
    [SerializeField] private GameObject _btnSendSpies;
    [SerializeField] private AvatarView _avatar;

    public override void OnEnable()
    {
        base.OnEnable();
        // Subscribing in OnEnable and removing in OnDisable keeps the shared timer from ticking a
        // hidden popup.
        SingleTimer.Instance.OnceASecond += Timer_OnceASecond;
    }

    public override void OnDisable()
    {
        base.OnDisable();
        SingleTimer.Instance.OnceASecond -= Timer_OnceASecond;
    }

    protected override void DataHasChanged(string key, CounterEspionagePopUpData data)
    {
        base.DataHasChanged(key, data);

        // Stores the current base as the previous selection before the UI is refreshed from this
        // data.
        data.previousSelectedBase = data.currentBase;

        Timer_OnceASecond();
        // The send button is hidden while zero or fewer spies are chosen.
        GameObjectUtils.setActive(_btnSendSpies, data.spies > 0);
        SetValueToListener(data, gameObject);
        _avatar.SetUser(data.interactingUserName);
    }

    public void OnSendCounterEspionageClick()
    {
        // Sends the chosen base id, spy count and user name, then closes every popup at once
        // without waiting for the response.
        DiplomacyService.instance.CreateCounterEspionage(GetData.currentBase.id, GetData.spies, GetData.interactingUserName, null);
        PopUpController.Instance.closeAllPopups();
    }

    void Timer_OnceASecond()
    {
        if (Data == null) { return; }

        long timeRemain = EspionageRemainngTime;
        // Example: banish attempt at 1000, cooldown 300 and server tick 1200 give 100 remaining,
        // so the timer shows; at tick 1300 or later it hides.
        _timeObject.SetActive(timeRemain > 0);

        if (timeRemain <= 0) { return; }

        _timelabel.text = Math.Max(0, timeRemain).ToDayHourMinutesSecondsString(3);
    }

    private long EspionageRemainngTime
    {
        // Remaining cooldown is the last banish attempt time plus the configured cooldown
        // interval, minus the current server tick.
        get { return GetData.banishAttemptDate + ConfigController.Instance.getConfig<DiplomacyConfig>().espionageBanishCooldownInterval - AppUtils.serverTick; }
    }

    public void OnSliderIncrease()
    {
        if (GetData == null) { return; }

        // No bound is enforced here on the count; the new value goes out through UpdateData.
        GetData.spies += 1;
        UpdateData();
    }

    public void OnSliderDecrease()
    {
        if (GetData == null) { return; }

        GetData.spies -= 1;
        UpdateData();
    }
}
