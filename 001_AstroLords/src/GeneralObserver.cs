/*
 * Shows one captain's training state and ship actions for the LordInfo bound through the base
 * observer. A data change toggles the training and training-in-progress buttons, but only on the
 * player's own base, and hands the captain to the auto-load ship view. Update refreshes the
 * progress slider and remaining time every frame while training runs. The captain used for display
 * is looked up again on the shown player by the bound data's id.
 */
using AstroLords.Domain;
using AstroLords.Generals;
using AstroLords.Hangar;
using AstroLords.Observers;
using AstroLords.Player;
using UnityEngine;
using Assets.Scripts.Base;

public class GeneralObserver : BaseRecursiveDataTypeObserverBehaviour<LordInfo>
{
    [SerializeField]
    private UISlider _trainingProgress;
    [SerializeField]
    private UILabel _trainigTimeLeftLabel;
    [SerializeField]
    private GameObject _trainingButton;
    [SerializeField]
    private GameObject _trainingInProgressButton;
    [SerializeField]
    private ShipViewNotBattle _autoLoadView;
    [SerializeField]
    private WaitingArrowWithBlackout _unloadAllWaiting;

    /// <summary>
    /// Re-resolves the bound id against BaseView2.ShownPlayer on every access. It returns null when
    /// nothing is bound or no player is shown, and otherwise returns whatever GetGeneralById
    /// yields.
    /// </summary>
    private LordInfo _lord
    {
        get
        {
            if (GetData == null || BaseView2.ShownPlayer == null)
            {
                return null;
            }
            var cap = BaseView2.ShownPlayer.GetGeneralById(GetData.Id);
            return cap;
        }
    }

    protected override void DataHasChanged(string key, LordInfo data)
    {
        base.DataHasChanged(key, data);
        if (data == null || _lord == null)
        {
            return;
        }

        // On the player's own base exactly one of the two buttons is active, depending on whether
        // training is running. On any other base both are hidden.
        _trainingButton.SetActive(BaseView2.IsPlayersBase && _lord.Training == null);
        _trainingInProgressButton.SetActive(BaseView2.IsPlayersBase && _lord.Training != null);

        // The ship view receives the incoming data object, not the re-resolved _lord.
        _autoLoadView.SetObservedCaptain(data);
    }

    private void Update()
    {
        if (GetData != null && _lord != null && _lord.Training != null)
        {
            _trainingProgress.sliderValue = _lord.Training.TrainingProgress;
            _trainigTimeLeftLabel.text = _lord.Training.LocalizedTimeLeft;
        }
    }

    public override void OnDisable()
    {
        base.OnDisable();
        _autoLoadView.Hide();
    }

    public void OnShipIconPressed()
    {
        // Opens the zoom popup with the PILOT-category skill named by the captain's best piloting
        // skill, plus the captain's id and type.
        ZoomedShipPopup.Show(_lord.GetSkill(TreeSkillCategory.PILOT, _lord.BestPilotingSkill.Name),
            _lord.Id, _lord.type);
    }

    public void OnUnloadAllShellsPressed()
    {
        // The waiting overlay is optional. It is shown before the request and hidden in the
        // callback whatever the success flag.
        if (_unloadAllWaiting != null)
        {
            _unloadAllWaiting.ShowWaiting();
        }
        ShipController.RemoveAllShellsFromShip(_lord.Id, (bool success) =>
        {
            if (_unloadAllWaiting != null)
            {
                _unloadAllWaiting.Hide();
            }
        });
    }
}
