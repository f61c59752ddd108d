/*
 * Keeps a player's starbase in the client in step with the game server. Update is meant to run
 * each frame or tick: it finishes cannon repairs, completes state switches and drops expired
 * durable cards by comparing stored end times with AppGlobalVariables.ServerTick. The Send methods
 * build a CommandData request, send it through NetworkCommandsProcessor, and change the local
 * base, player and starbase models only when the response carries no error. Each of them then
 * calls the caller's callback whether or not there was an error. The UI helpers price an instant
 * repair and ask the player to confirm it before sending it, and the weapon methods route cannon
 * loadout changes through typed commands.
 */
using Astrolords.Datatypes;
using System;
using System.Collections.Generic;
using UnityEngine;
using Assets.Scripts.AstroLords.Net;
using AstroLords.Cards;
using AstroLords.Player;
using AstroLords.Commands;
using AstroLords.Buffs;
using AstroLords.Base.Buildings.Starbase;
using AstroLords.Services;
using AstroLords.Base.Buildings;
using AstroLords.Domain.Config;
using Assets.Scripts.AstroLords.Config;

namespace AstroLords.Base.Buildings
{
    /// <summary>
    /// Stateless apart from _confirmingRepairingEquipmentInd, so every member is static and works
    /// on models looked up by player and base id.
    /// </summary>
    class StarbaseController
    {
        #region Update

        /// <summary>
        /// Runs three time-based checks against the current server tick, in this order: repairs,
        /// switching, then card expiry.
        /// </summary>
        public static void Update(StarbaseModel starbase)
        {
            UpdateRepairing(starbase);
            UpdateSwitching(starbase);
            UpdateCardsExpiring(starbase);
        }

        /// <summary>
        /// Only DurableCardModel entries can expire; other card types in the holder are skipped by
        /// the type test.
        /// </summary>
        private static void UpdateCardsExpiring(StarbaseModel starbase)
        {
            // Left null until the first expired card is found, so ticks where nothing expires
            // allocate no list.
            List<DurableCardModel> toRemove = null;

            foreach (CardModel cardModel in starbase.CardsHolder)
            {
                DurableCardModel card = cardModel as DurableCardModel;

                if (card == null)
                    continue;

                // Uses <=, so a card whose EndTime equals the current tick already counts as
                // expired; switching and repairing below use a strict <.
                if (card.EndTime <= AppGlobalVariables.ServerTick)
                {
                    if (toRemove == null)
                        toRemove = new List<DurableCardModel>();
                    
                    toRemove.Add(card);
                }
            }

            // Removal happens in a second pass so that CardsHolder is not changed while it is
            // being enumerated above.
            if (toRemove == null)
                return;

            foreach (DurableCardModel card in toRemove)
            {
                starbase.RemoveCard(card.id, AppGlobalVariables.ServerTick);
                // Expired officers go back into the owning player's card list; any other expired
                // durable card is only removed from the starbase.
                if (card is OfficerModel)
                {
                    PlayerModel.GetPlayer(starbase.PlayerId).AddCard(card);
                }
            }
        }

        /// <summary>
        /// Completes a switch once its end time is strictly before the current tick, so at a tick
        /// equal to SwitchingEndTime it is still switching.
        /// </summary>
        private static void UpdateSwitching(StarbaseModel starbase)
        {
            if (starbase.Switch.Switching &&
                starbase.Switch.SwitchingEndTime < AppGlobalVariables.ServerTick)
            {
                starbase.CompleteSwitch();
            }
        }

        /// <summary>
        /// Walks the cannons by index from 0 to CannonsCount - 1; radars are not visited here.
        /// </summary>
        private static void UpdateRepairing(StarbaseModel starbase)
        {
            for (int i = 0; i < starbase.CannonsCount; i++)
            {
                StarbaseEquipmentModel cannon = starbase.GetCannonByIndex(i) as StarbaseEquipmentModel;
                if (cannon.repairing && cannon.GetEndRepairingTime < AppGlobalVariables.ServerTick)
                {
                    cannon.FinishRepairing();
                }
            }
        }

        #endregion

        #region Network

