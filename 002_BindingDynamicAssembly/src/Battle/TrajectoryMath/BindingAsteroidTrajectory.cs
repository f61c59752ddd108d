/*
 * Extends AsteroidTrajectory with a parent and property-name pair returned through
 * IChangedParentBindable. It overrides no properties, so nothing here raises Binding
 * notifications.
 */
using System;
using System.Collections.Generic;

namespace BindingDynamicAssembly.Battle.TrajectoryMath
{
	[Serializable]
	public class BindingAsteroidTrajectory : global::Battle.TrajectoryMath.AsteroidTrajectory, IChangedParentBindable
	{
		public object parent;
		public string propertyName;

		/// <summary>
		/// The splines dictionary goes to the base constructor unchanged; parent starts null and
		/// the name empty.
		/// </summary>
		public BindingAsteroidTrajectory (Astrolords.Datatypes.CommandData data, IDictionary<int, global::Battle.TrajectoryMath.SplineTrajectory> splines) : base(data, splines)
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
