/*
 * Builds and queries a process-wide table of entity metadata, keyed by the integer value of
 * EntityType, which records each type's category, three capability flags and a message field
 * string. InitEntities must run before the table-based lookups give real answers. It calls
 * ShellConfig.Init, empties and refills EntityTypeDictionary with the built-in types, then passes
 * the filled table to ShellConfig.InitShellEntities. EntityTypeToCategory, IsUserStorable and
 * ReturnAllEntityTypeByCategory read that table. The entity-type name converters ask ShellConfig
 * first and fall back to fixed switch statements. Separate switch pairs convert categories and
 * battle types to and from upper-case wire names.
 */
using System;
using Battle.Weapons;
using Assets.Scripts.Common;
using System.Collections;
using System.Collections.Generic;

/// <summary>
/// Immutable record of one entity type's metadata. Within this class every instance is created in
/// InitEntities and stored under the int value of its own Type.
/// </summary>
public class Entity
{
	/// <summary>
	/// For every entry made in InitEntities this equals the dictionary key it is stored under, cast
	/// back to EntityType.
	/// </summary>
	public readonly EntityType Type;
	public readonly EntityCategory Category;
	/// <summary>
	/// Among the built-in entries this is true for people, Minibot, resources and most buildings.
	/// The generic Building, MainBuilding, Starbase and StarbasePremium are the buildings that set
	/// it false. No currency, card or general sets it.
	/// </summary>
	public readonly bool Constructable;
	/// <summary>
	/// In the built-in set this is true only for the three people types, Microchip, Minibot,
	/// Minerals and Resource1 to Resource19.
	/// </summary>
	public readonly bool BaseStorable;
	/// <summary>
	/// In the built-in set this is true only for the currency entries and for the Surprise and
	/// QuestCard cards. IsUserStorable reads it through the table.
	/// </summary>
	public readonly bool UserStorable;
	/// <summary>
	/// Not unique across types: all three NukePlant tiers use "nukePlant", the Minibots plants and
	/// warehouses share "warehouse3" with Warehouse3, and Building0 to Building9 share "market"
	/// with Market and the StarbaseSupport tiers. It cannot map back to a single type. Unknown
	/// stores null while several other entries store string.Empty, so a check for a missing value
	/// has to cover both.
	/// </summary>
	public readonly string MessageFieldString;

	private static Dictionary<string, int> lookupByNameA;
	private static Dictionary<string, int> lookupByNameB;
	private static Dictionary<string, int> lookupByNameC;

	/// <summary>
	/// Copies each argument into the matching readonly field without validation. inMessageField may
	/// be null, as the Unknown entry passes.
	/// </summary>
	public Entity(EntityType inType, EntityCategory inCategory, bool inConstructable, bool inBaseStorable, bool inUserStorable,
	              string inMessageField)
	{
		this.Type = inType;
		this.Category = inCategory;
		this.Constructable = inConstructable;
		this.BaseStorable = inBaseStorable;
		this.UserStorable = inUserStorable;
		MessageFieldString = inMessageField;
	}

	/// <summary>
	/// Shared mutable table keyed by (int)EntityType. It is empty until InitEntities runs. Being a
	/// public static field, any code can modify it, and nothing here locks around reads or around
	/// the rebuild.
	/// </summary>
	public static Dictionary<int, Entity> EntityTypeDictionary = new Dictionary<int, Entity>();

