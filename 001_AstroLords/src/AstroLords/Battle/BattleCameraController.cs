using Battle;
using UnityEngine;

namespace AstroLords.Battle
{
	/// <summary>
	/// The battle scene's camera: it looks at the battle plane (z = 0) from in front, its distance
	/// set so the scene's height fits the view, and it glides to the points it is centred on,
	/// kept within the scene's width.
	/// </summary>
	public class BattleCameraController : MonoBehaviour
	{
		[SerializeField]
		private Camera _camera;

		private Vector3 _moveFrom;
		private Vector3 _moveTo;
		private float _moveStartTime;
		private float _moveDuration;

		public static BattleCameraController Instance { get; private set; }

		public Camera BattleSceneCamera
		{
			get { return _camera; }
		}

		/// <summary>
		/// How far from the scene's centre the camera may go along x.
		/// </summary>
		public float CameraBorder
		{
			get { return BattleConfig.Instance.SceneWidth / 2f; }
		}

		private void Awake()
		{
			Instance = this;
			if (_camera == null)
			{
				_camera = GetComponent<Camera>();
			}
			_moveTo = _moveFrom = transform.position;
		}

		private void OnDestroy()
		{
			if (Instance == this)
			{
				Instance = null;
			}
		}

		/// <summary>
		/// Puts the camera at the distance where the scene's whole height fits the view.
		/// </summary>
		public void InitCameraZoom()
		{
			if (_camera == null)
			{
				return;
			}
			float distance = BattleConfig.Instance.SceneHeight / 2f / Mathf.Tan(_camera.fieldOfView * 0.5f * Mathf.Deg2Rad);
			Vector3 position = transform.position;
			position.z = -distance;
			transform.position = position;
			_moveFrom.z = _moveTo.z = position.z;
		}

		/// <summary>
		/// When the battle starts the camera jumps to the player's ship.
		/// </summary>
		public void OnBattleAwake()
		{
			if (BattleInstance.CurrentShip != null)
			{
				CenterCameraOn(BattleInstance.CurrentShip.Position, 0f);
			}
		}

		public void CenterCameraOn(Vector3 position, float duration = 0.5f)
		{
			_moveFrom = transform.position;
			_moveTo = new Vector3(
				Mathf.Clamp(position.x, -CameraBorder, CameraBorder),
				Mathf.Clamp(position.y, -BattleConfig.Instance.SceneHeight / 2f, BattleConfig.Instance.SceneHeight / 2f),
				transform.position.z);
			_moveStartTime = UnityEngine.Time.time;
			_moveDuration = duration;
			if (duration <= 0f)
			{
				transform.position = _moveTo;
			}
		}

		private void Update()
		{
			if (transform.position == _moveTo || _moveDuration <= 0f)
			{
				return;
			}
			float t = Mathf.Clamp01((UnityEngine.Time.time - _moveStartTime) / _moveDuration);
			transform.position = Vector3.Lerp(_moveFrom, _moveTo, Mathf.SmoothStep(0f, 1f, t));
		}

		/// <summary>
		/// Where the ray crosses the battle plane z = 0; a ray along the plane gives its origin.
		/// </summary>
		public static Vector3 Get0ZPoint(Ray ray)
		{
			if (Mathf.Approximately(ray.direction.z, 0f))
			{
				return ray.origin;
			}
			float distance = -ray.origin.z / ray.direction.z;
			return ray.origin + ray.direction * distance;
		}
	}
}
