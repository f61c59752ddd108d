/*
 * Describes where a buff comes from and creates the matching descriptor subclass from server
 * command data. buffableDescriptorByCommandData reads the numeric entity type and picks a subclass
 * through buffableDescriptorsTypeByEntityType. It then builds that subclass from the "descriptors"
 * array and stores the entity type on it. Subclasses override localizedName to build a display
 * title, and the base falls back to the name registered for the entity type.
 */
using System.Collections;
using System.Collections.Generic;
using Astrolords.Datatypes;
using AstroLords.Configs;
using AstroLords.Fractions;

namespace AstroLords.Domain.Account
{
    public class BuffableDescriptor
    {
        /// <summary>
        /// Array constructors ignore the data here and leave descriptorType at its default, which
        /// the factory overwrites right after construction.
        /// </summary>
        public BuffableDescriptor(ArrayList array)
        {
        }

        public BuffableDescriptor(EntityType descriptorType)
        {
            this.descriptorType = descriptorType;
        }

        /// <summary>
        /// Category-to-subclass table; it stays null until the first lookup fills it, and is reused
        /// afterwards.
        /// </summary>
        public static Dictionary<EntityCategory, System.Type> buffableDescriptorsMap = null;

        /// <summary>
        /// Spy and Fraction are resolved before the category lookup, so those two types get their
        /// own subclass whatever category they belong to. Every other type goes through its
        /// category, with General and GeneralSkill both mapped to LordDescriptor.
        /// </summary>
        public static System.Type buffableDescriptorsTypeByEntityType(EntityType type)
        {
            if (type == EntityType.Spy)
            {
                return typeof(SabotageDescriptor);
            }

            if (type == EntityType.Fraction)
            {
                return typeof(FractionDescriptor);
            }

            if (buffableDescriptorsMap == null)
            {
                buffableDescriptorsMap = new Dictionary<EntityCategory, System.Type>();
                buffableDescriptorsMap.Add(EntityCategory.People, typeof(BuffableDescriptor));
                buffableDescriptorsMap.Add(EntityCategory.Building, typeof(BuildingDescriptor));
                buffableDescriptorsMap.Add(EntityCategory.General, typeof(LordDescriptor));
                buffableDescriptorsMap.Add(EntityCategory.GeneralSkill, typeof(LordDescriptor));
                buffableDescriptorsMap.Add(EntityCategory.NotRelatedToAnyStorage, typeof(NotDefinedDescriptor));
                buffableDescriptorsMap.Add(EntityCategory.Card, typeof(CardDescriptor));
                buffableDescriptorsMap.Add(EntityCategory.PremiumService, typeof(PremiumServiceDescriptor));
                buffableDescriptorsMap.Add(EntityCategory.Asteroid, typeof(AsteroidDescriptor));
                buffableDescriptorsMap.Add(EntityCategory.Science, typeof(ScienceDescriptor));
                buffableDescriptorsMap.Add(EntityCategory.Quest, typeof(QuestDescriptor));
                buffableDescriptorsMap.Add(EntityCategory.TimedBuffs, typeof(TimedBuffsDescriptor));
            }

            var category = Entity.EntityTypeToCategory(type);
            // An unmapped category is logged, and the indexer below then throws
            // KeyNotFoundException, so the caller never receives a null type.
            if (!buffableDescriptorsMap.ContainsKey(category))
            {
                UnityEngine.Debug.LogError(string.Format("Can`t find buffable descriptor {0} for category {1}",
                    type.ToString(), category));
            }

            return buffableDescriptorsMap[category];
        }

        public static BuffableDescriptor buffableDescriptorByCommandData(CommandData data)
        {
            if (data == null)
            {
                return null;
            }

            // Null data, or a type number that is not an EntityType member, returns null instead
            // of throwing.
            var typeNumber = data.GetInt("type");
            if (!EnumUtils.isExist<EntityType>(typeNumber))
            {
                return null;
            }

            var entityType = (EntityType) typeNumber;
            var descriptorClassType = buffableDescriptorsTypeByEntityType(entityType);
            var descriprot = (BuffableDescriptor)
                ClassUtils.createInstance(descriptorClassType, data.GetArray("descriptors"));
            // Set after construction because the array constructors do not receive the entity
            // type.
            descriprot.descriptorType = entityType;

            return descriprot;
        }

        public EntityType descriptorType { get; protected set; }

        public string descriptorName
        {
            get
            {
                // Looks up the type's message field string by its integer value; a type with no
                // dictionary entry yields a fixed placeholder rather than an exception.
                if (Entity.EntityTypeDictionary.ContainsKey((int) descriptorType))
                {
                    return Entity.EntityTypeDictionary[(int) descriptorType].MessageFieldString;
                }
                else
                {
                    return "BuffableDescriptor.descriptorName not set";
                }
            }
        }

        public virtual string localizedName => descriptorName;

        public virtual string secondLocalizedName => string.Empty;

        public override bool Equals(object obj)
        {
            return false;
        }
    }
}