	/// <summary>
	/// Rebuilds the table from scratch. ShellConfig.Init runs before anything is registered, and
	/// ShellConfig.InitShellEntities runs only after every built-in entry is in place. Entries are
	/// written with the indexer rather than Add, so a key written twice keeps its last value
	/// instead of throwing.
	/// </summary>
	public static void InitEntities()
	{
		ShellConfig.Init();
		// Clear makes a repeated call drop everything from the previous run before re-adding.
		// Between this Clear and the final shell call the table is only partly filled, so a
		// concurrent lookup in that window can get Unknown or false for a type that is about to be
		// registered.
		EntityTypeDictionary.Clear();
		// Unknown is registered explicitly, with every flag false and a null message field.
		// EntityTypeToCategory therefore returns Unknown for it through the table, which is the
		// same answer the method gives for a type with no entry.
		Entity.EntityTypeDictionary[(int)EntityType.Unknown] = new Entity(EntityType.Unknown, EntityCategory.Unknown, false,
		                                                                  false, false, null);
		{
			// People entries are constructable and base-storable, never user-storable. Pilot's
			// message field is upper-case unlike its neighbours, and it is stored exactly as
			// given.
			Entity.EntityTypeDictionary[(int)EntityType.Worker] = new Entity(EntityType.Worker, EntityCategory.People, true, true,
			                                                                 false, "worker");
			Entity.EntityTypeDictionary[(int)EntityType.Spy] = new Entity(EntityType.Spy, EntityCategory.People, true, true, false,
			                                                              "spy");
			Entity.EntityTypeDictionary[(int)EntityType.Pilot] = new Entity(EntityType.Pilot, EntityCategory.People, true, true,
			                                                                false, "PILOT");
		}


		// Microchip is base-storable but, unlike Minibot on the next entry, not constructable.
		Entity.EntityTypeDictionary[(int)EntityType.Microchip] = new Entity(EntityType.Microchip, EntityCategory.Microchip,
			false, true, false,
			"microchip");
		Entity.EntityTypeDictionary[(int)EntityType.Minibot] = new Entity(EntityType.Minibot, EntityCategory.Minibot, true, true,
			false, "minibot");
		{
			// The generic Building entry has no case in EntityTypeToName or NameToEntityType. Its
			// name can come only from ShellConfig; otherwise it converts to "UNKNOWN" and cannot
			// be parsed back.
			Entity.EntityTypeDictionary[(int)EntityType.Building] = new Entity(EntityType.Building, EntityCategory.Building, false,
				false, false,
				"building");
			Entity.EntityTypeDictionary[(int)EntityType.Habitat] = new Entity(EntityType.Habitat, EntityCategory.Building, true,
				false, false,
				"habitat");
			Entity.EntityTypeDictionary[(int)EntityType.Stadium] = new Entity(EntityType.Stadium, EntityCategory.Building, true,
				false, false,
				"stadium");
			Entity.EntityTypeDictionary[(int)EntityType.Turret] = new Entity(EntityType.Turret, EntityCategory.Building, true,
				false, false,
				"turret");
			// Tier variants (up to 3 for nuke plants, up to 4 for the weapon plants and
			// disintegrators) are separate EntityType keys with identical flags and message field.
			// Only the key and Type tell them apart.
			Entity.EntityTypeDictionary[(int)EntityType.NukePlant] = new Entity(EntityType.NukePlant, EntityCategory.Building,
				true, false,
				false, "nukePlant");
			Entity.EntityTypeDictionary[(int)EntityType.NukePlant2] = new Entity(EntityType.NukePlant2, EntityCategory.Building,
				true, false,
				false, "nukePlant");
			Entity.EntityTypeDictionary[(int)EntityType.NukePlant3] = new Entity(EntityType.NukePlant3, EntityCategory.Building,
				true, false,
				false, "nukePlant");
			Entity.EntityTypeDictionary[(int)EntityType.Recreator] = new Entity(EntityType.Recreator, EntityCategory.Building,
				true, false,
				false, "recreator");
			// MainBuilding is a building that is not constructable, like Starbase and
			// StarbasePremium below. Its wire name in both switches is "MAIN", not a form of the
			// enum name.
			Entity.EntityTypeDictionary[(int)EntityType.MainBuilding] = new Entity(EntityType.MainBuilding, EntityCategory.Building,
				false,
				false, false, "main");
			Entity.EntityTypeDictionary[(int)EntityType.Mine] = new Entity(EntityType.Mine, EntityCategory.Building, true, false,
				false, "mine");
			Entity.EntityTypeDictionary[(int)EntityType.PowerPlant] = new Entity(EntityType.PowerPlant, EntityCategory.Building,
				true, false,
				false, "powerPlant");
			Entity.EntityTypeDictionary[(int)EntityType.BomberPlant] = new Entity(EntityType.BomberPlant, EntityCategory.Building,
				true, false,
				false, "bomberPlant");
			Entity.EntityTypeDictionary[(int)EntityType.BomberPlant2] = new Entity(EntityType.BomberPlant2, EntityCategory.Building,
				true, false,
				false, "bomberPlant");
			Entity.EntityTypeDictionary[(int)EntityType.BomberPlant3] = new Entity(EntityType.BomberPlant3, EntityCategory.Building,
				true,
				false, false, "bomberPlant");
			Entity.EntityTypeDictionary[(int)EntityType.BomberPlant4] = new Entity(EntityType.BomberPlant4, EntityCategory.Building,
				true,
				false, false, "bomberPlant");
			Entity.EntityTypeDictionary[(int)EntityType.LaserPlant] = new Entity(EntityType.LaserPlant, EntityCategory.Building,
				true, false,
				false, "lazerPlant");
			Entity.EntityTypeDictionary[(int)EntityType.LaserPlant2] = new Entity(EntityType.LaserPlant2, EntityCategory.Building,
				true, false,
				false, "lazerPlant");
			Entity.EntityTypeDictionary[(int)EntityType.LaserPlant3] = new Entity(EntityType.LaserPlant3, EntityCategory.Building,
				true, false,
				false, "lazerPlant");
			Entity.EntityTypeDictionary[(int)EntityType.LaserPlant4] = new Entity(EntityType.LaserPlant4, EntityCategory.Building,
				true, false,
				false, "lazerPlant");
			Entity.EntityTypeDictionary[(int)EntityType.RocketPlant] = new Entity(EntityType.RocketPlant, EntityCategory.Building,
				true, false,
				false, "rocketPlant");
			Entity.EntityTypeDictionary[(int)EntityType.RocketPlant2] = new Entity(EntityType.RocketPlant2, EntityCategory.Building,
				true, false,
				false, "rocketPlant");
			Entity.EntityTypeDictionary[(int)EntityType.RocketPlant3] = new Entity(EntityType.RocketPlant3, EntityCategory.Building,
				true, false,
				false, "rocketPlant");
			Entity.EntityTypeDictionary[(int)EntityType.RocketPlant4] = new Entity(EntityType.RocketPlant4, EntityCategory.Building,
				true, false,
				false, "rocketPlant");
			// The disintegrator tiers carry string.Empty as message field, so nothing here gives
			// them a non-empty message key.
			Entity.EntityTypeDictionary[(int)EntityType.Desintegrator] = new Entity(EntityType.Desintegrator, EntityCategory.Building,
				true,
				false, false, string.Empty);
			Entity.EntityTypeDictionary[(int)EntityType.Desintegrator2] = new Entity(EntityType.Desintegrator2, EntityCategory.Building,
				true,
				false, false, string.Empty);
			Entity.EntityTypeDictionary[(int)EntityType.Desintegrator3] = new Entity(EntityType.Desintegrator3, EntityCategory.Building,
				true,
				false, false, string.Empty);
			Entity.EntityTypeDictionary[(int)EntityType.Desintegrator4] = new Entity(EntityType.Desintegrator4, EntityCategory.Building,
				true,
				false, false, string.Empty);
			Entity.EntityTypeDictionary[(int)EntityType.Warehouse] = new Entity(EntityType.Warehouse, EntityCategory.Building, true,
				false,
				false, "warehouse");
			Entity.EntityTypeDictionary[(int)EntityType.Starbase] = new Entity(EntityType.Starbase, EntityCategory.Building, false,
				false,
				false, "starport");
			Entity.EntityTypeDictionary[(int)EntityType.StarbasePremium] = new Entity(EntityType.StarbasePremium, EntityCategory.Building,
				false,
				false, false, "starport");
			Entity.EntityTypeDictionary[(int)EntityType.Laboratory] = new Entity(EntityType.Laboratory, EntityCategory.Building, true,
				false,
				false, "laboratory");
			Entity.EntityTypeDictionary[(int)EntityType.Academy] = new Entity(EntityType.Academy, EntityCategory.Building, true, false,
				false,
				"academy");
			Entity.EntityTypeDictionary[(int)EntityType.Academy2] = new Entity(EntityType.Academy2, EntityCategory.Building, true, false,
				false,
				"academy");
			Entity.EntityTypeDictionary[(int)EntityType.Academy3] = new Entity(EntityType.Academy3, EntityCategory.Building, true, false,
				false,
				"academy");
			Entity.EntityTypeDictionary[(int)EntityType.Laboratory2] = new Entity(EntityType.Laboratory2, EntityCategory.Building,
				true, false,
				false, "laboratory2");
			Entity.EntityTypeDictionary[(int)EntityType.Laboratory3] = new Entity(EntityType.Laboratory3, EntityCategory.Building,
				true, false,
				false, "laboratory3");
			Entity.EntityTypeDictionary[(int)EntityType.Mine2] = new Entity(EntityType.Mine2, EntityCategory.Building, true, false,
				false, "mine2");
			Entity.EntityTypeDictionary[(int)EntityType.Mine3] = new Entity(EntityType.Mine3, EntityCategory.Building, true, false,
				false, "mine3");
			Entity.EntityTypeDictionary[(int)EntityType.PowerPlantAntimatter] = new Entity(EntityType.PowerPlantAntimatter,
				EntityCategory.Building,
				true, false, false, "powerPlantAntimatter");
			Entity.EntityTypeDictionary[(int)EntityType.PowerPlantSolar] = new Entity(EntityType.PowerPlantSolar, EntityCategory.Building,
				true,
				false, false, "powerPlantSolar");
			Entity.EntityTypeDictionary[(int)EntityType.Warehouse2] = new Entity(EntityType.Warehouse2, EntityCategory.Building, true,
				false,
				false, "warehouse2");
			Entity.EntityTypeDictionary[(int)EntityType.Warehouse3] = new Entity(EntityType.Warehouse3, EntityCategory.Building, true,
				false,
				false, "warehouse3");
			Entity.EntityTypeDictionary[(int)EntityType.MinibotsPlant] = new Entity(EntityType.MinibotsPlant, EntityCategory.Building,
				true,
				false, false, "warehouse3");
			Entity.EntityTypeDictionary[(int)EntityType.MinibotsPlant2] = new Entity(EntityType.MinibotsPlant2, EntityCategory.Building,
				true,
				false, false, "warehouse3");
			Entity.EntityTypeDictionary[(int)EntityType.MinibotsPlant3] = new Entity(EntityType.MinibotsPlant3, EntityCategory.Building,
				true,
				false, false, "warehouse3");
			Entity.EntityTypeDictionary[(int)EntityType.MinibotsWarehouse] = new Entity(EntityType.MinibotsWarehouse, EntityCategory.Building,
				true,
				false, false, "warehouse3");
			Entity.EntityTypeDictionary[(int)EntityType.MinibotsWarehouse2] = new Entity(EntityType.MinibotsWarehouse2, EntityCategory.Building,
				true,
				false, false, "warehouse3");
			Entity.EntityTypeDictionary[(int)EntityType.MinibotsWarehouse3] = new Entity(EntityType.MinibotsWarehouse3, EntityCategory.Building,
				true,
				false, false, "warehouse3");
			Entity.EntityTypeDictionary[(int)EntityType.Market] = new Entity(EntityType.Market, EntityCategory.Building, true, false,
				false, "market");
			Entity.EntityTypeDictionary[(int)EntityType.WeaponProductionSupport] = new Entity(EntityType.WeaponProductionSupport,
				EntityCategory.Building,
				true, false, false, string.Empty);
			Entity.EntityTypeDictionary[(int)EntityType.WeaponProductionSupport2] = new Entity(EntityType.WeaponProductionSupport2,
				EntityCategory.Building,
				true, false, false, string.Empty);
			Entity.EntityTypeDictionary[(int)EntityType.WeaponProductionSupport3] = new Entity(EntityType.WeaponProductionSupport3,
				EntityCategory.Building,
				true, false, false, string.Empty);
			Entity.EntityTypeDictionary[(int)EntityType.StarbaseSupport] = new Entity(EntityType.StarbaseSupport, EntityCategory.Building,
				true,
				false, false, "market");
			Entity.EntityTypeDictionary[(int)EntityType.StarbaseSupport2] = new Entity(EntityType.StarbaseSupport2, EntityCategory.Building,
				true,
				false, false, "market");
			Entity.EntityTypeDictionary[(int)EntityType.StarbaseSupport3] = new Entity(EntityType.StarbaseSupport3, EntityCategory.Building,
				true,
				false, false, "market");
			// Building0 to Building9 have identical flags and message field; only their keys
			// differ.
			Entity.EntityTypeDictionary[(int)EntityType.Building0] = new Entity(EntityType.Building0, EntityCategory.Building, true,
				false, false,
				"market");
			Entity.EntityTypeDictionary[(int)EntityType.Building1] = new Entity(EntityType.Building1, EntityCategory.Building, true,
				false, false,
				"market");
			Entity.EntityTypeDictionary[(int)EntityType.Building2] = new Entity(EntityType.Building2, EntityCategory.Building, true,
				false, false,
				"market");
			Entity.EntityTypeDictionary[(int)EntityType.Building3] = new Entity(EntityType.Building3, EntityCategory.Building, true,
				false, false,
				"market");
			Entity.EntityTypeDictionary[(int)EntityType.Building4] = new Entity(EntityType.Building4, EntityCategory.Building, true,
				false, false,
				"market");
			Entity.EntityTypeDictionary[(int)EntityType.Building5] = new Entity(EntityType.Building5, EntityCategory.Building, true,
				false, false,
				"market");
			Entity.EntityTypeDictionary[(int)EntityType.Building6] = new Entity(EntityType.Building6, EntityCategory.Building, true,
				false, false,
				"market");
			Entity.EntityTypeDictionary[(int)EntityType.Building7] = new Entity(EntityType.Building7, EntityCategory.Building, true,
				false, false,
				"market");
			Entity.EntityTypeDictionary[(int)EntityType.Building8] = new Entity(EntityType.Building8, EntityCategory.Building, true,
				false, false,
				"market");
			Entity.EntityTypeDictionary[(int)EntityType.Building9] = new Entity(EntityType.Building9, EntityCategory.Building, true,
				false, false,
				"market");
		}

		{
			// Resources are constructable and base-storable. Minerals has a message field, while
			// Resource1 to Resource19 carry string.Empty.
			Entity.EntityTypeDictionary[(int)EntityType.Minerals] = new Entity(EntityType.Minerals, EntityCategory.Resource, true,
				true, false, "minerals");
			Entity.EntityTypeDictionary[(int)EntityType.Resource1] = new Entity(EntityType.Resource1, EntityCategory.Resource, true,
				true, false,
				string.Empty);
			Entity.EntityTypeDictionary[(int)EntityType.Resource2] = new Entity(EntityType.Resource2, EntityCategory.Resource, true,
				true, false,
				string.Empty);
			Entity.EntityTypeDictionary[(int)EntityType.Resource3] = new Entity(EntityType.Resource3, EntityCategory.Resource, true,
				true, false,
				string.Empty);
			Entity.EntityTypeDictionary[(int)EntityType.Resource4] = new Entity(EntityType.Resource4, EntityCategory.Resource, true,
				true, false,
				string.Empty);
			Entity.EntityTypeDictionary[(int)EntityType.Resource5] = new Entity(EntityType.Resource5, EntityCategory.Resource, true,
				true, false,
				string.Empty);
			Entity.EntityTypeDictionary[(int)EntityType.Resource6] = new Entity(EntityType.Resource6, EntityCategory.Resource, true,
				true, false,
				string.Empty);
			Entity.EntityTypeDictionary[(int)EntityType.Resource7] = new Entity(EntityType.Resource7, EntityCategory.Resource, true,
				true, false,
				string.Empty);
			Entity.EntityTypeDictionary[(int)EntityType.Resource8] = new Entity(EntityType.Resource8, EntityCategory.Resource, true,
				true, false,
				string.Empty);
			Entity.EntityTypeDictionary[(int)EntityType.Resource9] = new Entity(EntityType.Resource9, EntityCategory.Resource, true,
				true, false,
				string.Empty);
			Entity.EntityTypeDictionary[(int)EntityType.Resource10] = new Entity(EntityType.Resource10, EntityCategory.Resource, true,
				true, false,
				string.Empty);
			Entity.EntityTypeDictionary[(int)EntityType.Resource11] = new Entity(EntityType.Resource11, EntityCategory.Resource, true,
				true, false,
				string.Empty);
			Entity.EntityTypeDictionary[(int)EntityType.Resource12] = new Entity(EntityType.Resource12, EntityCategory.Resource, true,
				true, false,
				string.Empty);
			Entity.EntityTypeDictionary[(int)EntityType.Resource13] = new Entity(EntityType.Resource13, EntityCategory.Resource, true,
				true, false,
				string.Empty);
			Entity.EntityTypeDictionary[(int)EntityType.Resource14] = new Entity(EntityType.Resource14, EntityCategory.Resource, true,
				true, false,
				string.Empty);
			Entity.EntityTypeDictionary[(int)EntityType.Resource15] = new Entity(EntityType.Resource15, EntityCategory.Resource, true,
				true, false,
				string.Empty);
			Entity.EntityTypeDictionary[(int)EntityType.Resource16] = new Entity(EntityType.Resource16, EntityCategory.Resource, true,
				true, false,
				string.Empty);
			Entity.EntityTypeDictionary[(int)EntityType.Resource17] = new Entity(EntityType.Resource17, EntityCategory.Resource, true,
				true, false,
				string.Empty);
			Entity.EntityTypeDictionary[(int)EntityType.Resource18] = new Entity(EntityType.Resource18, EntityCategory.Resource, true,
				true, false,
				string.Empty);
			Entity.EntityTypeDictionary[(int)EntityType.Resource19] = new Entity(EntityType.Resource19, EntityCategory.Resource, true,
				true, false,
				string.Empty);
		}

		{
			// Currencies are the built-in entries that are user-storable and nothing else.
			// Currency1 and Currency2 carry string.Empty. The two tritium entries at the end use
			// upper-case message fields equal to their names in EntityTypeToName.
			Entity.EntityTypeDictionary[(int)EntityType.Currency1] = new Entity(EntityType.Currency1, EntityCategory.Currency,
				false, false, true, string.Empty);
			Entity.EntityTypeDictionary[(int)EntityType.Currency2] = new Entity(EntityType.Currency2, EntityCategory.Currency,
				false, false, true, string.Empty);
			Entity.EntityTypeDictionary[(int)EntityType.Deuterium] = new Entity(EntityType.Deuterium, EntityCategory.Currency,
				false, false, true, "deuterium");
			Entity.EntityTypeDictionary[(int)EntityType.Tritium] = new Entity(EntityType.Tritium, EntityCategory.Currency, false,
				false, true,
				"tritium");
			Entity.EntityTypeDictionary[(int)EntityType.Credits] = new Entity(EntityType.Credits, EntityCategory.Currency, false,
				false, true, "credits");
			Entity.EntityTypeDictionary[(int)EntityType.DeuteriumDiscount] = new Entity(EntityType.DeuteriumDiscount, EntityCategory.Currency,
				false, false, true,
				"deuteriumDiscount");
			Entity.EntityTypeDictionary[(int)EntityType.TritiumDiscount] = new Entity(EntityType.TritiumDiscount, EntityCategory.Currency,
				false, false, true,
				"tritiumDiscount");
			Entity.EntityTypeDictionary[(int)EntityType.CreditsDiscount] = new Entity(EntityType.CreditsDiscount, EntityCategory.Currency,
				false, false, true,
				"creditsDiscount");
			Entity.EntityTypeDictionary[(int)EntityType.TritiumOutgoing] = new Entity(EntityType.TritiumOutgoing, EntityCategory.Currency,
				false, false, true,
				"TRITIUM_OUTGOING");
			Entity.EntityTypeDictionary[(int)EntityType.TritiumWithdrew] = new Entity(EntityType.TritiumWithdrew, EntityCategory.Currency,
				false, false, true,
				"TRITIUM_WITHDREW");
		}

		// Pack is the only built-in entry in its category, and it sets no flags.
		Entity.EntityTypeDictionary[(int)EntityType.Pack] = new Entity(EntityType.Pack, EntityCategory.Pack, false, false, false,
			"packs");


		// Improve, Officer, Artifact and Contract share the Card category with Surprise and
		// QuestCard further down, but only those two are user-storable. Code that groups by
		// category cannot assume one storage rule for all cards.
		Entity.EntityTypeDictionary[(int)EntityType.Improve] = new Entity(EntityType.Improve, EntityCategory.Card, false, false,
			false,
			"improves");
		Entity.EntityTypeDictionary[(int)EntityType.Officer] = new Entity(EntityType.Officer, EntityCategory.Card, false, false,
			false,
			"officers");
		Entity.EntityTypeDictionary[(int)EntityType.Artifact] = new Entity(EntityType.Artifact, EntityCategory.Card, false, false,
			false,
			"artifacts");

        Entity.EntityTypeDictionary[(int)EntityType.Contract] = new Entity(EntityType.Contract, EntityCategory.Card, false,
            false, false, "contracts");

		// The seven generals set no flags. AlienGeneral1 to AlienGeneral6 below reuse the message
		// fields of Spier through Defender in that order, and Scientist has no alien counterpart.
		Entity.EntityTypeDictionary[(int)EntityType.Spier] = new Entity(EntityType.Spier, EntityCategory.General, false, false,
			false,
			"spier");
		Entity.EntityTypeDictionary[(int)EntityType.Warrior] = new Entity(EntityType.Warrior, EntityCategory.General, false,
			false, false, "warrior");
		Entity.EntityTypeDictionary[(int)EntityType.Operative] = new Entity(EntityType.Operative, EntityCategory.General, false,
			false, false, "operative");
		Entity.EntityTypeDictionary[(int)EntityType.Cyborg] = new Entity(EntityType.Cyborg, EntityCategory.General, false, false,
			false, "cyborg");
		Entity.EntityTypeDictionary[(int)EntityType.Navigator] = new Entity(EntityType.Navigator, EntityCategory.General, false,
			false, false,
			"navigator");
		Entity.EntityTypeDictionary[(int)EntityType.Defender] = new Entity(EntityType.Defender, EntityCategory.General, false,
			false, false,
			"defender");
		Entity.EntityTypeDictionary[(int)EntityType.Scientist] = new Entity(EntityType.Scientist, EntityCategory.General, false,
			false, false,
			"scientist");

		// PremiumService, Science, Quest, TimedBuffs, Asteroid and GeneralSkill have no case in
		// EntityTypeToName or NameToEntityType. Unless ShellConfig names them, they convert to
		// "UNKNOWN" and can't be parsed back to their own type.
		Entity.EntityTypeDictionary[(int)EntityType.PremiumService] = new Entity(EntityType.PremiumService,
			EntityCategory.PremiumService,
			false, false, false, "PremiumService");
		Entity.EntityTypeDictionary[(int)EntityType.Science] = new Entity(EntityType.Science, EntityCategory.Science, false,
			false, false,
			"Science");
		Entity.EntityTypeDictionary[(int)EntityType.Boss] = new Entity(EntityType.Boss, EntityCategory.Boss, false, false, false,
			"Boss");

        // Surprise and QuestCard are the only Card entries with UserStorable set, so
        // IsUserStorable returns true for them but false for Improve, Officer, Artifact and
        // Contract.
        Entity.EntityTypeDictionary[(int)EntityType.Surprise] = new Entity(EntityType.Surprise, EntityCategory.Card, false, false, true,
            "Surprise");
        Entity.EntityTypeDictionary[(int)EntityType.QuestCard] = new Entity(EntityType.QuestCard, EntityCategory.Card, false, false,
            true, "QuestCard");

        Entity.EntityTypeDictionary[(int)EntityType.Quest] = new Entity(EntityType.Quest, EntityCategory.Quest, false, false, false, "Quest");
		Entity.EntityTypeDictionary[(int)EntityType.TimedBuffs] = new Entity(EntityType.TimedBuffs, EntityCategory.TimedBuffs,
			false, false,
			false, "TimedBuffs");
		Entity.EntityTypeDictionary[(int)EntityType.Asteroid] = new Entity(EntityType.Asteroid, EntityCategory.Asteroid, false,
			false, false,
			"Asteroid");

		// Alien generals have their own AlienGeneral category.
		// ReturnAllEntityTypeByCategory(General) therefore does not list them, even though they
		// share message fields with the generals.
		Entity.EntityTypeDictionary[(int)EntityType.AlienGeneral1] = new Entity(EntityType.AlienGeneral1, EntityCategory.AlienGeneral,
			false, false,
			false, "spier");
		Entity.EntityTypeDictionary[(int)EntityType.AlienGeneral2] = new Entity(EntityType.AlienGeneral2, EntityCategory.AlienGeneral,
			false, false,
			false, "warrior");
		Entity.EntityTypeDictionary[(int)EntityType.AlienGeneral3] = new Entity(EntityType.AlienGeneral3, EntityCategory.AlienGeneral,
			false, false,
			false, "operative");
		Entity.EntityTypeDictionary[(int)EntityType.AlienGeneral4] = new Entity(EntityType.AlienGeneral4, EntityCategory.AlienGeneral,
			false, false,
			false, "cyborg");
		Entity.EntityTypeDictionary[(int)EntityType.AlienGeneral5] = new Entity(EntityType.AlienGeneral5, EntityCategory.AlienGeneral,
			false, false,
			false, "navigator");
		Entity.EntityTypeDictionary[(int)EntityType.AlienGeneral6] = new Entity(EntityType.AlienGeneral6, EntityCategory.AlienGeneral,
			false, false,
			false, "defender");

		// The name converters handle EntityType.Skill through "SKILL", while this registers
		// GeneralSkill. Skill gets no entry here, so EntityTypeToCategory(Skill) and
		// IsUserStorable(Skill) give their not-found answers unless the shell step adds it.
		Entity.EntityTypeDictionary[(int)EntityType.GeneralSkill] = new Entity(EntityType.GeneralSkill, EntityCategory.GeneralSkill,
			false, false,
			false, string.Empty);

		// Receives the same dictionary instance that the lookups below read. Anything it changes
		// in that dictionary is visible to them.
		ShellConfig.InitShellEntities(Entity.EntityTypeDictionary);
	}

