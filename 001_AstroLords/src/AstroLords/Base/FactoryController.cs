/*
 * Drives factory conveyors on the client. A per-building update advances each assigned conveyor
 * and credits its output when it completes. Three request methods ask the server to start
 * production, finish one conveyor at once, or pause and resume a conveyor. Each request changes
 * local models only inside its response callback, after ShowErrorIfExists reports no error, so
 * local state follows the server. Completion, whether reached by time in Update or bought in
 * SendCompleteOneProduction, goes through FinishFactoryConveyor, which credits the base, ends
 * production on the conveyor and refreshes the shown building view.
 */
using AstroLords.Base.Buildings;
using AstroLords.Domain;
using AstroLords.Player;
using Astrolords.Datatypes;
using Assets.Scripts.AstroLords.Config;
using Assets.Scripts.AstroLords.Net;
using System;
using UnityEngine;

namespace AstroLords.Base {
    public class FactoryController {

        /// <summary>
        /// Accepts any building; anything that is not a FactoryBuildingModel returns at once.
        /// </summary>
        public static void Update(IReadonlyBuildingModel buildingInterface) {
            FactoryBuildingModel factory = buildingInterface as FactoryBuildingModel;
            if (factory == null) {
                return;
            }

            // Conveyors are walked by index; unassigned ones are idle and skipped before their
            // progress is touched.
            for (int convInd = 0; convInd < factory.ConveyorsCount; convInd++) {
                ConveyorModel conv = factory.GetProducingConveyorByInd(convInd) as ConveyorModel;
                if (!conv.IsAssigned) {
                    continue;
                }

                // Progress is advanced before IsCompleted is read, so a conveyor whose time ran
                // out during this update finishes in the same call.
                conv.UpdatePoints();

                if (conv.IsCompleted) {
                    Debug.Log("Factory process finished, conveyor = " + conv.ToString());
                    SoundController.Instance.FinishFactoryConveyorSound();
                    FinishFactoryConveyor(factory, conv.Id);
                    // Runs once for each completed conveyor, after the base totals have been
                    // credited.
                    SyncCommand.SendAnticipateNotifications(null);
                }
            }
        }

        /// <summary>
        /// Reads the result type and ordered count from the conveyor before OnProducingFinished is
        /// called on it, so the credit uses the order as it stood while producing. Example: a
        /// conveyor ordered 5 units of a type adds 5 to that type's count on the base.
        /// </summary>
        private static void FinishFactoryConveyor(FactoryBuildingModel factory, long conveyorId) {
            IReadonlyConveyorModel conv = factory.GetProducingConveyor(conveyorId);
            (PlayerModel.GetPlayer(factory.PlayerId).GetBaseModel(factory.BaseId) as BaseModel2).
                AddToEntitiesCountOnBase(conv.ResultType, conv.OrderedCount);
            factory.OnProducingFinished(conv.Id);

            // The view is refreshed only when a base view is shown and holds a view for this
            // factory; the model changes above happen regardless.
            if (BaseView2.ShownBaseAsteroidModel != null) {
                Assets.Scripts.Base.Building updatedFactoryView =
                    BaseView2.ShownBaseAsteroidModel.GetBuildingView(factory.Id);
                if (updatedFactoryView != null) {
                    updatedFactoryView.OnProcessFinishedForDeuterium();
                }
            }
        }

        /// <summary>
        /// Sends a production order for count units of type, and premium selects the premium slot.
        /// On success, the conveyor returned under "conveyer" is built into a model, the factory
        /// starts producing it, and the cost is subtracted from the player.
        /// </summary>
        public static void SendProduce(
            long buildingId, long baseId, int baseInd, long playerId,
            EntityType type, int count, bool premium = false,
            NetworkCommands.SendToServerResponseDelegate OnProduceResponse = null) {

            CommandData commandData = new CommandData(ServerCommand.Produce);
            commandData.SetLong("buildingId", buildingId);
            commandData.SetLong("baseId", baseId);
            commandData.SetInt("type", (int)type);
            commandData.SetInt("quantity", count);
            commandData.SetBool("premiumSlot", premium);

            NetworkCommandsProcessor.SendToServer(
                commandData,
                (CommandData responseData, CommandData requestData) => {
                    if (!NetworkCommandsProcessor.ShowErrorIfExists(responseData)) {
                        long servertimeInSeconds = responseData.GetLong("servt");
                        BaseModel2 baseModel = PlayerModel.GetPlayer(playerId).GetBaseModel(baseId) as BaseModel2;
                        CommandData conveyorData = responseData.GetCommandData("conveyer");
                        FactoryBuildingModel factory = baseModel.GetBuildingById(buildingId) as FactoryBuildingModel;
                        ConveyorModel conv = ConveyorModelDeserializer.GetFactoryConveyorOfType(type, conveyorData,
                            buildingId, baseId, baseInd, playerId, factory.BuildingType, factory.Level);

                        // The start time and count come from the server's conveyor data, not from
                        // the request arguments.
                        factory.StartProducing(conv.Id, conv.LastUpdateTime, conv.OrderedCount, type);

                        // The cost is the slot product's unit price from the current level config,
                        // multiplied by count. Example: a unit price of 40 minerals with count 3
                        // gives 120 minerals.
                        AstroLords.Domain.EntityContainer priceEntity = factory.CurrLevelConfig.ConveyorSlots[type].Product.Price.Clone();
                        priceEntity.Multiply(count, false);
                        // A premium slot adds the fixed deuterium price for the second conveyor on
                        // top of the scaled cost.
                        if (premium) {
                            priceEntity.SetQuantityInEntityType(EntityType.Deuterium, priceEntity.Deuterium +
                                AppGlobalVariables.PriceForStartSecondConveyour.Deuterium);
                        }
                        priceEntity.SubtractFromPlayer(baseId, playerId, false);
                    }
                },
                OnProduceResponse
            );
        }

