/*
 * Holds the union counter-espionage pop-up data: the player's bases, the union's bases, the
 * interacting user, and an activity map that starts empty. Both selections default to the first
 * entry. Spies is always clamped against the live spy count that BasesService reports for the
 * current base.
 */
using System.Collections.Generic;
using UnityEngine;
using AstroLords.Configs;
using AstroLords.Domain.Base;
using AstroLords.Domain.Diplomacy;
using AstroLords.Domain.Espionage;
using AstroLords.Domain.Missions;
using AstroLords.Player;
using AstroLords.Services;



public class UnionCounterEspionageData
{
    public readonly List<BaseInfo> bases;
    public readonly List<BaseInfo> unionBases;
    public readonly string interactingUserName;
    public readonly Dictionary<long,EspionageActivityInfo> enemyActivityMap;

    public BaseInfo currentBase;
    public BaseInfo currentUnionBase;
    public EspionageActivityInfo enemyActivity;

    public UnionCounterEspionageData(List<BaseInfo> userBases, List<BaseInfo> unionBases, string interactingUserName)
    {
        this.bases = userBases;
        this.unionBases = unionBases;
        this.interactingUserName = interactingUserName;
        this.enemyActivityMap = new Dictionary<long,EspionageActivityInfo>();
        // An empty list leaves its selection null. Spies and AvailiableSpies need currentBase to
        // be non-null.
        this.currentBase = bases.Count > 0 ? bases[0] : null;
        this.currentUnionBase = unionBases.Count > 0 ? unionBases[0] : null;
    }

    private int _spies;  
    public int Spies
    {
        set
        {
            _spies = Mathf.Clamp(value, 0, BaseService<BasesService>.instance.getSpiesOnBase(this.currentBase.id));
        }

        get
        {
            // The getter clamps again and stores the result, so a value set earlier shrinks if the
            // base lost spies. Example: set to 8 with 5 now on the base, reads back as 5.
            _spies = Mathf.Clamp(_spies, 0, BaseService<BasesService>.instance.getSpiesOnBase(this.currentBase.id));
            return _spies;
        }
    }

    public int AvailiableSpies 
    {
        get 
        {
            return BaseService<BasesService>.instance.getSpiesOnBase(this.currentBase.id);
        }
    }
}
