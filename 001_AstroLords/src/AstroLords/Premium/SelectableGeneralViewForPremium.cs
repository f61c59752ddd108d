/*
 * Row view for one of the player's generals in the local premium popup, working like the base row.
 * Init stores the general and the service name, finds the matching lord-related service, wires the
 * click callback and draws the row. General details go either into separate icon and label widgets
 * or, when no icon widget is assigned, to a CaptainView.
 */
using System;
using AstroLords.Base;
using AstroLords.Buildings;
using AstroLords.Domain;
using AstroLords.Player;
using UnityEngine;
using AstroLords.Tutorial;

namespace AstroLords.Premium
{
	/// <summary>
	/// Выбираемый генерал для применения сервиса
	/// </summary>
	public class SelectableGeneralViewForPremium : SelectableItemViewForPremium
	{
		/// <summary>
		/// Генерал
		/// </summary>
		private LordInfo _general;

		/// <summary>
		/// Идентификатор сервиса
		/// </summary>
		private string _serviceName;


		#region Переменные сбросить на префаб из редактора.
		/// <summary>
		/// Иконка генерала
		/// </summary>
		[SerializeField]
		private UISprite _generalIcon;

		/// <summary>
		/// Иконка корабля генерала
		/// </summary>
		[SerializeField]
		private UISprite _generalShipIcon;

		/// <summary>
		/// Имя генерала
		/// </summary>
		[SerializeField]
		private UILabel _generalName;

		/// <summary>
		/// Уровень генерала
		/// </summary>
		[SerializeField]
		private UILabel _generalLevel;

		[SerializeField]
		private CaptainView _capView;

		#endregion

		/// <summary>
		/// Ищем сервис, примененный к этому генералу
		/// </summary>
		protected override DurablePremiumService GetServiceForItem()
		{
			// Returns the first lord-related service whose LordId and Name both match this
			// general, or null if there is none.
			foreach (PremiumService service in Assets.Scripts.Base.Logic.BaseModel.PremiumServices.Services.Values)
			{
				if (!(service is LordRelatedPremiumService))
				{
					continue;
				}

				LordRelatedPremiumService generalService = (LordRelatedPremiumService)service;
				if (generalService.LordId == this._general.Id && generalService.Name == this._serviceName)
				{
					return generalService;
				}
			}
			return null;
		}

		/// <summary>
		/// Инициализация
		/// </summary>
		public void Init(LordInfo shownGeneral, string serviceName, Action<SelectableItemViewForPremium> onClick)
		{
			this._general = shownGeneral;
			this._serviceName = serviceName;

			this.UpdateService();
			this.InitSelection(onClick);
			UpdateView();

			// Tutorial names use the general's Index, in the same way base rows use the base
			// Index.
			TutorialControl tc = this.transform.GetComponent<TutorialControl>();
			if (tc != null)
			{
				tc.Name = shownGeneral.Index.ToString();
			}
			tc = this._switcherParent.GetComponent<TutorialControl>();
			if (tc != null)
			{
				tc.Name = shownGeneral.Index.ToString();
			}
		}

		#region Обновление вью
		protected override void UpdateView()
		{
			base.UpdateView();
			UpdateGeneralView();
		}

		protected override void OnDisable()
		{
			base.OnDisable();
		}


		/// <summary>
		/// Обновляем информацию о генерале
		/// </summary>
		private void UpdateGeneralView()
		{
			// The prefab decides the layout. When _generalIcon is assigned, the separate widgets
			// are filled; otherwise the whole general is handed to _capView.
			if ( _generalIcon != null)
			{
				this._generalIcon.spriteName = AtlasManager.GetLordIconFullHeight(this._general.type);
				this._generalName.text = this._general.name;
				this._generalLevel.text = this._general.level.ToString();
				this._generalShipIcon.spriteName = AtlasManager.GetShipIcon(this._general.ship.shipType);
			}
			else
			{
				_capView.SetObservedCaptain(_general);
			}
		}
		#endregion

		/// <summary>
		/// Выбранный генерал
		/// </summary>
		public long GeneralId
		{
			get
			{
				// Read by OnActivateConfirmed as the target general id.
				return this._general.Id;
			}
		}

	}
}
