/*
 * Fills the factory upgrade panel from one producing building. The level panel shows the current
 * and next level, and the buffs view gets the building and selected branch. Each of the three
 * conveyor upgrade views gets the building type, branch, current level and its own slot index: 0,
 * 1 or 2.
 */
using AstroLords.Base.Buildings;
using UnityEngine;

namespace AstroLords.Buildings.View
{
	public class FactoryBuildingUpgradeView : MonoBehaviour
	{
		[SerializeField]
		private LevelChangePanel _levelsPanel;

		[SerializeField]
		private BuildingBuffsUpgradeView _buffsUpgradeView;

		[SerializeField]
		private FactoryConveyorUpgradeView _conveyor1UpgradeView;

		[SerializeField]
		private FactoryConveyorUpgradeView _conveyor2UpgradeView;

		[SerializeField]
		private FactoryConveyorUpgradeView _conveyor3UpgradeView;

		public void Init(IReadonlyProducingBuildingModel building, EntityType selectedBranch)
		{
			this._levelsPanel.UpdateLevels(building.Level, building.Level + 1);
			this._buffsUpgradeView.Init(building, selectedBranch);
			this._conveyor1UpgradeView.Init(building.BuildingType, selectedBranch, building.Level, 0);
			this._conveyor2UpgradeView.Init(building.BuildingType, selectedBranch, building.Level, 1);
			this._conveyor3UpgradeView.Init(building.BuildingType, selectedBranch, building.Level, 2);
		}
	}
}
