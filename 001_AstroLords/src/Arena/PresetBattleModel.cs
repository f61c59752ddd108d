/*
 * Describes a battle lobby offer: its kind (single, team or full battle), battle type, reward,
 * bet, end time, enemy level and whether it is against aliens. It is filled either from a server
 * CommandData, where most keys are optional, or from explicit constructor arguments. Which of the
 * three id fields is non-empty decides LobbyType and ExistingId, and the static helpers map
 * between those kinds and the message field names. Several getters consult the shared
 * ArenaModel.JoinedBattle and the preset and auto-join configs, so their results depend on the
 * joined battle and the loaded configuration.
 */
using System.Linq;
using System.Net.Security;
using Assets.Scripts.AstroLords.Config;
using Assets.Scripts.Common;
using AstroLords.Domain;
using Astrolords.Datatypes;

namespace Arena
{
    public class PresetBattleModel
    {
        /// <summary>
        /// Holds the upper-cased owner from the server record; OwnerName may return a different
        /// value for the joined battle.
        /// </summary>
        private string _ownerName;

        public enum LobbyTypeEnum
        {
            Single,
            Team,
            Battle
        }

        public PresetBattleModel()
        {
        }

        public PresetBattleModel(CommandData data)
        {
            if (data.ContainsKey("battleId"))
                BattleId = data.GetString("battleId");
            if (data.ContainsKey("battleTeamId"))
                BattleTeamId = data.GetString("battleTeamId");
            if (data.ContainsKey("battleSingleId"))
                BattleSingleId = data.GetString("battleSingleId");

            if (data.ContainsKey("type"))
                Type = (BattleType) data.GetInt("type");

            if (data.ContainsKey("reward"))
                Reward = new EntityContainer(data.GetCommandData("reward"));

            // Respawnable defaults to Both when the record omits the key; a present flag narrows
            // it to True or False.
            Respawnable = RespawnableMode.Both;
            if (data.ContainsKey("respawnable"))
            {
                if (data.GetBool("respawnable"))
                {
                    Respawnable = RespawnableMode.True;
                }
                else
                {
                    Respawnable = RespawnableMode.False;
                }
            }

            if (data.ContainsKey("bet"))
                Bet = new EntityContainer(data.GetCommandData("bet"));

            // A missing time means no end: EndTime becomes long.MaxValue, which compares greater
            // than any real timestamp.
            if (data.ContainsKey("time"))
                EndTime = data.GetLong("time");
            else
                EndTime = long.MaxValue;

            if (data.ContainsKey("isStarted"))
                Started = data.GetBool("isStarted");

            if (data.ContainsKey("level"))
                LevelEnemy = data.GetInt("level");

            if (data.ContainsKey("preset"))
            {
                BattlePresetType = data.GetString("preset");
            }
            else
            {
                BattlePresetType = null;
            }

            // VsAlien comes from the alien key only when no preset is named. With a preset, it is
            // derived from the preset config and the alien key is ignored.
            if (string.IsNullOrEmpty(BattlePresetType))
            {
                if (data.ContainsKey("alien"))
                    VsAlien = data.GetBool("alien");
            }
            else
            {
                BattlePresetConfig preset;
                // TryGetValue leaves preset null for an unknown preset name, which keeps count at
                // 0 and so makes VsAlien true.
                BattlePresetsConfig.BattlePresetConfigsDictionary.TryGetValue(BattlePresetType, out preset);
                 int count = 0;
                 if (preset != null)
                 {
                     // Counts the teams with a positive member count: team counts {2, 2, 0} give
                     // 2, so VsAlien is false; {3, 0} give 1, so VsAlien is true.
                     count = (from v in preset.TeamForming.TeamCoundDictionary.Values where v > 0 select v).Count();
                 }

                if (count > 1)
                {
                    VsAlien = false;
                }
                else
                {
                    VsAlien = true;
                }
            }

            if (data.ContainsKey("name"))
                InviterName = data.GetString("name");

            if (data.ContainsKey("owner"))
                _ownerName = data.GetString("owner").ToUpper();

            if (data.ContainsKey("avatar"))
                OwnerAvatarId = data.GetString("avatar");

            // Each parsed offer starts with StartImmediatelySent false, and only
            // OnStartImmediatelySent sets it to true.
            StartImmediatelySent = false;
        }

        public PresetBattleModel(string id, LobbyTypeEnum lobbyType, BattleType type, EntityContainer reward, EntityContainer bet, long endTime, bool isStarted, int enemyLevel, bool vsAlien, string presetName, RespawnableMode resp)
        {
            // Only the id field that matches the lobby type is set, so LobbyType and ExistingId
            // later resolve back to the same kind. This constructor leaves the inviter, owner and
            // avatar unset.
            switch (lobbyType)
            {
                case LobbyTypeEnum.Single:
                    BattleSingleId = id;
                    break;
                case LobbyTypeEnum.Team:
                    BattleTeamId = id;
                    break;
                case LobbyTypeEnum.Battle:
                    BattleId = id;
                    break;
            }
            Type = type;
            Reward = reward;
            Respawnable = resp;
            Bet = bet;
            EndTime = endTime;
            Started = isStarted;
            LevelEnemy = enemyLevel;
            VsAlien = vsAlien;
            BattlePresetType = presetName;
        }

