/*
 * Builds the text for an incoming robbery or capture event. It assembles optional sentence
 * fragments, each empty when its condition fails. These are passed with the base names, the
 * localized attacker name and a win/lose label into the event's configured template.
 */
using UnityEngine;
using AstroLords.Quests;
using AstroLords.Configs;
using AstroLords.Domain.Events;

namespace AstroLords.UI.Events
{
	public class IncomingRobberyEventItemData : BaseEventItemData
	{
		public IncomingRobberyEventItemData(IncomingRobberyEventInfo eventInfo) : base(eventInfo) 
		{
			// Radar and cannon notices are added only for positive counts, and they appear only
			// inside the destroyed-starbase fragment.
			string brokenUpgrades = string.Empty;
			if (eventInfo.starbase.destroyedRadarCount > 0)
				brokenUpgrades += string.Format(getLocalizedValue("BROKEN_RADAR"), eventInfo.starbase.destroyedRadarCount);

			if (eventInfo.starbase.destroyedCannonCount > 0)
				brokenUpgrades += string.Format(getLocalizedValue("BROKEN_CANNON"), eventInfo.starbase.destroyedCannonCount);
			
			// The spent-resources fragment is empty when the summed quantity is zero.
			string basePart = eventInfo.starbase.spent.GetSumQuantity() == 0 ? string.Empty : getLocalizedValue("STARBASE_SPENT") + parseResources(eventInfo.starbase.spent) + ".";
			string lordPart = eventInfo.assistantUserNames.Count == 0 ? string.Empty : getLocalizedValue("ASSISTANCE_LORDS") + parseArray(eventInfo.assistantUserNames);
			string basesPart = eventInfo.assistantBaseNames.Count == 0 ? string.Empty : getLocalizedValue("ASSISTANCE_BASES") + parseArray(eventInfo.assistantBaseNames);
			// isWin chooses both the captured/robbed wording here and the win/lose label below; a
			// null or empty robbed set drops this fragment.
			string battlePart = eventInfo.robbed != null && !eventInfo.robbed.IsEmpty ? getLocalizedValue(eventInfo.isWin ? "CAPTURED" : "ROBBED") + parseResources(eventInfo.robbed) + "." : string.Empty;
			string resourcesPart = eventInfo.starbase.isStarbaseDestroyed ? getLocalizedValue("DESTROYED_STARBASE") + brokenUpgrades + "." : string.Empty;
			string shieldPart = eventInfo.starbase.isStarbaseDisabled ? getLocalizedValue("DISABLED_STARBASE") + "." : string.Empty;
			
			localizationInfo = GetLocalizationInfo(eventInfo.baseName, eventInfo.GetBaseNameByPlayerType(eventInfo.sourceBaseName), Services.DiplomacyService.GetLocalizedUsername(eventInfo.username, eventInfo.playerType), lordPart, basesPart, getLocalizedValue(eventInfo.isWin ? "BATTLE_WIN" : "BATTLE_LOSE"), battlePart, basePart, resourcesPart, shieldPart);
		}
	}
}
