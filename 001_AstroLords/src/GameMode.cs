/// <summary>
/// Game modes starting at 1: UPPER 1, LOWER 2, EQ 3, so 0 names no mode.
/// </summary>
public enum GameMode
{
	UPPER = 1,
	LOWER,
	EQ
}
