/*
 * Makes this transform trail Anchor: each frame it moves toward it at SmoothingSpeed units per
 * second, then is pulled in so it never lags more than MaxDistance behind.
 */
using UnityEngine;

public class MovementSmoother : MonoBehaviour {
	public Transform Anchor;
	public float MaxDistance = 3;
	public float SmoothingSpeed = 3;
	
	void Update () {
		transform.position = Vector3.MoveTowards(transform.position, Anchor.position, SmoothingSpeed * Time.deltaTime);
		
		Vector3 difference = Anchor.position - transform.position;
		
		if (difference.magnitude > MaxDistance) {
			// Example: at 5 units from the anchor with MaxDistance 3, it moves 2 units closer.
			transform.position += difference.normalized * (difference.magnitude - MaxDistance);
		}
	}
}
