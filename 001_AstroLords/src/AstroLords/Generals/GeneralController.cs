/*
 * Keeps the current player's generals in step with the server and runs their per-frame upkeep.
 * Update, unless switched off in the debug panel, advances training, lets lords that consume
 * microchips take one from their base whenever their progress reaches 1, and strips expired
 * durable cards from lords at a base. Most other public methods send a CommandData for hiring,
 * dismissing, renaming, skill reset or learning, premium ships, card changes or battle entry.
 * Their response callbacks typically show a server error or else update PlayerModel locally, often
 * subtracting a price and resyncing generals. IsLearningSkill and IsApplyingCards stay true while
 * their request is outstanding.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using Astrolords.Datatypes;
using AstroLords.Base;
using AstroLords.Buffs;
using AstroLords.Cards;
using AstroLords.Domain;
using AstroLords.Domain.Missions;
using AstroLords.Player;
using AstroLords.Services;
using AstroLords.Shop;
using Assets.Scripts.AstroLords.Config;
using Assets.Scripts.AstroLords.Net;

namespace AstroLords.Generals
{

    public class GeneralController 
    {

        /// <summary>
        /// Backing field for Instance, filled on the first read of the property.
        /// </summary>
        private static GeneralController _instance;

        public GeneralController()
        {
        }

        /// <summary>
        /// Lazily creates one shared instance on first access, without any locking; the constructor
        /// is public, so other instances can still be created directly.
        /// </summary>
        public static GeneralController Instance
        {
            get
            {
                if (_instance == null)
                    _instance = new GeneralController();

                return _instance;
            }

        }

        /// <summary>
        /// Добавляет опыт с конца боя командору. Сейчас команда пишет опыт в словарь {lordId, opt}
        /// </summary>
        public static void AddExperianceFromEndOfFightCommand(CommandData data)
        {
            // Если не было изменения опыта - не парсим, т.к. это обычному командеру.
            if (!data.ContainsKey("lordId"))
                return;
            // A lordId of -1 is treated the same as a missing key, and nothing is applied.
            if (data.GetInt("lordId") == -1)
                return;
            // exp is the amount gained and currentExp the total after the gain; AddExperiance
            // works out the total before the gain from their difference.
            int exp = data.GetInt("exp");
            int lordId = data.GetInt("lordId");
            int currentExp= data.GetInt("currentExp");

            AddExperiance(lordId, exp, currentExp);
        }

        public static void AddExperiance(long lordId, int addedExperiance, int expAfterAdding)
        {
            // Linear scan of the current player's own lords by id; an unknown id, or a lord
            // already at ConfigLord.MaxLevel, ends the call with no change.
            LordInfo lord = null;
            foreach (LordInfo l in PlayerModel.CurrPlayer.OwnLordsArray)
            {
                if (l.Id == lordId)
                {
                    lord = l;
                    break;
                }
            }
            if (lord == null)
                return;
            if (lord.level >= ConfigLord.MaxLevel)
                return;
            // The total before the gain is rebuilt from the two reported values, e.g. 50 gained
            // with 300 after adding gives 250, and both totals are turned into levels through the
            // same ConfigLord lookup.
            int currentExp = expAfterAdding - addedExperiance;
            int currentLevel = ConfigLord.GetLevelByExp(currentExp);
            int newLevel = 0;
            newLevel = ConfigLord.GetLevelByExp(expAfterAdding);
            lord.AddExperiance(addedExperiance, newLevel);
            // The level-up effects (analytics events, the popup and the
            // GuildController.OnChangeCapSumLevels call) run only when the level rises and the
            // level before the gain is not 0; if GetLevelByExp gave 2 for 250 and 3 for 300, they
            // would fire with level 3.
            if ((currentLevel < newLevel) && (currentLevel != 0))
            {
                FlurryController.Instance.LogGeneralLevelUp(newLevel);
                GoogleAnalytics.Instance.SendGeneralLevelUp(newLevel);
                if (newLevel > currentLevel)
                    MonoBehaviourInstance.ExecuteAtNextFrame(() => { GeneralLevelUpPopup.Show(lord); });
                GuildController.OnChangeCapSumLevels();
            }
        }

        /// <summary>
        /// Called once progress reaches 1. It takes one microchip from the base at
        /// lord.position.BaseId and resets progress. If that base is not a BaseModel2 or holds no
        /// microchips, the lord's skills get their hungry status updated instead, and progress is
        /// not reset here.
        /// </summary>
        private static void TryConsumeMicrochips(LordInfo lord)
        {
            if (lord.ConsumesMicrochips)
            {
                BaseModel2 baseModel = PlayerModel.CurrPlayer.GetBaseModel(lord.position.BaseId) as BaseModel2;
                if (baseModel != null && baseModel.EntitiesCountOnBase(EntityType.Microchip) > 0)
                {
                    baseModel.SubtractEntitiesCountOnBase(EntityType.Microchip, 1);
                    lord.ResetMicrochipsConsumption();
                }
                else
                {
                    lord.UpdateHungryStatusForSkills();
                }
            }
        }

        private static void UpdateMicrochipsConsuming()
        {
            foreach (LordInfo lord in PlayerModel.CurrPlayer.OwnLordsArray)
              {
                  if(!lord.ConsumesMicrochips)
                      continue;
                  // Progress grows by ConsumptionPerSecond for each second of frame time, so at a
                  // rate of 0.01 it reaches 1 after about 100 seconds, whatever the frame rate.
                  float addTime = UnityEngine.Time.deltaTime * lord.ConsumptionPerSecond;
                   lord.UpdateMicrochipsConsumption(addTime);
                  if (lord.microchipConsumptionProgress >= 1.0f)
                  {
                      TryConsumeMicrochips(lord);
                  }
            }
        }

        /// <summary>
        /// Per-frame entry point. The DISABLE_GENERALS debug switch skips all three upkeep steps,
        /// which otherwise run as training, then microchips, then card expiry.
        /// </summary>
        public static void Update()
        {
            if (DebugPanel.GetSwitchEnabled((int)DebugPanel.Switches.DISABLE_GENERALS))
                return;

            GeneralTrainingController.Instance.Update();
            UpdateMicrochipsConsuming();
            UpdateCardsExpiring();
        }

        private static void UpdateCardsExpiring()
        {
            // A separate debug switch turns off card expiry alone.
            if (DebugPanel.GetSwitchEnabled((int)DebugPanel.Switches.DISABLE_CARDS_EXPIRING))
                return;

            foreach (LordInfo lord in PlayerModel.CurrPlayer.OwnLords)
            {
                UpdateCardsExpiring(lord);
            }
        }

        /// <summary>
        /// Expiry is checked only for lords at a base. A card whose time ran out while its lord was
        /// away is removed on the first frame the lord is back at a base.
        /// </summary>
        private static void UpdateCardsExpiring(LordInfo lord)
        {
            // карты истекают только когда лорд на базе.
            if (lord.position.Type != BaseLordLocation.LordsPositionType.BASE)
                return;

            // Allocated only when something has expired, so frames with nothing expired create no
            // list.
            List<DurableCardModel> cardsToRemove = null;

            for (int i = 0; i < lord.CardsHolder.Count; i++)
            {
                CardModel cardModel = lord.CardsHolder.GetCardByInd(i);
                DurableCardModel durableCardModel = cardModel as DurableCardModel;
                if (durableCardModel == null)
                    continue;

                // A card counts as expired once ServerTick reaches EndTime; an EndTime equal to
                // the current tick is already expired.
                if (durableCardModel.EndTime > AppGlobalVariables.ServerTick)
                    continue;

                if (cardsToRemove == null)
                    cardsToRemove = new List<DurableCardModel>();

                cardsToRemove.Add(durableCardModel);
            }

            if (cardsToRemove == null)
                return;

            // Removing after the scan keeps the position-indexed loop over CardsHolder from
            // running while cards are being taken off the lord.
            foreach (DurableCardModel durableCardModel in cardsToRemove)
            {
                lord.RemoveCard(durableCardModel, AppGlobalVariables.ServerTick);
                // After removal, expired officers are handed to the current player's own card
                // collection; other durable card kinds are only removed.
                if (durableCardModel is OfficerModel)
                    PlayerModel.GetPlayer(PlayerModel.CurrPlayer.Id).AddCard(durableCardModel);
            }
        }

        public static void ResetSkills(long lordId)
        {
            // -1 stays as a sentinel unless the lord exists and is at a base; otherwise the reset
            // is refused locally and only logged.
            long baseId = -1;
            LordInfo lord = PlayerModel.CurrPlayer.GetGeneralById(lordId);

            if (lord != null && lord.position.Type == BaseLordLocation.LordsPositionType.BASE)
                baseId = lord.position.BaseId;

            if (baseId == -1)
            {
                UnityEngine.Debug.LogError("ResetSkills cant find general's baseid");
                return;
            }

            // The shown player's skill buffs are removed before the request is sent, so they are
            // gone whatever the server answers.
            BuffsController.RemoveAllSkillBuffs(BaseView2.ShownPlayer.Id);

            CommandData req = new CommandData(ServerCommand.ResetGeneralSkills);
            req.SetLong("lordId", lordId);

            NetworkCommandsProcessor.SendToServer(req, (responseData, requestData) =>
            {
                if (NetworkCommandsProcessor.ShowErrorIfExists(responseData))
                    return;

                // On success, the price for the lord's level, read when the response arrives, is
                // subtracted from that base locally, and then generals are resynced from the
                // server.
                SkillConfig.GetResetSkillsPrice(lord.level).SubtractFromPlayer(baseId, PlayerModel.CurrPlayer.Id);
                SyncCommand.SendUpdateGenerals();
            });

        }


        public static void DismissCaptain(long lordId, Action<bool> OnDismissResponse)
        {
            // Uses the same base-location check as ResetSkills. A lord not at a base is refused
            // with a log, and OnDismissResponse is not invoked in that case.
            long baseId = -1;

            LordInfo lord = PlayerModel.CurrPlayer.GetGeneralById(lordId);

            if (lord != null && lord.position.Type == BaseLordLocation.LordsPositionType.BASE)
                baseId = lord.position.BaseId;

            if (baseId == -1)
            {
                UnityEngine.Debug.LogError("General is not on base, firing can't be performed");
                return;
            }

            CommandData req = new CommandData(ServerCommand.FireGeneral);
            req.SetLong("lordId", lordId);

            NetworkCommandsProcessor.SendToServer(req, (responseData, requestData) =>
            {
                if (NetworkCommandsProcessor.ShowErrorIfExists(responseData))
                {
                    if (OnDismissResponse != null)
                        OnDismissResponse(false);
                    return;
                }

                // After success, the fire price is taken locally from the lord's base. The
                // generals resync calls GuildController.OnChangeCapSumLevels in its callback, and
                // SyncCommand.Send is issued before the caller receives true.
                ConfigLord.FirePrice.SubtractFromPlayer(baseId, PlayerModel.CurrPlayer.Id);

                SyncCommand.SendUpdateGenerals((s, o) => { GuildController.OnChangeCapSumLevels(); });
                SyncCommand.Send();
                if (OnDismissResponse != null)
                    OnDismissResponse(true);
            });
        }


        /// <summary>
        /// Отправить запрос на наём командующего.
        /// </summary>
        /// <param name="capType">Тип капитана</param>
        /// <param name="name">Имя нанятого командующего</param>
        /// <param name="onResponse">Вызывается при получении ответа true - командующего наняли</param>
        public static void SendHireNewCaptain(EntityType capType, string name, Action<bool> onResponse)
        {
            var req = new CommandData(ServerCommand.HireGeneral);
            req.SetInt("lordType", (int)capType);
            // The new general is always requested at the player's base with index 0.
            req.SetLong("baseId", (PlayerModel.CurrPlayer.GetBaseIdByIndex(0)));
            req.SetString("lordName", name);
            NetworkCommandsProcessor.SendToServer(req, (responseData, requestData) =>
            {
                if (NetworkCommandsProcessor.ShowErrorIfExists(responseData))
                {
                    if (onResponse != null)
                        onResponse(false);

                    return;
                }

                // Докидываем командующего
                CommandData lordData = responseData.GetCommandData("lord");
                // The response's "lord" sub-object becomes a LordInfo with the current player's id
                // and is added to BaseView2.ShownPlayer.
                LordInfo newCaptain = new LordInfo(lordData, PlayerModel.CurrPlayer.Id);
                BaseView2.ShownPlayer.AddGeneral(newCaptain);

                if (onResponse != null)
                    onResponse(true);
            });
        }

        /// <summary>
        /// Вступить в бой с командорами.
        /// </summary>
        public static void EnterCaptainsFight(long capId)
        {
            // The fight scene must be available for loading; otherwise an alert is shown and no
            // request is sent.
            if (!DLC.IsSceneLoadingAvailable("fight"))
            {
                PopUpController.Instance.showAlertWithMessageKey("GAME_SCENE_IS_STILL_LOADING");
                return;
            }

            // The arena is given the general for the battle before the server answers.
            ArenaController.SetGeneralForBattle(capId);

            var req = new CommandData(ServerCommand.EnterGeneralsBattle);
            req.SetLong("lordId", capId);
            NetworkCommandsProcessor.SendToServer(req, OnEnterGeneralsBattleResponse);
        }

        /// <summary>
        /// Only errors are handled here. Each error is shown as an alert, and NOT_IN_BATTLE also
        /// sends a HangarGetLords request; a successful response takes no action in this callback.
        /// </summary>
        private static void OnEnterGeneralsBattleResponse(CommandData responseData, CommandData requestData)
        {
            string error = NetworkCommandsProcessor.GetError(responseData);
            if (!string.IsNullOrEmpty(error))
            {
                PopUpController.Instance.showAlertWithMessageKey(error);

                if (error == "NOT_IN_BATTLE")
                    NetworkCommandsProcessor.SendToServer(new CommandData(ServerCommand.HangarGetLords));
            }
        }

        public static void ChangeName(long capId, string newName, Action<bool> onResponse)
        {
            CommandData req = new CommandData(ServerCommand.HangarChangeLordname);
            req.SetLong("lordId", capId);
            req.SetString("name", newName);
            NetworkCommandsProcessor.SendToServer(req, (responseData, requestData) =>
            {
                if (NetworkCommandsProcessor.ShowErrorIfExists(responseData))
                {
                    if (onResponse != null)
                        onResponse(false);

                    return;
                }
                // The rename price is chosen when the response arrives and taken from the base
                // with index 0, and the local lord is renamed only after the server accepts.
                EntityContainer price = GetChangeGeneralNamePrice();
                price.SubtractFromPlayer(PlayerModel.CurrPlayer.GetBaseIdByIndex(0), PlayerModel.CurrPlayer.Id);

                LordInfo lord = PlayerModel.CurrPlayer.GetGeneralById(capId);
                lord.ChangeName(newName);

                if (onResponse != null)
                    onResponse(true);
            });
        }


        /// <summary>
        /// Returns PriceWithScience when ScienceService reports
        /// ChangeNameConfig.ScienceRequirements as studied, and PriceWithoutScience otherwise.
        /// </summary>
        public static EntityContainer GetChangeGeneralNamePrice()
        {
            return  ScienceService.AreSciencesStudied(ConfigLord.ChangeNameConfig.ScienceRequirements) ? ConfigLord.ChangeNameConfig.PriceWithScience : ConfigLord.ChangeNameConfig.PriceWithoutScience;
        }

        /// <summary>
        /// Finds the support mission by the name of the general's owner and banishes this general
        /// from it. It returns false with no change when no mission is found; otherwise the call is
        /// purely local and returns true once the banish call is made.
        /// </summary>
        public static bool BanishCaptain(LordInfo cap)
        {
            SupportMissionInfo missionInfo = BaseView2.ShownPlayer.Missions.getSupportMissionIdByOwnerName(cap.Owner.Name);

            if (missionInfo == null)
                return false;

            BaseView2.ShownPlayer.Missions.banishSupportingLord(missionInfo.id, cap.Id);

            return true;
        }
        
        /// <summary>
        /// True from sending a learn-skill request until its response is handled.
        /// </summary>
        public static bool IsLearningSkill { get; private set; }
        public static void LearnSkill(SkillInfo skill, LordInfo lord, Action<bool> onResponse)
        {
            CommandData req = new CommandData(ServerCommand.HangarLearnLordSkill);
            req.SetString("name", skill.Name);
            req.SetString("type", skill.Category.ToString());
            // Requests the next level, so a skill at level 2 is sent as level 3.
            req.SetInt("level", skill.Level+1);
            req.SetLong("lordId", lord.Id);

            IsLearningSkill = true;

            // Relies on ALNetwork.Send and the response's success flag rather than on
            // NetworkCommandsProcessor error checks, so no error alert is shown here.
            ALNetwork.Send(req, delegate(CommandData responseData, CommandData requestData)
            {
                bool success = responseData.GetBool("success");
                if (success)
                {
                    LordInfo updatedLord = PlayerModel.CurrPlayer.GetGeneralById(lord.Id); // загружаем из модели что б данные синхронизировались
                    updatedLord.LearnSkill(skill);
                }

                if (onResponse != null)
                    onResponse(success);

                // Cleared after the callback, so IsLearningSkill still reads true inside
                // onResponse.
                IsLearningSkill = false;
            });
        }

        public static void BuyPremiumShip(LordInfo inLord)
        {
            CommandData req = new CommandData(ServerCommand.BuyPremiumShip);            
            req.SetLong("lordId", inLord.Id);
            NetworkCommandsProcessor.SendToServer(req, OnPremiumShipBought);
        }

        private static void OnPremiumShipBought(CommandData responseData, CommandData requestData)
        {
            string error = NetworkCommandsProcessor.GetError(responseData);
            // A failed purchase shows the error key as an alert and changes nothing locally.
            if (error != AppGlobalConstants.ErrorCodes.None)
            {
                PopUpController.Instance.showAlertWithMessageKey(error);
                return;
            }

            // The lord id is read back from the request as an int. The Deuterium price of the best
            // piloting skill's premium ship is then subtracted from the player's own stock, not
            // from a base, before the ship is marked premium.
            int lordId = requestData.GetInt("lordId");
            LordInfo lord = PlayerModel.CurrPlayer.GetGeneralById(lordId);

            PlayerModel.CurrPlayer.SubtractFromEntitiesCount(EntityType.Deuterium, lord.BestPilotingSkill.ShipConfig.PremiumShipPrice.Deuterium);
            lord.MakeShipPremium();
        }


        /// <summary>
        /// Shows a confirmation with the reset price for the captain's current level; ResetSkills
        /// runs only on confirm, and a cancel does nothing.
        /// </summary>
        public static void ResetSkillsPressed(LordInfo captain)
        {
            SpendingConfirmationPopup.Show(confirmed => OnResetSkillsConfirmed(confirmed, captain), AstroLordsLocalization.getValue("HANGAR_RESET_SKILLS_QUESTION"), SkillConfig.GetResetSkillsPrice(captain.level));
        }

        private static void OnResetSkillsConfirmed(bool confirmed, LordInfo captain)
        {
            if (!confirmed)
                return;

            ResetSkills(captain.Id);
        }

        /// <summary>
        /// Shows a confirmation with ConfigLord.FirePrice. A cancel reports false to the callback,
        /// while a confirm passes the callback on to DismissCaptain.
        /// </summary>
        public static void DismissPressed(LordInfo lord, Action<bool> OnDismissResponse)
        {
            SpendingConfirmationPopup.Show(confirmed => OnDismissConfirmed(confirmed, lord, OnDismissResponse), AstroLordsLocalization.getValue("HANGAR_DISMISS_CAPTAIN_QUESTION"), ConfigLord.FirePrice);
        }

        private static void OnDismissConfirmed(bool confirmed, LordInfo lord, Action<bool> OnDismissResponse)
        {
            if (!confirmed)
            {
                if (OnDismissResponse != null)
                    OnDismissResponse(false);

                return;
            }

            DismissCaptain(lord.Id, OnDismissResponse);
        }

        /// <summary>
        /// True from sending a card change until its response arrives. It is cleared before the
        /// result is applied, so it already reads false inside onResponse.
        /// </summary>
        public static bool IsApplyingCards { get; private set; }

        public static void ApplyCardOnCaptain(LordInfo inLord, CardModel card, bool inApply, Action<bool> onResponse = null)
        {
            // Suitability is checked only when applying, and removals skip it. A card flagged by
            // Slot13Controller ends with false and no request is sent.
            if (inApply && Slot13Controller.CheckActivatingCardOnNotAppropriateCap(inLord, card))
            {
                if (onResponse != null)
                    onResponse(false);

                return;
            }

            IsApplyingCards = true;

            NetworkCommandsProcessor.SendToServer(GetChangeCardCommandData(inLord, card, inApply), (responseData, requestData) =>
            {
                IsApplyingCards = false;
                OnGeneralControllerEnhancementChanged(responseData, card, inLord, inApply, onResponse);
            });
        }

        public static void ApplyCardsOnCaptain(LordInfo inLord, List<CardModel> cards, bool inApply, Action<bool> onResponse = null)
        {
            // A batch apply is all-or-nothing on the client: one unsuitable card rejects the whole
            // list before anything is sent.
            if (inApply)
            {
                foreach (CardModel card in cards)
                {
                    if (Slot13Controller.CheckActivatingCardOnNotAppropriateCap(inLord, card))
                    {
                        if (onResponse != null)
                            onResponse(false);

                        return;
                    }
                }
            }

            IsApplyingCards = true;

            // Builds one command per card and sends them together, with a single response. On
            // success, each card in the list is set or unset with the same server time servt.
            ArrayList requests = new ArrayList();
            foreach (CardModel card in cards)
                requests.Add(GetChangeCardCommandData(inLord, card, inApply));

            NetworkCommandsProcessor.SendToServer(requests, (responseData, requestData) =>
            {
                IsApplyingCards = false;
                bool success = NetworkCommandsProcessor.GetSuccess(responseData);
                if (success)
                {
                    long servt = responseData.GetLong("servt");
                    foreach (CardModel card in cards)
                    {
                        if (inApply)
                            PlayerModel.SetCardOnGeneral(card.id, inLord.Id, servt);
                        else
                            PlayerModel.UnsetCardFromGeneral(card, inLord.Id, servt);
                    }
                }
                else
                {
                    PopUpController.Instance.showAlertWithMessageKey(NetworkCommandsProcessor.GetError(responseData));
                }
                if (onResponse != null)
                    onResponse(success);
            });
        }

        /// <summary>
        /// Maps EnhancementCardType to a command and an id key: Improve uses impId, Officer uses
        /// officerId, and any other type is treated as an artefact with artId. For example,
        /// applying an Officer card with id 17 gives HangarApplyLordOfficer with lordId and
        /// officerId 17.
        /// </summary>
        private static CommandData GetChangeCardCommandData(LordInfo inLord, CardModel card, bool inApply)
        {
            ServerCommand command;
            if (card.EnhancementCardType == EntityType.Improve)
                command = inApply ? ServerCommand.HangarApplyLordImprove : ServerCommand.HangarUnapplyLordImprove;
            else if (card.EnhancementCardType == EntityType.Officer) 
                command = inApply ? ServerCommand.HangarApplyLordOfficer : ServerCommand.HangarUnapplyLordOfficer;
            else
                command = inApply ? ServerCommand.HangarApplyLordArtefact : ServerCommand.HangarUnapplyLordArtefact;

            CommandData req = new CommandData(command);
            req.SetLong("lordId", inLord.Id);
            if (card.EnhancementCardType == EntityType.Improve)
                req.SetInt("impId", card.id);
            else if (card.EnhancementCardType == EntityType.Officer) 
                req.SetInt("officerId", card.id);
            else
                req.SetInt("artId", card.id);

            return req;
        }

        private static void OnGeneralControllerEnhancementChanged(CommandData responseData, CardModel card, LordInfo inLord, bool inApply, Action<bool> onResponse)
        {
            bool success = NetworkCommandsProcessor.GetSuccess(responseData);
            if (success)
            {
                // servt is the server time of the change and is passed to the model update.
                long servt = responseData.GetLong("servt");
                // A card wrapped in an EnhancementSlot is unwrapped, so the model is updated with
                // the inner enhancement's id.
                if (card is EnhancementSlot)
                    card = ((EnhancementSlot) card).enhancement;

                if (inApply)
                    PlayerModel.SetCardOnGeneral(card.id, inLord.Id, servt);
                else
                    PlayerModel.UnsetCardFromGeneral(card, inLord.Id, servt);
            }
            else
            {
                PopUpController.Instance.showAlertWithMessageKey(NetworkCommandsProcessor.GetError(responseData));
            }
            if (onResponse != null)
                onResponse(success);
        }
    }
}
