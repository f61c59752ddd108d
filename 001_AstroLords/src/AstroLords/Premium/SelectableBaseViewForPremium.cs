/*
 * Row view for one of the player's bases in the local premium popup. Init stores the base and the
 * service name, finds the matching service through GetServiceForItem, wires the click callback and
 * draws the row. UpdateView adds base details to the shared drawing of selection and suspension.
 * The base icon and name are always filled in, pilot or spy counts only for auto-exploration or
 * auto-espionage services, and science output only for the science acceleration service.
 */
using System;
using AstroLords.Base;
using AstroLords.Buildings;
using AstroLords.Player;
using UnityEngine;
using AstroLords.Tutorial;

namespace AstroLords.Premium
{
	/// <summary>
	/// Выбираемая база для применения сервиса
	/// </summary>
	public class SelectableBaseViewForPremium : SelectableItemViewForPremium
	{
		/// <summary>
		/// База
		/// </summary>
		private IReadonlyBaseModel _base;

		/// <summary>
		/// Идентификатор сервиса
		/// </summary>
		private string _serviceName;


		#region Переменные сбросить на префаб из редактора.
		/// <summary>
		/// Иконка базы
		/// </summary>
		[SerializeField]
		private UISprite _baseIcon;

		/// <summary>
		/// Имя базы
		/// </summary>
		[SerializeField]
		private UILabel _baseName;

		/// <summary>
		/// Текущее количество разведчиков или шпионов
		/// </summary>
		[SerializeField]
		private UILabel _currSpiesPilots;

		/// <summary>
		/// Иконка разведчика
		/// </summary>
		[SerializeField]
		private UISprite _spyPilotIcon;

		/// <summary>
		/// Текст о производимой энергии
		/// </summary>
		[SerializeField]
		private UILabel _baseScienceGeneration;
		#endregion

		/// <summary>
		/// Ищем сервис, примененный к этой базе
		/// </summary>
		protected override DurablePremiumService GetServiceForItem()
		{
			// Scans every known service and returns the first base-related one whose BaseId and
			// Name both match this row, or null when the base has no such service.
			foreach (PremiumService service in Assets.Scripts.Base.Logic.BaseModel.PremiumServices.Services.Values)
			{
				if (!(service is BaseRelatedPremiumService))
				{
					continue;
				}

				BaseRelatedPremiumService baseService = (BaseRelatedPremiumService)service;
				if (baseService.BaseId == this._base.Id && baseService.Name == this._serviceName)
				{
					return baseService;
				}
			}
			return null;
		}

		/// <summary>
		/// Инициализация
		/// </summary>
		public void Init(IReadonlyBaseModel shownBase, string serviceName, Action<SelectableItemViewForPremium> onClick)
		{
			this._base = shownBase;
			this._serviceName = serviceName;

			// The service must be found before drawing, because UpdateView reads Service for the
			// row state and the counts.
			this.UpdateService();
			this.InitSelection(onClick);
			UpdateView();

			// Tutorial controls on the row and on its switcher, where present, are named after the
			// base Index.
			TutorialControl tc = this.transform.GetComponent<TutorialControl>();
			if (tc != null)
			{
				tc.Name = shownBase.Index.ToString();
			}
			tc = this._switcherParent.GetComponent<TutorialControl>();
			if (tc != null)
			{
				tc.Name = shownBase.Index.ToString();
			}
		}

		protected override void OnDisable()
		{
			base.OnDisable();
		}

		#region Обновление вью
		protected override void UpdateView()
		{
			base.UpdateView();
			UpdateBaseView();
		}

		/// <summary>
		/// Обновляем информацию о базе
		/// </summary>
		private void UpdateBaseView()
		{
			// Auto-exploration is checked first; the count and its parent object are shown only
			// for these two kinds of service.
			AutoexplorationModel autoExploration = Service as AutoexplorationModel;
			AutoespionageModel autoEspionage = Service as AutoespionageModel;

			if (autoExploration != null)
			{
				_currSpiesPilots.transform.parent.gameObject.SetActive(true);
				_currSpiesPilots.text = autoExploration.Pilots.ToString();

				if (_spyPilotIcon != null)
				{
					_spyPilotIcon.spriteName = AtlasManager.GetEntityPicName(EntityType.Pilot);
					_spyPilotIcon.gameObject.SetActive(true);
				}
			}
			else if (autoEspionage != null)
			{
				_currSpiesPilots.transform.parent.gameObject.SetActive(true);
				_currSpiesPilots.text = autoEspionage.Spies.ToString();

				if (_spyPilotIcon != null)
				{
					_spyPilotIcon.spriteName = AtlasManager.GetEntityPicName(EntityType.Spy);
					_spyPilotIcon.gameObject.SetActive(true);
				}
			}
			else
			{
				if (_currSpiesPilots != null)
				{
					_currSpiesPilots.transform.parent.gameObject.SetActive(false);
				}

				if (_spyPilotIcon != null)
				{
					_spyPilotIcon.gameObject.SetActive(false);
				}
			}

			_baseIcon.spriteName = AtlasManager.GetBaseIconPicName(this._base.Type);
			_baseIcon.MakePixelPerfect();
			// The icon is first set to its native size and then clamped to fit within 115 by 115.
			NGUIUtils.ClampSpriteScaleRelatively(_baseIcon, 115, 115, false);

			_baseName.text = _base.Name;

			//производство Science показываем только для ускорения Science
			bool isAccelerateScience = _serviceName == PremiumServicesConfig.AccelerateScienceServiceName;
			// This label is only ever switched on here, so for other services it keeps the active
			// state the prefab gave it.
			if (isAccelerateScience)
			{
				_baseScienceGeneration.gameObject.SetActive(isAccelerateScience);
				_baseScienceGeneration.text = _base.ScienceGeneration + " / " + AstroLordsLocalization.getValue("HOUR");
			}
		}
		#endregion

		/// <summary>
		/// Выбранная база
		/// </summary>
		public long BaseId
		{
			get
			{
				// Read by OnActivateConfirmed as the target base id.
				return this._base.Id;
			}
		}
	}
}
