/*
 * Builds BaseModel2 instances from server CommandData in three forms. The first is a player's own
 * base with buildings, construction queue, movement, resources and spoil info. The second is a
 * diplomacy view of another player's base with only name, location and access level. The third is
 * an alien base holding one starbase plus robbed resources. Create first finds the starbase
 * record, because that record's "conveyer" block is searched for the queue entry of every
 * building; it then sorts queued buildings into front and back lists through AddOnPos.
 * GetMovementAndLocation is shared by Create and UpdateMovementAndLocation, which refreshes an
 * existing base in place.
 */
using System;
using System.Collections;
using System.Collections.Generic;

using Astrolords.Datatypes;

using UnityEngine;

using AstroLords.Base.Buildings;
using AstroLords.Base.Ships;
using AstroLords.Player;
using Assets.Scripts.Brains.Ai.Factions;
using AstroLords.Domain.Missions.Result;
using Assets.Scripts.AstroLords.Net;

namespace AstroLords.Base {
    internal static class BaseModelDeserializer {
        public static BaseModel2 Create(CommandData data, long playerId, long servt) {
            // The id is read from "id" when present, else from "baseId". The index defaults to 0
            // and the expiry to long.MaxValue when their keys are absent.
            int id = data.ContainsKey("id") ? data.GetInt("id") : data.GetInt("baseId");
            int index = data.ContainsKey("index") ? data.GetInt("index") : 0;
            string name = data.GetString("name");
            Assets.Scripts.Clean.Configuration.BasesConfig.BaseType type = (Assets.Scripts.Clean.Configuration.BasesConfig.BaseType)data.GetInt("type");
            long expTime = data.ContainsKey("expireAt") ? data.GetLong("expireAt") : long.MaxValue;

            Dictionary<long, BuildingModel> buildings = new Dictionary<long, BuildingModel> ();

            ArrayList buildingsDataArray = data.GetArray("buildings");

            // The starbase has to be found before the main loop, because its conveyor block is
            // passed for every building, including buildings listed ahead of it in the array.
            CommandData conveyerData = null;
            //at first find the starbase
            foreach (CommandData buildingData in buildingsDataArray) {
                if (buildingData.GetInt("buildingType") == (int)EntityType.Starbase) {
                    conveyerData = buildingData;
                    break;
                }
            }

            CommandData conveyer = conveyerData.GetCommandData("conveyer");

            long starbaseId = conveyerData.GetInt("id");

            // These are two queues indexed by conveyor slot. Buildings the conveyor reports as in
            // system go to the back list and the others to the front list, with -1 filling any
            // slot that has no building.
            List<long> constructionIdsFront = new List<long>();
            List<long> constructionIdsBack = new List<long>();


            foreach (CommandData buildingData in buildingsDataArray) {
                long buildingId = buildingData.GetLong("id");
                int buildingLevel = buildingData.GetInt("level");
                EntityType type_build = (EntityType)buildingData.GetInt("buildingType");

                bool inSystem = false;
                int index_place = 0;

                // This looks up the building's entry in the starbase conveyor. A non-null result
                // means the building is queued: index_place gives its slot and inSystem chooses
                // the list. Unqueued buildings still get a BuildingModel, with a null conveyor.
                ConveyorModel serverConveyor = ConveyorModelDeserializer.GetBuildingConveyorFromMainBuildingConveyors(conveyer, buildingId, id, index, playerId, type_build, buildingLevel, out inSystem, out index_place);

                if (serverConveyor != null) {
                    if (inSystem)
                        AddOnPos (constructionIdsBack, index_place, buildingId);
                    else
                        AddOnPos (constructionIdsFront, index_place, buildingId);
                }

                // A building that fails to parse is logged and left out, and parsing of the rest
                // of the base continues. Dictionary.Add throws if two buildings share an Id.
                BuildingModel buildingModel = BuildingModelDeserializer.Create(id, index, playerId, buildingData, serverConveyor, servt);

                if (buildingModel != null)
                    buildings.Add (buildingModel.Id, buildingModel);
                else
                    UnityEngine.Debug.Log ("Building cant be parsed");
            }


            MovementModel movement;
            OortLocationModel location;


            GetMovementAndLocation(data, out location, out movement);

            // Access level defaults to full control when "accessLevelId" is absent. Otherwise the
            // integer is cast straight to the enum.
            ObtainedAccessLevel accessLevel = ObtainedAccessLevel.FULL_CONTROLL;
            if (data.ContainsKey("accessLevelId")) {
                accessLevel = (ObtainedAccessLevel)data.GetInt("accessLevelId");
            }

            ConstructionLine constructionLine = new ConstructionLine(constructionIdsFront, constructionIdsBack, id, starbaseId, playerId);

            // robbedResources stays null when the server sends no "robbed" block, unlike
            // resources, which always get a container.
            AstroLords.Domain.EntityContainer robbedResources = null;
            if (data.ContainsKey("robbed")) {
                robbedResources = new AstroLords.Domain.EntityContainer (data.GetCommandData ("robbed"));
            }

            AstroLords.Domain.EntityContainer resources;
            if (data.ContainsKey("resources")) {
                resources = new AstroLords.Domain.EntityContainer (data.GetCommandData ("resources"));
            }
            else { // Resources should not be NULL because user interface and game code rely on that fact.
                resources = new AstroLords.Domain.EntityContainer (false);
            }

            // Without "spoilInfo" the dictionary stays empty and lastUpdateTime stays 0. With it,
            // every category in the configured spoiled list gets a key: the value under its
            // EntityCategoryToName name, or 0 when that name is missing.
            Dictionary<EntityCategory, float> spoilRewards = new Dictionary<EntityCategory, float>();
            long spoilLastUpdateTime = 0;
            if (data.ContainsKey("spoilInfo")) {
                var spoilInfo = data.GetCommandData("spoilInfo");
                spoilLastUpdateTime = spoilInfo.GetLong("lastUpdateTime");
                foreach (var cat in Assets.Scripts.Clean.Configuration.BasesConfig.Instance.GetSpoiledCategories()) {
                    var categoryName = Entity.EntityCategoryToName(cat);
                    if (spoilInfo.ContainsKey(categoryName)) {
                        spoilRewards.Add(cat, spoilInfo.GetFloat(categoryName));
                    }
                    else {
                        spoilRewards.Add(cat, 0f);
                    }
                }
            }
                

            // The literal false is the diplomacy-base flag, which CreateFromDiplomacy sets to
            // true.
            return new BaseModel2 (id,
                playerId,
                index,
                name,
                type,
                expTime,
                buildings,
                constructionLine,
                movement,
                location,
                accessLevel,
                servt,
                resources,
                robbedResources,
                false,
                spoilRewards,
                spoilLastUpdateTime
            );
        }


