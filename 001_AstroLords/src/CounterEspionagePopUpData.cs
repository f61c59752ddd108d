/*
 * Holds the counter-espionage pop-up state: the player's bases, the espionage storages keyed by
 * base id, and the interacting user. Picking a base resets the spy count to that base's full
 * spies. The activity and banish date are read from that base's storage. A null base list leaves
 * everything unset except the user name.
 */
using AstroLords.Configs;
using System.Collections.Generic;
using UnityEngine;
using AstroLords.Domain.Base;
using AstroLords.Domain.Diplomacy;
using AstroLords.Domain.Espionage;
using AstroLords.Player;
using AstroLords.Services;


public class CounterEspionagePopUpData {

    public readonly List<ExtendedBaseInfo> bases;
    public readonly Dictionary<long, EspionageActivityStorage> storages;
    public readonly string interactingUserName;

    ExtendedBaseInfo mCurentBase;

    public ExtendedBaseInfo previousSelectedBase;

    public CounterEspionagePopUpData(string interactingUserName, List<ExtendedBaseInfo> basesMap, Dictionary<long, EspionageActivityStorage> storages)
    {
        this.interactingUserName = interactingUserName;
        // With no bases, bases, storages and currentBase stay null, and activity then returns
        // null.
        if(basesMap == null)
        {
            return;
        }

        bases = basesMap;
        this.storages = storages;
        // The base list must not be empty, because index 0 becomes the default selection.
        currentBase = bases[0];
        previousSelectedBase = null;
        this.spies = currentBase.spies;
    }

    public ExtendedBaseInfo currentBase
    {
        get 
        {
            return mCurentBase;
        }

        set
        {
            mCurentBase = value;
            if (mCurentBase != null) 
            {
                this.spies = mCurentBase.spies;
            }
        }
    }

    private int _spies;  
    public int spies
    {
        set
        {
            // The count is held in [0, currentBase.spies], so a base must be selected before this
            // is set.
            _spies = Mathf.Clamp(value, 0, this.currentBase.spies);
        }

        get
        {
            return _spies;
        }
    }

    public EspionageActivityInfo activity
    {
        get
        {
            if(bases == null)
            {
                return null;
            }


            // The storage is looked up by the current base id, so a base with no storage entry
            // throws KeyNotFoundException.
            return this.storages[this.currentBase.id].GetActivityByName(interactingUserName);
        }
    }

    public long banishAttemptDate
    {
        get 
        {
            return this.storages[this.currentBase.id].banishAttemptDate;
        }
    }
}
