/*
 * Tracks an exploration of an Oort cloud destination by pilots sent from a base. Each update
 * refreshes the status, result, destination and pilot count. The first update that shows a fresh
 * mission already returning reports the exploration to the Oort controller. Creation removes the
 * pilots from the source base, and finishing returns the surviving pilots; both steps then queue
 * an explorer sync for that base. Status, cancellation and remaining pilots together decide the
 * shown status, the result and the destination icon.
 */
using Assets.Scripts.Datatypes;
using Astrolords.Datatypes;
using AstroLords.Domain.Missions.Result;
using AstroLords.Domain.OortCloud;
using AstroLords.Domain.OortCloud.Scenarios;
using AstroLords.OortCloud;
using AstroLords.Player;

namespace AstroLords.Domain.Missions
{
    public class ExplorationMissionInfo : MissionInfo
    {
        public ExplorationDestinationInfo destination;
        public ExplorationMissionResult result;
        public int pilots;
        /// <summary>
        /// Starts at NONE so that the first update can be told apart from later ones.
        /// </summary>
        public ExplorationMissionStatus status = ExplorationMissionStatus.NONE;

        public ExplorationMissionInfo(CommandData data) : base(data)
        {

        }

        public override long DestinationId
        {
            // Requires a destination. ApplyCommandData sets destination to null when the data has
            // none.
            get { return destination.id;  } 
        }

        public override void ApplyCommandData(CommandData data)
        {
            base.ApplyCommandData(data);

            // The previous status is kept so the NONE-to-RETURNING step below can be detected.
            var oldStatus = status;
            status = data.GetInt("status").parse<ExplorationMissionStatus>();
            result = data.getTypeOrNull<ExplorationMissionResult>("result");
            if (data.ContainsKey("destination"))
            {
                // Uses source.id, which is read after the base update above.
                destination = new ExplorationDestinationInfo(data.GetCommandData("destination"), source.id);
            }
            else
            {
                destination = null;
            }
            pilots = data.GetInt("pilots");
            // Fires only when the status before this update was NONE and the new one is RETURNING
            // without cancellation. A first update with RETURNING fires it; a repeated RETURNING
            // update does not. MOVING_TO_DESTINATION followed by RETURNING never fires it.
            if (oldStatus == ExplorationMissionStatus.NONE && status == ExplorationMissionStatus.RETURNING && !canceled)
            {
                OnExplorationHappened();
            }
        }

        private void OnExplorationHappened()
        {
            OortController2.OnExplorationPerformed(this);
        }

        public override string LocalizedStatus
        {
            get
            {
                // A result with zero remaining pilots replaces any status with the failed label.
                if (IsFailed)
                {
                    return AstroLordsLocalization.getValue("MISSION_FAILED");
                }
                return (status == ExplorationMissionStatus.RETURNING && !canceled)
                           ? AstroLordsLocalization.getValue("RETURNING")
                           : base.LocalizedStatus;
            }
        }

        public override FilterMissionFlags filterType
        {
            get { return handleFilter(FilterMissionFlags.Exploration); }
        }

        public int spiesLost
        {
            // Read this only once a result is set. For example, 10 pilots sent and 7 remaining
            // gives 3.
            get { return pilots - result.remainingPilots; }
        }

        public bool IsFailed
        {
            get
            {
                return (result != null) && result.remainingPilots == 0;
            }
        }

        public override bool isInProgress
        {
            get { return status != ExplorationMissionStatus.FINISHED; }
        }

        public override MissionResultStatus resultStatus
        {
            get {
                // Order matters here. NONE is in progress even if canceled. After that, canceled
                // is a fault, and FINISHED or RETURNING is a success. Any other status falls back
                // to the base result.
                if (status == ExplorationMissionStatus.NONE)
                {
                    return MissionResultStatus.IN_PROGRESS;
                }
                if(canceled)
                {
                    return MissionResultStatus.RESULT_FAULT;
                }
                return
                    (status == ExplorationMissionStatus.FINISHED && !canceled || status == ExplorationMissionStatus.RETURNING)
                        ? MissionResultStatus.RESULT_SUCCESS
                        : base.resultStatus;
            }
        }

        public override bool isReturning
        {
            get { return status == ExplorationMissionStatus.RETURNING; }
        }

        protected override object customStatus
        {
            get { return status; }
        }

        public override bool isMovingToDestination
        {
            get
            {
                return status == ExplorationMissionStatus.MOVING_TO_DESTINATION;
            }
        }

        public override void OnMissionCreated()
        {
            base.OnMissionCreated();
            PlayerModel.CurrPlayer.GetBaseModel(source.id).SubtractEntitiesCountOnBase(EntityType.Pilot, pilots);
            MissionController.EnqueueSyncExplorers(source.id);
        }

        public override void OnMissionFinished()
        {
            base.OnMissionFinished();
            if(result != null)
            {
                // Only the pilots that came back are returned to the base, so 10 sent and 6
                // remaining adds 6. Without a result, none are added.
                PlayerModel.CurrPlayer.GetBaseModel(source.id).AddToEntitiesCountOnBase(EntityType.Pilot, result.remainingPilots);
            }
            MissionController.EnqueueSyncExplorers(source.id);
        }

        public override bool IsFinished
        {
            // A mission that is still RETURNING is not finished, even when the base reports it
            // finished.
            get { return base.IsFinished && (status != ExplorationMissionStatus.RETURNING); }
        }

        public override bool UpdatesGenerals
        {
            get { return false; }
        }

        public override bool UpdatesDiplomacy
        {
            get { return false; }
        }

        public override AstroLords.Base.IReadonlyOortLocationModel DestinationLocation
        {
            // Builds a new location model from the destination on every read.
            get { return new AstroLords.Base.OortLocationModel(destination.location);  }
        }

        public override string LocalizedDestinationName
        {
            get
            {
                return destination.getLocalizeDestination;
            }
        }

        public override string LocalizedDestinationCoo
        {
            get
            {
                return destination.getFormatedLocation;
            }
        }

        public override string DestinationIco
        {
            get
            {
                // Without a result, the icon falls back to UNDEFINED_OBJECT. The type name fills
                // the picture key pattern.
                OortEntityType type = OortEntityType.UNDEFINED_OBJECT;
                if (result != null)
                {
                    type = result.type;
                }
                return AstroLordsLocalization.getImageFormat("OORTOBJECTS_{0}_PICTURE", type.ToString());
            }
        }
    }
}
