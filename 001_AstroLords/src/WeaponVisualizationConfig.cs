/*
 * Turns weapon configuration values into text for players. A localized description template has
 * each {PROPERTY} placeholder replaced by a colored number, and a popup can show the formula and
 * the buffable inputs behind one number. For each requested property, GetWeaponProperty builds
 * BuffableFloat objects from the shell's WeaponConfigInfo and from a predicate describing the
 * player's lord or starbase. It combines their values with a formula specific to the shell and
 * returns the text, the formula and the buffables it used. Buffables that are not in the returned
 * map are destroyed before returning; the public string overload destroys the rest, while the
 * popup path hands them to BuffablePopup.Show. The constructor separately loads string parameter
 * tables from command data and publishes itself through a static Instance.
 */
using System.Collections.Generic;
using System;
using System.Text;
using UnityEngine;
using AstroLords.Buffs;
using AstroLords.Base;
using AstroLords.Player;
using AstroLords.Domain;
using Astrolords.Datatypes;

/// <summary>
/// Config object built from command data. The static helpers below do not read its instance fields;
/// they work from WeaponConfigInfo and the player model instead.
/// </summary>
public class WeaponVisualizationConfig : BaseDataConfigInfo
{
	/// <summary>
	/// Points at the most recently constructed instance; each new construction overwrites it.
	/// </summary>
	public static WeaponVisualizationConfig Instance;
	/// <summary>
	/// Maps a parameter name to its string value, filled from the "any" section of the command
	/// data.
	/// </summary>
	private Dictionary<string, string> _keysPerParams = null;
	/// <summary>
	/// Per-weapon parameter tables from the "specific" section, keyed by the EntityType parsed from
	/// each section key.
	/// </summary>
	private Dictionary<EntityType, Dictionary<string, string>> _keysPerParamsPerWeapon = null;

	/// <summary>
	/// Instance is assigned before any parsing, so it already points here even if parsing throws
	/// part way. Every value is kept as a string. If two section keys resolve to the same
	/// EntityType, Dictionary.Add throws.
	/// </summary>
	public WeaponVisualizationConfig(CommandData data) : base(data)
	{
		Instance													= this;
		DeserializeParams(data.GetCommandData("any"), out _keysPerParams);

		CommandData specificWeaponsData = data.GetCommandData("specific");

		_keysPerParamsPerWeapon = new Dictionary<EntityType, Dictionary<string, string>>();
		foreach (string weaponClassName in specificWeaponsData.GetKeys())
		{
			// Section keys are weapon class names; converting them with Entity.NameToEntityType
			// lets the table be keyed by the enum.
			EntityType weaponModelType = Entity.NameToEntityType(weaponClassName);

			Dictionary<string, string> currWeaponParams;
			DeserializeParams(specificWeaponsData.GetCommandData(weaponClassName), out currWeaponParams);

			_keysPerParamsPerWeapon.Add(weaponModelType, currWeaponParams);
		}
	}

	/// <summary>
	/// Copies every key of the section into a fresh dictionary as a string, so an empty section
	/// yields an empty dictionary. The out parameter always receives a new instance, replacing
	/// whatever the caller's variable held.
	/// </summary>
	private void DeserializeParams(CommandData commandData, out Dictionary<string, string> currParams)
	{
		currParams = new Dictionary<string, string>();
		foreach (string paramName in commandData.GetKeys())
		{
			currParams.Add(paramName, commandData.GetString(paramName));
		}
	}

	/// <summary>
	/// Builds the filter that decides which buffs apply to a weapon buffable: base, lord id, lord
	/// type, ship type, the weapon's sector and category, and the shell type itself. For a
	/// starbase, the lord type is the starbase building type (None when the base is not found) and
	/// the ship type is STARBASE. Otherwise both come from the lord and stay Unknown and NONE when
	/// the player or lord is not found.
	/// </summary>
	private static PredicatesCollection GetWeaponBuffablePredicate(long playerId, long baseId, long lordId, bool isStarbase, EntityType shell)
	{
		PlayerModel player = PlayerModel.GetPlayer(playerId);
		
		EntityType lordType = EntityType.Unknown;
		
		ShipType shipType = ShipType.NONE;

		WeaponConfigInfo weaponConfig = WeaponConfigInfo.GetWeaponConfig(shell);
		if (weaponConfig == null)
		{
			Debug.LogError("Weapon config not found for " + shell);
		}

		if (isStarbase)
		{
			IReadonlyBaseModel baseModel = PlayerModel.GetPlayer(playerId).GetBaseModel(baseId);

			if (baseModel != null)
			{
				lordType = baseModel.Starbase.BuildingType;
			}
			else
			{
				lordType = EntityType.None;
			}

			shipType = ShipType.STARBASE;
		}
		else
		{
			LordInfo lord = null;
			if (player != null)
			{
				lord = player.GetGeneralById(lordId, true);
			}
			// A lord stationed at a base replaces the caller's baseId with that base's id, so the
			// predicate uses the lord's base rather than the id passed in.
			if (lord != null && lord.position.Type == BaseLordLocation.LordsPositionType.BASE)
			{
				baseId = lord.position.BaseId;
			}

			if (lord != null)
			{
				lordType = lord.type;
			}

			if (lord != null)
			{
				shipType = lord.ship.shipType;
			}
		}
		
		return new PredicatesCollection()
				.AddBaseId(baseId)
				.AddLordId(lordId)
				.AddLordType(lordType)
				.AddShipType(shipType)
				.AddWeaponSectorIndex(weaponConfig.sector)
				.AddWeaponCategory(weaponConfig.category)
				.AddWeaponType(shell);
	}

	/// <summary>
	/// Creates a BuffableFloat for one weapon property. The starting value is the shell's
	/// configured value, or 1 when the shell has no config or lacks the property, so a missing
	/// multiplier is neutral in the products below. The buff name comes from GetBuffableName and
	/// the predicate from GetWeaponBuffablePredicate. Each call returns a new object;
	/// GetWeaponProperty keeps track of each one and either destroys it or hands it on.
	/// </summary>
	private static BuffableFloat GetWeaponsBuffable(WeaponConfigProperty propertyFromConfig, long playerId, 
													long baseId, long lordId, bool isStarbase, EntityType shell,
													List<Buff> customBuffs)
	{
		string buffableName = GetBuffableName(propertyFromConfig);

		float init;
		WeaponConfigInfo weaponConfig = WeaponConfigInfo.GetWeaponConfig(shell);
		if (weaponConfig != null && weaponConfig.ContainsProperty(propertyFromConfig))
		{
			init = weaponConfig.GetFloatProperty(propertyFromConfig);
		}
		else
		{
			init = 1;
		}
		
		PredicatesCollection buffablePredicate = GetWeaponBuffablePredicate(playerId, baseId, lordId, isStarbase, shell);
		BuffableFloat bf = new BuffableFloat(init, buffableName, playerId, buffablePredicate);
		
		// A non-null list, even an empty one, switches the buffable to use only these buffs. A
		// null list leaves the buffable in its default mode.
		if (customBuffs != null)
		{
			bf.SetUseOnlyCustomBuffs(true);
			bf.AddCustomBuffs(customBuffs);
		}
		
		return bf;
	}

