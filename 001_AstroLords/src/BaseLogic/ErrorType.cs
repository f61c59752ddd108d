namespace BaseLogic
{
	/// <summary>
	/// The code of a base error the server sends as a number ("error" of PlayerBaseError); the
	/// name of a code is the localisation key of its message. A code with no name here reads back
	/// as its number.
	/// </summary>
	public enum ErrorType
	{
		None = 0
	}
}
