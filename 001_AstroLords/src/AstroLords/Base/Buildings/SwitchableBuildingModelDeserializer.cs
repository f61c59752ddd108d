/*
 * Builds a SwitchableBuildingModel either from explicit pause flags or by reading them from server
 * command data, where the "paused" key supplies the manual pause flag and "autoPaused" the
 * automatic one.
 */
namespace AstroLords.Base.Buildings
{
    using Astrolords.Datatypes;
    using Assets.Scripts.Datatypes;

    internal static class SwitchableBuildingModelDeserializer
    {
        public static BuildingModel Create(long id, long baseId, long playerId, EntityType type, HexCoo[] positions, int level, ProcessType processType, ConveyorModel processConveyor, bool manualPaused, bool autoPaused) => 
            new SwitchableBuildingModel(id, baseId, playerId, type, positions, level, processType, processConveyor, manualPaused, autoPaused);

        public static BuildingModel Create(long id, long baseId, long playerId, EntityType type, HexCoo[] positions, int level, ProcessType processType, ConveyorModel processConveyor, CommandData buildingData)
        {
            bool manualPaused = buildingData.GetBool("paused");
            bool autoPaused = buildingData.GetBool("autoPaused");
            return Create(id, baseId, playerId, type, positions, level, processType, processConveyor, manualPaused, autoPaused);
        }
    }
}
