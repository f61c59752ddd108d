/*
 * Builds a factory building model from a server building record. It reads the optional "conveyer"
 * section and asks ConveyorModelDeserializer for the factory's conveyors. It then constructs the
 * factory from them and destroys the intermediate conveyor list.
 */
using System.Collections.Generic;
using Astrolords.Datatypes;
using Assets.Scripts.Datatypes;
using BaseLogic;
using Assets.Scripts.Clean.Player;
using BaseLogic.BuildingsLogics;

namespace AstroLords.Base.Buildings
{
	static class ProducingBuildingModelDeserialier
	{
		public static FactoryBuildingModel Create(long id, long baseId, int baseInd, long playerId, EntityType type, HexCoo[] positions,
			int level, ProcessType processType, ConveyorModel buildingModificationConveyor, List<ConveyorModel> assignedConveyors)
		{
			return new FactoryBuildingModel(id, baseId, baseInd, playerId, type, positions, level, processType, buildingModificationConveyor, assignedConveyors);
		}

		public static FactoryBuildingModel Create(long id, long baseId, int baseInd, long playerId, EntityType type, HexCoo[] positions,
			int level, ProcessType processType, ConveyorModel processConveyor, CommandData buildingData)
		{
			CommandData conveyorsData = null;
			// The "conveyer" section is optional; when it is missing, null is passed on to
			// GetFactoryConveyors.
			if (buildingData.ContainsKey("conveyer"))
			{
				conveyorsData = buildingData.GetCommandData("conveyer");
			}

			List<ConveyorModel> factoryConveyors = ConveyorModelDeserializer.GetFactoryConveyors(conveyorsData,
				id, baseId, baseInd, playerId, type, level);
			// The positions, level and process conveyor pass through unchanged from the caller.
			FactoryBuildingModel factory = Create(id, baseId, baseInd, playerId, type, positions, level, processType, processConveyor, factoryConveyors);

			// factory model keeps copies of its assigned conveyors, so the originals can be destroyed
			foreach (var conv in factoryConveyors)
			{
				conv.Destroy();
			}

			return factory;
		}
	}
}
