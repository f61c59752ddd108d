/*
 * Extends MissionLordAdapter so that setting getLevel writes through to the base and then calls
 * Binding.dataChanged with the stored parent, the stored property name and "getLevel". Both
 * constructors hand their arguments to the base unchanged and leave the instance with a null
 * parent and an empty name.
 */
using System;

namespace BindingDynamicAssembly.AstroLords.UI.Missions
{
	[Serializable]
	public class BindingMissionLordAdapter : global::AstroLords.UI.Missions.MissionLordAdapter, IChangedParentBindable
	{
		public object parent;
		public string propertyName;

		public BindingMissionLordAdapter (Astrolords.Datatypes.CommandData data, long playerId) : base(data, playerId)
		{
			this.parent = null;
			this.propertyName = "";
		}

		/// <summary>
		/// Same arguments as the ExtendedLordInfo binding constructor; only the base class differs.
		/// </summary>
		public BindingMissionLordAdapter (global::AstroLords.Domain.LordInfo lord, string playerName, long playerId, global::AstroLords.Domain.Diplomacy.PlayerType playerType) : base(lord, playerName, playerId, playerType)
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
			// The notification is raised on every assignment, including one that repeats the
			// current level, since nothing compares old and new values.
			set {
				base.getLevel = value;
				string prop = propertyName;
				Binding.dataChanged (parent, prop, "getLevel");
			}
		}
	}
}
