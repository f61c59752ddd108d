using System;

namespace BindingDynamicAssembly.Battle.TrajectoryMath
{
	/// <summary>
	/// Linear trajectory wrapper. It holds the owner reference and the property name but sends no
	/// notices itself.
	/// </summary>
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

		public override object getParent ()
		{
			return parent;
		}
		public override string getPropertyName ()
		{
			return propertyName;
		}
	}
}
