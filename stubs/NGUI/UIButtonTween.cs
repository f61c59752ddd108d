// Stands in for the UI kit's button tween: a plain stand-in that plays the tweens of its target (this
// object when none is set) forward or back when it is clicked (the "OnClick" message) or when Play is
// called, and passes its finish callbacks on to them.
using AnimationOrTween;
using UnityEngine;

public class UIButtonTween : MonoBehaviour
{
	public GameObject tweenTarget;
	public Direction playDirection = Direction.Forward;

	public GameObject eventReceiver;
	public string callWhenFinished;
	public UITweener.OnFinished onFinished;

	void OnClick()
	{
		if (enabled) Play(true);
	}

	/// <summary>
	/// Plays the target's tweens: in the play direction when forward, else against it; a toggle
	/// direction sends each tween the other way from where it goes now.
	/// </summary>
	public void Play(bool forward)
	{
		GameObject go = tweenTarget != null ? tweenTarget : gameObject;
		if (!go.activeInHierarchy) return;

		int dir = (int)playDirection * (forward ? 1 : -1);
		foreach (UITweener tw in go.GetComponents<UITweener>())
		{
			if (dir == 0) tw.Play(tw.direction != Direction.Forward);
			else tw.Play(dir > 0);

			if (onFinished != null) tw.onFinished = onFinished;
			if (eventReceiver != null && !string.IsNullOrEmpty(callWhenFinished))
			{
				tw.eventReceiver = eventReceiver;
				tw.callWhenFinished = callWhenFinished;
			}
		}
	}
}
