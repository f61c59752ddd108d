/*
 * Pooled visual for one building that drives a timed start/end animation and then loops an idle
 * clip. PlayAnimation sets the timing window. Update watches server time and switches to idle
 * once, on the frame the window ends. The Paused property keeps both animation components in step.
 * Init sets the identity fields that EqualsTo compares, so the pool reuses only a view for the
 * same building type, upgrade, base type and hologram flag.
 */
using UnityEngine;
using Assets.Scripts.AstroLords.Config;
using Assets.Scripts.AstroLords.Player;
using Assets.Scripts.Clean.Configuration;

public class BuildingView : PoolItem
{
    /// <summary>
    /// Name of the idle clip looked up on the legacy Animation component.
    /// </summary>
    private const string idleAnimationName = "_idle";

    [SerializeField] private StartEndAnimationManager _animationView;
    [SerializeField] private Animation _animation;

    private bool _paused;
    private long _startTime;
    private long _endTime;
    private long _idleStartTime;

    /// <summary>
    /// Edge flag. It is true while the timed animation is running, so idle starts only on the frame
    /// the animation finishes, not every frame after.
    /// </summary>
    private bool _prevAnimationNotFinished;

    private EntityType _buildingType;
    private int _upgradeInd;
    BasesConfig.BaseType _baseType;
    bool _isHologram;

    public BuildingView()
    {
    }

    public bool AnimationExists
    {
        get
        {
            // A negative upgrade index counts as "no animation" even when a manager is assigned.
            return _animationView != null && _upgradeInd >= 0;
        }
    }

    private void Awake()
    {
        _prevAnimationNotFinished = true;
    }

    public bool Paused
    {
        get
        {
            return _paused;
        }
        set
        {
            // Pausing sets the manager's pause flag and disables the Animation component, which
            // freezes its clips.
            _paused = value;
            if (_animationView != null)
            {
                _animationView.IsPaused = _paused;
            }
            if (_animation != null)
            {
                _animation.enabled = !_paused;
            }           
        }
    }

    public void PlayAnimation(long startTime, long endTime, bool paused, long idleStartTime)
    {
        // The same time window means the animation is already set up, so only a change in pause
        // state is applied.
        if (_startTime == startTime && _endTime == endTime)
        {
            if (paused == _paused)
            {
                return;
            }

            Paused = paused;

            return;
        }

        _startTime = startTime;
        _endTime = endTime;
        _idleStartTime = idleStartTime;

        if (_animationView != null)
        {
            // Receives the old pause state. The new one is applied right after through Paused,
            // which also updates the legacy Animation.
            _animationView.InitAnimation(startTime, endTime, _paused);
        }        

        // Re-arms the edge check so idle is entered again when this new window ends.
        _prevAnimationNotFinished = true;

        Paused = paused;
    }

    private void Update()
    {
        if (_animationView == null)
        {
            return;
        }

        // True once server time reaches the end time. An end time already in the past gives idle
        // on the next frame.
        bool isFinished = (_endTime <= AppGlobalVariables.ServerTick);
        if (isFinished && _prevAnimationNotFinished)
        {
            SetIdleState(_idleStartTime);
        }

        _prevAnimationNotFinished = !isFinished;
    }

    public void SetIdleState(long idleStartTime)
    {
        _idleStartTime = idleStartTime;

        if (_animation == null || _animation[idleAnimationName] == null)
        {
            return;
        }

        if (_animation[idleAnimationName].length > float.Epsilon)
        {
            // Starts the idle loop at the phase it would have reached if it had been playing since
            // idleStartTime. Example: 25,000 ticks elapsed × 0.0001 = 2.5, and with a 2.0 clip
            // length the time becomes 0.5. Zero-length clips skip this to avoid a modulo by zero.
            _animation[idleAnimationName].time = (((AppGlobalVariables.ServerTick - _idleStartTime) * 0.0001f) % _animation[idleAnimationName].length);
        }

        _animation.Play(idleAnimationName);
    }

    public void Init(EntityType buildingType, int upgradeInd, BasesConfig.BaseType baseType, bool isHologram)
    {
        _buildingType = buildingType;
        _upgradeInd = upgradeInd;
        _baseType = baseType;
        _isHologram = isHologram;
    }

    public override bool EqualsTo(PoolItem item)
    {
        var building = item as BuildingView;
        // Two views match only if all four identity fields set by Init agree.
        return building != null && building._buildingType == _buildingType && building._upgradeInd == _upgradeInd && building._baseType == _baseType && _isHologram == building._isHologram;
    }

    public override void Activate()
    {
        base.Activate();
        gameObject.SetActive(true);
    }

    public override void Deactivate()
    {
        base.Deactivate();
        gameObject.SetActive(false);
    }
}