	/// <summary>
	/// Maps a config property to the upper-case buff name that BuffableFloat is created with, for
	/// example damageMin to "DAMAGE_MIN". asteroidDestructionPower maps to "ASTEROID_DESTRUCTION"
	/// without the last word. Any unlisted property logs an error and yields an empty name.
	/// </summary>
	private static string GetBuffableName(WeaponConfigProperty propertyFromConfig)
	{
		switch (propertyFromConfig)
		{
			case WeaponConfigProperty.velocity:
				return "VELOCITY";
			case WeaponConfigProperty.powerMultiply:
				return "POWER_MULTIPLY";
			case WeaponConfigProperty.energy:
				return "ENERGY";
			case WeaponConfigProperty.cooldown:
				return "COOLDOWN";
			case WeaponConfigProperty.radius:
				return "RADIUS";
			case WeaponConfigProperty.healRadius:
				return "HEAL_RADIUS";
			case WeaponConfigProperty.healPoints:
				return "HEAL_POINTS";
			case WeaponConfigProperty.angularVelocity:
				return "ANGULAR_VELOCITY";
			case WeaponConfigProperty.scanDelay:
				return "SCAN_DELAY";
			case WeaponConfigProperty.scanRadius:
				return "SCAN_RADIUS";
			case WeaponConfigProperty.scanSector:
				return "SCAN_SECTOR";
			case WeaponConfigProperty.ttl:
				return "TTL";
			case WeaponConfigProperty.reflectAngle:
				return "REFLECT_ANGLE";
			case WeaponConfigProperty.damageMax:
				return "DAMAGE_MAX";
			case WeaponConfigProperty.damageMin:
				return "DAMAGE_MIN";
			case WeaponConfigProperty.lengthSQ:
				return "LENGTH_SQ";
			case WeaponConfigProperty.factor:
				return "FACTOR";
			case WeaponConfigProperty.explodeVelocity:
				return "EXPLODE_VELOCITY";
			case WeaponConfigProperty.explodeRadius:
				return "EXPLODE_RADIUS";
			case WeaponConfigProperty.extensionDelay:
				return "EXTENSION_DELAY";
			case WeaponConfigProperty.additionalDestroyChance:
				return "ADDITIONAL_DESTROY_CHANCE";
			case WeaponConfigProperty.explosionDelay:
				return "EXPLOSION_DELAY";
			case WeaponConfigProperty.maxDistance:
				return "MAX_DISTANCE";
			case WeaponConfigProperty.luckyTime:
				return "LUCKY_TIME";
			case WeaponConfigProperty.effectDurationTime:
				return "EFFECT_DURATION_TIME";
			case WeaponConfigProperty.throwDistance:
				return "THROW_DISTANCE";
			case WeaponConfigProperty.deployedRadius:
				return "DEPLOYED_RADIUS";
			case WeaponConfigProperty.damageFactor:
				return "DAMAGE_FACTOR";
			case WeaponConfigProperty.bulletFactor:
				return "BULLET_FACTOR";
			case WeaponConfigProperty.opened:
				return "OPENED";
			case WeaponConfigProperty.accuracy:
				return "ACCURACY";
			case WeaponConfigProperty.distance:
				return "DISTANCE";
			case WeaponConfigProperty.maxCount:
				return "MAX_COUNT";
			case WeaponConfigProperty.minCount:
				return "MIN_COUNT";
			case WeaponConfigProperty.healthFactor:
				return "HEALTH_FACTOR";
			case WeaponConfigProperty.shieldFactor:
				return "SHIELD_FACTOR";
			case WeaponConfigProperty.asteroidDestructionPower:
				return "ASTEROID_DESTRUCTION";
		}

		Debug.LogError("WeaponVisualizationConfig.GetBuffableName cant find buffable name for " + propertyFromConfig.ToString());
		return string.Empty;
	}

	/// <summary>
	/// Wraps the replacement in color tags built from paramColor and substitutes every occurrence.
	/// For example, "{COOLDOWN}" with value "2.5" becomes "[E2E525]2.5[-]".
	/// </summary>
	private static string ReplaceWithColor(string source, string replacedSource, string replacedDest)
	{
		replacedDest = string.Format("[{1}]{0}[-]", replacedDest, paramColor);
		return source.Replace(replacedSource, replacedDest);
	}

	/// <summary>
	/// Reads an inline modifier from bracketed text. The source is split on '[' and ']' into at
	/// most 100 pieces, and the first piece that contains param together with '*' or '+' decides
	/// the result. Example: source "Hit [damageMin * 3]", param "damageMin" and initValue 10 give
	/// the piece "damageMin*3" once spaces are removed, so the result is 30; with "+ 3" it would be
	/// 13. With no such piece, initValue is returned unchanged.
	/// </summary>
	private static float GetModifiedValue(float initValue, string source, string param)
	{
		float result = initValue;
		if (source.Contains(param))
		{
			char[] charsToRemove = new char[] { '[', ']' };
			string[] strings = source.Split(charsToRemove, 100);
			foreach (string str in strings)
			{
				if (str.Contains(param))
				{
					string scoreString = str.Replace(" ", string.Empty);
					if (scoreString.Contains("*"))
					{
						// multiply
						int index = scoreString.IndexOf("*") + 1; // just cut '*'
						string score = scoreString.Substring(index);
						// Convert.ToInt32 accepts only whole numbers, so a suffix such as "1.5"
						// throws FormatException. '*' is tested before '+', so a piece containing
						// both is treated as a multiplication.
						int scoreInt = Convert.ToInt32(score);
						result = initValue * scoreInt;
						break;
					}
					else if (scoreString.Contains("+"))
					{
						// addition
						int index = scoreString.IndexOf("+") + 1; // just cut '+'
						string score = scoreString.Substring(index);
						int scoreInt = Convert.ToInt32(score);
						result = initValue + scoreInt;
						break;
					}
				}
			}
		}

		return result;
	}

	/// <summary>
	/// Removes an inline modifier and leaves only the parameter name: "Hit [damageMin*3]" with
	/// param "damageMin" becomes "Hit damageMin". The piece is reused exactly as split, spaces
	/// included, so it matches the bracketed text. If the first piece containing param was outside
	/// brackets, Replace finds nothing and the source comes back unchanged.
	/// </summary>
	private static string ClearStringFromValue(string source, string param)
	{
		if (source.Contains(param))
		{
			char[] charsToRemove = new char[] { '[', ']' };
			string[] strings = source.Split(charsToRemove, 100);
			foreach (string str in strings)
			{
				if (str.Contains(param))
				{
					source = source.Replace("[" + str + "]", param);
					break;
				}
			}
		}

		return source;
	}

	/// <summary>
	/// Properties a description can show. GetSubstitute turns each name into a "{NAME}"
	/// placeholder, and GetWeaponProperty builds the title key "SHELL_PROPERTY_{NAME}_TITLE" from
	/// it. Renaming a member therefore changes both the placeholder and the localization key it
	/// matches.
	/// </summary>
	public enum ShellProperty
	{
		WEAPON_DAMAGE = 0,
		COOLDOWN,
		ENERGY,
		NUKE_WAVES_COUNT,
		NUKE_RADIUS,
		MINE_RADIUS,
		HP,
		MINE_COUNT,
		DELAY,
		HEALED_AMOUNT,
		DURATION,
		SHIELD_FACTOR,
		HEALTH_FACTOR,
		DISTANCE,
		SPEED,
		SHOTS_COUNT,
		DIVISIONS_COUNT,
		CRI_DESTORYED_CONSTRUCTIONS_COUNT,
		CRI_DETONATE_RADIUS,
		LENGTH,
		FLIGHT_DURATION,
		/// <summary>
		/// Enum.GetValues returns COUNT like any other value, so GetWeaponDescription also looks
		/// for a "{COUNT}" placeholder.
		/// </summary>
		COUNT
	}

	/// <summary>
	/// The escaped braces produce "{NAME}", for example COOLDOWN gives "{COOLDOWN}".
	/// </summary>
	private static string GetSubstitute(ShellProperty type)
	{
		return string.Format("{{{0}}}", type.ToString());
	}

	/// <summary>
	/// Returns only the display string. Every buffable that the computation kept for its formula is
	/// destroyed at once, since the string no longer needs them, and the title and formula outputs
	/// are discarded.
	/// </summary>
	public static string GetWeaponProperty(EntityType shell, ShellProperty property, long baseId, long lordOrStarbaseId, bool isStarbase, long playerId, List<Buff> customBuffs)
	{
		string propertyValue;
		string propertyTitle;
		string propertyFormula;
		Dictionary<BuffableNumber, string> buffablesInFormula;
		GetWeaponProperty(shell, property, baseId, lordOrStarbaseId, isStarbase, playerId, customBuffs, out propertyValue, out propertyTitle, out propertyFormula, out buffablesInFormula);

		foreach (var buffable in buffablesInFormula.Keys)
		{
			buffable.Destroy();
		}

		return propertyValue;
	}

