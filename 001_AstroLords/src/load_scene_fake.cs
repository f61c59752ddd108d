using UnityEngine;
using Assets.Scripts.AspectAndHelpers;

public class load_scene_fake : MonoBehaviour {
	[SerializeField]
	private string _name;

	// Use this for initialization
	void Start () {
	
	}
	
	// Update is called once per frame
	void Update () {
	
	}

	void OnClick() {
		Debug.Log("Got level loaded: " + _name);
		Scene.LoadScene(_name, false);
	}
}
