/*
 * Shows spy counts for espionage, spy evacuation and counter-espionage-on-ally missions, and hides
 * the panel for any other mission. A shared spy model is loaded and rendered for all three types.
 * Each type then fills the sent, lost, survived and access-level labels in its own way.
 */
using UnityEngine;
using AstroLords.Domain.Missions;

public class EspionageMissionDetails : MonoBehaviour
{
	[SerializeField] UILabel _sent;
	[SerializeField] GameObject	_resultsParent;
	[SerializeField] UILabel _lost;
	[SerializeField] UILabel _survived;
	[SerializeField] GameObject _accessLevelParent;
	[SerializeField] UILabel _obtainedAcceessLevel;
	[SerializeField] RenderedObjectTexture _visualization;
	[SerializeField] float _visualizationScale = 0.001f;

	EspionageMissionInfo _espionage;
	EvacuationSpiesMissionInfo _spiesEvacuation;
	CounterEspionageOnAllyMissionInfo _counterEspionage;

	public void Show(MissionInfo missionInfo)
	{
		_espionage = missionInfo as EspionageMissionInfo;
		_spiesEvacuation = missionInfo as EvacuationSpiesMissionInfo;
		_counterEspionage = missionInfo as CounterEspionageOnAllyMissionInfo;

		// Only one of the three casts is expected to succeed; the branches below are checked in
		// this order.
		bool show = _espionage != null || _spiesEvacuation != null || _counterEspionage != null;
		gameObject.SetActive(show);

		if (!show)
			return;

		GameObject prefab = DLC.Load("OORTassets/ExplorersSpies/SpiesInMission", "OORTassets") as GameObject;

		_visualization.Show(prefab.transform, _visualizationScale);

		if (_espionage != null)
		{
			_sent.text = _espionage.spies.ToString();
			_resultsParent.SetActive(_espionage.result != null);

			bool showAccessLevel = _espionage.result != null;
			_accessLevelParent.SetActive(showAccessLevel);

			// Without a result, only the sent count is filled and the other labels keep old text.
			if (!showAccessLevel)
				return;

			// Lost is derived as sent minus remaining, e.g. 10 spies with 7 remaining gives 3
			// lost.
			_lost.text    = (_espionage.spies - _espionage.result.remainingSpies).ToString();
			_survived.text = _espionage.result.remainingSpies.ToString();
			_obtainedAcceessLevel.text = _espionage.result.obtainedAccessLevel.ToString();
		}
		else if (_spiesEvacuation != null)
		{
			_sent.text = _spiesEvacuation.spies.ToString();
			_resultsParent.SetActive(false);
		}
		else if (_counterEspionage != null)
		{
			_sent.text = _counterEspionage.spies.ToString();
			// Results are shown when the mission was not cancelled and has finished or is
			// returning. Lost and survived labels are filled even when hidden.
			bool isDoneSuccesfully = !_counterEspionage.canceled && (_counterEspionage.IsFinished ||
			                                                             _counterEspionage.isReturning);
			_resultsParent.SetActive(isDoneSuccesfully);
			_lost.text = _counterEspionage.SpiesLost.ToString();
			_survived.text = (_counterEspionage.spies - _counterEspionage.SpiesLost).ToString();
			_accessLevelParent.SetActive(false);
		}
	}
	
	void OnDisable()
	{
		Hide();
	}

	public void Hide()
	{
		_visualization.Hide();
	}
}