	/// <summary>
	/// Computes the same property but keeps its buffables alive. It passes the title, the formula
	/// text and the map from buffable to localized name to BuffablePopup.Show; this method does not
	/// destroy them.
	/// </summary>
	public static void ShowPropertyBuffablesPopup(EntityType shell, ShellProperty property, long baseId, long lordOrStarbaseId, bool isStarbase, long playerId, List<Buff> customBuffs)
	{
		string propertyValue;
		string propertyTitle;
		string propertyFormula;
		Dictionary<BuffableNumber, string> buffablesInFormula;
		GetWeaponProperty(shell, property, baseId, lordOrStarbaseId, isStarbase, playerId, customBuffs, out propertyValue, out propertyTitle, out propertyFormula, out buffablesInFormula);

		BuffablePopup.Show(propertyTitle, propertyFormula, buffablesInFormula, true);
	}

	/// <summary>
	/// The localization key uses the enum member name as written, for example damageMin gives
	/// "SHELL_PROPERTY_BUFFABLE_damageMin_TITLE".
	/// </summary>
	private static string GetBuffableLocalizedName(WeaponConfigProperty buffableName)
	{
		return AstroLordsLocalization.getValue(string.Format("SHELL_PROPERTY_BUFFABLE_{0}_TITLE", buffableName.ToString()));
	}

	/// <summary>
	/// Destroys each given buffable that is not a key of buffablesInFormula and skips nulls.
	/// Buffables that are keys survive for the caller, which is how each branch below hands on the
	/// ones it lists while releasing the rest.
	/// </summary>
	private static void DestroyBuffablesNotInOutParams(Dictionary<BuffableNumber, string> buffablesInFormula, params BuffableNumber[] buffables)
	{
		foreach (var buffable in buffables)
		{
			if (buffable == null)
			{
				continue;
			}

			if (!buffablesInFormula.ContainsKey(buffable))
			{
				buffable.Destroy();
			}
		}
	}

