/*
 * Item views for one owned premium service. Init stores the service, registers the view as its
 * observer, fills the texts and then enables checkbox handling. Each model change refreshes the
 * auto-prolong checkbox and the manage or buy-more button. Every frame the countdown for durable
 * services is redrawn, but only when the whole-second value changes. The global subclass also
 * shows how many copies are owned out of the allowed maximum.
 */
using System;
using AstroLords.Base;
using AstroLords.Observers;
using AstroLords.Player;
using AstroLords.Premium;
using AstroLords.Shared;
using AstroLords.Tutorial;
using Assets.Scripts.AstroLords.Config;
using Assets.Scripts.Base.Logic;
using UnityEngine;

namespace AstroLords.Premium {
public class PremiumServiceActivatedItemView: MonoBehaviour, IObserver {
	protected PremiumService _service;

	[SerializeField] protected UILabel _title;
	[SerializeField] protected UILabel _description;
	[SerializeField] protected UISprite _pic;

	[SerializeField] private UILabel _timer;
	private long _prevRemainingTicks;

	[SerializeField] protected CheckboxWith3States _autoEnlongationCheckbox;
	/// <summary>
	/// Guard for checkbox callbacks caused by code. It starts true so that anything fired during
	/// Init is ignored, and Init clears it at the end.
	/// </summary>
	private bool _programaticalChangesEnabled = true;

	[SerializeField] private string _buyMoreKey;
	[SerializeField] private string _manageKey;
	[SerializeField] private string _buyMoreQuestionKey;

	[SerializeField] private UILabel _actionButtonLabel;
	[SerializeField] protected GameObject _manageButtonParent;


	/// <summary>
	/// Must run before the view is used, because the other methods read _service; Destroy undoes
	/// the observer registration.
	/// </summary>
	public virtual void Init(PremiumService service) {
		_service = service;
		_service.AddObserver(this);
		InitContent();
		UpdateView ();
		_programaticalChangesEnabled = false;
		TutorialControl tutorialControl = _manageButtonParent.GetComponent<TutorialControl>();
		if (tutorialControl != null) {
			tutorialControl.Name = service.Name;
		}
	}

	public virtual void Destroy() {
		if (_service != null) {
			_service.RemoveObserver(this);
		}
	}

	public virtual void UpdateView() {
		UpdateEnlongation ();
		UpdateManage ();
	}

	public void UpdateData(IObservable data) {
		UpdateView ();
	}

	private void Update() {
		UpdateTimer ();
	}

	private void InitContent() {
		InitDescription ();
		UpdateManage ();
	}

	protected virtual void InitDescription() {
		_description.text = _service.Config.GetLocalizedDescription ();
		_title.text = _service.Config.GetLocalizedTitle ();
		_pic.spriteName = _service.Config.GetLocalizedIcon ();
	}

	protected virtual void UpdateTimer() {
		if (!(_service is DurablePremiumService)) {
			_timer.gameObject.SetActive(false);
			return;
		}
		var durableService = _service as DurablePremiumService;
		var remainingTicks = durableService.EndTime - AppGlobalVariables.ServerTick;
		// Values are in milliseconds (scaled by TicksPerMillisecond below), so this rounds down to
		// whole seconds: 90,500 left becomes 90,000 and shows as 0000:00:01:30; the label is
		// rebuilt only when that second changes.
		remainingTicks -= remainingTicks % 1000;
		if (_prevRemainingTicks == remainingTicks) {
			return;
		}
		var remainingTimeSpan = new TimeSpan(remainingTicks * TimeSpan.TicksPerMillisecond);
		_timer.text = string.Format("{0}:{1}:{2}:{3}",
		                                   remainingTimeSpan.Days.ToString("0000"),
		                                   remainingTimeSpan.Hours.ToString("00"),
		                                   remainingTimeSpan.Minutes.ToString("00"),
		                                   remainingTimeSpan.Seconds.ToString("00"));
		_prevRemainingTicks = remainingTicks;
		// The label text changes width, so a parent table, if present, is laid out again.
		UITable table = _timer.transform.parent.GetComponent<UITable>();
		if (table != null) {
			table.Reposition();
		}
	}

	/// <summary>
	/// Sends the inverse of the model's current flag rather than reading the checkbox; the model
	/// changes only when the server answers without error, and the observer then redraws the
	/// checkbox.
	/// </summary>
	public virtual void OnAutoEnlongationChanged() {
		if (_programaticalChangesEnabled) {
			return;
		}
		var durableService = _service as DurablePremiumService;
		PremiumServicesController.Instance.ChangeAutoProlongState(durableService.Id, !durableService.IsAutoProlong);
	}

	protected virtual void UpdateEnlongation() {
		if (!(_service is DurablePremiumService)) {
			_autoEnlongationCheckbox.gameObject.SetActive(false);
			return;
		}
		// The guard is raised while the checkbox is written from the model and lowered again
		// afterwards.
		_programaticalChangesEnabled = true;
		if (!_autoEnlongationCheckbox.gameObject.activeSelf) {
			_autoEnlongationCheckbox.gameObject.SetActive(true);
		}
		_autoEnlongationCheckbox.Checked = (_service as DurablePremiumService).IsAutoProlong;
		_programaticalChangesEnabled = false;
	}

	public virtual void OnManageClicked() {
		// Services that allow more than one copy ask the player to confirm spending the base price
		// in deuterium for another copy; single-copy services open the manage popup.
		if (_service.Config.MaxQuantity > 1) {
			SpendingConfirmationPopup.Show(OnBuyMoreConfirmed, AstroLordsLocalization.getValue(_buyMoreQuestionKey), _service.Config.Price, CurrencyType.DEUTERIUM);
		} else {
			ManagePremiumServicePopup.ShowForExistingService(null, _service);
		}
	}

	private void UpdateManage() {
		if (_service == null) {
			_manageButtonParent.SetActive(true);
		} else {
			if (_service.Config.Durable) {
				_manageButtonParent.SetActive(true);
				_actionButtonLabel.text = AstroLordsLocalization.getValue(_manageKey);
			} else {
				// Non-durable services offer buy-more while the owned count is below MaxQuantity:
				// with a maximum of 3, owning 2 shows the button and owning 3 hides it.
				int count = BaseModel.PremiumServices.GetServices(_service.Name).Count;
				if (count < _service.Config.MaxQuantity) {
					_manageButtonParent.SetActive(true);
					_actionButtonLabel.text = AstroLordsLocalization.getValue(_buyMoreKey);
				} else {
					_manageButtonParent.SetActive(false);
				}
			}
		}
	}

	private void OnBuyMoreConfirmed(bool confirmed) {
		if (!confirmed) {
			return;
		}
		// No interval is passed, so the controller charges the config's flat price.
		PremiumServicesController.Instance.Activate(_service.Name);
	}
}

public class PremiumServiceGlobalItemView: PremiumServiceActivatedItemView {
	[SerializeField] private UILabel _boughtCount;

	public override void Init(PremiumService service) {
		base.Init (service);
	}

	public override void UpdateView () {
		base.UpdateView ();
		UpdateCount ();
	}

	private void UpdateCount() {
		if (_service.Config.MaxQuantity == 1) {
			_boughtCount.gameObject.SetActive(false);
			return;
		}
		_boughtCount.gameObject.SetActive(true);
		// Owned copies over the maximum, for example 2/3; hidden above when only one copy is
		// allowed.
		_boughtCount.text = string.Format("{0}/{1}", BaseModel.PremiumServices.GetServices(_service.Name).Count, _service.Config.MaxQuantity);
	}
}
}
