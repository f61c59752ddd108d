/*
 * Shows the outcome text and a rendered empty-asteroid model for capture-empty-asteroid missions,
 * and hides the panel for any other mission.
 */
using AstroLords.Domain.Missions;
using AstroLords.UI;
using UnityEngine;
using Assets.Scripts.Base;

public class CaptureEmptyDetails : MonoBehaviour
{
	[SerializeField] UILabel             _resultText;
	[SerializeField] RenderedObjectTexture _asterModel;

	public void Show(MissionInfo currMission)
	{
		CaptureEmptyAsteroidInfo captureEmptyAsteroidInfo = currMission as CaptureEmptyAsteroidInfo;
		gameObject.SetActive(captureEmptyAsteroidInfo != null);

		if (captureEmptyAsteroidInfo == null)
			return;

		_resultText.text = captureEmptyAsteroidInfo.GetLocalizeResult;
		_asterModel.Show(CommonResourceContainer.GetAsteroidPrefab(Assets.Scripts.Clean.Configuration.BasesConfig.BaseType.EMPTY, true).transform, 0.2960647f);
	}
	
	/// <summary>
	/// Releases the rendered model whenever the panel is disabled.
	/// </summary>
	void OnDisable()
	{
		_asterModel.Hide();
	}
}