	/// <summary>
	/// Reads the category from the table. A type with no entry, or any type before InitEntities has
	/// run, yields Unknown, which callers can't tell apart from the registered Unknown entry.
	/// Example: Credits gives Currency, and AlienGeneral3 gives AlienGeneral.
	/// </summary>
	public static EntityCategory EntityTypeToCategory(EntityType inType)
	{
		var type = (int)inType;

		Entity entityEntry;
		// TryGetValue avoids the KeyNotFoundException that the indexer would throw for an
		// unregistered type.
		if (EntityTypeDictionary.TryGetValue(type, out entityEntry))
		{
			return entityEntry.Category;
		}

		return EntityCategory.Unknown;
	}


	/// <summary>
	/// Fixed upper-case names for thirteen categories. Any other value, such as Boss, Quest,
	/// AlienGeneral or PremiumService, falls to the default and prints "UNKNOWN", the same as
	/// Unknown itself.
	/// </summary>
	public static string EntityCategoryToName(EntityCategory inCategory)
	{
		switch (inCategory)
		{
			case EntityCategory.Unknown:
				return "UNKNOWN";
			case EntityCategory.Shell:
				return "SHELL";
			case EntityCategory.People:
				return "PEOPLE";
			case EntityCategory.Microchip:
				return "MICROCHIP";
			case EntityCategory.Minibot:
				return "MINIBOT";
			case EntityCategory.Building:
				return "BUILDING";
			case EntityCategory.Resource:
				return "RESOURCE";
			case EntityCategory.Currency:
				return "CURRENCY";
			case EntityCategory.Pack:
				return "PACK";
			case EntityCategory.Card:
				return "CARD";
			case EntityCategory.User:
				return "USER";
			case EntityCategory.Asteroid:
				return "ASTEROID";
			case EntityCategory.General:
				return "GENERAL";
			default:
				return "UNKNOWN";
		}
	}
	/// <summary>
	/// Inverse of EntityCategoryToName over the same thirteen names. Matching is exact and
	/// case-sensitive, so "Building" returns Unknown, and a null name also reaches the default.
	/// Round trip: NameToEntityCategory(EntityCategoryToName(Boss)) gives Unknown, not Boss.
	/// </summary>
	public static EntityCategory NameToEntityCategory(string inName)
	{
		switch (inName)
		{
			case "UNKNOWN":
				return EntityCategory.Unknown;
			case "SHELL":
				return EntityCategory.Shell;
			case "PEOPLE":
				return EntityCategory.People;
			case "MICROCHIP":
				return EntityCategory.Microchip;
			case "MINIBOT":
				return EntityCategory.Minibot;
			case "BUILDING":
				return EntityCategory.Building;
			case "RESOURCE":
				return EntityCategory.Resource;
			case "CURRENCY":
				return EntityCategory.Currency;
			case "PACK":
				return EntityCategory.Pack;
			case "CARD":
				return EntityCategory.Card;
			case "USER":
				return EntityCategory.User;
			case "ASTEROID":
				return EntityCategory.Asteroid;
			case "GENERAL":
				return EntityCategory.General;
			default:
				return EntityCategory.Unknown;
		}
	}

