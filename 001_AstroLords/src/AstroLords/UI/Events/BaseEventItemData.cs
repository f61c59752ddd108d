/*
 * Base of the per-event view data. Subclass constructors gather format arguments from their event
 * and store the result of GetLocalizationInfo or GetConfigurableLocalizationInfo in
 * localizationInfo, which the slot view reads for title, description, advisor and pictures. Both
 * builders fetch the template for the event's typeNumber from EventsLocalizationConfig, format its
 * title and description, and copy the remaining settings into a new QuestViewConfig. The protected
 * helpers turn containers, lists and short keys into localized text for those arguments.
 */
using System.Collections;
using UnityEngine;
using System;
using System.Collections.Generic;
using AstroLords.Cards;
using AstroLords.Configs;
using AstroLords.Domain;
using AstroLords.Domain.Events;
using AstroLords.Quests;
using Astrolords.Datatypes;

namespace AstroLords.UI.Events
{
    public abstract class BaseEventItemData
    {
        public readonly BaseEventInfo eventInfo;
        /// <summary>
        /// Null until a subclass constructor assigns it; holds the already formatted title and
        /// description plus the template's advisor and picture settings.
        /// </summary>
        public QuestViewConfig localizationInfo;

        public BaseEventItemData(BaseEventInfo eventInfo)
        {
            this.eventInfo = eventInfo;
        }
        
        /// <summary>
        /// Formats Title and Description with the same arguments, so {n} means the same value in
        /// both. Unlike the configurable variant it does not run ApplySubstitutes on the result.
        /// </summary>
        protected virtual QuestViewConfig GetLocalizationInfo(params object[] formatingArguments)
        {
            QuestViewConfig settings = EventsLocalizationConfig.Instance.GetEventSettings(eventInfo.typeNumber);
            // The Replace drops a closing brace that directly follows one fixed phrase before
            // formatting; String.Format throws FormatException on an unmatched brace or on a
            // placeholder index at or beyond the argument count.
            string description = String.Format(settings.Description.Replace(" tahliye edildi.}", " tahliye edildi."), formatingArguments);
            string title = String.Format(settings.Title, formatingArguments);
            return new QuestViewConfig(settings.Name, title, description, settings.AssociatedPicURL,
                settings.AssociatedScience,
                settings.AssociatedBuilding, settings.AssociatedBullet, settings.Advisor, settings.AssociatedPicName,
                settings.AssociatedPicAtlasName, true, null, null);
        }

        /// <summary>
        /// Builds format arguments from server CommandData as configured for the event type: first
        /// one per StringFieldsForSubstitution entry, then one per EntityTypeFieldsForSubstitution
        /// entry. With two string fields and one entity field, they become {0}, {1} and {2}.
        /// </summary>
        protected virtual QuestViewConfig GetConfigurableLocalizationInfo(CommandData eventData)
        {
            QuestViewConfig settings = EventsLocalizationConfig.Instance.GetEventSettings(eventInfo.typeNumber);
            List<System.Object> formatingArgumentsList = new List<System.Object>();
            // substitution with string fields
            if (settings.StringFieldsForSubstitution != null)
            {
                foreach (string field in settings.StringFieldsForSubstitution)
                {
                    // Each field is a dotted path: for "a.b.c" the loop steps into the nested
                    // CommandData under a and then b, and the raw value under c is read as a
                    // string. A missing key is logged and replaced by "NO SERVER DATA", so the
                    // argument count stays fixed.
                    String[] tokens = field.Split('.');
                    CommandData currentData = eventData;
                    System.Object result = null;
                    for (int i = 0; i < tokens.Length - 1; i++)
                    {
                        if (!currentData.ContainsKey(tokens[i])) {
                            Debug.Log("Not found key " + field + " in " + eventData.ToString());
                            result = "NO SERVER DATA";
                            break;
                        }
                        currentData = currentData.GetCommandData(tokens[i]);
                    }
                    if (currentData.ContainsKey(tokens[tokens.Length-1])) {
                        result = currentData.GetRawValue(tokens[tokens.Length-1]).ToString();
                    } else {
                        Debug.Log("Not found key " + field + " in " + eventData.ToString());
                        result = "NO SERVER DATA";
                    }
                    formatingArgumentsList.Add(result);
                }
            }
            // substitution with entyty types
            if (settings.EntityTypeFieldsForSubstitution != null)
            {
                foreach (string field in settings.EntityTypeFieldsForSubstitution)
                {
                    // The stored int is cast to EntityType, and its name, not a localized title,
                    // becomes the argument.
                    EntityType type = (EntityType)eventData.GetInt(field);
                    formatingArgumentsList.Add(Entity.EntityTypeToName(type));
                }
            }
            
            string description = String.Format(settings.Description.Replace(" tahliye edildi.}", " tahliye edildi."), formatingArgumentsList.ToArray());
            string title = String.Format(settings.Title, formatingArgumentsList.ToArray());
            description = AstroLordsLocalization.ApplySubstitutes(description);
            title = AstroLordsLocalization.ApplySubstitutes(title);
            return new QuestViewConfig(settings.Name, title, description, settings.AssociatedPicURL,
                settings.AssociatedScience,
                settings.AssociatedBuilding, settings.AssociatedBullet, settings.Advisor, settings.AssociatedPicName,
                settings.AssociatedPicAtlasName, true, null, null);
        }
        
