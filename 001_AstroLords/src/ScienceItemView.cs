/*
 * Displays one science, either as a tile in the science tree or as a detail popup, and sends the
 * player's research commands to ScienceService. Show is the entry point. It works out the level to
 * present from the science's level plus any pending studies ahead of it, and toggles the state
 * indicators. Outside the short view it also fills the level descriptions and the footer of
 * actions and requirements. After the first Show the view observes ScienceService and re-renders
 * with the same arguments on every notification, while Update refreshes the progress display each
 * frame during research.
 */
using AstroLords.Buildings.View;
using AstroLords.Services;
using System.Collections;
using UnityEngine;
using AstroLords.Player;
using AstroLords.Domain;
using AstroLords.Tutorial;
using Assets.Scripts.AstroLords.Config;

/// <summary>
/// Implements IObserver so that ScienceService notifications re-run Show with the stored arguments.
/// </summary>
public class ScienceItemView : MonoBehaviour, AstroLords.Observers.IObserver
{
    [SerializeField]
    UILabel _name;

    [SerializeField]
    private UILabel _description;

    [SerializeField]
    private UIDraggablePanel _descriptionPanel;

    [SerializeField]
    private UISprite _ico;

    [SerializeField]
    private UILabel _levelCurrAndMax;

    [SerializeField]
    private GameObject _currLevelExistsParent;

    [SerializeField]
    private GameObject _nextLevelExistsParent;

    [SerializeField]
    private UILabel _currLevel;

    [SerializeField]
    private UILabel _nextLevel;

    [SerializeField]
    private UILabel _currLevelDescription;

    [SerializeField]
    private UILabel _nextLevelDescription;

    [SerializeField]
    private GameObject _pauseParent;

    [SerializeField]
    private GameObject _availableParent;

    [SerializeField]
    private GameObject _blockedParent;

    [SerializeField]
    private GameObject _inProgressParent;

    [SerializeField]
    private GameObject _completedParent;

    [SerializeField]
    private GameObject _activationWaiting;

    [SerializeField]
    private GameObject _isInQueueParent;

    [SerializeField]
    private UILabel _activationPrice;

    [SerializeField]
    private TutorialControl _tutorialControl;

    [SerializeField]
    private ScienceItemDragging _dragging;

    /// <summary>
    /// Last science passed to Show. It stays null until the first Show, and the footer and progress
    /// methods dereference it, so Show must run before them.
    /// </summary>
    private ScienceInfo _shownScience;

    /// <summary>
    /// Level seen on the previous Show. The next Show compares against it to decide whether to play
    /// the completion animation.
    /// </summary>
    private int _prevCurrScienceLevel = 0;

    /// <summary>
    /// Position of this entry in the study queue, or -1 when the view does not stand for a queue
    /// entry. It drives the shown-level offset and the move buttons.
    /// </summary>
    private int _indInQueue;

    /// <summary>
    /// Guards against registering with ScienceService more than once. Show, OnEnable and OnDisable
    /// keep it in step with the registration.
    /// </summary>
    private bool _observing = false;

    /// <summary>
    /// Level the view presents. It can be ahead of the science's real level when the view stands
    /// for a running or queued study.
    /// </summary>
    private int _shownLevel;

    /// <summary>
    /// True when the view stands for the science being studied right now. The shown level then
    /// becomes the level that study will reach.
    /// </summary>
    bool _isCurrStudiedSlot = false;

    [SerializeField]
    GameObject _notStartedParent;

    [SerializeField]
    GameObject _startedParent;

    [SerializeField]
    GameObject _learnButtonsParent;

    [SerializeField]
    UIButton _learnButton;

    [SerializeField]
    UIButton _inQueueButton;

    [SerializeField]
    GameObject _inQueueButtonGO;

    [SerializeField]
    GameObject _inQueueButtonsParent;

    [SerializeField]
    UIButton _moveLeftButton;

    [SerializeField]
    UIButton _moveRightButton;

    [SerializeField]
    GameObject _debugLearnButton;

    [SerializeField]
    GameObject _startedEnqueueNextLevelParent;

    [SerializeField]
    UILabel _totalResearchPoints;

