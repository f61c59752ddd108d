/*
 * Base for all missions parsed from server command data. The constructor runs the virtual
 * ApplyCommandData, so subclass overrides parse their own keys before their constructor bodies
 * run. Overridable properties build on the parsed ids, dates and ownership in a chain:
 * isInProgress feeds resultStatus, resultStatus feeds IsFinished, and these drive the status text,
 * filter flags, cancel rights and finish time. The flight members pick the source and destination
 * by direction and interpolate the current position from the server tick between the previous and
 * next update dates.
 */
using System;
using System.Collections.Generic;
using Assets.Scripts.AstroLords.Config;
using Astrolords.Datatypes;
using AstroLords.Base;
using AstroLords.Commands;
using AstroLords.Domain.Base;
using AstroLords.Domain.Diplomacy;
using AstroLords.Player;
using AstroLords.Services;

namespace AstroLords.Domain.Missions
{
    /**
     * Base class for missions.
     */
    [Serializable]
    public abstract class MissionInfo : ICommandAdapter
    {
        /**
         * Unique id of the mission.
         */
        public string id;
        /**
         * Type of the mission.
         */
        public MissionType type;
        /**
         * This date when mission must be updated (in the next stage).
         */
        public long nextUpdateDate;
        /**
         * Previous stage update date.
         */
        public long previousUpdateDate;
        /**
         * Mission travelling time (in seconds).
         */
        public long travellingTime;
        /**
         * Is this mission must be accelerated (it is not returning after cancelling).
         */
        public bool accelerated;
        /**
         * Is this mission was canceled.
         */
        public bool canceled;
        /**
         * Source of the mission.
         */
        public BaseInfo source;
        /**
         * Mission ownership
         */
        public MissionAccessory accessory;
        /**
         * Owner player type
         */
        public PlayerType playerType;

        /// <summary>
        /// With null data every field keeps its default; otherwise the virtual ApplyCommandData
        /// runs here, before any subclass constructor body.
        /// </summary>
        public MissionInfo(CommandData data) {
            if (data == null) {
                return;
            }
            ApplyCommandData(data);
        }
        
        /**
         * Indicates does this type of missions updates user's generals.
         */
        public abstract bool UpdatesGenerals
        {
            get;
        }

        /**
         * Check if mission will update diplomacy.
         */
        public abstract bool UpdatesDiplomacy
        {
            get;
        }

        public abstract IReadonlyOortLocationModel DestinationLocation
        {
            get;
        }

        public long RemainingTime
        {
            // The server tick is subtracted from the next update date: next 1000 and tick 900 give
            // 100, and the value turns negative once the date has passed.
            get { return nextUpdateDate - AppGlobalVariables.ServerTick; }
        }

        public long FinishTime {
            get {
                // -1 marks a mission that is not finished.
                return IsFinished ? nextUpdateDate : -1;
            }
        }

        /**
         * Stores destination info.
         */
        public virtual MissionDestinationBaseInfo destination
        {
            get;
            set;
        }

        public long SourceId
        {
            get
            {
                if (source == null)
                {
                    // -1 stands for a mission without a source base.
                    return -1;
                }
                else
                {
                    return source.id;
                }
            }
        }

        public virtual long DestinationId
        {
            get
            {
                // -1 when there is no destination, or the destination has no base.
                if (destination == null || destination.destinationBase == null)
                {
                    return -1;
                }
                else
                {
                    return destination.destinationBase.id;
                }
            }
        }

        public virtual void ApplyCommandData(CommandData data) {
            id = data.GetString("id");
            type = EnumUtils.parse<MissionType>(data.GetInt("type"));
            // Missing dates default to 0.
            nextUpdateDate = data.ContainsKey("nextUpdateDate") ? data.GetLong("nextUpdateDate") : 0;
            previousUpdateDate = data.ContainsKey("previousUpdateDate") ? data.GetLong("previousUpdateDate") : 0;
            travellingTime = data.ContainsKey("travellingTime") ? data.GetLong("travellingTime") : 0;
            accelerated = data.GetBool("accelerated");
            canceled = data.GetBool("canceled");
            // This is null when the data has no "sourceBase".
            source = data.getTypeOrNull<BaseInfo>("sourceBase");

            CommandData accessoryData = data.GetCommandDataOrNull("ownership");
            // Without ownership data, accessory, player type and the stored user name keep their
            // current values, and the alien source name step is skipped.
            if (accessoryData == null) {
                return;
            }

            accessory = EnumUtils.parse<MissionAccessory>(accessoryData.GetInt("type"));
            if (accessory != MissionAccessory.OWN) { // if non-own mission
                // Only non-own missions store a name here; own missions rely on the fallback in
                // the userName getter.
                string playerName = accessoryData.GetString("playerName");
                _userName = playerName.ToUpper(); // player who execute missin
            }
            // The previous player type is kept when the key is missing.
            playerType = accessoryData.ContainsKey("playerType") ? EnumUtils.parse<PlayerType>(accessoryData.GetInt("playerType")) : playerType;
            // An alien source base without a name takes the mission's user name.
            if( source != null && string.IsNullOrEmpty(source.name) && playerType == PlayerType.ALIEN) {
                source.name = userName;
            }
        }

