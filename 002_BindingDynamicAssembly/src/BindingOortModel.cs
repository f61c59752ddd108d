/*
 * Extends OortModel so that each overridden property writes through to the base and then calls
 * Binding.dataModelChanged with this model and the property's name. Getters return the base value
 * unchanged. No setter here calls Binding.setParentReference, so objects assigned to currentRadar,
 * selectedSector or currentBase get no link back to this model from this class.
 */
using System;
using System.Collections.Generic;

namespace BindingDynamicAssembly
{
	[Serializable]
	public class BindingOortModel : OortModel
	{
		public BindingOortModel () : base()
		{
		}

		/// <summary>
		/// Assigning the filter flag notifies once; allBasesWithMySpies is not reported from this
		/// setter.
		/// </summary>
		public override global::AstroLords.UI.FilterOortBasesFlags filterFlag
		{
			get {
				return base.filterFlag;
			}
			set {
				base.filterFlag = value;
				Binding.dataModelChanged (this, "filterFlag");
			}
		}
		/// <summary>
		/// Only replacing the list notifies; edits made through the list returned by the getter
		/// raise nothing.
		/// </summary>
		public override List<global::AstroLords.Domain.Diplomacy.DiplomacyBaseInfo> allBasesWithMySpies
		{
			get {
				return base.allBasesWithMySpies;
			}
			set {
				base.allBasesWithMySpies = value;
				Binding.dataModelChanged (this, "allBasesWithMySpies");
			}
		}
		public override global::AstroLords.Domain.OortCloud.RadarInfo currentRadar
		{
			get {
				return base.currentRadar;
			}
			set {
				base.currentRadar = value;
				Binding.dataModelChanged (this, "currentRadar");
			}
		}
		/// <summary>
		/// Stored and reported apart from currentRadar, so changing the radar does not report a
		/// sector change from here.
		/// </summary>
		public override global::AstroLords.Domain.OortCloud.RadarSectorInfo selectedSector
		{
			get {
				return base.selectedSector;
			}
			set {
				base.selectedSector = value;
				Binding.dataModelChanged (this, "selectedSector");
			}
		}
		/// <summary>
		/// Typed as DiplomacyBaseInfo, unlike TradeModel's CurrentBase, which holds an
		/// ExtendedBaseInfo.
		/// </summary>
		public override global::AstroLords.Domain.Diplomacy.DiplomacyBaseInfo currentBase
		{
			get {
				return base.currentBase;
			}
			set {
				base.currentBase = value;
				Binding.dataModelChanged (this, "currentBase");
			}
		}
	}
}