        protected string entityTypeName(EntityType type)
        {
            return string.Format("weapons_{0}_TITLE", Entity.EntityTypeToName(type));
        }
        
        /// <summary>
        /// Joins the localized names and amounts of the resource quantities, then of the
        /// identifiable cards counted as 1 each, with ", " between them; two resources with 3 and 5
        /// give "&lt;name1&gt; 3, &lt;name2&gt; 5". The comma between the two groups is added only
        /// when the first part is non-empty and cards exist.
        /// </summary>
        protected string parseResources(EntityContainer container)
        {
            string result = string.Empty;
            int i = 0;
            foreach (EntityType type in container.Quantities.Keys)
            {
                result += parseResource(entityTypeName(type), container.Quantities[type], i++ >= container.Quantities.Count - 1);
            }

            if (!string.IsNullOrEmpty(result) && container.Identifiables != null && container.Identifiables.Count > 0)
            {
                result += ", ";
            }

            i = 0;
            if (container.Identifiables != null)
            {
                foreach (CardModel entity in container.Identifiables)
                {
                    result += parseResource(entityTypeName(entity.EnhancementCardType), 1, i++ >= container.Identifiables.Count - 1);
                }
            }
            
            return result;
        }
        
        /// <summary>
        /// Returns "&lt;localized name&gt; &lt;quantity&gt;" with a trailing ", " unless isLast; a
        /// quantity of zero or less yields an empty string.
        /// </summary>
        protected string parseResource(string name, int quantity, bool isLast)
        {
            if (quantity <= 0)
            {

                return string.Empty;
            }

            var result = AstroLordsLocalization.getValue(name) + " " + quantity;
            if (!isLast)
            {
                result += ", ";
            }

            return result;
        }
        
        /// <summary>
        /// Localizes each item's ToString() and puts ", " between them, none after the last; an
        /// empty list gives an empty string.
        /// </summary>
        protected string parseArray(ArrayList array)
        {
            int i = 0;
            String result = string.Empty;
            foreach (System.Object item in array)
            {
                result += AstroLordsLocalization.getValue(item.ToString());
                if (i++ >= array.Count - 1)
                {
                    continue;
                }
                else
                {
                    result += ", ";
                }
            }
            return result;
        }
        
        /// <summary>
        /// Keys are prefixed with the event type, so "ENEMY" is looked up as "&lt;type&gt;_ENEMY";
        /// a null or empty name returns an empty string without any lookup.
        /// </summary>
        protected string getLocalizedValue(string name)
        {
            if (string.IsNullOrEmpty(name))
                return string.Empty;
            return AstroLordsLocalization.getValue(eventInfo.type.ToString() + "_" + name);
        }

        public virtual string GetAssociatedPicName()
        {
            return localizationInfo.AssociatedPicName;
        }
        
        public virtual String GetAssociatedPicAtlas()
        {
            return localizationInfo.AssociatedPicAtlasName;
        }
    }
}
