/*
 * Sends requests that change a captain's ship loadout. Minibots go through a
 * SetShipMinibotsCommand. Shells are packed into slot-weapon buy or sell CommandData and sent
 * through NetworkCommandsProcessor, either one at a time or as a batch. Each method that sends a
 * request first looks up the captain in the current player's model to find the captain's base,
 * then raises ChangingShipEquipmentCommandInProcess. Every response, whether success or failure,
 * ends in OnPayloadBoughtResponceResult, which lowers the flag and passes the success value to the
 * caller's callback, if one was given.
 */
using System;
using DevUtils;
using AstroLords.Commands;
using AstroLords.Commands.Hangar;
using AstroLords.Domain;
using AstroLords.Domain.BattleActors;
using AstroLords.Generals.View;
using AstroLords.Player;
using AstroLords.Services;
using Assets.Scripts.AstroLords.Net;
using UnityEngine;
using System.Collections.Generic;
using Astrolords.Datatypes;
using universeGlobal;

namespace AstroLords.Generals
{
    public static class ShipController
    {
        /// <summary>
        /// Занят ли сейчас попытками добавить или убрать какое-либо снаряжение кораблю
        /// </summary>
        public static bool ChangingShipEquipmentCommandInProcess { get; private set; }

        #region Minibots

        /// <summary>
        /// The same SetShipMinibotsCommand serves both adding and removing minibots. Here the delta
        /// is count as given, while RemoveMinibotsFromShip passes -count.
        /// </summary>
        public static void AddMinibotsToShip(long captainId, int count, Action<bool> onResponse)
        {
            AppUtils.Assert(count > 0, "Cant add non-positive amount of minibots");
            long baseId = PlayerModel.CurrPlayer.GetGeneralById(captainId, false).position.BaseId;
            ChangingShipEquipmentCommandInProcess = true;
            var setShipMinibotsCommand = Command.Execute(new SetShipMinibotsCommand(captainId, baseId, count));
            setShipMinibotsCommand.AddResponder(new Responder(
                result => OnPayloadBoughtResponceResult(true, onResponse),
                exception => OnPayloadBoughtResponceResult(false, onResponse)));
        }

        /// <summary>
        /// Removal is a negative delta: a count of 3 goes out as -3 in the command type used for
        /// adding.
        /// </summary>
        public static void RemoveMinibotsFromShip(long captainId, int count, Action<bool> onResponse)
        {
            AppUtils.Assert(count > 0, "Cant remove non-positive amount of minibots");
            long baseId = PlayerModel.CurrPlayer.GetGeneralById(captainId, false).position.BaseId;
            ChangingShipEquipmentCommandInProcess = true;
            var setShipMinibotsCommand = Command.Execute(new SetShipMinibotsCommand(captainId, baseId, -count));
            setShipMinibotsCommand.AddResponder(new Responder(
                result => OnPayloadBoughtResponceResult(true, onResponse),
                exception => OnPayloadBoughtResponceResult(false, onResponse)));
        }

        #endregion Minibots

        #region Shells

        /// <summary>
        /// Builds one slot-weapon request. The sign of deltaCount picks the server command and only
        /// its magnitude is sent: -5 gives SLOT_WEAPON_SELL with quantity 5, while 0 gives
        /// SLOT_WEAPON_BUY with quantity 0. The shell type is sent as its entity name.
        /// </summary>
        private static CommandData GetSetShipWeaponCommandData(long captainId, long baseId, int slotInd, EntityType shellType, int deltaCount)
        { 
            var cmd = new CommandData(deltaCount >= 0 ? ServerCommand.SLOT_WEAPON_BUY : ServerCommand.SLOT_WEAPON_SELL);
            cmd.SetLong("lordId", captainId);
            cmd.SetLong("baseId", baseId);
            cmd.SetInt("slotId", slotInd);
            cmd.SetString("weaponType", Entity.EntityTypeToName(shellType));
            cmd.SetInt("quantity", Mathf.Abs(deltaCount));
            return cmd;
        }
        
        public static void AddShellsToShip(long captainId, int slotInd, EntityType shellType, int count, Action<bool> onResponse)
        {
            AppUtils.Assert(count > 0, "Cant add non-positive amount of shells");
            LordInfo captain = PlayerModel.CurrPlayer.GetGeneralById(captainId, false);
            // Index 12 is the thirteenth slot. Shells go there only if the ship has that slot and
            // Slot13Controller accepts the shell type. Otherwise the callback gets false at once,
            // no request is sent and the busy flag is left untouched.
            if (slotInd == 12)
            {
                if (!captain.ship.HasSlot13 || Slot13Controller.CheckShellTypeNotAppropriate(shellType))
                {
                    if (onResponse != null)
                        onResponse(false);
                    return;
                }
            }
            long baseId = captain.position.BaseId;
            var cmd = GetSetShipWeaponCommandData(captainId, baseId, slotInd, shellType, count);
            ChangingShipEquipmentCommandInProcess = true;
            NetworkCommandsProcessor.SendToServer(cmd, (responseData, requestData) => OnPayloadBoughtResponceResult(NetworkCommandsProcessor.GetSuccess(responseData), onResponse));
        }