        private string _userName;

        public string userName {
            get {
                // For own missions with no stored name, the shown player's name is used.
                if (accessory == MissionAccessory.OWN && string.IsNullOrEmpty(_userName))
                {
                    return BaseView2.ShownPlayer.Name;
                }
                return _userName;
            } set {
                // Null, empty and a single space are ignored, so the previous name is kept.
                if (string.IsNullOrEmpty (value) || value.Equals (" ")) {
                    return;
                }
                _userName = value;
            }
        }

        public string OriginalUsername {
            // Returns the stored name without the own-mission fallback, so it may be null.
            get { return _userName; }
        }

        public virtual string GetFormatedMissionType {
            get {
                string result = LocalizedTitle;
                string status = LocalizedStatus;
                // A non-empty status goes on a second line in parentheses: title "Attack" and
                // status "Returning" give "Attack\n(Returning)".
                if (!string.IsNullOrEmpty(status)) {
                    result = string.Format("{0}\n({1})", result, status);
                }
                return result;
            }
        }

        public virtual string LocalizedTitle {
            get {
                return AstroLordsLocalization.getFormat("MISSION_TYPE_TITLE_{0}", type.ToString());
            }
        }
        
        public virtual string LocalizedStatus {
            get {
                // Checks run in order: canceled, finished, moving to destination, returning. With
                // the base defaults, an uncanceled mission reports moving to destination.
                if (canceled) {
                    return AstroLordsLocalization.getValue("CANCELED");
                }
                
                if (IsFinished) {
                    return AstroLordsLocalization.getValue("MISSION_FINISHED");
                }

                if (isMovingToDestination) {
                    return AstroLordsLocalization.getValue("MISSION_STATUS_MOVING_TO_DESTINATION");
                }

                if (isReturning) {
                    return AstroLordsLocalization.getValue("RETURNING");
                }

                return string.Empty;
            }
        }

        protected static List<LordInfo> GetCapsFromIds(long[] ids, string playerName) {
            List<LordInfo> lords = new List<LordInfo>();
            // One entry per id, in the order of the ids, taken from the named player's generals.
            for (int i = 0; i < ids.Length; i++) {
                LordInfo lord = PlayerModel.GetPlayer(playerName).GetGeneralById(ids[i], false);
                lords.Add(lord);
            }
            return lords;
        }

        public virtual string LocalizedSourceName
        {
            get
            {
                // source is read directly, so a source base is required here.
                return source.name;
            }
        }

        public virtual string LocalizedDestinationName
        {
            get
            {
                if( destination!=null && destination.destinationBase != null)
                {
                    return destination.destinationBase.name;
                }
                return string.Empty;
            }
        }

        public virtual string LocalizedDestinationCoo
        {
            get
            {
                if (destination != null && destination.destinationBase != null)
                {
                    return destination.destinationBase.ShownLocationInfo.getFormatedLocation;
                }
                return string.Empty;
            }
        }

        public virtual FilterMissionFlags filterType {
            get {
                return FilterMissionFlags.Unknown;
            }
        }

        public virtual MissionResultStatus resultStatus {
            get {
                // With the base isInProgress, which is false, any canceled mission counts as
                // CANCELED and any other as IN_PROGRESS.
                if (canceled && !isInProgress) {
                    return MissionResultStatus.CANCELED;
                }
                
                return MissionResultStatus.IN_PROGRESS;
            }
        }

        public virtual bool isInProgress {
            get {
                return false;
            }
        }
        
        public long arrivalDate {
            get {
                // long.MaxValue maps to 0 before conversion to a local date.
                if (nextUpdateDate == long.MaxValue) {
                    return 0;
                } else {
                    return nextUpdateDate;
                }
            }
        }
        
