/*
 * Keeps each player's buff list in line with server data and with game state the client tracks
 * itself. OnBuffsReceived either keeps the current list and strips only client-built buffs (null
 * data), or replaces it with the received buffs minus those the client builds. It then adds limit
 * buffs for any player, and for the current player it also rebuilds buffs from buildings, cards on
 * lords and starbases, lord skills, sciences, premium services, asteroid bases, fraction, quests
 * and clan skills. The other public methods patch one source at a time: they remove the buffs
 * whose descriptor type and id point at that source, then add fresh ones. Every change runs
 * between StartBatchChange and EndBatchChange on the player's buffs model, and helpers open inner
 * batches inside their caller's batch.
 */
using System;
using System.Collections;
using System.Collections.Generic;

using UnityEngine;

using Assets.Scripts.AstroLords.Config;

using AstroLords.Player;
using AstroLords.Base;
using AstroLords.Base.Buildings;
using AstroLords.Cards;
using AstroLords.Domain;
using AstroLords.Domain.Account;
using AstroLords.Services;
using AstroLords.Quests;
using AstroLords.BuildingAction;
using AstroLords.GeneralSkills;
using AstroLords.Premium;

using BaseLogic;

using Assets.Scripts.Base.Logic;

using Assets.Scripts.Clean.Configuration;

using Astrolords.Datatypes;
using AstroLords.Fractions;
using Assets.Scripts.Clean.Controller;
using AstroLords.Clans;

namespace AstroLords.Buffs
{
    public class BuffsController
    {
        /// <summary>
        /// Raised only by OnBuffsReceived and OnBuildingChanged, after their outer batch is closed;
        /// the other add and remove methods here do not raise it. Both callers check it for null
        /// first, so having no subscribers is fine.
        /// </summary>
        public static Action OnBuffsUpdated;

        /// <summary>
        /// Every method reaches the buffs model through this helper, using the player's Buffs
        /// property directly.
        /// </summary>
        private static IBuffsModelControllable GetBuffsControllable(long playerId)
        {
            return PlayerModel.GetPlayer(playerId).Buffs;
        }

        /// <summary>
        /// A public wrapper so outside code can group several buff changes into one batch; it must
        /// be paired with EndBuffsBatchChange for the same player.
        /// </summary>
        public static void StartBuffsBatchChange(long playerId)
        {
            BuffsController.GetBuffsControllable(playerId).StartBatchChange();
        }

        public static void EndBuffsBatchChange(long playerId)
        {
            BuffsController.GetBuffsControllable(playerId).EndBatchChange();
        }

        /// <summary>
        /// Passing null takes the branch that keeps the buffs already held. Only client-built buffs
        /// are stripped, and they are then rebuilt from local state, so this refreshes derived
        /// buffs without new server data.
        /// </summary>
        public static void UpdateBuffs(long playerId)
        {
            BuffsController.OnBuffsReceived(playerId, null);
        }

        public static void OnBuffsReceived(long playerId, ArrayList buffsData)
        {
            // Client-side building of buffs applies only to the logged-in player. For anyone else
            // SimulatedOnClient returns false, so the null branch removes nothing and every
            // received buff is kept.
            bool isCurrentPlayer = playerId == PlayerModel.CurrPlayer.Id;

            System.Text.StringBuilder debugInfo = null;
            // The string builder exists only while network logging is on; it is filled with one
            // line per buff near the end.
            if (AppGlobalVariables.LoggingNetworkEnabled)
            {
                debugInfo = new System.Text.StringBuilder();
            }
                
            string start = DateTime.Now.ToString("HH:mm:ss:fff");
            var buffsModel = BuffsController.GetBuffsControllable(playerId);
            // This outer batch spans the strip or replace step and every Add step below, so the
            // whole rebuild forms a single batch.
            buffsModel.StartBatchChange();

            int prevCount;

            if (buffsData == null)
            {
                // Stepping i back after a removal re-checks the slot that the next buff has just
                // moved into. Example: [Building, Server, Card] removes Building at i=0 and steps
                // back, keeps Server at i=0, then removes Card at i=1, leaving [Server].
                for (int i = 0; i < buffsModel.BuffCount; i++)
                {
                    var buff = buffsModel.GetBuffAt(i);
                    if (BuffsController.SimulatedOnClient(buff.Descriptor, isCurrentPlayer))
                    {
                        buffsModel.RemoveBuffAt(i);
                        i--;
                    }
                }
            }
            else
            {
                // The list is rebuilt from scratch here. Received buffs whose descriptor type the
                // client builds itself are dropped, because the Add steps below recreate them from
                // local state and keeping both would count them twice.
                buffsModel.Clear();

                // add received buffs
                foreach (CommandData buffData in buffsData)
                {
                    var buff = new Buff(buffData);

                    if (!BuffsController.SimulatedOnClient(buff.Descriptor, isCurrentPlayer))
                    {
                        buffsModel.AddBuff(buff);
                    }
                }
            }

            // Taken after the server step, so newCount below is the number of buffs the local
            // steps added. Example: 12 kept and 30 after the Add steps gives newCount 18.
            prevCount = buffsModel.BuffCount;

            // Limit buffs are added whatever isCurrentPlayer is, while every other locally built
            // source is added only for the current player.
            BuffsController.AddLimitBuffs(playerId);

            // Each Add step opens its own batch inside the outer one. Their order is the order in
            // which the buffs are appended to the model.
            if (isCurrentPlayer)
            {
                BuffsController.AddBuildingsBuffs(playerId);
                BuffsController.AddCardBuffsOnGeneral(playerId);
                BuffsController.AddCardBuffsOnStarbase(playerId);
                BuffsController.AddGeneralSkillsBuffs(playerId);
                BuffsController.AddAllScienceBuffs(playerId);
                BuffsController.AddAllPremiumServicesBuffs(playerId);
                BuffsController.AddAsteroidBuffs();
                BuffsController.AddFractionBuffs(playerId);
                BuffsController.AddQuestsBuffs(playerId);
                BuffsController.UpdateClanBuffs(playerId);
            }

            int newCount = buffsModel.BuffCount - prevCount;

            buffsModel.EndBatchChange();

            if (AppGlobalVariables.LoggingNetworkEnabled)
            {
                foreach (Buff buff in buffsModel.GetBuffs())
                {
                    debugInfo.Append(buff.ToString() + "\n");
                }
            }
            // Fired only after EndBatchChange, so subscribers read the finished list.
            if (BuffsController.OnBuffsUpdated != null)
            {
                BuffsController.OnBuffsUpdated();
            }

            string end = System.DateTime.Now.ToString("HH:mm:ss:fff");
        }

