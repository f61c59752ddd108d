/*
 * Extends LinearTrajectory with a parent and property-name pair exposed through
 * IChangedParentBindable; the constructor forwards its data to the base and starts unattached, and
 * no setter here notifies Binding.
 */
using System;

namespace BindingDynamicAssembly.Battle.TrajectoryMath
{
	[Serializable]
	public class BindingLinearTrajectory : global::Battle.TrajectoryMath.LinearTrajectory, IChangedParentBindable
	{
		public object parent;
		public string propertyName;

		public BindingLinearTrajectory (Astrolords.Datatypes.CommandData data) : base(data)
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
