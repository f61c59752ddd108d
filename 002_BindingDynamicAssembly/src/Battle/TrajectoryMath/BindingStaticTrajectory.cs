/*
 * Extends StaticTrajectory with a parent and property-name pair exposed through
 * IChangedParentBindable; its parameterless constructor starts unattached, and it raises no
 * Binding notifications.
 */
using System;

namespace BindingDynamicAssembly.Battle.TrajectoryMath
{
	[Serializable]
	public class BindingStaticTrajectory : global::Battle.TrajectoryMath.StaticTrajectory, IChangedParentBindable
	{
		public object parent;
		public string propertyName;

		public BindingStaticTrajectory () : base()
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
	}
}
