/*
 * Shows and toggles the suspended state of one durable premium service, chosen by _serviceName or
 * by SetPremService, through enabled/disabled parents, an optional slider and a click. While
 * enabled it observes both the premium services collection and the current service object, and
 * each notification looks the service up again, moves the subscription to it and redraws. A click
 * or a slider move either opens the buy offer when the service is missing or asks the server to
 * flip suspension, redrawing when the reply arrives.
 */
using System;
using UnityEngine;
using AstroLords.Observers;
using Assets.Scripts.Base.Logic;

namespace AstroLords.Premium
{
	public class PremiumServiceSwitch : MonoBehaviour, IObserver
	{
		[SerializeField]
		private GameObject _enabledParent;
		[SerializeField]
		private GameObject _disabledParent;
		[SerializeField]
		private UISlider _slider;
		[SerializeField]
		protected string _serviceName;
		[SerializeField]
		private WaitingArrowWithBlackout _waiting;

		private DurablePremiumService _observedService;

		void IObserver.UpdateData(IObservable data)
		{
			UpdatePremService();
			UpdateView();
		}

		protected virtual void Awake()
		{
			CheckService();
		}

		private void CheckService()
		{
			PremiumServicesConfig.PremiumServiceConfig config;
			// A name absent from config is skipped silently; a name that is present must belong to
			// a durable service.
			if (!PremiumServicesConfig.Instance.Configs.TryGetValue(_serviceName, out config))
				return;
			AppUtils.Assert(config.Durable, "Wrong prem service name");
		}

		public void SetPremService(string serviceName)
		{
			_serviceName = serviceName;
			UpdatePremService();
			UpdateView();
		}

		protected virtual void OnEnable()
		{
			UpdatePremService();
			BaseModel.PremiumServices.AddObserver(this);
			UpdateView();
		}

		protected virtual void OnDisable()
		{
			BaseModel.PremiumServices.RemoveObserver(this);
			if (_observedService != null)
			{
				_observedService.RemoveObserver(this);
			}
			_observedService = null;
		}

		private void UpdatePremService()
		{
			// Unsubscribing from the old instance before taking the new one keeps the view
			// attached to a single service object.
			if (_observedService != null)
			{
				_observedService.RemoveObserver(this);
			}

			_observedService = GetPremService();
			
			if (_observedService != null)
			{
				_observedService.AddObserver(this);
			}
		}

		protected virtual DurablePremiumService GetPremService()
		{
			return BaseModel.PremiumServices.GetService(_serviceName) as DurablePremiumService;
		}


		private void UpdateView()
		{
			// Unity's overloaded equality makes this true once the component is destroyed, which
			// covers a server callback arriving after that.
			if (this == null)
			{
				return;
			}

			bool active = _observedService != null && !_observedService.IsSuspended;
			if (_enabledParent != null)
			{
				_enabledParent.SetActive(active);
			}

			if (_disabledParent != null)
			{
				_disabledParent.SetActive(!active);
			}

			if (_slider != null)
			{
				// A slider value of 0 means running and 1 means suspended, which matches the 0.5
				// threshold in OnSliderChanged.
				_slider.sliderValue = active ? 0 : 1;
			}
		} 

		protected virtual void ShowBuyProposition()
		{
			PremiumServicesView.ShowBuyServiceProposition(string.Empty, _serviceName, null);
		}

		private void Change()
		{
			if (_observedService == null)
			{
				ShowBuyProposition();
			}
			else
			{
				if (_waiting != null)
					_waiting.ShowWaiting();
				PremiumServicesController.Instance.ChangeSuspendState(_observedService.Id,
					!_observedService.IsSuspended,
					success =>
					{
						UpdateView();
						if (_waiting != null)
							_waiting.Hide();
					});
			}
		}

		void OnClick()
		{
			Change();
		}

		public void OnSliderChanged()
		{
			var positive = _slider.sliderValue < .5f;
			bool isEnabled = _observedService != null && !_observedService.IsSuspended;
			// Only a mismatch between slider position and model sends a request, so a slider value
			// written by UpdateView, which always matches the model, causes no toggle.
			if (isEnabled != positive)
			{
				Change();
			}
		}
	}
}
