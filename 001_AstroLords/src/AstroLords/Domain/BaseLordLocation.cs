/*
 * Represents where a lord currently is: at a base, in a base battle, with a battle team, on a
 * mission or support trip, in training, or defending while on a mission. The position type is
 * fixed at construction, either from server data, from a base id, or from the static factories. It
 * keeps only the ids that belong to that type. Id getters check the type, so callers should read
 * Type first and then only the id that fits it.
 */
using Astrolords.Datatypes;
using System;

namespace AstroLords.Domain
{
    public sealed class BaseLordLocation : IBaseLordLocationReadonly
    {
        public enum LordsPositionType
        {
            // Lord is at base
            BASE = 1,
            // Lord is in battle at the base
            BATTLE = 2,
            // Lord is at the battle team base
            BATTLE_TEAM = 3,
            // Lord is on mission or support
            MISSION = 4,
            // Lord is in training at the base
            TRAINING = 5,
            // Lord is on mission and defending in the base battle
            MISSION_DEFENDING_BATTLE = 6
        }

        /// <summary>
        /// Readonly, so a location never changes kind; the id fields below stay writable only so
        /// that Clone can fill them in through an object initializer.
        /// </summary>
        private readonly LordsPositionType _type;
        private long _baseId;
        private string _baseBattleId;
        private string _baseBattleTeamId;
        private string _baseMissionId;

        private BaseLordLocation(LordsPositionType type, long baseId, string baseMissionId)
        {
            _type = type;
            _baseId = baseId;
            _baseMissionId = baseMissionId;
        }

        /// <summary>
        /// Parses a server record; "type" is required, and each id key is read only for the types
        /// that use it.
        /// </summary>
        public BaseLordLocation(CommandData commandData)
        {
            _type = (LordsPositionType)commandData.GetInt("type");

            // When "baseId" is absent, _baseId stays 0 rather than -1; the BaseId getter still
            // returns it for base-bound types.
            if (commandData.ContainsKey("baseId"))
            {
                _baseId = commandData.GetInt("baseId");
            }

            // BASE and TRAINING match no case, so they read nothing beyond the type and base id.
            switch (Type)
            {
                case LordsPositionType.BATTLE:
                    _baseBattleId = commandData.GetString("battleId");
                    break;
                case LordsPositionType.BATTLE_TEAM:
                    _baseBattleTeamId = commandData.GetString("battleTeamId");
                    break;
                case LordsPositionType.MISSION:
                case LordsPositionType.MISSION_DEFENDING_BATTLE:
                    {
                        _baseMissionId = commandData.GetString("missionId");
                    }
                    break;
            }
        }

        public BaseLordLocation(long baseId)
        {
            _type = LordsPositionType.BASE;
            _baseId = baseId;
        }

        /// <summary>
        /// Training keeps its base id and stores an empty mission id, which BaseMissionId never
        /// exposes because the type is not MISSION.
        /// </summary>
        public static BaseLordLocation CreateTrainingLocation(long baseId)
        {
            return new BaseLordLocation(LordsPositionType.TRAINING, baseId, string.Empty);
        }

        /// <summary>
        /// Builds the same MISSION-typed value as CreateMissionLocation; the -1 base id matches
        /// what BaseId reports for MISSION anyway.
        /// </summary>
        public static BaseLordLocation CreateSupportLocation(string baseMissionId)
        {
            return new BaseLordLocation(LordsPositionType.MISSION, -1, baseMissionId);
        }

        public static BaseLordLocation CreateMissionLocation(string missionId)
        {
            return new BaseLordLocation(LordsPositionType.MISSION, -1, missionId);
        }

        public LordsPositionType Type
        {
            get { return _type; }
        }

        /// <summary>
        /// Copies the battle and battle-team ids through the initializer, because the private
        /// constructor only takes the type, base id and mission id.
        /// </summary>
        public BaseLordLocation Clone()
        {
            return new BaseLordLocation(Type, _baseId, _baseMissionId)
            {
                _baseBattleId = _baseBattleId,
                _baseBattleTeamId = _baseBattleTeamId
            };
        }

        /// <summary>
        /// Returns -1 for MISSION and for any integer cast to the enum that is not listed here.
        /// </summary>
        public long BaseId
        {
            get
            {
                switch (Type)
                {
                    case LordsPositionType.BASE:
                    case LordsPositionType.BATTLE:
                    case LordsPositionType.MISSION_DEFENDING_BATTLE:
                    case LordsPositionType.BATTLE_TEAM:
                    case LordsPositionType.TRAINING:
                        return _baseId;
                    default:
                        return -1;
                }
            }
        }

        /// <summary>
        /// Resolves the support destination through the globally shown player's missions. It
        /// returns the destination asteroid id only if BaseMissionId names a SupportMissionInfo
        /// whose status is STAY_AT_DESTINATION. Otherwise it returns -1, which includes every
        /// non-MISSION type, since their mission id reads as empty.
        /// </summary>
        public long SupportingBaseId
        {
            get
            {
                var mission = AstroLords.Player.BaseView2.ShownPlayer.Missions.getMissionById(BaseMissionId) as Missions.SupportMissionInfo;
                if (mission != null && mission.status == Missions.SupportStatus.STAY_AT_DESTINATION)
                {
                    return mission.DestinationAsteroid.id;
                }

                return -1;
            }
        }

        public string BaseBattleId
        {
            get
            {
                // A wrong-type access is only logged and still returns the stored value, which is
                // null when the constructor never set it.
                if (Type != LordsPositionType.BATTLE)
                {
                    UnityEngine.Debug.LogError(string.Format("BaseBattleId shouldn't be accessed while general is in {0}", Type));
                }
                return _baseBattleId;
            }
        }

        public string BaseBattleTeamId
        {
            get
            {
                if (Type != LordsPositionType.BATTLE_TEAM)
                {
                    UnityEngine.Debug.LogError(string.Format("BaseBattleTeamId shouldn't be accessed while general is in {0}", Type));
                }
                return _baseBattleTeamId;
            }
        }

        public string BaseMissionId
        {
            get
            {
                // Any type other than MISSION, including MISSION_DEFENDING_BATTLE, gets an empty
                // string here even when a mission id was stored.
                if (Type != LordsPositionType.MISSION)
                {
                    return String.Empty;
                }
                return _baseMissionId;
            }
        }
    }
}
