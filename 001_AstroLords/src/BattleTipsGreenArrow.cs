/*
 * Points a line from its parent's origin toward a target, capped at maxLength units, updating
 * every frame and also in the editor.
 */
using UnityEngine;

[ExecuteInEditMode]
public class BattleTipsGreenArrow : MonoBehaviour 
{
	[SerializeField] private LineRenderer _lineRenderer;
	[SerializeField] private Transform _target;
	public float maxLength = 100;

	void Update()
	{
		if (_lineRenderer == null || _target == null)
			return;
		var arrowSlotScreenPos = _lineRenderer.transform.parent.InverseTransformPoint(_target.position);
		var length = arrowSlotScreenPos.magnitude;
		// The vector is shortened only when longer than the cap, e.g. a target 250 units away with
		// maxLength 100 is scaled by 0.4.
		arrowSlotScreenPos *= Mathf.Min(maxLength, length)/length;
		_lineRenderer.SetPosition(1, arrowSlotScreenPos);
	}

	void OnDisable()
	{
		_lineRenderer.SetPosition(1, Vector3.zero);
	}
}