        /// <summary>
        /// Builds a read-only view of another player's base. It has no buildings, an empty queue,
        /// an empty movement, starbase id -1 and server time -1. Only id, optional name, optional
        /// access level and location come from the data. The caller supplies the index and the
        /// fallback access level.
        /// </summary>
        public static BaseModel2 CreateFromDiplomacy(CommandData data,  long playerId, 
            AstroLords.Domain.Missions.Result.ObtainedAccessLevel defaultAccessLevel , int baseInd) {
            
            long id         = data.GetLong("id");
            int index       = baseInd;
            
            Assets.Scripts.Clean.Configuration.BasesConfig.BaseType type       
                = Assets.Scripts.Clean.Configuration.BasesConfig.BaseType.MAIN_DEFAULT;
            Dictionary<long, BuildingModel> buildings       = new Dictionary<long, BuildingModel>();

            AstroLords.Domain.Missions.Result.ObtainedAccessLevel accessLevel = defaultAccessLevel;
            if (data.ContainsKey("accessLevelId")) {
                accessLevel = (AstroLords.Domain.Missions.Result.ObtainedAccessLevel)data.GetInt("accessLevelId");
            }

            List<long> constructionIdsFront = new List<long>();
            List<long> constructionIdsBack  = new List<long>();

            MovementModel movement = new MovementModel(null, 0, 0);
            ConstructionLine constructionLine = new ConstructionLine(
                constructionIdsFront, constructionIdsBack, id, -1, playerId
            );


            string name;
            if (data.ContainsKey("name")) {
                name = data.GetString("name");
            }
            else {
                name = "Unknown asteroid name";
            }

            // Location is read directly with GetCommandData, without the (0,0) fallback that
            // GetMovementAndLocation applies.
            OortLocationModel location = OortLocationModelDeserializer.Create(data.GetCommandData("location"));

            long expTime    = long.MaxValue;
            long servt      = -1;

            return new BaseModel2(id,
                    playerId,
                    index,
                    name,
                    type,
                    expTime,
                    buildings,
                    constructionLine,
                    movement,
                    location,
                    accessLevel,
                    servt,
                    new AstroLords.Domain.EntityContainer(false),   // resources are always empty for diplomacy base
                    null,                                           // RobbedResources
                    true,                                           // IsDiplomacyBase
                    null,                                           // SpoilRewards
                    0L                                              // SpoilLastUpdateTime
                    );
        }


