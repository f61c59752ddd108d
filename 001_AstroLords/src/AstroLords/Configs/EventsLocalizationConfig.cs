/*
 * Builds per-event display settings from a localization JSON asset, on top of the base constructor
 * registering the whole JSON as a language. Each element of the events array becomes a
 * QuestViewConfig keyed by an integer event type. An element's optional descriptionKeys block is
 * registered as extra localization. GetEventSettings is the lookup and returns a default config
 * for unknown types, and the shared instance is fetched from ConfigController.
 */
using System.Collections.Generic;
using Astrolords.Datatypes;
using Assets.Scripts.Utilities;
using AstroLords.Domain;
using AstroLords.Domain.Events;
using AstroLords.Quests;

namespace AstroLords.Configs
{
    public sealed class EventsLocalizationConfig : LocalizationConfig
    {
        /// <summary>
        /// Maps an integer event type to its view settings. Only entries whose name resolves to a
        /// type are stored here.
        /// </summary>
        private Dictionary<int, QuestViewConfig> _eventsViewSettings;

        public EventsLocalizationConfig(ConfigAssetStruct assetStruct, string jsonData)
            : base(assetStruct, jsonData)
        {
            _eventsViewSettings = new Dictionary<int, QuestViewConfig>();
            // The same JSON is parsed again into CommandData so the events array can be read.
            CommandData data = CommandDataConverter.FromJsonStringToCommandData(jsonData, assetStruct.ConfigName);
            System.Collections.ArrayList resLine = data.GetArray("events");
            foreach (CommandData el in resLine)
            {
                // Every field is optional. Missing text fields stay empty strings, and the advisor
                // type stays MAIN.
                string eventName = string.Empty;
                string title = string.Empty;
                string description = string.Empty;
                string spriteAtlas = string.Empty;
                string sprite = string.Empty;
                Advisors type = Advisors.MAIN;

                if (el.ContainsKey("name"))
                {
                    eventName = el.GetString("name");
                }
                if (el.ContainsKey("title"))
                {
                    title = el.GetString("title");
                }
                if (el.ContainsKey("description"))
                {
                    description = el.GetString("description");
                }
                if (el.ContainsKey("type"))
                {
                    // Enum.Parse throws ArgumentException when the string is not an Advisors
                    // member name, so one unknown type aborts the whole constructor.
                    type = (Advisors)System.Enum.Parse(typeof(Advisors), el.GetString("type"));
                }
                if (el.ContainsKey("iconFromClientAtlas"))
                {
                    spriteAtlas = el.GetString("iconFromClientAtlas");
                }
                if (el.ContainsKey("iconFromClientPicName"))
                {
                    sprite = el.GetString("iconFromClientPicName");
                }

                // Unlike the other text fields, a missing server icon URL stays null rather than
                // empty.
                string iconFromServerURL = null;
                if (el.ContainsKey("iconFromServerURL"))
                {
                    iconFromServerURL = el.GetString("iconFromServerURL");
                }

                PointerToScience associatedScience = null;
                if (el.ContainsKey("associatedScience"))
                {
                    CommandData associatedScienceData = el.GetCommandData("associatedScience");

                    // The category must be an exact TreeScienceType member name or Enum.Parse
                    // throws. The name and level keys are read whenever associatedScience exists.
                    TreeScienceType scienceType = (TreeScienceType)System.Enum.Parse(typeof(TreeScienceType), associatedScienceData.GetString("category"));
                    string scienceName = associatedScienceData.GetString("name");
                    int scienceLevel = associatedScienceData.GetInt("level");

                    associatedScience = new PointerToScience(scienceType, scienceName, scienceLevel);
                }

                PointerToBuilding associatedBuilding = null;
                if (el.ContainsKey("associatedBuilding"))
                {
                    CommandData associatedBuildingData = el.GetCommandData("associatedBuilding");

                    // Building types go through Entity.NameToEntityType, while the bullet type
                    // below is parsed directly against the EntityType member names.
                    EntityType buildingType = Entity.NameToEntityType(associatedBuildingData.GetString("type"));
                    int buildingLevel = associatedBuildingData.GetInt("level");

                    associatedBuilding = new PointerToBuilding(buildingType, buildingLevel);
                }

                PointerToBullet associatedBullet = null;
                if (el.ContainsKey("associatedBullet"))
                {
                    CommandData associatedBulletData = el.GetCommandData("associatedBullet");

                    EntityType bulletType =
                        (EntityType)
                            System.Enum.Parse(typeof(EntityType), associatedBulletData.GetString("type"));

                    associatedBullet = new PointerToBullet(bulletType);
                }

                // Both substitution lists stay null when absent and are passed on as raw
                // ArrayLists.
                System.Collections.ArrayList substitutableStringFields = null;
                if (el.ContainsKey("StringFieldsForSubstitution"))
                {
                    substitutableStringFields = el.GetArray("StringFieldsForSubstitution");
                }

                System.Collections.ArrayList substitutableEntityFields = null;
                if (el.ContainsKey("EntityTypeFieldsForSubstitution"))
                {
                    substitutableEntityFields = el.GetArray("EntityTypeFieldsForSubstitution");
                }

                QuestViewConfig eventViewSettings = new QuestViewConfig(
                    eventName,
                    title,
                    description,
                    iconFromServerURL,
                    associatedScience,
                    associatedBuilding,
                    associatedBullet,
                    type,
                    sprite,
                    spriteAtlas,
                    stringFieldsForSubstitution:substitutableStringFields,
                    entityTypeFieldsForSubstitution:substitutableEntityFields);

                // Resolves the dictionary key. A name matching an EventsType member yields that
                // member's value, a numeric name such as "12" yields 12, and anything else leaves
                // -1.
                int eventType = -1;
                if (System.Enum.IsDefined(typeof(EventsType), eventName))
                {
                    eventType = (int)System.Enum.Parse(typeof(EventsType), eventName);
                }
                else
                {
                    int parsedEventType;
                    if (int.TryParse(eventName, out parsedEventType))
                    {
                        eventType = parsedEventType;
                    }
                }

                // Entries without a resolvable type are left out of the lookup, and so is an entry
                // literally named "-1". Dictionary.Add throws if two entries resolve to the same
                // type.
                if (eventType != -1)
                {
                    _eventsViewSettings.Add(eventType, eventViewSettings);
                }

                // descriptionKeys is registered even for entries that were not stored. The last
                // argument is the event name plus an underscore, where the base class passes an
                // empty string.
                if (el.ContainsKey("descriptionKeys"))
                {
                    AstroLordsLocalization.addLanguage((string)assetStruct.assetValue, el.GetCommandData("descriptionKeys").ToJson(), assetStruct.ConfigName, eventName + "_");
                }
            }
        }

        public static EventsLocalizationConfig Instance
        {
            get
            {
                return ConfigController.Instance.getConfig<EventsLocalizationConfig>();
            }
        }

        /// <summary>
        /// Never returns null. Unknown types get a freshly built default config with fixed text and
        /// an empty server icon URL.
        /// </summary>
        public QuestViewConfig GetEventSettings(int eventTypeInd)
        {
            if (_eventsViewSettings.ContainsKey(eventTypeInd))
            {
                return _eventsViewSettings[eventTypeInd];
            }
            
            return new QuestViewConfig("NoName", "No title", "No description", string.Empty, null, null, null, Advisors.MAIN, "no pic", "no pic atlas");
        }
    }
}
