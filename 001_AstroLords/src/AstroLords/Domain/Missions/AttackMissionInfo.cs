/*
 * Abstract base for attack missions. It sorts them into filter groups by who owns the mission. It
 * maps the battle outcome, which subclasses supply through isAttackerWin, to a result.
 */
using AstroLords.Base;
using Astrolords.Datatypes;

namespace AstroLords.Domain.Missions
{
    public abstract class AttackMissionInfo : MissionWithDestination
    {
        public AttackMissionInfo(CommandData data) : base(data)
        {
        }

        public override FilterMissionFlags filterType
        {
            get
            {
                // OWN goes to MyAttacks, UNION goes to Allies, and any other accessory goes to
                // IncomingAttacks.
                if (accessory == MissionAccessory.OWN)
                    return (handleFilter(FilterMissionFlags.MyAttacks));
                if (accessory == MissionAccessory.UNION)
                {
                    return (handleFilter(FilterMissionFlags.Allies));
                }
                return (handleFilter(FilterMissionFlags.IncomingAttacks));
            }
        }

        public override MissionResultStatus resultStatus
        {
            get
            {
                if(canceled)
                {
                    return MissionResultStatus.CANCELED;
                }
                // There is no in-progress case here. Unless the mission is canceled, the result
                // follows isAttackerWin, inverted for incoming attacks.
                return (accessory == MissionAccessory.INCOMING_ATTACK)
                           ? (isAttackerWin ? MissionResultStatus.RESULT_FAULT : MissionResultStatus.RESULT_SUCCESS)
                           : (isAttackerWin ? MissionResultStatus.RESULT_SUCCESS : MissionResultStatus.RESULT_FAULT);
            }
        }

        public override string LocalizedStatus
        {
            get
            {
                return base.LocalizedStatus;
            }
        }

        protected abstract bool isAttackerWin
        {
            get;
        }
    }
}