    [SerializeField]
    RequirementView _requiredScience;

    [SerializeField]
    RequirementView _requiredScience2;

    [SerializeField]
    ResourceRequirementView _deuterium;

    [SerializeField]
    UILabel _researchSpeed;

    [SerializeField]
    GameObject _finishTimeParent;

    [SerializeField]
    UILabel _finishTime;

    [SerializeField]
    UISlider _progressSlider;

    [SerializeField]
    UILabel _progressPercent;

    [SerializeField]
    WaitingArrowWithBlackout _learnWaiting;

    [SerializeField]
    WaitingArrowWithBlackout _enqueueWaiting;

    [SerializeField]
    WaitingArrowWithBlackout _activateWaiting;

    [SerializeField]
    WaitingArrowWithBlackout _moveRightWaiting;

    [SerializeField]
    WaitingArrowWithBlackout _moveLeftWaiting;

    [SerializeField]
    WaitingArrowWithBlackout _moveRemoveFromQueueWaiting;

    [SerializeField]
    GameObject _completeArrows;

    [SerializeField]
    GameObject _completeParticlePrefab;

    /// <summary>
    /// When true, Show stops after the header and state indicators, leaving level details and
    /// footer untouched.
    /// </summary>
    [SerializeField]
    bool _shortView = true;

    /// <summary>
    /// When true, Show moves the transform to the tree position configured for the science.
    /// </summary>
    [SerializeField]
    bool _positionFromConfig = true;

    /// <summary>
    /// Ignores the notification payload and simply re-renders from the stored science, queue index
    /// and slot flag.
    /// </summary>
    void AstroLords.Observers.IObserver.UpdateData(AstroLords.Observers.IObservable data)
    {
        Show(_shownScience, _indInQueue, _isCurrStudiedSlot);
    }

    public ScienceInfo ShownScience { get { return _shownScience; } }

    public static void ShowPopup(ScienceInfo science)
    {
        ShowPopup(science, -1);
    }

    /// <summary>
    /// Creates the popup prefab through PopUpController and shows the science in it. The popup
    /// never counts as the current-study slot, so only the queue index can raise its shown level.
    /// </summary>
    public static void ShowPopup(ScienceInfo science, int indInQueue)
    {
        ScienceItemView view = PopUpController.Instance.showPopUp("Science/ScienceInfoPopup").GetComponent<ScienceItemView>();
        view.Show(science, indInQueue, false);
    }

    /// <summary>
    /// Resets the queue index to -1 but keeps the slot flag from the previous Show.
    /// </summary>
    public void Show(ScienceInfo scienceInfo)
    {
        Show(scienceInfo, -1, _isCurrStudiedSlot);
    }

