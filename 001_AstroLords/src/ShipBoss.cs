/*
 * A MonoBehaviour whose Start and Update methods have empty bodies.
 */
using UnityEngine;

public class ShipBoss : MonoBehaviour {
	
	void Start () {
	
	}
	
	void Update () {
	
	}
}
