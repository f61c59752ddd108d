/*
 * Read-only spy tallies from one battle, each read unconditionally from its own key.
 * CounterEspionageEventInfo builds it from its "battleLog" entry.
 */
using Astrolords.Datatypes;

namespace AstroLords.Domain.Events
{
    public sealed class BattleLogInfo
    {
        public readonly int spies;
        public readonly int lostedSpies;
        public readonly int enemySpies;
        public readonly int enemyLostedSpies;
        public readonly int survivedSpies;
        public BattleLogInfo(CommandData commandData)
        {
            spies = commandData.GetInt("spies");
            lostedSpies = commandData.GetInt("lostedSpies");
            enemySpies = commandData.GetInt("enemySpies");
            enemyLostedSpies = commandData.GetInt("enemyLostedSpies");
            survivedSpies = commandData.GetInt("survivedSpies");
        }
    }
}
