using UnityEngine;
using AstroLords.Observers;
using System.Collections.Generic;
using AstroLords.Base;
using System;
using AstroLords.Player;

namespace AstroLords.Premium
{
	/// <summary>
	/// Класс вызывающийся при активации сервиса, либо при редактирования услуги типа auto explore, т.к. авто эксплор всегда не активирован
	/// и не является завершённым
	/// </summary>
	public class ManagePremiumServicePopup : MonoBehaviour, IObserver
	{
		#region Переменные себросить на префаб из редактора
		/// <summary>
		/// Описание
		/// </summary>
		[SerializeField]
		private UILabel _description;

		/// <summary>
		/// Имя сервиса
		/// </summary>
		[SerializeField]
		private UILabel _name;

		/// <summary>
		/// Иконка сервиса
		/// </summary>
		[SerializeField]
		private UISprite _icon;

		/// <summary>
		///  Label для информации о цене сервиса
		/// </summary>
		[SerializeField]
		public UILabel _priceLabel;

		/// <summary>
		/// Выбранный интервал
		/// </summary>
		[SerializeField]
		protected PopupListWithIcons _periodSelectionCombobox;

		/// <summary>
		/// Фраза для активации сервиса.
		/// </summary>
		[SerializeField]
		protected string _activateButtonKey;

		/// <summary>
		/// Фраза для пролонгации сервиса.
		/// </summary>
		[SerializeField]
		protected string _prolongButtonKey;

		/// <summary>
		/// Label для надписи "Активировать\продлить"
		/// </summary>
		[SerializeField]
		protected UILabel _activateOrProlongLabel;

		/// <summary>
		/// Чекбокс автопролонгации.
		/// </summary>
		[SerializeField]
		protected CheckboxWith3States _autoprolongCheckbox;

		/// <summary>
		/// Кнопка активации
		/// </summary>
		[SerializeField]
		public UIButton _activateButton;

		[SerializeField]
		private GameObject _on;

		[SerializeField]
		private GameObject _off;
		#endregion

		/// <summary>
		/// Возможные интервалы
		/// </summary>
		protected List<string> _intervalNames;

		/// <summary>
		/// Ответы
		/// </summary>
		protected Response _response;

		/// <summary>
		/// Экземпляр сервиса
		/// </summary>
		private PremiumService _service;

		#region Свойства
		protected bool _programaticalChangesEnabled = false;
		/// <summary>
		/// The setter raises the flag while it changes the checkbox, so OnAutoprolongChanged can
		/// tell code changes from user clicks.
		/// </summary>
		protected bool AutoProlongChecked
		{
			get
			{
				return _autoprolongCheckbox.State == CheckboxWith3States.States.Checked;
			}
			set
			{
				_programaticalChangesEnabled = true;
				_autoprolongCheckbox.SetState(value ? CheckboxWith3States.States.Checked : CheckboxWith3States.States.Unchecked);
				_programaticalChangesEnabled = false;
			}
		}
		#endregion

		/// <summary>
		/// Сервис
		/// </summary>
		protected string _serviceName;

		/// <summary>
		/// Деактивируем при закрытии
		/// </summary>
		protected virtual void OnDisable()
		{
			// Only the service given to ShowForExistingService is observed here; the reference is
			// dropped so a reused popup starts clean.
			if (_service != null)
			{
				_service.RemoveObserver(this);
				_service = null;
			}
		}

		/// <summary>
		/// Обновление отображаемых данных
		/// </summary>
		protected virtual void UpdateView()
		{
			UpdateAutoProlong();
			UpdateSuspend();
			UpdateActivateOrProlongButton();
		}

		/// <summary>
		/// Обновляем данные
		/// </summary>
		public void UpdateData(IObservable data)
		{
			UpdateView();
		}

		/// <summary>
		/// Открыть окно активации сервиса
		/// </summary>
		public static void ShowForNewService(Response onResponse, string question, string serviceName)
		{
			ManagePremiumServicePopup popup = PopUpController.Instance.showPopUp("Premium/ManageGlobalServicePopup").GetComponent<ManagePremiumServicePopup>();
			popup.Init(question, serviceName, onResponse);
		}

