/*
 * Lets the player pick one of their own bases or generals and then activate, prolong, suspend or
 * set auto-prolong for a premium service that applies to a single target. ShowForLocalService
 * opens the prefab and runs the base Init. It then subscribes to the global service collection and
 * builds one row per base or per general, depending on the service's config type. Each row reports
 * clicks back through OnItemClick, and the selected row decides the button label, the auto-prolong
 * checkbox and which confirmation OnOkPressed shows. Confirmed spending goes to
 * PremiumServicesController, observer notifications refresh rows and view, and OnDisable drops the
 * subscriptions.
 */
using System.Collections.Generic;
using UnityEngine;

using AstroLords.Observers;
using AstroLords.Base;
using AstroLords.Premium;
using AstroLords.General;
using AstroLords.Player;


namespace AstroLords.Premium
{
	/// <summary>
	/// Popup для управления локальными сервисами
	/// </summary>
	public class ManageLocalPremiumServicePopup : ManagePremiumServicePopup, IObserver
	{
		#region Баазовый код
		/// <summary>
		/// Метка для информации о выборе цели
		/// </summary>
		[SerializeField]
		private UILabel _selectTargetLabel;

		/// <summary>
		/// Таблица для отображения объектов на которые можно применить сервис
		/// </summary>
		[SerializeField]
		private UITable _itemsTable;

		/// <summary>
		/// Все объекты на которые можно применить сервис
		/// </summary>
		protected List<SelectableItemViewForPremium> _items;

		/// <summary>
		/// Фраза для надписи выбора базы
		/// </summary>
		[SerializeField]
		private string _selectBaseKey;

		/// <summary>
		/// Префаб одного сервиса, примененного к базе
		/// </summary>
		[SerializeField]
		private SelectableBaseViewForPremium _basePrefab;

		/// <summary>
		/// Фраза для надписи выбора генерала
		/// </summary>
		[SerializeField]
		private string _selectGeneralKey;

		/// <summary>
		/// Префаб одного сервиса, примененного к генералу
		/// </summary>
		[SerializeField]
		private SelectableGeneralViewForPremium _generalPrefab;
		#endregion

		/// <summary>
		/// Фраза для спрашивающего подтверждения
		/// </summary>
		[SerializeField]
		private string _activateConfirmationQuestionKey;

		/// <summary>
		/// Фраза для спрашивающего подтверждения
		/// </summary>
		[SerializeField]
		private string _prolongConfirmationQuestionKey;

		/// <summary>
		/// Все известные сервисы
		/// </summary>
		protected List<DurablePremiumService> _observedServices = new List<DurablePremiumService>();


		/// <summary>
		/// Открыть окно активации локального сервиса
		/// </summary>
		public static void ShowForLocalService(string question, string serviceName)
		{
			// The component is taken from the instance PopUpController has just shown, so Init
			// runs on the live popup. Passing a null response makes CallResponseAction return at
			// once for this window.
			ManageLocalPremiumServicePopup popup = PopUpController.Instance.showPopUp("Premium/ManageLocalServicePopup").GetComponent<ManageLocalPremiumServicePopup>();
			popup.Init(question, serviceName, null);

			//Подписываемся на создание новых баз/генералов
			Assets.Scripts.Base.Logic.BaseModel.PremiumServices.AddObserver(popup);

			PremiumServicesConfig.PremiumServiceConfig config = PremiumServicesConfig.Instance.Configs[serviceName];
			// Any type other than APPLYABLE_ON_BASE is treated as a service aimed at generals.
			if (config.Type == PremiumServicesConfig.PremiumServiceType.APPLYABLE_ON_BASE)
			{
				popup.InitBases();
			}
			else
			{
				popup.InitGenerals();
			}
		}

		/// <summary>
		/// Unlike the base version, this override does not close the popup on confirmation and
		/// always passes -1 for both base and general ids.
		/// </summary>
		protected override void CallResponseAction(bool confirmed)
		{
			if (_response == null)
			{
				return;
			}

			// SelectedInd indexes _intervalNames, which Init filled in the same reversed order as
			// the combobox items.
			int selectedComboboxInd = _periodSelectionCombobox.SelectedInd;
			string selectedInterval = _intervalNames[selectedComboboxInd];

			_response(confirmed, selectedInterval, -1, -1, AutoProlongChecked);
		}

