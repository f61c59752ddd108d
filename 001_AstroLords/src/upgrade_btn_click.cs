/*
 * Holds inspector-assigned transforms and two static slots, but its Start, Update and OnClick
 * bodies are empty, so it acts on nothing.
 */
using UnityEngine;

public class upgrade_btn_click : MonoBehaviour {

	[SerializeField]
	private Transform _back;
	[SerializeField]
	private Transform _building_ico;
	[SerializeField]
	private Transform _first_building_back;
	static Transform _prev_back = null;
	private static Transform _prev_buildig_ico = null;

	void Start () {
	}

	void Update () {
	
	}

	void OnClick () {
	}

}
