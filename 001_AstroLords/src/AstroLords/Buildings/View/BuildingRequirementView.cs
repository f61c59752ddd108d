namespace AstroLords.Buildings.View
{
	/// <summary>
	/// The line that names the building (and level) a process needs on the base; red while no
	/// building of that type has the level. A type of None means there is nothing to require.
	/// </summary>
	public class BuildingRequirementView : RequirementView
	{
		public void UpdateBuildingRequirement(EntityType buildingType, int level, long baseId)
		{
			if (buildingType == EntityType.None)
			{
				UpdateRequirement(string.Empty, true, false);
				return;
			}

			UpdateRequirement(BuildingModificationView.GetBuildRequiredBuildingText(buildingType, level),
				BuildingModificationView.GetBuildingRequirementFulfilled(buildingType, level, baseId), true);
		}
	}
}
