/*
 * Event record that adds target and source base names to the common event fields. Both keys are
 * optional and stay null when missing. The source name is read from the "sourceBase" key, not from
 * "sourceBaseName", and CounterEspionageEventInfo builds on this class.
 */
using AstroLords.Base;
using AstroLords.Cards;
using AstroLords.Configs;
using AstroLords.Domain.Base;
using AstroLords.Domain.Diplomacy;
using AstroLords.Domain.Misc.Delta;
using AstroLords.Domain.Missions.Result;
using AstroLords.Player;
using AstroLords.Quests;
using AstroLords.Services;
using AstroLords.UI.Events;
using AstroLords.Util;
using Astrolords.Datatypes;
using UnityEngine;
using Astrolords.Formulas;
using WindowNameEnum = AstroLords.Configs.WindowConfig.WindowNameEnum;


namespace AstroLords.Domain.Events
{
    public class EventWithBaseInfo : BaseEventInfo
    {
        public readonly string baseName;
        public readonly string sourceBaseName;
        public EventWithBaseInfo(CommandData data) : base(data)
        {
            if (data.ContainsKey("baseName"))
            {
                this.baseName = data.GetString("baseName");
            }
            if (data.ContainsKey("sourceBase"))
            {
                this.sourceBaseName = data.GetString("sourceBase");
            }
        }
    }
}
