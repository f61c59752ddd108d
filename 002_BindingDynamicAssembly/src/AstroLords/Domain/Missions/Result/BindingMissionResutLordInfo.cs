/*
 * Extends MissionResutLordInfo so that setting getLevel stores the value through the base and then
 * calls Binding.dataChanged with parent, propertyName and "getLevel". Its one constructor forwards
 * to the base and starts unattached.
 */
using System;

namespace BindingDynamicAssembly.AstroLords.Domain.Missions.Result
{
	[Serializable]
	public class BindingMissionResutLordInfo : global::AstroLords.Domain.Missions.Result.MissionResutLordInfo, IChangedParentBindable
	{
		public object parent;
		public string propertyName;

		public BindingMissionResutLordInfo (Astrolords.Datatypes.CommandData data, long playerId) : base(data, playerId)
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
			// The getter only reads the base value and raises nothing.
			set {
				base.getLevel = value;
				string prop = propertyName;
				Binding.dataChanged (parent, prop, "getLevel");
			}
		}
	}
}
