/*
 * Holds an assigned Animation that WorkerHolderView hands out.
 */
using UnityEngine;

public class WorkerView : MonoBehaviour {
	public new Animation animation;
}
