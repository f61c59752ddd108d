/*
 * Lays out one replay team. A starbase, or if there is none a boss, gets its own view. The other
 * ships are sorted and fill the slot list. When the team does not fit, the last slot is swapped
 * for a "too many ships" marker.
 */
using Aratog.Extension;
using Astrolords.Datatypes;
using AstroLords.Domain;
using AstroLords.Domain.Artefacts;
using AstroLords.Domain.Battles;
using AstroLords.Domain.Charts;
using AstroLords.Domain.Clans;
using AstroLords.Domain.Diplomacy;
using AstroLords.Domain.Fractions;
using AstroLords.Domain.Government;
using AstroLords.Domain.LoadingScreen;
using AstroLords.Domain.Modifiers;
using AstroLords.Domain.Payment;
using AstroLords.Domain.Planets;
using AstroLords.Domain.Queues;
using AstroLords.Domain.Quests;
using AstroLords.Domain.Shipyards;
using AstroLords.Domain.Ui;
using AstroLords.Domain.Research;
using AstroLords.Scripts.Domain.Battles.BattleLogic;
using AstroLords.Scripts.Services;
using AstroLords.Scripts.Tutorial;
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;


public class ReplayTeamView : MonoBehaviour
{
    [SerializeField]
    private ReplayShipView _starbaseView;
    [SerializeField]
    private ReplayShipView _bossView;
    [SerializeField]
    private List<ReplayShipView> _shipViews;
    [SerializeField]
    private GameObject _tooManyShipsView;

    /// <summary>
    /// Removes the starbase or boss from the passed list, so the caller's list is changed. If both
    /// are present, only the starbase gets its own view and the boss stays in the list as a normal
    /// ship.
    /// </summary>
    public void Show(List<RepeatInfo.Ship> ships, bool spoilersOn)
    {
        RepeatInfo.Ship starbase = null;
        RepeatInfo.Ship boss = null;
        foreach (var ship in ships)
        {
            if (Battle.ShipBase.IsStarbase(ship.ShipType))
            {
                starbase = ship;
                break;
            }
        }
        foreach (var ship in ships)
        {
            if (Battle.ShipBase.IsBoss(ship.ShipType))
            {
                boss = ship;
                break;
            }
        }

        if (starbase != null)
        {
            ships.Remove(starbase);
            _starbaseView.gameObject.SetActive(true);
            _starbaseView.Show(starbase, spoilersOn);
            _bossView.gameObject.SetActive(false);
        }
        else if (boss != null)
        {
            ships.Remove(boss);
            _bossView.gameObject.SetActive(true);
            _bossView.Show(boss, spoilersOn);
            _starbaseView.gameObject.SetActive(false);
        }
        else
        {
            _bossView.gameObject.SetActive(false);
            _starbaseView.gameObject.SetActive(false);
        }

        ships.Sort(SortingShips);

        int shipInd = 0;
        // When a starbase or boss is shown, the first two ship slots are hidden.
        int skipCout = 2;
        for (var i = 0; i < _shipViews.Count; i++)
        {
            if (i < skipCout && (starbase != null || boss != null))
            {
                _shipViews[i].gameObject.SetActive(false);
                // Skipped slots do not advance shipInd, so ships start filling at slot 2.
                continue; 
            }
            if (ships.Count <= shipInd)
            {
                _shipViews[i].gameObject.SetActive(false);
            }
            else
            {
                _shipViews[i].gameObject.SetActive(true);
                _shipViews[i].Show(ships[shipInd], spoilersOn);
            }
            shipInd++;
        }
        // For example, with 8 slots and a starbase plus 7 other ships: slots 2–7 show ships 0–5,
        // and the count is 7 + 2 = 9, which is more than 8. The last slot is then hidden and the
        // overflow marker is shown.
        var shipCount = ships.Count + (starbase != null || boss != null ? skipCout : 0);
        if (shipCount > _shipViews.Count)
        {
            _shipViews[_shipViews.Count - 1].gameObject.SetActive(false);
            _tooManyShipsView.SetActive(true);
        }
        else
        {
            _tooManyShipsView.SetActive(false);
        }
    }

    /// <summary>
    /// Negating the comparison sorts by priority from highest to lowest.
    /// </summary>
    private int SortingShips(RepeatInfo.Ship ship1, RepeatInfo.Ship ship2)
    {
        var pri1 = GetPriority(ship1);
        var pri2 = GetPriority(ship2);
        return -pri1.CompareTo(pri2);
    }

    /// <summary>
    /// Non-alien ships get 100 added to their level; for example, a level-3 non-alien scores 103
    /// and sorts ahead of a level-10 alien at 10.
    /// </summary>
    private int GetPriority(RepeatInfo.Ship ship)
    {
        var result = ship.Level;
        if (!Battle.ShipBase.IsAlien(ship.ShipType))
        {
            result += 100;
        }
        return result;
    }
}
