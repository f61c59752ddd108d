/*
 * Holds two enums. WeaponConfigProperty names weapon configuration parameters in lower camel case.
 * WeaponSector orders weapons from Undefined (0) through Basic and Level1 to Level3 up to Unique
 * (5).
 */
namespace AstroLords.Domain
{
	[global::Beebyte.Obfuscator.Skip]
	public enum WeaponConfigProperty
	{
		damageFactor,
		bulletFactor,
		size,
		angle,
		duration,
		velocity,
		powerMultiply,
		energy,
		cooldown,
		radius,
		angularVelocity,
		scanDelay,
		scanRadius,
		scanSector,
		ttl,
		reflectAngle,
		damageMax,
		damageMin,
		lengthSQ,
		factor,
		explodeVelocity,
		explodeRadius,
		extensionDelay,
		additionalDestroyChance,
		explosionDelay,
		maxDistance,
		luckyTime,
		effectDurationTime,
		throwDistance,
		deployedRadius,
		healPoints,
		healRadius,
		distance,
		opened,
		asteroidDestructionPower,
		maxCount,
		minCount,
		accuracy,
		shieldFactor,
		healthFactor
	}
	/// <summary>
	/// Undefined is 0, so an unset WeaponSector reads as Undefined.
	/// </summary>
	public enum WeaponSector
	{
		Undefined,
		Basic,
		Level1,
		Level2,
		Level3,
		Unique
	}
}
