/*
 * Runs the popup where the player decides which lord joins a pending mission battle, or leaves the
 * fight to AI. Show opens the popup through PopUpController and keeps it in the static Instance
 * that MissionLobbyCaptainView.OnSelectPressed reports to. It then calls Init, which fills in
 * names and bases and requests the lobby's captains. The response rebuilds one
 * MissionLobbyCaptainView per attacker and defender and preselects the player's first lord. Update
 * counts down to the mission's nextUpdateDate and closes the popup once it passes, and both send
 * buttons close it after the server answers.
 */
using System.Collections.Generic;
using AstroLords.Domain;
using AstroLords.Domain.Missions;
using Assets.Scripts.AstroLords.Config;
using UnityEngine;
using AstroLords.Player;
using AstroLords.Base;
using AstroLords.Player.DynamicModels.Logs;
using Assets.Scripts.AstroLords;
using Assets.Scripts.UI.Action;
using AstroLords.Base.StaticModels;
using System;

public class MissionBattleLobbyView : MonoBehaviour
{
    /// <summary>
    /// Remaining time below which a one-off warning sound plays, in the units of nextUpdateDate and
    /// ServerTick.
    /// </summary>
    private const long WarningSoundThreshold = 10000 ;

    /// <summary>
    /// Set by Init, which Show calls straight after creating the popup; UpdateTimer and the send
    /// calls read it.
    /// </summary>
    private MissionInfo _mission;

    [SerializeField]
    private WaitingArrowWithBlackout _waiting;

    [SerializeField]
    private UILabel _remainingTime;

    [SerializeField]
    private AvatarView _attackerView;

    [SerializeField]
    private UILabel _attackerBaseNameLabel;

    [SerializeField]
    private AvatarView _defenderView;

    [SerializeField]
    private UILabel _defenderBaseNameLabel;

    [SerializeField]
    private MissionLobbyCaptainView _capPrefab;

    [SerializeField]
    private UIGrid _attackerCapsParent;

    [SerializeField]
    private UIGrid _defenderCapsParent;

    /// <summary>
    /// Views reused across UpdateCaptains responses and passed to AppUtils.AdjustViewsCount with
    /// the captain count; view i shows attackers[i] or defenders[i].
    /// </summary>
    private List<MissionLobbyCaptainView> _shownAttackerCaps = new List<MissionLobbyCaptainView>();

    private List<MissionLobbyCaptainView> _shownDefenderCaps = new List<MissionLobbyCaptainView>();

    /// <summary>
    /// The lord sent with a manual choice, set by OnSelectionChanged or by the preselection in
    /// UpdateCaptains. OnSelectionMadePressed will not send while it is null.
    /// </summary>
    private LordInfo _selectedCap;

    [SerializeField]
    private UIButton _manualFightButton;

    [SerializeField]
    private WaitingArrowWithBlackout _AIWaiting;

    [SerializeField]
    private WaitingArrowWithBlackout _selectionMadeWaiting;

    /// <summary>
    /// Set by Show and cleared by OnPopupClosed; captain views call OnSelectionChanged through it.
    /// </summary>
    public static MissionBattleLobbyView Instance { get; private set; }

    public static void Show(string missionId)
    {
        // Once a join selection exists for the mission, the popup is not opened and an alert says
        // the choice is already made.
        if (!PlayerModel.CurrPlayer.Missions.MissionJoinBattleSelectionExists(missionId))
        {
            Instance = PopUpController.Instance.showPopUp("Missions/MissionBattleLobbyPopup").
               GetComponent<MissionBattleLobbyView>();
            Instance.Init(missionId);
        }
        else
        {
            PopUpController.Instance.showAlertWithMessageKey("MISSIONS_CHOICE_ALREADY_MADE");
        }
    }

    public void OnClosePressed()
    {
        PopUpController.Instance.closePopup();
    }

    private void OnPopupClosed()
    {
        Instance = null;
    }

    private bool IsPlayerAttacking
    {
        get
        {
            return _mission.accessory == MissionAccessory.OWN;
        }
    }

    private void Init(string missionId)
    {
        _mission = PlayerModel.CurrPlayer.Missions.getMissionById(missionId);

        UpdateTimer();

        string attackerName, defenderName;
        // Both cases take the attacker from the mission's sender and the defender from the
        // destination's owner.
        switch (_mission.accessory)
        {
            case MissionAccessory.OWN:
                attackerName = _mission.userName;
                defenderName = _mission.destination.username;
                break;
            default:
                attackerName = _mission.userName;
                defenderName = _mission.destination.username;
                break;
        }

        _attackerView.SetUser(attackerName);
        _defenderView.SetUser(defenderName);

        _attackerBaseNameLabel.text = _mission.source.name;
        _defenderBaseNameLabel.text = _mission.destination.destinationBase.name;

        // The prefab object stays hidden and serves as the template for the captain views.
        _capPrefab.gameObject.SetActive(false);
        UpdateCaptains();
    }

    void Update()
    {
        UpdateTimer();
    }
    
