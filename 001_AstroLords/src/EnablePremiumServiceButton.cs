/*
 * Base for a checkbox or slider that turns a durable premium service on or off for one lord or
 * base. Init records the id and subscribes to the premium services list and to the matching
 * service. UpdateData runs on any change; it redraws the controls and subscribes to a service that
 * appears later. User input goes through OnClick or OnSliderChanged to TrySetEnabled, which either
 * offers a purchase or asks the controller to flip the suspend state. Destroy removes the
 * subscriptions.
 */
using System;
using UnityEngine;
using AstroLords.Premium;
using AstroLords.Observers;
using System.Collections.Generic;
using Assets.Scripts.Base.Logic;


public abstract class EnablePremiumServiceButton : MonoBehaviour, IObserver
{
	[SerializeField]
	UICheckbox _activeCheckbox;
	[SerializeField]
	UISlider _activeSlider;

	DurablePremiumService _observedService;

	long _lordId;
	long _baseId;
	bool _isBaseRrelated;

	bool _isInited;
	/// <summary>
	/// While true, slider changes count as coming from code and are ignored; Awake sets it and
	/// Start clears it one frame later.
	/// </summary>
	bool _sliderProgrammaticalChange;


	public bool IsInited { get { return _isInited; } }
	public long BaseId { get { return _baseId; } }
	public long LordId { get { return _lordId; } }


	public void Init(long Id, bool isBaseRelated)
	{
		_isBaseRrelated = isBaseRelated;
		// The other id is set to -1, so GetObservedService matches only the lord or base side that
		// was given.
		_lordId = !isBaseRelated ? Id : -1;
		_baseId = isBaseRelated ? Id : -1;
		
		BaseModel.PremiumServices.AddObserver(this);
		_observedService = GetObservedService();
		if(_observedService != null)
		{
			_observedService.AddObserver(this);
		}
		
		UpdateData(null);
		
		_isInited = true;
	}
	
	void Awake()
	{
		_sliderProgrammaticalChange = true;
	}

	void Start()
	{
		MonoBehaviourInstance.ExecuteAtNextFrame(
			delegate
			{
			_sliderProgrammaticalChange = false;
			}
		);
	}

	public void Destroy()
	{
		// Returns at once when not inited, so repeated calls do nothing.
		if(!_isInited)
		{
			return;
		}

		_isInited = false;
		
		BaseModel.PremiumServices.RemoveObserver(this);
		if(_observedService != null)
		{
			_observedService.RemoveObserver(this);
			_observedService = null;
		}
	}

	DurablePremiumService GetObservedService()
	{
		List<PremiumService> services = BaseModel.PremiumServices.GetServices(GetObservedServiceName());
		foreach(PremiumService s in services)
		{
			var bs = s as DurablePremiumService;
			if(bs == null)
			{
				continue;
			}

			if(bs is LordRelatedPremiumService && (bs as LordRelatedPremiumService).LordId == LordId)
			{
				return bs;
			}
			if(bs is BaseRelatedPremiumService && (bs as BaseRelatedPremiumService).BaseId == BaseId)
			{
				return bs;
			}
		}

		return null;
	}

	protected abstract string GetObservedServiceName();

	protected virtual void ShowBuyProposition()
	{
		PremiumServicesView.ShowBuyServiceProposition(
			string.Empty,
			GetObservedServiceName()
		);
	}

	public void OnClick()
	{
		bool enabled = GetObservedService() != null && !GetObservedService().IsSuspended;
		TrySetEnabled(!enabled);
	}

	void OnSliderChanged()
	{
		if(_sliderProgrammaticalChange || !_isInited)
		{
			return;
		}

		// Slider position 0 means enabled, and 1 means suspended or not owned, matching
		// UpdateData.
		bool enabled = _activeSlider.IntValue() == 0;
		TrySetEnabled(enabled);
	}

	void TrySetEnabled(bool enabled)
	{
		DurablePremiumService observedService = GetObservedService();

		if(observedService == null)
		{
			if(enabled)
			{
				ShowBuyProposition();
			}
		}
		else
		{
			bool suspended = !enabled;
			if(observedService.IsSuspended != suspended)
			{
				// Called only when the state differs; it passes the inverse of the current suspend
				// flag.
				PremiumServicesController.Instance.ChangeSuspendState(observedService.Id, !observedService.IsSuspended);
			}
		}

		UpdateData(null);
	}

	public void UpdateData(IObservable data)
	{
		// Guards OnSliderChanged so that setting sliderValue here is not taken as user input.
		_sliderProgrammaticalChange = true;

		if(_observedService == null)
		{
			_observedService = GetObservedService();
			if(_observedService != null)
			{
				_observedService.AddObserver(this);
			}
		}

		DurablePremiumService observedService = GetObservedService();
		if(observedService == null)
		{
			if(_activeCheckbox != null)
			{
				_activeCheckbox.isChecked = false;
			}
			if(_activeSlider != null)
			{
				_activeSlider.sliderValue = 1;
			}
		}
		else
		{
			if(_activeCheckbox != null)
			{
				_activeCheckbox.isChecked = !observedService.IsSuspended;
			}
			if(_activeSlider != null)
			{
				_activeSlider.sliderValue = observedService.IsSuspended ? 1 : 0;
			}
		}

		_sliderProgrammaticalChange = false;
	}
}
