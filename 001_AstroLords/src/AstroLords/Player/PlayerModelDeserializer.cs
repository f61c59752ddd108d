/*
 * Applies player data from server commands to PlayerModel instances. CreateOrUpdatePlayer finds or
 * creates the player by name and reconciles its bases: it gathers every known base id, strikes
 * each id found in the payload, then destroys and removes the rest. It then updates generals,
 * missions, clan, fraction and buffs. All of this happens between
 * BuffsController.StartBuffsBatchChange and EndBuffsBatchChange for the player's id.
 * UpdateGenerals reconciles lords the same keep-or-remove way.
 * CreateOrUpdatePlayerFromDiplomacyRelations repeats the base reconciliation for diplomacy data
 * and returns the player's id.
 */
namespace AstroLords.Player {
    using Astrolords.Datatypes;
    using AstroLords.Base;
    using AstroLords.Buffs;
    using AstroLords.Domain;
    using AstroLords.Domain.Missions;
    using AstroLords.Domain.Missions.Result;
    using AstroLords.Fractions;
    using AstroLords.Services;
    using AstroLords.Shop;
    using System;
    using System.Collections;
    using System.Collections.Generic;
    using UnityEngine;

    internal static class PlayerModelDeserializer
    {
        public static void CreateOrUpdatePlayer(string playerName, CommandData data, long servt, bool isCurrent)
        {
            // A null or empty name throws before any player is looked up or created.
            if (string.IsNullOrEmpty(playerName))
            {
                throw new UnityException("PlayerName not set");
            }
            PlayerModel player = PlayerModel.GetPlayer(playerName);
            if (player == null)
            {
                // Players created here are always non-alien, so the alien branch below runs only
                // for players that were already registered as alien elsewhere, such as through
                // diplomacy data.
                player = PlayerModel.AddPlayer(playerName, false, isCurrent);
            }
            BuffsController.StartBuffsBatchChange(player.Id);
            // The base count is taken before any change so the end of the method can detect a
            // newly captured asteroid.
            int basesCount = player.BasesCount;
            // This list starts with every known base id, and each id seen in the payload is
            // removed from it. Whatever remains is deleted later. Example: known {1,2,3} and
            // payload {2,3,4} leave {1}, so base 1 is removed.
            List<long> staleBaseIds = new List<long>();
            foreach (IReadonlyBaseModel existingBase in player.Bases)
            {
                staleBaseIds.Add(existingBase.Id);
            }
            if (!player.IsAlien)
            {
                ArrayList array = data.GetArray("bases");
                foreach (CommandData baseData in array)
                {
                    long baseId;
                    // A base entry may carry its id under "id" or under "baseId"; "id" wins when
                    // both are present.
                    if (baseData.ContainsKey("id"))
                    {
                        baseId = baseData.GetInt("id");
                    }
                    else
                    {
                        baseId = baseData.GetInt("baseId");
                    }
                    staleBaseIds.Remove(baseId);
                    // Only entries with "buildings" are rebuilt. An entry without it still counts
                    // as present, so its existing base is kept as it is.
                    if (baseData.ContainsKey("buildings"))
                    {
                        BaseModel2 newBase = BaseModelDeserializer.Create(baseData, player.Id, servt);
                        player.AddOrUpdateBase(newBase);
                        // The temporary model is destroyed right after AddOrUpdateBase. The alien
                        // and diplomacy paths follow the same build, merge and destroy order.
                        newBase.Destroy();
                    }
                }
                if (data.ContainsKey("resources"))
                {
                    CommandData resourcesData = data.GetCommandData("resources");
                    // Resources are applied through an EntityContainer when present. When absent,
                    // the player's identifyables are reset instead.
                    new EntityContainer(resourcesData, true, false).SetToPlayer(-1L, player.Id, true);
                }
                else
                {
                    player.ResetIdentifyables();
                }
                // The shop is initialised from this payload only when it describes the current
                // player.
                if (player.Name == PlayerModel.CurrPlayer.Name)
                {
                    ShopController2.Instance.InitFromServerReady(data);
                }
            }
            else
            {
                // lastBaseId ends as the id of the last base enumerated in player.Bases. That
                // base's access level and location are reused for the rebuilt alien base.
                long lastBaseId = -1L;
                foreach (IReadonlyBaseModel ownedBase in player.Bases)
                {
                    lastBaseId = ownedBase.Id;
                }
                IReadonlyBaseModel lastBase = player.GetBaseModel(lastBaseId);
                ObtainedAccessLevel accessLevel = lastBase.AccessLevel;
                IReadonlyOortLocationModel location = lastBase.Location;
                BaseModel2 alienBase = BaseModelDeserializer.CreateFromAlien(data.GetCommandData("resources"), data.GetCommandData("starbase"), playerName, accessLevel, player.Id, lastBaseId, servt, location);
                // Striking the alien base's id keeps it from being deleted by the stale-base loop
                // below.
                staleBaseIds.Remove(alienBase.Id);
                player.AddOrUpdateBase(alienBase);
                alienBase.Destroy();
            }
            // Each stale base is destroyed before it is removed from the player.
            foreach (long removedBaseId in staleBaseIds)
            {
                ((BaseModel2) player.GetBaseModel(removedBaseId)).Destroy();
                player.RemoveBase(removedBaseId);
            }
            UpdateGenerals(player, data);
            bool isCurrentPlayer = playerName == PlayerModel.CurrPlayer.Name;
            if (isCurrentPlayer && data.ContainsKey("missions"))
            {
                MissionsModel missions = new MissionsModel(data, playerName);
                player.InitMissions(missions);
            }
            // For another player, support missions in this payload that sit on this player's base
            // also supply ally generals.
            if (!isCurrentPlayer && data.ContainsKey("missions"))
            {
                MissionsModel otherMissions = new MissionsModel(data, playerName);
                player.InitMissions(otherMissions);
                List<LordInfo> allyLords = GetAllyLords(data, playerName);
                if (allyLords.Count > 0)
                {
                    player.SetAllyGenerals(allyLords);
                }
            }
            // This guarantees Missions is never null afterwards, using an empty MissionsModel
            // built from null data.
            if (player.Missions == null)
            {
                player.InitMissions(new MissionsModel(null, playerName));
            }
            if (data.ContainsKey("clan"))
            {
                player.UpdateClan(data.GetCommandData("clan").GetString("name"));
            }
            if (data.ContainsKey("fraction"))
            {
                FractionController.UpdateFraction(data, player.Id);
            }
            BuffsDeserializer.UpdateBuffs(data, player.Id);
            BuffsController.EndBuffsBatchChange(player.Id);
            int newBasesCount = player.BasesCount;
            // Example: the current player going from 2 to 3 bases logs LogAsteroidCapture(3). A
            // first load from 0 bases never logs, because basesCount must be above 0.
            if ((basesCount > 0) && ((newBasesCount > basesCount) && (player.Name == PlayerModel.CurrPlayer.Name)))
            {
                FlurryController.Instance.LogAsteroidCapture(newBasesCount);
            }
        }

