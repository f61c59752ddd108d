/*
 * Two tab listeners switch between a quests table and an events table, so that only one is active
 * after each click. Before the first click, the scene decides which table is shown.
 */
using UnityEngine;

public class QuestPanelControl : MonoBehaviour {
	[SerializeField]
	private UIEventListener _tab_events;
	[SerializeField]
	private UIEventListener _tab_quests;

	[SerializeField]
	private GameObject _quests_table;
	[SerializeField]
	private GameObject _events_table;

	void Start() {
		_tab_events.onClick += OnTabEventClick;
		_tab_quests.onClick += OnTabQuestClick;
	}

	void Update() {
	}

	private void OnTabEventClick(GameObject sender) {
		_quests_table.SetActive(false);
		_events_table.SetActive(true);
	}

	private void OnTabQuestClick(GameObject sender) {
		_quests_table.SetActive(true);
		_events_table.SetActive(false);
	}
}
