/*
 * Builds the predicate map a Buffable is created with, through chained Add calls that each store
 * one enum or id under a fixed predicate key. ToDictionary hands its own dictionary to the first
 * caller and copies to later ones. The first Buffable and this collection therefore share entries
 * from then on, while Copy gives a separate collection. Each predicate can be added only once per
 * collection.
 */
using System.Collections.Generic;
using AstroLords.Configs;
using AstroLords.Domain;
using AstroLords.Domain.Events;
using AstroLords.InternalMail;
using AstroLords.Shop;
using Assets.Scripts.Clean.Configuration;
using Assets.Scripts.Common;
using Assets.Scripts.Datatypes;
using UnityEngine;

namespace AstroLords.Buffs
{
    /// <summary>
    /// Класс, представляющий коллекцию предикатов для объекта Buffable. При создании Buffable 
    /// в него передается экземпляр этого класса.
    /// </summary>
    public class PredicatesCollection
    {
        /// <summary>
        /// Maps each predicate to its value; enum arguments are stored as their int value widened
        /// to long.
        /// </summary>
        private Dictionary<BuffConfig.MacrosPredicate, long> _predicates;
        /// <summary>
        /// Set by the first ToDictionary call; from then on, callers get copies.
        /// </summary>
        private bool _predicatesShouldBeCopied;

        #region Constructor

        public PredicatesCollection()
        {
            _predicates = new Dictionary<BuffConfig.MacrosPredicate, long>();
        }

        /// <summary>
        /// Wraps the caller's dictionary itself, so the caller's later edits show here and in the
        /// first Buffable built from this collection.
        /// </summary>
        public PredicatesCollection(Dictionary<BuffConfig.MacrosPredicate, long> predicates)
        {
            _predicates = predicates;
        }

        #endregion

        /// <summary>
        /// Pairs are joined with no separator, as in "LEVEL:3BASE_ID:7"; an empty collection gives
        /// an empty string.
        /// </summary>
        public override string ToString()
        {
            string tmp = string.Empty;
            foreach (var macrosPredicate in _predicates.Keys)
            {
                tmp += macrosPredicate.ToString() + ':' + _predicates[macrosPredicate].ToString();
            }
            return tmp;
        }

        /// <summary>
        /// The first call returns the live dictionary, so the first Buffable and this collection
        /// share it. UpdatePredicateValues on that Buffable writes here, and later Add calls here
        /// reach that Buffable. When one collection is passed to two constructors, the second gets
        /// a snapshot instead.
        /// </summary>
        public Dictionary<BuffConfig.MacrosPredicate, long> ToDictionary()
        {
            if (_predicatesShouldBeCopied)
            {
                return CopyToDictionary();
            }
            _predicatesShouldBeCopied = true;
            return _predicates;
        }

        private Dictionary<BuffConfig.MacrosPredicate, long> CopyToDictionary()
        {
            var dict = new Dictionary<BuffConfig.MacrosPredicate, long>();
            foreach (var keyV in _predicates)
            {
                dict.Add(keyV.Key, keyV.Value);
            }
            return dict;
        }

        /// <summary>
        /// The new collection's flag starts false, so its first ToDictionary hands out the copied
        /// dictionary itself.
        /// </summary>
        public PredicatesCollection Copy()
        {
            var newPred = new PredicatesCollection();
            newPred._predicates = CopyToDictionary();
            return newPred;
        }

        /// <summary>
        /// Dictionary.Add throws ArgumentException for a key already present, so calling AddLevel
        /// twice fails. It returns this so calls chain, as in new
        /// PredicatesCollection().AddType(t).AddLevel(3).
        /// </summary>
        private PredicatesCollection Add(BuffConfig.MacrosPredicate predicate, long val)
        {
            _predicates.Add(predicate, val);
            return this;
        }

        public PredicatesCollection AddBaseId(long id)
        {
            return Add(BuffConfig.MacrosPredicate.BASE_ID, id);
        }

