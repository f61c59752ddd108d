/*
 * Holds a building's colliders and hex footprint type, and raycasts against all of them as one
 * shape by keeping the nearest hit.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class BuildingCollider : MonoBehaviour {
	[SerializeField]
	private List<Collider> _colliders;

	[SerializeField]
	private BaseLogic.BuildingPositionType _positionType;

	public IEnumerable<Collider> Colliders {
		get {
			return _colliders;
		}
	}

	public BaseLogic.BuildingPositionType PositionType {
		get {
			return _positionType;
		}
	}

	/// <summary>
	/// Throws at start when the footprint is None, so a building prefab must declare one.
	/// </summary>
	private void Start () {
		if (_positionType == BaseLogic.BuildingPositionType.None) {
			throw new System.InvalidOperationException();
		}
	}

	private void Update () {
	}

	/// <summary>
	/// Tests each listed collider and keeps the hit with the smallest distance; the first hit is
	/// always taken because result is still false. Null entries are logged and skipped, and with no
	/// hit hitInfo is a default RaycastHit and false is returned.
	/// </summary>
	public bool Raycast(Ray ray, out RaycastHit hitInfo, float distance = float.MaxValue) {
		bool result = false;
		float resultDistance = 0f;
		RaycastHit resultRaycastHit = new RaycastHit();
		RaycastHit currentRaycastHit;
		foreach (var item in _colliders) {
			if (item == null) {
				Debug.LogError("item == null");
			}
			else if (item.Raycast(ray, out currentRaycastHit, distance)) {
				if (result == false || currentRaycastHit.distance < resultDistance) {
					resultDistance = currentRaycastHit.distance;
					resultRaycastHit = currentRaycastHit;
					result = true;
				}
			}
		}
		hitInfo = resultRaycastHit;
		return result;
	}

	public void AddCollider(Collider collider) {
		if (collider == null) {
			Debug.LogWarning("collider == null. GOD DAMN IT!");
		}
		_colliders.Add(collider);
	}

	public void ClearColliders() {
		_colliders.Clear();
	}
}