        public LobbyTypeEnum LobbyType
        {
            get
            {
                // BattleId takes priority, then BattleTeamId. Anything else is Single, including
                // when no id is set at all.
                if (!string.IsNullOrEmpty(BattleId))
                    return LobbyTypeEnum.Battle;

                if (!string.IsNullOrEmpty(BattleTeamId))
                    return LobbyTypeEnum.Team;

                return LobbyTypeEnum.Single;
            }
        }

        public bool IsAutoJoin
        {
            get
            {
                // Single and Team lobbies count as auto-join; only a Battle lobby does not.
                return LobbyType != LobbyTypeEnum.Battle;
            }
        }

        public string ExistingId
        {
            get
            {
                // Uses the same priority as LobbyType, so it returns the id of the kind LobbyType
                // reports. With no id set it returns BattleSingleId, even if that is null.
                if (!string.IsNullOrEmpty(BattleId))
                    return BattleId;
                if (!string.IsNullOrEmpty(BattleTeamId))
                    return BattleTeamId;
                return BattleSingleId;
            }
        }

        public string BattleId { get; private set; }
        public string BattleTeamId { get; private set; }
        public string BattleSingleId { get; private set; }

        public BattleType Type { get; set; }
        public RespawnableMode Respawnable { get; set; }
        public int LevelEnemy { get; private set; }
        public long EndTime { get; private set; }
        public bool Started { get; private set; }
        public bool VsAlien { get; private set; }
        public EntityContainer Reward { get; private set; }
        public EntityContainer Bet { get; set; }
        public string BattlePresetType { get; private set; }
        public string InviterName { get; private set; }
        public string OwnerName
        {
            get
            {
                // This is a reference comparison: only when this very instance is the joined
                // battle does the live owner from ArenaModel take precedence. If that owner is
                // empty, the parsed owner is used instead.
                if (ArenaModel.JoinedBattle == this)
                {
                    string ownerName = ArenaModel.GetJoinedBattleOwner();
                    if (!string.IsNullOrEmpty(ownerName))
                    {
                        return ownerName;
                    }

                    return _ownerName;
                }

                return _ownerName;
            } 
        }
        public string OwnerAvatarId { get; private set; }

        /// <summary>
        /// Decides the kind from which id key is present, in the same order as LobbyType, and
        /// treats a record with none of them as Single. It checks only for the key, not whether its
        /// value is empty.
        /// </summary>
        public static LobbyTypeEnum DeserializeLobbyType(CommandData data)
        {
            if (data.ContainsKey("battleId"))
             return LobbyTypeEnum.Battle;
            if (data.ContainsKey("battleTeamId"))
                return LobbyTypeEnum.Team;
            if (data.ContainsKey("battleSingleId"))
                return LobbyTypeEnum.Single;

            return LobbyTypeEnum.Single;
        }

        /// <summary>
        /// Does the reverse of DeserializeLobbyType when building messages: any value other than
        /// Single or Team maps to battleId.
        /// </summary>
        public static string GetBattleIdMessageField(LobbyTypeEnum type)
        {
            switch (type)
            {
                case LobbyTypeEnum.Single:
                    return "battleSingleId";
                case LobbyTypeEnum.Team:
                    return "battleTeamId";
                default:
                    return "battleId";
            }
        }

        /// <summary>
        /// Looks up the auto-join config again on each read, using the current VsAlien and Type.
        /// </summary>
        public BattleTypeConfig AutoJoinConfig
        {
            get
            {
                return ConfigAutoJoinBattle.GetBattleCreationConfig(VsAlien, Type);
            }
        }

        public void OnStartImmediatelySent()
        {
            StartImmediatelySent = true;
        }

        public bool StartImmediatelySent { get; private set; }

        /// <summary>
        /// Starts at 1. A Team lobby takes the auto-join config's minimum when that config exists,
        /// and a known preset then overrides both. For example, a Team lobby with config minimum 3
        /// and preset minimum 2 yields 2, and a Battle lobby without a preset yields 1.
        /// </summary>
        public int MinTeamMembersForReady
        {
            get
            {
                int res = 1;
                BattleTypeConfig battleConfig = ConfigAutoJoinBattle.GetBattleCreationConfig(VsAlien, Type);
                if (battleConfig != null)
                {
                    if (this.LobbyType == LobbyTypeEnum.Team)
                    {
                        res = battleConfig.MinTeamMembersForReady;
                    }
                }

                if (!string.IsNullOrEmpty(BattlePresetType) && BattlePresetsConfig.BattlePresetConfigsDictionary.ContainsKey(BattlePresetType))
                {
                    BattlePresetConfig presetConfig = BattlePresetsConfig.BattlePresetConfigsDictionary[BattlePresetType];
                    res = presetConfig.MinTeamMembersForReady;
                }

                return res;
            }
        }

        public string LocalizedPresetTitle
        {
            get
            {
                // Builds the localization key from ArenaModel.JoinedBattle's preset name plus
                // _TITLE, so a battle must be joined when this is read.
                return AstroLordsLocalization.getValue(ArenaModel.JoinedBattle.BattlePresetType + "_TITLE");
            }
        }
    }
}
