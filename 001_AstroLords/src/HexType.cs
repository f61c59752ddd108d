/// <summary>
/// Hex kinds; Unknown is -1, then Checked 0 through Own 5 by position.
/// </summary>
public enum HexType
{
	Unknown = -1,
	Checked,
	Ally,
	Enemy,
	SmallCluster,
	LargeCluster,
	Own
}
