/*
 * Exposes the animation of whichever child worker is currently active.
 */
using UnityEngine;

public class WorkerHolderView : MonoBehaviour {

	public new Animation animation {
		get {
			var child = transform.GetActiveChild();
			return child.GetComponent<WorkerView>().animation;
		}
	}
}
