/*
 * An explosion effect that can place a collider near a nearby object. Init places the effect, and
 * Activate and DisableCollider move the collider far out of play when it is not needed.
 */
using UnityEngine;

public class ExplosionView : TimeoutPoolItemDestructor
{
	[SerializeField]
	private Transform _colliderTransform;

	public override void Activate()
	{
		if (_colliderTransform != null)
		{
			// The collider is moved away before base activation, so an activated explosion starts
			// with no collider in play until Init places it.
			DisableCollider();
		}
		base.Activate();
	}

	public void Init(Vector2 pos, bool nearObjExists, Vector2 nearObjPos)
	{
		base.transform.position = pos;
		// Effects without a collider only get their position.
		if (_colliderTransform == null)
		{
			return;
		}
		if (!nearObjExists)
		{
			DisableCollider();
			return;
		}
		Vector2 toNearObject = (nearObjPos - pos).normalized;
		// The collider sits 5 units from the explosion toward the nearby object, with its up
		// vector pointing back at the explosion.
		_colliderTransform.position = pos + toNearObject * 5f;
		SetUpVector(-toNearObject);
	}

	private void SetUpVector(Vector2 up)
	{
		Vector2 forward = up.Rotate90();
		_colliderTransform.LookAt(_colliderTransform.position + (Vector3)forward, up);
	}

	private void DisableCollider()
	{
		// Parks the collider at (-1000, -1000, -1000).
		_colliderTransform.position = -Vector3.one * 1000f;
		SetUpVector(base.transform.position);
	}
}
