/*
 * Asks the server to pause or resume a switchable building. Only after a response without error
 * does it copy the new state into the local building model and let the buff system recompute for
 * that building. Until the server answers, the local model stays as it was.
 */
using Astrolords.Datatypes;
using Assets.Scripts.AstroLords.Net;
using AstroLords.Player;
using UnityEngine;
using AstroLords.Buffs;

namespace AstroLords.Base.Buildings {
    public static class ManualPausingController {

        public static void SendPauseResumeBuilding(long baseId, long buildingId,
            long playerId, bool notPaused, NetworkCommands.SendToServerResponseDelegate onResponse = null) {

            SwitchableBuildingModel building = PlayerModel.GetPlayer(playerId).
                GetBaseModel(baseId).GetBuildingById(buildingId) as SwitchableBuildingModel;
            // A missing building, or one that is not switchable, stops here: nothing is sent and
            // onResponse is never called.
            if (building == null) {
                Debug.LogError("SendPauseResumeBuilding cant find required building.");
                return;
            }

            CommandData commandData = new CommandData(ServerCommand.PauseResumeBuilding);
            commandData.SetLong("baseId", building.BaseId);
            commandData.SetLong("buildingId", building.Id);
            commandData.SetBool("hasToWork", notPaused);

            NetworkCommandsProcessor.SendToServer(
                commandData,
                (CommandData responseData, CommandData requestData) => {
                    if (!NetworkCommandsProcessor.ShowErrorIfExists(responseData)) {
                        // hasToWork true means running, so the stored flag is its inverse:
                        // notPaused false gives ManualPaused true.
                        building.ManualPaused = !notPaused;
                        BuffsController.OnBuildingChanged(playerId, buildingId);
                    }
                },
                onResponse // it must be process even if error in response
            );
        }
    }
}