	/// <summary>
	/// ShellConfig is asked first and wins whenever it returns anything but None, so a shell name
	/// equal to a built-in name hides the built-in mapping. The fallback switch is exact and
	/// case-sensitive. An unrecognised name gives None rather than Unknown; only the literal
	/// "UNKNOWN" gives Unknown, so callers can tell a bad name from an explicit unknown.
	/// </summary>
	public static EntityType NameToEntityType(string inName)
	{
		var type = ShellConfig.NameToEntityType(inName);
		// None is ShellConfig's not-found answer here. Any other value, Unknown included, is taken
		// as a match and returned at once.
		if (type != EntityType.None)
		{
			return type;
		}
		switch (inName)
		{
			case "UNKNOWN":
				return EntityType.Unknown;
			case "WORKER":
				return EntityType.Worker;
			case "SPY":
				return EntityType.Spy;
			case "PILOT":
				return EntityType.Pilot;
			case "MICROCHIP":
				return EntityType.Microchip;
			case "MINIBOT":
				return EntityType.Minibot;
			case "HABITAT":
				return EntityType.Habitat;
			case "STADIUM":
				return EntityType.Stadium;
			case "TURRET":
				return EntityType.Turret;
			case "NUKE_PLANT":
				return EntityType.NukePlant;
			case "NUKE_PLANT_2":
				return EntityType.NukePlant2;
			case "NUKE_PLANT_3":
				return EntityType.NukePlant3;
			case "RECREATOR":
				return EntityType.Recreator;
			case "MAIN":
				return EntityType.MainBuilding;
			case "MINE":
				return EntityType.Mine;
			case "POWER_PLANT":
				return EntityType.PowerPlant;
			case "BOMBER_PLANT":
				return EntityType.BomberPlant;
			case "BOMBER_PLANT_2":
				return EntityType.BomberPlant2;
			case "BOMBER_PLANT_3":
				return EntityType.BomberPlant3;
			case "BOMBER_PLANT_4":
				return EntityType.BomberPlant4;
			case "LASER_PLANT":
				return EntityType.LaserPlant;
			case "LASER_PLANT_2":
				return EntityType.LaserPlant2;
			case "LASER_PLANT_3":
				return EntityType.LaserPlant3;
			case "LASER_PLANT_4":
				return EntityType.LaserPlant4;
			case "ROCKET_PLANT":
				return EntityType.RocketPlant;
			case "ROCKET_PLANT_2":
				return EntityType.RocketPlant2;
			case "ROCKET_PLANT_3":
				return EntityType.RocketPlant3;
			case "ROCKET_PLANT_4":
				return EntityType.RocketPlant4;
			// The wire name is spelled "DISINTEGRATOR" while the enum members are Desintegrator.
			// EntityTypeToName writes the same spelling, so each tier still round-trips.
			case "DISINTEGRATOR":
				return EntityType.Desintegrator;
			case "DISINTEGRATOR_2":
				return EntityType.Desintegrator2;
			case "DISINTEGRATOR_3":
				return EntityType.Desintegrator3;
			case "DISINTEGRATOR_4":
				return EntityType.Desintegrator4;
			case "WAREHOUSE":
				return EntityType.Warehouse;
			case "STARBASE":
				return EntityType.Starbase;
			case "STARBASE_PREMIUM":
				return EntityType.StarbasePremium;
			case "LABORATORY":
				return EntityType.Laboratory;
			case "ACADEMY":
				return EntityType.Academy;
			case "ACADEMY_2":
				return EntityType.Academy2;
			case "ACADEMY_3":
				return EntityType.Academy3;
			case "LABORATORY_2":
				return EntityType.Laboratory2;
			case "LABORATORY_3":
				return EntityType.Laboratory3;
			case "MINE_2":
				return EntityType.Mine2;
			case "MINE_3":
				return EntityType.Mine3;
			case "POWER_PLANT_ANTIMATTER":
				return EntityType.PowerPlantAntimatter;
			case "POWER_PLANT_SOLAR":
				return EntityType.PowerPlantSolar;
			case "WAREHOUSE_2":
				return EntityType.Warehouse2;
			case "WAREHOUSE_3":
				return EntityType.Warehouse3;
			case "MINIBOTS_PLANT":
				return EntityType.MinibotsPlant;
			case "MINIBOTS_PLANT_2":
				return EntityType.MinibotsPlant2;
			case "MINIBOTS_PLANT_3":
				return EntityType.MinibotsPlant3;
			case "MINIBOTS_WAREHOUSE":
				return EntityType.MinibotsWarehouse;
			case "MINIBOTS_WAREHOUSE_2":
				return EntityType.MinibotsWarehouse2;
			case "MINIBOTS_WAREHOUSE_3":
				return EntityType.MinibotsWarehouse3;
			case "MARKET":
				return EntityType.Market;
			case "WEAPON_PRODUCTION_SUPPORT":
				return EntityType.WeaponProductionSupport;
			case "WEAPON_PRODUCTION_SUPPORT_2":
				return EntityType.WeaponProductionSupport2;
			case "WEAPON_PRODUCTION_SUPPORT_3":
				return EntityType.WeaponProductionSupport3;
			// The wire names read "STARTBASE_SUPPORT" for the StarbaseSupport members, and
			// EntityTypeToName writes the same strings. Changing the spelling in only one of the
			// two switches would break the round trip.
			case "STARTBASE_SUPPORT":
				return EntityType.StarbaseSupport;
			case "STARTBASE_SUPPORT_2":
				return EntityType.StarbaseSupport2;
			case "STARTBASE_SUPPORT_3":
				return EntityType.StarbaseSupport3;
			case "BUILDING0":
				return EntityType.Building0;
			case "BUILDING1":
				return EntityType.Building1;
			case "BUILDING2":
				return EntityType.Building2;
			case "BUILDING3":
				return EntityType.Building3;
			case "BUILDING4":
				return EntityType.Building4;
			case "BUILDING5":
				return EntityType.Building5;
			case "BUILDING6":
				return EntityType.Building6;
			case "BUILDING7":
				return EntityType.Building7;
			case "BUILDING8":
				return EntityType.Building8;
			case "BUILDING9":
				return EntityType.Building9;
			case "MINERALS":
				return EntityType.Minerals;
			case "RESOURCE1":
				return EntityType.Resource1;
			case "RESOURCE2":
				return EntityType.Resource2;
			case "RESOURCE3":
				return EntityType.Resource3;
			case "RESOURCE4":
				return EntityType.Resource4;
			case "RESOURCE5":
				return EntityType.Resource5;
			case "RESOURCE6":
				return EntityType.Resource6;
			case "RESOURCE7":
				return EntityType.Resource7;
			case "RESOURCE8":
				return EntityType.Resource8;
			case "RESOURCE9":
				return EntityType.Resource9;
			case "RESOURCE10":
				return EntityType.Resource10;
			case "RESOURCE11":
				return EntityType.Resource11;
			case "RESOURCE12":
				return EntityType.Resource12;
			case "RESOURCE13":
				return EntityType.Resource13;
			case "RESOURCE14":
				return EntityType.Resource14;
			case "RESOURCE15":
				return EntityType.Resource15;
			case "RESOURCE16":
				return EntityType.Resource16;
			case "RESOURCE17":
				return EntityType.Resource17;
			case "RESOURCE18":
				return EntityType.Resource18;
			case "RESOURCE19":
				return EntityType.Resource19;
			case "CURRENCY1":
				return EntityType.Currency1;
			case "CURRENCY2":
				return EntityType.Currency2;
			case "DEUTERIUM":
				return EntityType.Deuterium;
			case "TRITIUM":
				return EntityType.Tritium;
			case "CREDITS":
				return EntityType.Credits;
			case "DEUTERIUM_DISCOUNT":
				return EntityType.DeuteriumDiscount;
			case "TRITIUM_DISCOUNT":
				return EntityType.TritiumDiscount;
			case "CREDITS_DISCOUNT":
				return EntityType.CreditsDiscount;
			case "TRITIUM_OUTGOING":
				return EntityType.TritiumOutgoing;
			case "TRITIUM_WITHDREW":
				return EntityType.TritiumWithdrew;
			case "PACK":
				return EntityType.Pack;
			case "IMPROVE":
				return EntityType.Improve;
			case "OFFICER":
				return EntityType.Officer;
			case "ARTIFACT":
				return EntityType.Artifact;
			case "CONTRACT":
				return EntityType.Contract;
			case "SPIER":
				return EntityType.Spier;
			case "WARRIOR":
				return EntityType.Warrior;
			case "OPERATIVE":
				return EntityType.Operative;
			case "CYBORG":
				return EntityType.Cyborg;
			case "NAVIGATOR":
				return EntityType.Navigator;
			case "DEFENDER":
				return EntityType.Defender;
			case "SCIENTIST":
				return EntityType.Scientist;
			case "BOSS":
				return EntityType.Boss;
            case "SURPRISE":
                return EntityType.Surprise;
            // "QUEST" maps to QuestCard, not to the Quest entry, which has its own Quest category
            // and no name here.
            case "QUEST":
                return EntityType.QuestCard;
			case "ALIEN_GENERAL1":
                return EntityType.AlienGeneral1;
			case "ALIEN_GENERAL2":
                return EntityType.AlienGeneral2;
			case "ALIEN_GENERAL3":
                return EntityType.AlienGeneral3;
			case "ALIEN_GENERAL4":
                return EntityType.AlienGeneral4;
			case "ALIEN_GENERAL5":
                return EntityType.AlienGeneral5;
			case "ALIEN_GENERAL6":
                return EntityType.AlienGeneral6;
			// "SKILL" maps to Skill, a type that InitEntities does not register. The registered
			// GeneralSkill has no name in either switch.
			case "SKILL":
				return EntityType.Skill;
			default:
				return EntityType.None;
		}
	}

