/*
 * Attacker entry of a robbery result, adding optional robbed resources and two optional ids to the
 * defender data it inherits.
 */
using Astrolords.Datatypes;
using AstroLords.Cards;
using AstroLords.Domain.Diplomacy;

namespace AstroLords.Domain.Missions.Result
{
    /**
 * Class representing an attacker of robbery mission.
 */
    public class RobberyMissionAttackerInfo : RobberyMissionDefenderInfo
    {
        /**
       * Resources robbed by the attacker.
       */
        public RobbedResult robbed;
        public string impId;
        public string artId;

        public RobberyMissionAttackerInfo(CommandData data) : base(data)
        {
            if (data.ContainsKey("robbed")) {
                robbed = new RobbedResult(data.GetCommandData("robbed"));
            }
            // Both ids are null when absent.
            impId = data.getStringOrNull("impId");
            artId = data.getStringOrNull("artId");
        }

        protected override bool ZeroLordsHackEnabled
        {
            get
            {
                return true;
            }
        }

        /// <summary>
        /// Mutates and returns the same original object. Counts are added, so 10 minerals plus 5
        /// robbed gives 15, but Identifiables and Container are replaced by this attacker's, so
        /// across several attackers they end up as the last one's. With no robbed data, original is
        /// returned untouched; otherwise original must be non-null.
        /// </summary>
        public RobbedResult SummarizeRobbed(RobbedResult original) {
            if (robbed == null) {
                return original;
            }

            original.microchips += robbed.microchips;
            original.minerals += robbed.minerals;
            original.minibots += robbed.minibots;
            original.shells += robbed.shells;
            original.tritiy += robbed.tritiy;
            original.Identifiables = robbed.Identifiables;
            original.Container = robbed.Container;
            return original;
        }
    }
}