        /// <summary>
        /// isCannonOrRadar set to true targets a cannon and false targets a radar; this selects
        /// both the server command and which equipment list is updated in the response.
        /// </summary>
        public static void SendRepairEqipment(bool isCannonOrRadar, long baseId, long playerId, int equipmentIndex, NetworkCommands.SendToServerResponseDelegate onResponse)
        {
            CommandData cmd = new CommandData(isCannonOrRadar ? ServerCommand.RepairCannon : ServerCommand.RepairRadar);
            cmd.SetLong("baseId", baseId);
            cmd.SetLong("index", equipmentIndex);
            NetworkCommandsProcessor.SendToServer(cmd, new NetworkCommands.SendToServerResponseDelegate((responseData, requestData) =>
            {
                bool isError = NetworkCommandsProcessor.ShowErrorIfExists(responseData);

                if (!isError)
                {
                    // Only the nested "data" object carries the repair window; the two dates are
                    // read from it.
                    CommandData data = responseData.GetCommandData("data");
                    // The "startDate" value is passed as StartRepairing's first argument and
                    // "endDate" as its second, matching that call's order.
                    long repairStartDate = data.GetLong("startDate");
                    long repairEndDate= data.GetLong("endDate");
                    BaseModel2 baseModel = PlayerModel.GetPlayer(playerId).GetBaseModel(baseId) as BaseModel2;
                    StarbaseModel starbaseModel = baseModel.Starbase as StarbaseModel;

                    StarbaseEquipmentModel equipmentModel = isCannonOrRadar ?
                        (StarbaseEquipmentModel)starbaseModel.GetCannonByIndex(equipmentIndex) :
                        (StarbaseEquipmentModel)starbaseModel.GetRadarByIndex(equipmentIndex);

                    // The repair window is set from the server's dates first, then the repair cost
                    // recorded on that equipment is taken from the base.
                    equipmentModel.StartRepairing(repairStartDate, repairEndDate);
                    // Credits and minerals are deducted locally to match the server; the amounts
                    // come from the equipment's repairRequirementInfo, not from the response.
                    baseModel.SubtractEntitiesCountOnBase(EntityType.Credits, equipmentModel.repairRequirementInfo.credits);
                    baseModel.SubtractEntitiesCountOnBase(EntityType.Minerals, equipmentModel.repairRequirementInfo.minerals);
                }

                if (onResponse != null)
                    onResponse(responseData, requestData);
            })
            );
        }

        /// <summary>
        /// Despite its name, this serves cannons and radars alike through isCannonOrRadar. price is
        /// the Deuterium amount worked out before sending, and it is subtracted locally once the
        /// server accepts.
        /// </summary>
        public static void SendRepairCannonInstantly(bool isCannonOrRadar, int equipmentInd, long baseId, long playerId, int price, NetworkCommands.SendToServerResponseDelegate onResponse = null)
        {
            CommandData cmd = new CommandData(isCannonOrRadar ? ServerCommand.CannonInstantRepair : ServerCommand.RadarInstantRepair);
            cmd.SetLong("baseId", baseId);
            cmd.SetInt("index", equipmentInd);
            NetworkCommandsProcessor.SendToServer(cmd, new NetworkCommands.SendToServerResponseDelegate((responseData, requestData) =>
            {
                bool isError = NetworkCommandsProcessor.ShowErrorIfExists(responseData);

                if (!isError)
                {
                    BaseModel2 baseModel = PlayerModel.GetPlayer(playerId).GetBaseModel(baseId) as BaseModel2;
                    StarbaseModel starbase = baseModel.Starbase as StarbaseModel;
                    StarbaseEquipmentModel equip = isCannonOrRadar ? (StarbaseEquipmentModel)starbase.GetCannonByIndex(equipmentInd) : (StarbaseEquipmentModel)starbase.GetRadarByIndex(equipmentInd);
                    // Ends the repair at once, whatever end time was stored, then charges the
                    // precomputed Deuterium price.
                    equip.FinishRepairing();
                    baseModel.SubtractEntitiesCountOnBase(EntityType.Deuterium, price);
                }

                if (onResponse != null)
                    onResponse(responseData, requestData);
            })
            );
        }