	/// <summary>
	/// ShellConfig is asked first. A null or empty answer falls through to the switch. Any type
	/// without a case, including Building, GeneralSkill and None, prints "UNKNOWN", and
	/// NameToEntityType reads that back as Unknown rather than the original type. Example: Academy2
	/// gives "ACADEMY_2", which NameToEntityType turns back into Academy2.
	/// </summary>
	public static string EntityTypeToName(EntityType inType)
	{
		var name = ShellConfig.EntityTypeToName(inType);
		// IsNullOrEmpty means an empty string from ShellConfig counts as no name, so the shell
		// cannot override a type's name with an empty one.
		if (!string.IsNullOrEmpty(name))
		{
			return name;
		}
		switch (inType)
		{
			case EntityType.Unknown:
				return "UNKNOWN";
			case EntityType.Worker:
				return "WORKER";
			case EntityType.Spy:
				return "SPY";
			case EntityType.Pilot:
				return "PILOT";
			case EntityType.Microchip:
				return "MICROCHIP";
			case EntityType.Minibot:
				return "MINIBOT";
			case EntityType.Habitat:
				return "HABITAT";
			case EntityType.Stadium:
				return "STADIUM";
			case EntityType.Turret:
				return "TURRET";
			case EntityType.NukePlant:
				return "NUKE_PLANT";
			case EntityType.NukePlant2:
				return "NUKE_PLANT_2";
			case EntityType.NukePlant3:
				return "NUKE_PLANT_3";
			case EntityType.Recreator:
				return "RECREATOR";
			case EntityType.MainBuilding:
				return "MAIN";
			case EntityType.Mine:
				return "MINE";
			case EntityType.PowerPlant:
				return "POWER_PLANT";
			case EntityType.BomberPlant:
				return "BOMBER_PLANT";
			case EntityType.BomberPlant2:
				return "BOMBER_PLANT_2";
			case EntityType.BomberPlant3:
				return "BOMBER_PLANT_3";
			case EntityType.BomberPlant4:
				return "BOMBER_PLANT_4";
			case EntityType.LaserPlant:
				return "LASER_PLANT";
			case EntityType.LaserPlant2:
				return "LASER_PLANT_2";
			case EntityType.LaserPlant3:
				return "LASER_PLANT_3";
			case EntityType.LaserPlant4:
				return "LASER_PLANT_4";
			case EntityType.RocketPlant:
				return "ROCKET_PLANT";
			case EntityType.RocketPlant2:
				return "ROCKET_PLANT_2";
			case EntityType.RocketPlant3:
				return "ROCKET_PLANT_3";
			case EntityType.RocketPlant4:
				return "ROCKET_PLANT_4";
			case EntityType.Desintegrator:
				return "DISINTEGRATOR";
			case EntityType.Desintegrator2:
				return "DISINTEGRATOR_2";
			case EntityType.Desintegrator3:
				return "DISINTEGRATOR_3";
			case EntityType.Desintegrator4:
				return "DISINTEGRATOR_4";
			case EntityType.Warehouse:
				return "WAREHOUSE";
			case EntityType.Starbase:
				return "STARBASE";
			case EntityType.StarbasePremium:
				return "STARBASE_PREMIUM";
			case EntityType.Laboratory:
				return "LABORATORY";
			case EntityType.Academy:
				return "ACADEMY";
			case EntityType.Academy2:
				return "ACADEMY_2";
			case EntityType.Academy3:
				return "ACADEMY_3";
			case EntityType.Laboratory2:
				return "LABORATORY_2";
			case EntityType.Laboratory3:
				return "LABORATORY_3";
			case EntityType.Mine2:
				return "MINE_2";
			case EntityType.Mine3:
				return "MINE_3";
			case EntityType.PowerPlantAntimatter:
				return "POWER_PLANT_ANTIMATTER";
			case EntityType.PowerPlantSolar:
				return "POWER_PLANT_SOLAR";
			case EntityType.Warehouse2:
				return "WAREHOUSE_2";
			case EntityType.Warehouse3:
				return "WAREHOUSE_3";
			case EntityType.MinibotsPlant:
				return "MINIBOTS_PLANT";
			case EntityType.MinibotsPlant2:
				return "MINIBOTS_PLANT_2";
			case EntityType.MinibotsPlant3:
				return "MINIBOTS_PLANT_3";
			case EntityType.MinibotsWarehouse:
				return "MINIBOTS_WAREHOUSE";
			case EntityType.MinibotsWarehouse2:
				return "MINIBOTS_WAREHOUSE_2";
			case EntityType.MinibotsWarehouse3:
				return "MINIBOTS_WAREHOUSE_3";
			case EntityType.Market:
				return "MARKET";
			case EntityType.WeaponProductionSupport:
				return "WEAPON_PRODUCTION_SUPPORT";
			case EntityType.WeaponProductionSupport2:
				return "WEAPON_PRODUCTION_SUPPORT_2";
			case EntityType.WeaponProductionSupport3:
				return "WEAPON_PRODUCTION_SUPPORT_3";
			case EntityType.StarbaseSupport:
				return "STARTBASE_SUPPORT";
			case EntityType.StarbaseSupport2:
				return "STARTBASE_SUPPORT_2";
			case EntityType.StarbaseSupport3:
				return "STARTBASE_SUPPORT_3";
			case EntityType.Building0:
				return "BUILDING0";
			case EntityType.Building1:
				return "BUILDING1";
			case EntityType.Building2:
				return "BUILDING2";
			case EntityType.Building3:
				return "BUILDING3";
			case EntityType.Building4:
				return "BUILDING4";
			case EntityType.Building5:
				return "BUILDING5";
			case EntityType.Building6:
				return "BUILDING6";
			case EntityType.Building7:
				return "BUILDING7";
			case EntityType.Building8:
				return "BUILDING8";
			case EntityType.Building9:
				return "BUILDING9";
			case EntityType.Minerals:
				return "MINERALS";
			case EntityType.Resource1:
				return "RESOURCE1";
			case EntityType.Resource2:
				return "RESOURCE2";
			case EntityType.Resource3:
				return "RESOURCE3";
			case EntityType.Resource4:
				return "RESOURCE4";
			case EntityType.Resource5:
				return "RESOURCE5";
			case EntityType.Resource6:
				return "RESOURCE6";
			case EntityType.Resource7:
				return "RESOURCE7";
			case EntityType.Resource8:
				return "RESOURCE8";
			case EntityType.Resource9:
				return "RESOURCE9";
			case EntityType.Resource10:
				return "RESOURCE10";
			case EntityType.Resource11:
				return "RESOURCE11";
			case EntityType.Resource12:
				return "RESOURCE12";
			case EntityType.Resource13:
				return "RESOURCE13";
			case EntityType.Resource14:
				return "RESOURCE14";
			case EntityType.Resource15:
				return "RESOURCE15";
			case EntityType.Resource16:
				return "RESOURCE16";
			case EntityType.Resource17:
				return "RESOURCE17";
			case EntityType.Resource18:
				return "RESOURCE18";
			case EntityType.Resource19:
				return "RESOURCE19";
			case EntityType.Currency1:
				return "CURRENCY1";
			case EntityType.Currency2:
				return "CURRENCY2";
			case EntityType.Deuterium:
				return "DEUTERIUM";
			case EntityType.Tritium:
				return "TRITIUM";
			case EntityType.Credits:
				return "CREDITS";
			case EntityType.DeuteriumDiscount:
				return "DEUTERIUM_DISCOUNT";
			case EntityType.TritiumDiscount:
				return "TRITIUM_DISCOUNT";
			case EntityType.CreditsDiscount:
				return "CREDITS_DISCOUNT";
			case EntityType.TritiumOutgoing:
				return "TRITIUM_OUTGOING";
			case EntityType.TritiumWithdrew:
				return "TRITIUM_WITHDREW";
			case EntityType.Pack:
				return "PACK";
			case EntityType.Improve:
				return "IMPROVE";
			case EntityType.Officer:
				return "OFFICER";
			case EntityType.Artifact:
				return "ARTIFACT";
			case EntityType.Contract:
				return "CONTRACT";
			case EntityType.Spier:
				return "SPIER";
			case EntityType.Warrior:
				return "WARRIOR";
			case EntityType.Operative:
				return "OPERATIVE";
			case EntityType.Cyborg:
				return "CYBORG";
			case EntityType.Navigator:
				return "NAVIGATOR";
			case EntityType.Defender:
				return "DEFENDER";
			case EntityType.Scientist:
				return "SCIENTIST";
			case EntityType.Boss:
				return "BOSS";

			case EntityType.Surprise:
				return "SURPRISE";

			case EntityType.QuestCard:
				return "QUEST";

			case EntityType.AlienGeneral1:
				return "ALIEN_GENERAL1";
			case EntityType.AlienGeneral2:
				return "ALIEN_GENERAL2";
			case EntityType.AlienGeneral3:
				return "ALIEN_GENERAL3";
			case EntityType.AlienGeneral4:
				return "ALIEN_GENERAL4";
			case EntityType.AlienGeneral5:
				return "ALIEN_GENERAL5";
			case EntityType.AlienGeneral6:
				return "ALIEN_GENERAL6";
			case EntityType.Skill:
				return "SKILL";
			default:
				return "UNKNOWN";
		}


	}

