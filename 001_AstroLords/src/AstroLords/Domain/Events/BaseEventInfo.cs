using System;
using AstroLords.Base;
using AstroLords.Localisation;
using AstroLords.Player;
using AstroLords.Quests;
using AstroLords.UI.Events;
using Astrolords.Datatypes;
using UnityEngine;
using AstroLords.Domain.Base;
using AstroLords.Domain.Misc;
using AstroLords.Domain.Diplomacy;
using AstroLords.Services;
using AstroLords.Providers;
using Astrolords.Formulas;
using AstroLords.Domain;
using WindowNameEnum = AstroLords.Configs.WindowConfig.WindowNameEnum;


namespace AstroLords.Domain.Events
{
#pragma warning disable 0618   
    public class BaseEventInfo
    {
        public readonly string id;
        [Obsolete]
        public EventsType type;
        public int typeNumber;
        public long time;
        public readonly string username;
        public PlayerType playerType;
        public bool IsChecked;
        public bool Viewed;

        public BaseEventInfo(CommandData commandData)
        {
            if (commandData.ContainsKey("viewed"))
            {
                Viewed = commandData.GetBool("viewed");
            }
            if (commandData.ContainsKey("id"))
            {
                id = commandData.GetString("id");
            }
            if (commandData.ContainsKey("type"))
            {
                typeNumber = commandData.GetInt("type");
                // For example, a code that EventsType does not define sets type to
                // CONFIGURABLE_EVENT, while typeNumber still keeps the original code.
                if (Enum.IsDefined(typeof(EventsType), typeNumber))
                {
                    type = (EventsType)typeNumber;
                }
                else
                {
                    type = EventsType.CONFIGURABLE_EVENT;
                }
            }
            if (commandData.ContainsKey("time"))
            {
                time = commandData.GetLong("time");
            }
            if (commandData.ContainsKey("username"))
            {
                username = commandData.GetString("username");
            }
            if (commandData.ContainsKey("playerType"))
            {
                playerType = EnumUtils.parse<PlayerType>(commandData.GetInt("playerType"));
            }
        }

        public QuestViewConfig GetLocalizationInfo()
        {
            // The localization info comes from the item data that EventsController finds for this
            // event.
            BaseEventItemData itemData = EventsController.getEventItemDataByItem(this);
            return itemData.localizationInfo;
        }

        public string GetBaseNameByPlayerType(string name)
        {
            // Only ALIEN events replace the name, with DiplomacyService.getBaseName for the
            // event's user. Any other player type returns the name passed in.
            return playerType == PlayerType.ALIEN ? DiplomacyService.getBaseName(username, playerType) : name;
        }
    }

	public class BaseEventItemInfo
	{
		public readonly string name;

		public BaseEventItemInfo()
		{
		}

		/// <summary>
		/// Unlike the event fields, "name" is read without a presence check.
		/// </summary>
		public BaseEventItemInfo(CommandData eventItenData)
		{
            name = eventItenData.GetString("name");
		}
	}
#pragma warning restore 0618
}
