/*
 * Requests a robbery against a player given only by name. baseId is -1, acceleration is off, and
 * the request carries just "playerName". The cost list is therefore the base's single Deuterium
 * entry of 0.
 */
using Astrolords.Datatypes;
using AstroLords.Services;
using AstroLords.Domain.Missions;

namespace AstroLords.Commands.Mission
{
    public class MissionCreateRobberyFromAlienCommand : MissionCreateCommand, IChangedResourcesCommand, IChangedResourcesOnBaseCommand
    {
        public string playerName;

        public MissionCreateRobberyFromAlienCommand(string playerName)
            : base(-1, false, ServerCommand.MissionCreateRobberyFromAlien)
        {
            this.playerName = playerName;
        }

        protected override void DoPrepareRequest(CommandData data)
        {
            data.SetString("playerName", playerName);
        }

        public override MissionType missionType
        {
            get { return MissionType.ROBBERY; }
        }
    }
}