        public DateTime getArrivalDate {
            get {
                return AppUtils.localDateByTimestamp(arrivalDate);
            }
        }
        
        public string getFomattingArrivalDate {
            get {
                return getArivalDateFormated;
            }
        }

        public string getArivalDateFormated {
            get {
                // Two spaces separate the date from the time.
                return string.Format("{0:dd/MM/yy  HH:mm:ss}", getArrivalDate);
            }
        }

        protected virtual FilterMissionFlags handleFilter(FilterMissionFlags result) {
            // Missions in progress gain the Current flag; all others gain Finished.
            if (isInProgress) {
                result |= FilterMissionFlags.Current;
            } else {
                if (canceled || !isInProgress) {
                    return result | FilterMissionFlags.Finished;
                }

                result = (resultStatus == MissionResultStatus.RESULT_SUCCESS || resultStatus == MissionResultStatus.RESULT_FAULT) ? result | FilterMissionFlags.Finished : result;
            }
            
            return result;
        }

        public override string ToString() {
            return string.Format("[{0}: id={1}, filterType={2}, resultStatus={3}, status={4}, isInProgress={5}, nextUpdateDate={6}, canceled={7}, isReturning={8}]", base.ToString(), id, filterType, resultStatus, customStatus, isInProgress, AppUtils.dateByTimestamp(nextUpdateDate), canceled, isReturning);
        }

        protected virtual object customStatus {
            get {
                return resultStatus;
            }
        }

        public virtual void OnMissionCreated() { }

        public virtual void OnMissionFinished() { }

        public virtual bool IsFinished {
            get {
                // Any status other than IN_PROGRESS, including CANCELED, counts as finished.
                return resultStatus != MissionResultStatus.IN_PROGRESS;
            }
        }

        public virtual List<LordInfo> GetLords() {
            return null;
        }

        public virtual bool isReturning
        {
            get
            {
                return false;
            }
        }
        
        public virtual bool isMovingToDestination
        {
            get
            {
                return true;
            }
        }

        public virtual bool CanBeCanceled
        {
            get
            {
                // Only own missions that are unfinished, uncanceled and still moving out can be
                // canceled.
                return !IsFinished && !canceled && accessory == MissionAccessory.OWN && isMovingToDestination;
            }
        }

        public virtual float FlightProgress {
            get {
                // Missions not in progress are drawn at their end point.
                if (!isInProgress) {
                    return 1f;
                }

                // Equal dates would divide by zero, so progress is 0.
                if (nextUpdateDate == previousUpdateDate) {
                    return 0f;
                }

                // This is the fraction of the leg that has elapsed: previous 100, next 300 and
                // tick 150 give 0.25. It is not clamped, so past the next date it exceeds 1.
                return (float)(AppGlobalVariables.ServerTick - previousUpdateDate) / (float)(nextUpdateDate - previousUpdateDate);
            }
        }

        public virtual IReadonlyOortLocationModel FlightSource {
            get {
                // Returning missions fly from the destination back to the source.
                return isMovingToDestination ? source.Location : DestinationLocation;
            }
        }

        public virtual String FlightSourceUsername {
            get {
                return OriginalUsername;
            }
        }
        
        public virtual IReadonlyOortLocationModel FlightDestination {
            get {
                return isMovingToDestination ? DestinationLocation: source.Location;
            }
        }

        public virtual String FlightDestinationUsername {
            get {
                return string.Empty;
            }
        }

        public bool MultiplayerMission {
            get {
                string sourceUsername = FlightSourceUsername;
                string destinationUsername = FlightDestinationUsername;
                // Equal names or an empty destination name mean a single-player flight; the base
                // destination name is empty, so only overrides can make this true.
                if (sourceUsername == destinationUsername || string.IsNullOrEmpty(destinationUsername)) {
                    return false;
                }
                return true; 
            }
        }

        public IReadonlyOortLocationModel CurrLocation {
            get {
                // Linear interpolation between the two ends by FlightProgress.
                return OortLocationModel.Lerp(FlightSource, FlightDestination, FlightProgress);
            }
        }

        public virtual bool IsInBattle {
            get {
                return false;
            }
        }

        public virtual List<LordInfo> Lords {
            get {
                return null;
            }
        }

        public virtual bool CapsStateSaved {
            get {
                return true; // normal moving mission saves caps state even if the is move back.
            }
        }

        public virtual string DestinationIco {
            get {
                return string.Empty;
            }
        }
    }
}
