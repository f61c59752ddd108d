/*
 * Builds text for config-driven events by passing the event's CommandData to the base substitution
 * logic; any other event type logs an error and leaves localizationInfo unset.
 */
using Astrolords.Datatypes;
using AstroLords.Configs;
using AstroLords.Domain.Events;

namespace AstroLords.UI.Events {
    public class ConfigurableEventItemData : BaseEventItemData {
        public ConfigurableEventItemData(BaseEventInfo eventInfo) : base(eventInfo) {
            var configurable = eventInfo as ConfigurableEventInfo;
            if (configurable == null) {
                UnityEngine.Debug.LogError("ConfigurableEventItemData error");
                return;
            }
            
            localizationInfo = GetConfigurableLocalizationInfo(configurable.EventData);
        }
    }
}
