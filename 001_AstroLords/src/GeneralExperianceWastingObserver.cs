/*
 * Static memory of the lord ids that have already been shown the hungry alert or the science-cap
 * alert. Each alert appears once per lord until its condition clears. Init must be called before
 * ShowAlertIfNeeded, because the lists start null.
 */
using System;
using AstroLords.Domain;
using System.Collections.Generic;
using UnityEngine;

public class GeneralExperianceWastingObserver
{
    static bool _showAlertOnLordUpdate;

    static List<long> _generalIdsThatHasShownHungryAlerts;
    static List<long> _generalIdsThatHasShownScienceAlerts;

    public GeneralExperianceWastingObserver ()
	{
	}

    public static void Init()
    {
        _generalIdsThatHasShownHungryAlerts = new List<long>();
        _generalIdsThatHasShownScienceAlerts = new List<long>();
    }

    void Awake()
    {
        _showAlertOnLordUpdate = true;
    }

    public static void ShowAlertIfNeeded(LordInfo shownLord)
    {
        if (shownLord == null)
            return;
     
        // At most one alert per call, and hunger comes first. A lord who is newly hungry and
        // capped gets the hunger alert now. The science alert comes on a later call, once the
        // hungry check fails because the id is already stored.
        if(shownLord.IsHungry && !_generalIdsThatHasShownHungryAlerts.Contains(shownLord.Id))
        {
            PopUpController.Instance.showAlertWithMessageKey("GENERAL_ISHUNGRY");
            _generalIdsThatHasShownHungryAlerts.Add(shownLord.Id);
        }
        else if(shownLord.LevelupBlockedByScience && !_generalIdsThatHasShownScienceAlerts.Contains(shownLord.Id))
        {
            PopUpController.Instance.showAlertWithMessageKey("GENERAL_LEVEL_IS_CAPPED_BY_SCIENCE");
            _generalIdsThatHasShownScienceAlerts.Add(shownLord.Id);
        }

        // Clearing the id when the condition ends lets the alert show again if the condition comes
        // back.
        if (!shownLord.IsHungry)
        {
            _generalIdsThatHasShownHungryAlerts.Remove(shownLord.Id);
        }
        if(!shownLord.LevelupBlockedByScience)
        {
            _generalIdsThatHasShownScienceAlerts.Remove(shownLord.Id);
        }
    }
  }
