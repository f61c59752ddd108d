/*
 * Requests an espionage mission. It reuses the pirate-raid spy count and its Deuterium-plus-spies
 * cost, overrides the mission type, and adds a destination block taken from
 * MissionDestinationBaseInfo.commandData. The protected constructor lets a subclass send a
 * different server command with the same fields.
 */
using Astrolords.Datatypes;
using AstroLords.Domain.Missions;

namespace AstroLords.Commands.Mission
{
    public class MissionCreateEspionage : MissionCreatePirateRaid
    {
        private readonly MissionDestinationBaseInfo destination;

        public MissionCreateEspionage(long baseId, int spies, bool accelerated, MissionDestinationBaseInfo destination)
            : base(baseId, spies, accelerated, ServerCommand.MissionCreateEspionage)
        {
            this.destination = destination;
        }

        protected MissionCreateEspionage(long baseId, int spies, bool accelerated, MissionDestinationBaseInfo destination, ServerCommand command)
            : base(baseId, spies, accelerated, command)
        {
            this.destination = destination;
        }

        public override MissionType missionType
        {
            get
            {
                return MissionType.ESPIONAGE;
            }
        }

        /// <summary>
        /// Fields are written in chain order: destination here, then spies, then baseId and
        /// accelerated in the base classes.
        /// </summary>
        protected override void DoPrepareRequest(CommandData data)
        {
            data.SetCommandData("destination", destination.commandData);

            base.DoPrepareRequest(data);
        }
    }
}