    public void Show(ScienceInfo scienceInfo, int indInQueue, bool isCurrStudiedSlot)
    {
        _indInQueue = indInQueue;

        // This runs before _shownScience is overwritten, so it can compare old and new. The effect
        // plays only when the same science comes back with a higher level, for example level 2
        // then 3 after an observer update.
        InitCompleteEffect(_shownScience != null && _shownScience.name == scienceInfo.name
            && _prevCurrScienceLevel < scienceInfo.level);

        _shownScience = scienceInfo;

        _prevCurrScienceLevel = _shownScience.level;

        _shownLevel = _shownScience.level;

        _isCurrStudiedSlot = isCurrStudiedSlot;

        if (_isCurrStudiedSlot)
        {
            // The current-study slot shows the level being researched, so a science at level 2
            // shows 3.
            _shownLevel = _shownScience.level + 1;
        }

        // For a queue entry, each pending study of the same science up to and including this queue
        // index adds one. Example: level 1, currently studied, queue [it, it], index 1 gives 1+1+2
        // = 4. Mathf.Min keeps the loop inside the queue when the index exceeds its count.
        if (_indInQueue != -1)
        {
            if (ScienceService.instance.Storage.studiedScience != null
                && ScienceService.instance.Storage.studiedScience.name == scienceInfo.name)
            {
                _shownLevel += 1;
            }

            for (int i = 0; i < Mathf.Min(ScienceService.instance.Storage.studiedQueue.Count, _indInQueue + 1); i++)
            {
                if (ScienceService.instance.Storage.studiedQueue[i].name == scienceInfo.name)
                {
                    _shownLevel += 1;
                }
            }
        }

        Vector2 basePos = SciencesVisualizationConfig.Instance.GetPos(scienceInfo.name);

        if (_positionFromConfig)
        {
            transform.localPosition = ScienceViewPopup.Instance.GetScienceScreenPos(basePos);
        }

        if (_name != null)
        {
            _name.text = scienceInfo.getLocalizedTitle;
        }

        if (_description != null)
        {
            _description.text = scienceInfo.getLocalizedDescription;
        }

        if (_descriptionPanel != null)
        {
            _descriptionPanel.ResetPosition();
        }

        // The icon is set without a null check, so every prefab using this view needs _ico
        // assigned.
        _ico.spriteName = scienceInfo.getLocalizedPictureName;
        if (_levelCurrAndMax != null) {
            // Shows the presented level against the maximum, for example "4/10".
            _levelCurrAndMax.text = string.Format ("{0}/{1}", _shownLevel, scienceInfo.maxLevel);
        }

        ScienceState state = scienceInfo.State;

        if (_inProgressParent != null)
        {
            _inProgressParent.SetActive(state == ScienceState.PROGRESSING);
        }

        if (_pauseParent != null)
        {
            _pauseParent.SetActive(state == ScienceState.SUSPENDED);
        }

        if (_blockedParent != null)
        {
            _blockedParent.SetActive(state == ScienceState.Blocked);
        }

        if (_completedParent != null)
        {
            _completedParent.SetActive(scienceInfo.IsCompleted);
        }

        if (_activationWaiting != null)
        {
            _activationWaiting.SetActive(state == ScienceState.IsDisabled);
        }

        // The price comes from the deuterium of showedCurrentLevelConfig and is only written while
        // the activation indicator is visible.
        if (_activationPrice != null && state == ScienceState.IsDisabled)
        {
            _activationPrice.text = scienceInfo.showedCurrentLevelConfig.deuterium.ToString();
        }

        if (_availableParent != null)
        {
            // Available means Default, Start or StartWithoutQueue, and not already completed.
            _availableParent.SetActive((state == ScienceState.Default 
                || state == ScienceState.StartWithoutQueue || state == ScienceState.Start) && !scienceInfo.IsCompleted);
        }

        if (_isInQueueParent != null)
        {
            _isInQueueParent.SetActive(scienceInfo.IsInQueue);
        }

        // Registers only on the first Show. Later Shows reuse the registration that OnEnable and
        // OnDisable maintain.
        if (!_observing)
        {
            ScienceService.AddObserver(this);
            _observing = true;
        }

        if (_tutorialControl != null)
        {
            // Registers the tutorial anchor under the science name so tutorial steps can find this
            // tile.
            TutorialControl.SetTutorialControlName(scienceInfo.name, _tutorialControl.transform);
        }

        if (_dragging != null)
        {
            _dragging.UpdateView(scienceInfo);
        }

        // Tiles stop here. Only the full view needs level descriptions and the footer.
        if (_shortView)
        {
            return;
        }

        if (_currLevel != null)
        {
            _currLevel.text = _shownLevel.ToString();
        }

        if (_nextLevel != null)
        {
            _nextLevel.text = (_shownLevel + 1).ToString();
        }

        if (_currLevelExistsParent != null)
        {
            // At shown level 0 there is no current level, so that block is hidden.
            _currLevelExistsParent.SetActive(_shownLevel > 0);
        }

        if (_nextLevelExistsParent != null)
        {
            _nextLevelExistsParent.SetActive(_shownLevel < scienceInfo.maxLevel);
        }

        if (_currLevelDescription != null)
        {
            // Level configs are indexed by level minus one. Shown level 3 reads levels[2] for the
            // current text and levels[3] for the next; the next is read only below maxLevel.
            _currLevelDescription.text = _shownLevel > 0 ? scienceInfo.config.levels[_shownLevel - 1].levelDescription : string.Empty;
        }

        if (_nextLevelDescription != null)
        {
            _nextLevelDescription.text = _shownLevel < scienceInfo.maxLevel ? scienceInfo.config.levels[_shownLevel].levelDescription : AstroLordsLocalization.getValue("SCIENCE_MAX_LEVEL_REACHED");
        }

        UpdateFooter ();
    }

