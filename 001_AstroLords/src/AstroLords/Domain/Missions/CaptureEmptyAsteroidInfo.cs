/*
 * Tracks a mission against an empty asteroid from server command data. Each update overwrites its
 * status, result flag and lord ids. Progress getters read only the status, with
 * MOVING_TO_DESTINATION and RETURNING counting as under way. Outside those two states, the outcome
 * comes from the result flag. The destination is always named with the generic empty-asteroid text
 * and located through the destination's shown location. The mission also reports that it updates
 * both generals and diplomacy.
 */
using System.Collections.Generic;
using Astrolords.Datatypes;

namespace AstroLords.Domain.Missions
{
    /// <summary>
    /// Mission to capture an empty asteroid; once finished, the result flag tells success from failure.
    /// </summary>
    public class CaptureEmptyAsteroidInfo : MissionWithBaseDestination
    {
        public bool result;
        public CaptureEmptyAsteroidStatus status;
        public long[] lordIds;
        private List<LordInfo> _lords = new List<LordInfo>();

        public CaptureEmptyAsteroidInfo(CommandData data) : base(data)
        {
        }

        public override void ApplyCommandData(CommandData data)
        {
            base.ApplyCommandData(data);

            // The status arrives as an int and is converted to the enum. The result flag is read
            // on every update, not only once the mission has finished.
            status = data.GetInt("status").parse<CaptureEmptyAsteroidStatus>();

            result = data.GetBool("result");

            lordIds = ArrayUtils.convertArrayListTo<long>(data.GetArray("lords"));
            _lords.Clear();
        }

        public override string LocalizedStatus
        {
            get
            {
                if (status == CaptureEmptyAsteroidStatus.RETURNING)
                {
                    return AstroLordsLocalization.getValue("RETURNING");
                }
                return base.LocalizedStatus;
            }
        }

        public string GetLocalizeResult
        {
            get
            {
                return result ? AstroLordsLocalization.getValue("CAPTURE_SUCCESS") : AstroLordsLocalization.getValue("CAPTURE_FAULT"); 
            }
        }

        public override FilterMissionFlags filterType
        {
            get { return handleFilter(FilterMissionFlags.CaptureEmptyAsteroid); }
        }

        public override MissionResultStatus resultStatus
        {
            get
            {
                // For example, status RETURNING with result true still gives IN_PROGRESS. Once the
                // status leaves both travel states, result true gives RESULT_SUCCESS and false
                // gives RESULT_FAULT.
                if (status == CaptureEmptyAsteroidStatus.MOVING_TO_DESTINATION || status == CaptureEmptyAsteroidStatus.RETURNING)
                {
                    return MissionResultStatus.IN_PROGRESS;
                }
                return result ? MissionResultStatus.RESULT_SUCCESS : MissionResultStatus.RESULT_FAULT;
            }
        }

        public override bool isInProgress
        {
            // Any status other than FINISHED counts as in progress, including RETURNING.
            get { return status != CaptureEmptyAsteroidStatus.FINISHED; }
        }

        public override bool isReturning
        {
            get { return status == CaptureEmptyAsteroidStatus.RETURNING; }
        }

        public override List<LordInfo> Lords
        {
            get
            {
                // Resolves lordIds through GetCapsFromIds with the mission's userName on every
                // read.
                return GetCapsFromIds(lordIds, userName);
            }
        }

        protected override object customStatus
        {
            get { return status; }
        }

        public override bool isMovingToDestination
        {
            get
            {
                return status == CaptureEmptyAsteroidStatus.MOVING_TO_DESTINATION;
            }
        }

        public override bool UpdatesGenerals
        {
            get { return true; }
        }

        public override bool UpdatesDiplomacy
        {
            get { return true; }
        }

        public override string LocalizedDestinationName
        {
            get
            {
                // The name does not depend on the destination, so every capture shows the same
                // localized text.
                return LocalizedEmptyAsteroidName;
            }
        }

        public override string LocalizedDestinationCoo
        {
            get
            {
                return destination.ShownLocationInfo.getFormatedLocation;
            }
        }

        public static string LocalizedEmptyAsteroidName
        {
            get
            {
                return AstroLordsLocalization.getValue("EMPTY_ASTEROID");
            }
        }

        public override List<Domain.LordInfo> GetLords()
        {
            return Lords;
        }

        public override bool CapsStateSaved
        {
            get { return false; }
        }
    }
}