        /// <summary>
        /// Enum arguments are cast to int, and that number is the value stored.
        /// </summary>
        public PredicatesCollection AddBaseType(BasesConfig.BaseType type)
        {
            return Add(BuffConfig.MacrosPredicate.BASE_TYPE, (int)type);
        }
        
        public PredicatesCollection AddProcessType(ProcessType type)
        {
            return Add(BuffConfig.MacrosPredicate.PROCESS_TYPE, (int)type);
        }

        public PredicatesCollection AddBuildingType(EntityType type)
        {
            return Add(BuffConfig.MacrosPredicate.BUILDING_TYPE, (int)type);
        }

        public PredicatesCollection AddBuildingId(long id)
        {
            return Add(BuffConfig.MacrosPredicate.BUILDING_ID, id);
        }

        public PredicatesCollection AddCategory(EntityCategory category)
        {
            return Add(BuffConfig.MacrosPredicate.CATEGORY, (int)category);
        }

        public PredicatesCollection AddType(EntityType type)
        {
            return Add(BuffConfig.MacrosPredicate.TYPE, (int)type);
        }
        
        public PredicatesCollection AddLevel(int level)
        {
            return Add(BuffConfig.MacrosPredicate.LEVEL, level);
        }

        public PredicatesCollection AddProductType(EntityType type)
        {
            return Add(BuffConfig.MacrosPredicate.PRODUCT_TYPE, (int)type);
        }

        /// <summary>
        /// Ids are stored as given, with no cast.
        /// </summary>
        public PredicatesCollection AddLordId(long id)
        {
            return Add(BuffConfig.MacrosPredicate.LORD_ID, id);
        }

        public PredicatesCollection AddLordType(EntityType type)
        {
            return Add(BuffConfig.MacrosPredicate.LORD_TYPE, (int)type);
        }
        
        public PredicatesCollection AddShipType(Domain.ShipType type)
        {
            return Add(BuffConfig.MacrosPredicate.SHIP_TYPE, (int)type);
        }

        public PredicatesCollection AddWeaponSectorIndex(int ind)
        {
            return Add(BuffConfig.MacrosPredicate.WEAPON_SECTOR_INDEX, ind);
        }

        public PredicatesCollection AddWeaponType(EntityType type)
        {
            return Add(BuffConfig.MacrosPredicate.WEAPON_TYPE, (int)type);
        }

        public PredicatesCollection AddWeaponCategory(WeaponCategory category)
        {
            return Add(BuffConfig.MacrosPredicate.WEAPON_CATEGORY, (int)category);
        }

        public PredicatesCollection AddContactListType(CONTACT_LIST_TYPE type)
        {
            return Add(BuffConfig.MacrosPredicate.CONTACT_LIST_TYPE, (int)type);
        }

        public PredicatesCollection AddCardType(EntityType type)
        {
            return Add(BuffConfig.MacrosPredicate.CARD_TYPE, (int)type);
        }

        public PredicatesCollection AddEntityType(EntityType type)
        {
            return Add(BuffConfig.MacrosPredicate.ENTITY_TYPE, (int)type);
        }

        public PredicatesCollection AddObjectType(EntityType type)
        {
            return Add(BuffConfig.MacrosPredicate.OBJECT_TYPE, (int)type);
        }

        public PredicatesCollection AddBattleType(BattleType type)
        {
            return Add(BuffConfig.MacrosPredicate.BATTLE_TYPE, (int)type);
        }

        public PredicatesCollection AddLotCategory(EntityCategory type)
        {
            return Add(BuffConfig.MacrosPredicate.LOT_CATEGORY, (int)type);
        }

        public PredicatesCollection AddLotType(EntityType type)
        {
            return Add(BuffConfig.MacrosPredicate.LOT_TYPE, (int)type);
        }

        public PredicatesCollection AddShopOperation(ShopController2.ShopOperation type)
        {
            return Add(BuffConfig.MacrosPredicate.SHOP_OPERATION, (int)type);
        }

        public PredicatesCollection AddEventType(EventsType type)
        {
            return Add(BuffConfig.MacrosPredicate.EVENT_TYPE, (int)type);
        }
    }
}
