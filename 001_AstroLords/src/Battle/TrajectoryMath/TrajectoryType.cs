namespace Battle.TrajectoryMath
{
	/// <summary>
	/// Kinds of trajectories; the values are the ids the server sends as "trajectoryType".
	/// </summary>
	public enum TrajectoryType : byte
	{
		Static = 0,
		Linear = 1,
		Ballistic = 2,
		Asteroid = 3
	}
}
