/*
 * One row for a local premium service the player has active, covering every instance of that
 * service name. Init loads those instances, observes each one so any change redraws the row, and
 * sets up one expiry alarm per instance. The icon slots line up with the player's bases or
 * generals by index; a slot is dimmed when that base or general has no instance or its instance is
 * suspended. The auto-prolong checkbox sums up all instances in three states, and clicking it
 * pushes one state to all of them. Destroy unregisters the observers added in Init.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using AstroLords.Premium;
using Assets.Scripts.Clean.Configuration;
using AstroLords.Domain;
using AstroLords.Player;
using AstroLords.Tutorial;

namespace AstroLords.Premium
{
	public class PremiumServiceLocalItemView : PremiumServiceActivatedItemView, AstroLords.Observers.IObserver
	{
		protected List<PremiumService> _services;
		protected string _serviceName;
		protected PremiumServicesConfig.PremiumServiceConfig _config;
		
		[SerializeField]
		private List<UISprite> _buffedItemsSprites;
		[SerializeField]
		private List<PremiumServiceExpirationAlarmView> _buffedItemsAlarms;

		public virtual void Init(string serviceName)
		{
			_serviceName = serviceName;
			// Every instance of this service name, one per base or general it is applied to.
			_services = Assets.Scripts.Base.Logic.BaseModel.PremiumServices.GetServices(_serviceName);
			_config = PremiumServicesConfig.Instance.Configs[serviceName];

			foreach (var service in _services)
				service.AddObserver(this);

			InitDescription();
			
			InitServicesAlarms(_services);

			// tutorial stuff
			TutorialControl buySubscriptionTutorial = _manageButtonParent.GetComponent<TutorialControl>();
			// A TutorialControl on the manage button takes the service name, so tutorial steps can
			// target this particular row.
			if(buySubscriptionTutorial != null)
				buySubscriptionTutorial.Name = serviceName;
		}

		public override void Destroy()
		{
			base.Destroy();
			RemoveObservers();
		}

		void RemoveObservers()
		{
			foreach(var service in _services)
				service.RemoveObserver(this);
		}

		public override void UpdateView()
		{
			base.UpdateView();
			UpdateBuffedItems();
		}

		public void UpdateData(AstroLords.Observers.Observable data)
		{
			// Observer callback: a change to any watched instance redraws the whole row.
			UpdateView();
		}

		public override void OnManageClicked()
		{
			// The auto services have their own popup; every other local service uses the generic
			// local popup.
			if(_serviceName == PremiumServicesConfig.AutoEspionageServiceName)
			{
				ManageAutoEspionageAutoExploration.ShowForAutoEspionage(null);
			}
			else if(_serviceName == PremiumServicesConfig.AutoExplorationServiceName)
			{
				ManageAutoEspionageAutoExploration.ShowForAutoExploration(null);
			}
			else
			{
				ManageLocalPremiumServicePopup.ShowForLocalService(null, _serviceName);
			}
		}

		protected override void InitDescription(){
			_title.text = _config.GetLocalizedTitle();
			_description.text = _config.GetLocalizedDescription();
			_pic.spriteName = _config.GetLocalizedIcon();
		}

		private void UpdateBuffedItems()
		{
			for(int i = 0; i < _buffedItemsSprites.Count; ++i)
			{
				// Slots beyond the number of instances are hidden, so with 2 instances and 4 slots
				// only slots 0 and 1 show.
				if(_services.Count <= i)
				{
					_buffedItemsSprites[i].gameObject.SetActive(false);
					continue;
				}

				// The first instance decides whether slots mean bases or generals for the whole
				// row.
				bool baseService = _services[0] is BaseRelatedPremiumService;
				_buffedItemsSprites[i].gameObject.SetActive(true);

				bool isSuspended;
				if(baseService)
				{
					// Slot i stands for the player's i-th base, and the instance is searched for
					// by that base's id, not by its position in _services.
					long baseId = PlayerModel.CurrPlayer.GetBaseIdByIndex(i);
					BaseRelatedPremiumService service = null;
					foreach(var s in _services)
					{
						var sService = s as BaseRelatedPremiumService;
						if(sService != null && sService.BaseId == baseId)
						{
							service = sService;
							break;
						}
					}

					var bType = PlayerModel.CurrPlayer.GetBaseModel(baseId).Type;
					isSuspended = service == null || service.IsSuspended;
					_buffedItemsSprites[i].spriteName = AtlasManager.GetBaseIconPicName(bType);
				}
				else
				{
					LordInfo lord = PlayerModel.CurrPlayer.GetGeneralByInd(i);
					// -1 is used when there is no general at this index, so no instance can match.
					long lordId = -1;
					if(lord != null)
						lordId = lord.Id;

					LordRelatedPremiumService service = null;
					foreach(var s in _services)
					{
						var lsService = s as LordRelatedPremiumService;
						if(lsService != null && lsService.LordId == lordId)
						{
							service = lsService;
							break;
						}
					}

					var lType = PlayerModel.CurrPlayer.GetGeneralById(lordId).type;
					isSuspended = service == null || service.IsSuspended;
					_buffedItemsSprites[i].spriteName = AtlasManager.GetLordIcon(lType);
				}

				// Absent or suspended instances are drawn at 40% opacity.
				_buffedItemsSprites[i].alpha = isSuspended ? 0.4f : 1;
			}
		}

		public override void OnAutoEnlongationChanged()
		{
			bool isDefined, allAutoProlonged;
			GetAutoProlongationStatus(out isDefined, out allAutoProlonged);
			
			// If every instance auto-prolongs, the click turns it off for all of them; otherwise
			// it turns it on for the ones that lack it.
			bool autoProlongIsActivated = !allAutoProlonged;
			foreach(DurablePremiumService service in _services)
			{
				// Instances already in the target state get no request.
				if(autoProlongIsActivated == service.IsAutoProlong)
					continue;
				
				PremiumServicesController.Instance.ChangeAutoProlongState(service.Id, autoProlongIsActivated);
			}
		}

		protected override void UpdateEnlongation()
		{
			bool isDefined, allAutoProlonged;
			GetAutoProlongationStatus(out isDefined, out allAutoProlonged);

			// Mixed instances show the Uncertain state; otherwise Checked or Unchecked matches
			// whether they auto-prolong.
			_autoEnlongationCheckbox.SetState(isDefined ? (allAutoProlonged ? CheckboxWith3States.States.Checked : CheckboxWith3States.States.Unchecked) : CheckboxWith3States.States.Uncertain);
		}

		private void GetAutoProlongationStatus(out bool isDefined, out bool areAllServicesAutoProlonged)
		{
			bool hasAutoProlonged = false, hasNotAutoProlonged = false;
			foreach(DurablePremiumService service in _services)
			{
				if(service.IsAutoProlong)
					hasAutoProlonged = true;
				else
					hasNotAutoProlonged = true;
			}

			if(!hasAutoProlonged && !hasNotAutoProlonged)
				Debug.LogError("Activated local service item shown for 0 activated services");

			// Defined only when all instances agree. With one on and one off, isDefined is false;
			// the second output is meaningful only when isDefined is true.
			isDefined = !hasAutoProlonged || !hasNotAutoProlonged;
			areAllServicesAutoProlonged = hasAutoProlonged;
		}

		private void InitServicesAlarms(List<PremiumService> services)
		{
			for (int i = 0; i < _buffedItemsAlarms.Count; ++i)
			{
				if (services.Count <= i)
				{
					_buffedItemsAlarms[i].gameObject.SetActive(false);
				}
				else
				{
					_buffedItemsAlarms[i].gameObject.SetActive(true);
					// Alarm i watches instance i. The alarm gets null when that instance is not a
					// DurablePremiumService.
					_buffedItemsAlarms[i].Service = services[i] as DurablePremiumService;
				}
			}
		}

		/// <summary>
		/// Left empty, so no timer update runs for this row.
		/// </summary>
		protected override void UpdateTimer()
		{
		}
	}
}
