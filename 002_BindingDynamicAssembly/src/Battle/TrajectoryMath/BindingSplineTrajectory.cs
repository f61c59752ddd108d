/*
 * Extends SplineTrajectory with a parent and property-name pair returned through
 * IChangedParentBindable. Both constructors forward to the base and start with a null parent and
 * an empty name; no property is overridden, so nothing here raises Binding notifications.
 */
using System;
using UnityEngine;

namespace BindingDynamicAssembly.Battle.TrajectoryMath
{
	[Serializable]
	public class BindingSplineTrajectory : global::Battle.TrajectoryMath.SplineTrajectory, IChangedParentBindable
	{
		public object parent;
		public string propertyName;

		/// <summary>
		/// When id is omitted it is -1, and that value reaches the base constructor with the other
		/// three unchanged.
		/// </summary>
		public BindingSplineTrajectory (int travelDuration, Vector2[] controlPoints, long creationServerTime, int id = -1) : base(travelDuration, controlPoints, creationServerTime, id)
		{
			this.parent = null;
			this.propertyName = "";
		}

		public BindingSplineTrajectory (Astrolords.Datatypes.CommandData data, long creationServerTime) : base(data, creationServerTime)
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
