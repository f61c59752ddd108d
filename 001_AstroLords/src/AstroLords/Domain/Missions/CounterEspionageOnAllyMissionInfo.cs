/*
 * Models a counter-espionage mission sent to an ally. It tracks the spies sent and, once a result
 * arrives, how many remain and how many were lost. The status drives the progress getters and the
 * result, and RETURNING gets its own localized label.
 */
using Assets.Scripts.Datatypes;
using Astrolords.Datatypes;

namespace AstroLords.Domain.Missions
{
    public class CounterEspionageOnAllyMissionInfo : MissionWithDestination
    {
        public int spies;
        public int remainingSpies;
        public int SpiesLost;
        public CounterEspionageStatus status;

        public CounterEspionageOnAllyMissionInfo(CommandData data) : base(data)
        {
        }

        public override void ApplyCommandData(CommandData data)
        {
            base.ApplyCommandData(data);

            status = data.GetInt("status").parse<CounterEspionageStatus>();
            spies = data.GetInt("spies");
            // The result block is optional. Remaining and lost spies are computed only when it is
            // present, so 10 sent and 7 remaining gives SpiesLost 3.
            if (data.ContainsKey("result"))
            {
                var result = data.GetCommandData("result");
                remainingSpies = result.GetInt("remainingSpies");
                SpiesLost = spies - remainingSpies;
            }
            else
            {
                // With no result yet, all sent spies count as remaining and SpiesLost keeps its
                // previous value.
                remainingSpies = spies;
            }
        }

        public override string LocalizedStatus
        {
            get
            {
                if (status == CounterEspionageStatus.RETURNING)
                {
                    return AstroLordsLocalization.getValue("RETURNING");
                }
                return base.LocalizedStatus;
            }
        }

        public override FilterMissionFlags filterType
        {
            get { return handleFilter(FilterMissionFlags.CounterEspionageOnAlly); }
        }

        public override MissionResultStatus resultStatus
        {
            get
            {
                if (status == CounterEspionageStatus.MOVING_TO_DESTINATION || status == CounterEspionageStatus.RETURNING)
                {
                    return MissionResultStatus.IN_PROGRESS;
                }
                // Once past MOVING_TO_DESTINATION and RETURNING, only FINISHED counts as success; any other status
                // is a failure.
                return status == CounterEspionageStatus.FINISHED
                           ? MissionResultStatus.RESULT_SUCCESS
                           : MissionResultStatus.RESULT_FAULT;
            }
        }

        public override bool isReturning
        {
            get { return status == CounterEspionageStatus.RETURNING; }
        }

        public override bool isInProgress
        {
            // RETURNING still counts as in progress; only FINISHED ends the mission.
            get { return status != CounterEspionageStatus.FINISHED; }
        }

        protected override object customStatus
        {
            get { return status; }
        }

        public override bool isMovingToDestination
        {
            get { return status == CounterEspionageStatus.MOVING_TO_DESTINATION; }
        }

        public override bool UpdatesGenerals
        {
            get { return false; }
        }

        public override bool UpdatesDiplomacy
        {
            get { return true; }
        }
    }
}