		/// <summary>
		/// Открыть окно активации для уже запущенного сервиса
		/// </summary>
		public static void ShowForExistingService(string question, PremiumService service)
		{
			// _service is set before Init so the price check and the button label already see the
			// existing service.
			ManagePremiumServicePopup popup = PopUpController.Instance.showPopUp("Premium/ManageGlobalServicePopup").GetComponent<ManagePremiumServicePopup>();
			popup._service = service;

			//подписываемся на изменения сервиса
			service.AddObserver(popup);
			popup.Init(question, service.Name, null);
			popup.UpdateView();
		}

		/// <summary>
		/// Инициализация
		/// </summary>
		protected virtual void Init(string question, string serviceName, Response onResponse)
		{
			// The scale is reset because the popup instance may arrive with a different scale.
			this.transform.localScale = Vector3.one;
			this._response = onResponse;

			_description.text = PremiumServicesConfig.Instance.Configs[serviceName].GetLocalizedDescription();
			_name.text = PremiumServicesConfig.Instance.Configs[serviceName].GetLocalizedTitle();
			if (!string.IsNullOrEmpty(question))
			{
				_description.text += "\n" + question;
			}

			_icon.spriteName = PremiumServicesConfig.Instance.Configs[serviceName].GetLocalizedIcon();

			_serviceName = serviceName;
			// Both lists are reversed the same way so that a combobox index maps to the same entry
			// in _intervalNames.
			List<string> intervalNames = Config.GetAllowedIntervalNames();
			intervalNames.Reverse();
			_intervalNames = intervalNames;

			List<string> intervalNamesLocalised = Config.GetLocalisedAllowedIntervalNames();
			intervalNamesLocalised.Reverse();
			// Index 0 is selected first, which after reversal is the last allowed interval in
			// config order.
			_periodSelectionCombobox.SetItems(null, null, intervalNamesLocalised, null, 0);

			UpdatePrice();
			InitSuspend();
			UpdateActivateOrProlongButton();
		}

		/// <summary>
		/// Конфиг текущего сервиса
		/// </summary>
		protected PremiumServicesConfig.PremiumServiceConfig Config
		{
			get
			{
				return PremiumServicesConfig.Instance.Configs[_serviceName];
			}
		}

		/// <summary>
		/// Обновляем надпись на кнопке активировать\продлить
		/// </summary>
		protected virtual void UpdateActivateOrProlongButton()
		{
			if (_service == null)
			{
				_activateOrProlongLabel.text = AstroLordsLocalization.getValue(_activateButtonKey);
			}
			else
			{
				_activateOrProlongLabel.text = AstroLordsLocalization.getValue(_prolongButtonKey);
			}
		}

		/// <summary>
		/// Нажали ОК
		/// </summary>
		public virtual void OnOkPressed()
		{
			PremiumService service = _service;
			// The service is captured before the popup closes, and the close happens before the
			// response or prolong request is sent.
			if (service != null || _response == null)
			{
				PopUpController.Instance.closePopup();
			}
			if (service == null)
			{
				this.CallResponseAction(true);
			}
			else
			{
				PremiumServicesController.Instance.Prolong(service.Id, this.SelectedIntervalName, null);
			}
		}

		/// <summary>
		/// Автопродление включено
		/// </summary>
		public virtual void OnAutoprolongChanged()
		{
			if (_programaticalChangesEnabled)
			{
				return;
			}

			// The flag is held during the request so any synchronous observer update cannot
			// re-enter this handler.
			_programaticalChangesEnabled = true;
			if (_service != null)
			{
				PremiumServicesController.Instance.ChangeAutoProlongState(_service.Id, this.AutoProlongChecked);
			}
			_programaticalChangesEnabled = false;
		}

		/// <summary>
		/// Update AutoProlong button
		/// </summary>
		protected virtual void UpdateAutoProlong()
		{
			if (_service == null)
			{
				return;
			}

			// Services without a duration cannot auto-renew, so the checkbox is hidden for them.
			DurablePremiumService durService = _service as DurablePremiumService;
			if (durService == null)
			{
				_autoprolongCheckbox.gameObject.SetActive(false);
				return;
			}
			AutoProlongChecked = durService.IsAutoProlong;
		}

