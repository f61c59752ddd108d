/*
 * Entity categories from Unknown -1 upward; Card is 7 and Currency is set to 9, and Boss is set to
 * 13 after NotRelatedToAnyStorage 11, so 8 and 12 name no member.
 */
using Beebyte.Obfuscator;

[Skip]
public enum EntityCategory
{
	Unknown = -1,
	Shell,
	People,
	Microchip,
	Minibot,
	Building,
	Resource,
	Pack,
	Card,
	Currency = 9,
	General,
	NotRelatedToAnyStorage,
	Boss = 13,
	PremiumService,
	Disposable,
	Asteroid,
	AlienGeneral,
	User,
	Science,
	GeneralSkill,
	Quest,
	TimedBuffs
}
