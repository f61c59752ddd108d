/*
 * Nebula on the Oort map, built either from server command data or from an OortNebulaModel. Both
 * constructors look up the nebula type in the Oort cloud config and copy its star map model,
 * priority and per-entity containers. RadarSectorInfo later uses priority to pick one nebula per
 * sector and nebulaContainerByType to set up custom entities. Title and description add an age
 * stage derived from the creation tick and the type's minimum life time.
 */
using Astrolords.Datatypes;
using AstroLords.Configs;
using UnityEngine;
using AstroLords.Domain.Base;
using AstroLords.Domain.Diplomacy;
using AstroLords.Player;
using AstroLords.Services;
using AstroLords.UI.Oort;
using System.Collections.Generic;

namespace AstroLords.Domain.OortCloud
{
    public class NebulaInfo : DynamicSectorEntity
    {
        private long _startTime;
        public readonly string nebulaType;
        public readonly StarMapEntity nebulaStarMapType;
        public readonly int priority;
        public float widthInKm;
        public float heightInKm;
        public float radius;

        private readonly Dictionary<OortEntityType, NebulaContainer> _containers;

        public NebulaInfo(CommandData data) : base(data)
        {
            nebulaType = data.GetString("nebulaType");
            // Without a created entry the start time stays zero, so the age is measured from tick
            // zero.
            if (data.ContainsKey("created"))
            {
                _startTime = data.GetLong("created");
            }
            
            if (!ConfigController.Instance.getConfig<OortCloudConfig>().nebulasMapConfig.ContainsKey(nebulaType))
            {
                Debug.LogWarning(nebulaType + " not found in config");
            }
            var nebulaConfig = ConfigController.Instance.getConfig<OortCloudConfig>().nebulasMapConfig[nebulaType];
            // The star map type comes from the config's model name, not from the nebula type
            // string.
            nebulaStarMapType = EnumUtils.parse<StarMapEntity>(nebulaConfig.modelName);
            priority = nebulaConfig.priority;
            _containers = nebulaConfig.containers;
        }

        public NebulaInfo(string nebulaType, long startTime, BaseLocationInfo location, string id, OortEntityType type): base(location, id, type)
        {
            this.nebulaType = nebulaType;
            this._startTime = startTime;
            if (!ConfigController.Instance.getConfig<OortCloudConfig>().nebulasMapConfig.ContainsKey(nebulaType))
            {
                Debug.LogWarning(nebulaType + " not found in config");
            }
            var nebulaConfig = ConfigController.Instance.getConfig<OortCloudConfig>().nebulasMapConfig[nebulaType];
            nebulaStarMapType = EnumUtils.parse<StarMapEntity>(nebulaConfig.modelName);
            priority = nebulaConfig.priority;
            _containers = nebulaConfig.containers;
        }

        public long StartTime
        {
            get { return _startTime; }
        }

        private int AgeInd
        {
            get
            {
                // Recomputed on every read from the current server tick, so the stage advances as
                // time passes without any update call.
                return NebulaInfo.GetAgeInd(_startTime, nebulaType);
            }
        }

        public string LocalizedAgeTitle
        {
            get
            {
                // Keys follow NEBULA_AGE_<stage>_TITLE with stage 0 to 3; the description uses the
                // same pattern.
                return AstroLordsLocalization.getValue("NEBULA_AGE_" + AgeInd + "_TITLE");
            }
        }

        public string LocalizedAgeDescription
        {
            get
            {
                return AstroLordsLocalization.getValue("NEBULA_AGE_" + AgeInd + "_DESCRIPTION");
            }
        }


        public static int GetAgeInd(long startTime, string nebulaType)
        {
            // Elapsed ticks are divided by the type's MinLifeTime from OortCloudConfig.Instance
            // and scaled by 3, then truncated and clamped. With MinLifeTime 900: 450 ticks gives
            // 0.5*3=1.5, so stage 1; 1200 ticks gives 4, clamped to 3. A start time later than the
            // server tick gives a negative value, clamped to 0.
            float fillRatio = (float)(global::Assets.Scripts.AstroLords.Config.AppGlobalVariables.ServerTick - startTime) / OortCloudConfig.Instance.nebulasMapConfig[nebulaType].MinLifeTime;
            var intValue = (int)(fillRatio * 3);
            return Mathf.Clamp(intValue, 0, 3);
        }

        public static string GetLocalizedAgeTitle(long startTime, string nebulaType)
        {
            return AstroLordsLocalization.getValue("NEBULA_AGE_" + GetAgeInd(startTime, nebulaType) + "_TITLE");
        }

        public override StarMapEntity starMapType
        {
            get { return nebulaStarMapType; }
        }


        public override string name
        {
            get {
                return nebulaType;
            }
        }
        
        /// <summary>
        /// Returns null when the config defines no container for the given entity type.
        /// </summary>
        public NebulaContainer nebulaContainerByType(OortEntityType type)
        {
            return _containers.ContainsKey(type) ? _containers[type] : null;
        }

        public override string title
        {
            get
            {
                // Age title comes first, then the title the base chain builds from name, which
                // here is the nebula type.
                return LocalizedAgeTitle + " " + base.title;
            }
        }

        public override string description
        {
            get
            {
                return base.description + " " + LocalizedAgeDescription;
            }
        }

        public DiplomacyBaseInfo ToBaseInfo()
        {
            // Builds a standalone diplomacy base with id -1. Its relation is of trade-station kind
            // and uses this nebula's id as the user name. The base is registered on its relation
            // through ApplyBase before its name and location are set.
            DiplomacyBaseInfo player = new DiplomacyBaseInfo(-1);
            player.relationship = new DiplomacyRelationInfo("NEBULA_PLAYER_NAME")
            {
                relationship = DiplomacyRelationship.TRADE_STATION,
                userName = id
            };
            player.relationship.ApplyBase(player);
            player.name = this.nebulaType.ToString();
            player.SetLocation(location);
            return player;
        }
    }
}