        /// <summary>
        /// Appends the entries of ConfigBuffsLimit.Instance.Limits to the model as they are, with
        /// no macro values resolved.
        /// </summary>
        private static void AddLimitBuffs(long playerId)
        {
            var buffsModel = BuffsController.GetBuffsControllable(playerId);
            buffsModel.StartBatchChange();

            var limits = ConfigBuffsLimit.Instance.Limits;            
            foreach (var limit in limits)
            {
                buffsModel.AddBuff(limit);
            }

            buffsModel.EndBatchChange();
        }        

        /// <summary>
        /// Returns true for every descriptor type that has a matching Add step in OnBuffsReceived,
        /// including LimitDescriptor for AddLimitBuffs. A new client-built source needs its
        /// descriptor type here too, or received copies would sit alongside the local ones. When
        /// simulation is off, every buff is treated as server-owned.
        /// </summary>
        private static bool SimulatedOnClient(BuffableDescriptor desc, bool simulationEnabled)
        {            
            if (!simulationEnabled) return false;

            if (desc is BuildingDescriptor) return true;
            if (desc is CardDescriptor) return true;
            if (desc is LordDescriptor) return true;
            if (desc is ScienceDescriptor) return true;
            if (desc is PremiumServiceDescriptor) return true;
            if (desc is AsteroidDescriptor) return true;
            if (desc is QuestDescriptor) return true;
            if (desc is FractionDescriptor) return true;
            if (desc is ClanSkillDescriptor) return true;
            if (desc is LimitDescriptor) return true;

            return false;
        }
        
        #region Buildings

        /// <summary>
        /// Visits every building on every base of the player and adds buffs only for those that
        /// pass BuildingBuffsEnabled.
        /// </summary>
        private static void AddBuildingsBuffs(long playerId)
        {
            var bases = PlayerModel.GetPlayer(playerId).Bases;
            foreach (IReadonlyBaseModel baseModel in bases)
            {
                foreach (IReadonlyBuildingModel building in baseModel.Buildings)
                {
                    if (BuffsController.BuildingBuffsEnabled(building))
                    {
                        BuffsController.AddBuildingBuffs(playerId, building.Id);
                    }
                }
            }
        }

        /// <summary>
        /// No buffs for a null building or a paused switchable building. A switchable building that
        /// is not paused, or any other building type, gets buffs.
        /// </summary>
        private static bool BuildingBuffsEnabled(IReadonlyBuildingModel building)
        {
            return building != null
                && !(building is SwitchableBuildingModel && (building as SwitchableBuildingModel).Paused);
        }
        
        /// <summary>
        /// Builds one Buff per config of the building's current level. The macro map supplies the
        /// base id, building id and building type, so each config can be resolved against this
        /// particular building.
        /// </summary>
        private static void AddBuildingBuffs(long playerId, long buildingId)
        {
            var buffsModel = BuffsController.GetBuffsControllable(playerId);
            IReadonlyBuildingModel building = PlayerModel.GetPlayer(playerId).GetBuilding(buildingId);

            var levelConfig = building.CurrLevelConfig;

            IEnumerable<BuffConfig> buffConfigs = levelConfig.GetBuffConfigsCopy();

            var valuesToResolve = new Dictionary<BuffConfig.MacrosPredicate, long>();
            valuesToResolve.Add(BuffConfig.MacrosPredicate.BASE_ID, building.BaseId);
            valuesToResolve.Add(BuffConfig.MacrosPredicate.BUILDING_ID, buildingId);
            valuesToResolve.Add(BuffConfig.MacrosPredicate.BUILDING_TYPE, (long)building.BuildingType);

            buffsModel.StartBatchChange();

            foreach (var config in buffConfigs)
            {
				// A fresh descriptor is made for each buff. It records type, level and id, and
				// RemoveBuildingBuffs later finds the buff again by that BuildingId.
				BuildingDescriptor descriptor = new BuildingDescriptor(building.BuildingType, building.Level, building.Id);
				Buff buff = new Buff(config, valuesToResolve, descriptor);
				buffsModel.AddBuff(buff);
            }

            buffsModel.EndBatchChange();
        }

        /// <summary>
        /// Removes every BuildingDescriptor buff with this BuildingId, stepping i back after each
        /// removal so the shifted next buff is still checked.
        /// </summary>
        private static void RemoveBuildingBuffs(long playerId, long buildingId)
        {
            var buffsModel = BuffsController.GetBuffsControllable(playerId);

            buffsModel.StartBatchChange();
            for (int i = 0; i < buffsModel.BuffCount; i++)
            {
                var buff = buffsModel.GetBuffAt(i);
                var descriptor = buff.Descriptor as BuildingDescriptor;
                if (descriptor != null)
                {
                    if (descriptor.BuildingId == buildingId)
                    {
                        buffsModel.RemoveBuffAt(i);
                        --i;
                    }
                }
            }
            buffsModel.EndBatchChange();
        }

