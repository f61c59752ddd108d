/*
 * Extends TradeModel so that every overridden property writes through to the base and then calls
 * Binding.dataModelChanged with this model and a literal matching the property's name,
 * capitalisation included. The literal is not derived from the property, so renaming one leaves
 * its reported name as written. Getters only return base values, no setter compares old and new
 * values, and none calls Binding.setParentReference.
 */
using System;
using System.Collections.Generic;

namespace BindingDynamicAssembly
{
	[Serializable]
	public class BindingTradeModel : TradeModel
	{
		public BindingTradeModel () : base()
		{
		}

		/// <summary>
		/// The market object is stored as given; changes made inside it are not reported by this
		/// setter.
		/// </summary>
		public override global::AstroLords.Domain.OortCloud.MarketData CurrentMarket
		{
			get {
				return base.CurrentMarket;
			}
			set {
				base.CurrentMarket = value;
				Binding.dataModelChanged (this, "CurrentMarket");
			}
		}
		/// <summary>
		/// Only assigning a new list notifies; adding or removing bases through the getter's list
		/// raises nothing.
		/// </summary>
		public override List<global::AstroLords.Domain.Base.ExtendedBaseInfo> PlayerBases
		{
			get {
				return base.PlayerBases;
			}
			set {
				base.PlayerBases = value;
				Binding.dataModelChanged (this, "PlayerBases");
			}
		}
		/// <summary>
		/// Stored and reported apart from PlayerBases; this setter does not check that the base is
		/// in that list.
		/// </summary>
		public override global::AstroLords.Domain.Base.ExtendedBaseInfo CurrentBase
		{
			get {
				return base.CurrentBase;
			}
			set {
				base.CurrentBase = value;
				Binding.dataModelChanged (this, "CurrentBase");
			}
		}
		/// <summary>
		/// InitialLotsLimit and AvailiableExtraLots are separate values, each reported only when
		/// assigned itself, and nothing here sums them.
		/// </summary>
		public override int InitialLotsLimit
		{
			get {
				return base.InitialLotsLimit;
			}
			set {
				base.InitialLotsLimit = value;
				Binding.dataModelChanged (this, "InitialLotsLimit");
			}
		}
		public override int AvailiableExtraLots
		{
			get {
				return base.AvailiableExtraLots;
			}
			set {
				base.AvailiableExtraLots = value;
				Binding.dataModelChanged (this, "AvailiableExtraLots");
			}
		}
		public override int AutoSlotsLimit
		{
			get {
				return base.AutoSlotsLimit;
			}
			set {
				base.AutoSlotsLimit = value;
				Binding.dataModelChanged (this, "AutoSlotsLimit");
			}
		}
		/// <summary>
		/// Count and limit are separate properties; this setter neither compares AutoSlotsCount
		/// with AutoSlotsLimit nor reports the limit.
		/// </summary>
		public override int AutoSlotsCount
		{
			get {
				return base.AutoSlotsCount;
			}
			set {
				base.AutoSlotsCount = value;
				Binding.dataModelChanged (this, "AutoSlotsCount");
			}
		}
		public override int SellingSlotsCount
		{
			get {
				return base.SellingSlotsCount;
			}
			set {
				base.SellingSlotsCount = value;
				Binding.dataModelChanged (this, "SellingSlotsCount");
			}
		}
		/// <summary>
		/// Local and global lot counts are reported separately, so updating both takes two
		/// assignments and raises two notifications.
		/// </summary>
		public override int LocalMarketLotsCount
		{
			get {
				return base.LocalMarketLotsCount;
			}
			set {
				base.LocalMarketLotsCount = value;
				Binding.dataModelChanged (this, "LocalMarketLotsCount");
			}
		}
		public override int GlobalMarketLotsCount
		{
			get {
				return base.GlobalMarketLotsCount;
			}
			set {
				base.GlobalMarketLotsCount = value;
				Binding.dataModelChanged (this, "GlobalMarketLotsCount");
			}
		}
		public override global::AstroLords.Domain.MarketConfig Config
		{
			get {
				return base.Config;
			}
			set {
				base.Config = value;
				Binding.dataModelChanged (this, "Config");
			}
		}
		/// <summary>
		/// Replacing the product list notifies; edits through the list returned by the getter do
		/// not.
		/// </summary>
		public override List<global::AstroLords.UI.Oort.TradeProductInfo> CurrentProducts
		{
			get {
				return base.CurrentProducts;
			}
			set {
				base.CurrentProducts = value;
				Binding.dataModelChanged (this, "CurrentProducts");
			}
		}
		/// <summary>
		/// Reports only "selectedResource"; the sprite name and localized name below are separate
		/// properties, each reported only when assigned itself.
		/// </summary>
		public override EntityType selectedResource
		{
			get {
				return base.selectedResource;
			}
			set {
				base.selectedResource = value;
				Binding.dataModelChanged (this, "selectedResource");
			}
		}
		public override string selectedResourceSpriteName
		{
			get {
				return base.selectedResourceSpriteName;
			}
			set {
				base.selectedResourceSpriteName = value;
				Binding.dataModelChanged (this, "selectedResourceSpriteName");
			}
		}
		public override string selectedResourceLocalizedName
		{
			get {
				return base.selectedResourceLocalizedName;
			}
			set {
				base.selectedResourceLocalizedName = value;
				Binding.dataModelChanged (this, "selectedResourceLocalizedName");
			}
		}
		/// <summary>
		/// Kept apart from CurrentBase, so changing the base does not report a sprite change from
		/// this class.
		/// </summary>
		public override string currentBaseSpriteName
		{
			get {
				return base.currentBaseSpriteName;
			}
			set {
				base.currentBaseSpriteName = value;
				Binding.dataModelChanged (this, "currentBaseSpriteName");
			}
		}
		/// <summary>
		/// Assigning the same flag again still notifies, since the setter does not compare.
		/// </summary>
		public override bool IsAllProductFilterEnabled
		{
			get {
				return base.IsAllProductFilterEnabled;
			}
			set {
				base.IsAllProductFilterEnabled = value;
				Binding.dataModelChanged (this, "IsAllProductFilterEnabled");
			}
		}
	}
}
