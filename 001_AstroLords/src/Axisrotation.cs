/*
 * Spins this object about its local Z axis by rotationSpeed degrees per second, scaled by
 * Time.deltaTime.
 */
using UnityEngine;

public class Axisrotation : MonoBehaviour {
	public float rotationSpeed;
    private Transform _cacheTransform;

	void Start () {
        _cacheTransform = transform;
	}

    void Update () {

        if (_cacheTransform != null)
        {
            _cacheTransform.Rotate(Vector3.forward * rotationSpeed * Time.deltaTime);
            
        }
	}
}
