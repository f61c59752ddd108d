using System;
using AstroLords.Base;
using AstroLords.Observers;
using UnityEngine;
using Assets.Scripts.AstroLords.Config;
using AstroLords.Premium;

namespace AstroLords.Premium
{
	/// <summary>
	/// Выбираемая базовая вьюха
	/// </summary>
	public abstract class SelectableItemViewForPremium : MonoBehaviour, IObserver
	{

		#region Переменные сбросить на префаб из редактора.
		//Родительский объект который будем отключать если нет сервиса
		[SerializeField]
		protected GameObject _switcherParent;
		#endregion

		/// <summary>
		/// Программные переключения чекбокса
		/// </summary>
		protected bool _programaticalChangesEnabled = false;

		/// <summary>
		/// Экземпляр сервиса
		/// </summary>
		private DurablePremiumService _service;

		#region Переменные сбросить на префаб из редактора.
		/// <summary>
		/// Таймер
		/// </summary>
		[SerializeField]
		private UILabel _timer;

		/// <summary>
		/// Last remaining time shown, in whole seconds of milliseconds, so the label is rebuilt
		/// once per second and not every frame.
		/// </summary>
		private long _prevRemainingTicks;

		/// <summary>
		/// Отключен
		/// </summary>
		[SerializeField]
		private GameObject _serviceOff;

		/// <summary>
		/// Включен
		/// </summary>
		[SerializeField]
		private GameObject _serviceOn;

		[SerializeField]
		private UISlider _serviceOnSlider;

		/// <summary>
		/// Отображение состояния до активации сервиса.
		/// </summary>
		[SerializeField]
		private GameObject _notActiveNotSelected;

		[SerializeField]
		private GameObject _notActiveSelected;

		[SerializeField]
		private GameObject _activeNotSelected;

		[SerializeField]
		private GameObject _activeSelected;
		#endregion

		private bool _selected;

		/// <summary>
		/// Делегат для вызова при клике на item 
		/// </summary>
		private Action<SelectableItemViewForPremium> _onClickDelegate;

		/// <summary>
		/// Дочерний класс обязательно должен переопределить данный метод для get'а сервиса
		/// </summary>
		protected abstract DurablePremiumService GetServiceForItem();


		/// <summary>
		/// Обновляем вью
		/// </summary>
		protected virtual void UpdateView()
		{
			UpdateSuspend();
			UpdateState();
		}

		/// <summary>
		/// Обновляем данные
		/// </summary>
		public void UpdateData(IObservable data)
		{
			UpdateView();
		}

		protected virtual void Update()
		{
			UpdateTimer();
		}

		/// <summary>
		/// Возобновляем подписку при открытии
		/// </summary>
		protected virtual void OnEnable()
		{
			if (this._service != null)
			{
				this._service.AddObserver(this);
				UpdateView();
			}
		}

		/// <summary>
		/// Деактивируем при закрытии
		/// </summary>
		protected virtual void OnDisable()
		{
			if (this._service != null)
			{
				this._service.RemoveObserver(this);
			}
		}

		/// <summary>
		/// Сервис
		/// </summary>
		public DurablePremiumService Service
		{
			get
			{
				return _service;
			}
			private set
			{
				_service = value;
			}
		}

		/// <summary>
		/// Обновляем service
		/// </summary>
		public void UpdateService()
		{
			DurablePremiumService oldService = this.Service;
			DurablePremiumService newService = this.GetServiceForItem();

			// Subscriptions move only when the looked-up service really changes, so no service is
			// observed twice.
			if (newService != oldService)
			{
				//отписываемся от старого сервиса
				if (oldService != null)
				{
					oldService.RemoveObserver(this);
				}
				//подписываемся на новый сервис
				if (newService != null)
				{
					newService.AddObserver(this);
				}
				this.Service = newService;

				UpdateView();
			}
		}