        /// <summary>
        /// Handles any change to one building by removing its buffs and adding them back when
        /// BuildingBuffsEnabled allows it. A paused building, a null player, or a GetBuilding
        /// result of null ends with no buffs for this building.
        /// </summary>
        public static void OnBuildingChanged(long playerId, long buildingId)
        {
            var buffsModel = BuffsController.GetBuffsControllable(playerId);

            buffsModel.StartBatchChange();
            BuffsController.RemoveBuildingBuffs(playerId, buildingId);
            PlayerModel player = PlayerModel.GetPlayer(playerId);
            if (player != null)
            {
                IReadonlyBuildingModel building = player.GetBuilding(buildingId);
                if (BuffsController.BuildingBuffsEnabled(building))
                {
                    BuffsController.AddBuildingBuffs(playerId, buildingId);
                }
            }
            buffsModel.EndBatchChange();

            // Unlike most incremental updates here, this one notifies subscribers.
            if (BuffsController.OnBuffsUpdated != null)
            {
                BuffsController.OnBuffsUpdated();
            }
        }

        #endregion Buildings

        #region BattleCards

        /// <summary>
        /// The id is the lord's id, and any lord GetGeneralById does not return is ignored. Card
        /// buffs are matched by CaptainName equal to lord.name, and this name field also holds the
        /// base name for starbase cards, so a base with the same name as the lord matches too.
        /// </summary>
        public static void UpdateCaptainsBuffs(long id, long playerId)
        {
            LordInfo lord = PlayerModel.GetPlayer(playerId).GetGeneralById(id, false);
            
            if (lord == null) return;

            BuffsController.StartBuffsBatchChange(playerId);
            var buffsModel = BuffsController.GetBuffsControllable(playerId);
            // Looping from the end lets RemoveAt run without fixing the index. Example: with 5
            // buffs, removing index 3 only shifts index 4, which has already been visited.
            for (int i = buffsModel.BuffCount - 1; i >= 0; i--)
            {
                var buff = buffsModel.GetBuffAt(i);
                var descriptor = buff.Descriptor as CardDescriptor;
                if (descriptor == null || descriptor.CaptainName != lord.name) continue;

                buffsModel.RemoveBuffAt(i);
            }

            // The lord's card buffs are rebuilt inside the same batch as the removal.
            BuffsController.AddCardBuffsForGeneral(lord, playerId);

            BuffsController.EndBuffsBatchChange(playerId);
        }

        private static void AddCardBuffsOnGeneral(long playerId)
        {
            var lords = PlayerModel.GetPlayer(playerId).OwnLords;
            foreach (LordInfo lord in lords)
            {
                BuffsController.AddCardBuffsForGeneral(lord, playerId);
            }
        }

        /// <summary>
        /// One macro map is built per lord and shared by all of that lord's artefact, officer and
        /// improve cards.
        /// </summary>
        private static void AddCardBuffsForGeneral(LordInfo lord, long playerId)
        {
            Dictionary<BuffConfig.MacrosPredicate, long> valuesToResolve = BuffsController.GetValuesToResolve(lord);

            foreach (ArtefactModel card in lord.artefacts)
            {
                BuffsController.AddCardBuffsOnGeneral(card, lord, playerId, valuesToResolve);                
            }
            foreach (OfficerModel card in lord.officers)
            {
                BuffsController.AddCardBuffsOnGeneral(card, lord, playerId, valuesToResolve);                
            }
            foreach (ImproveModel card in lord.improves)
            {
                BuffsController.AddCardBuffsOnGeneral(card, lord, playerId, valuesToResolve);                
            }
        }

        /// <summary>
        /// Adds one buff per config of the card. The descriptor carries the lord's name as the
        /// captain and the card id, which RemoveCardBuffsFromGeneral uses later. When no map is
        /// passed, one is built from the lord's position.
        /// </summary>
        public static void AddCardBuffsOnGeneral(CardModel card, LordInfo lord, long playerId, Dictionary<BuffConfig.MacrosPredicate, long> valuesToResolve = null)
        {
            var buffsModel = BuffsController.GetBuffsControllable(playerId);

            IEnumerable<BuffConfig> buffConfigs = card.config.BuffsConfig;
            if (valuesToResolve == null)
            {
                valuesToResolve = BuffsController.GetValuesToResolve(lord);
            }

            buffsModel.StartBatchChange();
            foreach (var config in buffConfigs)
            {
                CardDescriptor descriptor = new CardDescriptor(card.EnhancementCardType, card.getName, lord.name, card.id);
                Buff buff = new Buff(config, valuesToResolve, descriptor);
                buffsModel.AddBuff(buff);
            }
            buffsModel.EndBatchChange();
        }

        /// <summary>
        /// Matches on CardId alone, so a starbase card buff with the same card id is removed as
        /// well. RemoveCardBuffsFromStarbase does exactly the same.
        /// </summary>
        public static void RemoveCardBuffsFromGeneral(long playerId, long cardId)
        {
            var buffsModel = BuffsController.GetBuffsControllable(playerId);

            buffsModel.StartBatchChange();
            for (int i = 0; i < buffsModel.BuffCount; i++)
            {
                var buff = buffsModel.GetBuffAt(i);
                var descriptor = buff.Descriptor as CardDescriptor;
                if (descriptor != null)
                {
                    if (descriptor.CardId == cardId)
                    {
                        buffsModel.RemoveBuffAt(i);
                        --i;
                    }
                }
            }
            buffsModel.EndBatchChange();
        }

        private static Dictionary<BuffConfig.MacrosPredicate, long> GetValuesToResolve(LordInfo lord)
        {
            // A lord on a mission gets BASE_ID -1, so base-targeted configs are resolved without a
            // real base. Example: a lord at base 17 gives {BASE_ID:17, LORD_ID:lord.Id}, and on a
            // mission it gives {BASE_ID:-1, LORD_ID:lord.Id}.
            long baseId = lord.position.Type == BaseLordLocation.LordsPositionType.MISSION ? -1 : lord.position.BaseId;
            var valuesToResolve = new Dictionary<BuffConfig.MacrosPredicate, long>();
            valuesToResolve.Add(BuffConfig.MacrosPredicate.BASE_ID, baseId);
            valuesToResolve.Add(BuffConfig.MacrosPredicate.LORD_ID, lord.Id);
            return valuesToResolve;
        }

