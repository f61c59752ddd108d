/// <summary>
/// Achievement ID strings, one for each number from 10 to 50 that appears in the names, declared in
/// the order 30, 40, 10, 50, 20.
/// </summary>
public static class GPGConstants
{
	public const string achievement__30__ = "YOUR_ACHIEVEMENT_30_ID";

	public const string achievement__40__ = "YOUR_ACHIEVEMENT_40_ID";

	public const string achievement__10__ = "YOUR_ACHIEVEMENT_10_ID";

	public const string achievement__50__ = "YOUR_ACHIEVEMENT_50_ID";

	public const string achievement__20__ = "YOUR_ACHIEVEMENT_20_ID";
}
