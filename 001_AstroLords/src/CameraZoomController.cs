/*
 * Orbits the camera around a target from mouse motion and zooms with the scroll wheel. Yaw and
 * pitch are kept in x and y, seeded from the starting rotation, and the camera is placed each
 * LateUpdate at the current distance behind the target along that rotation.
 */
using UnityEngine;

public class CameraZoomController : MonoBehaviour
{
	public Transform target;

	public float distance = 5f;

	public float xSpeed = 120f;

	public float ySpeed = 120f;

	public float yMinLimit = -20f;

	public float yMaxLimit = 80f;

	public float distanceMin = 0.5f;

	public float distanceMax = 15f;

	private float x;

	private float y;

	private void Start()
	{
		Vector3 eulerAngles = base.transform.eulerAngles;
		// Yaw is taken from the euler y angle and pitch from the euler x angle, so orbiting
		// continues from the camera's placement in the scene.
		x = eulerAngles.y;
		y = eulerAngles.x;
		if ((bool)base.rigidbody)
		{
			base.rigidbody.freezeRotation = true;
		}
	}

	private void LateUpdate()
	{
		if ((bool)target)
		{
			// Horizontal speed grows with distance, so the far camera turns faster per mouse unit.
			// Vertical speed does not scale this way.
			x += AstroInput.GetAxis("Mouse X") * xSpeed * distance * 0.02f;
			y -= AstroInput.GetAxis("Mouse Y") * ySpeed * 0.02f;
			y = ClampAngle(y, yMinLimit, yMaxLimit);
			Quaternion rotation = Quaternion.Euler(y, x, 0f);
			// Each scroll unit moves 5 units, held between distanceMin and distanceMax.
			distance = Mathf.Clamp(distance - AstroInput.GetAxis("Mouse ScrollWheel") * 5f, distanceMin, distanceMax);
			// Any collider between the target and the camera pulls the camera in to the hit
			// distance. This runs after the clamp, so distance can drop below distanceMin.
			if (Physics.Linecast(target.position, base.transform.position, out var hitInfo))
			{
				distance = hitInfo.distance;
			}
			Vector3 offset = new Vector3(0f, 0f, 0f - distance);
			// The offset runs straight back along the rotated view, so the camera looks at the
			// target from distance units away.
			Vector3 cameraPosition = rotation * offset + target.position;
			base.transform.rotation = rotation;
			base.transform.position = cameraPosition;
		}
	}

	public static float ClampAngle(float angle, float min, float max)
	{
		// Wraps only once by 360 and then clamps: 370 becomes 10, and -380 becomes -20 before the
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
