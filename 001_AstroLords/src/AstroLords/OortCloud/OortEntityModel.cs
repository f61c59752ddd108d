/*
 * Base class for observable Oort cloud objects. It holds the entity type and requires subclasses
 * to supply a location, a multiplayer flag and an update rule. Deserialize picks the subclass from
 * the "type" field of server data. Title, icon and description default to localization keys built
 * from NameInConfig, which is the type's enum name unless a subclass overrides it.
 */
using System;
using UnityEngine;
using Astrolords.Datatypes;
using AstroLords.Observers;
using AstroLords.Domain.OortCloud;
using Time = UnityEngine.Time;

namespace AstroLords.OortCloud
{
    abstract public class OortEntityModel : Observable
        , ListUtils.IUpdatableListItem
    {
        #region Constructors
        public OortEntityModel(OortEntityType type)
        {
            Type = type;
        }
        #endregion

        #region Public
        abstract public Base.IReadonlyOortLocationModel Coo { get; }

        public OortEntityType Type
        {
            get;
            private set;
        }

        abstract public bool IsMultiplayerContent
        {
            get;
        }

        abstract public void UpdateFrom(ListUtils.IUpdatableListItem updatedItem);

        /// <summary>
        /// Type has a private setter, so subclasses change it only here, and this also notifies
        /// observers.
        /// </summary>
        protected void ChangeType(OortEntityType type)
        {
            Type = type;

            //NOTIFY!
            NotifyObservers();
        }

        /// <summary>
        /// The six asteroid kinds go to OortAsteroidModel, the undefined object to
        /// OortExplorableModel, and fragments and the boss to OortExploredEntity. Nebulae and trade
        /// stations yield null, and any other type logs an error and yields null, so callers must
        /// handle null.
        /// </summary>
        public static OortEntityModel Deserialize(CommandData data, RadarModel.Hex ownerHex)
        {
            var type = EnumUtils.parse<OortEntityType>(data.GetInt("type"));
            switch (type)
            {
                case OortEntityType.EMPTY_ASTEROID:
                case OortEntityType.USER_ASTEROID:
                case OortEntityType.ALIEN_ASTEROID:
                case OortEntityType.ENEMY_ASTEROID:
                case OortEntityType.ALLY_ASTEROID:
                case OortEntityType.NEUTRAL_ASTEROID:
                    return OortAsteroidModel.DeserializeAsteroid(data, type);

                case OortEntityType.UNDEFINED_OBJECT:
                    return OortExplorableModel.DeserializeExplorable(data, ownerHex);

                case OortEntityType.ASTEROID_FRAGMENTS:
                case OortEntityType.SHIP_FRAGMENTS:
                case OortEntityType.SPECIAL_FRAGMENTS:
                case OortEntityType.TRITIUM_BOSS:
                    return OortExploredEntity.DeserializeExplored(data, ownerHex);

                case OortEntityType.NEBULA:
				case OortEntityType.TRADE_STATION:
					return null;

				default:
					Debug.LogError("Cant deserialize OortEntityModel with type = " + type);
					return null;
            }
        }
        #endregion

        #region Overrides of Object

        public override string ToString()
        {
            return string.Format("[OortEntityModel: Type={0}, Coo={1}]", Type, Coo);
        }

        #endregion

        #region ViewMethods

        virtual public string NameInConfig
        {
            get { return Type.ToString(); }
        }

        virtual public string Title
        {
            // For example, with NameInConfig "NEBULA" the key is "OORTOBJECTS_NEBULA_TITLE".
            get { return AstroLordsLocalization.getFormat("OORTOBJECTS_{0}_TITLE", NameInConfig); }
        }

        virtual public string Ico
        {
            get { return GetIcoByName(NameInConfig); }
        }

        /// <summary>
        /// Gives the icon for a type without an instance by using the enum name. It matches Ico
        /// only where NameInConfig is not overridden.
        /// </summary>
        public static string GetIcoByType(OortEntityType type)
        {
            return GetIcoByName(type.ToString());
        }

        private static string GetIcoByName(String nameInConfig)
        {
            return AstroLordsLocalization.getImageFormat("OORTOBJECTS_{0}_PICTURE", nameInConfig);
        }

        virtual public string Description
        {
            get { return AstroLordsLocalization.getFormat("OORTOBJECTS_{0}_DESCRIPTION", NameInConfig); }
        }

        /// <summary>
        /// An entity is selectable on the radar unless a subclass overrides this.
        /// </summary>
        virtual public bool IsSelectableInRadar
        {
            get { return true; }
        }

        public static string GetOortItemLocalizedDescription(OortEntityType type)
        {
            return AstroLordsLocalization.getImageFormat("OORTOBJECTS_{0}_PICTURE", type.ToString());
        }

        #endregion
    }
}
