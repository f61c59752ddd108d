// Stands in for the UI kit's active animation: a plain stand-in that plays an object's animation in the
// given direction. No clip is sampled.
using AnimationOrTween;
using UnityEngine;

public class ActiveAnimation : MonoBehaviour
{
	/// <summary>
	/// Plays the animation; no clip is sampled, so forward and back play alike.
	/// </summary>
	public static ActiveAnimation Play(Animation anim, Direction playDirection)
	{
		if (anim == null) return null;
		ActiveAnimation aa = anim.GetComponent<ActiveAnimation>();
		if (aa == null) aa = anim.gameObject.AddComponent<ActiveAnimation>();
		anim.Play();
		return aa;
	}
}
