/*
 * Ends a base's current maneuver once the server tick passes its end time. It also asks the server
 * for the time and cost of a maneuver to a chosen point and hands the result to a callback.
 */
using Assets.Scripts.AstroLords.Config;
using Assets.Scripts.AstroLords.Net;
using Astrolords.Datatypes;
using System;

namespace AstroLords.Base {
    class MovementController {
        public MovementController() {}

        public static void Update(BaseModel2 baseModel) {
            UpdateFinishingManeur(baseModel);
        }

        private static void UpdateFinishingManeur(BaseModel2 baseModel) {
			IReadonlyManeurModel maneur = baseModel.Movement.CurrManeur;
            if (maneur == null) {
                return;
            }
            // Uses the end of the last phase, so a maneuver is finished only after all its phases.
            // FinishManeur then stores its final bearing and speed as the drift state.
            if (AppGlobalVariables.ServerTick > maneur.EndTime) {
                (baseModel.Movement as MovementModel).FinishManeur();
            }
        }

        /// <summary>
        /// Arguments are longitude then latitude, sent under lng and lat.
        /// </summary>
        public static void SendGetManeurToPointPrice (long baseId, float longitude, float latitude,
            Action<ManeurModel.ManeurToSpecificPointPrice> onPriceReceived) {
            CommandData commandData = new CommandData(ServerCommand.GetTimeForManeuverToSpecificPoint);
            commandData.SetLong("baseId", baseId);
            commandData.SetFloat("lat", latitude);
            commandData.SetFloat("lng", longitude);

            NetworkCommandsProcessor.SendToServer (
                commandData,
                (CommandData responseData, CommandData requestData) => {
                    // Stays null on a failed response, and the callback still runs with null, so
                    // callers receive null for a failure.
                    ManeurModel.ManeurToSpecificPointPrice price = null;
                    if (NetworkCommandsProcessor.GetSuccess(responseData)) {
                        long serverTime = responseData.GetLong("servt"); // in seconds
                        CommandData data = responseData.GetCommandData("data");
                        long endTime = data.GetLong("endTime");
                        // Duration is the quoted end time minus the server time in the same
                        // response; for example, 1300 minus 1000 gives 300.
                        long duration = endTime - serverTime;

                        int energy = data.GetInt("energy");
                        int minerals = data.GetInt("minerals");

                        price = new ManeurModel.ManeurToSpecificPointPrice(duration, energy, minerals);
                    }

                    if (onPriceReceived != null) {
                        onPriceReceived(price);
                    }
                }
                );
        }
    }
}
