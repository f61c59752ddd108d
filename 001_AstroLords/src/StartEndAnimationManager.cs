/*
 * Plays a server-timed animation: an intro clip from the start time, a looping main clip, and the
 * intro played backward once the end time is within the intro's length. InitAnimation must run
 * first; it seeds clip times from the server tick so a view created midway joins at the right
 * point, and Update keeps the loop and end check going unless paused.
 */
using UnityEngine;

public class StartEndAnimationManager : MonoBehaviour
{
	[SerializeField]
	private Animation _animation;

	private bool _isPaused;
	protected string initializingAnimationName;
	protected string mainAnimationName;

	protected virtual void Awake()
	{
	}

	public virtual bool IsPaused
	{
		get
		{
			return this._isPaused;
		}
		set
		{
			this._isPaused = value;
			UpdatePauseState();
		}
	}

	private void UpdatePauseState()
	{
		_animation.Sample();
		_animation.enabled = !_isPaused;
		if (_isPaused)
		{
			StopEffects();
		}
		else if (!_playingEndingAnimation)
		{
			PlayEffects();
		}
	}

	private bool _playingEndingAnimation;

	public bool IsHiding
	{
		get
		{
			return _playingEndingAnimation;
		}
	}

	public bool AnimationFinished
	{
		get
		{
			if (!_playingEndingAnimation)
			{
				return false;
			}
			
			// The reverse intro has ended once its normalized time falls to zero.
			return _animation[initializingAnimationName].normalizedTime <= 0f;
		}
	}

	private long _startTime;
	private long _endTime;

	public virtual void InitAnimation(long startTime, long endTime, bool isPaused)
	{
		_startTime = startTime;
		_endTime = endTime;

		// E.g. started 800 ms ago with a 2 s intro, the intro plays from 0.8 s; past 2 s it is set
		// to normalized 0.99.
		long deltaTimeMS = Assets.Scripts.AstroLords.Config.AppGlobalVariables.ServerTick - _startTime;
		bool playStartingAnimation = deltaTimeMS < (_animation[initializingAnimationName].length * 1000);

		if (playStartingAnimation)
		{
			_animation[initializingAnimationName].speed = 1;
			_animation[initializingAnimationName].time = deltaTimeMS * 0.001f;
			_animation.Play(initializingAnimationName);
		}
		else
		{
			_animation[initializingAnimationName].normalizedTime = 0.99f;
			_animation.Play(initializingAnimationName);
		}

		PlayEffects();

		UpdateStartingEndAnimation();

		this.IsPaused = isPaused;
	}



	/// <summary>
	/// Once the end is within the intro's length, e.g. 500 ms left of a 2 s intro, effects stop and
	/// the intro plays backward from 0.5 s, reaching its start at the end time.
	/// </summary>
	protected virtual void UpdateStartingEndAnimation()
	{
		if (_playingEndingAnimation)
		{
			return;
		}
		
		_playingEndingAnimation = false;
		long toEndTime = _endTime - Assets.Scripts.AstroLords.Config.AppGlobalVariables.ServerTick;
		bool playEndAnimation = toEndTime < (_animation[initializingAnimationName].length * 1000);
		if (playEndAnimation)
		{
			StopEffects();
			
			_playingEndingAnimation = true;
			_animation.Play(initializingAnimationName);
			float animationLength = _animation[initializingAnimationName].length;
			float animationTimeToPlay = toEndTime * 0.001f;
			_animation[initializingAnimationName].time = animationTimeToPlay;
			
			_animation[initializingAnimationName].speed = -1;
			UpdatePauseState();
		}
	}
	
	private void Update()
	{
		if (IsPaused)
		{
			return;
		}

		if (_playingEndingAnimation)
		{
		}
		else
		{
			if (!_animation.IsPlaying(initializingAnimationName) && !_animation.IsPlaying(mainAnimationName))
			{
				// Elapsed time after the intro, wrapped by the main clip's length: 7 s in with a 2
				// s intro and 3 s main clip gives 2 s.
				_animation[mainAnimationName].time = 
					(Assets.Scripts.AstroLords.Config.AppGlobalVariables.ServerTick 
					 - _startTime - _animation[initializingAnimationName].length * 1000)
						* 0.001f % _animation[mainAnimationName].length;
				_animation.Play(mainAnimationName);
			}
			UpdateStartingEndAnimation();
		}
	}

	protected virtual void StopEffects() {
	}
	
	protected virtual void PlayEffects() {
	}
}
