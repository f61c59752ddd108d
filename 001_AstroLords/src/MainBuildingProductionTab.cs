/*
 * Unity component whose Start and Update methods are empty, so it does nothing.
 */
using UnityEngine;

public class MainBuildingProductionTab: MonoBehaviour {
	void Start () {
	    
	}
	
	void Update () {
	    
	}
}