        /// <summary>
        /// Asks the server to finish one conveyor at once. The callback receives the response's
        /// success flag on both success and error, after any local update.
        /// </summary>
        public static void SendCompleteOneProduction(long buildingId, long baseId, long playerId, long conveyorId,
            Action<bool> onCompleteOneProductionResponse) {

            CommandData commandData = new CommandData(ServerCommand.CompleteOneProduction);
            commandData.SetLong("baseId", baseId);
            commandData.SetLong("buildingId", buildingId);
            commandData.SetLong("slotId", conveyorId);

            NetworkCommandsProcessor.SendToServer(
                commandData,
                (CommandData responseData, CommandData requestData) => {
                    if (!NetworkCommandsProcessor.ShowErrorIfExists(responseData)) {
                        BaseModel2 baseModel = PlayerModel.GetPlayer(playerId).GetBaseModel(baseId) as BaseModel2;
                        FactoryBuildingModel factory = baseModel.GetBuildingById(buildingId) as FactoryBuildingModel;

                        // Completion time is read before FinishFactoryConveyor runs, because that
                        // call ends production on this conveyor.
                        long completionTime = factory.GetProducingConveyor(conveyorId).EstimatedCompletionTime;
                        long servertimeInSeconds = responseData.GetLong("servt");

                        FinishFactoryConveyor(factory, conveyorId);
                        // The instant-finish price depends on the seconds still left at server
                        // time. Example: completion at 1000 with servt 940 prices 60 seconds of
                        // remaining work, and that price is then taken from the base's deuterium.
                        int price = BaseLogic.BuildingConfig.GetInstantCompletionPrice(completionTime - servertimeInSeconds);
                        baseModel.SubtractEntitiesCountOnBase(EntityType.Deuterium, price);
                    }

                    if (onCompleteOneProductionResponse != null) {
                        onCompleteOneProductionResponse(NetworkCommandsProcessor.GetSuccess(responseData));
                    }
                }
            );
        }

        /// <summary>
        /// Expects the building to be a factory on that base. The conveyor is looked up when the
        /// request is sent, and that same instance is updated in the callback.
        /// </summary>
        public static void SendPauseResumeConveyor(long conveyorId,
        long buildingId, long baseId, long playerId, bool resume,
        NetworkCommands.SendToServerResponseDelegate onResponse = null) {

            FactoryBuildingModel factory = PlayerModel.GetPlayer(playerId).
                GetBaseModel(baseId).GetBuildingById(buildingId) as FactoryBuildingModel;
            ConveyorModel cm = factory.GetProducingConveyor(conveyorId) as ConveyorModel;

            CommandData commandData = new CommandData(ServerCommand.PauseResumeConveyor);
            commandData.SetLong("baseId", baseId);
            commandData.SetLong("buildingId", buildingId);
            commandData.SetLong("slotId", conveyorId);
            commandData.SetBool("hasToWork", resume);

            NetworkCommandsProcessor.SendToServer(
                commandData,
                (CommandData responseData, CommandData requestData) => {
                    if (!NetworkCommandsProcessor.ShowErrorIfExists(responseData)) {
                        long servertimeInSeconds = responseData.GetLong("servt");
                        // Pause and resume are stamped with the server time from the response, not
                        // the local clock.
                        if (cm != null) {
                            if (resume) {
                                cm.ManualUnPause(servertimeInSeconds);
                            }
                            else {
                                cm.ManualPause(servertimeInSeconds);
                            }
                        }
                        else {
                            // A successful response for a conveyor that could not be found throws
                            // here, so onResponse below is not reached.
                            throw new UnityException("Pause/resume in factories cant find factory conveyor");
                        }
                    }

                    // Called after the local update, for both success and error responses.
                    if (onResponse != null) {
                        onResponse(responseData, requestData);
                    }
                }
            );
        }
    }
}
