using UnityEngine;

/// <summary>
/// Behaviour with no logic; attaching it changes nothing at runtime.
/// </summary>
public class OpenClosePopupAnimation : MonoBehaviour {
	// Use this for initialization
	void Start () {
	
	}
	
	// Update is called once per frame
	void Update () {
	
	}
}
