/*
 * Shows five properties of a shell: damage, cooldown, energy, duration and HP. Show passes the
 * same shell, ids and custom buffs to each ShellPropertyView with a different ShellProperty. Each
 * view hides itself when its value is empty, and the grid is repositioned after a small delay.
 */
using AstroLords.Buffs;
using System.Collections.Generic;
using UnityEngine;

public class ShellPropertiesView : MonoBehaviour 
{
	[SerializeField] private ShellPropertyView _damageView;
	[SerializeField] private ShellPropertyView _cooldownView;
	[SerializeField] private ShellPropertyView _energyView;
	[SerializeField] private ShellPropertyView _durationView;
	[SerializeField] private ShellPropertyView _HPView;
	[SerializeField] private UIGrid _grid;
	
	
	public void Show(EntityType shell, long baseId, long lordOrStarbaseId, bool isStarbase, long playerId, List<AstroLords.Buffs.Buff> customBuffs)
	{
		_damageView.Show(shell, WeaponVisualizationConfig.ShellProperty.WEAPON_DAMAGE, baseId, lordOrStarbaseId, isStarbase, playerId, customBuffs);
		_cooldownView.Show(shell, WeaponVisualizationConfig.ShellProperty.COOLDOWN, baseId, lordOrStarbaseId, isStarbase, playerId, customBuffs);
		_energyView.Show(shell, WeaponVisualizationConfig.ShellProperty.ENERGY, baseId, lordOrStarbaseId, isStarbase, playerId, customBuffs);
		_durationView.Show(shell, WeaponVisualizationConfig.ShellProperty.DURATION, baseId, lordOrStarbaseId, isStarbase, playerId, customBuffs);
		_HPView.Show(shell, WeaponVisualizationConfig.ShellProperty.HP, baseId, lordOrStarbaseId, isStarbase, playerId, customBuffs);

		// Called after all five views have set their visibility.
		MonoBehaviourInstance.RepositionAfterSmallDelay(_grid);
	}
}