        #endregion BattleCards

        #region Starbases

        /// <summary>
        /// Bases whose Starbase is not a StarbaseModel are skipped. For each remaining starbase,
        /// one macro map is shared by all its artefact, officer and improve cards.
        /// </summary>
        private static void AddCardBuffsOnStarbase(long id)
        {
            var bases = PlayerModel.GetPlayer(id).Bases;
            foreach (IReadonlyBaseModel baseModel in bases)
            {
                StarbaseModel starbaseModel = (baseModel.Starbase as StarbaseModel);
                if (starbaseModel != null)
                {
                    var valuesToResolve = BuffsController.GetValuesToResolve(starbaseModel);

                    foreach (ArtefactModel card in starbaseModel.CardsHolder.GetArtifacts())
                    {
                        BuffsController.AddCardBuffsOnStarbase(card, starbaseModel, id, valuesToResolve);
                    }
                    foreach (OfficerModel card in starbaseModel.CardsHolder.GetOfficers())
                    {
                        BuffsController.AddCardBuffsOnStarbase(card, starbaseModel, id, valuesToResolve);
                    }
                    foreach (ImproveModel card in starbaseModel.CardsHolder.GetImproves())
                    {
                        BuffsController.AddCardBuffsOnStarbase(card, starbaseModel, id, valuesToResolve);
                    }
                }
            }
        }

        /// <summary>
        /// Works like the lord version, but the descriptor's captain field holds the name of the
        /// base that owns the starbase, looked up again for each config.
        /// </summary>
        private static void AddCardBuffsOnStarbase(CardModel card, IReadonlyStarbaseModel starbaseModel, long playerId, Dictionary<BuffConfig.MacrosPredicate, long> valuesToResolve)
        {
            var buffsModel = BuffsController.GetBuffsControllable(playerId);

            IEnumerable<BuffConfig> buffConfigs = card.config.BuffsConfig;
            if (valuesToResolve == null)
            {
                valuesToResolve = BuffsController.GetValuesToResolve(starbaseModel);
            }

            buffsModel.StartBatchChange();
            foreach (var config in buffConfigs)
            {
                CardDescriptor descriptor = new CardDescriptor(card.EnhancementCardType, card.getName, PlayerModel.GetPlayer(playerId).GetBaseModel(starbaseModel.BaseId).Name, card.id);
                Buff buff = new Buff(config, valuesToResolve, descriptor);
                buffsModel.AddBuff(buff);
            }
            buffsModel.EndBatchChange();
        }

        /// <summary>
        /// Public entry point that builds the macro map from the starbase and then adds the card's
        /// buffs.
        /// </summary>
        public static void AddCardBuffsOnStarbase(CardModel card, IReadonlyStarbaseModel starbaseModel, long playerId)
        {
            var valuesToResolve = BuffsController.GetValuesToResolve(starbaseModel);
            BuffsController.AddCardBuffsOnStarbase(card, starbaseModel, playerId, valuesToResolve);
        }

        /// <summary>
        /// The starbase id goes into the LORD_ID key, so the same card buff configs resolve for a
        /// starbase as they do for a lord.
        /// </summary>
        private static Dictionary<BuffConfig.MacrosPredicate, long> GetValuesToResolve(IReadonlyStarbaseModel starbase)
        {
            var valuesToResolve = new Dictionary<BuffConfig.MacrosPredicate, long>();
            valuesToResolve.Add(BuffConfig.MacrosPredicate.BASE_ID, starbase.BaseId);
            valuesToResolve.Add(BuffConfig.MacrosPredicate.LORD_ID, starbase.Id);
            return valuesToResolve;
        }

        public static void RemoveCardBuffsFromStarbase(long playerId, long cardId)
        {
            var buffsModel = BuffsController.GetBuffsControllable(playerId);

            // Removes CardDescriptor buffs by CardId, stepping i back after each removal, whether
            // the card sits on a starbase or a lord.
            buffsModel.StartBatchChange();
            for (int i = 0; i < buffsModel.BuffCount; i++)
            {
                var buff = buffsModel.GetBuffAt(i);
                var descriptor = buff.Descriptor as CardDescriptor;
                if (descriptor != null)
                {
                    if (descriptor.CardId == cardId)
                    {
                        buffsModel.RemoveBuffAt(i);
                        --i;
                    }
                }
            }
            buffsModel.EndBatchChange();
        }

        #endregion Starbases

        #region GeneralSkills

        /// <summary>
        /// Adds skill buffs for every owned lord whose isLordHungryPrev is false. The lord's
        /// leadership, weapon and pilot skills each produce one buff per config. Here BASE_ID is
        /// position.BaseId even for a lord on a mission, unlike the card map that uses -1.
        /// </summary>
        public static void AddGeneralSkillsBuffs(long id)
        {
            var buffsModel = BuffsController.GetBuffsControllable(id);
            buffsModel.StartBatchChange();
            foreach (var lord in PlayerModel.GetPlayer(id).OwnLords)
            {
                if (lord.isLordHungryPrev) continue;

                var valuesToResolve = new Dictionary<BuffConfig.MacrosPredicate, long>();
                valuesToResolve.Add(BuffConfig.MacrosPredicate.LORD_ID, lord.Id);
                valuesToResolve.Add(BuffConfig.MacrosPredicate.BASE_ID, lord.position.BaseId);

                foreach (var skillInfo in lord.leadershipSkills.skills)
                {
                    BuffsController.AddSkillBuffs(skillInfo, id, lord, valuesToResolve, buffsModel);
                }
                foreach (var skillInfo in lord.weaponSkills.skills)
                {
                    BuffsController.AddSkillBuffs(skillInfo, id, lord, valuesToResolve, buffsModel);
                }
                foreach (var skillInfo in lord.pilotSkills.skills)
                {
                    BuffsController.AddSkillBuffs(skillInfo, id, lord, valuesToResolve, buffsModel);
                }
            }
            buffsModel.EndBatchChange();
        }

