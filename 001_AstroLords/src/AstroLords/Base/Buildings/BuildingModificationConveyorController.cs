/*
 * Sends building modification requests to the server and applies each successful response to the
 * local base and building models and to player resources. The requests are build, move, upgrade,
 * branch change, salvage, instant finish, pause/resume, cancel and destroy. Each response callback
 * changes local state only when ShowErrorIfExists reports no error, and calls onResponse either
 * way when a callback is given. A started process puts a conveyor on the BuildingModel through one
 * of its Start methods. Update then advances that conveyor, and once it completes,
 * FinishCurrProcess applies the outcome. On the server, building conveyors are addressed through
 * the main building's id, with the conveyor id as the slot.
 */
using System;
using System.Collections;
using AstroLords.Base.Buildings;
using AstroLords.Base.Conveyors;
using AstroLords.Buffs;
using AstroLords.Player;
using AstroLords.Services;
using AstroLords.Domain;
using AstroLords.Domain.Hangar.Starbase;
using Assets.Scripts.Base;
using Assets.Scripts.AstroLords.Net;
using Assets.Scripts.Datatypes;
using BaseLogic;
using Astrolords.Datatypes;
using Assets.Scripts.Base.Construction;

namespace AstroLords.Base.Buildings
{
    public class BuildingModificationConveyorController
    {
        /// <summary>
        /// Driver for one building. It advances the conveyor's points, and when IsCompleted is true
        /// it applies the result, tells the construction line the conveyor is gone, and asks for
        /// anticipated notifications to be sent. Objects that are not a BuildingModel, and
        /// buildings without a process conveyor, are ignored.
        /// </summary>
        public static void Update(IReadonlyBuildingModel buildingInterface)
        {
            BuildingModel building = buildingInterface as BuildingModel;
            if (building == null)
                return;

            ConveyorModel conveyor = building.CurrProcessConveyor as ConveyorModel;
            if (conveyor == null)
                return;

            conveyor.UpdatePoints();
            if (conveyor.IsCompleted)
            {
                UnityEngine.Debug.Log("Process finished, conveyor = " + conveyor);
                FinishCurrProcess(building);

                ConstructionLineController.OnBuildingModificationConveyorRemoved(building.Id, building.BaseId, building.PlayerId);
                SyncCommand.SendAnticipateNotifications(null);
            }
        }

        public bool Salvaged
        {
            get; private set;
        }

        /// <summary>
        /// Applies the outcome of the finished process to the model. Construction and upgrade both
        /// end in LevelUp, which also clears the conveyor. A starbase building then replaces the
        /// current base's starbase info, built with the current player's id.
        /// </summary>
        private static void FinishCurrProcess(BuildingModel building)
        {
            if (building.CurrentProcessType == Assets.Scripts.Datatypes.ProcessType.NORMAL)
                return;

            switch (building.CurrentProcessType)
            {
                case Assets.Scripts.Datatypes.ProcessType.CONSTRUCTION:
                case Assets.Scripts.Datatypes.ProcessType.UPGRADE:
                    building.LevelUp();
                    if (building is IReadonlyStarbaseModel)
                    {
                        BaseService<BasesService>.instance.CurrentBase.starBase = new StarBaseInfo(building.BaseId, PlayerModel.CurrPlayer.Id);
                    }
                    break;
                case Assets.Scripts.Datatypes.ProcessType.CHANGE_BRANCH:
                    // ResultType is read from the conveyor before ChangeBranch runs, because
                    // ChangeBranch clears the conveyor as its first step.
                    building.ChangeBranch(building.CurrProcessConveyor.ResultType);
                    if (building is IReadonlyStarbaseModel)
                    {
                        BaseService<BasesService>.instance.CurrentBase.starBase = new StarBaseInfo(building.BaseId, PlayerModel.CurrPlayer.Id);
                    }
                    break;
                case Assets.Scripts.Datatypes.ProcessType.SALVAGE:
                    // The payback is computed from the level and type the building still has. It
                    // is credited to the player, and then the building is flagged as salvaged.
                    EntityContainer payback = BuildingConfig.GetSalvagePayback(building.Level, building.BuildingType, building.Id, building.BaseId, building.PlayerId);
                    payback.AddToPlayer(building.BaseId, building.PlayerId);

                    building.SetSalvaged();

                    break;
                default:
                    UnityEngine.Debug.LogError("building can't finish process of type" + building.CurrentProcessType);
                    break;
            }
        }
        private static void BaseUpdateResponce(CommandData responseData, CommandData requestData)
        {
        }

