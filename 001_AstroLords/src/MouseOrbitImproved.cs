/*
 * Orbits the camera around a target with mouse drag and scroll zoom, and slowly circles the target
 * when the player is idle. Input that starts or sits over interface elements is ignored for
 * dragging and zooming. Each frame it recomputes the camera from yaw x, pitch y and distance, and
 * lifts the target to targetY plus half the distance.
 */
using AstroLords.Client.Buildings;
using UI.Common;
using UnityEngine;

public class MouseOrbitImproved : MonoBehaviour
{
	public Transform target;

	public float distance = 5f;

	public float xSpeed = 120f;

	public float ySpeed = 120f;

	public float scrollSpeed = 1f;

	public float stopTime = 2f;

	public float yMinLimit = -20f;

	public float yMaxLimit = 80f;

	public float distanceMin = 0.5f;

	public float distanceMax = 15f;

	public float angularSpeed = 10f;

	/// <summary>
	/// Time of the last drag. Auto-rotation waits until stopTime seconds have passed since then.
	/// </summary>
	private float lastShotTime;

	/// <summary>
	/// The target's base height, read in Start. LateUpdate sets the target's y relative to it.
	/// </summary>
	public float targetY;

	private float x;

	private float y;

	/// <summary>
	/// Latched when a press begins and kept until release, so a drag that starts on an interface
	/// element never orbits.
	/// </summary>
	private bool _isTouchedOnGui;

	private bool _isTouched;

	private void Start()
	{
		targetY = target.position.y;
		lastShotTime = 0f;
		Vector3 eulerAngles = base.transform.eulerAngles;
		x = eulerAngles.y;
		y = eulerAngles.x;
		Quaternion rotation = Quaternion.Euler(y, x, 0f);
		Vector3 offset = new Vector3(0f, 0f, 0f - distance);
		Vector3 cameraPosition = rotation * offset + target.position;
		base.transform.rotation = rotation;
		base.transform.position = cameraPosition;
	}

	public void resetDistance()
	{
		// Zooms fully out.
		distance = distanceMax;
	}

	private void LateUpdate()
	{
		if (AstroInput.GetMouseButton(0))
		{
			if (!_isTouched)
			{
				_isTouchedOnGui = InertialCameraManager.IsCursorOverInterfaces();
				_isTouched = true;
			}
		}
		else
		{
			_isTouched = false;
			_isTouchedOnGui = false;
		}
		if (!target)
		{
			return;
		}
		// Auto-rotation runs when there is no key and no Roll input, or the cursor is on an
		// interface element, and more than stopTime seconds have passed since the last drag.
		if (((!AstroInput.anyKey && !(AstroInput.GetAxis("Roll") != 0f)) || _isTouchedOnGui || InertialCameraManager.IsCursorOverInterfaces()) && Time.time > lastShotTime + stopTime)
		{
			base.transform.RotateAround(target.position, Vector3.up, (0f - angularSpeed) * Time.deltaTime);
			// Yaw is resynced from the turned transform so manual orbit continues from there.
			// Pitch is not changed.
			x = base.transform.eulerAngles.y;
		}
		else
		{
			if (!_isTouchedOnGui && AstroInput.GetMouseButton(0))
			{
				x += AstroInput.GetAxis("Mouse X") * xSpeed * distance * 0.02f;
				// Unlike CameraZoomController, vertical drag also scales with distance. Each drag
				// restarts the idle timer.
				y -= AstroInput.GetAxis("Mouse Y") * ySpeed * distance * 0.02f;
				y = ClampAngle(y, yMinLimit, yMaxLimit);
				lastShotTime = Time.time;
			}
			Quaternion rotation = Quaternion.Euler(y, x, 0f);
			if (!InertialCameraManager.IsCursorOverInterfaces())
			{
				// Scroll zoom is ignored while the cursor is over an interface element.
				distance = Mathf.Clamp(distance - AstroInput.GetAxis("Mouse ScrollWheel") * scrollSpeed, distanceMin, distanceMax);
			}
			Vector3 offset = new Vector3(0f, 0f, 0f - distance);
			Vector3 cameraPosition = rotation * offset + target.position;
			// The target is raised after the camera position is computed, so this frame places the
			// camera from the previous height. At a distance of 10 the target ends 5 above
			// targetY.
			target.position = new Vector3(target.position.x, targetY + distance / 2f, target.position.z);
			base.transform.rotation = rotation;
			base.transform.position = cameraPosition;
		}
	}

	public static float ClampAngle(float angle, float min, float max)
	{
		// Same wrap-then-clamp as CameraZoomController.ClampAngle: 370 becomes 10 before the
		// clamp.
		if (angle < -360f)
		{
			angle += 360f;
		}
		if (angle > 360f)
		{
			angle -= 360f;
		}
		return Mathf.Clamp(angle, min, max);
	}
}
