/*
 * Holds read-only counters for a hostile relation (attacks each way, wins, defeats, loot gained
 * and lost, and spy figures), filled from server data. WarInfo reads it from its "statistics"
 * entry; the parameterless constructor leaves every counter at zero.
 */
using AstroLords.Player;
using AstroLords.Services;
using Astrolords.Datatypes;

namespace AstroLords.Domain.Diplomacy
{
    public class DiplomacyStatistics : DomainObject
    {
        public readonly int myAttackCount;
        public readonly int enemyAttackCount;
        public readonly int wins;
        public readonly int defeats;
        public readonly long loot;
        public readonly long lostedLoot;
        public readonly int enemySpies;
        public readonly int enemySpiesLost;
        public readonly int mySpiesLost;

        public DiplomacyStatistics()
        {

        }

        /// <summary>
        /// The attack, win, defeat and loot keys are read unconditionally, while the three spy
        /// counters are read only when their keys are present and otherwise stay 0.
        /// </summary>
        public DiplomacyStatistics(CommandData data) : base()
        {
            if (data.ContainsKey("lostedSpies"))
            {
                mySpiesLost = data.GetInt("lostedSpies");
            }

            myAttackCount = data.GetInt("outcomingAttacks");
            enemyAttackCount = data.GetInt("incomingAttacks");
            wins = data.GetInt("wins");
            defeats = data.GetInt("defeats");
            loot = data.GetLong("loot");
            lostedLoot = data.GetLong("lostedLoot"); 

            if (data.ContainsKey("enemySpies"))
            {
                enemySpies = data.GetInt("enemySpies");
            }

            if (data.ContainsKey("enemyLostedSpies"))
            {
                enemySpiesLost = data.GetInt("enemyLostedSpies");
            }
        }
    }
}