        /// <summary>
        /// Builds an alien base for inspection from separate starbase and robbed-resource records.
        /// It has index -1, type ALIEN and no expiry, and inspectionTime goes where Create passes
        /// server time. Its only building is the starbase made by
        /// StarbaseModelDeserialier.CreateAlien, keyed by that model's Id.
        /// </summary>
        public static BaseModel2 CreateFromAlien(CommandData robbedResourcesData, CommandData starbaseData, string AIName,
            AstroLords.Domain.Missions.Result.ObtainedAccessLevel accessLevel, long AIPlayerId,
            long AIBaseId, long inspectionTime, IReadonlyOortLocationModel location) {

            int index       = -1;
            Assets.Scripts.Clean.Configuration.BasesConfig.BaseType type 
                = Assets.Scripts.Clean.Configuration.BasesConfig.BaseType.ALIEN; 

            long expTime    = long.MaxValue;

            Dictionary<long, BuildingModel> buildings = new Dictionary<long, BuildingModel>();

            List<long> constructionIdsFront = new List<long>();
            List<long> constructionIdsBack  = new List<long>();

            MovementModel movement = new MovementModel(null, 0, 0);
            string name = AIName;
            ConstructionLine constructionLine = new ConstructionLine(
                constructionIdsFront,
                constructionIdsBack,
                AIBaseId,
                -1,
                AIPlayerId
            );

            
            // Robbed resources may hold identifiable entities and are built with inUse false. The
            // base's own resources stay an empty container.
            AstroLords.Domain.EntityContainer robbedResources = new AstroLords.Domain.EntityContainer(
                robbedResourcesData, canContainIdentifyables:true, inUse:false
            );

            StarbaseModel starbaseModel = StarbaseModelDeserialier.CreateAlien(starbaseData, AIPlayerId, AIBaseId);
            buildings.Add(starbaseModel.Id, starbaseModel);


            // The read-only location is copied into a new OortLocationModel, so the base does not
            // share the caller's location object.
            OortLocationModel oortLocation = new OortLocationModel(location.Longitude, location.Latitude);
            return new BaseModel2(AIBaseId,
                    AIPlayerId,
                    index,
                    name,
                    type,
                    expTime,
                    buildings,
                    constructionLine,
                    movement,
                    oortLocation,
                    accessLevel,
                    inspectionTime,
                    new AstroLords.Domain.EntityContainer(false),   // resources are always empty for alien base
                    robbedResources,                                // because the base can be robbed
                    false,
                    null,                                           // SpoilRewards
                    0L                                              // SpoilLastUpdateTime
                    );
        }


        /// <summary>
        /// When "movementStorage" exists, movement and location are both taken from it, and
        /// location there is required. Otherwise movement data is null and location falls back to
        /// the top-level "location", then to (0,0) if that is also absent.
        /// </summary>
        private static void GetMovementAndLocation(CommandData data, out OortLocationModel location, out MovementModel movement) {
            CommandData movementStorageData = data.GetCommandDataOrNull("movementStorage");
            CommandData movementData =  ((movementStorageData != null) ? movementStorageData.GetCommandDataOrNull("movement") : null);

            movement = MovementModelDeserializer.Create (movementData);

            CommandData locationData = ((movementStorageData != null) ? movementStorageData.GetCommandData("location") : data.GetCommandDataOrNull("location"));
            if (locationData != null) {
                location = OortLocationModelDeserializer.Create(locationData);
            }
            else {
                location = new OortLocationModel(0.0f, 0.0f);
            }
        }


        /// <summary>
        /// Refreshes a base from new data. The coordinates are written into the base's existing
        /// OortLocationModel instead of replacing it, so the cast expects Location to be that
        /// concrete type. UpdateMovement receives the freshly parsed movement before Destroy is
        /// called on it.
        /// </summary>
        public static void UpdateMovementAndLocation(this BaseModel2 baseModel, CommandData baseData) {
            MovementModel movement;
            OortLocationModel location;

            GetMovementAndLocation(baseData, out location, out movement);

            var oldLocation = baseModel.Location as  OortLocationModel;
			oldLocation.SetLocation(location.Longitude, location.Latitude);
					
			baseModel.UpdateMovement(movement);

			movement.Destroy();
        }


        /// <summary>
        /// Writes val at slot ind, padding with -1 as needed. Example: list [5], ind 3, val 9 adds
        /// -1 twice, then 9, giving [5, -1, -1, 9]. With list [5], ind 0, the value is overwritten
        /// in place, giving [9].
        /// </summary>
        private static void AddOnPos (List<long> list, int ind, long val) {
            if (ind >= list.Count) {
                while (ind > list.Count) {
                    list.Add (-1L);
                }
                list.Add (val);
            }
            else {
                list[ind] = val;
            }
        }


        /// <summary>
        /// Parses a resource container and assigns it to the given base and player. The same flag
        /// controls both whether identifiable items are parsed and how they are assigned. Nothing
        /// is returned.
        /// </summary>
        public static void DeserializeResources(CommandData resourcesData, bool deserializeIdentifyables,
            long baseId, long playerId) {
            AstroLords.Domain.EntityContainer resources = new AstroLords.Domain.EntityContainer(resourcesData, deserializeIdentifyables, false);
            resources.SetToPlayer(baseId, playerId, deserializeIdentifyables);
        }


        public static void UpdateBaseFromCommandData(long id, CommandData data) {
            Debug.LogError("BaseModelDeserializer.UpdateBaseFromCommandData");
        }
    }
}
