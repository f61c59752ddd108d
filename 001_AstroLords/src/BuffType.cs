/// <summary>
/// Buff kinds; Undefined is -1 and the rest run Performance 1, Capacity 2, MaxOrderCount 3, so 0
/// names no member.
/// </summary>
public enum BuffType
{
	Undefined = -1,
	Performance = 1,
	Capacity,
	MaxOrderCount
}