	public static string EntityTypeNameToConfigName(string name)
	{
		return "POWER_PLANT";
	}

	/// <summary>
	/// Scans the whole table on every call. The ArrayList holds the dictionary's int keys boxed as
	/// int, not EntityType values. Order follows Dictionary enumeration, which the type does not
	/// promise to match registration order. A category with no entries, or any call before
	/// InitEntities, gives an empty list. Example: the built-in entries give twenty keys for
	/// Resource, Minerals plus Resource1 to Resource19.
	/// </summary>
	public static ArrayList ReturnAllEntityTypeByCategory(EntityCategory inCategory)
	{
		var entityArray = new ArrayList();
		foreach (var item in EntityTypeDictionary)
		{
			if (item.Value.Category == inCategory)
			{
				entityArray.Add(item.Key);
			}
		}

		return entityArray;
	}

    /// <summary>
    /// Exact, case-sensitive match on short battle codes. "NONE" gives None, while any unlisted
    /// string, including "UNKNOWN" and null, gives Unknown. BattleTypeToString writes "UNKNOWN" for
    /// Unknown, so that pair still round-trips through the default.
    /// </summary>
    public static BattleType StringToBattleType(string str)
    {
        switch (str)
        {
            case "DM":
                return BattleType.DeathMatch;
            case "TDM":
                return BattleType.TeamDeathMatch;
            case "TDM1":
                return BattleType.TeamDeathMatch1;
            case "TDM2":
                return BattleType.TeamDeathMatch2;
            case "TDM3":
                return BattleType.TeamDeathMatch3;
            case "BF":
                return BattleType.BossFight;
            case "TR":
                return BattleType.Training;
            case "ROBBERY":
                return BattleType.Robbery;
            case "CAPTURE":
                return BattleType.Capture;
            case "TR_LEARNING":
                return BattleType.TrainingTutorial;
            case "DUEL":
                    return BattleType.Duel;
            case "STDM":
		            return BattleType.SmartTeamDeathMatch;
			case "QUEST":
				return BattleType.Quest;
            case "NONE":
                    return BattleType.None;
			default:
				return BattleType.Unknown;
        }
    }

