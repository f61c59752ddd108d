/*
 * Parses a report of a spy attempt against the player's base. It reads the access level, the
 * battle log, the source base and its name. The nested "battleLog" and "sourceBase" records are
 * required.
 */
using AstroLords.Domain.Base;
using Astrolords.Datatypes;
using AstroLords.Domain.Missions.Result;

namespace AstroLords.Domain.Events
{
    public sealed class IncomingEspionageEventInfo : BaseEventInfo
    {
        public readonly string baseName;
        public readonly int accessLevelId;
        public readonly BattleLogInfo battleLog;
        public readonly BaseInfo baseInfo;
        public readonly int evacuatedSpies;

        public IncomingEspionageEventInfo(CommandData commandData) : base(commandData)
        {
            accessLevelId = commandData.GetInt("accessLevelId");
            battleLog = new BattleLogInfo(commandData.GetCommandData("battleLog"));
            baseInfo = new BaseInfo(commandData.GetCommandData("sourceBase"));
            baseName = commandData.GetString("baseName");
            // The count of evacuated spies is optional and defaults to 0 when the server omits it.
            evacuatedSpies = commandData.ContainsKey("evacuatedSpies") ? commandData.GetInt("evacuatedSpies") : 0;
        }
    }
}
