/*
 * Parses the outcome of a robbery against the player's base: win flag, microchips, robbed
 * resources, the assistants' user and base names, starbase data and an optional battle id.
 */
using System.Collections;
using Astrolords.Datatypes;
using AstroLords.Domain.Missions.Result;

namespace AstroLords.Domain.Events
{
    public class IncomingRobberyEventInfo : EventWithBaseInfo
    {
        public readonly bool isWin;
        public readonly int microchips;
        public readonly EntityContainer robbed;
        public readonly ArrayList assistantUserNames;
        public readonly ArrayList assistantBaseNames;
		public readonly MissionResultStarbaseInfo starbase;
		public readonly string battleId;

        public IncomingRobberyEventInfo(CommandData data) : base(data)
        {
            isWin = data.GetBool("isWin");
            microchips = data.GetInt("microchips");
            // robbed stays null when the record has no "robbed" entry, so readers must check it.
            if (data.ContainsKey("robbed"))
            {
                robbed = new EntityContainer(data.GetCommandData("robbed"));
            }
            assistantUserNames = data.GetArray("assistantUserNames");
            assistantBaseNames = data.GetArray("assistantBaseNames");
			starbase = new MissionResultStarbaseInfo(data.GetCommandData("starbase"));
			// The else branch only makes explicit that a missing battle id is null.
			if (data.ContainsKey ("battleId")) {
				battleId = data.GetString("battleId");
			} else {
				battleId = null;
			}

            // After a win with a robbed list present, the robbed Microchip entry is set to the
            // separate microchips count. For example, with microchips = 40, the container's
            // Microchip quantity becomes 40.
            if (isWin && data.ContainsKey("robbed"))
            {
                robbed.SetQuantityInEntityType(EntityType.Microchip, microchips);
            }
        }
    }
}
