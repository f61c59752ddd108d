/*
 * Handles the server's start-battle command. SubscribeEvents attaches the handler to
 * NetworkCommandsProcessor.Instance, so it must run once that instance exists; UnsubscribeEvents
 * detaches it and skips a missing instance. On a successful reply the handler closes every popup,
 * sets the battle background and enters the battle. When the reply carries both address and port,
 * it first switches the network client to that server.
 */
using Astrolords.Datatypes;
using Assets.Scripts;
using Assets.Scripts.AstroLords.Controllers;
using Assets.Scripts.AstroLords.General.Armory;
using Assets.Scripts.AstroLords.Net;
using Assets.Scripts.AstroLords.Services;
using Assets.Scripts.AstroLords.UI.DataController;
using Assets.Scripts.Services.Dragons;
using Assets.Scripts.Services.MapTileSelectionControllers;
using Assets.Scripts.Services.MapTileSelectionControllers.Attackers.SelectedUnits;
using Assets.Scripts.Services.MapTileSelectionControllers.Quests;
using Battle;
using Battle.BattleObjects.Missiles;
using UnityEngine;

namespace AstroLords.Services
{
    public static class BattleStackController
    {
        public static void SubscribeEvents()
        {
            NetworkCommandsProcessor.Instance.OnStartBattle += OnStartBattle;
        }

        public static void UnsubscribeEvents()
        {
            if (NetworkCommandsProcessor.Instance != null)
            {
                NetworkCommandsProcessor.Instance.OnStartBattle -= OnStartBattle;
            }
        }

        private static void OnStartBattle(CommandData data)
        {
            UnityEngine.Debug.Log("ON START BATTLE");
            if (NetworkCommandsProcessor.ShowErrorIfExists(data))
            {
                string error = NetworkCommandsProcessor.GetError(data);
                // For these two errors the generals' state is requested again, and every error
                // reply still ends the handler here.
                if (error == "NOT_IN_BATTLE" || error == "ALREADY_DEAD_IN_BATTLE")
                {
                    SyncCommand.SendUpdateGenerals();
                }
                return;
            }

            PopUpController.Instance.closeAllPopups();

            var bg = data.GetString("background", string.Empty);
            global::Battle.BattleView.SetBattleDecorationsName(bg);

            var model = new global::Arena.PresetBattleModel(data);

            // EnterBattle is handed to ChangeServer as a callback instead of being called here, so
            // entry follows the server switch.
            if (data.ContainsKey("address") && data.ContainsKey("port"))
            {
                string hostPlainText = data.GetString("address");
                string host = ConfigMaster.Instance.ResolveHost(hostPlainText);

                global::Assets.Scripts.Client.NetworkClient.Instance.ChangeServer(host, data.GetInt("port"), ()=>BattleClient.EnterBattle(data));
            }
            else
            {
                BattleClient.EnterBattle(data);
            }
        }
    }
}
