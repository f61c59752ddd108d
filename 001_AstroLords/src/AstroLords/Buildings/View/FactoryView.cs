/*
 * Fills a factory popup with one product view, conveyor view, lock and detail button for each
 * conveyor slot of the shown factory, and slides a detailed conveyor panel in and out. Init stores
 * the factory, re-registers as a resource observer of the shown base, and calls UpdateView.
 * UpdateView runs again on every resource change except minerals. The view lists are indexed by
 * slot position after the slots are sorted by opening level, and locks and detail buttons are
 * offset by one because the first slot has neither. ShowConveyorDetails and HideConveyorDetails
 * play a tween back and forth and hide the popup's buttons while details are open.
 */
using System.Collections.Generic;
using AstroLords.Base;
using AstroLords.Base.Buildings;
using AstroLords.Observers;
using AstroLords.Player;
using AstroLords.Tutorial;
using BaseLogic;
using UnityEngine;
using System;

namespace AstroLords.Buildings.View
{
    public class FactoryView : MonoBehaviour, IObserver
    {
		[SerializeField] private List<ConveyorView> _conveyorViews;
		[SerializeField] private List<ProductInfoView> _productViews;
		/// <summary>
		/// Entry i-1 belongs to slot i; slot 0 has no lock.
		/// </summary>
		[SerializeField] private List<GameObject> _levelLocks;

        [SerializeField] private List<GameObject> _conveyorDetailButtons;
		
		private IReadonlyProducingBuildingModel _factory;

        [SerializeField] private GameObject _hideConveyorDetails;
        [SerializeField] private TweenPosition _showHideDetailsTween;
        [SerializeField] private ConveyorView _detailedView;

        public void Init(IReadonlyProducingBuildingModel factory, bool initial)
		{
			_factory = factory;
			// Removing first keeps a repeated Init from registering this view twice.
			RemoveObservers();
            AddObservers();
            UpdateView(initial);
		}

		public void UpdateView(bool initial)
		{
            List<ConveyorSlotConfig> slots = new List<ConveyorSlotConfig>();
            BuildingLevelConfig conf = _factory.Configuration.GetLevelConfig(_factory.Configuration.MaxLevel);
            // This is an insertion sort by OpensAtLevel: each config goes before the first slot
            // that opens at the same or a later level. Example: levels 3, 1, 2 build up as [3],
            // then [1, 3], then [1, 2, 3].
            foreach (ConveyorSlotConfig config in conf.ConveyorSlots.Values)
            {
                int counter = 0;
                for (; counter < slots.Count; counter++)
                {
                    if (slots[counter].OpensAtLevel >= config.OpensAtLevel)
                    {
                        break;
                    }
                }
                slots.Insert(counter, config);
            }

            for (int i = 0; i < conf.ConveyorSlots.Count; i++)
			{
			    _productViews[i].gameObject.SetActive(true);
			    _productViews[i].Init(slots[i].Product.ProductType);
                if (i > 0)
                {
					// Example: at factory level 2, a slot opening at level 3 is locked and its
					// detail button is hidden.
					bool currentLocked = _factory.Level < slots[i].OpensAtLevel;
					_levelLocks[i - 1].SetActive(currentLocked);
                    if (_conveyorDetailButtons != null && _conveyorDetailButtons.Count > i - 1)
                    {
                        _conveyorDetailButtons[i - 1].SetActive(!currentLocked);
                    }
                }
			    // Slots without a producing conveyor keep whatever active state they had.
			    IReadonlyConveyorModel conv = _factory.GetProducingConveyor(slots[i].Product.ProductType);
				if (conv != null)
				{
					_conveyorViews[i].gameObject.SetActive(true);
					_conveyorViews[i].Init(conv, initial);
				}
            }

            // Hides the views beyond the factory's slots.
            for (int i = conf.ConveyorSlots.Count; i < _conveyorViews.Count; i++)
            {
                _productViews[i].gameObject.SetActive(false);
                _conveyorViews[i].gameObject.SetActive(false);
                // This loop runs to the count of _conveyorViews, so _productViews and _levelLocks
                // must be at least that long.
                _levelLocks[i - 1].SetActive(false);
                if (_conveyorDetailButtons != null && _conveyorDetailButtons.Count > i - 1)
                {
                    _conveyorDetailButtons[i - 1].SetActive(true);
                }
            }

            if (initial && _showHideDetailsTween != null)
            {
                // On first show, the details panel is reset to its start position.
                _showHideDetailsTween.transform.localPosition = Vector3.zero;
            }
		}

		private void OnDisable()
		{
			RemoveObservers();
		}

        private void AddObservers()
        {
            BaseView2.ShownBase.AddResourceObserver(this);
        }

        private void RemoveObservers()
        {
            BaseView2.ShownBase.RemoveResourceObserver(this);
        }

        public void UpdateData(IObservable data)
		{
		    OneResourceObservable observable = data as OneResourceObservable;
            if (observable == null || observable.Type == EntityType.None)
		    {
		        return;
		    }
            // Mineral changes are ignored; any other resource change rebuilds the whole view.
            if (observable.Type == EntityType.Minerals)
            {
                return;
            }

			UpdateView(false);
		}

        public void ShowConveyorDetails(IReadonlyConveyorModel conveyor)
        {
            _hideConveyorDetails.SetActive(true);
            // The target x is minus the parent panel's clip range z, which in NGUI is the clip
            // width, so the content slides one panel width to the left.
            _showHideDetailsTween.to = new Vector3(-1 * _showHideDetailsTween.transform.parent.GetComponent<UIPanel>().clipRange.z, 0, 0);
            _showHideDetailsTween.Play(true);
            _detailedView.Init(conveyor, true);
            BuildingPopup.Instance.SetButtonsShown(false);
        }

        public void HideConveyorDetails()
        {
            BuildingPopup.Instance.SetButtonsShown(true);
            _hideConveyorDetails.SetActive(false);
            _showHideDetailsTween.Play(false);
            // Clearing the detailed view waits for the tween's duration so that its content stays
            // visible while it slides out.
            MonoBehaviourInstance.ExecuteAfterDelay(_showHideDetailsTween.duration, () =>
            {
                _detailedView.Init(null, true);
            });
        }
	}
}
