/*
 * Holds serialized references to a set of top-panel labels and a settings button.
 * Timer_OnceASecond writes AppGlobalVariables.ShownTime to the clock label using ToLongTimeString.
 */
using UnityEngine;

public class UIOortTopPanel : MonoBehaviour {

	[SerializeField]
	private UILabel _resourceInfoLabel, _powerInfoLabel, _shellsInfoLable, _workersLabel, _spiesLabel, _pilotsLabel, _creditsLable, _mineralsLable, _clockLable, _minibotsLable, _microchipsLable, _shellLimitLabel;
	[SerializeField]
	private UILabel _deiteriumLabel;
	[SerializeField]
	private UILabel _uraniumLabel;

	[SerializeField]
	private UIEventListener _settingsButton;

	void Start() {
	}

	void OnDestroy() {
	}

	private void Timer_OnceASecond() {
		_clockLable.text = Assets.Scripts.AstroLords.Config.AppGlobalVariables.ShownTime.ToLongTimeString();
	}
}
