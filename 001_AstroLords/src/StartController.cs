using UnityEngine;

public class StartController : MonoBehaviour {

	// Use this for initialization
	void Start () {

        // Opens StarMap on the first frame; that scene must be in the build.
        Application.LoadLevel("StarMap");

	}
	
	// Update is called once per frame
	void Update () {
	
	}
}