		/// <summary>
		/// Two kinds of source notify this popup. When the global collection notifies, every row
		/// looks up its service again before the view is redrawn. When a single service notifies,
		/// it must be one collected in _observedServices, and only a change to the selected row's
		/// service causes a redraw.
		/// </summary>
		public void UpdateData(IObservable data)
		{
			if ((object)Assets.Scripts.Base.Logic.BaseModel.PremiumServices == data)
			{
				foreach (SelectableItemViewForPremium itemView in _items)
				{
					itemView.UpdateService();
				}
				UpdateView();
			}
			else
			{
				DurablePremiumService changedService = data as DurablePremiumService;
				if (data == null)
				{
					return;
				}

				// Notifications from services that InitBases did not register are ignored.
				if (!_observedServices.Contains(changedService))
				{
					return;
				}

				if (SelectedItem.Service == changedService)
				{
					UpdateView();
				}
			}
		}

		/// <summary>
		/// Linear scan that returns the first observed service whose Name matches, or null when
		/// none matches or nothing is observed.
		/// </summary>
		private DurablePremiumService GetServiceForName(string name)
		{
			foreach (DurablePremiumService service in _observedServices)
			{
				if (service.Name == name)
				{
					return service;
				}
			}
			return null;
		}

		/// <summary>
		/// Uses the same price logic as the base class, but the existing service is found by name
		/// among the observed services rather than taken from one bound service.
		/// </summary>
		protected override void UpdatePrice()
		{
			string intervalName = SelectedIntervalName;
			PremiumServicesConfig.PremiumServiceConfig config = PremiumServicesConfig.Instance.Configs[_serviceName];
			int price = config.GetPricePerInterval(intervalName);
			_priceLabel.text = price.ToString();

			DurablePremiumService service = GetServiceForName(_serviceName);
			if (service != null)
			{
				PremiumServicesConfig.PremiumServiceConfig oldConfig = service.Config;

				long interval = PremiumServicesConfig.Instance.GetIntervalByKey(intervalName);
				// The button is disabled when prolonging would run past MaxDurationTo. With
				// EndTime 1000 and an interval of 500, a MaxDurationTo of 1400 disables it (1400 <
				// 1500), while 1500 keeps it enabled.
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
		/// base.OnDisable only releases its own single service, so every per-row service and the
		/// collection subscription are removed here as well.
		/// </summary>
		protected override void OnDisable()
		{
			base.OnDisable();

			foreach (DurablePremiumService service in _observedServices)
			{
				service.RemoveObserver(this);
			}

			Assets.Scripts.Base.Logic.BaseModel.PremiumServices.RemoveObserver(this);
		}

		#region Методы в которых начинается расходление с ManagePremiumServicePopup.
		/// <summary>
		/// Left empty, so the popup-level on/off objects keep their prefab state; suspension is
		/// shown on each row instead.
		/// </summary>
		protected override void InitSuspend()
		{
		}

		/// <summary>
		/// The label reads prolong only when the selected row already has a service. It reads
		/// activate when no row is selected or the selected row has no service.
		/// </summary>
		protected override void UpdateActivateOrProlongButton()
		{
			bool activate = true;
			SelectableItemViewForPremium selectedItemView = SelectedItem;
			if (selectedItemView != null)
			{
				PremiumService service = selectedItemView.Service;
				if (service != null)
				{
					activate = false;
				}
			}

			if (activate)
			{
				_activateOrProlongLabel.text = AstroLordsLocalization.getValue(_activateButtonKey);
			}
			else
			{
				_activateOrProlongLabel.text = AstroLordsLocalization.getValue(_prolongButtonKey);
			}
		}

		/// <summary>
		/// Null is passed because the rows' UpdateData ignores its argument and simply redraws.
		/// </summary>
		private void UpdateItems()
		{
			foreach (SelectableItemViewForPremium item in _items)
			{
				item.UpdateData(null);
			}
		}

		/// <summary>
		/// Children are collected first and destroyed afterwards, so the index loop never walks a
		/// list that is shrinking. Only active children go, so a template deactivated just before
		/// this call is kept.
		/// </summary>
		private void ClearOldItems()
		{
			List<GameObject> goList = new List<GameObject>();
			for (int i = _itemsTable.transform.childCount - 1; i >= 0; i--)
			{
				if (_itemsTable.transform.GetChild(i).gameObject.activeSelf)
				{
					goList.Add(_itemsTable.transform.GetChild(i).gameObject);
				}
			}
			foreach (GameObject go in goList)
			{
				GameObject.DestroyImmediate(go);
			}
		}


		#region Обработка кликов
		/// <summary>
		/// Вызывается по клику на любой item
		/// </summary>
		private void OnItemClick(SelectableItemViewForPremium item)
		{
			// A first click only selects the row; a click on a row that is already selected acts
			// on it.
			if (item.Selected)
			{
				OnClickOnSelectedItem();
			}
			else
			{
				UpdateSelectedItemView(item);
			}
		}

		/// <summary>
		/// Клик на уже активированном айтеме.
		/// Значит, хотим активировать\выключить\включить сервис
		/// </summary>
		private void OnClickOnSelectedItem()
		{
			// For a row without a service this opens the same activation confirmation as
			// OnOkPressed. For an active row it toggles suspension at once, with no confirmation.
			SelectableItemViewForPremium itemView = SelectedItem;
			PremiumServicesConfig.PremiumServiceConfig config = PremiumServicesConfig.Instance.Configs[_serviceName];
			int cost = config.GetPricePerInterval(SelectedIntervalName);

			if (itemView.Service == null)
			{
				//Ещё не активирован, выбрали интервал и нажали активировать
				SpendingConfirmationPopup.Show(OnActivateConfirmed, 
					string.Format(AstroLordsLocalization.getValue(_activateConfirmationQuestionKey), config.GetLocalizedTitle()), 
					config.GetLocalizedIcon(), 
					"PremiumAtlas", 
					cost, 
					CurrencyType.DEUTERIUM);
			}
			else
			{
				//уже активирован, переключаем приостановку
				PremiumServicesController.Instance.ChangeSuspendState(itemView.Service.Id, !itemView.Service.IsSuspended, null);
			}
		}

		/// <summary>
		/// One row ends up selected when itemToSelect is in _items, and passing null deselects
		/// every row. The Selected setter redraws only the rows whose state actually changes.
		/// </summary>
		protected virtual void UpdateSelectedItemView(SelectableItemViewForPremium itemToSelect)
		{
			foreach (SelectableItemViewForPremium item in _items)
			{
				if (item != itemToSelect)
				{
					item.Selected = false;
				}
				else
				{
					item.Selected = true;
				}
			}
			UpdateAutoProlong();
			UpdateActivateOrProlongButton();

		}
		#endregion

		protected override void UpdateAutoProlong()
		{
			// With no selected row, or a selected row that has no service, the checkbox keeps
			// whatever state it already had.
			SelectableItemViewForPremium selectedItem = SelectedItem;
			if (selectedItem == null || selectedItem.Service == null)
			{
				return;
			}

			// Setting through AutoProlongChecked raises _programaticalChangesEnabled, so a
			// checkbox callback to OnAutoprolongChanged during the set returns early.
			AutoProlongChecked = selectedItem.Service.IsAutoProlong;
		}

		/// <summary>
		/// Выбранный item
		/// </summary>
		protected SelectableItemViewForPremium SelectedItem
		{
			get
			{
				// _items is still null while the base Init runs UpdateActivateOrProlongButton,
				// because no rows exist yet.
				if (_items == null)
				{
					return null;
				}

				foreach (SelectableItemViewForPremium item in _items)
				{
					if (item.Selected)
					{
						return item;
					}
				}
				return null;
			}
		}


		/// <summary>
		/// Инициализация окна для баз
		/// </summary>
		protected void InitBases()
		{
			if (_selectTargetLabel != null)
			{
				_selectTargetLabel.text = AstroLordsLocalization.getValue(_selectBaseKey);
			}

			// Templates are hidden so that ClearOldItems, which destroys only active children,
			// leaves them alone; each clone is then switched on explicitly.
			_basePrefab.gameObject.SetActive(false);
			_generalPrefab.gameObject.SetActive(false);
			ClearOldItems();

			_items = new List<SelectableItemViewForPremium>();
			SelectableItemViewForPremium selectedDefault = null;
			// One row is built per base of the current player, in the order Bases yields them.
			foreach (IReadonlyBaseModel basePlayer in PlayerModel.CurrPlayer.Bases)
			{
				SelectableBaseViewForPremium view = NGUITools.AddChild(this._itemsTable.gameObject, _basePrefab.gameObject, false).GetComponent<SelectableBaseViewForPremium>();
				view.gameObject.SetActive(true);
				view.Init(basePlayer, this._serviceName, OnItemClick);
				// Only services that exist when the rows are built are watched here. Services that
				// appear later reach the rows through UpdateService, which runs when the
				// collection notifies.
				if (view.Service != null)
				{
					view.Service.AddObserver(this);
					_observedServices.Add(view.Service);
				}

				//выбираем первый в качестве дефолтного
				if (selectedDefault == null)
				{
					// The first row becomes the default selection. With no bases, null is passed
					// on and no row is selected.
					selectedDefault = view;
				}

				this._items.Add(view);
			}

			//обновляем вьюху добавленных
			UpdateSelectedItemView(selectedDefault);

			// Lays the new rows out now, and repositionNow asks the table to lay them out again on
			// its next update.
			this._itemsTable.Reposition();
			this._itemsTable.repositionNow = true;
		}

		/// <summary>
		/// Инициализация окна для генералов
		/// </summary>
		protected void InitGenerals()
		{
			if (_selectTargetLabel != null)
			{
				_selectTargetLabel.text = AstroLordsLocalization.getValue(_selectGeneralKey);
			}

			_basePrefab.gameObject.SetActive(false);
			_generalPrefab.gameObject.SetActive(false);
			ClearOldItems();

			SelectableItemViewForPremium selectedDefault = null;
			_items = new List<SelectableItemViewForPremium>();
			// Unlike InitBases, these rows' services are not added to _observedServices, so for
			// generals UpdatePrice finds no existing service and does not change the activate
			// button.
			foreach (AstroLords.Domain.LordInfo general in PlayerModel.CurrPlayer.OwnLordsArray)
			{
				SelectableGeneralViewForPremium view = NGUITools.AddChild(this._itemsTable.gameObject, _generalPrefab.gameObject, false).GetComponent<SelectableGeneralViewForPremium>();
				view.gameObject.SetActive(true);
				view.Init(general, this._serviceName, OnItemClick);

				//выбираем первый в качестве дефолтного
				if (selectedDefault == null)
				{
					selectedDefault = view;
				}

				this._items.Add(view);
			}

			//обновляем вьюху добавленных
			UpdateSelectedItemView(selectedDefault);

			this._itemsTable.Reposition();
			this._itemsTable.repositionNow = true;
		}

		/// <summary>
		/// Переключение автопродления выбранного сервиса
		/// </summary>
		public override void OnAutoprolongChanged()
		{
			// A raised flag means the checkbox was changed by code through AutoProlongChecked, not
			// by the player.
			if (this._programaticalChangesEnabled)
			{
				return;
			}

			SelectableItemViewForPremium selectedItemView = SelectedItem;
			if (selectedItemView == null || selectedItemView.Service == null)
			{
				return;
			}

			// Requests the opposite of the service's current flag rather than sending the checkbox
			// value. The checkbox is set to match again when the service notifies and UpdateView
			// calls UpdateAutoProlong.
			PremiumServicesController.Instance.ChangeAutoProlongState(selectedItemView.Service.Id, !selectedItemView.Service.IsAutoProlong);
		}


		/// <summary>
		/// Кнопка активировать, или прологн
		/// </summary>
		public override void OnOkPressed()
		{
			// With no selection, for instance when the player has no bases or no generals, the
			// button does nothing.
			if (SelectedItem == null)
			{
				return;
			}

			SelectableItemViewForPremium itemView = SelectedItem;
			PremiumServicesConfig.PremiumServiceConfig config = PremiumServicesConfig.Instance.Configs[_serviceName];
			int cost = config.GetPricePerInterval(SelectedIntervalName);
			// Activating and prolonging show the same cost; only the callback and the question key
			// differ.
			if (itemView.Service == null)
			{
				//Ещё не активирован, выбрали интервал и нажали активировать
				SpendingConfirmationPopup.Show(OnActivateConfirmed,
					string.Format(AstroLordsLocalization.getValue(_activateConfirmationQuestionKey), config.GetLocalizedTitle()),
					config.GetLocalizedIcon(),
					"PremiumAtlas",
					cost,
					CurrencyType.DEUTERIUM);
			}
			else
			{
				//уже активирован, выбрали интервал на который хотим продлить и нажали продлить
				SpendingConfirmationPopup.Show(OnProlongConfirmed,
					string.Format(AstroLordsLocalization.getValue(_prolongConfirmationQuestionKey), config.GetLocalizedTitle()),
					config.GetLocalizedIcon(),
					"PremiumAtlas",
					cost,
					CurrencyType.DEUTERIUM);
			}
		}

		/// <summary>
		/// Rows are redrawn whether the player confirmed or cancelled.
		/// </summary>
		protected virtual void OnActivateConfirmed(bool confirmed)
		{
			UpdateItems();
			if (!confirmed)
			{
				return;
			}

			SelectableItemViewForPremium item = this.SelectedItem;
			// -1 marks whichever id does not apply; at most one of the two type checks below
			// matches a given row.
			long baseId = -1;
			long generalId = -1;

			if (item is SelectableBaseViewForPremium)
			{
				baseId = (item as SelectableBaseViewForPremium).BaseId;
			}
			if (item is SelectableGeneralViewForPremium)
			{
				generalId = (item as SelectableGeneralViewForPremium).GeneralId;
			}

			// AutoProlongChecked passes the checkbox state chosen before activation into the
			// request.
			PremiumServicesController.Instance.Activate(_serviceName, this.SelectedIntervalName, baseId, generalId, -1, -1, AutoProlongChecked, null);
		}

		protected virtual void OnProlongConfirmed(bool confirmed)
		{
			UpdateItems();
			if (!confirmed)
			{
				return;
			}

			// Prolongs the selected row's existing service by the chosen interval.
			PremiumServicesController.Instance.Prolong(this.SelectedItem.Service.Id, this.SelectedIntervalName, null);
		}
		#endregion
	}


}
