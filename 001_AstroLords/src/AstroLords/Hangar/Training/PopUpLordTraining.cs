/*
 * Popup where the player picks how many training intervals to buy for one lord and then starts
 * hangar training. Show opens the prefab and sets the lord id before UpdateData, because _lord
 * looks the lord up by that id on every access. The slider drives the price, duration and
 * experience labels. Train asks for a spending confirmation, closes this popup and sends the
 * request; on success it opens the in-progress popup for the same lord.
 */
using UnityEngine;
using AstroLords.Player;
using AstroLords.Representation;
using AstroLords.Domain;
using AstroLords.Generals;

namespace AstroLords.Hangar.Training
{
public class PopUpLordTraining : PopupNoParameters
{ 	long _lordId;
	[SerializeField] CaptainView _capPrefab;
	[SerializeField] GameObject _capViewParent;
	CaptainView _capView;
	[SerializeField] UISprite _lordIcon;	[SerializeField] UILabel _lordLevel;
	[SerializeField] UILabel _targetHP;	[SerializeField] UISlider _intervalSlider;	[SerializeField] UILabel _targetDuration;	[SerializeField] UILabel _price;	[SerializeField] string _trainingConfirmationQuestionKey;

	public static void Show(long lordId)
	{
		var popup = PopUpController.Instance.showPopUp("Hangar/GeneralTrainingPopup").GetComponent<PopUpLordTraining>();
		popup._lordId = lordId; 		popup.UpdateData();
	}

	private LordInfo _lord
	{
		get
		{
			return BaseView2.ShownPlayer.GetGeneralById(_lordId, false);
		}
	}
	
	public void UpdateData()
	{
		// The captain view is created once from the prefab under its parent and reused on later
		// calls; HideOwner runs only at creation.
		if(_capView == null && _capPrefab != null) { 
			_capView = NGUITools.AddChild(_capViewParent, _capPrefab.gameObject, true).GetComponent<CaptainView>(); 			_capView.gameObject.SetActive(true);
			_capView.HideOwner(); 		}
		if(_capView != null)
			_capView.SetObservedCaptain(_lord);
		
		if(_lordIcon != null)
			_lordIcon.spriteName = AtlasManager.GetLordIcon(_lord.type);
		// The null check guards only the level label; the slider setup after it always runs. The
		// slider starts at 6 divided by its step count, e.g. 6/12 = 0.5 when the config allows 12
		// intervals.
		if(_lordLevel != null)
			_lordLevel.text = _lord.level.ToString();			_intervalSlider.numberOfSteps = ConfigLordExperience.Training.IntervalsMaxCount; 		_intervalSlider.sliderValue = 6f / _intervalSlider.numberOfSteps; 		UpdateInterval();
	}	

	private void UpdateInterval()
	{
		// Price and duration grow linearly with the interval count: 3 intervals at 50 per interval
		// show a price of 150 and a duration of three intervals.
		int intervalsCount = _intervalSlider.IntValue();
		_price.text = (ConfigLordExperience.Training.PricePerInterval * intervalsCount).ToString();
		long targetDelta = ConfigLordExperience.Training.interval * intervalsCount;
		_targetDuration.text = targetDelta.ToDayHourMinutesString();		_targetHP.text = "+" + ConfigLordExperience.Training.GetTrainingExp(_lord.level, intervalsCount);
	}

	private void Close()
	{
		PopUpController.Instance.closePopup();
	}	

	private void OnTrainingStarted(bool started)
	{
		if(!started) 			return; 		PopUpTrainingLordInProgress.Show(_lord.Id);
	}

	public void OnSliderChangedFromGUI()
	{
		UpdateInterval();
	}	

	public void OnAddIntervalPressed()
	{
		_intervalSlider.SetIntValue(_intervalSlider.IntValue() + 1);
	}

	public void OnDeductIntervalPressed()
	{
		_intervalSlider.SetIntValue(_intervalSlider.IntValue() - 1);
	}

	public void OnClosePressed()
	{
		Close();
	}

	public void OnTrainPressed()
	{
		int intervalsCount = _intervalSlider.IntValue();
		SpendingConfirmationPopup.Show(OnTrainConfirmed, AstroLordsLocalization.getValue(_trainingConfirmationQuestionKey), ConfigLordExperience.Training.PricePerInterval * intervalsCount, CurrencyType.DEUTERIUM);
	}

	public void OnTrainConfirmed(bool confirmed)
	{
		if(!confirmed) 			return; 		Close();		GeneralTrainingController.Instance.SendHangarTraining(_lord, _intervalSlider.IntValue(), OnTrainingStarted);
	}

}
}