        /// <summary>
        /// Encodes the chosen hexes under position.hexes, one serialized entry per HexCoo. On
        /// success the new building's id and data come from the response's 'building' node and its
        /// conveyor from 'conveyer'. The server time 'servt' is passed to StartBuilding as a time
        /// offset. The price is read from the conveyor and deducted locally only after the building
        /// is in the model. onResponse receives only a success flag, not the raw response.
        /// </summary>
        public static void SendBuildBuilding(long baseId, long playerId, EntityType buildingType, HexCoo[] positions, Action<bool> onResponse)
        {
            CommandData command = new CommandData(ServerCommand.BuildBuilding);
            command.SetLong("baseId", baseId);
            command.SetInt("type", (int)buildingType);

            CommandData position = new CommandData();
            command.SetCommandData("position", position);
            ArrayList hexes = new ArrayList();
            position.SetArray("hexes", hexes);
            foreach (HexCoo p in positions)
                hexes.Add(HexCooSerializer.Serialize(p));

            NetworkCommandsProcessor.SendToServer(command, delegate (CommandData responseData, CommandData requestData)
            {
                //provided error doesn't exist
                if (!NetworkCommandsProcessor.ShowErrorIfExists(responseData))
                {
                    BaseModel2 baseModel = PlayerModel.GetPlayer(playerId).GetBaseModel(baseId) as BaseModel2;
                    CommandData building = responseData.GetCommandData("building");
                    long buildingId = building.GetLong("id");
                    int mainBuildingLevel = baseModel.GetBuildingByType(EntityType.MainBuilding).Level;
                    int baseIndex = PlayerModel.GetPlayer(playerId).GetBaseModel(baseId).Index;
                    CommandData conv = responseData.GetCommandData("conveyer");
                    // The conveyor is built for the new server id and the requested type, with
                    // level 0.
                    ConveyorModel conveyor = ConveyorModelDeserializer.GetBuildingConveyorFromMainBuildingConveyors(conv, buildingId, baseId,
                                                                                                        baseIndex, playerId, buildingType, 0);
                    long timeOffset = responseData.GetLong("servt");
                    baseModel.StartBuilding(buildingId, building, conveyor, timeOffset);
                    ConstructionLineController.OnBuildingModificationConveyorStarted(buildingId, baseId, playerId);
                    BuffsController.OnBuildingChanged(playerId, buildingId);

                    EntityContainer price = conveyor.Price;
                    price.SubtractFromPlayer(baseModel.Id, playerId);
                }
                // Runs after either outcome; GetSuccess turns the response into the bool the
                // caller receives.
                if (onResponse != null)
                    onResponse(NetworkCommandsProcessor.GetSuccess(responseData));
            });
        }
        /// <summary>
        /// Sends the new footprint under newPosition.hexes. On success the model is moved, and the
        /// moving price of the building's current level is subtracted for the player shown in
        /// BaseView2.
        /// </summary>
        public static void SendMoveBuilding(long baseId, long playerId, long buildingId, HexCoo[] positions, NetworkCommands.SendToServerResponseDelegate onResponse)
        {
            CommandData command = new CommandData(ServerCommand.MoveBuilding);
            command.SetLong("baseId", baseId);
            command.SetLong("buildingId", buildingId);
            CommandData position = new CommandData();
            command.SetCommandData("newPosition", position);
            ArrayList hexes = new ArrayList();
            position.SetArray("hexes", hexes);
            foreach (HexCoo p in positions)
                hexes.Add(HexCooSerializer.Serialize(p));

            NetworkCommandsProcessor.SendToServer(command, delegate (CommandData responseData, CommandData requestData)
            {
                //provided error doesn't exist
                if (!NetworkCommandsProcessor.ShowErrorIfExists(responseData))
                {
                    BaseModel2 baseModel = PlayerModel.GetPlayer(playerId).GetBaseModel(baseId) as BaseModel2;
                    IReadonlyBuildingModel building = baseModel.GetBuildingById(buildingId);
                    building.Move(positions);
                    building.CurrLevelConfig.MovingPrice.SubtractFromPlayer(baseId, BaseView2.ShownPlayer.Id);
                }
                if (onResponse != null)
                    onResponse(responseData, requestData);
            });
        }
        /// <summary>
        /// The conveyor is deserialized with the building's current type and level, before LevelUp
        /// raises the level at completion. StartUpgrading installs it and destroys any previous
        /// conveyor. The price is then read back from the installed conveyor and deducted. The
        /// statistics call also receives the level from before the upgrade.
        /// </summary>
        public static void SendUpgradeBuilding(long buildingId, long baseId, long playerId, NetworkCommands.SendToServerResponseDelegate onResponse = null)
        {
            CommandData command = new CommandData(ServerCommand.UpgradeBuilding);
            command.SetLong("baseId", baseId);
            command.SetLong("buildingId", buildingId);

            NetworkCommandsProcessor.SendToServer(command, delegate (CommandData responseData, CommandData requestData)
            {
                //provided error doesn't exist
                if (!NetworkCommandsProcessor.ShowErrorIfExists(responseData))
                {
                    BaseModel2 baseModel = PlayerModel.GetPlayer(playerId).GetBaseModel(baseId) as BaseModel2;
                    CommandData conv = responseData.GetCommandData("conveyer");
                    int mainBuildingLevel = baseModel.GetBuildingByType(EntityType.MainBuilding).Level;
                    BuildingModel targetBuilding = baseModel.GetBuildingById(buildingId) as BuildingModel;
                    int baseIndex = PlayerModel.GetPlayer(playerId).GetBaseModel(baseId).Index;
                    ConveyorModel conveyor = ConveyorModelDeserializer.GetBuildingConveyorFromMainBuildingConveyors(conv, buildingId, baseId,
                                                                                                        baseIndex, playerId, targetBuilding.BuildingType, targetBuilding.Level);
                    targetBuilding.StartUpgrading(conveyor);
                    ConstructionLineController.OnBuildingModificationConveyorStarted(buildingId, baseId, playerId);
                    EntityContainer price = targetBuilding.CurrProcessConveyor.Price;
                    price.SubtractFromPlayer(baseId, playerId);

                    StatisticsTrackingController.OnBuildingUpgradeStarted(targetBuilding.Level, targetBuilding.BuildingType);
                }
                if (onResponse != null)
                    onResponse(responseData, requestData);
            });
        }

