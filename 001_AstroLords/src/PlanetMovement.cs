/*
 * Each frame turns this object by planetOrbit and the optional _planetLODgroup by planetAxis, both
 * Euler degrees per second scaled by Time.deltaTime.
 */
using UnityEngine;

public class PlanetMovement : MonoBehaviour {

    public Vector3 planetOrbit;
    public Vector3 planetAxis;
	
    public Transform _planetLODgroup;
    private Transform _cacheTransform;

    void Start () {
        _cacheTransform = transform;
	}
	
	void Update () 
    {
        if (_cacheTransform != null)
        {
            _cacheTransform.Rotate(planetOrbit * Time.deltaTime);
        }

        if (_planetLODgroup != null)
        {
           _planetLODgroup.Rotate(planetAxis * Time.deltaTime);
        }
	}
}
