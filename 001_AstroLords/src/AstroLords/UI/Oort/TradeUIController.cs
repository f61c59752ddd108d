/*
 * Handles the Oort trade screen's UI events and passes them to the TradeController in the base
 * class's controller field, reading and writing its TradeModel through controller.model. Picking a
 * product updates the isSelected flags on CurrentProducts, the selected resource and the market
 * capacity, then asks the controller to rebuild the lot lists. UpdateAllLotsLists instead flattens
 * CurrentMarket's per-entity lot maps into its purchase, selling and auto lists. Sort buttons
 * reorder those lists in place through three comparers that persist across clicks. Slot-limit
 * checks open either a lot pop-up or a premium offer whose confirm callbacks refresh the market or
 * the slot count, and each change to bound data is followed by the matching BindingProperty's
 * dataChanged so bound views redraw.
 */
using Astrolords.Datatypes;
using System.Collections.Generic;
using AstroLords.UI;
using AstroLords.Player;
using AstroLords.Domain.OortCloud;
using UnityEngine;
using AstroLords.Domain.Base;
using System;
using AstroLords.Base;
using AstroLords.Protocols.Trade;
using AstroLords.Premium;
using Assets.Scripts.AstroLords.Config;

namespace AstroLords.UI.Oort
{
	public class TradeUIController : BaseInternalController<TradeController>
	{	
		/// <summary>
		/// The comparers are created once and reused, so each keeps the SortingType that
		/// ProcessSorting last set on it.
		/// </summary>
		private PurchaseTradeLotComparer _purchaseComparer;
		private SellingTradeLotComparer _sellingComparer;
		private AutoPurchaseTradeLotComparer _autoPurchaseComparer;
		private TradeLotSortType _lastPurchaseSortType;
		private TradeLotSortType _lastSellingSortType;
		private TradeLotSortType _lastAutoPurchaseSortType;

		public TradeUIController() : base()
		{
			_purchaseComparer = new PurchaseTradeLotComparer();
			_sellingComparer = new SellingTradeLotComparer();
			_autoPurchaseComparer = new AutoPurchaseTradeLotComparer();
		}	//------------------------------------------------


		/// <summary>
		/// Calls the base class's Dealloc after its OnDisable, so that tear-down runs each time
		/// this component is disabled.
		/// </summary>
		public override void OnDisable()
		{
			base.OnDisable();
			base.Dealloc();
		}	//------------------------------------------------
	


		/// <summary>
		/// Moves the last active pop-up to another resource: offset goes to
		/// controller.NextResource, and the result is pushed with the current base as fresh
		/// AutoPurchasePopUpData into the pop-up's observer under that observer's own key. Returns
		/// silently when no pop-up is active or it has no BaseObserverBehaviour.
		/// </summary>
		public void updateAutoPurchasePopUp(int offset)
		{
			GameObject lastActivePopUp = PopUpController.Instance.getLastActivePopUp();

			if(null == lastActivePopUp)
			{
				return;
			}

			BaseObserverBehaviour observer = lastActivePopUp.GetComponent<BaseObserverBehaviour>();

			if(null == observer)
			{
				return;
			}

			observer.DataChanged(observer.Key, new AutoPurchasePopUpData(controller.NextResource(offset), controller.model.CurrentBase));
		}   //------------------------------------------------

		public void OnRefreshTradeClick()
		{
			controller.GetMarket();
		}   //------------------------------------------------

		/// <summary>
		/// Handles the "all" filter: clears every product's isSelected flag, skipping the loop when
		/// CurrentProducts is null but still firing the notification, then rebuilds all three lot
		/// lists across every configured entity type.
		/// </summary>
		public void OnChooseAllResourcesClick()
		{
			if(null != controller.model.CurrentProducts)
			{
				foreach(var product in controller.model.CurrentProducts)
				{
					product.isSelected = false;
				}
			}

			controller.model.CurrentProductsProperty.dataChanged();

			UpdateAllLotsLists();

			// Assigned only when off, so the setter and its change notification run only on a real
			// change.
			if(!controller.model.IsAllProductFilterEnabled)
			{
				controller.model.IsAllProductFilterEnabled = true;
			}
		}	//------------------------------------------------