        /// <summary>
        /// The chosen branch is sent to the server as the int 'type'. Locally it is not stored
        /// until completion, when FinishCurrProcess takes it from the conveyor's ResultType. Apart
        /// from StartChangingBranch, the response handling matches SendUpgradeBuilding, including
        /// the same statistics call.
        /// </summary>
        public static void SendChangeBranch(long buildingId, long baseId, long playerId, EntityType selectedBranch, NetworkCommands.SendToServerResponseDelegate onResponse = null)
        {
            CommandData command = new CommandData(ServerCommand.ChangeBuildingBranch);
            command.SetLong("baseId", baseId);
            command.SetLong("buildingId", buildingId);
            command.SetInt("type", (int)selectedBranch);

            NetworkCommandsProcessor.SendToServer(command, delegate (CommandData responseData, CommandData requestData)
            {
                //provided error doesn't exist
                if (!NetworkCommandsProcessor.ShowErrorIfExists(responseData))
                {
                    BaseModel2 baseModel = PlayerModel.GetPlayer(playerId).GetBaseModel(baseId) as BaseModel2;
                    CommandData conv = responseData.GetCommandData("conveyer");
                    int mainBuildingLevel = baseModel.GetBuildingByType(EntityType.MainBuilding).Level;

                    BuildingModel targetBuilding = baseModel.GetBuildingById(buildingId) as BuildingModel;
                    int baseIndex = PlayerModel.GetPlayer(playerId).GetBaseModel(baseId).Index;
                    ConveyorModel conveyor = ConveyorModelDeserializer.GetBuildingConveyorFromMainBuildingConveyors(conv, buildingId, baseId,
                                                                                                        baseIndex, playerId, targetBuilding.BuildingType, targetBuilding.Level);
                    targetBuilding.StartChangingBranch(conveyor);
                    ConstructionLineController.OnBuildingModificationConveyorStarted(buildingId, baseId, playerId);

                    EntityContainer price = targetBuilding.CurrProcessConveyor.Price;
                    price.SubtractFromPlayer(baseId, playerId);

                    StatisticsTrackingController.OnBuildingUpgradeStarted(targetBuilding.Level, targetBuilding.BuildingType);
                }
                if (onResponse != null)
                    onResponse(responseData, requestData);
            });
        }