        /// <summary>
        /// Asks the server to enable or disable the starbase without acceleration; the local switch
        /// then runs until the server time plus the configured duration.
        /// </summary>
        public static void SendStarbaseSwitchState(long baseId, long playerId, bool enable, Action<bool> onResponse = null)
        {
            CommandData cmd = new CommandData(ServerCommand.StarbaseSwitchState);
            cmd.SetLong("baseId", baseId);
            cmd.SetBool("enable", enable);
            cmd.SetBool("accelerated", false);
            NetworkCommandsProcessor.SendToServer(cmd, new NetworkCommands.SendToServerResponseDelegate((responseData, requestData) =>
            {
                // success is read before the error check because the callback receives only this
                // flag, not the response data.
                bool success = NetworkCommandsProcessor.GetSuccess(responseData);
                bool isError = NetworkCommandsProcessor.ShowErrorIfExists(responseData);

                if (!isError)
                {
                    long serverTime = responseData.GetLong("servt");

                    // Example: with servt 1000 and enablingTime 300, enabling begins a switch
                    // ending at 1300; disabling uses disablingTime instead.
                    long switchingTime = enable ? StarbaseConfig.Instance.enablingTime : StarbaseConfig.Instance.disablingTime;

                    StarbaseModel station = PlayerModel.GetPlayer(playerId).GetBaseModel(baseId).Starbase as StarbaseModel;
                    StarbaseSwitch switching = (station.Switch as StarbaseSwitch);
                    switching.Begin(serverTime + switchingTime);
                }

                if (onResponse != null)
                    onResponse(success);
            })
            );
        }

        /// <summary>
        /// Shortens a switch already in progress. The new end is always servt plus
        /// acceleratedDisablingTime, and the cost is always disablingAccelerationPrice.Deuterium,
        /// whichever direction is switching.
        /// </summary>
        public static void SendStarbaseAccelerateSwitchingState(long baseId, long playerId, Action<bool> onResponse = null)
        {
            CommandData cmd = new CommandData(ServerCommand.StarbaseAccelerateSwitchState);
            cmd.SetLong("baseId", baseId);
            NetworkCommandsProcessor.SendToServer(cmd, new NetworkCommands.SendToServerResponseDelegate((responseData, requestData) =>
            {
                bool success = NetworkCommandsProcessor.GetSuccess(responseData);
                bool isError = NetworkCommandsProcessor.ShowErrorIfExists(responseData);

                if (!isError)
                {
                    long acceleratedSwitchingTime = StarbaseConfig.Instance.acceleratedDisablingTime;
                    int deuteriumPrice = StarbaseConfig.Instance.disablingAccelerationPrice.Deuterium;

                    BaseModel2 baseModel = PlayerModel.GetPlayer(playerId).GetBaseModel(baseId) as BaseModel2;
                    baseModel.SubtractEntitiesCountOnBase(EntityType.Deuterium, deuteriumPrice);

                    long serverTime = responseData.GetLong("servt");

                    StarbaseSwitch switching = (baseModel.Starbase.Switch as StarbaseSwitch);
                    // Accelerate receives an absolute end time, built from the response's server
                    // time in the same way as in SendStarbaseSwitchState.
                    switching.Accelerate(serverTime + acceleratedSwitchingTime);
                }

                if (onResponse != null)
                    onResponse(success);
            })
            );
        }

        /// <summary>
        /// Moves a card from the player's inventory onto the starbase. The card is looked up before
        /// sending so that its EnhancementCardType can go in the request, and the same object is
        /// reused in the response.
        /// </summary>
        public static void SendSetCard(long cardId, long baseId, long playerId, NetworkCommands.SendToServerResponseDelegate onResponse = null)
        {
            CardModel card = PlayerModel.GetPlayer(playerId).GetCard(cardId);
            CommandData cmd = new CommandData(ServerCommand.StarbaseSetCard);
            cmd.SetLong("baseId", baseId);
            cmd.SetLong("cardId", cardId);
            cmd.SetInt("type", (int)card.EnhancementCardType);
            NetworkCommandsProcessor.SendToServer(cmd, new NetworkCommands.SendToServerResponseDelegate((responseData, requestData) =>
            {
                bool isError = NetworkCommandsProcessor.ShowErrorIfExists(responseData);

                if (!isError)
                {
                    long serverTime = responseData.GetLong("servt");
                    // The card leaves the player's card list before it is added to the starbase,
                    // so it is never held by both once the server has accepted.
                    PlayerModel.GetPlayer(playerId).RemoveCard(cardId);
                    IReadonlyBaseModel baseModel = PlayerModel.GetPlayer(playerId).GetBaseModel(baseId);
                    StarbaseModel starbase = baseModel.Starbase as StarbaseModel;
                    // The add and its buffs sit inside one batch change, so they are applied to
                    // the starbase as a single update.
                    starbase.StartBatchChange();
                    starbase.AddCard(card, serverTime);
                    // Buffs are registered under the player currently shown in BaseView2, not
                    // under the playerId argument.
                    BuffsController.AddCardBuffsOnStarbase(card, starbase, BaseView2.ShownPlayer.Id);
                    starbase.EndBatchChange();
                }

                if (onResponse != null)
                    onResponse(responseData, requestData);
            })
            );
        }

