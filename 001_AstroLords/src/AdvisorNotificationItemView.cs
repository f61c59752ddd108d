/*
 * Drives one advisor notification panel: it fills the panel from a notification model, plays the
 * show, hide, minimize and maximize clips, and tracks which of these states the panel is in. Show
 * resets every state flag and starts the showing clip. StartHiding plays the hiding clip, and
 * Update sets IsHidden once that clip stops. Minimize and maximize share one in-progress flag,
 * which UpdateMinimization clears when neither clip is playing, flipping _minimized and the
 * buttons. The close and details handlers call back into AdvisorNotificationController or open the
 * popup or scene that matches the notification.
 */
using AstroLords.InternalMail;
using AstroLords.Quests;
using AstroLords.Tutorial;
using UnityEngine;

public class AdvisorNotificationItemView : MonoBehaviour
{
    /// <summary>
    /// Seconds that a mission-departure notification stays after its animation ends before
    /// ShouldAutoHide reports true.
    /// </summary>
    private const             float AutoHidingDelay = 1f;
    [SerializeField] private  UILabel _message;
    [SerializeField] private  UISprite _advisor;
    [SerializeField] private  AvatarView _mailer;
    [SerializeField] private  AnimationClip _hidingClip;
    [SerializeField] private  AnimationClip _showingClip;
    [SerializeField] private  AnimationClip _minimizingClip;
    [SerializeField] private  AnimationClip _maximizingClip;
    [SerializeField] private  Animation _animation;
    [SerializeField] private  UIDraggablePanel _draggablePanel;
    [SerializeField] private  BoxCollider _draggingCollider;
    [SerializeField] private  GameObject _detailsButtonParent;
    [SerializeField] private  float _showingSpeed = 2f;
    [SerializeField] private  float _hidingSpeed = 4f;
    [SerializeField] private  GameObject _minimizeButtonParent;
    private bool _isHiding;
    private bool _minimized;
    private bool _minimizationInProgress;
    /// <summary>
    /// A negative value means no countdown is running. ShouldAutoHide starts the countdown at
    /// AutoHidingDelay, and Show resets it to -1.
    /// </summary>
    private float _remainingTimeBeforeAutohiding = -1f;
    private AdvisorNotificationModel _notification;

    #region Properties
    /// <summary>
    /// True from Awake until Show, and again once the hiding clip finishes.
    /// </summary>
    public bool IsHidden { get; private set; }
    #endregion

    #region Initialization
    #region Unity
    private void Awake()
    {
        IsHidden = true;
    }

    #endregion
    #endregion

    #region Public
    public void Show(AdvisorNotificationModel notification)
    {
        // By default the advisor sprite is shown and the avatar is hidden; mail notifications swap
        // the two further down.
        _advisor.gameObject.SetActive(true);
        _mailer.gameObject.SetActive(false);
        _draggablePanel.ResetPosition();
        gameObject.SetActive(true);
        _notification = notification;
        if (notification.Source == AdvisorNotificationModel.SourceType.Tutorial)
        {
            _message.transform.localScale = new Vector3(18, 18, 0);
        }
        else
            _message.transform.localScale = new Vector3(16, 16, 0);
        _message.text = notification.Message;
        // Reset a second time after the new text is set, so the panel position matches the new
        // content.
        _draggablePanel.ResetPosition();
        _advisor.spriteName = AtlasManager.GetAdvisorPicName(notification.Advisor);
        _advisor.MakePixelPerfect();
        if (_detailsButtonParent != null)
        {
            _detailsButtonParent.SetActive(DetailsCanBePressed());
        }
        NGUIUtils.ClampSpriteScaleRelatively(_advisor,120,95,false);
        
        if (notification.Source == AdvisorNotificationModel.SourceType.Mail)
        {
            // For mail, StringId is the letter id. If the letter is not found, the avatar is still
            // shown, only without a user being set.
            LetterModel letter = MailModel.Instance.GetLetter(notification.StringId);
            if (letter != null)
            {
                _mailer.SetUser(letter.Username);
            }
            _advisor.gameObject.SetActive(false);
            _mailer.gameObject.SetActive(true);
        }
        
        StartAnimation(_showingClip, _showingSpeed);
        IsHidden = false;
        // Clears any auto-hide countdown and minimize state left over from the previous
        // notification.
        _remainingTimeBeforeAutohiding = -1f;
        _minimized = false;
        _isHiding = false;
        if (MaximizeAdvisorNotifications.Instance != null)
        {
            MaximizeAdvisorNotifications.Instance.gameObject.SetActive(false);
        }

        // The minimize button is hidden while the tutorial is playing.
        _minimizeButtonParent.SetActive(!AstroLords.Tutorial.TutorialController.IsPlaying);

        // Dragging is enabled only for messages of 100 characters or more.
        _draggingCollider.enabled = _message.text.Length >= 100;
    }

    public void StartHiding()
    {
        // Ignored while the panel is already hiding or hidden, so the clip does not restart.
        if (_isHiding || IsHidden)
        {
            return;
        }
        StartAnimation(_hidingClip, _hidingSpeed);
        _isHiding = true;
    }
    #endregion