		/// <summary>
		/// Вызывается при изменении состояния кнопки суспенда\резюма
		/// </summary>
		public void OnSuspendChanged()
		{
			DurablePremiumService durService = _service as DurablePremiumService;
			if (durService == null)
			{
				return;
			}
			PremiumServicesController.Instance.ChangeSuspendState(durService.Id, !durService.IsSuspended, null);
		}

		/// <summary>
		/// Обновление вью состояния суспенда
		/// </summary>
		private void UpdateSuspend()
		{
			DurablePremiumService durService = _service as DurablePremiumService;
			if (durService == null)
			{
				return;
			}

			// Skips work while the flag is held, e.g. during a call from OnAutoprolongChanged.
			if (this._programaticalChangesEnabled)
			{
				return;
			}

			this._programaticalChangesEnabled = true;
			if (_on != null && _off != null)
			{
				_on.SetActive(!durService.IsSuspended);
				_off.SetActive(durService.IsSuspended);
			}

			this._programaticalChangesEnabled = false;
		}

		/// <summary>
		/// Инициализация состояния приостановки.
		/// </summary>
		protected virtual void InitSuspend()
		{
			if (_on != null && _off != null)
			{
				DurablePremiumService service = _service as DurablePremiumService;
				if (service == null)
				{
					_on.SetActive(false);
					_off.SetActive(false);
				}
				else
				{
					bool suspended = service.IsSuspended;
					_on.SetActive(!suspended);
					_off.SetActive(suspended);
				}
			}
		}

		/// <summary>
		/// Вызываем делегата с параметрами: подтвердил ли пользователь активацию сервиса, выбранный интервал, ID выбранной базы, ID выбранного генерала,
		/// а также состояние включения\отключения автопродления
		/// </summary>
		protected virtual void CallResponseAction(bool confirmed)
		{
			if (_response == null)
			{
				return;
			}

			int selectedComboboxInd = _periodSelectionCombobox.SelectedInd;
			string selectedInterval = _intervalNames[selectedComboboxInd];

			// Only confirmation closes the popup here; Cancel closes it itself after the call.
			if (confirmed)
			{
				PopUpController.Instance.closePopup();
			}
			_response(confirmed, selectedInterval, -1, -1, AutoProlongChecked);
		}

		/// <summary>
		/// Выбранный интервал поменялся.
		/// </summary>
		public void OnIntervalSelectionChanged()
		{
			UpdatePrice();
		}

		/// <summary>
		/// Обновляем цену
		/// </summary>
		protected virtual void UpdatePrice()
		{
			string intervalName = SelectedIntervalName;
			PremiumServicesConfig.PremiumServiceConfig config = PremiumServicesConfig.Instance.Configs[_serviceName];
			int price = config.GetPricePerInterval(intervalName);

			_priceLabel.text = price.ToString();

			DurablePremiumService service = _service as DurablePremiumService;
			if (service != null)
			{
				PremiumServicesConfig.PremiumServiceConfig oldConfig = service.Config;

				long interval = PremiumServicesConfig.Instance.GetIntervalByKey(intervalName);
				// Same duration limit as in the local popup: the end after extension must not
				// exceed MaxDurationTo.
				if (oldConfig.MaxDurationTo < service.EndTime + interval)
				{
					_activateButton.isEnabled = false;
				}
				else
				{
					_activateButton.isEnabled = true;
				}
			}
		}

		/// <summary>
		/// Выбранный интервал
		/// </summary>
		protected string SelectedIntervalName
		{
			get
			{
				int selectedComboboxInd = _periodSelectionCombobox.SelectedInd;
				// -1 means nothing is selected, so callers get null for the interval name.
				if (selectedComboboxInd == -1)
				{
					return null;
				}

				string selectedInterval = _intervalNames[selectedComboboxInd];
				return selectedInterval;
			}
		}

		/// <summary>
		/// Нажали отмена
		/// </summary>
		public void OnCancelPressed()
		{
			Cancel();
		}

		/// <summary>
		/// Отмена
		/// </summary>
		private void Cancel()
		{
			CallResponseAction(false);
			PopUpController.Instance.closePopup();
		}


		/// <summary> 
		/// Ответ о подтверждении\отмене\изменении checkbox'a
		/// </summary>
		public delegate void Response(bool confirmed, string intervalName, int baseId, int generalId, bool autoprolong);
	}
}
