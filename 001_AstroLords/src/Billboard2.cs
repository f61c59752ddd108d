/*
 * Turns the object after each frame's movement so it faces the camera, falling back to Camera.main
 * when none is assigned.
 */
using UnityEngine;

public class Billboard2 : MonoBehaviour
{
	public Camera _camera;

	[SerializeField]
	bool _faceCameraDirectionOrPosition = true;

	void Start()
	{
		if (_camera == null)
		{
			_camera = Camera.main;
		}
	}
	
	void LateUpdate()
	{
		if(_faceCameraDirectionOrPosition)
		{
			Vector3 delta = _camera.transform.position - transform.position;

			// The target lies opposite the camera's forward, so the object's forward matches the
			// reversed camera forward.
			transform.LookAt(transform.position - _camera.transform.forward, Vector3.up);
		}
		else
		{
			Vector3 delta = _camera.transform.position - transform.position;
			
			// The up hint is world up with its component along delta removed.
			transform.LookAt(_camera.transform.position, Vector3.Cross(delta, Vector3.Cross(Vector3.up, delta)));
		}
	}
}
