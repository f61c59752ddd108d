using System.Collections.Generic;
using AstroLords.Base.Buildings;
using AstroLords.Buffs;
using AstroLords.Player;
using UnityEngine;

namespace AstroLords.Buildings.View
{
	/// <summary>
	/// What the main building of the shown base gives at one level: storage limits for minerals,
	/// minibots, microchips, shells and people, the energy it generates and the research points
	/// per hour.
	/// </summary>
	public class MainBuildingUpgradeLevelView : MonoBehaviour
	{
		[SerializeField] private UILabel _level;
		[SerializeField] private UILabel _minerals;
		[SerializeField] private UILabel _minibots;
		[SerializeField] private UILabel _microchips;
		[SerializeField] private UILabel _shells;
		[SerializeField] private UILabel _people;
		[SerializeField] private UILabel _energy;
		[SerializeField] private UILabel _science;

		public void InitLevel(int level)
		{
			int minerals, minibots, microchips, shells, people, energy, science;
			CalcMainBuildingParameters(level, out minerals, out minibots, out microchips, out shells, out people,
				out energy, out science);

			SetText(_level, level.ToString());
			SetText(_minerals, minerals.ToString());
			SetText(_minibots, minibots.ToString());
			SetText(_microchips, microchips.ToString());
			SetText(_shells, shells.ToString());
			SetText(_people, people.ToString());
			SetText(_energy, energy.ToString());
			SetText(_science, science.ToString());
		}

		private static void SetText(UILabel label, string text)
		{
			if (label != null)
				label.text = text;
		}

		/// <summary>
		/// Takes the shown base's present values (with every buff the player has) and swaps the
		/// buffs of the main building's current level for those of the given level, so the current
		/// level gives the values in force now.
		/// </summary>
		public static void CalcMainBuildingParameters(int level, out int minerals, out int minibots, out int microchips,
			out int shells, out int people, out int energy, out int science)
		{
			var shownBase = BaseView2.ShownBase;
			var mainBuilding = shownBase.MainBuilding;

			var levelBuffs = new List<Buff>();
			if (mainBuilding != null && level != mainBuilding.Level)
			{
				var config = BaseLogic.BuildingConfig.GetBuildingConfig(mainBuilding.BuildingType);
				foreach (var buffConfig in config.GetLevelConfig(level).GetBuffConfigsCopy())
					levelBuffs.Add(BuildingModel.SolveMacrosForBuilding(mainBuilding, buffConfig));
				foreach (var buffConfig in config.GetLevelConfig(mainBuilding.Level).GetBuffConfigsCopy())
				{
					var buff = BuildingModel.SolveMacrosForBuilding(mainBuilding, buffConfig);
					buff.Config.Negate();
					levelBuffs.Add(buff);
				}
			}

			minerals = BuffedValue(shownBase.GetStorageCapacityBuffClone(Entity.EntityTypeToCategory(EntityType.Minerals)), levelBuffs);
			minibots = BuffedValue(shownBase.GetStorageCapacityBuffClone(EntityCategory.Minibot), levelBuffs);
			microchips = BuffedValue(shownBase.GetStorageCapacityBuffClone(EntityCategory.Microchip), levelBuffs);
			shells = BuffedValue(shownBase.GetStorageCapacityBuffClone(EntityCategory.Shell), levelBuffs);
			people = BuffedValue(shownBase.GetStorageCapacityBuffClone(EntityCategory.People), levelBuffs);
			energy = BuffedValue(shownBase.EnergyGenerationBuffClone, levelBuffs);
			science = BuffedValue(shownBase.ScienceGenerationBuffClone, levelBuffs);
		}

		private static int BuffedValue(BuffableInt buffable, List<Buff> levelBuffs)
		{
			if (levelBuffs.Count > 0)
				buffable.AddCustomBuffs(levelBuffs);
			int result = buffable.Value;
			buffable.Destroy();
			return result;
		}
	}
}
