/*
 * Formats an incoming espionage event from the battle log, the attacker and the target base.
 */
using System;
using AstroLords.Configs;
using AstroLords.Domain.Events;
using AstroLords.Helpers;
using AstroLords.Player;

namespace AstroLords.UI.Events
{
    public sealed class IncomingEspionageEvetItemData : BaseEventItemData
    {
        public IncomingEspionageEvetItemData(IncomingEspionageEventInfo eventInfo) : base(eventInfo)
        {
            // Some values repeat: enemy spies are {0} and {5}, access level {3} and {9}. {8}
            // counts surviving enemy spies, never below 0, so 4 sent and 6 lost gives 0. {10} to
            // {12} are base name, longitude and latitude.
            localizationInfo = GetLocalizationInfo(new object[]
            {
                eventInfo.battleLog.enemySpies,
                eventInfo.username, eventInfo.baseName, eventInfo.accessLevelId,
                eventInfo.battleLog.spies, eventInfo.battleLog.enemySpies, 
                eventInfo.battleLog.lostedSpies, eventInfo.battleLog.enemyLostedSpies,
                Math.Max(eventInfo.battleLog.enemySpies - eventInfo.battleLog.enemyLostedSpies, 0),
                eventInfo.accessLevelId,
                eventInfo.baseInfo.name, eventInfo.baseInfo.ShownLocationInfo.longitude,
                eventInfo.baseInfo.ShownLocationInfo.latitude
                
            });
        }

        
        
    }
}