		/// <summary>
		/// Таймер
		/// </summary>
		protected virtual void UpdateTimer()
		{
			if (_service == null)
			{
				this._timer.gameObject.SetActive(false);
				return;
			}
			this._timer.gameObject.SetActive(true);

			// timer should change only by one second and not go in milliseconds.
			long remaining = this._service.EndTime - AppGlobalVariables.ServerTick;
			// Drops the millisecond part, e.g. 5 999 ms becomes 5 000, so the value changes once
			// per second.
			remaining -= remaining % 1000;

			// if timer is not updated then skip this iteration and again check in below tick
			if (_prevRemainingTicks == remaining)
			{
				return;
			}

			// remaining is in milliseconds and is turned into .NET ticks for TimeSpan.
			TimeSpan span = new TimeSpan(remaining * TimeSpan.TicksPerMillisecond);
			_timer.text = DateUtils.GetLocalizedDaysWithTime(span);
			_prevRemainingTicks = remaining;
		}

		/// <summary>
		/// Обновляем состояние
		/// </summary>
		private void UpdateSuspend()
		{
			if (this._programaticalChangesEnabled)
			{
				return;
			}

			this._programaticalChangesEnabled = true;

			//при отсутствии сервиса считаем его приостановленным
			bool suspended = this._service == null || this._service.IsSuspended;
			if (_serviceOnSlider == null)
			{
				this._serviceOff.SetActive(suspended);
				this._serviceOn.SetActive(!suspended);
			}
			else
			{
				// Slider value 1 means suspended and 0 means running.
				this._serviceOnSlider.sliderValue = suspended ? 1 : 0;
			}

			this._programaticalChangesEnabled = false;
		}

		/// <summary>
		/// Состояние чекбокса активности сервиса
		/// </summary>
		public void OnSuspendStateChanged()
		{
			// The slider's new value is compared with the service's current state; if they already
			// agree the change came from UpdateSuspend and is ignored.
			bool suspended = this._serviceOnSlider != null && this._serviceOnSlider.IntValue() == 0;
			bool crudeSuspended = this._service != null && !this._service.IsSuspended;

			if (this._serviceOnSlider != null && suspended == crudeSuspended)
			{
				return;
			}

			if (this._service == null)
			{
				// With no service the toggle selects this item and sends OnOkPressed up the
				// hierarchy, which starts activation.
				if (_serviceOnSlider == null || !crudeSuspended)
				{
					OnClick();
					base.SendMessageUpwards("OnOkPressed");
				}
			}
			else
			{
				PremiumServicesController.Instance.ChangeSuspendState(this._service.Id, !this._service.IsSuspended, null);
			}
		}

		#region Работа с вьюхой
		/// <summary>
		/// Выбран этот item.
		/// </summary>
		public bool Selected
		{
			get
			{
				return _selected;
			}
			set
			{
				// The state visuals are rebuilt only when the selection really changes.
				if (_selected != value)
				{
					_selected = value;

					//обновляем состояние
					UpdateState();
				}
			}
		}

		/// <summary>
		/// Обновляем состояние
		/// </summary>
		private void UpdateState()
		{
			//отключаем все состояния
			_activeSelected.gameObject.SetActive(false);
			_activeNotSelected.gameObject.SetActive(false);
			_notActiveSelected.gameObject.SetActive(false);
			_notActiveNotSelected.gameObject.SetActive(false);

			// An expired service is shown as not active, even though it is still attached.
			if (this._service != null && !this._service.Expired)
			{
				//Уже использовали    
				if (_selected)
				{
					_activeSelected.gameObject.SetActive(true);
				}
				else
				{
					//больше не выбран
					_activeNotSelected.gameObject.SetActive(true);
				} 
			}
			else if (_selected)
			{
				_notActiveSelected.gameObject.SetActive(true);
			}
			else
			{
				//больше не выбран
				_notActiveNotSelected.gameObject.SetActive(true);
			}
		}

		/// <summary>
		/// Инициализация состояния выбора
		/// </summary>
		protected void InitSelection(Action<SelectableItemViewForPremium> onClickDelegate)
		{
			this._onClickDelegate = onClickDelegate;   
		}

		/// <summary>
		/// Нажатие на вьюху
		/// </summary>
		public void OnClick()
		{
			// Assumes InitSelection has already been called; before that the delegate is null.
			_onClickDelegate(this);
		}
		#endregion
	}
}