		/// <summary>
		/// Marks as selected only the products whose type equals the chosen one. Unlike
		/// OnChooseAllResourcesClick, this method requires CurrentProducts to be non-null.
		/// </summary>
		public void OnSelectNewProduct(TradeProductInfo product)
		{
			if(controller.model.IsAllProductFilterEnabled)
			{
				controller.model.IsAllProductFilterEnabled = false;
			}

			foreach(var currItem in controller.model.CurrentProducts)
			{
				currItem.isSelected = false;
				if(currItem.type == product.type)
				{
					currItem.isSelected = true;
				}
			}

			controller.model.CurrentProductsProperty.dataChanged();

			// Capacity is recomputed only when the resource actually changes. The selectedResource
			// assignment must come first, because getMarketCapacityBySelectedResource reads the
			// new value; that setter also refreshes the sprite name and the localized name.
			if(controller.model.selectedResource != product.type)
			{
				controller.model.selectedResource = product.type;

				controller.model.CurrentMarket.MarketCapacity = controller.model.getMarketCapacityBySelectedResource();
			}


			// The controller rebuilds the lot lists even when the same product is picked again.
			controller.UpdateLotLists();
		}	//------------------------------------------------


		/// <summary>
		/// Replaces CurrentMarket's three lists with new lists built from its per-entity maps,
		/// keeping both local and global purchase lots, then notifies once. Any earlier sort order
		/// is lost, because the new lists replace the sorted ones.
		/// </summary>
		public void UpdateAllLotsLists()
		{
			controller.model.CurrentMarket.purchaseLots = GetAllPurchaseLots(true, true);
			controller.model.CurrentMarket.sellingLots = GetAllSellingLots();
			controller.model.CurrentMarket.autoLots = GetAllAutoLots();

			controller.model.CurrentMarketProperty.dataChanged ();
		}	//------------------------------------------------


		/// <summary>
		/// Concatenates the purchase lots for each entity type in lotConfigs.Keys, in the order the
		/// keys enumerate, then filters by locality. For example, includeLocal=false with
		/// includeGlobal=true keeps only lots whose IsLocal is false, and passing false for both
		/// yields an empty list.
		/// </summary>
		public List<PurchaseTradeLotInfo> GetAllPurchaseLots(bool includeLocal, bool includeGlobal)
		{
			List<PurchaseTradeLotInfo> res = new List<PurchaseTradeLotInfo>();

			foreach(EntityType type in controller.model.Config.lotConfigs.Keys)
			{
				res.AddRange(controller.GetLotsListByEntity<PurchaseTradeLotInfo>(controller.model.CurrentMarket.purchaseLotsMap, type));
			}

			// Walks backwards so that RemoveAt never shifts entries not yet checked.
			for (int i = res.Count - 1; i >= 0; i--) 
			{
				if( (!includeLocal && res[i].IsLocal) || (!includeGlobal && !res[i].IsLocal))
				{
					res.RemoveAt(i);
				}
			}

			return res;

		}	//-----------------------------------------------

		/// <summary>
		/// Uses the same per-type concatenation as GetAllPurchaseLots, over sellingLotsMap, with no
		/// locality filter.
		/// </summary>
		public List<SellingTradeLotInfo> GetAllSellingLots()
		{
			List<SellingTradeLotInfo> res = new List<SellingTradeLotInfo>();
			
			foreach(EntityType type in controller.model.Config.lotConfigs.Keys)
			{
				res.AddRange(controller.GetLotsListByEntity<SellingTradeLotInfo>(controller.model.CurrentMarket.sellingLotsMap, type));
			}

			return res;
		}	//------------------------------------------------


		public List<AutoTradeLotInfo> GetAllAutoLots()
		{
			List<AutoTradeLotInfo> res = new List<AutoTradeLotInfo>();
			
			foreach(EntityType type in controller.model.Config.lotConfigs.Keys)
			{
				res.AddRange(controller.GetLotsListByEntity<AutoTradeLotInfo>(controller.model.CurrentMarket.autoLotsMap, type));
			}

			return res;
		}	//------------------------------------------------

		public void OnMakePurchaseClick(PurchaseTradeLotInfo lot)
		{
			MakePurchasePopUpObserver.Show(new PurchasePopUpData(lot));
		}	//------------------------------------------------

		/// <summary>
		/// Once SellingSlotsCount reaches InitialLotsLimit (for example 5 of 5), shows a premium
		/// offer for more selling slots instead of the sale pop-up. With no current base the limit
		/// reads 0, so the offer always appears.
		/// </summary>
		public void OnAddSellingLotClick()
		{
			if( controller.model.SellingSlotsCount >= controller.model.InitialLotsLimit )
			{
				string message = AstroLordsLocalization.getValue("OORT_TRADE_SELLING_SLOTS_OVERLIMIT");
				PremiumServicesView.ShowBuyServiceProposition( message, PremiumServicesConfig.SellingSlotsLimitName, OnSlotsLimitIncreased );

			}
			else
			{
				MakeSalePopUpObserver.Show(new SalePopUpData( controller.model.selectedResource, controller.model.CurrentBase ));
			}
		}	//------------------------------------------------

