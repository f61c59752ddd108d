/*
 * Treats an escape as a lord transportation mission. It translates the escape status into the
 * transportation status and shows the flight as a return that cannot be rejected.
 */
using AstroLords.Commands;

using Astrolords.Datatypes;

namespace AstroLords.Domain.Missions
{
    public class EscapeMissionInfo : LordTransportationMissionInfo
    {
        public EscapeMissionInfo(CommandData data) : base(data)
        {
        }

        public override void ApplyCommandData(CommandData data)
        {
            // The base update runs first so that the escape mapping below can overwrite the status
            // it sets.
            base.ApplyCommandData(data);

            var statusEscape = data.GetInt("status").parse<EscapeStatus>();

            // Any escape status other than MOVING_TO_DESTINATION or FINISHED keeps the status set by the base
            // class.
            if (statusEscape == EscapeStatus.MOVING_TO_DESTINATION)
            {
                status = LordTransportationStatus.MOVING_TO_DESTINATION;
            }
            if (statusEscape == EscapeStatus.FINISHED)
            {
               status=LordTransportationStatus.FINISHED;
            }
        }
        
        public override MissionResultStatus resultStatus
        {
            get
            {
                // Every status other than MOVING_TO_DESTINATION reports success.
                if (status == LordTransportationStatus.MOVING_TO_DESTINATION)
                {
                    return MissionResultStatus.IN_PROGRESS;
                }
                return MissionResultStatus.RESULT_SUCCESS;
            }
        }
        public override bool isReturning
        {
            // Always reported as returning, and never as moving to the destination, whatever the
            // status.
            get { return true; }
        }
        
        public override bool CanReject
        {
            get
            {
                return false;
            }
        }

        public override bool isMovingToDestination
        {
            get { return false; }
        }
    }
}
