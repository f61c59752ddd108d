/*
 * A boss ship view that plays idle, moving and defending clips on top of ShipView. It cross-fades
 * between them on movement, on large HP drops and, in Update, after the defending clip has played
 * for long enough. When the idle clip is unset, no clip is started at all.
 */
using UnityEngine;

public class Boss3View : ShipView
{
	[SerializeField]
	private AnimationClip _idleAnimation;

	[SerializeField]
	private AnimationClip _movingAnimation;

	[SerializeField]
	private AnimationClip _defendingAnimation;

	[SerializeField]
	private Animation _animation;

	/// <summary>
	/// The smallest drop in displayed HP, in HP points, that triggers the defending clip.
	/// </summary>
	[SerializeField]
	private int _minGroupingAnimationDamage = 30;

	protected override void InitAnimations()
	{
		base.InitAnimations();

		if (_idleAnimation == null)
			return;

		// Idle and moving loop, while defending ping-pongs, so it runs forward and back until
		// Update replaces it.
		_animation[_idleAnimation.name].wrapMode = WrapMode.Loop;
		_animation[_movingAnimation.name].wrapMode = WrapMode.Loop;
		_animation[_defendingAnimation.name].wrapMode = WrapMode.PingPong;
		_animation.Play(_idleAnimation.name);
	}

	public override void PrepareToMove(int angle)
	{
		base.PrepareToMove(angle);

		if (_movingAnimation == null)
			return;

		_animation.CrossFade(_movingAnimation.name);
	}

	public override void StopMoving()
	{
		base.StopMoving();

		if (_idleAnimation == null)
			return;

		_animation.CrossFade(_idleAnimation.name);
	}

	public override void SetHP(int hp)
	{
		base.SetHP(hp);
		if (_defendingAnimation == null)
			return;
		// _currVisualHP lags behind the target, so this is the damage not yet shown: shown 100 and
		// new hp 60 gives 40, which is at least 30, so the boss defends.
		int hpDecrement = _currVisualHP.IntValue - hp;
		if (hpDecrement < _minGroupingAnimationDamage)
			return;

		_animation.CrossFade(_defendingAnimation.name);
	}

	protected override void Update()
	{
		base.Update();
		if (_defendingAnimation == null)
			return;

		if (_animation.IsPlaying(_defendingAnimation.name))
		{
			// When normalizedTime passes 2, the boss returns to the moving or idle clip, depending
			// on whether the ship is moving.
			if (_animation[_defendingAnimation.name].normalizedTime > 2f)
			{
				if (_shipBase.IsMoving)
					_animation.CrossFade(_movingAnimation.name);
				else
					_animation.CrossFade(_idleAnimation.name);
			}
		}
	}
}