	/// <summary>
	/// Central calculation. Outputs start as an empty value and formula, a localized title and an
	/// empty map, and a shell without WeaponConfigInfo returns right there with no buffables
	/// created. Otherwise four shared buffables are created first, and every later return passes
	/// them to DestroyBuffablesNotInOutParams, so only those added to buffablesInFormula outlive
	/// the call. COOLDOWN and ENERGY are answered for any shell before the shell-specific branches,
	/// which are then matched in order. A shell and property pair that no branch handles leaves the
	/// value empty.
	/// </summary>
	private static void GetWeaponProperty(EntityType shell, ShellProperty property, long baseId, long lordOrStarbaseId,
	                                      bool isStarbase, long playerId, List<Buff> customBuffs, out string propertyValue, out string propertyTitle, out string propertyFormula, out Dictionary<BuffableNumber, string> buffablesInFormula)
	{
		propertyValue = string.Empty;
		propertyTitle = AstroLordsLocalization.getValue(string.Format("SHELL_PROPERTY_{0}_TITLE", property.ToString()));
		propertyFormula = string.Empty;
		buffablesInFormula = new Dictionary<BuffableNumber, string>();

		WeaponConfigInfo weaponConfig = WeaponConfigInfo.GetWeaponConfig(shell);

		if (weaponConfig == null)
		{
			return;
		}

		string shellClassName = Entity.EntityTypeToName(shell);

		// These four are created for every property, even when the chosen branch does not use
		// them, which is why every exit below has to release them.
		BuffableFloat damageFactor		= GetWeaponsBuffable(WeaponConfigProperty.damageFactor, playerId, baseId, lordOrStarbaseId, isStarbase, shell, customBuffs);
		BuffableFloat bulletFactor		= GetWeaponsBuffable(WeaponConfigProperty.bulletFactor, playerId, baseId, lordOrStarbaseId, isStarbase, shell, customBuffs);
		BuffableFloat rawFactor			= GetWeaponsBuffable(WeaponConfigProperty.factor, playerId, baseId, lordOrStarbaseId, isStarbase, shell, customBuffs);
		BuffableFloat effectDurationTime= GetWeaponsBuffable(WeaponConfigProperty.effectDurationTime, playerId, baseId, lordOrStarbaseId, isStarbase, shell, customBuffs);

		// For some weapons damageFactor buffable works in a way that first of all we need to reduce buffable value to 1
		// Then apply factor buffable (so the result value will be calculated on factor buffable value itself) and then
		// add damageFactor buffable to the result.
		// For example for shell = SourceTrap (HighDensityBeam) we have next parameters at the level of shell itself:
		// factor = 0.152475, damageFactor = 4
		// So result value should be 0.152475 * (4 - 1) + 1 = 1.457425
		float damageMultiplyFactor;
		// Another trace: damageFactor 3 and factor 0.5 give (3 - 1) * 0.5 + 1 = 2. A damageFactor
		// of 1 or less, such as 0.8, is used as it is and factor is ignored. The result feeds the
		// unlimited shells' durations, DeathRay length, and the Immobilizer and BlackHole
		// durations.
		if (damageFactor.Value > 1)
		{
			damageMultiplyFactor = (damageFactor.Value - 1) * rawFactor.Value + 1;
		}
		else
		{
			damageMultiplyFactor = damageFactor.Value;
		}

		// For these shells, each bound of the damage range is scaled by damageFactor and rounded:
		// min 40, max 60 and damageFactor 2 give "80-120" with formula "40*2 - 60*2". This block
		// does not return. It falls through the later checks to the final cleanup, which keeps
		// damageMin, damageMax and damageFactor because they are in the map.
		if (property == ShellProperty.WEAPON_DAMAGE)
		{
			switch (shell)
			{
				case EntityType.MomentalLaser:
				case EntityType.MineField:
				case EntityType.WormLaser:
				case EntityType.Bomber:
				case EntityType.Fighter:
				case EntityType.MegaNuke:
				case EntityType.Nuke:
				case EntityType.Healer:
				case EntityType.HighDensityBeam:
				case EntityType.Maddog:
				case EntityType.Missile:
				case EntityType.HomingMissile:
				case EntityType.DeathRay:
				case EntityType.BlinkLaser:
				case EntityType.PenetrateWormShell:
				case EntityType.MachieneGunLaserShell:
				case EntityType.HealthLaser:
				case EntityType.Gush:
				case EntityType.Hell:
				case EntityType.Hedgehog:
				case EntityType.Dragon:
				case EntityType.Bazooka:
				case EntityType.SuperBazooka:
				{
					BuffableFloat damageMin = GetWeaponsBuffable(WeaponConfigProperty.damageMin, playerId, baseId, lordOrStarbaseId, isStarbase, shell, customBuffs);
					BuffableFloat damageMax = GetWeaponsBuffable(WeaponConfigProperty.damageMax, playerId, baseId, lordOrStarbaseId, isStarbase, shell, customBuffs);

					propertyValue = string.Format("{0}-{1}", Mathf.RoundToInt(damageMin.Value * damageFactor.Value), Mathf.RoundToInt(damageMax.Value * damageFactor.Value));
					propertyFormula = string.Format("{0}*{2} - {1}*{2}", Mathf.RoundToInt(damageMin.Value), Mathf.RoundToInt(damageMax.Value), Mathf.RoundToInt(damageFactor.Value));

					buffablesInFormula.Add(damageMin, GetBuffableLocalizedName(WeaponConfigProperty.damageMin));
					buffablesInFormula.Add(damageMax, GetBuffableLocalizedName(WeaponConfigProperty.damageMax));
					buffablesInFormula.Add(damageFactor, GetBuffableLocalizedName(WeaponConfigProperty.damageFactor));
					break;
				}
			}
		}

		if (property == ShellProperty.COOLDOWN)
		{
			BuffableFloat cooldown = GetWeaponsBuffable(WeaponConfigProperty.cooldown, playerId, baseId, lordOrStarbaseId, isStarbase, shell, customBuffs);
			// Cooldown is configured in milliseconds, so 2500 shows as "2.5". "0.##" drops
			// trailing zeros, so 3000 shows as "3". No formula text is set.
			propertyValue = (cooldown.Value / 1000f).ToString("0.##");

			buffablesInFormula.Add(cooldown, GetBuffableLocalizedName(WeaponConfigProperty.cooldown));
			DestroyBuffablesNotInOutParams(buffablesInFormula, damageFactor, bulletFactor, rawFactor, effectDurationTime);
			
			return;
		}

		if (property == ShellProperty.ENERGY)
		{
			BuffableFloat energy = GetWeaponsBuffable(WeaponConfigProperty.energy, playerId, baseId, lordOrStarbaseId, isStarbase, shell, customBuffs);
			// The buffed energy is shown with up to two decimals and no formula; this branch
			// serves every shell that has a config.
			propertyValue = energy.Value.ToString("0.##");

			buffablesInFormula.Add(energy, GetBuffableLocalizedName(WeaponConfigProperty.energy));
			DestroyBuffablesNotInOutParams(buffablesInFormula, damageFactor, bulletFactor, rawFactor, effectDurationTime);
			
			return;
		}

		// Damage for MomentalHealer is its healPoints scaled by damageFactor: healPoints 120 with
		// damageFactor 2 shows "240" with formula "120*2".
		if (shell == EntityType.MomentalHealer && property == ShellProperty.WEAPON_DAMAGE)
		{
			BuffableFloat healPoints = GetWeaponsBuffable(WeaponConfigProperty.healPoints, playerId, baseId, lordOrStarbaseId, isStarbase, shell, customBuffs);
			
			propertyValue = Mathf.RoundToInt(healPoints.Value * damageFactor.Value).ToString();
			propertyFormula = string.Format("{0}*{1}", Mathf.RoundToInt(healPoints.Value), Mathf.RoundToInt(damageFactor.Value));

			buffablesInFormula.Add(healPoints, GetBuffableLocalizedName(WeaponConfigProperty.healPoints));
			buffablesInFormula.Add(damageFactor, GetBuffableLocalizedName(WeaponConfigProperty.damageFactor));
			DestroyBuffablesNotInOutParams(buffablesInFormula, damageFactor, bulletFactor, rawFactor, effectDurationTime);
			
			return;
		}

		if (shell == EntityType.MegaNuke || shell == EntityType.Nuke)
		{
			// Nuke and MegaNuke read the same three explosion values for both properties. The wave
			// count is floor(radius / (delay * velocity)), for example 300 / (2 * 50) = 3, and the
			// formula text is written inside square brackets.
			if (property == ShellProperty.NUKE_WAVES_COUNT || property == ShellProperty.NUKE_RADIUS)
			{
				BuffableFloat explodeRadius		= GetWeaponsBuffable(WeaponConfigProperty.explodeRadius, playerId, baseId, lordOrStarbaseId, isStarbase, shell, customBuffs);
				BuffableFloat explosionDelay	= GetWeaponsBuffable(WeaponConfigProperty.explosionDelay, playerId, baseId, lordOrStarbaseId, isStarbase, shell, customBuffs);
				BuffableFloat explodeVelocity	= GetWeaponsBuffable(WeaponConfigProperty.explodeVelocity, playerId, baseId, lordOrStarbaseId, isStarbase, shell, customBuffs);

				if (property == ShellProperty.NUKE_WAVES_COUNT)
				{
					int nukesCountInt = Mathf.FloorToInt(explodeRadius.Value / (explosionDelay.Value * explodeVelocity.Value));
					propertyValue = nukesCountInt.ToString();
					propertyFormula = string.Format("[{0}/({1}*{2})]", explodeRadius.Value.ToString("0.##"), explosionDelay.Value.ToString("0.##"), explodeVelocity.Value.ToString("0.##"));

					buffablesInFormula.Add(explodeRadius,	GetBuffableLocalizedName(WeaponConfigProperty.explodeRadius));
					buffablesInFormula.Add(explosionDelay,	GetBuffableLocalizedName(WeaponConfigProperty.explosionDelay));
					buffablesInFormula.Add(explodeVelocity,	GetBuffableLocalizedName(WeaponConfigProperty.explodeVelocity));
					DestroyBuffablesNotInOutParams(buffablesInFormula, damageFactor, bulletFactor, rawFactor, effectDurationTime);

					return;
				}

				// The radius text comes from explodeRadius.ToString() and no formula is set.
				// explosionDelay and explodeVelocity are passed in for destruction because only
				// the radius stays in the map.
				propertyValue = explodeRadius.ToString();
				buffablesInFormula.Add(explodeRadius, GetBuffableLocalizedName(WeaponConfigProperty.explodeRadius));
				DestroyBuffablesNotInOutParams(buffablesInFormula, damageFactor, bulletFactor, rawFactor, effectDurationTime, explosionDelay, explodeVelocity);
				
				return;
			}
		}

		// CenterNuke damage is the plain min-max range with no damageFactor scaling. Its wave
		// count is the constant 2 and keeps no buffables.
		if (shell == EntityType.CenterNuke)
		{
			if (property == ShellProperty.WEAPON_DAMAGE)
			{
				BuffableFloat damageMin	= GetWeaponsBuffable(WeaponConfigProperty.damageMin, playerId, baseId, lordOrStarbaseId, isStarbase, shell, customBuffs);
				BuffableFloat damageMax	= GetWeaponsBuffable(WeaponConfigProperty.damageMax, playerId, baseId, lordOrStarbaseId, isStarbase, shell, customBuffs);

				propertyValue	= string.Format("{0}-{1}",	Mathf.RoundToInt(damageMin.Value), Mathf.RoundToInt(damageMax.Value));
				propertyFormula	= string.Format("{0} - {1}",	Mathf.RoundToInt(damageMin.Value), Mathf.RoundToInt(damageMax.Value));

				buffablesInFormula.Add(damageMin,	GetBuffableLocalizedName(WeaponConfigProperty.damageMin));
				buffablesInFormula.Add(damageMax,	GetBuffableLocalizedName(WeaponConfigProperty.damageMax));
				DestroyBuffablesNotInOutParams(buffablesInFormula, damageFactor, bulletFactor, rawFactor, effectDurationTime);

				return;
			}
			
			if (property == ShellProperty.NUKE_WAVES_COUNT)
			{
				int nukesCountInt = 2;
				propertyValue = nukesCountInt.ToString();
				DestroyBuffablesNotInOutParams(buffablesInFormula, damageFactor, bulletFactor, rawFactor, effectDurationTime);

				return;
			}

			if (property == ShellProperty.NUKE_RADIUS)
			{
				BuffableFloat explosionDelay = GetWeaponsBuffable(WeaponConfigProperty.explosionDelay, playerId, baseId, lordOrStarbaseId, isStarbase, shell, customBuffs);
				BuffableFloat explodeVelocity = GetWeaponsBuffable(WeaponConfigProperty.explodeVelocity, playerId, baseId, lordOrStarbaseId, isStarbase, shell, customBuffs);

				// The radius is delay * velocity * bulletFactor * factor * 2, rounded. For
				// example, 2 * 50 * 1 * 1 * 2 = 200.
				int resRaius = Mathf.RoundToInt(explosionDelay.Value * explodeVelocity.Value * bulletFactor.Value * rawFactor.Value * 2);
				propertyValue = resRaius.ToString();
				propertyFormula = string.Format("{0:0.##}*{1:0.##}*{2:0.##}*{3:0.##}*2", explosionDelay.Value, explodeVelocity.Value, bulletFactor.Value, rawFactor.Value);

				buffablesInFormula.Add(explosionDelay, GetBuffableLocalizedName(WeaponConfigProperty.explosionDelay));
				buffablesInFormula.Add(explodeVelocity, GetBuffableLocalizedName(WeaponConfigProperty.explodeVelocity));
				buffablesInFormula.Add(bulletFactor, GetBuffableLocalizedName(WeaponConfigProperty.bulletFactor));
				buffablesInFormula.Add(rawFactor, GetBuffableLocalizedName(WeaponConfigProperty.factor));
				DestroyBuffablesNotInOutParams(buffablesInFormula, damageFactor, bulletFactor, rawFactor, effectDurationTime);

				return;
			}
		}

		// Mine radius: deployedRadius 100, damageFactor 1.5 and factor 0.8 give round(120) = 120.
		// Mine count scales both bounds by damageFactor, so bounds 4 and 6 with factor 1.5 give
		// "6-9".
		if (shell == EntityType.MineField)
		{
			if (property == ShellProperty.MINE_RADIUS)
			{
				BuffableFloat deployedRadius	= GetWeaponsBuffable(WeaponConfigProperty.deployedRadius, playerId, baseId, lordOrStarbaseId, isStarbase, shell, customBuffs);

				int radius = Mathf.RoundToInt(deployedRadius.Value * damageFactor.Value * rawFactor.Value);
				propertyValue	= radius.ToString();
				propertyFormula	= string.Format("{0:0.##}*{1:0.##}*{2:0.##}", deployedRadius.Value, damageFactor.Value, rawFactor.Value);

				buffablesInFormula.Add(deployedRadius,	GetBuffableLocalizedName(WeaponConfigProperty.deployedRadius));
				buffablesInFormula.Add(damageFactor,	GetBuffableLocalizedName(WeaponConfigProperty.damageFactor));
				buffablesInFormula.Add(rawFactor,		GetBuffableLocalizedName(WeaponConfigProperty.factor));
				DestroyBuffablesNotInOutParams(buffablesInFormula, damageFactor, bulletFactor, rawFactor, effectDurationTime);

				return;
			}

			if (property == ShellProperty.MINE_COUNT)
			{
				BuffableFloat minCount	= GetWeaponsBuffable(WeaponConfigProperty.minCount, playerId, baseId, lordOrStarbaseId, isStarbase, shell, customBuffs);
				BuffableFloat maxCount	= GetWeaponsBuffable(WeaponConfigProperty.maxCount, playerId, baseId, lordOrStarbaseId, isStarbase, shell, customBuffs);

				propertyValue	= string.Format("{0}-{1}",		Mathf.RoundToInt(minCount.Value * damageFactor.Value), Mathf.RoundToInt(maxCount.Value * damageFactor.Value));
				propertyFormula	= string.Format("{0:0.##}*{2:0.##} - {1:0.##}*{2:0.##}", minCount.Value, maxCount.Value, damageFactor.Value);

				buffablesInFormula.Add(minCount, GetBuffableLocalizedName(WeaponConfigProperty.minCount));
				buffablesInFormula.Add(maxCount, GetBuffableLocalizedName(WeaponConfigProperty.maxCount));
				buffablesInFormula.Add(damageFactor, GetBuffableLocalizedName(WeaponConfigProperty.damageFactor));
				DestroyBuffablesNotInOutParams(buffablesInFormula, damageFactor, bulletFactor, rawFactor, effectDurationTime);

				return;
			}
		}

		// Barrier HP is the buffed healPoints printed with default float formatting, so a
		// fractional value keeps all its digits rather than being rounded to two places.
		if (shell == EntityType.Barrier && property == ShellProperty.HP)
		{
			BuffableFloat healPoints	= GetWeaponsBuffable(WeaponConfigProperty.healPoints, playerId, baseId, lordOrStarbaseId, isStarbase, shell, customBuffs);

			propertyValue = healPoints.Value.ToString();

			buffablesInFormula.Add(healPoints, GetBuffableLocalizedName(WeaponConfigProperty.healPoints));
			DestroyBuffablesNotInOutParams(buffablesInFormula, damageFactor, bulletFactor, rawFactor, effectDurationTime);

			return;
		}

		// HP for each drone shell is read the same way as Barrier HP, from that shell's own
		// healPoints.
		if (shell == EntityType.CrazyDroneShell ||
			shell == EntityType.WormLaserDroneShell || 
			shell == EntityType.MomentalLaserDroneShell || 
			shell == EntityType.HealthDamageLaserDroneShell ||
			shell == EntityType.HealingShieldDroneShell ||
			shell == EntityType.DamageShieldDroneShell ||
			shell == EntityType.HealingDroneShell)
		{
			if (property == ShellProperty.HP)
			{
				BuffableFloat healPoints	= GetWeaponsBuffable(WeaponConfigProperty.healPoints, playerId, baseId, lordOrStarbaseId, isStarbase, shell, customBuffs);

				propertyValue = healPoints.Value.ToString();

				buffablesInFormula.Add(healPoints, GetBuffableLocalizedName(WeaponConfigProperty.healPoints));
				DestroyBuffablesNotInOutParams(buffablesInFormula, damageFactor, bulletFactor, rawFactor, effectDurationTime);

				return;
			}
		}

		if (shell == EntityType.WormLaserDroneShell ||
			shell == EntityType.MomentalLaserDroneShell ||
			shell == EntityType.HealthDamageLaserDroneShell)
		{
			// Drone damage is read from the config of the weapon type mapped from each drone shell
			// (WormLaser, MomentalLaser or HealthLaser). The base and lord ids are passed as -1
			// instead of the caller's, and the range is shown unscaled as "min - max" with spaces.
			if (property == ShellProperty.WEAPON_DAMAGE)
			{
				EntityType weaponType = EntityType.None;

				switch (shell)
				{
					case EntityType.WormLaserDroneShell:
						weaponType = EntityType.WormLaser;
						break;
					case EntityType.MomentalLaserDroneShell:
						weaponType = EntityType.MomentalLaser;
						break;
					case EntityType.HealthDamageLaserDroneShell:
						weaponType = EntityType.HealthLaser;
						break;
				}

				BuffableFloat damageMin = GetWeaponsBuffable(WeaponConfigProperty.damageMin, playerId, /* custom */-1, /* custom */-1, isStarbase, weaponType, customBuffs);
				BuffableFloat damageMax = GetWeaponsBuffable(WeaponConfigProperty.damageMax, playerId, /* custom */-1, /* custom */-1, isStarbase, weaponType, customBuffs);

				propertyValue = string.Format("{0} - {1}", Mathf.RoundToInt(damageMin.Value), Mathf.RoundToInt(damageMax.Value));

				buffablesInFormula.Add(damageMin, GetBuffableLocalizedName(WeaponConfigProperty.damageMin));
				buffablesInFormula.Add(damageMax, GetBuffableLocalizedName(WeaponConfigProperty.damageMax));
				DestroyBuffablesNotInOutParams(buffablesInFormula, damageFactor, bulletFactor, rawFactor, effectDurationTime);

				return;
			}
		}

		if (shell == EntityType.WormLaserDroneShell      ||
		    shell == EntityType.MomentalLaserDroneShell  ||
		    shell == EntityType.HealthDamageLaserDroneShell)
		{
			if (property == ShellProperty.DELAY)
			{
				// All three drone shells read their cooldown from the WormLaser config, with
				// milliseconds converted to seconds as in the generic COOLDOWN branch.
				BuffableFloat cooldown = GetWeaponsBuffable(WeaponConfigProperty.cooldown, playerId, baseId, lordOrStarbaseId, isStarbase, EntityType.WormLaser, customBuffs);
				propertyValue = (cooldown.Value / 1000f).ToString("0.##");

				buffablesInFormula.Add(cooldown, GetBuffableLocalizedName(WeaponConfigProperty.cooldown));
				DestroyBuffablesNotInOutParams(buffablesInFormula, damageFactor, bulletFactor, rawFactor, effectDurationTime);

				return;
			}
		}
		
		// HealingShieldDroneShell shows a fixed delay of "1", and DamageShieldDroneShell shows a
		// fixed "10" for damage and "1" for delay. No buffables are kept for these values.
		if (shell == EntityType.HealingShieldDroneShell)
		{
			if (property == ShellProperty.DELAY)
			{
				// ..:NOTE:.. this WR doesn't use DELAY parameter
				float cooldown = 1f;
				propertyValue = cooldown.ToString("0.##");

				DestroyBuffablesNotInOutParams(buffablesInFormula, damageFactor, bulletFactor, rawFactor, effectDurationTime);

				return;
			}
		}

		if (shell == EntityType.DamageShieldDroneShell)
		{
			if (property == ShellProperty.WEAPON_DAMAGE)
			{
				// ..:NOTE:.. these WR don't support WEAPON_DAMAGE and DELAY parameters
				int cooldown = 10;
				propertyValue = cooldown.ToString();

				DestroyBuffablesNotInOutParams(buffablesInFormula, damageFactor, bulletFactor, rawFactor, effectDurationTime);

				return;
			}
			
			if (property == ShellProperty.DELAY)
			{
				// ..:NOTE:.. these WR don't support WEAPON_DAMAGE and DELAY parameters
				float cooldown = 1f;
				propertyValue = cooldown.ToString();

				DestroyBuffablesNotInOutParams(buffablesInFormula, damageFactor, bulletFactor, rawFactor, effectDurationTime);

				return;
			}
		}

		// HEALED_AMOUNT
		if (shell == EntityType.HealingDroneShell)
		{
			if (property == ShellProperty.HEALED_AMOUNT)
			{
				// Both bounds come from MomentalLaser's damageMin and damageMax with base and lord
				// ids of -1, shown unscaled and labelled with the localized names of the damage
				// properties.
				BuffableFloat healedAmountMin = GetWeaponsBuffable(WeaponConfigProperty.damageMin, playerId, /* custom */-1, /* custom */-1, isStarbase, EntityType.MomentalLaser, customBuffs);
				BuffableFloat healedAmountMax = GetWeaponsBuffable(WeaponConfigProperty.damageMax, playerId, /* custom */-1, /* custom */-1, isStarbase, EntityType.MomentalLaser, customBuffs);

				// Healing WR works with MomentalLaser WC config parameters by server calculation
				// DAMAGE_MAX and DAMAGE_MIN parameters acts like HEAL POINTS for this WR
				propertyValue = string.Format("{0} - {1}", Mathf.RoundToInt(healedAmountMin.Value), Mathf.RoundToInt(healedAmountMax.Value));

				buffablesInFormula.Add(healedAmountMin, GetBuffableLocalizedName(WeaponConfigProperty.damageMin));
				buffablesInFormula.Add(healedAmountMax, GetBuffableLocalizedName(WeaponConfigProperty.damageMax));
				DestroyBuffablesNotInOutParams(buffablesInFormula, damageFactor, bulletFactor, rawFactor, effectDurationTime);

				return;
			}

			if (property == ShellProperty.DELAY)
			{
				// Healing WR works with MomentalLaser WC config parameters by server calculation
				BuffableFloat cooldown = GetWeaponsBuffable(WeaponConfigProperty.cooldown, playerId, baseId, lordOrStarbaseId, isStarbase, EntityType.MomentalLaser, customBuffs);
				// The cooldown likewise comes from MomentalLaser, but with the caller's base and
				// lord ids.
				propertyValue = (cooldown.Value / 1000f).ToString("0.##");

				buffablesInFormula.Add(cooldown, GetBuffableLocalizedName(WeaponConfigProperty.cooldown));
				DestroyBuffablesNotInOutParams(buffablesInFormula, damageFactor, bulletFactor, rawFactor, effectDurationTime);

				return;
			}
		}

		// DURATION
		if (shell == EntityType.UnlimitedEnergyShell ||
			shell == EntityType.UnlimitedHealthShell ||
			shell == EntityType.InvisibilityWeapon)
		{
			// Duration is effectDurationTime in milliseconds times damageMultiplyFactor: 5000 ms
			// with damageFactor 3 and factor 0.5 gives 5 * 2 = "10". Only the duration buffable is
			// kept in the map, so the factors it used are not listed in the popup.
			if (property == ShellProperty.DURATION)
			{
				BuffableFloat duration = GetWeaponsBuffable(WeaponConfigProperty.effectDurationTime, playerId, baseId, lordOrStarbaseId, isStarbase, shell, customBuffs);
				propertyValue = (duration.Value / 1000f * damageMultiplyFactor).ToString("0.##");
				propertyFormula = string.Format("{0:0.##}/1000*{1:0.##}", duration.Value, damageMultiplyFactor);

				buffablesInFormula.Add(duration, GetBuffableLocalizedName(WeaponConfigProperty.effectDurationTime));
				DestroyBuffablesNotInOutParams(buffablesInFormula, damageFactor, bulletFactor, rawFactor, effectDurationTime);
				return;
			}

			// Health and shield factors are fractions shown as rounded percentages, so 0.35
			// becomes "35%".
			if (property == ShellProperty.HEALTH_FACTOR)
			{
				BuffableFloat healthFactor = GetWeaponsBuffable(WeaponConfigProperty.healthFactor, playerId, baseId, lordOrStarbaseId, isStarbase, shell, customBuffs);
				propertyValue = Mathf.RoundToInt((healthFactor.Value * 100)).ToString() + "%";

				buffablesInFormula.Add(healthFactor, GetBuffableLocalizedName(WeaponConfigProperty.healthFactor));
				DestroyBuffablesNotInOutParams(buffablesInFormula, damageFactor, bulletFactor, rawFactor, effectDurationTime);
				return;
			}

			if (property == ShellProperty.SHIELD_FACTOR)
			{
				BuffableFloat shieldFactor = GetWeaponsBuffable(WeaponConfigProperty.shieldFactor, playerId, baseId, lordOrStarbaseId, isStarbase, shell, customBuffs);
				propertyValue = Mathf.RoundToInt((shieldFactor.Value * 100)).ToString() + "%";

				buffablesInFormula.Add(shieldFactor, GetBuffableLocalizedName(WeaponConfigProperty.shieldFactor));
				DestroyBuffablesNotInOutParams(buffablesInFormula, damageFactor, bulletFactor, rawFactor, effectDurationTime);
				return;
			}
		}	

		// Unlike damageMultiplyFactor, a factor of 0 is treated as 1 and a damageFactor of 1 or
		// less collapses to 1. Example: factor 0 and damageFactor 3 give (3 - 1) * 1 + 1 = 3, so
		// 2000 ms shows "6". The formula prints seconds first, as "2*3".
		if (shell == EntityType.HighDensityBeam)
		{
			if (property == ShellProperty.DURATION)
			{
				float damageMultiplyFactor1 = rawFactor.Value;
				if (damageMultiplyFactor1 == 0)
				{
					damageMultiplyFactor1 = 1f;
				}
				float damageFactor1 = damageFactor.Value;
				if (damageFactor1 > 1)
				{
					damageFactor1 = (damageFactor1 - 1) * damageMultiplyFactor1 + 1;
				}
				else
				{
					damageFactor1 = 1;
				}
				BuffableFloat duration = GetWeaponsBuffable(WeaponConfigProperty.effectDurationTime, playerId, baseId, lordOrStarbaseId, isStarbase, shell, customBuffs);

				var dur = duration.Value * damageFactor1 / 1000f;
				propertyValue = dur.ToString("0.##");
				propertyFormula = string.Format("{0:0.##}*{1:0.##}", duration.Value / 1000f, damageFactor1);

				buffablesInFormula.Add(duration, GetBuffableLocalizedName(WeaponConfigProperty.effectDurationTime));
				DestroyBuffablesNotInOutParams(buffablesInFormula, damageFactor, bulletFactor, rawFactor, effectDurationTime);
				return;
			}
		}

		// Disspell scales duration by the raw damageFactor: 4000 ms with damageFactor 1.5 gives
		// "6" and formula "4*1.5".
		if (shell == EntityType.Disspell)
		{
			if (property == ShellProperty.DURATION)
			{
				BuffableFloat duration = GetWeaponsBuffable(WeaponConfigProperty.effectDurationTime, playerId, baseId, lordOrStarbaseId, isStarbase, shell, customBuffs);

				var dur = duration.Value * damageFactor.Value / 1000f;
				propertyValue = dur.ToString("0.##");
				propertyFormula = string.Format("{0:0.##}*{1:0.##}", duration.Value / 1000f, damageFactor.Value);

				buffablesInFormula.Add(duration, GetBuffableLocalizedName(WeaponConfigProperty.effectDurationTime));
				buffablesInFormula.Add(damageFactor, GetBuffableLocalizedName(WeaponConfigProperty.damageFactor));
				DestroyBuffablesNotInOutParams(buffablesInFormula, damageFactor, bulletFactor, rawFactor, effectDurationTime);
				return;
			}
		}

		// SPEED, DISTANCE
		if (shell == EntityType.Move)
		{
			// velocity is read before the property is checked because both SPEED and DISTANCE use
			// it. SPEED multiplies by 1000 and rounds, so 0.25 shows "250".
			BuffableFloat velocity = GetWeaponsBuffable(WeaponConfigProperty.velocity, playerId, baseId, lordOrStarbaseId, isStarbase, shell, customBuffs);

			if (property == ShellProperty.SPEED)
			{
				propertyValue = Mathf.RoundToInt((velocity.Value * 1000)).ToString();
				propertyFormula = string.Format("{0:0.##}*1000", velocity.Value);

				buffablesInFormula.Add(velocity, GetBuffableLocalizedName(WeaponConfigProperty.velocity));
				DestroyBuffablesNotInOutParams(buffablesInFormula, damageFactor, bulletFactor, rawFactor, effectDurationTime);
				return;
			}

			if (property == ShellProperty.DISTANCE)
			{
				// Distance is velocity * 1000 * powerMultiply * factor: 0.25 * 1000 * 2 * 1.5
				// gives "750".
				BuffableFloat powerMultiply = GetWeaponsBuffable(WeaponConfigProperty.powerMultiply, playerId, baseId, lordOrStarbaseId, isStarbase, shell, customBuffs);

				propertyValue = ((velocity.Value * 1000) * powerMultiply.Value * rawFactor.Value).ToString("0.##");
				propertyFormula = string.Format("{0:0.##}*1000*{1:0.##}*{2:0.##}", velocity.Value, powerMultiply.Value, rawFactor);

				buffablesInFormula.Add(velocity, GetBuffableLocalizedName(WeaponConfigProperty.velocity));
				buffablesInFormula.Add(powerMultiply, GetBuffableLocalizedName(WeaponConfigProperty.powerMultiply));
				buffablesInFormula.Add(rawFactor, GetBuffableLocalizedName(WeaponConfigProperty.factor));
				DestroyBuffablesNotInOutParams(buffablesInFormula, damageFactor, bulletFactor, rawFactor, effectDurationTime);
				return;
			}
		}

		if (shell == EntityType.MachieneGunLaserShell)
		{
			// The shot count is effect duration divided by the luckyTime interval, rounded: 3000 /
			// 250 = 12.
			if (property == ShellProperty.SHOTS_COUNT)
			{
				BuffableFloat duration = GetWeaponsBuffable(WeaponConfigProperty.effectDurationTime, playerId, baseId, lordOrStarbaseId, isStarbase, shell, customBuffs);
				BuffableFloat luckyTime = GetWeaponsBuffable(WeaponConfigProperty.luckyTime, playerId, baseId, lordOrStarbaseId, isStarbase, shell, customBuffs);

				propertyValue = Mathf.RoundToInt(duration.Value / luckyTime.Value).ToString();
				propertyFormula = string.Format("{0:0.##}/{1:0.##}", duration.Value, luckyTime.Value);

				buffablesInFormula.Add(duration, GetBuffableLocalizedName(WeaponConfigProperty.effectDurationTime));
				buffablesInFormula.Add(luckyTime, GetBuffableLocalizedName(WeaponConfigProperty.luckyTime));
				DestroyBuffablesNotInOutParams(buffablesInFormula, damageFactor, bulletFactor, rawFactor, effectDurationTime);
				return;
			}
		}

		if (shell == EntityType.Gush)
		{
			if (property == ShellProperty.SHOTS_COUNT)
			{
				BuffableFloat maxCount = GetWeaponsBuffable(WeaponConfigProperty.maxCount, playerId, baseId, lordOrStarbaseId, isStarbase, shell, customBuffs);

				// The custom format "#" rounds to a whole number and prints nothing for zero, so
				// 5.6 gives "6" and 0 gives an empty string.
				propertyValue = maxCount.Value.ToString("#");

				buffablesInFormula.Add(maxCount, GetBuffableLocalizedName(WeaponConfigProperty.maxCount));
				DestroyBuffablesNotInOutParams(buffablesInFormula, damageFactor, bulletFactor, rawFactor, effectDurationTime);
				return;
			}
		}

		if (shell == EntityType.Cri)
		{
			// The destroyed count is maxCount * damageFactor printed with default float
			// formatting, so 3 * 1.5 shows "4.5". The detonate radius below is maxDistance alone.
			if (property == ShellProperty.CRI_DESTORYED_CONSTRUCTIONS_COUNT)
			{
				BuffableFloat maxCount		= GetWeaponsBuffable(WeaponConfigProperty.maxCount, playerId, baseId, lordOrStarbaseId, isStarbase, shell, customBuffs);

				float destroyedConstructionsCount = maxCount.Value * damageFactor.Value;

				propertyValue		= destroyedConstructionsCount.ToString();
				propertyFormula		= string.Format("{0:0.##}*{1:0.##}",		maxCount.Value, damageFactor.Value);

				buffablesInFormula.Add(maxCount,			GetBuffableLocalizedName(WeaponConfigProperty.maxCount));
				buffablesInFormula.Add(damageFactor,		GetBuffableLocalizedName(WeaponConfigProperty.damageFactor));
				DestroyBuffablesNotInOutParams(buffablesInFormula, damageFactor, bulletFactor, rawFactor, effectDurationTime);
				return;
			}

			if (property == ShellProperty.CRI_DETONATE_RADIUS)
			{
				BuffableFloat maxDistance	= GetWeaponsBuffable(WeaponConfigProperty.maxDistance, playerId, baseId, lordOrStarbaseId, isStarbase, shell, customBuffs);

				propertyValue = maxDistance.Value.ToString("0.##");

				buffablesInFormula.Add(maxDistance, GetBuffableLocalizedName(WeaponConfigProperty.maxDistance));
				DestroyBuffablesNotInOutParams(buffablesInFormula, damageFactor, bulletFactor, rawFactor, effectDurationTime);
				return;
			}
		}

		if (shell == EntityType.DeathRay)
		{
			// Length is radius * damageMultiplyFactor rounded to an int, so "0.##" prints a whole
			// number. For example, radius 400 with multiplier 2 gives "800".
			if (property == ShellProperty.LENGTH)
			{
				BuffableFloat radius = GetWeaponsBuffable(WeaponConfigProperty.radius, playerId, baseId, lordOrStarbaseId, isStarbase, shell, customBuffs);

				int resultRadius = Mathf.RoundToInt(radius.Value * damageMultiplyFactor);

				propertyValue = resultRadius.ToString("0.##");
				propertyFormula = string.Format("{0:0.##}*{1:0.##}", radius.Value, damageMultiplyFactor);

				buffablesInFormula.Add(radius, GetBuffableLocalizedName(WeaponConfigProperty.radius));
				DestroyBuffablesNotInOutParams(buffablesInFormula, damageFactor, bulletFactor, rawFactor, effectDurationTime);
				return;
			}

			// DeathRay duration is not scaled by any factor: 1500 ms shows "1.5".
			if (property == ShellProperty.DURATION)
			{
				BuffableFloat duration = GetWeaponsBuffable(WeaponConfigProperty.effectDurationTime, playerId, baseId, lordOrStarbaseId, isStarbase, shell, customBuffs);

				propertyValue = (duration.Value / 1000f).ToString("0.##");
				propertyFormula = string.Format("{0:0.##}/1000", duration.Value);

				buffablesInFormula.Add(duration, GetBuffableLocalizedName(WeaponConfigProperty.effectDurationTime));
				DestroyBuffablesNotInOutParams(buffablesInFormula, damageFactor, bulletFactor, rawFactor, effectDurationTime);
				return;
			}
		}

		if (shell == EntityType.ShipPortalShell)
		{
			if (property == ShellProperty.DURATION)
			{
				// Portal duration multiplies luckyTime by factor and damageFactor before
				// converting from milliseconds: 2000 * 1 * 1.5 / 1000 = "3".
				BuffableFloat luckyTimeMignetizm = GetWeaponsBuffable(WeaponConfigProperty.luckyTime, playerId, baseId, lordOrStarbaseId, isStarbase, shell, customBuffs);
				var dur = luckyTimeMignetizm.Value * rawFactor.Value * damageFactor.Value / 1000f;
				propertyValue = dur.ToString("0.##");
				propertyFormula = string.Format("{0:0.##}/1000*{1:0.##}*{2:0.##}", luckyTimeMignetizm.Value, rawFactor.Value, damageFactor.Value);

				buffablesInFormula.Add(luckyTimeMignetizm, GetBuffableLocalizedName(WeaponConfigProperty.luckyTime));
				buffablesInFormula.Add(rawFactor, GetBuffableLocalizedName(WeaponConfigProperty.factor));
				buffablesInFormula.Add(damageFactor, GetBuffableLocalizedName(WeaponConfigProperty.damageFactor));
				DestroyBuffablesNotInOutParams(buffablesInFormula, damageFactor, bulletFactor, rawFactor, effectDurationTime);
				return;
			}
		}

		if (shell == EntityType.DefenceField || shell == EntityType.IonMirrorShell)
		{
			// FLIGHT_DURATION is luckyTime alone. DURATION adds the effect time scaled by
			// damageFactor to it: (1000 + 2000 * 2) / 1000 = "5".
			if (property == ShellProperty.FLIGHT_DURATION || property == ShellProperty.DURATION)
			{
				BuffableFloat luckyTimeMignetizm = GetWeaponsBuffable(WeaponConfigProperty.luckyTime, playerId, baseId, lordOrStarbaseId, isStarbase, shell, customBuffs);

				if (property == ShellProperty.FLIGHT_DURATION)
				{
					propertyValue = (luckyTimeMignetizm.Value / 1000f).ToString("0.##");
					propertyFormula = string.Format("{0:0.##}/1000", luckyTimeMignetizm.Value);

					buffablesInFormula.Add(luckyTimeMignetizm, GetBuffableLocalizedName(WeaponConfigProperty.luckyTime));
					DestroyBuffablesNotInOutParams(buffablesInFormula, damageFactor, bulletFactor, rawFactor, effectDurationTime);
					return;
				}
				else
				{
					BuffableFloat duration = GetWeaponsBuffable(WeaponConfigProperty.effectDurationTime, playerId,
						baseId, lordOrStarbaseId, isStarbase, shell, customBuffs);
					var durationValue = (luckyTimeMignetizm.Value + duration.Value * damageFactor.Value) /
					                    1000f;
					propertyValue = durationValue.ToString("0.##");
					propertyFormula = string.Format("{0:0.##}/1000+{1:0.##}/1000*{2:0.##}",
						luckyTimeMignetizm.Value, duration.Value, damageFactor.Value);

					buffablesInFormula.Add(luckyTimeMignetizm, GetBuffableLocalizedName(WeaponConfigProperty.luckyTime));
					buffablesInFormula.Add(duration, GetBuffableLocalizedName(WeaponConfigProperty.effectDurationTime));
					buffablesInFormula.Add(damageFactor, GetBuffableLocalizedName(WeaponConfigProperty.damageFactor));
					DestroyBuffablesNotInOutParams(buffablesInFormula, damageFactor, bulletFactor, rawFactor, effectDurationTime);
					return;
				}
			}
		}

		// Immobilizer and BlackHole durations use damageMultiplyFactor like the unlimited shells:
		// 4000 ms with a multiplier of 1.5 gives "6".
		if (shell == EntityType.Immobilizer || shell == EntityType.Immobilizer2)
		{
			if (property == ShellProperty.DURATION)
			{
				BuffableFloat estimatedDuration = GetWeaponsBuffable(WeaponConfigProperty.effectDurationTime, playerId,
					baseId, lordOrStarbaseId, isStarbase, shell, customBuffs);
				var res = estimatedDuration.Value * damageMultiplyFactor / 1000f;
				propertyValue = res.ToString("0.##");
				propertyFormula = string.Format("{0:0.##}/1000*{1:0.##}", estimatedDuration.Value, damageMultiplyFactor);

				buffablesInFormula.Add(estimatedDuration, GetBuffableLocalizedName(WeaponConfigProperty.effectDurationTime));
				DestroyBuffablesNotInOutParams(buffablesInFormula, damageFactor, bulletFactor, rawFactor, effectDurationTime);
				return;
			}
		}

		if (shell == EntityType.BlackHole)
		{
			if (property == ShellProperty.DURATION)
			{
				BuffableFloat estimatedDuration = GetWeaponsBuffable(WeaponConfigProperty.effectDurationTime, playerId,
					baseId, lordOrStarbaseId, isStarbase, shell, customBuffs);
				var res = estimatedDuration.Value * damageMultiplyFactor / 1000f;
				propertyValue = res.ToString("0.##");
				propertyFormula = string.Format("{0:0.##}/1000*{1:0.##}", estimatedDuration.Value, damageMultiplyFactor);

				buffablesInFormula.Add(estimatedDuration, GetBuffableLocalizedName(WeaponConfigProperty.effectDurationTime));
				DestroyBuffablesNotInOutParams(buffablesInFormula, damageFactor, bulletFactor, rawFactor, effectDurationTime);
				return;
			}
			else if (property == ShellProperty.DURATION)
			{
				propertyValue = bulletFactor.Value.ToString("0.##");

				buffablesInFormula.Add(bulletFactor, GetBuffableLocalizedName(WeaponConfigProperty.bulletFactor));
				DestroyBuffablesNotInOutParams(buffablesInFormula, damageFactor, bulletFactor, rawFactor, effectDurationTime);
				return;
			}
		}

		if (shell == EntityType.BlinkLaser)
		{
			if (property == ShellProperty.DURATION)
			{
				BuffableFloat estimatedDuration = GetWeaponsBuffable(WeaponConfigProperty.effectDurationTime, playerId,
					baseId, lordOrStarbaseId, isStarbase, shell, customBuffs);

				// The duration is configured in milliseconds and scaled by both damageFactor and
				// factor.
				var dur = estimatedDuration.Value * damageFactor.Value * rawFactor.Value / 1000f;
				// For example, 2000 ms with damageFactor 2 and factor 0.5 gives 2000 * 2 * 0.5 /
				// 1000 = "2", and all three inputs are kept for the popup.
				propertyValue = dur.ToString("0.##");
				propertyFormula = string.Format("{0:0.##}/1000*{1:0.##}*{2:0.##}", estimatedDuration.Value, damageFactor.Value, rawFactor.Value);

				buffablesInFormula.Add(estimatedDuration, GetBuffableLocalizedName(WeaponConfigProperty.effectDurationTime));
				buffablesInFormula.Add(damageFactor, GetBuffableLocalizedName(WeaponConfigProperty.damageFactor));
				buffablesInFormula.Add(rawFactor, GetBuffableLocalizedName(WeaponConfigProperty.factor));
				DestroyBuffablesNotInOutParams(buffablesInFormula, damageFactor, bulletFactor, rawFactor, effectDurationTime);
				return;
			}
		}

		// Reached when no branch returned, including after the damage switch above. Buffables
		// already in the map survive, and the unused shared ones are destroyed.
		DestroyBuffablesNotInOutParams(buffablesInFormula, damageFactor, bulletFactor, rawFactor, effectDurationTime);
	}

