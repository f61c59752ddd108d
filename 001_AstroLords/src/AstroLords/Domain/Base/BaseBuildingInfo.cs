/*
 * Snapshot of one base building's id, level, type and pause flags. It is filled either from server
 * CommandData or by copying the live building from the player's base model. PlayerId and BaseId
 * stay -1 when they are not supplied or when a constructor returns early.
 */
using Astrolords.Datatypes;
using AstroLords.Base;
using AstroLords.Player;

namespace AstroLords.Domain.Base
{

    public class BaseBuildingInfo
    {
        
		public readonly long id;
		public EntityType type;
		public virtual int Level { get; protected set; }

        public readonly bool isAutoPaused;
        public readonly bool isManualPaused;

        public readonly long PlayerId = -1;
		public readonly long BaseId = -1;

        public BaseBuildingInfo(CommandData data) : this(data, -1, -1) {}
		public BaseBuildingInfo(CommandData data, long baseId, long playerId) {
			// With null data every field keeps its default: id and Level are 0, both ids are -1
			// and both pause flags are false.
			if(data == null) return;

			PlayerId = playerId;
			BaseId = baseId;

			id = data.GetInt("id");
			Level = data.GetInt("level");
			type = EnumUtils.parse<EntityType>(data.GetInt("buildingType"));
		    isAutoPaused = data.GetBool("autoPaused");
            isManualPaused = data.GetBool("paused");

		}

        public BaseBuildingInfo(long buildingId, long baseId, long playerId)
        {
            // Any id of -1 leaves the snapshot at its defaults instead of looking the building up.
            if (buildingId == -1 || baseId == -1 || playerId == -1)
            {
                return;
            }

            this.PlayerId = playerId;
            this.BaseId = baseId;

            var currentBuilding = PlayerModel.GetPlayer(playerId).GetBaseModel(baseId).GetBuildingById(buildingId);

            id = buildingId;
            Level = currentBuilding.Level;
            type = currentBuilding.BuildingType;

            // Only buildings implementing IAutoPausable carry pause flags; any other building
            // counts as not paused.
            var autoPausable = currentBuilding as IAutoPausable;
            if (autoPausable != null)
            {
                isAutoPaused = autoPausable.AutoPaused;
                isManualPaused = autoPausable.ManualPaused;
            }
            else
            {
                isAutoPaused = false;
                isManualPaused = false;
            }
        }
	}
}
