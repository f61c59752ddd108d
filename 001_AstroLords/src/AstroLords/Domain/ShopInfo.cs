/*
 * Keeps the shop's lots in six lists: one permanent and one dynamic list for each of the basic,
 * unique and improve categories. ApplyCommandData clears all six and refills them from the basics,
 * unique and improves arrays of the shop payload. The public ApplySectorData overload refreshes a
 * single category. Both paths map a category to its pair of lists through GetCategoryArrays, then
 * sort each sector's lots into the permanent or dynamic list.
 */
using AstroLords.Shop;
using System.Collections;
using System.Collections.Generic;
using Astrolords.Datatypes;

namespace AstroLords.Domain{
	public class ShopInfo : AstroLords.Commands.ICommandAdapter
	{
		public List<ShopLotInfo> basicsPermanent;
		public List<ShopLotInfo> basicsDynamic;
		public List<ShopLotInfo> uniquePermanent;
		public List<ShopLotInfo> uniqueDynamic;
		public List<ShopLotInfo> improvesPermanent;
		public List<ShopLotInfo> improvesDynamic;

		public ShopInfo(){
			basicsPermanent = new List<ShopLotInfo>();
			basicsDynamic = new List<ShopLotInfo>();
			uniquePermanent = new List<ShopLotInfo>();
			uniqueDynamic = new List<ShopLotInfo>();
			improvesPermanent = new List<ShopLotInfo>();
			improvesDynamic = new List<ShopLotInfo>();
		}

		public void ApplyCommandData(CommandData data){
			basicsPermanent.Clear();
			basicsDynamic.Clear();
			uniquePermanent.Clear();
			uniqueDynamic.Clear();
			improvesPermanent.Clear();
			improvesDynamic.Clear();
			// The three category arrays are expected inside a nested shop map.
			CommandData mydata = data.GetCommandData("shop");
			List<ShopLotInfo> perm, dyn;

			GetCategoryArrays(AstroLords.Shop.ProductCategory.BASIC, out perm, out dyn);
			ApplySectorData(mydata.GetArray("basics"), perm, dyn);

			GetCategoryArrays(AstroLords.Shop.ProductCategory.UNIQUE, out perm, out dyn);
			ApplySectorData(mydata.GetArray("unique"), perm, dyn);

			GetCategoryArrays(AstroLords.Shop.ProductCategory.IMPROVE, out perm, out dyn);
			ApplySectorData(mydata.GetArray("improves"), perm, dyn);
		}

		private void GetCategoryArrays(AstroLords.Shop.ProductCategory categories, out List<ShopLotInfo> permanent, out List<ShopLotInfo> dynamic){
			switch(categories) {
			case AstroLords.Shop.ProductCategory.BASIC:
			// Any category value not listed here falls through to the basic lists.
			default:
				permanent = basicsPermanent;
				dynamic = basicsDynamic;
				break;
			case AstroLords.Shop.ProductCategory.UNIQUE:
				permanent = uniquePermanent;
				dynamic = uniqueDynamic;
				break;
			case AstroLords.Shop.ProductCategory.IMPROVE:
				permanent = improvesPermanent;
				dynamic = improvesDynamic;
				break;
			}
		}

    	public void ApplySectorData(ArrayList lotsSectorData, ProductCategory category){
			List<ShopLotInfo> permanent, dynamic;
			GetCategoryArrays(category, out permanent, out dynamic);
			// Only this category's lists are cleared, so the other categories keep their lots.
			permanent.Clear();
			dynamic.Clear();
    		ApplySectorData(lotsSectorData, permanent, dynamic);
		}
		
		private void ApplySectorData(ArrayList lotsSectorData, List<ShopLotInfo> permanent, List<ShopLotInfo> dynamic){
    		// Lots are appended rather than replaced, which is why both callers clear the lists
    		// first.
    		foreach(CommandData sect in lotsSectorData){
    			// A sector value of 1 marks the permanent sector; any other value is treated as
    			// dynamic.
    			ShopSector sector = (sect.GetInt("sector") == 1) ? ShopSector.PERMANENT : ShopSector.DYNAMIC;
    			ArrayList lotscommand = sect.GetArray("lots");
    			List<ShopLotInfo> lots = ((int)sector == (int)ShopSector.PERMANENT) ? permanent : dynamic;
    			foreach(CommandData lot in lotscommand){
    				lots.Add(new ShopLotInfo(lot));
    			}
    		}
    	}
    }
}
