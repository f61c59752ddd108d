/*
 * Creates an assistance mission from a base. It sends the target mission id and the ids of the
 * lords that take part, while the base id and the total consumption go to the mission-creation
 * base class.
 */
using Astrolords.Datatypes;
using AstroLords.Domain.Missions;
using AstroLords.Services;
using System.Collections.Generic;

namespace AstroLords.Commands.Mission
{
    public class MissionCreateAssistanceMissionCommand : MissionCreateWithConsumptionCommand
    {
        public readonly string assistanceMissionId;
        private readonly IEnumerable<long> _lordIds;

        /// <summary>
        /// The flag false and the MissionCreateAssistance command are fixed here; only the base,
        /// the target mission, the lords and the consumption vary.
        /// </summary>
        public MissionCreateAssistanceMissionCommand(long baseId, string assistanceMissionId, IEnumerable<long> lordIds, int summConsumption) : base(baseId, false, ServerCommand.MissionCreateAssistance, summConsumption)
        {
            this.assistanceMissionId = assistanceMissionId;
            _lordIds = lordIds;
        }

        public override MissionType missionType {
            get { return MissionType.ATTACK_ASSISTANCE; }
        }

        protected override void DoPrepareRequest(CommandData data)
        {
            data.SetLong("baseId", baseId);
            // The lord sequence is enumerated when the request is prepared, not at construction.
            data.SetArray("lords", _lordIds.ToArrayList());
            data.SetString("missionId", assistanceMissionId);
            // The retreat percentage is always sent as 0 for this command.
            data.SetInt("retreatPercentage", 0);
            base.DoPrepareRequest(data);
        }

        protected override Response DoProcessResponse(CommandData data)
        {
            return base.DoProcessResponse(data);
        }
    }
}
