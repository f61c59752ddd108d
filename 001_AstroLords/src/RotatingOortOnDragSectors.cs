/*
 * Turns changes in this object's local position into per-frame drag deltas raised through the
 * static OnSectorsDragged event.
 */
using UnityEngine;

public class RotatingOortOnDragSectors : MonoBehaviour
{
	public static RotatingOortOnDragSectors Instance { get; private set; }
	
	private Vector3 _prevPos;
	[SerializeField] private float _multiplier = 10;
	
	public static event FingerGestures.DragMoveEventHandler OnSectorsDragged;
	
	void Awake()
	{
		Instance = this;
	}
	
	void Update ()
	{
		// Within 0.1 units of the origin no event fires, and only the reference position is
		// updated.
		if(Vector3.SqrMagnitude(transform.localPosition) < 0.01f)
		{
			_prevPos = transform.localPosition;
			return;
		}
		
		// The delta is scaled by frame time and _multiplier, and its z is dropped.
		Vector3 temp_ = (transform.localPosition - _prevPos) * Time.deltaTime * _multiplier;
		
		temp_.z = 0f;
		if(null != OnSectorsDragged)
		{
			OnSectorsDragged(Vector3.zero, temp_);
		}
		
		_prevPos = transform.localPosition;
	}
}