    void OnEnable()
    {
        if (!_observing && _shownScience != null)
        {
            ScienceService.AddObserver(this);
            _observing = true;
        }
    }

    void OnDisable()
    {
        if (_observing)
        {
            ScienceService.RemoveObserver(this);
            _observing = false;
        }
    }

    public void OnClick()
    {
        ShowPopup(_shownScience, _indInQueue);
    }

    public void OnClosePressed()
    {
        PopUpController.Instance.closePopup();
    }

    /// <summary>
    /// Builds the action area from the science state and the shown level, then refreshes progress.
    /// </summary>
    void UpdateFooter()
    {
        ScienceState state = _shownScience.State;

        // Completion is judged from the shown level, so a queued entry that would reach the
        // maximum counts as completed here even if IsCompleted is false.
        bool completed = _shownLevel >= _shownScience.maxLevel;

        bool _notStarted = !completed && (state == ScienceState.Default || state == ScienceState.Blocked || state == ScienceState.Start || state == ScienceState.StartWithoutQueue)
            && !_shownScience.IsInQueue;

        if (_notStartedParent != null)
        {
            _notStartedParent.SetActive(_notStarted);
        }

        if (_learnButtonsParent != null)
        {
            _learnButtonsParent.SetActive(_notStarted);
        }

        // Enqueueing is offered only when the science is not blocked, the queue is below
        // ScienceConfig's maximum and some science is being studied.
        bool queueNotFull = state != ScienceState.Blocked
            && ScienceService.instance.Storage.studiedQueue.Count < ScienceConfig.Instance.maxCountQueue
            && ScienceService.instance.Storage.studiedScience != null;

        if (_inQueueButton != null)
        {
            _inQueueButton.isEnabled = queueNotFull;
        }

        if (_inQueueButtonGO != null)
        {
            _inQueueButtonGO.SetActive(queueNotFull);
        }

        if (_learnButton != null)
        {
            _learnButton.isEnabled = state != ScienceState.Blocked;
        }

        bool studied = state == ScienceState.SUSPENDED || state == ScienceState.PROGRESSING || state == ScienceState.COMPLETED;
        if (_startedParent != null)
        {
            _startedParent.SetActive(studied);
        }

        if (_startedEnqueueNextLevelParent != null)
        {
            // Offers queuing a further level of a running or queued science. With maxLevel 5 it
            // shows for shown levels up to 3, and only while the queue has room.
            _startedEnqueueNextLevelParent.SetActive((studied || state == ScienceState.InQueue) && _shownLevel < _shownScience.maxLevel - 1
                && ScienceService.instance.Storage.studiedQueue.Count < ScienceConfig.Instance.maxCountQueue);
        }

        if (_inQueueButtonsParent != null)
        {
            _inQueueButtonsParent.SetActive(_indInQueue != -1);
        }

        // Moving left is disabled for the first entry and moving right for the last. In a queue of
        // 3, index 2 disables right.
        if (_indInQueue != -1 && _moveLeftButton != null)
        {
            _moveLeftButton.isEnabled = _indInQueue > 0;
        }

        if (_indInQueue != -1 && _moveRightButton != null)
        {
            _moveRightButton.isEnabled = _indInQueue < ScienceService.instance.Storage.studiedQueue.Count - 1;
        }

        if (_totalResearchPoints != null)
        {
            // Research points needed for the level config of the shown level, not the real level.
            _totalResearchPoints.text = _shownScience.GetLevelConfig(_shownLevel).skillPoints.ToString();
        }

        // Only the first two requirements of the shown level are displayed, one per slot. A slot
        // without a requirement is cleared with an empty label and both flags false.
        if (_requiredScience != null || _requiredScience2 != null)
        {
            ScienceInfo req = null;

            if (_shownScience.GetLevelConfig(_shownLevel).requirements.Count > 0)
            {
                req = _shownScience.GetLevelConfig(_shownLevel).requirements[0];
            }

            if (_requiredScience != null)
            {
                if (req != null)
                {
                    _requiredScience.UpdateRequirement(req.GetLocalizedTitleWithLevel(),
                    ScienceService.IsScienceStudied(req.name, req.level), true);
                }
                else
                {
                    _requiredScience.UpdateRequirement(string.Empty, false, false);
                }
            }

            if (_shownScience.GetLevelConfig(_shownLevel).requirements.Count > 1)
            {
                req = _shownScience.GetLevelConfig(_shownLevel).requirements[1];
            }
            else
            {
                req = null;
            }

            if (_requiredScience2 != null)
            {
                if (req != null)
                {
                    _requiredScience2.UpdateRequirement(req.GetLocalizedTitleWithLevel(),
                    ScienceService.IsScienceStudied(req.name, req.level), true);
                }
                else
                {
                    _requiredScience2.UpdateRequirement(string.Empty, false, false);
                }
            }
        }

        if (_deuterium != null)
        {
            // Deuterium needed for the shown level, checked against the base currently shown in
            // BaseView2.
            _deuterium.UpdateResourceRequirement(EntityType.Deuterium,
                _shownScience.GetLevelConfig(_shownLevel).deuterium, BaseView2.ShownBaseId);
        }

        if (_researchSpeed != null)
        {
            _researchSpeed.text = ScienceService.instance.ResearchPoinsGeneration.ToString();
        }

        // Forced so the finish time and progress are written even when the science is not
        // progressing.
        UpdateProgress(true);

        if (_debugLearnButton != null)
        {
            // Shown only to roles at or above supporter in the ClientRoleType order.
            _debugLearnButton.SetActive(AppGlobalVariables.ClientRole >= ClientRoleType.SUPPORTER);
        }
    }

