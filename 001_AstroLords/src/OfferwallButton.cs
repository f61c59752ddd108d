/*
 * Offerwall entry button that opens the popup and counts down to the earliest expiry among started
 * timed offers. It recomputes that quest when enabled and whenever QuestsModel notifies it, and
 * refreshes the countdown every frame.
 */
using System.Collections.Generic;
using AstroLords.Observers;
using AstroLords.Quests;
using Assets.Scripts.AstroLords.Config;
using UnityEngine;

public class OfferwallButton : MonoBehaviour, IObserver
{

    [SerializeField] private TimeOutputLabel _time;

    private QuestModel _firstOfferToTimeout;

	private void OnEnable()
    {
        QuestsModel.Instance.AddObserver(this);
        CalcFirstTimeoutQuest();
	}

	private void OnDisable()
    {
        QuestsModel.Instance.RemoveObserver(this);
	}

    public void OnClick()
    {
        OfferwallView.Show();
    }

    public void UpdateData(IObservable data)
    {
        CalcFirstTimeoutQuest();
    }

    private void CalcFirstTimeoutQuest()
    {
        _firstOfferToTimeout = null;
        List<QuestModel> shownQuests = OfferwallView.CalcShownQuests(OfferwallView.Tabs.TimedOffers);
        foreach (QuestModel q in shownQuests)
        {
            if (q.Status != QuestStatus.Started)
            {
                continue;
            }
            // Keeps the smallest ExpirationTime; on a tie, the first quest found stays.
            if (_firstOfferToTimeout == null || _firstOfferToTimeout.ExpirationTime > q.ExpirationTime)
            {
                _firstOfferToTimeout = q;
            }
        }
    }

    private void Update()
    {
        _time.gameObject.SetActive(_firstOfferToTimeout != null);
        if (_firstOfferToTimeout == null)
        {
            return;
        }
        // Time left is expiration minus the current server tick, in the same units as those ticks.
        // The label stays hidden while no started timed offer exists.
        _time.Duration = _firstOfferToTimeout.ExpirationTime - AppGlobalVariables.ServerTick;
    }

}
