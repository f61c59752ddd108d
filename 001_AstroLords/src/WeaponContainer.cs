/*
 * Holds counts per weapon type, built from a player's command data or from an entity container.
 * The command-data constructor fills shots and used ammo for each key of "shootsByType", with 0 as
 * the default for either. The entity-container constructor keeps only shell entities and leaves
 * UsedAmmo null.
 */
using System.Collections.Generic;
using AstroLords.Domain;
using Astrolords.Datatypes;

public class WeaponContainer
{
	private Dictionary<EntityType, int> _weapons;
	private Dictionary<EntityType, int> _usedAmmo;

	public WeaponContainer(CommandData playerData)
	{
		_weapons = new Dictionary<EntityType, int>();
		_usedAmmo = new Dictionary<EntityType, int>();

		CommandData shootsByType = playerData.GetCommandData("shootsByType");
		Dictionary<string, object> weapons = shootsByType.GetCopyOfDictonary();
		CommandData usedWeapons = playerData.GetCommandData("usedWeapons");
		foreach (string key in weapons.Keys)
		{
			EntityType et = Entity.NameToEntityType(key);
			int shootsNum = shootsByType.GetInt(key, 0);
			int usedNum = usedWeapons.GetInt(key, 0);

			// Add throws if two keys map to the same entity type.
			_weapons.Add(et, shootsNum);
			_usedAmmo.Add(et, usedNum);
		}
	}
	
	public WeaponContainer(EntityContainer entityContainer)
	{
		_weapons = new Dictionary<EntityType, int>();
		foreach (EntityType type in entityContainer.Quantities.Keys)
		{
			if (Entity.EntityTypeToCategory(type) == EntityCategory.Shell)
			{
				_weapons.Add(type, entityContainer.Quantities[type]);
			}
		}
	}

	public Dictionary<EntityType, int> Weapons
	{
		get { return _weapons; }
	}

	public Dictionary<EntityType, int> UsedAmmo
	{
		get { return _usedAmmo; }
	}
}