	/// <summary>
	/// Inverse of StringToBattleType for every type it names. Example: TeamDeathMatch2 gives
	/// "TDM2", and StringToBattleType("TDM2") gives TeamDeathMatch2 back. Unlike the other
	/// converters here, it throws ArgumentOutOfRangeException for a value with no case instead of
	/// returning a fallback string. A new BattleType member needs a case here, or converting it
	/// fails at run time.
	/// </summary>
	public static string BattleTypeToString(BattleType type)
	{
		switch (type)
		{
			case BattleType.Unknown:
				{
					return "UNKNOWN";
				}

			case BattleType.DeathMatch:
				{
					return "DM";
				}
			case BattleType.TeamDeathMatch:
				{
					return "TDM";
				}
            case BattleType.TeamDeathMatch1:
                {
                    return "TDM1";
                }
            case BattleType.TeamDeathMatch2:
                {
                    return "TDM2";
                }
            case BattleType.TeamDeathMatch3:
                {
                    return "TDM3";
                }
            case BattleType.BossFight:
                {
                    return "BF";
                }

            case BattleType.Training:
                {
                    return "TR";
                }

            case BattleType.Robbery:
                {
                    return "ROBBERY";
                }

            case BattleType.Capture:
                {
                    return "CAPTURE";
                }

            case BattleType.TrainingTutorial:
                {
                    return "TR_LEARNING";
                }

            case BattleType.Duel:
                {
                    return "DUEL";
                }
			case BattleType.Quest:
				{
					return "QUEST";
				}

		    case BattleType.SmartTeamDeathMatch:
			    return "STDM";

		    case BattleType.None:
			    return "NONE";

            default:
				{
					throw new ArgumentOutOfRangeException();
				}
		}
	}

    /// <summary>
    /// Table lookup like EntityTypeToCategory. A type with no entry, or any type before
    /// InitEntities, reports false. Example: Credits and Surprise give true, while Minerals gives
    /// false because it is only base-storable.
    /// </summary>
    public static bool IsUserStorable(EntityType type)
    {
        Entity entry;
        if (EntityTypeDictionary.TryGetValue((int)type, out entry))
        {
            return entry.UserStorable;
        }

        return false;
    }
}