        /// <summary>
        /// The reverse of SendSetCard: the card is found on the starbase before sending, and
        /// baseModel is captured by the callback instead of being looked up again.
        /// </summary>
        public static void SendUnsetCard(long cardId, long baseId, long playerId, NetworkCommands.SendToServerResponseDelegate onResponse = null)
        {
            IReadonlyBaseModel baseModel = PlayerModel.GetPlayer(playerId).GetBaseModel(baseId);
            CardModel card = baseModel.Starbase.CardsHolder.GetCard(cardId);
            CommandData cmd = new CommandData(ServerCommand.StarbaseUnsetCard);
            cmd.SetLong("baseId", baseId);
            cmd.SetLong("cardId", cardId);
            cmd.SetInt("type", (int)card.EnhancementCardType);
            NetworkCommandsProcessor.SendToServer(cmd, new NetworkCommands.SendToServerResponseDelegate((responseData, requestData) =>
            {
                bool isError = NetworkCommandsProcessor.ShowErrorIfExists(responseData);

                if (!isError)
                {
                    long newServerTime = responseData.GetLong("servt");
                    StarbaseModel starbaseModel = baseModel.Starbase as StarbaseModel;
                    starbaseModel.StartBatchChange();
                    // Removal is stamped with the server time from the response, and buff removal
                    // shares the same batch.
                    starbaseModel.RemoveCard(cardId, newServerTime);
                    BuffsController.RemoveCardBuffsFromStarbase(BaseView2.ShownPlayer.Id, cardId);
                    starbaseModel.EndBatchChange();

                    // The card goes back to the player's inventory only after the starbase batch
                    // has closed.
                    PlayerModel.GetPlayer(playerId).AddCard(card);
                }

                if (onResponse != null)
                    onResponse(responseData, requestData);
            })
            );
        }

        /// <summary>
        /// Applies a contract card to an officer that may sit in the player's store, on this
        /// starbase, or with a lord. The location is worked out once, before sending, and decides
        /// both the command and which id is sent.
        /// </summary>
        public static void SendApplyContract(long officerId, long contractId, long baseId, long playerId, long generalId = -1, NetworkCommands.SendToServerResponseDelegate onResponse = null)
        {
            bool officerIsOnStore = PlayerModel.GetPlayer(playerId).GetCard(officerId) != null;
            bool officerIsOnStarbase = PlayerModel.GetPlayer(playerId).GetBaseModel(baseId).Starbase.CardsHolder.GetCard(officerId) != null;
            // Anything found neither in the store nor on the starbase is treated as held by the
            // lord identified by generalId, which defaults to -1.
            bool officerIsOnGeneral = !officerIsOnStore && !officerIsOnStarbase;

            ServerCommand commandID = ServerCommand.HangarApplyContractStore;

            if (officerIsOnGeneral)
                commandID = ServerCommand.HangarApplyContractLord;
            // Checked after the lord case, so an officer found both in the store and on the
            // starbase is sent with the starbase command.
            if (officerIsOnStarbase)
                commandID = ServerCommand.StarbaseApplyContract;

            CommandData cmd = new CommandData(commandID);
            // Lord requests carry lordId instead of baseId; store and starbase requests carry
            // baseId.
            if (officerIsOnGeneral)
            {
                cmd.SetLong("lordId", generalId);
            }
            else
            {
                cmd.SetLong("baseId", baseId);
            }
            cmd.SetLong("contractId", contractId);
            cmd.SetLong("officerId", officerId);

            NetworkCommandsProcessor.SendToServer(cmd, new NetworkCommands.SendToServerResponseDelegate((responseData, requestData) =>
            {
                bool isError = NetworkCommandsProcessor.ShowErrorIfExists(responseData);

                if (!isError)
                {
                    OfficerModel officerModel;

                    // The officer is fetched again from the same location chosen before sending,
                    // because the response itself has no card data.
                    if (officerIsOnGeneral)
                        officerModel = PlayerModel.GetPlayer(playerId).GetGeneralById(generalId, false).GetCard(officerId) as OfficerModel;
                    else if(officerIsOnStarbase)
                        officerModel = PlayerModel.GetPlayer(playerId).GetBaseModel(baseId).Starbase.CardsHolder.GetCard(officerId) as OfficerModel;
                    else
                        officerModel = PlayerModel.GetPlayer(playerId).GetCard(officerId) as OfficerModel;

                    ContractModel contractModel = PlayerModel.GetPlayer(playerId).GetCard(contractId) as ContractModel;
                    officerModel.ApplyContract(contractModel);
                    // The contract is consumed from the player's cards after it has been applied
                    // to the officer.
                    PlayerModel.GetPlayer(playerId).RemoveCard(contractId);
                }

                if (onResponse != null)
                    onResponse(responseData, requestData);
            })
            );
        }
        #endregion

