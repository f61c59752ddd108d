using UnityEngine;

/// <summary>
/// The battle behaviour of a starbase cannon model: its turret sweeps from side to side while the
/// cannon is on guard. Views that only show the model remove this component.
/// </summary>
public class CannonActivity : MonoBehaviour
{
	[SerializeField]
	private Transform _turret;

	[SerializeField]
	private float _sweepAngle = 30f;

	[SerializeField]
	private float _sweepPeriod = 6f;

	private Quaternion _initialRotation;

	private void Awake()
	{
		if (_turret == null)
		{
			_turret = transform;
		}
		_initialRotation = _turret.localRotation;
	}

	private void Update()
	{
		float angle = _sweepAngle * Mathf.Sin(2f * Mathf.PI * Time.time / _sweepPeriod);
		_turret.localRotation = _initialRotation * Quaternion.AngleAxis(angle, Vector3.forward);
	}
}
