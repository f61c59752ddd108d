/*
 * Card cover tiers with explicit values from 0 to 4. EMPTY is 0, so it is the default.
 */
using Beebyte.Obfuscator;

namespace AstroLords.Domain
{
    [Skip]
    public enum CardCoverType
    {
        EMPTY = 0,

        REGULAR = 1,

        BRONZE = 2,

        SILVER = 3,

        GOLD = 4
    }
}
