/*
 * Base class for everything shown in an Oort sector. It holds the entity type, id and a list
 * position, and turns its name into localization keys for title, description and icon. Subclasses
 * override name or DiplomacyBase to change those keys and to expose a diplomacy record.
 * GetSectorEntityForOortEntityModel bridges from the OortEntityModel layer: it tests the model's
 * class in a fixed order and builds the matching nebula, trade station, asteroid or plain entity.
 */
using System;
using AstroLords.OortCloud;
using Astrolords.Datatypes;
using AstroLords.Commands;
using AstroLords.Configs;
using AstroLords.Domain.Base;
using AstroLords.Domain.Diplomacy;
using AstroLords.Domain.Missions;
using UnityEngine;
using AstroLords.Base;
using AstroLords.Domain.Missions.PirateOperationMission;
using AstroLords.Domain.Missions.WaveMission;
using AstroLords.Domain.Missions.WormholeOperationMission;
using AstroLords.Player;
using AstroLords.Services;
using AstroLords.UI.Oort;

namespace AstroLords.Domain.OortCloud
{
    [Serializable]
	public class SectorEntity : ICommandAdapter
    {
        public OortEntityType type;
        public bool isSelected;
		/// <summary>
		/// Stays an empty string for constructors that take no id.
		/// </summary>
		public readonly string id = string.Empty;
        public int ind = -1;
        /// <summary>
        /// Set only by the constructor that takes a config name; when non-empty it replaces the
        /// type text in name and in every key built from name.
        /// </summary>
        private string _overridenNameInConfig;

		protected SectorEntity(string id, OortEntityType type)
		{
			this.id = id;
			this.type = type;
		}
		protected SectorEntity(string id)
		{
			this.id = id;
        }

        public SectorEntity(OortEntityType type)
        {
            this.type = type;
        }

        public SectorEntity(OortEntityType type, string overridenNameInConfig)
        {
            this.type = type;
            this._overridenNameInConfig = overridenNameInConfig;
        }

        public SectorEntity(CommandData data)
        {
			// A missing id key yields an empty string; type is read as an integer and converted to
			// the enum. ApplyCommandData runs last, inside this constructor, so a subclass
			// override executes before that subclass's own constructor body.
			id = data.ContainsKey("id") ? data.GetString("id")  : string.Empty ;
            type = EnumUtils.parse<OortEntityType>(data.GetInt("type"));
            ApplyCommandData(data);
        }

        public virtual DiplomacyBaseInfo DiplomacyBase
        {
            get { return null; }
        }

        public virtual void ApplyCommandData(CommandData data)
        {
            
        }

        public virtual string name
        {
            get
            {
                // Example: a NEBULA-type entity with no config name gives NEBULA, so its title key
                // becomes OORTOBJECTS_NEBULA_TITLE.
                return string.IsNullOrEmpty(_overridenNameInConfig) ? type.ToString() : _overridenNameInConfig;
            }
        }

        public virtual string description
        {
            get
            {
                // Several subclasses pass this result into a second OortObjects_{0}_DESCRIPTION
                // format.
                string desc = AstroLordsLocalization.getFormat("OORTOBJECTS_{0}_DESCRIPTION", name);
                return desc;
            }
        }

        public virtual string title
        {
            get
            {
                string title = AstroLordsLocalization.getFormat("OORTOBJECTS_{0}_TITLE", name);
                return title;
            }
        }
        
        public virtual string iconName
        {
            get
            {
                return AstroLordsLocalization.getImageFormat("OORTOBJECTS_{0}_PICTURE", name);
            }
        }

        public virtual PlayerType playerType
        {
            get { return PlayerType.USER; }
        }

        public bool ShouldShowStarbaseInfo
        {
            get
            {
                // Requires a diplomacy record. With one, the info shows when spies are present, or
                // for user and ally asteroids whatever the spy count.
                if (DiplomacyBase == null)
                {
                    return false;
                }
                return DiplomacyBase.spies > 0 || type == OortEntityType.USER_ASTEROID || type == OortEntityType.ALLY_ASTEROID;
            }
        }

        public static SectorEntity GetSectorEntityForOortEntityModel(OortEntityModel model)
        {
            // Model classes are tested one after another with as-casts, and the first match wins.
            OortNebulaModel nebulaEntity = model as OortNebulaModel;
            if (nebulaEntity != null)
            {
                // The nebula keeps the model's id and start time, so its age stage matches the
                // model's title.
                return new NebulaInfo(nebulaEntity.NebulaType, nebulaEntity.StartTime, nebulaEntity.Coo.ToBaseLocation(), nebulaEntity.NebulaId, OortEntityType.NEBULA);
            }
            OortTradeStationModel tradeStationEntity  = model as OortTradeStationModel;
            if (tradeStationEntity != null)
            {
                // The radius is rounded to the nearest integer, and the station name serves both
                // as the name argument and as the id.
                return new TradeStationInfo(Mathf.RoundToInt(tradeStationEntity.Radius), tradeStationEntity.Name, tradeStationEntity.Coo.ToBaseLocation(), tradeStationEntity.Name, OortEntityType.TRADE_STATION);
            }
            OortAsteroidModel asteroidEntity = model as OortAsteroidModel;
            if (asteroidEntity != null)
            {
                // Asteroids split three ways: alien asteroids keep their base model, empty ones
                // keep only location and id, and every other asteroid type becomes a
                // SectorWithBaseEntity.
                if (asteroidEntity.Type == OortEntityType.ALIEN_ASTEROID)
                {
                    
                    return new AlienAsteroidInfo(asteroidEntity.BaseModel);
                }
                if (asteroidEntity.Type == OortEntityType.EMPTY_ASTEROID)
                {
                    return new EmptyAsteroidInfo(asteroidEntity.Coo, asteroidEntity.StringId, OortEntityType.EMPTY_ASTEROID);
                }
				return new SectorWithBaseEntity(asteroidEntity.BaseModel);
            }
            OtherEntityModel otherEntity = model as OtherEntityModel;
            if (otherEntity != null)
            {
                return new SectorEntity(otherEntity.Type, otherEntity.NameInConfig);    
            }
            // Any unmatched model becomes a plain entity of its type, with no id.
            return new SectorEntity(model.Type);
        }

        
    }
}