		/// <summary>
		/// Callback for the selling-slot offer: on confirm it requests the whole market again so
		/// the new limit shows; declining does nothing.
		/// </summary>
		private void OnSlotsLimitIncreased(bool confirmed)
		{
			if(!confirmed)
			{
				return;
			}

			controller.GetMarket();
		}	//------------------------------------------------

		/// <summary>
		/// Uses a strict less-than against AutoSlotsLimit, so at or above the limit the
		/// auto-purchase slot offer opens instead.
		/// </summary>
		public void OnAddAutoPurchaseLotClick()
		{
			if( controller.model.AutoSlotsCount < controller.model.AutoSlotsLimit )
			{
				MakeAutoPurchasePopUpObserver.Show(new AutoPurchasePopUpData( controller.model.selectedResource, controller.model.CurrentBase ));
			}
			else
			{
				OnBuyAutoPurchasePremiumClick();
			}
		}	//------------------------------------------------

		public void OnConfirmationDeclined(AcceptPopUpData data)
		{
			PopUpController.Instance.closePopup();
		}	//------------------------------------------------


		public void OnBuyAutoPurchasePremiumClick()
		{
			PremiumServicesView.ShowBuyServiceProposition( AstroLordsLocalization.getValue("OORT_TRADE_AUTOPURCHASE_OVERLIMIT_LABEL"),
			                                              PremiumServicesConfig.AutoPurchaseSlotsServiceName, OnBuySlotConfirmed );

		}	//------------------------------------------------

		public void OnBuyPremiumAccountClick()
		{
			PremiumServicesView.ShowBuyPremiumAccountProposition( AstroLordsLocalization.getValue("OORT_TRADE_AUTOPURCHASE_BUY_PREMIUM"), OnPremiumAccountBuyConfirmed );
		}	//------------------------------------------------

		/// <summary>
		/// Re-queries the auto-purchase slot count only when the player confirmed.
		/// OnPremiumAccountBuyConfirmed below does the same.
		/// </summary>
		private void OnBuySlotConfirmed( bool confirmed )
		{
			if(!confirmed)
			{
				return;
			}
			controller.UpdateAutoPurchaseSlotsCount();
		}	//------------------------------------------------

		private void OnPremiumAccountBuyConfirmed( bool confirmed )
		{
			if(!confirmed)
			{
				return;
			}
			controller.UpdateAutoPurchaseSlotsCount();
		}	//------------------------------------------------

		public void OnPremiumNoClick()
		{
			PopUpController.Instance.closePopup();
		}	//------------------------------------------------

		public void OnPremiumAccepted()
		{
			PopUpController.Instance.closePopup();
			Debug.LogError("TradeUIController.OnPremiumAccepted");
		}	//------------------------------------------------

		/// <summary>
		/// Checks the current base's Deuterium stock against premiumData.price before asking for a
		/// higher slot limit. For example, 40 Deuterium against a price of 50 shows the alert and
		/// leaves the pop-up open, while 50 or more closes it and requests the increase.
		/// </summary>
		public void OnPremiumYesClick(PremiumAutobuySlotPopUpData premiumData)
		{
			IReadonlyBaseModel baseModel = PlayerModel.CurrPlayer.GetBaseModel(controller.model.CurrentBase.id);

			if(baseModel.EntitiesCountOnBase(EntityType.Deuterium) < premiumData.price)
			{
				PopUpController.Instance.showAlertWithMessageKey(AppGlobalConstants.ErrorCodes.NotEnoughDeuterium, new object[0]);
				return;
			}

			PopUpController.Instance.closePopup();
			controller.IncreaseAutoPurchaseSlotLimit();
		}	//------------------------------------------------

		/// <summary>
		/// Resolves the name to an id through the current player, then follows the id overload.
		/// </summary>
		public void SelectBase(string baseName)
		{
			long baseId = PlayerModel.CurrPlayer.GetBaseIdByName(baseName);
			SelectBase(baseId);
		}	//------------------------------------------------

		/// <summary>
		/// Runs when the bases list selection changes, and maps SelectedBaseInd back to a base id.
		/// </summary>
		public void onBasesListChangeSelection()
		{
			long baseId = PlayerModel.CurrPlayer.GetBaseIdByIndex(controller.SelectedBaseInd);
			SelectBase(baseId);
		}	//------------------------------------------------