    /// <summary>
    /// Runs every frame. UpdateProgress returns at once unless research is progressing.
    /// </summary>
    void Update()
    {
        UpdateProgress(false);
    }

    /// <summary>
    /// Without force it updates only a progressing science. With force it also writes the values
    /// for other states.
    /// </summary>
    void UpdateProgress(bool force)
    {
        if (_shownScience.State != ScienceState.PROGRESSING && !force)
        {
            return;
        }

        if (_finishTimeParent != null)
        {
            // The finish-time block stays hidden outside PROGRESSING even on a forced refresh.
            _finishTimeParent.SetActive(_shownScience.State == ScienceState.PROGRESSING);
        }

        if (_finishTime != null)
        {
            // leftTime is truncated to whole seconds by the cast before formatting.
            _finishTime.text = ((long)_shownScience.leftTime).ToDayHourMinutesSecondsString(3);
        }

        float progress = (float)_shownScience.LearningProgress;
        if (_progressPercent != null)
        {
            _progressPercent.text = _shownScience.ShownDetailedProgress;
        }
        if (_progressSlider != null)
        {
            _progressSlider.sliderValue = progress;
        }
    }

    /// <summary>
    /// If something is already being studied, the player must confirm, and the prompt warns that
    /// the current study will stop. Otherwise learning starts directly as if confirmed.
    /// </summary>
    public void OnLearnPressed()
    {
        if (ScienceService.instance.Storage.studiedScience != null)
        {
            ConfirmationPopup.Show(OnLearnConfirmed, AstroLordsLocalization.getValue("ARE_YOU_SURE_TO_STOP_CURRENT_SCIENCE"));
        }
        else
        {
            OnLearnConfirmed(true);
        }
    }

    void OnLearnConfirmed(bool confirmed)
    {
        if (!confirmed)
        {
            return;
        }

        // The waiting overlay covers the request. The callback hides it whatever the result, and
        // closes the popup only on success, so a failure leaves the popup open.
        _learnWaiting.ShowWaiting();

        ScienceService.instance.SendLearnScience(_shownScience.name, (success) =>
        {
            _learnWaiting.Hide();
            if (success)
            {
                PopUpController.Instance.closePopup();
            }
        });
    }