        #region UI

        /// <summary>
        /// Does nothing unless the shown player has full control of this base. Otherwise it prices
        /// an instant radar repair and asks for confirmation.
        /// </summary>
        public static void OnFinishRadarRepairing(IReadonlyStarbaseRadarModel radar, long baseId)
        {
            if (!BaseView2.ShownPlayer.GetBaseModel(baseId).FullControl)
                return;

            int deuteriumPrice = GetInstantRepairingEquipmentDeuterimPrice(false, radar.index, baseId);
            SpendingConfirmationPopup.Show(confirmed => OnFinishRadarRepairingConfirmed(confirmed, baseId), AstroLordsLocalization.getValue("HANGAR_FINISH_REPAIRING_RADAR_QUESTION"), deuteriumPrice, CurrencyType.DEUTERIUM);
            // Remembers which radar is being confirmed; the confirmation handler reads this shared
            // field when the player answers, since only baseId travels through the lambda.
            _confirmingRepairingEquipmentInd = radar.index;
        }

        /// <summary>
        /// Cannon twin of OnFinishRadarRepairing, with the same full-control check and the same
        /// shared index field.
        /// </summary>
        public static void OnFinishCannonRepairing(IReadonlyStarbaseCannonModel cannon, long baseId)
        {
            if (!BaseView2.ShownPlayer.GetBaseModel(baseId).FullControl)
                return;

            int deuteriumPrice = GetInstantRepairingEquipmentDeuterimPrice(true, cannon.index, baseId);
            SpendingConfirmationPopup.Show(confirmed => OnFinishCannonRepairingConfirmed(confirmed, baseId), AstroLordsLocalization.getValue("HANGAR_FINISH_REPAIRING_CANNON_QUESTION"), deuteriumPrice, CurrencyType.DEUTERIUM);
            _confirmingRepairingEquipmentInd = cannon.index;
        }

        static void OnFinishRadarRepairingConfirmed(bool confirmed, long baseId)
        {
            if (!confirmed)
                return;

            // The price is worked out again at confirmation time, so it reflects the time left
            // when the player accepts rather than when the popup opened.
            int deuteriumPrice = GetInstantRepairingEquipmentDeuterimPrice(false, _confirmingRepairingEquipmentInd, baseId);
            RepairRadarInstantly(_confirmingRepairingEquipmentInd, baseId, deuteriumPrice);
        }

        static void OnFinishCannonRepairingConfirmed(bool confirmed, long baseId)
        {
            if (!confirmed)
                return;

            int deuteriumPrice = GetInstantRepairingEquipmentDeuterimPrice(true, _confirmingRepairingEquipmentInd, baseId);
            RepairCannonInstantly(_confirmingRepairingEquipmentInd, baseId, deuteriumPrice);
        }

        /// <summary>
        /// Holds the index of the one cannon or radar awaiting confirmation; it is overwritten by
        /// each new request, whichever kind of equipment it is.
        /// </summary>
        static int _confirmingRepairingEquipmentInd;

        static void RepairCannonInstantly(int cannonInd, long baseId, int price)
        {
            SendRepairCannonInstantly(true, cannonInd, baseId, BaseView2.ShownPlayer.Id, price, OnInstantRepairCannonResponse);
        }
        static void OnInstantRepairCannonResponse(CommandData responseData, CommandData requestData)
        {
            OnInstantRepairEquipmentResponse(true, responseData, requestData);
        }

