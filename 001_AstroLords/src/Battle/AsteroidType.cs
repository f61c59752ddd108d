namespace Battle
{
	/// <summary>
	/// Kinds of battle asteroids, sent by the server as "asteroidType": a plain one, or one that
	/// holds a surprise and vanishes without an explosion.
	/// </summary>
	public enum AsteroidType
	{
		DIAMOND = 0,
		SURPRISE = 1
	}
}
