/*
 * Previews main building stats for a given level config on the shown base. TangleToLevelConfig
 * clones the base's storage-capacity buffs for five resource categories and its energy and science
 * generation buffs, and switches each clone to custom buffs only. It feeds the clones the level's
 * buff configs resolved for the main building, writes each clone's Value to its label and then
 * destroys the clones. The enable and disable hooks reset the rename flag, and enabling also caps
 * the name input length.
 */
using UnityEngine;
using System.Collections.Generic;

using AstroLords.Buffs;
using AstroLords.UI;
using Assets.Scripts.Clean.Configuration;

public class MainBuildingPanel : MonoBehaviour
{
	[SerializeField] private UILabel _labelEnergyProduction;
	[SerializeField] private UILabel _labelScienceProduction;

	[SerializeField] private UILabel _labelStoragePeople;
	[SerializeField] private UILabel _labelStorageCrystals;
	[SerializeField] private UILabel _labelStorageMinibots;
	[SerializeField] private UILabel _labelStorageMicrochips;
	[SerializeField] private UILabel _labelStorageShells;

	[SerializeField] private UILabel _asteroidNameLabel;
	[SerializeField] private UIInput _asteroidInput;

	private bool wasRename = false;

	public void TangleToLevelConfig( BaseLogic.BuildingLevelConfig inLevelConfig ) {
		var mainBuilding = AstroLords.Player.BaseView2.ShownBase.GetBuildingByType( EntityType.MainBuilding );
		var crystalCapacity = AstroLords.Player.BaseView2.ShownBase.GetStorageCapacityBuffClone( EntityCategory.Resource );
		var minibotCapacity = AstroLords.Player.BaseView2.ShownBase.GetStorageCapacityBuffClone( EntityCategory.Minibot );
		var microchipCapacity = AstroLords.Player.BaseView2.ShownBase.GetStorageCapacityBuffClone( EntityCategory.Microchip );
		var shellCapacity = AstroLords.Player.BaseView2.ShownBase.GetStorageCapacityBuffClone( EntityCategory.Shell );
		var peopleCapacity = AstroLords.Player.BaseView2.ShownBase.GetStorageCapacityBuffClone( EntityCategory.People );
		var energyProduction = AstroLords.Player.BaseView2.ShownBase.EnergyGenerationBuffClone;
		var scienceProduction = AstroLords.Player.BaseView2.ShownBase.ScienceGenerationBuffClone;

		crystalCapacity.SetUseOnlyCustomBuffs( true );
		minibotCapacity.SetUseOnlyCustomBuffs( true );
		microchipCapacity.SetUseOnlyCustomBuffs( true );
		shellCapacity.SetUseOnlyCustomBuffs( true );
		peopleCapacity.SetUseOnlyCustomBuffs( true );
		energyProduction.SetUseOnlyCustomBuffs( true );
		scienceProduction.SetUseOnlyCustomBuffs( true );

		var customBuffs = new List<Buff>();
		// The level's buff configs have their macros resolved against the current main building,
		// giving one Buff per config.
		foreach( var buffConfig in inLevelConfig.GetBuffConfigsCopy() ) {
			customBuffs.Add( AstroLords.Base.Buildings.BuildingModel.SolveMacrosForBuilding( mainBuilding, buffConfig ) );
		}

		// The same list is added to all seven clones, and each clone computes its own Value from
		// it.
		crystalCapacity.AddCustomBuffs( customBuffs );
		minibotCapacity.AddCustomBuffs( customBuffs  );
		microchipCapacity.AddCustomBuffs( customBuffs );
		shellCapacity.AddCustomBuffs( customBuffs );
		peopleCapacity.AddCustomBuffs( customBuffs );
		energyProduction.AddCustomBuffs( customBuffs );
		scienceProduction.AddCustomBuffs( customBuffs );
		
		// The values must be read before the clones are destroyed below.
		_labelStorageCrystals.text = crystalCapacity.Value.ToString();
		_labelStorageMinibots.text = minibotCapacity.Value.ToString();
		_labelStorageMicrochips.text = microchipCapacity.Value.ToString();
		_labelStorageShells.text = shellCapacity.Value.ToString();
		_labelStoragePeople.text = peopleCapacity.Value.ToString();
		_labelEnergyProduction.text = energyProduction.Value.ToString();
		_labelScienceProduction.text = scienceProduction.Value.ToString();

		UpdateAsteroidName();

		// Destroy clones
		crystalCapacity.Destroy();
		minibotCapacity.Destroy();
		microchipCapacity.Destroy();
		shellCapacity.Destroy();
		peopleCapacity.Destroy();
		energyProduction.Destroy();
		scienceProduction.Destroy();
	}

	void OnEnable() {
		wasRename = false;
		if( _asteroidInput != null) {
			// The input's character limit follows the configured maximum base name length each
			// time the panel is enabled.
			_asteroidInput.maxChars = BasesConfig.Instance.MaxNameLength;
		}
	}

	private void OnDisable() {
		wasRename = false;
	}

	public void UpdateAsteroidName() {
		// Without a name label the call does nothing. Otherwise it copies the shown base's current
		// name.
		if( _asteroidNameLabel != null ) {
			_asteroidNameLabel.text = AstroLords.Player.BaseView2.ShownBase.Name;
		}
	}
}
