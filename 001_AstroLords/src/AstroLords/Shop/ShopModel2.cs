/*
 * Holds the current shop assortment as six lot lists, a permanent one and a dynamic one for each
 * of the BASIC, UNIQUE and IMPROVE categories, and notifies observers after each change. The
 * controller drives it through the explicit IShopModelControllable methods. A full update destroys
 * and rebuilds all six lists, a sector update rebuilds one category, and a purchase removes one
 * lot. Readers use GetLots, GetLotById and LastUpdateTime.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using Astrolords.Datatypes;
using UnityEngine;
using AstroLords.Observers;
using Assets.Scripts.AstroLords.Config;

namespace AstroLords.Shop
{
    public class ShopModel2 : Observable, IShopModelControllable
    {
        public List<ShopLot> basicsPermanent;
        public List<ShopLot> basicsDynamic;

        public List<ShopLot> uniquePermanent;
        public List<ShopLot> uniqueDynamic;

        public List<ShopLot> improvesPermanent;
        public List<ShopLot> improvesDynamic;

        private static ShopModel2 _instance = null;

        /// <summary>
        /// Time of the last full assortment update; the controller compares it with
        /// AppGlobalVariables.ServerTick and AssortmentUpdateInterval to decide when to refresh.
        /// </summary>
        private long _lastUpdateTime;

        public ShopModel2()
            : base()
        {
            basicsPermanent = new List<ShopLot>();
            basicsDynamic = new List<ShopLot>();

            uniquePermanent = new List<ShopLot>();
            uniqueDynamic = new List<ShopLot>();

            improvesPermanent = new List<ShopLot>();
            improvesDynamic = new List<ShopLot>();
        }

        /// <summary>
        /// Every old lot is destroyed before the lists are cleared, so no lot from the previous
        /// assortment stays in any list. The new data is read from the "shop" block's basics,
        /// unique and improves arrays.
        /// </summary>
        void IShopModelControllable.UpdateAllFromCommandData(CommandData data)
        {
            foreach (var lot in basicsPermanent)
                lot.Destroy();
            foreach (var lot in basicsDynamic)
                lot.Destroy();
            foreach (var lot in uniquePermanent)
                lot.Destroy();
            foreach (var lot in uniqueDynamic)
                lot.Destroy();
            foreach (var lot in improvesPermanent)
                lot.Destroy();
            foreach (var lot in improvesDynamic)
                lot.Destroy();
		    basicsPermanent.Clear();
		    basicsDynamic.Clear();
		    uniquePermanent.Clear();
		    uniqueDynamic.Clear();
		    improvesPermanent.Clear();
		    improvesDynamic.Clear();

		    CommandData cmdData = data.GetCommandData("shop");

            List<ShopLot> permanentLotsArr, dynamicLotsArr;
            GetCategoryArrays(ProductCategory.BASIC, out permanentLotsArr, out dynamicLotsArr);
            ApplySectorData(cmdData.GetArray("basics"), permanentLotsArr, dynamicLotsArr);

            GetCategoryArrays(ProductCategory.UNIQUE, out permanentLotsArr, out dynamicLotsArr);
            ApplySectorData(cmdData.GetArray("unique"), permanentLotsArr, dynamicLotsArr);

            GetCategoryArrays(ProductCategory.IMPROVE, out permanentLotsArr, out dynamicLotsArr);
            ApplySectorData(cmdData.GetArray("improves"), permanentLotsArr, dynamicLotsArr);

		    // Without a server timestamp the current server tick is used, so the next interval
		    // refresh falls due one full interval from now.
		    if (cmdData.ContainsKey("lastUpdateTime"))
		    {
		        _lastUpdateTime = cmdData.GetLong("lastUpdateTime");
            }
            else
		    {
		        _lastUpdateTime = AppGlobalVariables.ServerTick;
		    }

            NotifyObservers();
        }

        /// <summary>
        /// Only the category named in "productCategory" is rebuilt from "updated"; the other
        /// categories keep their lots and LastUpdateTime is left unchanged.
        /// </summary>
        void IShopModelControllable.UpdateFromGetStoreSector(CommandData data)
        {
            ProductCategory categories = (ProductCategory)Enum.Parse(typeof(ProductCategory), data.GetString("productCategory"));
            ArrayList lotsData = data.GetArray("updated");

            ApplySectorData(lotsData, categories);

            NotifyObservers();
        }

        /// <summary>
        /// Removes the lot by reference from whichever list holds it; comparing the total count
        /// before and after shows whether any list held it. Observers are notified either way.
        /// </summary>
        void IShopModelControllable.BuyItem(ShopLot lot)
        {
            var itemsCountBefore = basicsPermanent.Count + basicsDynamic.Count + uniquePermanent.Count + uniqueDynamic.Count + improvesPermanent.Count + improvesDynamic.Count;

            basicsPermanent.Remove(lot);
            basicsDynamic.Remove(lot);
            uniquePermanent.Remove(lot);
            uniqueDynamic.Remove(lot);
            improvesPermanent.Remove(lot);
            improvesDynamic.Remove(lot);

            var itemsCountAfter = basicsPermanent.Count + basicsDynamic.Count + uniquePermanent.Count + uniqueDynamic.Count + improvesPermanent.Count + improvesDynamic.Count;
            if (itemsCountBefore == itemsCountAfter)
                Debug.LogError("Lot doesnt exist");
            NotifyObservers();
        }

        public static ShopModel2 Instance
        {
            get
            {
                if (_instance == null)
                    _instance = new ShopModel2();
                return _instance;
            }
        }

        public long LastUpdateTime
        {
            get
            {
                return _lastUpdateTime;
            }
        }

        /// <summary>
        /// Any category other than BASIC and UNIQUE maps to the improve lists here, while
        /// GetCategoryArrays maps an unlisted category to the basic lists.
        /// </summary>
        public List<ShopLot> GetLots(ProductCategory category, bool permanentLots)
        {
            switch (category)
            {
                case ProductCategory.BASIC:
                    return permanentLots ? basicsPermanent : basicsDynamic;
                case ProductCategory.UNIQUE:
                    return permanentLots ? uniquePermanent : uniqueDynamic;
                default:
                    return permanentLots ? improvesPermanent : improvesDynamic;
            }
        }

        /// <summary>
        /// Linear search over the six lists in a fixed order; the first lot with a matching id
        /// wins, and null comes back when no list holds the id.
        /// </summary>
        public ShopLot GetLotById(int id)
        {
            foreach (var item in basicsPermanent)
            {
                if (item.Id == id)
                    return item;
            }
            foreach (var item in basicsDynamic)
            {
                if (item.Id == id)
                    return item;
            }
            foreach (var item in uniquePermanent)
            {
                if (item.Id == id)
                    return item;
            }
            foreach (var item in uniqueDynamic)
            {
                if (item.Id == id)
                    return item;
            }
            foreach (var item in improvesPermanent)
            {
                if (item.Id == id)
                    return item;
            }
            foreach (var item in improvesDynamic)
            {
                if (item.Id == id)
                    return item;
            }

            return null;
        }

        private void GetCategoryArrays(ProductCategory categories, out List<ShopLot> permanent, out List<ShopLot> dynamic)
        {
            switch (categories)
            {
                case ProductCategory.BASIC:
                default:
                    permanent = basicsPermanent;
                    dynamic = basicsDynamic;
                    break;
                case ProductCategory.UNIQUE:
                    permanent = uniquePermanent;
                    dynamic = uniqueDynamic;
                    break;
                case ProductCategory.IMPROVE:
                    permanent = improvesPermanent;
                    dynamic = improvesDynamic;
                    break;
            }
        }

        /// <summary>
        /// Destroys and clears both lists of one category before refilling them, so only that
        /// category's contents change.
        /// </summary>
        private void ApplySectorData(ArrayList lotsSectorData, ProductCategory category)
        {
            List<ShopLot> permanentLotsArr, dynamicLotsArr;
            GetCategoryArrays(category, out permanentLotsArr, out dynamicLotsArr);

            foreach (var lot in permanentLotsArr)
                lot.Destroy();
            foreach (var lot in dynamicLotsArr)
                lot.Destroy();
            permanentLotsArr.Clear();
            dynamicLotsArr.Clear();

            ApplySectorData(lotsSectorData, permanentLotsArr, dynamicLotsArr);
        }

        /// <summary>
        /// Only appends, so callers clear the lists first. Each entry picks its list by "sector":
        /// {sector: 1, lots: [a, b]} adds two lots to permanent, and any other sector value adds
        /// them to dynamic.
        /// </summary>
        private void ApplySectorData(ArrayList lotsSectorData, List<ShopLot> permanent, List<ShopLot> dynamic)
        {
            foreach (CommandData data in lotsSectorData)
            {
                ShopSector sector = data.GetInt("sector") == 1 ? ShopSector.PERMANENT : ShopSector.DYNAMIC;

                var lotsArr = data.GetArray("lots");

                List<ShopLot> lotsContainer = sector == ShopSector.PERMANENT ? permanent : dynamic;

                foreach (CommandData lotCmdData in lotsArr)
                {
                    var lot = ShopLot.Create(lotCmdData, false, true);
                    lotsContainer.Add(lot);
                }
            }
        }
    }
}