	/// <summary>
	/// Loads the localized template "weapons_&lt;name&gt;_description" for the shell and fills in
	/// its placeholders. Every ShellProperty value is checked, but a property is computed only when
	/// its "{NAME}" placeholder appears, and each computation creates and destroys its own
	/// buffables. Every occurrence of a placeholder is replaced with the colored value; a property
	/// with no branch for this shell inserts an empty value inside color tags.
	/// </summary>
	public static string GetWeaponDescription(EntityType shell, long baseId, long lordOrStarbaseId, bool isStarbase, long playerId, List<Buff> customBuffs = null)
	{
		string description = AstroLordsLocalization.getFormat("weapons_{0}_description", Entity.EntityTypeToName(shell));

		foreach (ShellProperty type in Enum.GetValues(typeof(ShellProperty)))
		{
			string substitute = GetSubstitute(type);

			if (!description.Contains(substitute))
			{
				continue;
			}

			string value = GetWeaponProperty(shell, type, baseId, lordOrStarbaseId, isStarbase, playerId, customBuffs);
			description = ReplaceWithColor(description, substitute, value);
		}

		return description;
	}

	/// <summary>
	/// Builds one "Title [color]value[-]" line ending in a newline, with the title looked up by
	/// parameterKey.
	/// </summary>
	private static string GetLocalizedParameter(string parameterKey, string colorString, string valueString)
	{
		return string.Format("{0} [{1}]{2}[-]\n", AstroLordsLocalization.getValue(parameterKey), colorString, valueString);
	}

	private const string damageMinParamName = "damageMin";
	/// <summary>
	/// Color code placed in the opening tag by ReplaceWithColor around every substituted value.
	/// </summary>
	private const string paramColor = "E2E525";
}
