/*
 * Turns a building record from the server into a building model and picks the model class from the
 * building's config. It reads id, type, level and process type, then parses the hex positions
 * according to the config's position type. It then hands off to the switchable, producing or
 * starbase deserializer, or builds a plain BuildingModel. The checks run in a fixed order: a type
 * flagged both switchable and production is built as switchable.
 */
using Astrolords.Datatypes;
using Assets.Scripts.Datatypes;
using BaseLogic;
using Assets.Scripts.Clean.Player;
using BaseLogic.BuildingsLogics;

namespace AstroLords.Base.Buildings
{
	static class BuildingModelDeserializer
	{
		public static BuildingModel Create(long id, long baseId, long playerId, EntityType type, HexCoo[] positions,
			int level, ProcessType processType, ConveyorModel buildingModificationConveyor)
		{
			return new BuildingModel(id, baseId, playerId, type, positions, level, processType, buildingModificationConveyor);
		}

		public static BuildingModel Create(long baseId, int baseInd, long playerId, CommandData buildingData, ConveyorModel buildingModificationConveyor, long serverTime)
		{
			var id = buildingData.GetInt("id");
			var buildingType = (EntityType) buildingData.GetInt("buildingType");
			var level = buildingData.GetInt("level");
			var processType = (ProcessType) buildingData.GetInt("processType");
			// While the building is under construction the model level is one below the received
			// level, so a received level of 3 becomes 2.
			if (processType == ProcessType.CONSTRUCTION)
			{
				level--;
			}
			// Building position
			var positions = DeserializeBuildingPosition(buildingType, buildingData);

			if (BuildingConfig.GetBuildingConfig(buildingType).IsSwitchableBuilding)
			{
				return SwitchableBuildingModelDeserializer.Create(id, baseId, playerId, buildingType, positions, level,
					processType, buildingModificationConveyor, buildingData);
			}

            // MainBuilding is kept out of the factory path even when its config marks it as
            // production, so it falls through to the starbase check or the plain model.
            if (BuildingConfig.GetBuildingConfig(buildingType).IsProductionBuilding && buildingType != EntityType.MainBuilding)
			{
				return ProducingBuildingModelDeserialier.Create(id, baseId, baseInd, playerId, buildingType, positions, level,
					processType, buildingModificationConveyor, buildingData);
			}

            if (StarbaseModel.IsStarbase(buildingType))
            {
                // The starbase path receives no positions but does receive the server time.
                return StarbaseModelDeserialier.Create(id, baseId, baseInd, playerId, buildingType, level,
                    processType, buildingModificationConveyor, buildingData, serverTime);
            }
			return Create(id, baseId, playerId, buildingType, positions, level, processType, buildingModificationConveyor);
		}

		private static HexCoo[] DeserializeBuildingPosition(EntityType buildingType, CommandData data)
		{
			// Returns null when the record has no "position" key, and also when the position type
			// matches none of the three cases.
			if (!data.ContainsKey("position"))
			{
				return null;
			}
			var posData = data.GetCommandData("position");
			var buildingConfig = Assets.Scripts.Clean.Configuration.BasesConfig.Instance.GetBuildingConfig(buildingType);

			switch(buildingConfig.PositionType)
			{
				case BuildingPositionType.SingleHex:
					var coord = GetHexCoo(posData.GetCommandData("first"));
					return new[] { coord };
				case BuildingPositionType.TripleHex:
					return new[] 
					{
						GetHexCoo(posData.GetCommandData("first")),
						GetHexCoo(posData.GetCommandData("second")),
						GetHexCoo(posData.GetCommandData("third"))
					};
				case BuildingPositionType.SevenHex:
					// Index 0 holds the "seventh" entry and "first" moves to the last slot, so the
					// array order differs from the key order.
					return new[]
					{
						GetHexCoo(posData.GetCommandData("seventh")), //main hex
						GetHexCoo(posData.GetCommandData("second")),
						GetHexCoo(posData.GetCommandData("third")),
						GetHexCoo(posData.GetCommandData("fourth")),
						GetHexCoo(posData.GetCommandData("fifth")),
						GetHexCoo(posData.GetCommandData("sixth")),
						GetHexCoo(posData.GetCommandData("first"))
					};
			}
			return null;
		}

		private static HexCoo GetHexCoo(CommandData data)
		{
			// Each hex is read from a "line" and a "position" integer.
			return new HexCoo(data.GetInt("line"), data.GetInt("position"));
		}
	}
}
