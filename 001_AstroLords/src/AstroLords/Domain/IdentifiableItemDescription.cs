/*
 * Obsolete description of a card-like item, built either from explicit values or from server data.
 * The data constructor has two paths. Entries with a "tritium" key are treated as a boss card,
 * read through BossCardModel, and return early. All other entries read the type, name, duration
 * and started flag, and take the duration from config when the data has none. The properties build
 * localization keys and icon lookups from the type name and item name, with quest cards handled
 * separately.
 */
using System;
using System.Text;
using AstroLords.Cards;
using AstroLords.Configs;
using AstroLords.Localisation;
using Astrolords.Datatypes;


namespace AstroLords.Domain
{
    [Obsolete]
    public class IdentifiableItemDescription : IIdentifableEntity
    {
        public readonly EntityType Type;
        public readonly string Name;
        public readonly long Duration;
        public readonly bool Started;
        public readonly int Id;
        public readonly int level;
        public readonly int tritium;

        /// <summary>
        /// level and tritium stay 0 on this path. They are filled only for boss entries.
        /// </summary>
        public IdentifiableItemDescription(EntityType type, string name, long duration, bool started, int id)
        {
            Name = name;
            Type = type;
            Duration = duration;
            Started = started;
            Id = id;
        }

        public IdentifiableItemDescription(CommandData data)
        {
            if (data.ContainsKey("id"))
            {
                Id = data.GetInt("id");
            }
            else
            {
                // -1 marks data that has no id.
                Id = -1;
            }
            if (data.ContainsKey("tritium"))
            {
                BossCardModel model = new BossCardModel(data);
                Type = EntityType.Boss;
                level = model.level;
                tritium = model.tritium;
                Name = Type.ToString();
                // The early return leaves Duration at 0 and Started at false for boss entries.
                return;
            }
            object typeObject = data.GetRawValue("type", null);
            // The type may arrive as a numeric code or as a type name string.
            if (typeObject is int)
            {
                Type = (EntityType)(int)typeObject;
            }
            else
            {
                Type = Entity.NameToEntityType(typeObject as string);
            }
            Name = data.GetString("name");
            // The duration is taken in order of preference: "duration", then "delay", then config
            // by type. For example, an Officer with neither key gets the time from
            // timeEnhancementConfigByKey(Name), and types without a config rule keep 0.
            if (data.ContainsKey("duration"))
            {
                Duration = data.GetLong("duration");
            }
            else if (data.ContainsKey("delay"))
            {
                Duration = data.GetLong("delay");
            }
            else
            {
                if (Type == EntityType.Officer || Type == EntityType.Improve)
                {
                    Duration = ConfigController.Instance.timeEnhancementConfigByKey(Name).time;
                }
                else if (Type == EntityType.Contract)
                {
                    Duration = ConfigContracts.GetContractDurationByName(Name);
                }
            }
            if (data.ContainsKey("started"))
            {
                Started = data.GetBool("started");
            }
            else
            {
                Started = false;
            }
        }
        public string GetLocalizationDescription
        {
            get
            {

                if (Type == EntityType.QuestCard)
                {
                    return AstroLordsLocalization.getValue("SHOP_QUEST_CARD_TITLE");
                }
                // Builds the lookup from the entity type name and the item name through the
                // "{0}S_{1}_TITLE" pattern.
                return AstroLordsLocalization.getFormat("{0}S_{1}_TITLE", Entity.EntityTypeToName(Type), Name);
            }
        }

        public UIAtlas GetLocalizationIconAtlas
        {
            get
            {
                if (Type == EntityType.QuestCard)
                {
                    return AtlasManager.GetAtlasByName("MainGUIAtlas");
                }
                return AtlasManager.GetAtlasByName("HangarAtlas");
            }
        }

        public string GetLocalizationIcon
        {
            get
            {
                if (Type == EntityType.QuestCard)
                {
                    return AtlasManager.GetIdentifyableEntityPicName(EntityType.QuestCard, Name);
                }
                // The picture name for cards other than quest cards follows the same pattern, with
                // the "_PICTURE" suffix.
                return AstroLordsLocalization.getFormat("{0}S_{1}_PICTURE", Entity.EntityTypeToName(Type), Name);
            }
        }
    }
}
