/*
 * Base for tabs that list premium services in a scrollable table; subclasses decide which services
 * count as shown and which names are offered for purchase. Show rebuilds the rows and then
 * subscribes to the premium services collection, each notification while active rebuilds them
 * again, and Hide destroys the rows and unsubscribes. Rows follow the order of the config's
 * service names: a shown service gets an activated row, a proposed name without one gets a
 * purchase row, and any other name gets no row.
 */
using AstroLords.Observers;
using Assets.Scripts.Base.Logic;
using QuartzTypes;
using System;
using System.Collections.Generic;
using UnityEngine;

namespace AstroLords.Premium
{
	public abstract class PremiumServicesTabView : MonoBehaviour, IObserver
	{
		[SerializeField]
		private UITable _itemsTable;
		[SerializeField]
		private UIDraggablePanel _itemsPanel;

		[SerializeField]
		private PremiumServiceActivatedItemView _activatedItemPrefab;
		[SerializeField]
		private PremiumServicePropositionItemView _proposedItemPrefab;

		private List<PremiumServicePropositionItemView> _proposedItems = new List<PremiumServicePropositionItemView>();
		private List<PremiumServiceActivatedItemView> _activatedItems = new List<PremiumServiceActivatedItemView>();

		public void Init()
		{
			InitItems();
		}

		public void Show()
		{
			gameObject.SetActive(true);
			UpdateItems();

			BaseModel.PremiumServices.AddObserver(this);
		}

		public void Hide()
		{
			RemoveItems();

			BaseModel.PremiumServices.RemoveObserver(this);
			gameObject.SetActive(false);
		}

		public void UpdateData(IObservable data)
		{
			if (!gameObject.activeSelf)
				return;

			UpdateItems();
		}
		
		private void InitItems()
		{
			// The templates are hidden so that only their active clones appear in the table.
			if (_activatedItemPrefab != null)
			{
				_activatedItemPrefab.gameObject.SetActive(false);
			}
			if (_proposedItemPrefab != null)
			{
				_proposedItemPrefab.gameObject.SetActive(false);
			}
		}

		private void UpdateItems()
		{
			// The position is reset both before and after the rebuild so that the panel position
			// matches the rebuilt content.
			_itemsPanel.ResetPosition();
			RemoveItems();
			var proposedServicesNames = GetProposedServicesNames();
			var shownPremiumServices = GetShownPremiumServices();
			int prefixForSorting = 0;

			foreach (string serviceName in PremiumServicesConfig.Instance.ServiceNames)
			{
				PremiumService foundService = null;
				// Linear search in which the first shown service with this name wins.
				foreach (PremiumService service in shownPremiumServices)
				{
					if (service.Name == serviceName)
					{
						foundService = service;
						break;
					}
				}

				if (foundService != null)
				{
					var obj = NGUITools.AddChild(_itemsTable.gameObject, _activatedItemPrefab.gameObject, false);
					obj.SetActive(true);
					var instance = obj.GetComponent<PremiumServiceActivatedItemView>();
					// The prefix keeps child names in list order, e.g. 000, 001, 002, counting
					// both row kinds together.
					instance.name = prefixForSorting.ToString("000") + instance.name;
					// Global rows are initialised with the service object, and any other activated
					// row with the name only.
					var globalService = instance as PremiumServiceGlobalItemView;
					var localService = instance as PremiumServiceLocalItemView;
					if (globalService != null)
					{
						globalService.Init(foundService);
					}
					else
					{
						localService.Init(serviceName);
					}
					instance.UpdateView();
					_activatedItems.Add(instance);

					prefixForSorting ++;
				}
				else if (proposedServicesNames.Contains(serviceName))
				{
					var obj = NGUITools.AddChild(_itemsTable.gameObject, _proposedItemPrefab.gameObject, false);
					obj.SetActive(true);
					var instance = obj.GetComponent<PremiumServicePropositionItemView>();
					instance.name = prefixForSorting.ToString("000") + instance.name;
					instance.Init(serviceName);
					_proposedItems.Add(instance);

					prefixForSorting ++;
				}
			}
			_itemsTable.Reposition();
			_itemsTable.repositionNow = true;

			this._itemsPanel.ResetPosition();
		}

		private void RemoveItems()
		{
			if (_proposedItems != null)
			{
				foreach (PremiumServicePropositionItemView propositionView in this._proposedItems)
				{
					Destroy(propositionView.gameObject);
				}
				this._proposedItems.Clear();
			}
			if (_activatedItems != null)
			{
				foreach (PremiumServiceActivatedItemView activatedView in this._activatedItems)
				{
					// The row's own Destroy runs before its GameObject is destroyed.
					activatedView.Destroy();
					Destroy(activatedView.gameObject);
				}
				this._activatedItems.Clear();
			}
		}

		protected abstract List<string> GetProposedServicesNames();

		protected abstract List<PremiumService> GetShownPremiumServices();
	}
}
