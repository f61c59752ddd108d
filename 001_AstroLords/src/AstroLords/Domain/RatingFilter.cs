/*
 * Rating filters with explicit values from ALL at 0 to EFTITLE at 6.
 */
namespace AstroLords.Domain
{
	public enum RatingFilter
    {
        ALL = 0,
        ALLIES = 1,
        ENEMIES = 2,
        ME = 3,
        CLANS = 4,
        FRACTIONS = 5,
        EFTITLE = 6
    }
}
