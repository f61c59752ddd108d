/*
 * Extends LordInfo with a parent and property-name pair and a getLevel override that stores
 * through the base, then calls Binding.dataChanged with that pair and "getLevel". Each of the five
 * constructors mirrors a base constructor, passes its arguments on unchanged, and then sets parent
 * to null and propertyName to empty.
 */
using System;

namespace BindingDynamicAssembly.AstroLords.Domain
{
	[Serializable]
	public class BindingLordInfo : global::AstroLords.Domain.LordInfo, IChangedParentBindable
	{
		/// <summary>
		/// Starts null in every constructor; getParent returns whatever is held here at call time.
		/// </summary>
		public object parent;
		public string propertyName;

		public BindingLordInfo () : base()
		{
			this.parent = null;
			this.propertyName = "";
		}

		public BindingLordInfo (EntityType lordType) : base(lordType)
		{
			this.parent = null;
			this.propertyName = "";
		}

		public BindingLordInfo (long playerId) : base(playerId)
		{
			this.parent = null;
			this.propertyName = "";
		}

		public BindingLordInfo (Astrolords.Datatypes.CommandData data, long playerId) : base(data, playerId)
		{
			this.parent = null;
			this.propertyName = "";
		}

		public BindingLordInfo (Astrolords.Datatypes.CommandData data) : base(data)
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
			// Binding.dataChanged receives "getLevel" as a literal, so renaming the property does
			// not change the reported name.
			set {
				base.getLevel = value;
				string prop = propertyName;
				Binding.dataChanged (parent, prop, "getLevel");
			}
		}
	}
}
