/*
 * Models spies evacuating to this player's base from another player, who may be an alien. It
 * records the spy count, the sender's name and the sender's type. It presents the flight as a
 * return: only MOVING_TO_DESTINATION counts as in progress and returning, and every later status
 * is a success.
 */
using Assets.Scripts.Datatypes;
using Astrolords.Datatypes;
using AstroLords.Domain.Diplomacy;

namespace AstroLords.Domain.Missions
{
    public class EvacuationSpiesMissionInfo : MissionWithBaseDestination
    {
        public EvacuationSpiesMissionStatus status;
        public int spies;
        public string sourceUsername;
        public PlayerType playerType;

        public EvacuationSpiesMissionInfo(CommandData data) : base(data)
        {
        }

        public string SourceUsernameShown
        {
            get
            {
                if (playerType == PlayerType.ALIEN)
                {
                    // An alien is shown as the localized alien label, a space, then the name.
                    return AstroLordsLocalization.getValue("GAME_ALIEN") + " " + sourceUsername;
                }

                return sourceUsername;
            }
        }

        public string SourceBaseNameShown
        {
            get
            {
                if (playerType == PlayerType.ALIEN)
                {
                    // For aliens, the base name is replaced by the same label-and-name text used
                    // for the username.
                    return AstroLordsLocalization.getValue("GAME_ALIEN") + " " + sourceUsername;
                }

                return source.name;
            }
        }

        public override void ApplyCommandData(CommandData data)
        {
            base.ApplyCommandData(data);
            status = data.GetInt("status").parse<EvacuationSpiesMissionStatus>();
            spies = data.GetInt("spies");
            // The sender's name is stored upper-cased. Both shown names and FlightSourceUsername
            // use that form.
            sourceUsername = data.GetString("playerName").ToUpper();
            playerType = data.GetInt("playerType").parse<PlayerType>();
        }

        public override MissionResultStatus resultStatus
        {
            get
            {
                if (status == EvacuationSpiesMissionStatus.MOVING_TO_DESTINATION)
                {
                    return MissionResultStatus.IN_PROGRESS;
                }
                return MissionResultStatus.RESULT_SUCCESS;
            }
        }

        public override FilterMissionFlags filterType
        {
            get { return handleFilter(FilterMissionFlags.SpyEvacuation); }
        }

        public override bool isReturning
        {
            // Returning and in progress use the same test, so both become false once the status
            // leaves MOVING_TO_DESTINATION.
            get { return status == EvacuationSpiesMissionStatus.MOVING_TO_DESTINATION; }
        }

        public override bool isInProgress
        {
            get { return status == EvacuationSpiesMissionStatus.MOVING_TO_DESTINATION; }
        }

        protected override object customStatus
        {
            get { return status; }
        }

        public override bool isMovingToDestination
        {
            get
            {
                return false;
            }
        }

        public override bool UpdatesGenerals
        {
            get { return false; }
        }

        /// <summary>
        /// The flight is shown as running from the sender to this mission's user.
        /// </summary>
        public override string FlightSourceUsername
        {
            get { return sourceUsername; }
        }

        public override string FlightDestinationUsername
        {
            get { return userName; }
        }

        public override bool UpdatesDiplomacy
        {
            get { return true; }
        }
    }
}