    #region Private
    private void StartAnimation(AnimationClip clip, float speed)
    {
        // Stops the current clip, moves the new one to time 0 and samples it so it starts from its
        // first frame, then plays it at the given speed.
        _animation.Stop();
        _animation[clip.name].time = 0f;
        _animation.Sample();
        _animation[clip.name].speed = speed;
        _animation.Play(clip.name);
    }
    #endregion

    #region Unity
    private void Update()
    {
        // update show/hide
        if (!IsHidden && _isHiding && (!_animation.IsPlaying(_hidingClip.name)))
        {
            // The hiding clip has stopped, so the panel now counts as hidden.
            _isHiding = false;
            IsHidden = true;
        }
        UpdateMinimization();
    }
    #endregion

    #region Auto-Hiding
    private bool HidesAutomatically(AdvisorNotificationModel.SourceType source)
    {
        return (source == AdvisorNotificationModel.SourceType.MissionDeparture);
    }

    public bool ShouldAutoHide()
    {
        // No countdown runs for other sources, or while any animation plays, while the panel is
        // hiding, or while it is hidden.
        if (!HidesAutomatically(_notification.Source) || _animation.isPlaying || _isHiding || IsHidden)
        {
            return false;
        }
        if (_remainingTimeBeforeAutohiding < 0f && !IsHidden && !_isHiding)
        {
            _remainingTimeBeforeAutohiding = AutoHidingDelay;
        }
        // Each call subtracts one frame's time, so the delay lasts about AutoHidingDelay seconds
        // only if this is called once per frame; at 60 fps it turns true after about 60 calls.
        _remainingTimeBeforeAutohiding -= Time.deltaTime;
        return _remainingTimeBeforeAutohiding <= 0f;
    }
    #endregion

    #region ClickHandlers
    public void OnClosePressed()
    {
        // Presses during an animation are ignored. Otherwise hiding starts and the controller
        // drops the shown notification.
        if (_isHiding || _animation.isPlaying)
        {
            return;
        }
        StartHiding();
        AdvisorNotificationController.Instance.OnAdvisorClosed();
    }

    /// <summary>
    /// Details are always offered for mail and game events; for battle invites they are offered
    /// only in the base, hangar and oortCloud scenes.
    /// </summary>
    public bool DetailsCanBePressed()
    {
        if (_notification.Source == AdvisorNotificationModel.SourceType.Mail)
        {
            return true;
        }
        if (_notification.Source == AdvisorNotificationModel.SourceType.GameEvent)
        {
            return true;
        }
        if (_notification.Source == AdvisorNotificationModel.SourceType.BattleInvite)
        {
            if (Scene.CurrentSceneName == "base" || Scene.CurrentSceneName == "hangar" || Scene.CurrentSceneName == "oortCloud")
            {
                return true;
            }
        }
        return false;
    }

    /// <summary>
    /// Uses the same source and scene checks as DetailsCanBePressed: mail opens the letter, a game
    /// event opens its event view, and a battle invite loads the fight scene.
    /// </summary>
    public void OnDetailsPressed()
    {
        if (_notification.Source == AdvisorNotificationModel.SourceType.Mail)
        {
            MailPopupView.Show(_notification.StringId);
        }
        if (_notification.Source == AdvisorNotificationModel.SourceType.GameEvent)
        {
            EventsQuestsView.ShowEvent(_notification.StringId);
        }
        if (_notification.Source == AdvisorNotificationModel.SourceType.BattleInvite)
        {
            if (Scene.CurrentSceneName == "base" || Scene.CurrentSceneName == "hangar" || Scene.CurrentSceneName == "oortCloud")
            {
                Scene.LoadScene("fight", false);
            }
        }
    }

    public void OnMinimizePressed()
    {
        if (_minimized || _minimizationInProgress)
        {
            return;
        }
        // The flag blocks further minimize and maximize presses until UpdateMinimization sees the
        // clip end.
        _minimizationInProgress = true;
        StartAnimation(_minimizingClip, _hidingSpeed);
    }

    public void OnMaximizePressed()
    {
        if (!_minimized || _minimizationInProgress)
        {
            return;
        }
        if (MaximizeAdvisorNotifications.Instance != null)
        {
            MaximizeAdvisorNotifications.Instance.gameObject.SetActive(false);
        }
        _minimizationInProgress = true;
        StartAnimation(_maximizingClip, _showingSpeed);
    }

    private void UpdateMinimization()
    {
        // When neither clip is playing, _minimized tells which one just ended: if the panel was
        // minimized, a maximize finished; otherwise a minimize did.
        if (_minimizationInProgress && (!_animation.IsPlaying(_maximizingClip.name)) 
                                    && (!_animation.IsPlaying(_minimizingClip.name)))
        {
            _minimizationInProgress = false;
            if (_minimized)
            {
                _minimized = false; 
                
                _minimizeButtonParent.SetActive(true);
                if (MaximizeAdvisorNotifications.Instance != null)
                {
                    MaximizeAdvisorNotifications.Instance.gameObject.SetActive(false);
                }
            }
            else
            {
                _minimized = true;
                // The maximize button object is shown only outside the tutorial.
                if (MaximizeAdvisorNotifications.Instance != null && !TutorialController.IsPlaying)
                {
                    MaximizeAdvisorNotifications.Instance.gameObject.SetActive(true);
                }

                _minimizeButtonParent.SetActive(false);
            }
        }
    }
    #endregion
}
