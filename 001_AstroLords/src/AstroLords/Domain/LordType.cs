/*
 * Seven lord classes numbered implicitly, from Spier at 0 to Scientist at 6.
 */
using Beebyte.Obfuscator;

namespace AstroLords.Domain
{
    public enum LordType
    {
        Spier,
        Warrior,
        Operative,
        Cyborg,
        Navigator,
        Defender,
        Scientist
    };
}
