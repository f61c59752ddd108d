/*
 * Game portal codes as named integers. Nearly every member has an explicit value, so the numbers
 * stay fixed whatever the member order. UNKNOWN is -1, and the codes 4 to 6 and 8 belong to no
 * member.
 */
using Beebyte.Obfuscator;

namespace Assets.Scripts.AstroLords.Config
{
    [Skip]
    public enum GamePortal
    {
        UNKNOWN = -1,
        ASTROLORDSRU = 0,
        /// <summary>
        /// TURKISH, MOBILE and TEST take the implicit values 1, 2 and 3 after ASTROLORDSRU = 0, so
        /// a member inserted above them would renumber them.
        /// </summary>
        TURKISH,
        MOBILE,
        TEST,

        BISBOG = 7,

        GAMEXP = 9,

        STEAM = 10,
        PLAYVISION = 11,
        OVERGAMES = 12,
        CREATIVEMOBILEANDROID = 13,
        XYRALITY = 14,
        ASTROLORDSCOMEN = 15,
        ASTROLORDSCOMENPORTAL1 = 16,
        ASTROLORDSCOMENPORTAL2 = 17,
        ASTROLORDSCOMENPORTAL3 = 18,
        ASTROLORDSCOMENPORTAL4 = 19,
        ASTROLORDSCOMENPORTAL5 = 20,
        ASTROLORDSCOMENPORTAL6 = 21,
        ASTROLORDSCOMENPORTAL7 = 22,
        ASTROLORDSCOMENPORTAL8 = 23,
        ASTROLORDSCOMENPORTAL9 = 24,
        ASTROLORDSCOMENPORTAL10 = 25,

        /// <summary>
        /// Each platform group keeps the same language order in consecutive codes, for example
        /// IOS_RU 26 to IOS_FR 34 and ANDROID_RU 35 to ANDROID_FR 43.
        /// </summary>
        IOS_RU = 26,
        IOS_EN = 27,
        IOS_TR = 28,
        IOS_SP = 29,
        IOS_PL = 30,
        IOS_CH = 31,
        IOS_JP = 32,
        IOS_DE = 33,
        IOS_FR = 34,

        ANDROID_RU = 35,
        ANDROID_EN = 36,
        ANDROID_TR = 37,
        ANDROID_SP = 38,
        ANDROID_PL = 39,
        ANDROID_CH = 40,
        ANDROID_JP = 41,
        ANDROID_DE = 42,
        ANDROID_FR = 43,

        CAFEBAZAAR_EN = 44,
        CAFEBAZAAR_FA = 45,

        RALMETEC_RU = 46,
        RALMETEC_EN = 47,
        RALMETEC_TR = 48,

        PARTNERS_RU = 49,
        PARTNERS_EN = 50,
        PARTNERS_TR = 51,

        MACSTORE_EN = 52,
        MACSTORE_RU = 53,
        MACSTORE_TR = 54,

        STEAM_EN = 55,
        STEAM_TR = 56
    }
}