        /// <summary>
        /// Adds one lord's skill buffs without checking isLordHungryPrev and without removing that
        /// lord's earlier skill buffs. Callers must clear those first if they do not want
        /// duplicates.
        /// </summary>
        public static void AddGeneralSkillsBuffs(long id, LordInfo eachLord)
        {
            var buffsModel = BuffsController.GetBuffsControllable(id);
            buffsModel.StartBatchChange();

            var valuesToResolve = new Dictionary<BuffConfig.MacrosPredicate, long>();
            valuesToResolve.Add(BuffConfig.MacrosPredicate.LORD_ID, eachLord.Id);
            valuesToResolve.Add(BuffConfig.MacrosPredicate.BASE_ID, eachLord.position.BaseId);

            foreach (var skillInfo in eachLord.leadershipSkills.skills)
            {
                BuffsController.AddSkillBuffs(skillInfo, id, eachLord, valuesToResolve, buffsModel);
            }
            foreach (var skillInfo in eachLord.weaponSkills.skills)
            {
                BuffsController.AddSkillBuffs(skillInfo, id, eachLord, valuesToResolve, buffsModel);
            }
            foreach (var skillInfo in eachLord.pilotSkills.skills)
            {
                BuffsController.AddSkillBuffs(skillInfo, id, eachLord, valuesToResolve, buffsModel);
            }

            buffsModel.EndBatchChange();
        }

        /// <summary>
        /// Shared helper that builds one LordDescriptor per config from the lord's type, the lord
        /// and the skill. DeletePreviousSkillBuffs matches on that descriptor's SkillName and
        /// LordId.
        /// </summary>
        private static void AddSkillBuffs(SkillInfo info, long id, LordInfo eachLord, Dictionary<BuffConfig.MacrosPredicate, long> valuesToResolve, IBuffsModelControllable buffsModel)
        {
            IEnumerable<BuffConfig> buffConfigs = info.BuffsConfig;

            buffsModel.StartBatchChange();
            foreach (var config in buffConfigs)
            {
                LordDescriptor descriptor = new LordDescriptor(eachLord.type, eachLord, info);
                Buff buff = new Buff(config, valuesToResolve, descriptor);
                buffsModel.AddBuff(buff);
            }
            buffsModel.EndBatchChange();
        }
        
        /// <summary>
        /// Replaces the buffs of one skill on one lord. Buffs whose skill name and lord id both
        /// match are deleted, then the skill's current configs are added, all in one batch.
        /// </summary>
        public static void AddSkillBuffs(SkillInfo info, long id, LordInfo eachLord)
        {
            var buffsModel = BuffsController.GetBuffsControllable(id);

            buffsModel.StartBatchChange();

            BuffsController.DeletePreviousSkillBuffs(info, id, eachLord);

            IEnumerable<BuffConfig> buffConfigs = info.BuffsConfig;
            var valuesToResolve = new Dictionary<BuffConfig.MacrosPredicate, long>();
            valuesToResolve.Add(BuffConfig.MacrosPredicate.LORD_ID, eachLord.Id);
            valuesToResolve.Add(BuffConfig.MacrosPredicate.BASE_ID, eachLord.position.BaseId);
            foreach (var config in buffConfigs)
            {
                LordDescriptor descriptor = new LordDescriptor(eachLord.type, eachLord, info);
                Buff buff = new Buff(config, valuesToResolve, descriptor);
                buffsModel.AddBuff(buff);
            }

            buffsModel.EndBatchChange();
        }

        private static void DeletePreviousSkillBuffs(SkillInfo info, long id, LordInfo eachLord)
        {
            var buffsModel = BuffsController.GetBuffsControllable(id);

            buffsModel.StartBatchChange();
            // Matching needs both skill name and lord id, so the same skill on another lord keeps
            // its buffs.
            for (int i = 0; i < buffsModel.BuffCount; i++)
            {
                Buff buff = buffsModel.GetBuffAt(i);
                if (buff.Descriptor is LordDescriptor)
                {
                    var descriptor = buff.Descriptor as LordDescriptor;
                    if (descriptor.SkillName == info.Name && descriptor.LordId == eachLord.Id)
                    {
                        buffsModel.RemoveBuffAt(i);
                        --i;
                    }
                }
            }
            buffsModel.EndBatchChange();
        }

        /// <summary>
        /// Matches on skill name alone, so this removes that skill's buffs from every lord at once.
        /// </summary>
        private static void RemoveSkillBuffs(long playerId, string skillName)
        {
            var buffsModel = BuffsController.GetBuffsControllable(playerId);

            buffsModel.StartBatchChange();
            for (int i = 0; i < buffsModel.BuffCount; i++)
            {
                var buff = buffsModel.GetBuffAt(i);
                var descriptor = buff.Descriptor as LordDescriptor;

                if (descriptor != null && descriptor.SkillName == skillName)
                {
                    buffsModel.RemoveBuffAt(i);
                    --i;
                }
            }
            buffsModel.EndBatchChange();
        }

        /// <summary>
        /// Goes through each lord's skill names and removes by name. A name shared by several lords
        /// is scanned again, and the second pass finds nothing left to remove.
        /// </summary>
        public static void RemoveAllSkillBuffs(long playerId)
        {
            var buffsModel = BuffsController.GetBuffsControllable(playerId);
            buffsModel.StartBatchChange();
            var lords = PlayerModel.GetPlayer(playerId).OwnLords;
            foreach (var lord in lords)
            {
                foreach (var skill in lord.leadershipSkills.skills)
                {
                    BuffsController.RemoveSkillBuffs(playerId, skill.Name);
                }
                foreach (var skill in lord.weaponSkills.skills)
                {
                    BuffsController.RemoveSkillBuffs(playerId, skill.Name);
                }
                foreach (var skill in lord.pilotSkills.skills)
                {
                    BuffsController.RemoveSkillBuffs(playerId, skill.Name);
                }
            }
            buffsModel.EndBatchChange();
        }

