/// <summary>
/// Buff ordering steps numbered from 1: First 1, Second 2, Third 3, then Limit 4.
/// </summary>
public enum BuffApplyOrder
{
	First = 1,
	Second,
	Third,
	Limit
}
