/*
 * Base behavior for notifications that move along a straight line, report progress to subclasses
 * and then destroy themselves. Live instances are tracked in a static list through OnEnable and
 * OnDisable, so DestroyAll can remove all of them at once.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using AstroLords.Battle;

public class FloatingFadingNotification : MonoBehaviour {
	private Vector3 startPos;
	private static List<FloatingFadingNotification> _instances = new List<FloatingFadingNotification>();

	protected void MoveAndDestroy(Vector3 pos, float duration, Vector3 startShift, Vector3 moveVec) {
		gameObject.SetActive(true);
		startPos = pos + startShift;
		StartCoroutine(MovingAndDestroying(duration, moveVec));
	}

	protected virtual void OnMovingAndDestroyingProgress(float progress) {
	}

	protected virtual Vector3 TransformToLocalPos(Vector3 pos) {
		return pos;
	}

	private IEnumerator MovingAndDestroying(float duration, Vector3 moveVec) {
		float currTime = 0;
		// Each frame ends with progress set to elapsed time over duration, clamped to 0..1;
		// subclasses map the point into their own space.
		while (currTime < duration) {
			yield return new WaitForEndOfFrame();

			// Stops without destroying the object when the battle client is not awake.
			if (!BattleClient.Awaken) {
				yield break;
			}

			currTime += Time.deltaTime;
			var progress = Mathf.Clamp01(currTime / duration);
			Vector3 currPos = startPos + progress * moveVec;
			transform.position = TransformToLocalPos(currPos);
			Vector2 localPos = transform.localPosition;
			// Assigning a Vector2 flattens the local z to 0.
			transform.localPosition = localPos;

			OnMovingAndDestroyingProgress(progress);
		}

		Destroy(gameObject);
	}

	#region MonoBehaviour methods

	void OnEnable() {
		_instances.Add(this);
	}

	void OnDisable() {
		_instances.Remove(this);
	}

	#endregion

	#region Static methods

	public static void DestroyAll() {
		// Iterates backward and clears afterward; later OnDisable removals on the cleared list
		// find nothing.
		for (int i = _instances.Count - 1; i >= 0; i--) {
			_instances[i].StopAllCoroutines();
			Destroy(_instances[i].gameObject);
		}
		_instances.Clear();
	}

	#endregion
}