        #endregion GeneralSkills

        #region Sciences

        public static void AddAllScienceBuffs(long playerId)
        {
            // If the science service or its storage is missing, no science buffs are added and
            // nothing fails.
            if (BaseService<ScienceService>.instance == null || BaseService<ScienceService>.instance.Storage == null)
            {
                return;
            }

            var buffsModel = BuffsController.GetBuffsControllable(playerId);

            buffsModel.StartBatchChange();
            var sciences = BaseService<ScienceService>.instance.Storage.allSciences;
            foreach (var science in sciences)
            {
                // Sciences at level 0 give no buffs.
                if (science.level == 0) continue;

                BuffsController.AddOneScienceBuff(playerId, science);
            }
            buffsModel.EndBatchChange();
        }

        private static void AddOneScienceBuff(long id, ScienceInfo info)
        {
            ScienceLevelConfigInfo levelConfig;
            // An activated science uses its current level config, and any other uses its previous
            // level config. When that config is null the science adds nothing.
            if (info.isActivated)
            {
                levelConfig = info.showedCurrentLevelConfig;
            }
            else
            {
                levelConfig = info.showedPrevLevelConfig;
            }
            if (levelConfig == null)
            {
                return;
            }

            IEnumerable<BuffConfig> buffConfigs = levelConfig.BuffsConfig;
            var buffsModel = BuffsController.GetBuffsControllable(id);

            // This method opens no batch of its own and relies on the one held by
            // AddAllScienceBuffs.
            var valuesToResolve = new Dictionary<BuffConfig.MacrosPredicate, long>(); // none
            foreach (var config in buffConfigs)
            {
                ScienceDescriptor descriptor = new ScienceDescriptor(EntityType.Science, info);
                Buff buff = new Buff(config, valuesToResolve, descriptor);
                buffsModel.AddBuff(buff);
            }
            
        }

        /// <summary>
        /// Replaces one science's buffs. Old ones are found by science name and deleted in their
        /// own batch, then the current level config is used whatever isActivated is.
        /// </summary>
        public static void AddScienceBuff(long id, ScienceInfo info)
        {
            BuffsController.DeletePreviousScienceBuffs(id, info);

            IEnumerable<BuffConfig> buffConfigs = info.showedCurrentLevelConfig.BuffsConfig;
            var buffsModel = BuffsController.GetBuffsControllable(id);

            var valuesToResolve = new Dictionary<BuffConfig.MacrosPredicate, long>(); // none
            buffsModel.StartBatchChange();
            foreach (var config in buffConfigs)
            {
                ScienceDescriptor descriptor = new ScienceDescriptor(EntityType.Science, info);
                Buff buff = new Buff(config, valuesToResolve, descriptor);
                buffsModel.AddBuff(buff);
            }
            buffsModel.EndBatchChange();
        }

        private static void DeletePreviousScienceBuffs(long id, ScienceInfo info)
        {
            var buffsModel = BuffsController.GetBuffsControllable(id);

            buffsModel.StartBatchChange();
            for (int i = 0; i < buffsModel.BuffCount; i++)
            {
                Buff buff = buffsModel.GetBuffAt(i);
                if (buff.Descriptor is ScienceDescriptor)
                {
                    var descriptor = buff.Descriptor as ScienceDescriptor;
                    // Science buffs are matched by the source science's name, not by an id.
                    if (descriptor.Source.name == info.name)
                    {
                        buffsModel.RemoveBuffAt(i);
                        --i;
                    }
                }
            }
            buffsModel.EndBatchChange();
        }

        #endregion Sciences

        #region PremiumServices

        /// <summary>
        /// Does nothing when there are no premium services. Otherwise each service in the
        /// collection is handled by AddPremiumServiceBuffs, so services that are not active are
        /// only cleared.
        /// </summary>
        public static void AddAllPremiumServicesBuffs(long playerId)
        {
            if (BaseModel.PremiumServices == null)
            {
                return;
            }

            var buffsModel = BuffsController.GetBuffsControllable(playerId);

            buffsModel.StartBatchChange();

            var services = BaseModel.PremiumServices.Services;
            foreach (var service in services)
            {
                BuffsController.AddPremiumServiceBuffs(playerId, service.Value);
            }
            buffsModel.EndBatchChange();
        }

        /// <summary>
        /// Removes the service's earlier buffs first, then adds new ones only while the service is
        /// Active. Deactivating a service and calling this therefore leaves it with no buffs.
        /// </summary>
        public static void AddPremiumServiceBuffs(long playerId, PremiumService service)
        {
            var buffsModel = BuffsController.GetBuffsControllable(playerId);
            buffsModel.StartBatchChange();
            RemovePreviosPremiumServiceBuffs(playerId, service);
            if(service.Active)
            {
                IEnumerable<BuffConfig> buffConfigs = service.Config.BuffsConfig;
      
                var valuesToResolve = new Dictionary<BuffConfig.MacrosPredicate, long>();
                // Only base-related services fill BASE_ID, and every other service resolves its
                // configs with an empty map.
                if (service is BaseRelatedPremiumService)
                {
                    valuesToResolve.Add(BuffConfig.MacrosPredicate.BASE_ID, (service as BaseRelatedPremiumService).BaseId);
                }

                foreach (var config in buffConfigs)
                {
                    PremiumServiceDescriptor descriptor = new PremiumServiceDescriptor(EntityType.PremiumService, service.Id, service.Name);
                    Buff buff = new Buff(config, valuesToResolve, descriptor);
                    buffsModel.AddBuff(buff);
                }
            }
            buffsModel.EndBatchChange();
        }

        /// <summary>
        /// The public and private remove methods both delegate to RemoveOnePremiumServiceBuffs.
        /// </summary>
        public static void RemovePremiumServiceBuffs(long playerId, PremiumService service)
        {
            BuffsController.RemoveOnePremiumServiceBuffs(playerId, service);
        }

