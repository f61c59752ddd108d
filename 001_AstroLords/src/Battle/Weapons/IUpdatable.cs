namespace Battle.Weapons
{
	/// <summary>
	/// A shell or construction that the managers update every battle frame with the battle time.
	/// </summary>
	public interface IUpdatable
	{
		void Update(long battleTime);
	}
}