        /// <summary>
        /// Collects lords from support missions that are not canceled, target a base of playerName
        /// and are already on that base. Each lord's position is set to a support location keyed by
        /// the mission id. Other mission types are skipped.
        /// </summary>
        private static List<LordInfo> GetAllyLords(CommandData data, string playerName)
        {
            List<LordInfo> allyLords = new List<LordInfo>();
            ArrayList array = data.GetArray("missions");
            foreach (CommandData missionData in array)
            {
                object mission = MissionsModel.DeserializeMission(missionData);
                SupportMissionInfo info = mission as SupportMissionInfo;
                if (info != null)
                {
                    if (info.canceled)
                    {
                        continue;
                    }
                    if (info.destination.username != playerName)
                    {
                        continue;
                    }
                    if (!info.isOnTargetBase)
                    {
                        continue;
                    }
                    foreach (LordInfo lord in info.Lords)
                    {
                        lord.SetPosition(BaseLordLocation.CreateSupportLocation(info.id));
                        allyLords.Add(lord);
                    }
                }
            }
            return allyLords;
        }

        /// <summary>
        /// Does nothing when data is null or has no "lords" key. Otherwise it builds one LordInfo
        /// per entry and reconciles them with the overload below.
        /// </summary>
        public static void UpdateGenerals(this PlayerModel player, CommandData data)
        {
            if ((data != null) && data.ContainsKey("lords"))
            {
                List<LordInfo> caps = new List<LordInfo>();
                ArrayList array = data.GetArray("lords");
                foreach (CommandData lordData in array)
                {
                    LordInfo item = new LordInfo(lordData, player.Id);
                    caps.Add(item);
                }
                UpdateGenerals(player, caps);
                // For the current player only, each own lord then goes to
                // Slot13Controller.UnloadIfNeeded; the check compares references with CurrPlayer.
                if (player == PlayerModel.CurrPlayer)
                {
                    foreach (LordInfo lord in player.OwnLords)
                    {
                        Slot13Controller.UnloadIfNeeded(lord);
                    }
                }
            }
        }