        private static void RemovePreviosPremiumServiceBuffs(long playerId, PremiumService service)
        {
            BuffsController.RemoveOnePremiumServiceBuffs(playerId, service);
        }

        /// <summary>
        /// Removes every PremiumServiceDescriptor buff whose PremiumServiceId equals the service's
        /// Id, stepping i back after each removal.
        /// </summary>
        private static void RemoveOnePremiumServiceBuffs(long playerId, PremiumService service)
        {
            var buffsModel = BuffsController.GetBuffsControllable(playerId);

            buffsModel.StartBatchChange();
            for (int i = 0; i < buffsModel.BuffCount; i++)
            {
                var buff = buffsModel.GetBuffAt(i);
                var descriptor = buff.Descriptor as PremiumServiceDescriptor;
                if (descriptor != null)
                {
                    if (descriptor.PremiumServiceId == service.Id)
                    {
                        buffsModel.RemoveBuffAt(i);
                        --i;
                    }
                }
            }
            buffsModel.EndBatchChange();
        }

        #endregion PremiumServices

        #region Asteroids

        /// <summary>
        /// Always reads the current player rather than taking an id. Each base is cast with as, so
        /// a base that is not a BaseModel2 arrives as null and its Type access throws.
        /// </summary>
        private static void AddAsteroidBuffs()
        {
            var bases = PlayerModel.CurrPlayer.Bases;
            foreach (IReadonlyBaseModel baseModel in bases)
            {
                BuffsController.AddBuffsForAsteroid(PlayerModel.CurrPlayer.Id, baseModel as BaseModel2);
            }
        }
        
        /// <summary>
        /// The buffs come from the base-type config shared by all bases of that type. BASE_ID ties
        /// each copy to this base, so two bases of one type each get their own set.
        /// </summary>
        private static void AddBuffsForAsteroid(long playerId, BaseModel2 baseModel)
        {
            IEnumerable<BuffConfig> buffConfigs = BasesConfig.Instance.GetBaseConfig(baseModel.Type).BuffConfigs;
            var buffsModel = BuffsController.GetBuffsControllable(playerId);
            
            var valuesToResolve = new Dictionary<BuffConfig.MacrosPredicate, long>();
            valuesToResolve.Add(BuffConfig.MacrosPredicate.BASE_ID, baseModel.Id);

            buffsModel.StartBatchChange();
            foreach (var config in buffConfigs)
            {
                AsteroidDescriptor descriptor = new AsteroidDescriptor(baseModel.Name, baseModel.Type, EntityType.Asteroid);
                Buff buff = new Buff(config, valuesToResolve, descriptor);
                buffsModel.AddBuff(buff);
            }
            buffsModel.EndBatchChange();
        }

        #endregion Asteroids

        #region Fractions

        /// <summary>
        /// Adds three groups of buffs with an empty macro map. Own fraction buffs are added unless
        /// the fraction is blocked, then bonus and penalty buffs for every fraction listed, each
        /// config found by fraction name in FractionsConfig. The descriptor's BuffType tells the
        /// groups apart.
        /// </summary>
        private static void AddFractionBuffs(long playerId)
        {
            var fractionModel = PlayerModel.GetPlayer(playerId).Fraction;
            IEnumerable<BuffConfig> buffConfigs;

            var buffsModel = BuffsController.GetBuffsControllable(playerId);
            var valuesToResolve = new Dictionary<BuffConfig.MacrosPredicate, long>();

            buffsModel.StartBatchChange();

            if (!fractionModel.IsBlocked)
            {
            
                buffConfigs = fractionModel.Config.Buffs;

                foreach (var config in buffConfigs)
                {
                    FractionDescriptor descriptor = new FractionDescriptor(fractionModel.Name, FractionsConfig.BuffType.OWN);
                    Buff buff = new Buff(config, valuesToResolve, descriptor);
                    buffsModel.AddBuff(buff);
                }
            }

            // Bonus and penalty entries are added even when the own fraction is blocked.
            foreach (var attackAfterEffect in fractionModel.BonusesFractions)
            {
                buffConfigs = FractionsConfig.Instance.Fractions[attackAfterEffect.FractionName].BonusBuffs;

                foreach (var config in buffConfigs)
                {
                    FractionDescriptor descriptor = new FractionDescriptor(attackAfterEffect.FractionName,  FractionsConfig.BuffType.BONUS);
                    Buff buff = new Buff(config, valuesToResolve, descriptor);
                    buffsModel.AddBuff(buff);
                }
            }

            foreach (var attackAfterEffect in fractionModel.PenaltiesFractions)
            {
                buffConfigs = FractionsConfig.Instance.Fractions[attackAfterEffect.FractionName].PenaltyBuffs;

                foreach (var config in buffConfigs)
                {
                    FractionDescriptor descriptor = new FractionDescriptor(attackAfterEffect.FractionName, FractionsConfig.BuffType.PENALTY);
                    Buff buff = new Buff(config, valuesToResolve, descriptor);
                    buffsModel.AddBuff(buff);
                }
            }

            buffsModel.EndBatchChange();
        }

        /// <summary>
        /// Removes every FractionDescriptor buff from the end backwards, then rebuilds all fraction
        /// buffs in the same batch.
        /// </summary>
        public static void UpdateFractionBuffs(long playerId)
        {
            var buffsModel = BuffsController.GetBuffsControllable(playerId);
            buffsModel.StartBatchChange();

            PlayerModel player = PlayerModel.GetPlayer(playerId);
            FractionModel fractionModel = player.Fraction;

            for (var i = buffsModel.BuffCount - 1; i >= 0; --i )
            {
                if (!(buffsModel.GetBuffAt(i).Descriptor is FractionDescriptor))
                    continue;
                
                buffsModel.RemoveBuffAt(i);
            }

            BuffsController.AddFractionBuffs(playerId);

            buffsModel.EndBatchChange();
        }
        #endregion Fractions

