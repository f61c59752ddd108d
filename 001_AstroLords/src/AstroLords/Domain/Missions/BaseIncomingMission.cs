/*
 * Wraps server command data about a mission arriving at one of the player's bases. The data
 * constructor passes it to the virtual ApplyCommandData, which keeps the whole object in Data and
 * reads the base id, mission id and ownership type from its nested "data" entry. The subclasses
 * add only constructors, except the espionage result, which also asks the event service to build
 * an event from that same nested entry. The parameterless constructors parse nothing, so baseId
 * stays 0, missionId null and accessory INCOMING_ATTACK.
 */
using Astrolords.Datatypes;
using AstroLords.Commands;
using AstroLords.Services;
using AstroLords.Domain.Events;

namespace AstroLords.Domain.Missions
{
    /**
     * Represents incoming missions received on the base.
     */
    public class BaseIncomingMission : ICommandAdapter
    {
        /// <summary>
        /// This default is kept whenever the data has no ownership entry, because ApplyCommandData
        /// returns before it reaches this field.
        /// </summary>
        public MissionAccessory accessory = MissionAccessory.INCOMING_ATTACK;
        public int baseId;

        public string missionId;

        public CommandData Data;

        public BaseIncomingMission()
        {
        }

        public BaseIncomingMission(CommandData data) {
            ApplyCommandData(data);
        }

        public virtual void ApplyCommandData(CommandData data) {
            Data = data;
            // From here on the parameter points at the nested entry, while Data still holds the
            // outer object.
            data = data.GetCommandData("data");
            // Missing keys give -1 for the base id and null for the mission id instead of failing.
            baseId = data.ContainsKey("baseId") ? data.GetInt("baseId") : -1;
            missionId = data.ContainsKey("missionId") ? data.GetString("missionId") : null;
            CommandData onwershipData = data.GetCommandDataOrNull("ownership");
            if (onwershipData == null) {
                return;
            }
            accessory = EnumUtils.parse<MissionAccessory>(onwershipData.GetInt("type"));
        }
    }

    /**
     * Represents incoming mission of CREATED type.
     */
    public class CreatedIncomingAttackInfo : BaseIncomingMission
    {
        public CreatedIncomingAttackInfo()
        {
        }

        public CreatedIncomingAttackInfo(CommandData data) : base(data)
        {
        }
    }

    /**
     * Represents incoming result of FINISH_ESPIONAGE mission.
     */
    public class IncomingEspionageResultInfo : BaseIncomingMission
    {
        private IncomingEspionageEventInfo _containedEvent;

        public IncomingEspionageResultInfo()
        {
        }

        public IncomingEspionageResultInfo(CommandData data) : base(data)
        {
            // This runs after the base constructor has parsed the data, so it replaces any type
            // read from an ownership entry.
            accessory = MissionAccessory.INCOMING_ATTACK;
        }

        public override void ApplyCommandData(CommandData data) {
            base.ApplyCommandData(data);
            // The base constructor calls this through the virtual ApplyCommandData, so the
            // contained event exists before this constructor body runs; the cast leaves it null if
            // the service returns another event type.
            _containedEvent = BaseService<EventService>.instance.CreateEventByCommandData(data.GetCommandData("data")) as IncomingEspionageEventInfo;
        }
    }

    /**
     * Represents incoming result of FINISH_ROBBERY mission.
     */
    public class IncomingRobberyResultInfo : BaseIncomingMission
    {
        public IncomingRobberyResultInfo()
        {
        }

        public IncomingRobberyResultInfo(CommandData data) : base(data)
        {
            accessory = MissionAccessory.INCOMING_ATTACK;
        }
    }
}