        /// <summary>
        /// A null list does nothing, and OnCaptainsDeserialized is not raised. For each incoming
        /// lord, an existing general with the same id is updated and the incoming instance is
        /// destroyed; otherwise the incoming instance itself is added.
        /// </summary>
        public static void UpdateGenerals(this PlayerModel player, List<LordInfo> caps)
        {
            if (caps != null)
            {
                BuffsController.StartBuffsBatchChange(player.Id);
                List<long> lordIds = new List<long>();
                foreach (LordInfo info in caps)
                {
                    lordIds.Add(info.Id);
                    LordInfo generalById = player.GetGeneralById(info.Id, false);
                    if (generalById != null)
                    {
                        generalById.UpdateFrom(info);
                        info.Destroy();
                    }
                    else
                    {
                        player.AddGeneral(info);
                    }
                    // Captain buffs are recomputed for every incoming lord, inside this method's
                    // own buff batch.
                    BuffsController.UpdateCaptainsBuffs(info.Id, player.Id);
                }
                // The loop runs backwards so that removing index i leaves indices below i
                // unchanged. Example: with 3 generals, removing index 2 still leaves 1 and 0 valid
                // to visit.
                for (int i = player.GeneralsCount - 1; i >= 0; i--)
                {
                    LordInfo general = player.GetGeneralByInd(i);
                    long id = general.Id;
                    if (!lordIds.Contains(id))
                    {
                        player.RemoveGeneral(id);
                        BuffsController.UpdateCaptainsBuffs(id, player.Id);
                        general.Destroy();
                    }
                }
                BuffsController.EndBuffsBatchChange(player.Id);
                PlayerModel.OnCaptainsDeserialized();
            }
        }

        public static void CreateOrUpdateAnotherPlayer(CommandData data, string playerName)
        {
            // Unwraps the "data" payload and "servt" from the envelope and always treats the
            // player as not current.
            CommandData playerData = data.GetCommandData("data");
            long servt = data.GetLong("servt");
            CreateOrUpdatePlayer(playerName, playerData, servt, false);
        }

        public static long CreateOrUpdatePlayerFromDiplomacyRelations(CommandData data, ObtainedAccessLevel defaultAccessLevel)
        {
            // The name is upper-cased before lookup, so this path finds and creates players under
            // upper-case names. playerType 1 sets isAlien, which is used only when a new player is
            // created.
            bool isAlien = data.GetInt("playerType") == 1;
            string upperName = data.GetString("playerName").ToUpper();
            PlayerModel player = PlayerModel.GetPlayer(upperName);
            if (player == null)
            {
                player = PlayerModel.AddPlayer(upperName, isAlien, false);
            }
            List<long> staleBaseIds = new List<long>();
            foreach (IReadonlyBaseModel existingBase in player.Bases)
            {
                staleBaseIds.Add(existingBase.Id);
            }
            ArrayList array = data.GetArray("bases");
            // index is each base's position in the payload array and is passed to
            // CreateFromDiplomacy.
            int index = 0;
            foreach (CommandData baseData in array)
            {
                // Unlike CreateOrUpdatePlayer, only "id" is read here, and every entry is rebuilt
                // whether or not it has "buildings".
                long baseId = baseData.GetInt("id");
                staleBaseIds.Remove(baseId);
                BaseModel2 newBase = BaseModelDeserializer.CreateFromDiplomacy(baseData, player.Id, defaultAccessLevel, index);
                player.AddOrUpdateBase(newBase);
                newBase.Destroy();
                index++;
            }
            foreach (long removedBaseId in staleBaseIds)
            {
                ((BaseModel2) player.GetBaseModel(removedBaseId)).Destroy();
                player.RemoveBase(removedBaseId);
            }
            return player.Id;
        }
    }
}