        /// <summary>
        /// Issues exactly the same request as SendUpgradeBuilding.
        /// </summary>
        public static void SendAddInQueuedUpgrade(long buildingId, long baseId, long playerId, NetworkCommands.SendToServerResponseDelegate onResponse = null)
        {
            SendUpgradeBuilding(buildingId, baseId, playerId, onResponse);
        }

        /// <summary>
        /// The request names the main building as buildingId and the process conveyor's id as
        /// slotId, so the building must have a process conveyor when this is called. The Deuterium
        /// price is computed from the remaining time when the request is sent and captured in the
        /// closure. Time that passes before the reply therefore does not change the amount
        /// deducted.
        /// </summary>
        public static void SendFinishBuildingInstantly(long buildingId, long baseId, long playerId, NetworkCommands.SendToServerResponseDelegate onResponse)
        {
            BuildingModel building = PlayerModel.GetPlayer(playerId).GetBaseModel(baseId).GetBuildingById(buildingId) as BuildingModel;
            long mainBuildingId = PlayerModel.GetPlayer(playerId).GetBaseModel(baseId).GetBuildingByType(EntityType.MainBuilding).Id;
            long conveyorId = building.CurrProcessConveyor.Id;

            CommandData command = new CommandData(ServerCommand.FinishBuilding);
            command.SetLong("baseId", baseId);
            command.SetLong("buildingId", mainBuildingId);
            command.SetLong("slotId", conveyorId);

            int price = BaseLogic.BuildingConfig.GetInstantCompletionPrice(building.CurrProcessConveyor.RemainingTime);

            NetworkCommandsProcessor.SendToServer(command, delegate (CommandData responseData, CommandData requestData)
            {
                //provided error doesn't exist
                if (!NetworkCommandsProcessor.ShowErrorIfExists(responseData))
                {
                    // After the deduction the process is finished locally at once, instead of
                    // waiting for Update to see completion. If the shown base has a view for this
                    // building, that view is notified as well.
                    PlayerModel.GetPlayer(playerId).SubtractFromEntitiesCount(EntityType.Deuterium, price);
                    FinishCurrProcess(building);
                    ConstructionLineController.OnBuildingModificationConveyorRemoved(building.Id, building.BaseId, playerId);
                    if(BaseView2.ShownBaseAsteroidModel != null)
                    {
                        Building buildingView = BaseView2.ShownBaseAsteroidModel.GetBuildingView(building.Id);
                        if(buildingView != null)
                        {
                            buildingView.OnProcessFinishedForDeuterium();
                        }
                    }
                }
                if (onResponse != null)
                    onResponse(responseData, requestData);
            });
        }

