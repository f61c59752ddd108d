/// <summary>
/// Gift categories by position: FOR_ENEMY 0, FOR_FRIEND 1, FOR_HOLIDAY 2.
/// </summary>
public enum GiftCategory
{
	FOR_ENEMY,
	FOR_FRIEND,
	FOR_HOLIDAY
}
