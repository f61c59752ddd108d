/*
 * Drives a camera that orbits and zooms around target. A scroll tick starts a short forward or
 * backward glide. Its step shrinks as _time or _btime counts down from zoom_flow, and it stops
 * once the z gap passes distanceMin or distanceMax. Right-drag orbits with clamped pitch. After
 * delay seconds with no key held, the camera slowly circles the target on its own. target must be
 * assigned before Start, which aims the camera and seeds the angles.
 */
using UnityEngine;

public class CameraSmoothZoom2 : MonoBehaviour
{
		public Transform target;
		public float zoom_flow = 3.0f;
		private float _time;
		private float _btime;
		private float Distance;
		public float distance = 3.0f;
		public float zoomspeed = 10.0f;
		public float distanceMin;
		public float distanceMax;
		private bool movingF;
		private bool movingB;
		private bool Forward;
		private bool Backward;
		private float t;
		private float bt;
		public float xRot;
		public float yRot;
		private Vector3 relativePos;
		private Vector3 newPos;
		private bool CameraRotation;
		private Quaternion rotation;
		public float yMinLimit = -20f;
		public float yMaxLimit = 30f;
		public float xSpeed = 120.0f;
		public float ySpeed = 120.0f;
		public float autoCameraRotationSpeed = 10.0f;
		public float delay = 50;
		private float countdown;
		private float UpDstop;
		
		void Start ()
		{
				countdown = delay;
				UpdateDist ();
				// Distance is only the z-axis gap, used to gate zoom. distance holds the
				// straight-line gap from UpdateDist.
				Distance = target.transform.position.z - transform.position.z;
				movingF = false;
				movingB = false;
				// _time and _btime count down during a glide, while t and bt keep the start value
				// used to reset them.
				_time = zoom_flow;
				_btime = zoom_flow;
				t = _time;
				bt = _btime;

				Vector3 relativePos = target.position - transform.position;
				rotation = Quaternion.LookRotation (relativePos);
				transform.rotation = rotation;

				//Angles
				xRot = rotation.eulerAngles.y;
				yRot = rotation.eulerAngles.x;
				

		}
		
		void Update ()
		{
			if (AstroInput.GetAxis ("Mouse ScrollWheel") != 0 || Forward || Backward) {
				Distance = target.transform.position.z - transform.position.z;
			}

		//靠近物体
		if ( AstroInput.GetAxis ("Mouse ScrollWheel") > 0) {
			movingB = false;
			movingF = true;
			_btime = 0.0f;
			_time = t;
		}
		if ( movingF && _time > 0.0f) {
			_time -= Time.deltaTime * zoomspeed;
			if(_time > 0.0f){
				Forward = true;
				}
			if (_time <= 0.0f) {
				Forward = false;
				movingF = false;
				_time = t;
			}
		}
		//远离物体
		if ( AstroInput.GetAxis ("Mouse ScrollWheel") < 0) {
			movingB = true;
			movingF = false;
			_time = 0.0f;
			_btime = bt;

		}
		if ( movingB && _btime > 0.0f) {
			_btime -= Time.deltaTime * zoomspeed;
			if(!movingF & _btime > 0.0f){
				Backward = true;
				}
			if (_btime <= 0.0f) {
				Backward = false;
				movingB = false;
				_btime = bt;
			}
		}
		
		if (Forward && Distance >= distanceMin) {
			// The step scales with the remaining _time, so the glide slows. With zoom_flow 3,
			// zoomspeed 10 and 60 fps, the first step is about 0.47 units and the glide lasts 0.3
			// s.
			transform.position += transform.forward * Time.deltaTime * zoomspeed * _time;
			UpdateDist ();
		}
		
		if (Backward && Distance <= distanceMax) {
			transform.position -= transform.forward * Time.deltaTime * zoomspeed * _btime;
			UpdateDist ();
		}

		//Rotate by mouse
		if (AstroInput.anyKey) {
			// Any key resets the idle countdown to the value saved in Start.
			delay = countdown;
			CameraRotation = false;
		} else {
			delay -= Time.fixedDeltaTime;

		}
			if (delay <= 0.1f) {
				delay = 0.0F;
				CameraRotation = true;
			}
		if (AstroInput.GetMouseButton (1)) {
			// Turn rate scales with distance. For example, 120 × 3 × 0.02 gives 7.2 degrees per
			// unit of mouse motion.
			xRot += AstroInput.GetAxis ("Mouse X") * xSpeed * distance * 0.02f;
			yRot -= AstroInput.GetAxis ("Mouse Y") * ySpeed * distance * 0.02f;
			yRot = ClampAngle (yRot, yMinLimit, yMaxLimit);
			rotation = Quaternion.Euler (yRot, xRot, 0);
			distance = Mathf.Clamp (distance - AstroInput.GetAxis ("Mouse ScrollWheel"), distanceMin, distanceMax);
			delay = countdown;
		
			//移动Camera与原点在同一直线上
			Vector3 negDistance = new Vector3 (0.0F, 0.0F, -distance);
			// Places the camera distance units behind the target along the new view direction.
			Vector3 position = rotation * negDistance + target.position;
			target.position = new Vector3 (target.position.x, target.position.y, target.position.z);
		
			transform.rotation = rotation;
			transform.position = position;
		} 

		//Rotate around target
		if (target && CameraRotation && !AstroInput.anyKey) {
			// Rereading the angles after auto-rotation lets a later drag continue from the current
			// view.
			transform.RotateAround (target.position, Vector3.up, -autoCameraRotationSpeed * Time.fixedDeltaTime);
			Vector3 angles = transform.eulerAngles;
			xRot = (angles.y);
			yRot = (angles.x);
		}
	}

		/// <summary>
		/// Wraps the angle by 360 at most once, then clamps it. For example, 370 becomes 10, which
		/// stays 10 within [-20, 30].
		/// </summary>
		public static float ClampAngle (float angle, float min, float max)
		{
		if (angle < -360) {
			angle += 360;
		}
		if (angle > 360) {
			angle -= 360;
		}
		return Mathf.Clamp (angle, min, max);
		}

		public void UpdateDist ()
		{
				distance = Vector3.Distance (target.position, transform.position);
		}
}