        #region Quests
        /// <summary>
        /// Only quests with Started status give buffs, and a quest whose config returns no buff
        /// list is skipped. All buffs of one quest share a single QuestDescriptor holding its id.
        /// </summary>
        private static void AddQuestsBuffs(long playerId)
        {
            var buffsModel = BuffsController.GetBuffsControllable(playerId);
            var valuesToResolve = new Dictionary<BuffConfig.MacrosPredicate, long>();
            buffsModel.StartBatchChange();
            foreach (var quest in QuestsModel.Instance.ActiveQuests)
            {
                if (quest.Status != QuestStatus.Started) continue;
                var descriptor = new QuestDescriptor(quest.Id);
                if (quest.Config.GetBuffs() != null)
                {
                    foreach (var config in quest.Config.GetBuffs())
                    {
                        Buff buff = new Buff(config, valuesToResolve, descriptor);
                        buffsModel.AddBuff(buff);
                    }
                }
            }
            buffsModel.EndBatchChange();
        }

        /// <summary>
        /// Adds the given quest's buffs without checking its status and without removing buffs
        /// already added for it, so a second call adds the same buffs again.
        /// </summary>
        public static void AddBuffsFromQuest(long questId, long playerId)
        {
            var buffsModel = BuffsController.GetBuffsControllable(playerId);
            var valuesToResolve = new Dictionary<BuffConfig.MacrosPredicate, long>();
            buffsModel.StartBatchChange();
            var currentQuest = QuestsModel.Instance.GetQuestById(questId);
            var descriptor = new QuestDescriptor(currentQuest.Id);
            if (currentQuest.Config.GetBuffs() != null)
            {
                foreach (var config in currentQuest.Config.GetBuffs())
                {
                    Buff buff = new Buff(config, valuesToResolve, descriptor);
                    buffsModel.AddBuff(buff);
                }
            }
            buffsModel.EndBatchChange();
        }

        /// <summary>
        /// Removes buffs by quest id, looping from the end so removals need no index fix.
        /// </summary>
        public static void RemoveBuffsFromQuest(long questId, long playerId)
        {
            var buffsModel = BuffsController.GetBuffsControllable(playerId);
            buffsModel.StartBatchChange();
            for (var i = buffsModel.BuffCount - 1; i >= 0; --i)
            {
                var descriptor = buffsModel.GetBuffAt(i).Descriptor as QuestDescriptor;
                if (descriptor != null && descriptor.QuestId == questId)
                {
                    buffsModel.RemoveBuffAt(i);
                }
            }
            buffsModel.EndBatchChange();
        }
        #endregion Quests

        #region Clans
        /// <summary>
        /// With no clan found, old clan buffs are removed and none are added, so they are cleared
        /// after the player leaves a clan.
        /// </summary>
        public static void UpdateClanBuffs(long playerId)
        {
            var clanName = PlayerModel.GetPlayer(playerId).ClanName;
            var clanModel = ClansModel.Instance.GetClan(clanName);

            BuffsController.StartBuffsBatchChange(playerId);
            var buffsModel = BuffsController.GetBuffsControllable(playerId);
            // All clan skill buffs are removed first, from the end backwards, whatever clan they
            // came from.
            for (int i = buffsModel.BuffCount - 1; i >= 0; i--)
            {
                var buff = buffsModel.GetBuffAt(i);
                var descriptor = buff.Descriptor as ClanSkillDescriptor;
                if (descriptor == null) continue;
                buffsModel.RemoveBuffAt(i);
            }

            // The inner batch is closed before the early return, so the start and end calls stay
            // paired.
            if (clanModel == null)
            {
                BuffsController.EndBuffsBatchChange(playerId);
                return;
            }

            var valuesToResolve = new Dictionary<BuffConfig.MacrosPredicate, long>();
            foreach (var skillCode in clanModel.Skills)
            {
                var level = clanModel.GetSkillLevel(skillCode);

                // Level 0 means the skill is not learned and gives no buffs.
                if (level == 0) continue;

                var descriptor = new ClanSkillDescriptor(skillCode, level);
                var config = ClanSkillsConfig.Instance.GetSkillConfig(skillCode);
                // Levels are 1-based and the config list is 0-based. Example: a skill at level 3
                // uses Levels[2].
                foreach (var buffConfig in config.Levels[level - 1].Buffs)
                {
                    Buff buff = new Buff(buffConfig, valuesToResolve, descriptor);
                    buffsModel.AddBuff(buff);
                }
            }

            BuffsController.EndBuffsBatchChange(playerId);
        }
        #endregion Clans

        /// <summary>
        /// Starts from a config named "/" plus the buff's name with -1 in all four numeric
        /// arguments. It then merges into it every Limit-order buff of the current player whose
        /// config contains the given one according to IsSubsetOf. The result describes the combined
        /// limits shown for that buff.
        /// </summary>
        public static BuffConfig GetShownLimitsForBuff(BuffConfig config)
        {
            var result = new BuffConfig("/" + config.Name, -1f, -1f, -1f, -1f);
            var playerId = PlayerModel.CurrPlayer.Id;
            foreach (var buff in PlayerModel.GetPlayer(playerId).Buffs.GetBuffs())
            {
                if (buff.Config.Order == BuffApplyOrder.Limit && config.IsSubsetOf(buff.Config))
                {
                    result.EncapsulateLimits(buff.Config);
                }
            }
            return result;
        }

        /// <summary>
        /// Works the same way for a buffable, but picks limit buffs by AppliesTo instead of
        /// IsSubsetOf and leaves the result's name empty.
        /// </summary>
        public static BuffConfig GetShownLimitsForBuffable(Buffable buffable)
        {
            var result = new BuffConfig(string.Empty, -1f, -1f, -1f, -1f);
            var playerId = PlayerModel.CurrPlayer.Id;
            foreach (var buff in PlayerModel.GetPlayer(playerId).Buffs.GetBuffs())
            {
                if (buff.Config.Order == BuffApplyOrder.Limit && buff.AppliesTo(buffable))
                {
                    result.EncapsulateLimits(buff.Config);
                }
            }
            return result;
        }
    }
}