        /// <summary>
        /// When conveyorId is the building's own process conveyor, the request is sent to the main
        /// building, the same way building conveyors are addressed elsewhere. Any other conveyorId
        /// is sent against buildingId as given. The conveyor captured here is the one paused or
        /// resumed with the server's 'servt' offset. A successful response when no conveyor was
        /// captured throws.
        /// </summary>
        public static void SendPauseResumeConveyor(long conveyorId, long buildingId, long baseId, long playerId, bool resume, NetworkCommands.SendToServerResponseDelegate onResponse = null)
        {
            BuildingModel building = PlayerModel.GetPlayer(playerId).GetBaseModel(baseId).GetBuildingById(buildingId) as BuildingModel;

            ConveyorModel conveyor = building.CurrProcessConveyor as ConveyorModel;
            if (conveyor != null && conveyor.Id == conveyorId)
            {
                //equivalence between building conveyor and its building
                buildingId = PlayerModel.GetPlayer(playerId).GetBaseModel(baseId).GetBuildingByType(EntityType.MainBuilding).Id;
            }

            CommandData command = new CommandData(ServerCommand.PauseResumeConveyor);
            command.SetLong("baseId", baseId);
            command.SetLong("buildingId", buildingId);

            command.SetLong("slotId", conveyorId);
            command.SetBool("hasToWork", resume);

            NetworkCommandsProcessor.SendToServer(command, delegate (CommandData responseData, CommandData requestData)
            {
                //provided error doesn't exist
                if (!NetworkCommandsProcessor.ShowErrorIfExists(responseData))
                {
                    long fullCycleTimeOffset = responseData.GetLong("servt");
                    if (conveyor != null)
                    {
                        if (resume)
                        {
                            conveyor.ManualUnPause(fullCycleTimeOffset);

                        }
                        else
                        {
                            conveyor.ManualPause(fullCycleTimeOffset);
                        }
                    }
                    else
                        throw new UnityEngine.UnityException("Pause/resume building modification conveyor can't find its target conveyor");
                }
                if (onResponse != null)
                    onResponse(responseData, requestData);
            });
        }

        /// <summary>
        /// mainBuildingId is the main building when the building has a process conveyor, and the
        /// building itself otherwise. conveyorId is sent as given and is not compared with the
        /// local conveyor's id. On success the construction line is told the conveyor is gone.
        /// </summary>
        public static void SendCancelConveyor(long conveyorId, long buildingId, long baseId, long playerId, NetworkCommands.SendToServerResponseDelegate onResponse = null)
        {
            BaseModel2 baseModel = PlayerModel.GetPlayer(playerId).GetBaseModel(baseId) as BaseModel2;
            BuildingModel building = baseModel.GetBuildingById(buildingId) as BuildingModel;

            ConveyorModel conveyor = building.CurrProcessConveyor as ConveyorModel;
            long mainBuildingId;
            if (conveyor != null)   //building conveyor will be canceled
            {
                mainBuildingId = baseModel.GetBuildingByType(EntityType.MainBuilding).Id;
            }
            else //factory instance conveyor
            {
                mainBuildingId = buildingId;
            }


            CommandData command = new CommandData(ServerCommand.CancelConveyor);
            // The base id sent is the baseId argument.
            command.SetLong("baseId", baseId);
            command.SetLong("buildingId", mainBuildingId);
            command.SetLong("slotId", conveyorId);

            NetworkCommandsProcessor.SendToServer(command, delegate (CommandData responseData, CommandData requestData)
            {
                //provided error doesn't exist
                if (!NetworkCommandsProcessor.ShowErrorIfExists(responseData))
                {
                    if (conveyor != null)
                    {
                        // The process type is read when the response arrives. Cancelling
                        // construction removes the building from the base entirely, while the
                        // other processes return it to NORMAL and drop the conveyor. A conveyor on
                        // a NORMAL building throws.
                        switch (building.CurrentProcessType)
                        {
                            case Assets.Scripts.Datatypes.ProcessType.CONSTRUCTION:
                                baseModel.RemoveBuilding(building.Id);
                                break;
                            case Assets.Scripts.Datatypes.ProcessType.UPGRADE:
                            case Assets.Scripts.Datatypes.ProcessType.SALVAGE:
                            case Assets.Scripts.Datatypes.ProcessType.CHANGE_BRANCH:
                                building.CancelCurrProcess();
                                break;
                            default:
                                throw new UnityEngine.UnityException("Cancel conveyor error");
                        }
                        ConstructionLineController.OnBuildingModificationConveyorRemoved(building.Id, building.BaseId, playerId);
                    }
                    else
                        throw new UnityEngine.UnityException("cancel conveyor in factories not implemented");
                }
                if (onResponse != null)
                    onResponse(responseData, requestData);
            });
        }

