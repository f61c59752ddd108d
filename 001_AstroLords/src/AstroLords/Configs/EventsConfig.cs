/*
 * Holds event-storage limits read from server config data and exposes the most recently
 * constructed object through the static Instance.
 */
using Astrolords.Datatypes;

namespace AstroLords.Configs
{
    public sealed class EventsConfig : AstroLords.Domain.BaseDataConfigInfo
    {
        public readonly int maxNotificationsInBar;
        public readonly int EventsLimit;
        public readonly int ExplorationEventsLimit;
        public readonly int archiveSizeLimit;
        public readonly int storageSizeLimit;

        public EventsConfig()
        {
            // Every construction replaces Instance, including the data constructor, which chains
            // here first. The last EventsConfig built is therefore the one readers see.
            Instance = this;
        }

        public EventsConfig(CommandData data)
            : this()
        {
            maxNotificationsInBar = data.GetInt("maxNotificationsInBar");
            
            // EventsLimit takes the storageSizeLimit value. The storageSizeLimit field below reads
            // the same key again, but only when it is present, and otherwise stays 0.
            EventsLimit = data.GetInt("storageSizeLimit");
            // If the per-type section or its EXPLORATION_MISSION entry is missing, the exploration
            // limit falls back to int.MaxValue, which leaves it effectively unbounded.
            if (data.ContainsKey("storageSizeLimitByTypes"))
            {
                CommandData typesLimits = data.GetCommandData("storageSizeLimitByTypes");
                if (typesLimits.ContainsKey("EXPLORATION_MISSION"))
                {
                    ExplorationEventsLimit = typesLimits.GetInt("EXPLORATION_MISSION");
                }
                else
                {
                    ExplorationEventsLimit = int.MaxValue;
                }
            }
            else
            {
                ExplorationEventsLimit = int.MaxValue;
            }

            archiveSizeLimit = data.GetInt("archiveSizeLimit");

            if (data.ContainsKey("storageSizeLimit"))
            {
                storageSizeLimit = data.GetInt("storageSizeLimit");
            }
        }

        public static EventsConfig Instance { get; private set; }
    }
}
