/// <summary>
/// Keys for base-related messages; each value equals the constant's name, except kGeneral and
/// kError, which drop the k.
/// </summary>
public static class BaseConstants
{
	public const string kGeneral = "GENERAL";
	public const string NotEnoughBases = "NOT_ENOUGH_BASES";
	public const string NotEnoughDestinationBases = "NOT_ENOUGH_DESTINATION_BASES";
	public const string kError = "ERROR";
	public const string NotSelfApplied = "NOT_SELF_APPLIED";
}