		/// <summary>
		/// Keeps SelectedBaseInd in step with the chosen base, writing it only when it differs,
		/// then hands an ExtendedBaseInfo built from the base model to the controller.
		/// </summary>
		public void SelectBase(long baseId)
		{
			IReadonlyBaseModel baseModel = PlayerModel.CurrPlayer.GetBaseModel(baseId);

			if(baseModel.Index != controller.SelectedBaseInd)
			{
				controller.SelectedBaseInd = baseModel.Index;
			}

			ExtendedBaseInfo baseInfo = new ExtendedBaseInfo(baseModel);
			onSelectData(baseInfo);
		}	//------------------------------------------------

		/// <summary>
		/// Defers controller.selectBase to the next frame. The data is cast with as, so anything
		/// other than an ExtendedBaseInfo arrives there as null.
		/// </summary>
		private void onSelectData(object data)
		{
			MonoBehaviourInstance.ExecuteAtNextFrame(() =>
			{
				controller.selectBase(data as ExtendedBaseInfo);
			});
		}	//------------------------------------------------

		public void OnSortPurchaseByCountClick(GameObject gameObject)
		{
			ProcessSorting( TradeLotSortType.ByCount, _purchaseComparer, controller.model.CurrentMarket.purchaseLots );
		}	//------------------------------------------------		
		
		public void OnSortPurchaseByPricePerUnitClick()
		{
			ProcessSorting( TradeLotSortType.ByPricePerUnit, _purchaseComparer, controller.model.CurrentMarket.purchaseLots );
		}	//------------------------------------------------		

		public void OnSortPurchaseByPriceClick()
		{
			ProcessSorting( TradeLotSortType.ByPrice, _purchaseComparer, controller.model.CurrentMarket.purchaseLots );
		}	//------------------------------------------------		

		public void OnSortBySellerClick()
		{
			ProcessSorting( TradeLotSortType.BySeller, _purchaseComparer, controller.model.CurrentMarket.purchaseLots );
		}	//------------------------------------------------			
		
		public void OnSortByAvailiabilityClick()
		{
			ProcessSorting( TradeLotSortType.ByAvailiability, _purchaseComparer, controller.model.CurrentMarket.purchaseLots );
		}	//------------------------------------------------

		public void OnSortSellingByCountClick()
		{
			ProcessSorting( TradeLotSortType.ByCount, _sellingComparer, controller.model.CurrentMarket.sellingLots );
		}	//------------------------------------------------		
		
		public void OnSortSellingByPricePerUnitClick()
		{
			ProcessSorting( TradeLotSortType.ByPricePerUnit, _sellingComparer, controller.model.CurrentMarket.sellingLots );
		}	//------------------------------------------------		
		
		public void OnSortSellingByPriceClick()
		{
			ProcessSorting( TradeLotSortType.ByPrice, _sellingComparer, controller.model.CurrentMarket.sellingLots );
		}	//------------------------------------------------	

		public void OnSortByLastBuyerClick()
		{
			ProcessSorting( TradeLotSortType.ByLastSeller, _sellingComparer, controller.model.CurrentMarket.sellingLots );
		}	//------------------------------------------------		

		public void OnSortByDesiredCountClick()
		{
			ProcessSorting( TradeLotSortType.ByDesiredCount, _autoPurchaseComparer, controller.model.CurrentMarket.autoLots );
		}	//------------------------------------------------		
		
		public void OnSortByPurchasedClick()
		{
			ProcessSorting( TradeLotSortType.ByPurchased, _autoPurchaseComparer, controller.model.CurrentMarket.autoLots );
		}	//------------------------------------------------		
		
		public void OnSortAutoByPricePerUnitClick()
		{
			ProcessSorting( TradeLotSortType.ByPricePerUnit, _autoPurchaseComparer, controller.model.CurrentMarket.autoLots );
		}	//------------------------------------------------		
		
		public void OnSortByLastSellerClick()
		{
			ProcessSorting( TradeLotSortType.ByLastBuyer, _autoPurchaseComparer, controller.model.CurrentMarket.autoLots );
		}	//------------------------------------------------		
		
		/// <summary>
		/// Sets the comparer's mode, sorts the list in place, then fires CurrentMarketProperty so
		/// views redraw. List.Sort is not stable, so lots that compare equal may swap between
		/// clicks. The list must be one held by CurrentMarket for the new order to show.
		/// </summary>
		private void ProcessSorting<T>( TradeLotSortType type, BaseTradeLotComparer<T> comparer, List<T> unsortedList ) where T : BaseTradeLotInfo 
		{
			comparer.SortingType = type;
			
			unsortedList.Sort( comparer );
			
			controller.model.CurrentMarketProperty.dataChanged ();	
		}	//------------------------------------------------

		private void onExtraLotIncreaseSuccess()
		{
			OnAddSellingLotClick();
		}	//------------------------------------------------
	}	//------------------------------------------------
}
