/*
 * Extends AuctionModel so that assigning lots, lotInfo or lotBidInfo stores the value through the
 * base and then calls Binding.dataModelChanged with this model and the property's name. Getters
 * only return the base value.
 */
using System;
using System.Collections.Generic;

namespace BindingDynamicAssembly
{
	[Serializable]
	public class BindingAuctionModel : AuctionModel
	{
		public BindingAuctionModel () : base()
		{
		}

		public override List<global::AstroLords.Domain.Auction.LotInfo> lots
		{
			get {
				return base.lots;
			}
			// Only assigning a new list notifies; adding to or removing from the list returned by
			// the getter makes no Binding call.
			set {
				base.lots = value;
				Binding.dataModelChanged (this, "lots");
			}
		}
		public override global::AstroLords.Domain.Auction.LotInfo lotInfo
		{
			get {
				return base.lotInfo;
			}
			set {
				base.lotInfo = value;
				Binding.dataModelChanged (this, "lotInfo");
			}
		}
		public override global::AstroLords.Domain.Auction.LotBidInfo lotBidInfo
		{
			get {
				return base.lotBidInfo;
			}
			set {
				base.lotBidInfo = value;
				Binding.dataModelChanged (this, "lotBidInfo");
			}
		}
	}
}
