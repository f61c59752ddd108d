/*
 * Battle modes with mixed explicit and implicit values. The codes 2, 8, 9 and 13 are unused.
 */
using Beebyte.Obfuscator;

namespace Assets.Scripts.Common
{
    [Skip]
    public enum BattleType
    {
        None=-2,
        Unknown = -1,
        DeathMatch,
        TeamDeathMatch,
        /// <summary>
        /// TeamDeathMatch1 is 14, so TeamDeathMatch2 and TeamDeathMatch3 become 15 and 16.
        /// </summary>
        TeamDeathMatch1 = 14,
        TeamDeathMatch2,
        TeamDeathMatch3,
        /// <summary>
        /// Reset to 3, giving Training 4 through TrainingTutorial 7.
        /// </summary>
        BossFight = 3,
        Training,
        Robbery,
        Capture,
        TrainingTutorial,
        Duel = 10,
        Quest,
        SmartTeamDeathMatch
    }
}
