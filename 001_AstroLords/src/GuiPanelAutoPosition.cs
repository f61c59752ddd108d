/*
 * Keeps a GUI panel over a ship each LateUpdate by mapping the ship's world position through the
 * battle camera's viewport into the UI camera. The static helpers convert in both directions and
 * return zero when a camera or the battle client is missing.
 */
using UnityEngine;
using AstroLords.Battle;

public class GuiPanelAutoPosition : MonoBehaviour {
	private Transform _target;
	private Camera _guiCamera;
	private Transform _shipRootTransform;

	public Transform shipRootTransform {
		set { _shipRootTransform = value; }
		get { return _shipRootTransform; }
	}

	void LateUpdate () {
		if (BattleClient.Instance != null && _shipRootTransform != null) {
			// Keeps the panel's own z while following the ship.
			_target.position = TransformWorldPosToGUIPos(_shipRootTransform.position, _target.position.z);
		}
	}

	void Start() {
		_target = transform;
	}

	public static Vector3 TransformWorldPosToGUIPos(Vector3 worldPos, float guiZ) {
		if (BattleCameraController.Instance == null || BattleCameraController.Instance.BattleSceneCamera == null ||
			BattleClient.Instance == null ||
			UICamera.currentCamera == null) {
			return Vector3.zero;
		}

		// Viewport coordinates are shared between the two cameras, so the same screen fraction
		// lands over the ship.
		var vpPos = BattleCameraController.Instance.BattleSceneCamera.WorldToViewportPoint(worldPos);
		Vector3 guiPos = UICamera.currentCamera.ViewportToWorldPoint(vpPos);
		guiPos.z = guiZ;

		return guiPos;
	}

	public static Vector3 TransformGUIPosToWorldPos(Vector3 guiPos) {
		if (BattleCameraController.Instance == null || BattleCameraController.Instance.BattleSceneCamera == null ||
			BattleClient.Instance == null ||
			UICamera.currentCamera == null) {
			return Vector3.zero;
		}

		var vpPos = UICamera.currentCamera.WorldToViewportPoint(guiPos);
		Vector3 worldPos = BattleCameraController.Instance.BattleSceneCamera.ViewportToWorldPoint(vpPos);
		// World results are flattened onto the z = 0 plane.
		worldPos.z = 0;

		return worldPos;
	}
}
