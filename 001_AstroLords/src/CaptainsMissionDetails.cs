/*
 * Fills a mission-details panel with the lords taking part and, when the mission has a result, a
 * summary of the defending starbase's losses. `Show` decides the source and the starting side.
 * With a robbery result, the lord list is gathered from the attacker or the defender side. Without
 * one, the mission's own lord list is used. `ShowLords` rebuilds the captain views and toggles the
 * attacker/defender switch buttons. `ShowAttackers` and `ShowDefenders` re-enter it for the other
 * side, reusing the stored mission and result. `ShowStarbase` reads the same stored result.
 */
using System.Collections.Generic;
using AstroLords.Domain;
using AstroLords.Domain.Missions;
using AstroLords.Domain.Missions.Result;
using AstroLords.UI;
using UnityEngine;

public class CaptainsMissionDetails : MonoBehaviour
{
    /// <summary>
    /// Holds the result only when the shown mission carries one; null switches both lords and
    /// starbase to the no-result mode.
    /// </summary>
    RobberyMissionResult _missionResult;
    MissionInfo _mission;

    [SerializeField] CaptainInMissionView            _captainInMissionPrefab;
    [SerializeField] UIGrid                          _capsParent;
    List<CaptainInMissionView> _shownLordViews  = new List<CaptainInMissionView>();
    List<LordInfo>         _shownLords;
    /// <summary>
    /// Tracks which side is listed. It is kept between `Show` calls when a mission has no result.
    /// </summary>
    bool                       _attackerLordsShown;

    [SerializeField] GameObject _showAttackersOrDefendersButtonsParent;
    [SerializeField] GameObject _showAttackersButton;
    [SerializeField] GameObject _showDefendersButton;
    [SerializeField] UIButton   _showAttackersUIButton;
    [SerializeField] UIButton   _showDefendersUIButton;

    [SerializeField] GameObject _starbaseParent;
    [SerializeField] GameObject _starbaseLostParent;
    [SerializeField] UITable    _starbaseLostEntitiesTable;
    [SerializeField] UILabel    _starbaseLevel;
    [SerializeField] UILabel    _starbaseHPLost;
    [SerializeField] GameObject _starbaseHPLostParent;
    [SerializeField] UILabel    _starbaseShellsSpent;
    [SerializeField] GameObject _starbaseShellsSpentParent;
    [SerializeField] UILabel    _starbaseCannonsLost;
    [SerializeField] GameObject _starbaseCannonsLostParent;
    [SerializeField] UILabel    _starbaseRadarsLost;
    [SerializeField] GameObject _starbaseRadarsLostParent;
    [SerializeField] GameObject _starbaseNothingLostParent;

    public void Show(MissionInfo mission)
    {
        MissionWithResult missionWithResult = mission as MissionWithResult;
        // With no lords, the whole panel and both switch buttons are hidden, and the stored
        // mission and result stay as they were.
        if (mission.Lords == null)
        {
            gameObject.SetActive(false);

            if (_showAttackersButton != null)
                _showAttackersButton.SetActive(false);
            if (_showDefendersButton != null)
                _showDefendersButton.SetActive(false);

            return;
        }

        gameObject.SetActive(true);

        if (missionWithResult != null && missionWithResult.result != null)
        {
            _missionResult                    = missionWithResult.result;
            _mission                          = mission;
            // The attacker side is shown first unless the mission is an incoming attack. The
            // switch buttons' parent appears only for multiplayer missions.
            _attackerLordsShown               = mission.accessory != MissionAccessory.INCOMING_ATTACK;
            _showAttackersOrDefendersButtonsParent.SetActive(mission.MultiplayerMission);
        }
        else
        {
            _mission = mission;
            _missionResult = null;
            _showAttackersOrDefendersButtonsParent.SetActive(false);
        }

        ShowLords(_attackerLordsShown);
        ShowStarbase();
    }

