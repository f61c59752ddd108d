/*
 * Describes a spy mission: the number of spies sent, its status, and an optional result carrying
 * success and remaining spies. Creating the mission removes the sent spies from the current
 * player's source base. The result and loss getters handle a missing result.
 */
using AstroLords.Domain.Missions.Result;
using AstroLords.Player;
using Astrolords.Datatypes;
using Assets.Scripts.Datatypes;

namespace AstroLords.Domain.Missions {
    public class EspionageMissionInfo : MissionWithDestination
    {
        public int spies;
        public SpionMissionStatus status;
        public SpionMissionResult result;

        public EspionageMissionInfo(CommandData data) : base(data)
        {
            
        }

        public override void ApplyCommandData(CommandData data)
        {
            base.ApplyCommandData(data);

            spies = data.GetInt("spies");
            status = data.GetInt("status").parse<SpionMissionStatus>();

            // The result may be null, and the getters below check for that.
            result = data.getTypeOrNull<SpionMissionResult>("result");
        }

        public override FilterMissionFlags filterType
        {
            get { return handleFilter(FilterMissionFlags.Espionage); }
        }

        public override string LocalizedStatus
        {
            get
            {
                return status == SpionMissionStatus.RETURNING ? AstroLordsLocalization.getValue("RETURNING") : base.LocalizedStatus;
            }
        }

        public override MissionResultStatus resultStatus
        {
            get {
                // While the mission is moving to its target, it is in progress even if canceled.
                if (status == SpionMissionStatus.MOVING_TO_DESTINATION)
                {
                    return MissionResultStatus.IN_PROGRESS;
                }
                // Canceled, result missing, or an unsuccessful result all report failure once past
                // MOVING_TO_DESTINATION.
                if (canceled || result == null || !result.success)
                {
                    return MissionResultStatus.RESULT_FAULT;
                }
                return MissionResultStatus.RESULT_SUCCESS;
            }
        }

        public override bool isInProgress
        {
            get { return (status != SpionMissionStatus.FINISHED);  }
        }

        public int SpiesLost
        {
            get
            {
                // Spies lost are spies sent minus spies remaining, so 5 sent and 2 remaining gives
                // 3. With no result the value is 0.
                return (result != null) ? spies - result.remainingSpies : 0;
            }
        }

        public int lostedSpies
        {
            get
            {
                // Uses the same calculation as SpiesLost.
                return (result != null) ? spies - result.remainingSpies : 0;
            }
        }

        public override bool isReturning
        {
            get { return status == SpionMissionStatus.RETURNING; }
        }

        protected override object customStatus
        {
            get { return status; }
        }

        public override bool isMovingToDestination
        {
            get
            {
                return status == SpionMissionStatus.MOVING_TO_DESTINATION;
            }
        }

        public override void OnMissionCreated()
        {
            base.OnMissionCreated();
            // Deducts the sent spies from the current player's source base as soon as the mission
            // is created.
            PlayerModel.CurrPlayer.GetBaseModel(source.id).SubtractEntitiesCountOnBase(EntityType.Spy, spies);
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
