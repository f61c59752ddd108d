/*
 * Requests a robbery mission with chosen lords against another player's base and returns a
 * robbery-specific response. Microchip consumption and the acceleration cost come from
 * MissionCreateWithConsumptionCommand, so the cost list is Deuterium plus microchips.
 */
using System.Collections.Generic;
using Astrolords.Datatypes;
using AstroLords.Services;
using AstroLords.Domain.Missions;
using AstroLords.Domain.Diplomacy;

namespace AstroLords.Commands.Mission
{
    /// <summary>
    /// Wraps the same inner data block as MissionCreateResponse but exposes the command as a
    /// MissionCreateRobberyCommand. The cast gives null for any other command.
    /// </summary>
    public sealed class MissionCreateRobberyResponse : MissionCreateResponse
    {
        public MissionCreateRobberyResponse(Command command, CommandData data)
            : base(command, data)
        {
        }

        public MissionCreateRobberyCommand responseRobberyCommand
        {
            get { return command as MissionCreateRobberyCommand; }
        }
    }

    public class MissionCreateRobberyCommand : MissionCreateWithConsumptionCommand
    {
        readonly MissionDestinationBaseInfo _destination;
        readonly IEnumerable<long> _lordIds;
        readonly bool _visibleForAllies;

        public MissionCreateRobberyCommand(long baseId, bool accelerated, MissionDestinationBaseInfo destianation, IEnumerable<long> lordIds, int summConsumption, bool visibleForAllies)
            : base(baseId, accelerated, ServerCommand.MissionCreateRobbery, summConsumption)
        {
            _destination = destianation;
            _lordIds = lordIds;
            _visibleForAllies = visibleForAllies;
        }

        public override MissionType missionType
        {
            get
            {
                return MissionType.ROBBERY;
            }
        }

        /// <summary>
        /// Unlike capture, playerType is taken from the destination's own type, while retreat
        /// percentage is still sent as 0.
        /// </summary>
        protected override void DoPrepareRequest(CommandData data)
        {
            var destination = new CommandData();
            destination.SetString("username", _destination.username);
            destination.SetLong("baseId", _destination.destinationBase.id);
            destination.SetInt("playerType", (int)_destination.playerType);

            data.SetCommandData("destination", destination);
            data.SetInt("retreatPercentage", 0);
            data.SetArray("lords", _lordIds.ToArrayList());
            data.SetBool("visible", _visibleForAllies);
            base.DoPrepareRequest(data);
        }
        protected override Services.Response DoProcessResponse(CommandData data)
        {
            // This call fills missionId and nextUpdateData and its response is dropped. The outer
            // block is still held here, so "data" is read again for the robbery response.
            base.DoProcessResponse(data);
            return new MissionCreateRobberyResponse(this, data.GetCommandData("data"));
        }
    }
}
