/*
 * Extends ExtendedLordInfo so that setting getLevel writes through to the base and then calls
 * Binding.dataChanged with the stored parent, the stored property name and "getLevel". Both
 * constructors pass their arguments to the base unchanged and start with a null parent and an
 * empty name.
 */
using System;

namespace BindingDynamicAssembly.AstroLords.Domain.Missions
{
	[Serializable]
	public class BindingExtendedLordInfo : global::AstroLords.Domain.Missions.ExtendedLordInfo, IChangedParentBindable
	{
		/// <summary>
		/// Paired with propertyName, and both are exposed through the IChangedParentBindable
		/// getters below; this class never sets them after construction.
		/// </summary>
		public object parent;
		public string propertyName;

		public BindingExtendedLordInfo (global::AstroLords.Domain.LordInfo lord, string playerName, long playerId, global::AstroLords.Domain.Diplomacy.PlayerType playerType) : base(lord, playerName, playerId, playerType)
		{
			this.parent = null;
			this.propertyName = "";
		}

		public BindingExtendedLordInfo (Astrolords.Datatypes.CommandData data, long playerId) : base(data, playerId)
		{
			this.parent = null;
			this.propertyName = "";
		}

		public virtual object getParent ()
		{
			return parent;
		}
		public virtual string getPropertyName ()
		{
			return propertyName;
		}
		public override int getLevel
		{
			get {
				return base.getLevel;
			}
			// The base setter runs first, so the level is already updated when the notification
			// goes out.
			set {
				base.getLevel = value;
				string prop = propertyName;
				Binding.dataChanged (parent, prop, "getLevel");
			}
		}
	}
}
