/*
 * Fills the market template with the usernames, base, quantity, the resource's localized weapon
 * title, the unit price rounded to two decimals and the total price rounded to a whole number.
 */
using System;
using AstroLords.Quests;
using AstroLords.Domain.Events;
using AstroLords.Services;

namespace AstroLords.UI.Events
{
	public class MarketEvetItemData : BaseEventItemData
	{		
		public MarketEvetItemData(MarketEventInfo eventInfo) : base(eventInfo)
		{
			localizationInfo = GetLocalizationInfo(eventInfo.username, eventInfo.baseName, eventInfo.quantity,
				AstroLordsLocalization.getFormat("weapons_{0}_TITLE", new object[] { Entity.EntityTypeToName(eventInfo.resourceType).ToString() }),
				Math.Round(eventInfo.PricePerUnit, 2), Math.Round(eventInfo.PricePerUnit * (double)eventInfo.quantity), eventInfo.username);
		}
	}
}
