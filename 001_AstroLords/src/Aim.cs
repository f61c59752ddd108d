/*
 * Draws an aiming line that grows from its origin toward one of two fixed end points, a move
 * target or a shoot target. A Start call picks the target and restarts the growth, Update extends
 * point 1 each frame, and EndAim collapses it back to the origin; with no LineRenderer assigned
 * every call does nothing.
 */
using UnityEngine;

public class Aim : MonoBehaviour
{
	[SerializeField] private LineRenderer _aim;
	[SerializeField] private UIPanel panel;

	private Vector3 _moveAim = new Vector3(352, 240);
	private Vector3 _shootAim = new Vector3(400, 143);

	private Vector3 _aimPos;
	private bool _aiming;
	private float _aimSpeed = 1;
	private float movef;

	public Vector3 AimPos
	{
		set { _aim.SetPosition(1, value); }
	}

	public void StartMoveAim()
	{
		if (_aim == null) return;
		movef = 0;
		_aiming = true;
		_aimPos = _moveAim;
	}

	public void EndAim()
	{
		if (_aim == null) return;
		_aiming = false;
		_aim.SetPosition(1, Vector3.zero);
	}

	public void StartShootAim()
	{
		if (_aim == null) return;
		movef = 0;
		_aiming = true;
		_aimPos = _shootAim;
	}

	private void Update()
	{
		if (_aim == null) return;
		if (_aiming)
		{
			// Vector3.Lerp clamps movef to 1, so with _aimSpeed 1 the line reaches full length
			// after one second and then stays there.
			movef += Time.deltaTime * _aimSpeed;
			_aim.SetPosition(1, Vector3.Lerp(Vector3.zero, _aimPos, movef));

		}
	}

    public void TutorialShellTrajectoryPreview()
    {
    }

	public void ShowTrajectoryForShootTip()
	{
	}
}
