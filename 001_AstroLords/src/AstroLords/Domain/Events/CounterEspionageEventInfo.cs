/*
 * Counterespionage event that adds an untyped list of bases, a battle log, a connection flag and
 * an optional union name to the base-name fields. union stays null when its key is absent, while
 * the other three keys are read unconditionally.
 */
using System.Collections;
using AstroLords.Base;
using Astrolords.Datatypes;
using AstroLords.Cards;

namespace AstroLords.Domain.Events
{
    public class CounterEspionageEventInfo : EventWithBaseInfo
    {
        public readonly ArrayList bases;
        public readonly BattleLogInfo battleLog;
        public readonly string union;
        public readonly bool isConnected;

        public CounterEspionageEventInfo(CommandData data) : base(data)
        {
            this.bases = data.GetArray("bases");
            this.battleLog = new BattleLogInfo(data.GetCommandData("battleLog"));
            this.isConnected = data.GetBool("connected");
            if (data.ContainsKey("union"))
            {
                this.union = data.GetString("union");
            }
        }
    }
}