    void ShowLords(bool AttackerLordsShown)
    {
        // Stores the side so the button states below and later calls agree with what is listed.
        _attackerLordsShown = AttackerLordsShown;
        if (_shownLords == null)
            _shownLords = new List<LordInfo>();

        if (_missionResult != null)
        {
            // Order matters for display: the main attacker's (or defender's) lords come first,
            // followed by each extra participant's lords in list order.
            _shownLords = new List<LordInfo>();
            if(_attackerLordsShown)
            {
                foreach (MissionResutLordInfo attackerLordInfo in _missionResult.attacker.lords)
                    _shownLords.Add(attackerLordInfo);
                
                foreach (RobberyMissionAttackerInfo attacker in _missionResult.attackers)
                foreach(MissionResutLordInfo attackerLordInfo in attacker.lords)
                    _shownLords.Add(attackerLordInfo);
            }
            else
            {
                foreach (MissionResutLordInfo defenderLordInfo in _missionResult.defender.lords)
                    _shownLords.Add(defenderLordInfo);

                foreach (RobberyMissionDefenderInfo defender in _missionResult.defenders)
                foreach (MissionResutLordInfo defenderLordInfo in defender.lords)
                    _shownLords.Add(defenderLordInfo);
            }
        }
        else
            _shownLords = _mission.Lords;
        

        _captainInMissionPrefab.gameObject.SetActive(false);
        // The loop below indexes `_shownLordViews` up to `_shownLords.Count`, so it relies on this
        // call leaving at least that many views.
        AppUtils.AdjustViewsCount(_shownLordViews,_capsParent.gameObject,_captainInMissionPrefab,_shownLords.Count);
        for (int i = 0; i < _shownLords.Count; i++)
        {
            _shownLordViews[i].Show(_shownLords[i], _mission.CapsStateSaved);
            // Each view receives the whole shown list, so views can relate to the other listed
            // lords.
            _shownLordViews[i].SetNeirbours(_shownLords);
        }

        _capsParent.Reposition();
        
        // Each switch button is offered only for the side not on screen, and only with a result.
        // Example: an incoming attack lists defenders, so only show-attackers is active.
        if (_showAttackersButton != null)
            _showAttackersButton.SetActive(!_attackerLordsShown && _missionResult != null);
        if (_showDefendersButton != null)
            _showDefendersButton.SetActive(_attackerLordsShown && _missionResult != null);
        if (_showAttackersUIButton != null)
            _showAttackersUIButton.isEnabled = !_attackerLordsShown && _missionResult != null;
        if (_showDefendersUIButton != null)
            _showDefendersUIButton.isEnabled = _attackerLordsShown && _missionResult != null;
    }

    public void ShowDefenders()
    {
        ShowLords(false);
    }

    public void ShowAttackers()
    {
        ShowLords(true);
    }

    #region Starbase

    void ShowStarbase()
    {
        if (_starbaseParent == null)
            return;

        // The starbase section exists only with a result; its fields all come from the defender's
        // starbase.
        _starbaseParent.SetActive(_missionResult != null);

        if (_missionResult == null)
            return;

        _starbaseLostParent.SetActive(_missionResult.defender.starbase.isStarbaseDestroyed);
        _starbaseLevel.text = _missionResult.defender.starbase.level.ToString();


        // Each loss row is visible only when its count is above zero. Cannons and radars use
        // localized texts for the label but raw counts for visibility.
        _starbaseHPLostParent.SetActive(_missionResult.defender.starbase.spentMinibots > 0);
        _starbaseHPLost.text = _missionResult.defender.starbase.spentMinibots.ToString();

        _starbaseShellsSpentParent.SetActive(_missionResult.defender.starbase.spentShells > 0);
        _starbaseShellsSpent.text = _missionResult.defender.starbase.spentShells.ToString();

        _starbaseCannonsLostParent.SetActive(_missionResult.defender.starbase.destroyedCannonCount > 0);
        _starbaseCannonsLost.text = _missionResult.defender.starbase.GetLocalizeDestroyedCannonCount;

        _starbaseRadarsLostParent.SetActive(_missionResult.defender.starbase.destroyedRadarCount > 0);
        _starbaseRadarsLost.text = _missionResult.defender.starbase.GetLocalizeDestroyedRadarCount;

        if(_starbaseNothingLostParent != null)
            _starbaseNothingLostParent.SetActive(!_starbaseHPLostParent.activeSelf
                                                 && !_starbaseShellsSpentParent.activeSelf
                                                 && !_starbaseCannonsLostParent.activeSelf
                                                 && !_starbaseRadarsLostParent.activeSelf);

        if (_starbaseLostEntitiesTable != null)
            MonoBehaviourInstance.RepositionAfterSmallDelay(_starbaseLostEntitiesTable);
    }

    public void OnStarbaseSpentShellsPressed()
    {
        // Reads the stored result without a null check, so it depends on `Show` having stored a
        // mission with a result.
        UsedWeaponsPopup.Show(_missionResult.defender.starbase.spent, true);
    }

    #endregion
}
