/*
 * Extends ScienceModel so that each overridden property writes through to the base and then calls
 * Binding.dataModelChanged with this model and the property's name. scienceStore alone also calls
 * Binding.setParentReference: the outgoing store is passed with nulls and the incoming one with
 * this model and "scienceStore". This is the same name a BindingScienceStorageInfo passes to
 * Binding.dataChanged as its propertyName when its studiedScience changes.
 */
using System;
using System.Collections.Generic;

namespace BindingDynamicAssembly
{
	[Serializable]
	public class BindingScienceModel : ScienceModel
	{
		public BindingScienceModel () : base()
		{
		}

		public override global::AstroLords.Domain.ScienceStorageInfo scienceStore
		{
			get {
				return base.scienceStore;
			}
			set {
				// Read before the base is overwritten, since afterwards the outgoing store could
				// no longer be reached.
				object oldValue = base.scienceStore;

				// Detach runs before attach, so assigning the current store again ends with it
				// linked: setParentReference(store, null, null) is followed by
				// setParentReference(store, this, "scienceStore").
				Binding.setParentReference (oldValue, null, null);
				Binding.setParentReference (value, this, "scienceStore");
				// Stored only after both reference calls, then reported, so the notification comes
				// after the new store has been handed to Binding.setParentReference.
				base.scienceStore = value;
				Binding.dataModelChanged (this, "scienceStore");
			}
		}
		/// <summary>
		/// From here on, setters only store and notify and never call setParentReference.
		/// </summary>
		public override float allSciencesPointValue
		{
			get {
				return base.allSciencesPointValue;
			}
			set {
				base.allSciencesPointValue = value;
				Binding.dataModelChanged (this, "allSciencesPointValue");
			}
		}
		/// <summary>
		/// Replacing the list notifies; edits through the getter's list do not.
		/// </summary>
		public override List<global::AstroLords.Domain.Account.SortedBuffsContainer> findedBuffs
		{
			get {
				return base.findedBuffs;
			}
			set {
				base.findedBuffs = value;
				Binding.dataModelChanged (this, "findedBuffs");
			}
		}
		/// <summary>
		/// Assigning false or true notifies alike, even when it matches the current value.
		/// </summary>
		public override bool isAccelerateScience
		{
			get {
				return base.isAccelerateScience;
			}
			set {
				base.isAccelerateScience = value;
				Binding.dataModelChanged (this, "isAccelerateScience");
			}
		}
		public override int acceleratedScienceValue
		{
			get {
				return base.acceleratedScienceValue;
			}
			set {
				base.acceleratedScienceValue = value;
				Binding.dataModelChanged (this, "acceleratedScienceValue");
			}
		}
		public override bool isPremuim
		{
			get {
				return base.isPremuim;
			}
			set {
				base.isPremuim = value;
				Binding.dataModelChanged (this, "isPremuim");
			}
		}
	}
}