        static void RepairRadarInstantly(int radarInd, long baseId, int price)
        {
            // Radars go through SendRepairCannonInstantly as well, with isCannonOrRadar set to
            // false.
            SendRepairCannonInstantly(false, radarInd, baseId, BaseView2.ShownPlayer.Id, price, OnInstantRepairRadarResponse);
        }
        static void OnInstantRepairRadarResponse(CommandData responseData, CommandData requestData)
        {
            OnInstantRepairEquipmentResponse(false, responseData, requestData);
        }

        /// <summary>
        /// Hides the waiting popup and shows an alert for any error text; model changes for a
        /// success have already been made in SendRepairCannonInstantly.
        /// </summary>
        static void OnInstantRepairEquipmentResponse(bool isCannon, CommandData responseData, CommandData requestData)
        {
            WaitingTimerPopup.Hide();

            if (!string.IsNullOrEmpty(NetworkCommandsProcessor.GetError(responseData)))
            {
                PopUpController.Instance.showAlertWithMessageKey(NetworkCommandsProcessor.GetError(responseData));
                return;
            }
        }

        /// <summary>
        /// Looks the equipment up on the current player's base and passes the ticks left in its
        /// repair to the config's price function. For example, an end time of 1000 at server tick
        /// 400 gives 600.
        /// </summary>
        static int GetInstantRepairingEquipmentDeuterimPrice(bool isCannon, int equipmentIndex, long baseId)
        {
            long endTime;

            IReadonlyBaseModel baseModel = PlayerModel.CurrPlayer.GetBaseModel(baseId);

            if (isCannon)
                endTime = baseModel.Starbase.GetCannonByIndex(equipmentIndex).GetEndRepairingTime;
            else
                endTime = baseModel.Starbase.GetRadarByIndex(equipmentIndex).GetEndRepairingTime;

            long remainingTime = endTime - AppGlobalVariables.ServerTick;

            if (isCannon)
                return StarbaseConfig.Instance.GetCannonInstantRepairingPrice(remainingTime);
            else
                return StarbaseConfig.Instance.GetRadarInstantRepairingPrice(remainingTime);
        }

        #endregion


        #region Weapons

        /// <summary>
        /// A quantity of zero or more sends a set command for weaponType; a negative quantity sends
        /// an unset command instead, and that command carries no weapon type.
        /// </summary>
        public static AsyncToken SetStarbaseWeapon(long baseId, int index, EntityType weaponType, int quantity)
        {
            if (quantity >= 0)
            {
                return Command.Execute(new StarbaseSetWeaponCommand(baseId, index, weaponType, quantity))
                    .AddResponderWithCommand<StarbaseSetWeaponCommand>(OnStarbaseSetWeaponResponse);
            }
            else
            {
                return Command.Execute(new StarbaseUnSetWeaponCommand(baseId, index, quantity))
                    .AddResponderWithCommand<StarbaseUnSetWeaponCommand>(OnStarbaseUnSetWeaponResponse);
            }
        }

        static void OnStarbaseSetWeaponResponse(StarbaseSetWeaponCommand command)
        {
            StarbaseCannonModel cannon = PlayerModel.CurrPlayer.GetBaseModel(command.baseId).Starbase.GetCannonByIndex(command.index) as StarbaseCannonModel;
            // Loading the type already on the cannon adds to its stock, while a different type
            // replaces it. For example, 5 of type A plus 3 of type A gives 8, but 3 of type B
            // gives 3 of type B.
            cannon.SetWeapon(command.weaponType, cannon.weaponType == command.weaponType ? cannon.quantity + command.quantity : command.quantity);
        }

        static void OnStarbaseUnSetWeaponResponse(StarbaseUnSetWeaponCommand command)
        {
            StarbaseCannonModel cannon = PlayerModel.CurrPlayer.GetBaseModel(command.baseId).Starbase.GetCannonByIndex(command.index) as StarbaseCannonModel;
            // Keeps the cannon's current weapon type and subtracts the command's quantity from its
            // stock.
            cannon.SetWeapon(cannon.weaponType, cannon.quantity - command.quantity);
        }

        #endregion
    }
}