    private void UpdateTimer()
    {
        // For missions that WaitingMissionBattlesView would not show, the label stays blank and
        // neither the closing check nor the sound check runs.
        if (!WaitingMissionBattlesView.MissionShouldBeShown(_mission))
        {
            _remainingTime.text = string.Empty;
            return;
        }
        long duration = _mission.nextUpdateDate - AppGlobalVariables.ServerTick;
        if (duration < 0)
        {
            PopUpController.Instance.closePopup();
        }
        else
        {
            _remainingTime.text = MathHlp.Max(0, duration).ToMinutesSecondsMillisecondsString();
        }

        // Fires only on the step where the countdown crosses the threshold. With a ServerTickDelta
        // of 50, a remaining 9980 plays (9980 + 50 >= 10000), while 9930 on the next step does
        // not.
        if (duration < WarningSoundThreshold && duration + AppGlobalVariables.ServerTickDelta >= WarningSoundThreshold)
        {
            SoundController.Instance.PlayGameSound(SoundModel.SoundTypes.mission_attack_timer);
        }
    }

    /// <summary>
    /// Marks, in both lists, only the view whose shown captain id equals the chosen lord's id;
    /// every other view loses its selection.
    /// </summary>
    public void OnSelectionChanged(LordInfo selectedCap)
    {
        this._selectedCap = selectedCap;
        foreach (var capView in _shownAttackerCaps)
        {
            capView.SetSelection(capView.ShownCapId == selectedCap.Id);
        }
        foreach (var capView in _shownDefenderCaps)
        {
            capView.SetSelection(capView.ShownCapId == selectedCap.Id);
        }
    }
    
    public void OnAIPressed()
    {
        _AIWaiting.ShowWaiting();
        // A lord id of -1 joins the battle without a chosen lord, and the popup closes whatever
        // success reports.
        MissionController.SendJoinMissionBattle(-1, _mission.id,
                                                   (bool success) =>
                                                   {
                                                       _AIWaiting.Hide();
                                                       PopUpController.Instance.closePopup();
                                                   });
    }
    
    public void OnSelectionMadePressed()
    {
        // A manual fight needs the fight scene; until DLC reports it loadable, a short alert shows
        // instead.
        if (!DLC.IsSceneLoadingAvailable("fight"))
        {
            AutoClosedAlert.Show(AstroLordsLocalization.getValue("GAME_SCENE_IS_STILL_LOADING"), 1.5f);
            return;
        }

        if (_selectedCap == null)
        {
            PopUpController.Instance.showMessage( "Select Lord");
            return;
        }
        _selectionMadeWaiting.ShowWaiting();
        MissionController.SendJoinMissionBattle(_selectedCap.Id, _mission.id,
                                                   (bool success) =>
                                                   {
                                                       _selectionMadeWaiting.Hide();
                                                       PopUpController.Instance.closePopup();
                                                   });
    }

    public void UpdateCaptains()
    {
        // The waiting overlay covers the lobby until the captain list arrives, and a failed
        // request closes the popup.
        _waiting.ShowWaiting();
        MissionController.SendGetCaptainsInMissionBattleLobby(_mission.id,
                                                             (bool success, List<LordInfo> attackers, List<LordInfo> defenders) =>
                                                             {
                                                                 _waiting.Hide();
                                                                 if (!success)
                                                                 {
                                                                     PopUpController.Instance.closePopup();
                                                                     return;
                                                                 }
                                                                 bool hasPlayerSelection = false;

                                                                 AppUtils.AdjustViewsCount
                                                                         (_shownAttackerCaps, _attackerCapsParent.gameObject, _capPrefab, attackers.Count);
                                                                 // Shared by both loops, so at most one lord is
                                                                 // preselected: the player's first attacker, else the
                                                                 // player's first defender. When one is found, it
                                                                 // replaces any earlier _selectedCap.
                                                                 bool selectionMade = false;
                                                                 for (int i = 0; i < attackers.Count; i++)
                                                                 {
                                                                     bool shouldSelect = !selectionMade && attackers[i].Owner.Id == PlayerModel.CurrPlayer.Id;

                                                                     if (shouldSelect)
                                                                     {
                                                                         selectionMade = true;
                                                                         _selectedCap = attackers[i];
                                                                     }

                                                                     _shownAttackerCaps[i].Show(attackers[i], shouldSelect);

                                                                     // The manual fight button depends on IsOwn, a
                                                                     // separate check from the owner-id test used for
                                                                     // preselection.
                                                                     if (attackers[i].IsOwn)
                                                                     {
                                                                         hasPlayerSelection = true;
                                                                     }
                                                                 }
                                                                 // Reposition runs after all views are filled, so the
                                                                 // grid lays out the current set.
                                                                 _attackerCapsParent.Reposition();
                                                                 AppUtils.AdjustViewsCount
                                                                         (_shownDefenderCaps, _defenderCapsParent.gameObject, _capPrefab, defenders.Count);
                                                                 // Defenders are indexed by the view count, so the
                                                                 // list must hold exactly defenders.Count views after
                                                                 // AdjustViewsCount.
                                                                 for (int i = 0; i < _shownDefenderCaps.Count; i++)
                                                                 {
                                                                     bool shouldSelect = !selectionMade && defenders[i].Owner.Id == PlayerModel.CurrPlayer.Id;

                                                                     if (shouldSelect)
                                                                     {
                                                                         selectionMade = true;
                                                                         _selectedCap = defenders[i];
                                                                     }
                                                                     _shownDefenderCaps[i].Show(defenders[i], shouldSelect);

                                                                     if (defenders[i].IsOwn)
                                                                     {
                                                                         hasPlayerSelection = true;
                                                                     }
                                                                 }
                                                                 _defenderCapsParent.Reposition();
                                                                 _manualFightButton.isEnabled = hasPlayerSelection;
                                                             });
    }
}
