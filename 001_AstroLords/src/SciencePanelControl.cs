/*
 * Wires two sets of listeners. A click on any science entry activates the info panel and starts
 * open_fake.Show on it. A click on any tab hides all four tables and then shows the one whose name
 * matches the clicked button.
 */
using UnityEngine;

public class SciencePanelControl : MonoBehaviour {
	[SerializeField]
	private UIEventListener[] _science;
	[SerializeField]
	private UIEventListener[] _tab_buttons;
	[SerializeField]
	private GameObject _science_info;

	[SerializeField]
	private GameObject _attack_table, _defense_table, _construction_table, _leadership_table;

	void Start() {
		foreach(UIEventListener uievent in _science) {
			uievent.onClick += OnScienceClick;
		}

		foreach(UIEventListener uievent in _tab_buttons) {
			uievent.onClick += OnTabBtnClick;
		}
	}

	/// <summary>
	/// Each click starts a new Show coroutine on this component, even if the panel is already open.
	/// </summary>
	private void OnScienceClick(GameObject sender) {
		_science_info.SetActive(true);
		StartCoroutine(open_fake.Show(_science_info));
	}

	private void OnTabBtnClick(GameObject sender) {
		// All four tables are hidden first, so at most one stays visible after the switch.
		_attack_table.SetActive(false);
		_defense_table.SetActive(false);
		_construction_table.SetActive(false);
		_leadership_table.SetActive(false);
		// The match is on the sender's GameObject name. A name outside these four cases leaves
		// every table hidden.
		switch (sender.name) {
		case "attack_tab":
			_attack_table.SetActive(true);
			break;
		case "defense_tab":
			_defense_table.SetActive(true);
			break;
		case "construction_tab":
			_construction_table.SetActive(true);
			break;
		case "leadership_tab":
			_leadership_table.SetActive(true);
			break;
		}
	}
}