        /// <summary>
        /// The building is removed locally only after the server confirms, and this method takes no
        /// caller callback.
        /// </summary>
        public static void SendDestroyBuilding(long buildingId, long baseId, long playerId)
        {
            CommandData command = new CommandData(ServerCommand.DestroyBuilding);
            command.SetLong("baseId", baseId);
            command.SetLong("buildingId", buildingId);

            NetworkCommandsProcessor.SendToServer(command, delegate (CommandData responseData, CommandData requestData)
            {
                //provided error doesn't exist
                if (!NetworkCommandsProcessor.ShowErrorIfExists(responseData))
                {
                    BaseModel2 baseModel = PlayerModel.GetPlayer(playerId).GetBaseModel(baseId) as BaseModel2;
                    baseModel.RemoveBuilding(buildingId);
                    ConstructionLineController.OnBuildingModificationConveyorRemoved(buildingId, baseId, playerId);
                }
            });
        }

        /// <summary>
        /// Works like SendUpgradeBuilding but calls StartSalvaging. The salvage conveyor comes from
        /// the response and is built with the current type and level, and its price is deducted on
        /// success. The payback is credited later, by FinishCurrProcess, when the conveyor
        /// completes.
        /// </summary>
        public static void SendSalvageBuilding(long buildingId, long baseId, long playerId)
        {
            CommandData command = new CommandData(ServerCommand.SalvageBuilding);
            command.SetLong("baseId", baseId);
            command.SetLong("buildingId", buildingId);

            NetworkCommandsProcessor.SendToServer(command, delegate (CommandData responseData, CommandData requestData)
            {
                //provided error doesn't exist
                if (!NetworkCommandsProcessor.ShowErrorIfExists(responseData))
                {
                    BaseModel2 baseModel = PlayerModel.GetPlayer(playerId).GetBaseModel(baseId) as BaseModel2;
                    CommandData conv = responseData.GetCommandData("conveyer");
                    BuildingModel targetBuilding = baseModel.GetBuildingById(buildingId) as BuildingModel;
                    int baseIndex = PlayerModel.GetPlayer(playerId).GetBaseModel(baseId).Index;
                    ConveyorModel conveyor = ConveyorModelDeserializer.GetBuildingConveyorFromMainBuildingConveyors(conv, buildingId, baseId,
                                                                                                        baseIndex, playerId, targetBuilding.BuildingType, targetBuilding.Level);

                    targetBuilding.StartSalvaging(conveyor);
                    ConstructionLineController.OnBuildingModificationConveyorStarted(buildingId, baseId, playerId);

                    EntityContainer price = targetBuilding.CurrProcessConveyor.Price;
                    price.SubtractFromPlayer(baseId, playerId);
                }
            });
        }
    }
}
