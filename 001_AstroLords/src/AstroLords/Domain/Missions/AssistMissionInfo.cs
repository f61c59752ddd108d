/*
 * Extends the robbery mission with an assist mission id and the ids of the lords taking part, and
 * applies its own result mapping on top of the robbery statuses.
 */
using Astrolords.Datatypes;

namespace AstroLords.Domain.Missions
{
    public class AssistMissionInfo : RobberyMissionInfo
    {
        public string assistMissionId;
        public int[] lordIds;

        public AssistMissionInfo(CommandData data) : base(data)
        {
        }

        public override void ApplyCommandData(CommandData data)
        {
            base.ApplyCommandData(data);
            // When "missionId" is absent, assistMissionId keeps its previous value.
            if (data.ContainsKey("missionId"))
            {
                assistMissionId = data.GetString("missionId");
            }
            lordIds = ArrayUtils.convertArrayListTo<int>(data.GetArray("lords"));
        }

        /// <summary>
        /// Fills lordIds from the "lords" array as ints, the same way ApplyCommandData does.
        /// </summary>
        protected override void ParseLords(CommandData data)
        {
            lordIds = ArrayUtils.convertArrayListTo<int>(data.GetArray("lords"));
        }

        public override MissionResultStatus resultStatus
        {
            get
            {
                if (canceled)
                {
                    return MissionResultStatus.CANCELED;
                }
                if (status == RobberyMissionStatus.FINISHED)
                {
                    // On an incoming attack, a winning attacker is a fault for this side. For any
                    // other accessory, an attacker win is a success.
                    return (accessory == MissionAccessory.INCOMING_ATTACK)
                               ? (isAttackerWin ? MissionResultStatus.RESULT_FAULT : MissionResultStatus.RESULT_SUCCESS)
                               : (isAttackerWin ? MissionResultStatus.RESULT_SUCCESS : MissionResultStatus.RESULT_FAULT);
                }
                if (status == RobberyMissionStatus.MOVING_TO_DESTINATION || isInBattle || status == RobberyMissionStatus.RETURNING)
                {
                    return MissionResultStatus.IN_PROGRESS;
                }
                // Statuses that none of the checks above match fall back to the robbery mission's
                // result.
                return base.resultStatus;
            }
        }
    }
}
