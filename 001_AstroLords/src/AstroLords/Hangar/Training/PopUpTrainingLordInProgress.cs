/*
 * Popup showing a lord's running hangar training and letting the player cancel it. Show sets the
 * lord id, subscribes the popup to the lord's training object and draws once. Later training
 * notifications redraw it, and OnDisable unsubscribes. UpdateData sets the mostly static labels.
 * Update recomputes the remaining time and the progress bar every frame from the server tick, the
 * training start time and the total length.
 */
using UnityEngine;
using AstroLords.Player;
using AstroLords.Observers;
using AstroLords.Base.Buildings;
using AstroLords.Representation;
using AstroLords.Domain;
using AstroLords.Generals;
using Assets.Scripts.AstroLords.Config;

namespace AstroLords.Hangar.Training
{
public class PopUpTrainingLordInProgress : PopupNoParameters, IObserver
{
	long _lordId;
	int _prevSecondsLeft;
	
	[SerializeField] CaptainView _capPrefab;
	[SerializeField] GameObject _capViewParent;
	CaptainView _capView;
	[SerializeField] UISprite _lordIcon;
	[SerializeField] UILabel _lordLevel;
	[SerializeField] UISlider _lordLevelProgress;
	
	[SerializeField] UILabel _targetHP;	[SerializeField] UILabel _remainingTime;	[SerializeField] UILabel _price;	[SerializeField] UISlider _progressbar;		[SerializeField] string cancelTrainingQuestionKey;
	
	public static void Show(long lordId)
	{
		var popup = PopUpController.Instance.showPopUp("Hangar/GeneralTrainingInProgressPopup").GetComponent<PopUpTrainingLordInProgress>();
		// The id must be set before subscribing, since _lord resolves the lord through it.
		popup._lordId = lordId; 		popup._lord.Training.AddObserver(popup);
		popup.UpdateData(null);
	}
	
	private LordInfo _lord
	{
		get
		{
			return BaseView2.ShownPlayer.GetGeneralById(_lordId, false);
		}
	}
	
	public override void OnDisable()
	{
		base.OnDisable();	
		_lord.Training.RemoveObserver(this);
	}
	
	#region IObserver implementation

	public void UpdateData(IObservable data)
	{
		if(_capView == null && _capPrefab != null) {
			_capView = NGUITools.AddChild(_capViewParent, _capPrefab.gameObject, true).GetComponent<CaptainView>();
			_capView.gameObject.SetActive(true);
		}
		
		if(_capView != null)
			_capView.SetObservedCaptain(_lord);
		
		if(_lordIcon != null)
			_lordIcon.spriteName = AtlasManager.GetLordIcon(_lord.type);
		if(_lordLevel != null)
			_lordLevel.text = _lord.level.ToString();
		if(_lordLevelProgress != null)
			_lordLevelProgress.sliderValue = _lord.LevelupProgress;
		
		_targetHP.text = "+" + _lord.Training.GetTargetExp();
		if(_price != null)
			_price.text = (_lord.Training.IntervalsCount * ConfigLordExperience.Training.PricePerInterval).ToString();
		
		
		// A notification reporting that the training has finished closes the popup on its own.
		if(_lord.Training.IsFinished) { 
			Close();
		}
	}
	#endregion
	
	private void Update()
	{
		// Progress is elapsed ticks divided by the total length: with a start of 0, 2 intervals of
		// 1000 and a tick of 500, the bar shows 0.25.
		_remainingTime.text = LocalizedTimeLeft; 		_progressbar.sliderValue = (float)(AppGlobalVariables.ServerTick - _lord.Training.StartTime) / ((float)(_lord.Training.IntervalsCount * ConfigLordExperience.Training.interval));
	}
	
	public string LocalizedTimeLeft { get {
			// Remaining ticks are the end time (start plus intervals times interval length) minus
			// the server tick. The value is divided by 1000, rounded and scaled back, so 125400
			// becomes 125 and then 125000 before formatting.
			int secondsLeft = Mathf.RoundToInt((_lord.Training.IntervalsCount * ConfigLordExperience.Training.interval + _lord.Training.StartTime - AppGlobalVariables.ServerTick)/ 1000f);
			return (secondsLeft * 1000L).ToDayHourMinutesSecondsString(3); 		}
	}

	
	private void Close()
	{
		PopUpController.Instance.closePopup();
	}	

	
	private void OnTrainingCancelled(bool cencelled)
	{
		if(!cencelled) 			return; 		Close();
	}
	
	public void OnClosePressed()
	{
		Close();
	}
	
	public void OnCancelTrainPressed()
	{
		int payback = _lord.Training.CancelPayback;
		SpendingConfirmationPopup.Show(OnCancelTrainConfirmed, AstroLordsLocalization.getValue(cancelTrainingQuestionKey), payback, CurrencyType.DEUTERIUM);
	}
	
	public void OnCancelTrainConfirmed(bool confirmed)
	{
		// The popup closes before the cancel request is sent; OnTrainingCancelled closes again
		// only when the answer confirms the cancellation.
		if(!confirmed) 			return; 		Close();		GeneralTrainingController.Instance.SendHangarCancelTraining(_lord, OnTrainingCancelled);
	}
	
}
}