    /// <summary>
    /// Adds this science to the study queue, following the same overlay and close-on-success
    /// pattern as learning.
    /// </summary>
    public void OnEnqueuePressed()
    {
        _enqueueWaiting.ShowWaiting();

        ScienceService.instance.SendAddToQueue(_shownScience.name, (success) =>
        {
            _enqueueWaiting.Hide();
            if (success)
            {
                PopUpController.Instance.closePopup();
            }
        });
    }

    /// <summary>
    /// Asks for confirmation first. The prompt shows the titled level and its deuterium price, and
    /// only a confirmed answer sends the activation request.
    /// </summary>
    public void OnActivatePressed()
    {
        ConfirmationPopup.Show((confirmed) =>
        {
            if (!confirmed)
            {
                return;
            }

            _activateWaiting.ShowWaiting();

            ScienceService.instance.SendActivateScience(_shownScience.name, (success) =>
            {
                _activateWaiting.Hide();
                if (success)
                {
                    PopUpController.Instance.closePopup();
                }
            });
        }, string.Format(AstroLordsLocalization.getValue("ARE_YOU_SURE_TO_ACCELERATE_SCIENCE"), 
            _shownScience.GetLocalizedTitleWithLevel(), _shownScience.showedCurrentLevelConfig.deuterium));
    }

    /// <summary>
    /// Left means forward in the queue, toward index 0. The request uses the stored queue index.
    /// </summary>
    public void OnMoveLeftPressed()
    {
        _moveLeftWaiting.ShowWaiting();

        ScienceService.instance.SendMoveForwardInQueue(_indInQueue, (success) =>
        {
            _moveLeftWaiting.Hide();
            if (success)
            {
                PopUpController.Instance.closePopup();
            }
        });
    }

    /// <summary>
    /// Right means backward in the queue, toward its end.
    /// </summary>
    public void OnMoveRightPressed()
    {
        _moveRightWaiting.ShowWaiting();

        ScienceService.instance.SendMoveBackwardInQueue(_indInQueue, (success) =>
        {
            _moveRightWaiting.Hide();
            if (success)
            {
                PopUpController.Instance.closePopup();
            }
        });
    }

    /// <summary>
    /// Removes the entry at the stored queue index.
    /// </summary>
    public void OnRemoveFromQueuePressed()
    {
        _moveRemoveFromQueueWaiting.ShowWaiting();
        ScienceService.instance.SendRemoveFromQueue(_indInQueue, (success) =>
        {
            _moveRemoveFromQueueWaiting.Hide();
            if (success)
            {
                PopUpController.Instance.closePopup();
            }
        });
    }

    /// <summary>
    /// Debug learn shows no waiting overlay. It closes the popup only on success.
    /// </summary>
    public void OnDebugLearnPressed()
    {
        ScienceService.instance.SendDebugLearn(_shownScience.name, (success) =>
        {
            if (success)
            {
                PopUpController.Instance.closePopup();
            }
        });
    }

    /// <summary>
    /// Hides the arrows whenever the effect is off. Without assigned arrows it does nothing at all.
    /// </summary>
    void InitCompleteEffect(bool enabled)
    {
        if (_completeArrows == null)
        {
            return;
        }

        _completeArrows.SetActive(enabled);
        if (!enabled)
        {
            return;
        }

        // The coroutine runs on the shared MonoBehaviourInstance, so deactivating this view's
        // object does not stop it midway.
        MonoBehaviourInstance.Instance.StartCoroutine(CompleteAnimation(gameObject, _completeArrows, _completeParticlePrefab));
    }

    /// <summary>
    /// Shakes the parent's scale, pops the arrows in from five times their size over 0.4 seconds
    /// and spawns the particle prefab as a child. After one second it hides the arrows and destroys
    /// the particles.
    /// </summary>
    public static IEnumerator CompleteAnimation(GameObject parent, GameObject arrows, GameObject particlesPrefab)
    {
        iTween.ShakeScale(parent, new Vector3(0.3f, 0.3f, 0), 1);
        arrows.SetActive(true);
        iTween.ScaleFrom(arrows, Vector3.one * 5, 0.4f);
        GameObject particles = NGUITools.AddChild(parent, particlesPrefab, true);
        yield return new WaitForSeconds(1.0f);
        arrows.SetActive(false);
        GameObject.Destroy(particles);
        yield return null;
    }
}