        /// <summary>
        /// Batch form: each Trio holds a slot index, a shell type and a signed delta, so a negative
        /// third value becomes a sell. All commands go out in one send and share one callback.
        /// </summary>
        public static void AddShellsToShip(long captainId, List<Trio<int, EntityType, int>> shellsToLoad, Action<bool> onResponse)
        {
            LordInfo captain = PlayerModel.CurrPlayer.GetGeneralById(captainId, false);
            long baseId = captain.position.BaseId;
            var cmds = new System.Collections.ArrayList();
            foreach (var pair in shellsToLoad)
            {
                cmds.Add(GetSetShipWeaponCommandData(captainId, baseId, pair.First, pair.Second, pair.Third));
            }
            ChangingShipEquipmentCommandInProcess = true;
            NetworkCommandsProcessor.SendToServer(cmds, (responseData, requestData) => OnPayloadBoughtResponceResult(NetworkCommandsProcessor.GetSuccess(responseData), onResponse));
        }

        public static void RemoveShellsFromShip(long captainId, int slotInd, int count, Action<bool> onResponse = null)
        {
            AppUtils.Assert(count > 0, "Cant remove non-positive amount of shells");
            LordInfo captain = PlayerModel.CurrPlayer.GetGeneralById(captainId, false);
            long baseId = captain.position.BaseId;
            // The sell command needs a weapon type, so it is read from the weapon currently in
            // that slot rather than passed in.
            EntityType weaponType = captain.ship.GetWeapon(slotInd).type;
            var cmd = GetSetShipWeaponCommandData(captainId, baseId, slotInd, weaponType, -count);
            ChangingShipEquipmentCommandInProcess = true;
            NetworkCommandsProcessor.SendToServer(cmd, (responseData, requestData) => OnPayloadBoughtResponceResult(NetworkCommandsProcessor.GetSuccess(responseData), onResponse));
        }

        /// <summary>
        /// Each Pair holds a slot index and a count to unload. The count is negated before the
        /// command is built, and the type is read from the slot as in the single form.
        /// </summary>
        public static void RemoveShellsFromShip(long captainId, List<Pair<int, int>> shellsToUnload, Action<bool> onResponse)
        {
            LordInfo captain = PlayerModel.CurrPlayer.GetGeneralById(captainId, false);
            long baseId = captain.position.BaseId;
            var cmds = new System.Collections.ArrayList();
            foreach (Pair<int, int> pair in shellsToUnload)
            {
                EntityType weaponType = captain.ship.GetWeapon(pair.First).type;
                cmds.Add(GetSetShipWeaponCommandData(captainId, baseId, pair.First, weaponType, -pair.Second));
            }
            ChangingShipEquipmentCommandInProcess = true;
            NetworkCommandsProcessor.SendToServer(cmds, (responseData, requestData) => OnPayloadBoughtResponceResult(NetworkCommandsProcessor.GetSuccess(responseData), onResponse));
        }

        public static void RemoveAllShellsFromShip(long captainId, Action<bool> onCompleted)
        {
            var captain = PlayerModel.CurrPlayer.GetGeneralById(captainId, false);
            var shellsToUnload = new List<Pair<int, int>>();
            // Scans all 13 slot indices, 0 to 12, including the thirteenth slot, and queues only
            // slots that hold shells. If none do, an empty list is still passed on and sent.
            for (int i = 0; i < 13; ++i)
            {
                int quantity = captain.ship.GetWeaponQuantity(i);
                if (quantity > 0)
                    shellsToUnload.Add(new Pair<int, int>(i, quantity));
            }
            RemoveShellsFromShip(captainId, shellsToUnload, success =>
            {
                if (onCompleted != null)
                    onCompleted(success);
            });
        }

        #endregion Shells

        /// <summary>
        /// Lowers the flag before the callback runs, so code in the callback already sees no change
        /// in progress.
        /// </summary>
        private static void OnPayloadBoughtResponceResult(bool success, Action<bool> onResponse)
        {
            ChangingShipEquipmentCommandInProcess = false;
            if (onResponse != null)
            {
                onResponse(success);
            }
        }
    }
}
