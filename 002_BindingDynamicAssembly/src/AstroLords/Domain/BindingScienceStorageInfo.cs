/*
 * Extends ScienceStorageInfo so that assigning studiedScience also calls Binding.dataChanged with
 * the stored parent, the stored property name and the literal "studiedScience". getParent and
 * getPropertyName return that pair through IChangedParentBindable. Both constructors forward to
 * the base and start with a null parent and an empty name.
 */
using System;

namespace BindingDynamicAssembly.AstroLords.Domain
{
	[Serializable]
	public class BindingScienceStorageInfo : global::AstroLords.Domain.ScienceStorageInfo, IChangedParentBindable
	{
		/// <summary>
		/// Public and read back through getParent; this class sets it only in its constructors,
		/// always to null.
		/// </summary>
		public object parent;
		public string propertyName;

		public BindingScienceStorageInfo () : base()
		{
			this.parent = null;
			this.propertyName = "";
		}

		public BindingScienceStorageInfo (Astrolords.Datatypes.CommandData data) : base(data)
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
		public override global::AstroLords.Domain.ScienceInfo studiedScience
		{
			get {
				return base.studiedScience;
			}
			// The base value is written before the notification, so it is already current when
			// Binding.dataChanged runs.
			set {
				base.studiedScience = value;
				string prop = propertyName;
				Binding.dataChanged (parent, prop, "studiedScience");
			}
		}
	}
}
