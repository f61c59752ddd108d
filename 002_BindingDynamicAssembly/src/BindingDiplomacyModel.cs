/*
 * Extends DiplomacyModel so that every overridden property writes through to the base and then
 * calls Binding.dataModelChanged with this model and the property's name as a string literal.
 * Getters only return the base value, and the class holds no state of its own. Unlike the
 * scienceStore setter in the science model, no setter here calls Binding.setParentReference on the
 * assigned object.
 */
using System;
using System.Collections.Generic;

namespace BindingDynamicAssembly
{
	[Serializable]
	public class BindingDiplomacyModel : DiplomacyModel
	{
		public BindingDiplomacyModel () : base()
		{
		}

		/// <summary>
		/// The config object is stored as given; later changes inside it are not reported from this
		/// setter.
		/// </summary>
		public override global::AstroLords.Domain.DiplomacyConfig config
		{
			get {
				return base.config;
			}
			set {
				base.config = value;
				Binding.dataModelChanged (this, "config");
			}
		}
		public override MissionsStatistics statistics
		{
			get {
				return base.statistics;
			}
			set {
				base.statistics = value;
				Binding.dataModelChanged (this, "statistics");
			}
		}
		/// <summary>
		/// The setter does not compare values, so assigning the current spy count still raises a
		/// notification.
		/// </summary>
		public override int spies
		{
			get {
				return base.spies;
			}
			set {
				base.spies = value;
				Binding.dataModelChanged (this, "spies");
			}
		}
		/// <summary>
		/// Replacing the list is what notifies; changing items in the list returned by the getter
		/// goes through the base list without any call to Binding.
		/// </summary>
		public override List<global::AstroLords.Domain.Diplomacy.AgressionInfo> agressions
		{
			get {
				return base.agressions;
			}
			set {
				base.agressions = value;
				Binding.dataModelChanged (this, "agressions");
			}
		}
		public override List<global::AstroLords.Domain.Diplomacy.WarInfo> wars
		{
			get {
				return base.wars;
			}
			set {
				base.wars = value;
				Binding.dataModelChanged (this, "wars");
			}
		}
		public override List<global::AstroLords.Domain.Diplomacy.UnionInfo> unions
		{
			get {
				return base.unions;
			}
			set {
				base.unions = value;
				Binding.dataModelChanged (this, "unions");
			}
		}
		public override List<global::AstroLords.Domain.Diplomacy.UnionOfferInfo> unionOffers
		{
			get {
				return base.unionOffers;
			}
			set {
				base.unionOffers = value;
				Binding.dataModelChanged (this, "unionOffers");
			}
		}
		public override List<global::AstroLords.Domain.Base.ExtendedBaseInfo> bases
		{
			get {
				return base.bases;
			}
			set {
				base.bases = value;
				Binding.dataModelChanged (this, "bases");
			}
		}
		/// <summary>
		/// Shares WarInfo with wars but is stored and reported separately, so assigning one list
		/// never reports the other.
		/// </summary>
		public override List<global::AstroLords.Domain.Diplomacy.WarInfo> conflicts
		{
			get {
				return base.conflicts;
			}
			set {
				base.conflicts = value;
				Binding.dataModelChanged (this, "conflicts");
			}
		}
		/// <summary>
		/// Reports only "warSlotsLimit"; warSlotsLimitByScience and warSlotsLimitBonus are separate
		/// properties, each reported only when assigned itself.
		/// </summary>
		public override int warSlotsLimit
		{
			get {
				return base.warSlotsLimit;
			}
			set {
				base.warSlotsLimit = value;
				Binding.dataModelChanged (this, "warSlotsLimit");
			}
		}
		public override int warSlotsLimitByScience
		{
			get {
				return base.warSlotsLimitByScience;
			}
			set {
				base.warSlotsLimitByScience = value;
				Binding.dataModelChanged (this, "warSlotsLimitByScience");
			}
		}
		/// <summary>
		/// A string, unlike the int limits around it, stored and reported in the same way.
		/// </summary>
		public override string warSlotsLimitBonus
		{
			get {
				return base.warSlotsLimitBonus;
			}
			set {
				base.warSlotsLimitBonus = value;
				Binding.dataModelChanged (this, "warSlotsLimitBonus");
			}
		}
		/// <summary>
		/// This class keeps this count apart from the unions and unionOffers lists; assigning
		/// either list does not report it from here.
		/// </summary>
		public override int unionsAndPropositionsCount
		{
			get {
				return base.unionsAndPropositionsCount;
			}
			set {
				base.unionsAndPropositionsCount = value;
				Binding.dataModelChanged (this, "unionsAndPropositionsCount");
			}
		}
		public override int unionNumLimit
		{
			get {
				return base.unionNumLimit;
			}
			set {
				base.unionNumLimit = value;
				Binding.dataModelChanged (this, "unionNumLimit");
			}
		}
		/// <summary>
		/// Stored as assigned; this class does not derive it from unionNumLimit or the union lists.
		/// </summary>
		public override int freeUnionSlots
		{
			get {
				return base.freeUnionSlots;
			}
			set {
				base.freeUnionSlots = value;
				Binding.dataModelChanged (this, "freeUnionSlots");
			}
		}
		public override int raidSlotsLimit
		{
			get {
				return base.raidSlotsLimit;
			}
			set {
				base.raidSlotsLimit = value;
				Binding.dataModelChanged (this, "raidSlotsLimit");
			}
		}
		public override int espionageSlotsLimit
		{
			get {
				return base.espionageSlotsLimit;
			}
			set {
				base.espionageSlotsLimit = value;
				Binding.dataModelChanged (this, "espionageSlotsLimit");
			}
		}
		/// <summary>
		/// WarsCount and ConflictsCount are set apart from the wars and conflicts lists, so a
		/// caller that replaces a list and wants the count reported must also assign the count.
		/// </summary>
		public override int WarsCount
		{
			get {
				return base.WarsCount;
			}
			set {
				base.WarsCount = value;
				Binding.dataModelChanged (this, "WarsCount");
			}
		}
		public override int ConflictsCount
		{
			get {
				return base.ConflictsCount;
			}
			set {
				base.ConflictsCount = value;
				Binding.dataModelChanged (this, "ConflictsCount");
			}
		}
	}
}
