using UnityEngine;

namespace AstroLords.Buildings.View
{
	/// <summary>
	/// The main building part of the upgrade popup: what the building gives at its present level
	/// and at the next one (hidden at the last level).
	/// </summary>
	public class MainBuildingUpgradeView : MonoBehaviour
	{
		[SerializeField] private MainBuildingUpgradeLevelView _currentLevel;
		[SerializeField] private MainBuildingUpgradeLevelView _nextLevel;

		public void Init(int level)
		{
			if (_currentLevel != null)
				_currentLevel.InitLevel(level);

			if (_nextLevel == null)
				return;

			var config = BaseLogic.BuildingConfig.GetBuildingConfig(EntityType.MainBuilding);
			bool hasNextLevel = config != null && level < config.MaxLevel;
			_nextLevel.gameObject.SetActive(hasNextLevel);
			if (hasNextLevel)
				_nextLevel.InitLevel(level + 1);
		}
	}
}
