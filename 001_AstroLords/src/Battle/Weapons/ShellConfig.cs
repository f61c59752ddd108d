/*
 * Holds a static table of the known shell types, built by Init, that maps each EntityType to its
 * shell model class, trajectory mode, server-side name, effect-cost flags, created drone type,
 * clone flag and an optional usage condition. CreateShell turns a server command packet into a
 * Shell object by looking up the type's row and calling the constructor of its model class, and
 * the other static helpers each read one column of the same rows. Init must run before any lookup,
 * because the list stays null until then. Sector, colour and category queries read WeaponConfig
 * rather than this table, and CanUseWeaponBySpecialConditions combines ship effects with a row's
 * usage condition.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Linq;
using Assets.Scripts.AstroLords.Config;
using UnityEngine;
using Debug = UnityEngine.Debug;

namespace Battle.Weapons
{
    public class ShellConfig
    {
        /// <summary>
        /// WeaponShootingIsDraggable returns true for Ballistic, Straight and Move, and false for
        /// None.
        /// </summary>
        public enum ShootTrajectorySettingsType { Ballistic, Straight, Move, None }

        /// <summary>
        /// Fixed tints, one per named weapon sector, returned by GetWeaponSectorColor; any sector
        /// without a case gets white instead.
        /// </summary>
        private static Color BasicWeaponColor = new Color(0f, 0.65f, 0.22f);
        private static Color Level1WeaponColor = new Color(0f, 0.48f, 0.717f);
        private static Color Level2WeaponColor = new Color(0.82f, 0.67f, 0f);
        private static Color Level3WeaponColor = new Color(0.61f, 0f, 0.1f);
        private static Color UniqueWeaponColor = new Color(0.721f, 0.121f, 0.596f);

        private readonly EntityType type;
        /// <summary>
        /// The exact class CreateShell instantiates; a null value means the row can never be built
        /// into a Shell.
        /// </summary>
        private readonly Type shellModelType;
        private readonly ShootTrajectorySettingsType shootTrajectorySettingsType;
        /// <summary>
        /// Name used in server data; NameToEntityType and EntityTypeToName translate through it,
        /// and InitShellEntities copies it into each Entity.
        /// </summary>
        private readonly String entityTypeName;
        /// <summary>
        /// Filled from the constructor's shellConsideredUsedOnAddEffect argument and reported by
        /// SubtractAmmoOnAddEffect.
        /// </summary>
        private readonly bool subtractAmmoOnAddEffect;
        private readonly bool subtractEnergyCooldownOnAddEffect;
        //If createdDroneType != NONE, shot with this shell is considered as a drone creation shot
        private readonly AstroLords.Domain.ShipType createdDroneType;
        private readonly bool createsViewClonesOnVolley;
        /// <summary>
        /// Extra condition evaluated last by CanUseWeaponBySpecialConditions; null means the row
        /// adds no condition of its own.
        /// </summary>
        private readonly Func<ShipBase, bool> canBeUsed;

        /// <summary>
        /// Filled by Init and null before it, so every lookup below needs Init to have run;
        /// searches are linear and the first matching row wins.
        /// </summary>
        private static List<ShellConfig> shells;

        /// <summary>
        /// init constructor
        /// </summary>
        /// <param name="type"> The type of the shell</param>
        /// <param name="shellModelType">The type of the shell model</param>
        /// <param name="shootTrajectorySettingsType">
        /// Indicates how to calculate trajectory.
        /// If shell trajectory calculated by server and transferred via data package, select option None.
        /// </param>
        /// <param name="entityTypeName">
        /// If shell name on the server differs from ingame shell  name, indicate server name.
        /// If no parameter explicitly indicated, it is considered that server name == ingame name
        /// if an entity is a consumable that becomes added when an effect ends, this setting should be true, 
        /// if ship pays for this in the direct way (energy, shield, crystals) this should be false
        /// </param>
        /// <param name="createdDroneType"> 
        /// NONE if this shell is not a drone creation shell
        /// </param>
        /// <param name="createsViewClonesOnVolley"> 
        /// a setting for clone mode; true if the shell creates a view clone on volley detection 
        /// </param>
        private ShellConfig(EntityType type,
                            Type shellModelType,
                            ShootTrajectorySettingsType shootTrajectorySettingsType,
                            String entityTypeName,
                            bool shellConsideredUsedOnAddEffect,
                            bool subtractEnergyCooldownOnAddEffect,
                            AstroLords.Domain.ShipType createdDroneType,
                            bool createsViewClonesOnVolley,
                            Func<ShipBase, bool> canBeUsed)
        {
            // Being private, the constructor is reached only from inside this class, here from
            // Init, so the rows in the list are the only instances.
            this.type = type;
            this.shellModelType = shellModelType;
            this.shootTrajectorySettingsType = shootTrajectorySettingsType;
            this.entityTypeName = entityTypeName;
            this.subtractAmmoOnAddEffect = shellConsideredUsedOnAddEffect;
            this.subtractEnergyCooldownOnAddEffect = subtractEnergyCooldownOnAddEffect;
            this.createdDroneType = createdDroneType;
            this.createsViewClonesOnVolley = createsViewClonesOnVolley;
            this.canBeUsed = canBeUsed;
        }

        /// <summary>
        /// Fills all weapons data and creates ShellConfig objects
        /// </summary>
        public static void Init()
        {
            // Assigning a new list means a second Init call replaces the earlier rows instead of
            // appending duplicates that the first-match lookups would then shadow.
            shells = new List<ShellConfig>();

            // Each row reads: entity type, model class, trajectory mode, server name,
            // ammo-on-effect flag, energy-cooldown-on-effect flag, created drone, view clones on
            // volley, usage condition. Dragon uses None, so WeaponShootingIsDraggable returns
            // false for it, while Bazooka below is Ballistic and returns true.
            shells.Add(new ShellConfig(EntityType.Dragon, typeof(RegularShell), ShootTrajectorySettingsType.None, "DRAGON",false,false, AstroLords.Domain.ShipType.NONE, true, null));
            shells.Add(new ShellConfig(EntityType.Bazooka, typeof(RegularShell), ShootTrajectorySettingsType.Ballistic, "BAZOOKA", false, false, AstroLords.Domain.ShipType.NONE, true, null));
            shells.Add(new ShellConfig(EntityType.Hell, typeof(RegularShell), ShootTrajectorySettingsType.Ballistic, "HELL", false, false, AstroLords.Domain.ShipType.NONE, true, null));
            shells.Add(new ShellConfig(EntityType.Cri, typeof(RegularShell), ShootTrajectorySettingsType.Ballistic, "CRI", false, false, AstroLords.Domain.ShipType.NONE, true, null));
            shells.Add(new ShellConfig(EntityType.MegaNuke, typeof(RegularShell), ShootTrajectorySettingsType.Ballistic, "MEGANUKE", false, false, AstroLords.Domain.ShipType.NONE, true, null));
            shells.Add(new ShellConfig(EntityType.Nuke, typeof(RegularShell), ShootTrajectorySettingsType.Ballistic, "NUKE", false, false, AstroLords.Domain.ShipType.NONE, true, null));
            shells.Add(new ShellConfig(EntityType.Maddog, typeof(RegularShell), ShootTrajectorySettingsType.Ballistic, "MADDOG", false, false, AstroLords.Domain.ShipType.NONE, true, null));
            shells.Add(new ShellConfig(EntityType.Gush, typeof(RegularShell), ShootTrajectorySettingsType.Ballistic, "GUSH", false, false, AstroLords.Domain.ShipType.NONE, true, null));
            shells.Add(new ShellConfig(EntityType.MineField, typeof(RegularShell), ShootTrajectorySettingsType.Ballistic, "BOMB", false, false, AstroLords.Domain.ShipType.NONE, true, null));
            shells.Add(new ShellConfig(EntityType.SuperBazooka, typeof(RegularShell), ShootTrajectorySettingsType.Ballistic, "SUPERBAZOOKA", false, false, AstroLords.Domain.ShipType.NONE, true, null));
            shells.Add(new ShellConfig(EntityType.Missile, typeof(RegularShell), ShootTrajectorySettingsType.Straight, "MISSILE", false, false, AstroLords.Domain.ShipType.NONE, true, null));
            shells.Add(new ShellConfig(EntityType.HomingMissile, typeof(RegularShell), ShootTrajectorySettingsType.Straight, "HOMING_MISSILE", false, false, AstroLords.Domain.ShipType.NONE, true, null));
            shells.Add(new ShellConfig(EntityType.ShipPortalShell, typeof(RegularShell), ShootTrajectorySettingsType.Straight, "SHIP_PORTAL" , false, false, AstroLords.Domain.ShipType.NONE, true, null));
            // Rows passing false for the clone flag, like this one, make
            // ShouldCreateViewClonesOnVolleyFire return false for their type.
            shells.Add(new ShellConfig(EntityType.DefenceField, typeof(DefenceFieldShell), ShootTrajectorySettingsType.Straight, "DEFENCE_FIELD", false, false, AstroLords.Domain.ShipType.NONE, false, null));
            shells.Add(new ShellConfig(EntityType.Immobilizer, typeof(ImmobilizerShell), ShootTrajectorySettingsType.Ballistic, "IMMOBILIZER", false, false, AstroLords.Domain.ShipType.NONE, true, null));
            shells.Add(new ShellConfig(EntityType.Immobilizer2, typeof(ImmobilizerShell), ShootTrajectorySettingsType.Ballistic, "IMMOVABILITY2", false, false, AstroLords.Domain.ShipType.NONE, true, null));
            shells.Add(new ShellConfig(EntityType.Bog, typeof(BogShell), ShootTrajectorySettingsType.Ballistic, "BOG", false, false, AstroLords.Domain.ShipType.NONE, true, null));
            shells.Add(new ShellConfig(EntityType.BlackHole, typeof(BlackHoleShell), ShootTrajectorySettingsType.Straight, "BLACK_HOLE", false, false, AstroLords.Domain.ShipType.NONE, true, null));
            shells.Add(new ShellConfig(EntityType.Barrier, typeof(ConstructionShell), ShootTrajectorySettingsType.Straight, "BARRIER", false, false, AstroLords.Domain.ShipType.NONE, true, null));
            // Drone rows set the ammo-on-effect flag, name the ShipType they spawn, which makes
            // IsDroneShell true and lets GetDronesParentShell map the drone back to this shell,
            // and gate firing through the ship's CanShootDrone for the same shell type.
            shells.Add(new ShellConfig(EntityType.CrazyDroneShell, typeof(ConstructionShell), ShootTrajectorySettingsType.Straight, "CRAZY_DRONE", true, false, AstroLords.Domain.ShipType.CRAZY_DRONE, true, x => x.CanShootDrone(EntityType.CrazyDroneShell)));
            shells.Add(new ShellConfig(EntityType.WormLaserDroneShell, typeof(ConstructionShell), ShootTrajectorySettingsType.Straight, "BPROBE", true, false, AstroLords.Domain.ShipType.WORM_LASER_DRONE, true, x => x.CanShootDrone(EntityType.WormLaserDroneShell)));
            shells.Add(new ShellConfig(EntityType.MomentalLaserDroneShell, typeof(ConstructionShell), ShootTrajectorySettingsType.Straight, "MOMENTAL_LASER_DRONE", true, false, AstroLords.Domain.ShipType.MOMENTAL_LASER_DRONE, true, x => x.CanShootDrone(EntityType.MomentalLaserDroneShell)));
            shells.Add(new ShellConfig(EntityType.HealingShieldDroneShell, typeof(ConstructionShell), ShootTrajectorySettingsType.Straight, "SHIELD_HEALING_DRONE", true, false, AstroLords.Domain.ShipType.SHIELD_HEALING_DRONE, true, x => x.CanShootDrone(EntityType.HealingShieldDroneShell)));
            shells.Add(new ShellConfig(EntityType.DamageShieldDroneShell, typeof(ConstructionShell), ShootTrajectorySettingsType.Straight, "SHIELD_DAMAGE_DRONE", true, false, AstroLords.Domain.ShipType.SHIELD_DAMAGE_DRONE, true, x => x.CanShootDrone(EntityType.DamageShieldDroneShell)));
            shells.Add(new ShellConfig(EntityType.HealingDroneShell, typeof(ConstructionShell), ShootTrajectorySettingsType.Straight, "HEALER_DRONE", true, false, AstroLords.Domain.ShipType.HEALING_DRONE, true, x => x.CanShootDrone(EntityType.HealingDroneShell)));
            shells.Add(new ShellConfig(EntityType.MomentalLaser, typeof(MomentalLaserShell), ShootTrajectorySettingsType.Straight, "LASER", false, false, AstroLords.Domain.ShipType.NONE, true, null));
            shells.Add(new ShellConfig(EntityType.MomentalHealer, typeof(MomentalLaserShell), ShootTrajectorySettingsType.Straight, "MOMENTAL_HEALER", false, false, AstroLords.Domain.ShipType.NONE, true, null));
            shells.Add(new ShellConfig(EntityType.HealthLaser, typeof(MomentalLaserShell), ShootTrajectorySettingsType.Straight, "HEALTH_LASER", false, false, AstroLords.Domain.ShipType.NONE, true, null));
            shells.Add(new ShellConfig(EntityType.DeathRay, typeof(DeathRayShell), ShootTrajectorySettingsType.Straight, "DEATH_LASER", false, false, AstroLords.Domain.ShipType.NONE, false, null));
            shells.Add(new ShellConfig(EntityType.Hedgehog, typeof(RegularShell), ShootTrajectorySettingsType.None, "HEDGEHOG", false, false, AstroLords.Domain.ShipType.NONE, true, null));
            shells.Add(new ShellConfig(EntityType.WormLaser, typeof(RegularShell), ShootTrajectorySettingsType.Straight, "WORM", false, false, AstroLords.Domain.ShipType.NONE, true, null));
            shells.Add(new ShellConfig(EntityType.Healer, typeof(RegularShell), ShootTrajectorySettingsType.Straight, "HEALER", false, false, AstroLords.Domain.ShipType.NONE, true, null));
            shells.Add(new ShellConfig(EntityType.MineDeployed, typeof(MineFieldShell), ShootTrajectorySettingsType.None, "MINE_DEPLOYED", false, false, AstroLords.Domain.ShipType.NONE, true, null));
            shells.Add(new ShellConfig(EntityType.CrystalSpawner, typeof(RegularShell), ShootTrajectorySettingsType.Ballistic, "CRISTAL_SPAWNER", false, false, AstroLords.Domain.ShipType.NONE, true, null));
            shells.Add(new ShellConfig(EntityType.RandomSpawner, typeof(RegularShell), ShootTrajectorySettingsType.Ballistic, "RANDOM_SPAWNER", false, false, AstroLords.Domain.ShipType.NONE, true, null));
            shells.Add(new ShellConfig(EntityType.LavaSpawner, typeof(RegularShell), ShootTrajectorySettingsType.Ballistic, "LAVA_SPAWNER", false, false, AstroLords.Domain.ShipType.NONE, true, null));
            shells.Add(new ShellConfig(EntityType.Bomber, typeof(BombersShell), ShootTrajectorySettingsType.Straight, "BOMBER", false, false, AstroLords.Domain.ShipType.NONE, false, null));
            shells.Add(new ShellConfig(EntityType.Fighter, typeof(FightersShell), ShootTrajectorySettingsType.Straight, "FIGHTER", false, false, AstroLords.Domain.ShipType.NONE, false, null));
            shells.Add(new ShellConfig(EntityType.HighDensityBeam, typeof(MomentalLaserShell), ShootTrajectorySettingsType.Straight, "HIGH_DENSITY_BEAM", false, false, AstroLords.Domain.ShipType.NONE, true, null));
            shells.Add(new ShellConfig(EntityType.BlinkLaser, typeof(MomentalLaserShell), ShootTrajectorySettingsType.Straight, "BLINK_LASER", false, false, AstroLords.Domain.ShipType.NONE, true, null));
            shells.Add(new ShellConfig(EntityType.IonMirrorShell, typeof(DefenceFieldShell), ShootTrajectorySettingsType.Straight, "ION_MIRROR", false, false, AstroLords.Domain.ShipType.NONE, false, null));
            shells.Add(new ShellConfig(EntityType.PenetrateWormShell, typeof(RegularShell), ShootTrajectorySettingsType.Straight, "PENETRATE_WORM", false, false, AstroLords.Domain.ShipType.NONE, true, null));
            shells.Add(new ShellConfig(EntityType.MachieneGunLaserShell, typeof(MomentalLaserShell), ShootTrajectorySettingsType.Straight, "MACHINE_GUN_LASER", false, false, AstroLords.Domain.ShipType.NONE, true, null));
            
            // * Not real weapons (workarounds for effects' add events)
            shells.Add(new ShellConfig(EntityType.UnlimitedEnergyShell, null, ShootTrajectorySettingsType.None, "UNLIMITED_ENERGY", true, true, AstroLords.Domain.ShipType.NONE, false, x => CanUseSelfDamageShell(x, EntityType.UnlimitedEnergyShell)));
            // These rows have no model class, so CreateShell returns null for them; their
            // condition compares the ship's current shield and health fractions with the minimums
            // in WeaponConfig through CanUseSelfDamageShell.
            shells.Add(new ShellConfig(EntityType.UnlimitedHealthShell, null, ShootTrajectorySettingsType.None, "UNLIMITED_HEALTH", true, true, AstroLords.Domain.ShipType.NONE, false, x => CanUseSelfDamageShell(x, EntityType.UnlimitedHealthShell)));
            shells.Add(new ShellConfig(EntityType.Disspell, null, ShootTrajectorySettingsType.None, "DISPEL", true, true, AstroLords.Domain.ShipType.NONE, false, null)); // * This is shell is not actually created, don't worry about its trajectory
            shells.Add(new ShellConfig(EntityType.HealthDamageLaserDroneShell, typeof(ConstructionShell), ShootTrajectorySettingsType.Straight, "HEALTH_DAMAGE_LASER_DRONE", true, false, AstroLords.Domain.ShipType.HEALTH_DAMAGE_LASER_DRONE, true, x => x.CanShootDrone(EntityType.HealthDamageLaserDroneShell)));

            // * Built in UI and DB as weapon item, but actually it is done offline.
            //   Thus doesn't need a trajectory or should be added as shot to Room's shell manager
            shells.Add(new ShellConfig(EntityType.Move, null, ShootTrajectorySettingsType.Move, "MOVE", false, false, AstroLords.Domain.ShipType.NONE, false, null));
            // Shield is usable only while the ship's shield is not full; like the other rows with
            // a null model class, it cannot be built by CreateShell.
            shells.Add(new ShellConfig(EntityType.Shield, null, ShootTrajectorySettingsType.None, "SHIELD", false, false, AstroLords.Domain.ShipType.NONE, false, x => !x.ShieldIsFull));
            shells.Add(new ShellConfig(EntityType.InvisibilityWeapon, null, ShootTrajectorySettingsType.None, "INVISIBILITY", true, true, AstroLords.Domain.ShipType.NONE, false, null));
            shells.Add(new ShellConfig(EntityType.CenterNuke, null, ShootTrajectorySettingsType.None, "CENTER_NUKE", false, false, AstroLords.Domain.ShipType.NONE, false, null));
            // * End
        }

        /// <summary>
        /// The packet's "id" becomes the shell id, a trajectory is built from its "trajectory"
        /// entry when present, and the row's model class picks the constructor. Returns null with a
        /// log when the type has no row or when its model class matches no branch, which includes
        /// every row with a null model class such as Move or Shield.
        /// </summary>
        public static Shell CreateShell(Astrolords.Datatypes.CommandData shellData, long CreationServerTime, EntityType shellType, long ownerId)
        {
            var config = GetConfig(shellType);
            if (config == null)
            {
                Debug.Log("CreateShell failed for shell=" + shellType + ", no config found");
                return null;
            }

            Shell shell;
            int id = shellData.GetInt("id");
            // CreationServerTime goes to the trajectory factory together with the packet's
            // trajectory data; a packet without "trajectory" leaves the trajectory null for every
            // branch below.
            Battle.TrajectoryMath.Trajectory trajectory = shellData.ContainsKey("trajectory") ?
                Battle.TrajectoryMath.Trajectory.CreateTrajectory(shellData.GetCommandData("trajectory"),CreationServerTime, null) : null;

            // The chain compares exact Type objects, so a class not listed falls to the final else
            // even if it derives from a listed one. DefenceFieldShell takes the packet's "size"
            // when present and 152 otherwise. The cast to LinearTrajectory for MomentalLaserShell
            // passes a null trajectory through but throws InvalidCastException for any other
            // trajectory kind.
            if (config.shellModelType == typeof(RegularShell))
                shell = new RegularShell(id, shellType, trajectory);
            else if (config.shellModelType == typeof(BogShell))
                shell = new BogShell(id, shellType, trajectory);
            else if (config.shellModelType == typeof(DefenceFieldShell))
                shell = new DefenceFieldShell(id, shellType, trajectory, shellData.ContainsKey("size") ? shellData.GetInt("size") : 152);
            else if (config.shellModelType == typeof(ImmobilizerShell))
                shell = new ImmobilizerShell(id, shellType, trajectory);
            else if (config.shellModelType == typeof(BlackHoleShell))
                shell = new BlackHoleShell(id, shellType, trajectory);
            else if (config.shellModelType == typeof(ConstructionShell))
                shell = new ConstructionShell(id, shellType, trajectory);
            else if (config.shellModelType == typeof(MomentalLaserShell))
                shell = new MomentalLaserShell(id, shellType, (Battle.TrajectoryMath.LinearTrajectory)trajectory);
            else if (config.shellModelType == typeof(DeathRayShell))
            {
                // Death rays ignore the trajectory and are built from an arc description: a centre
                // point (the Vector2 to Vector3 conversion leaves z at 0), a radius, start and end
                // angles, a turning direction, and creation and end times.
                var pos = (Vector3)shellData.GetVector2("pos");
                int radiusStart = shellData.GetInt("radius");
                int angleStart = shellData.GetInt("angleStart");
                int angleEnd = shellData.GetInt("angleEnd");
                bool isCCW = shellData.GetBool("ccw");
                long creationTime = shellData.GetLong("creationTime");
                long endTime = shellData.GetLong("endTime");
                shell = new DeathRayShell(id, shellType, pos, radiusStart, angleStart, angleEnd, isCCW, creationTime, endTime);
            }
            else if (config.shellModelType == typeof(MineFieldShell))
                shell = new MineFieldShell(id, shellType, trajectory);
            else if (config.shellModelType == typeof(BombersShell))
                shell = new BombersShell(id, shellType, trajectory);
            else if (config.shellModelType == typeof(FightersShell))
                shell = new FightersShell(id, shellType, trajectory);
            else
            {
                Debug.Log("CreateShell failed for shell=" + shellType + ", no shells of this type can be created");
                return null;
            }

            return shell;
        }

        /// <summary>
        /// Types without a row fall back to None, so callers cannot tell an unknown type from one
        /// configured as None.
        /// </summary>
        public static ShootTrajectorySettingsType GetTrajectorySettingsType(EntityType shell)
        {
            ShellConfig config = GetConfig(shell);
            if (config != null)
                return config.shootTrajectorySettingsType;
            return ShootTrajectorySettingsType.None;
        }

        /// <summary>
        /// Example: Missile is Straight and yields true; Hedgehog is None and yields false, as does
        /// any type without a row.
        /// </summary>
        public static bool WeaponShootingIsDraggable(EntityType shell)
        {
            var type = GetTrajectorySettingsType(shell);
            switch (type)
            {
                case ShootTrajectorySettingsType.Ballistic:
                case ShootTrajectorySettingsType.Straight:
                case ShootTrajectorySettingsType.Move:
                    return true;
                default:
                    return false;
            }
        }


        /// <summary>
        /// Writes one Shell-category Entity per row, keyed by the enum's integer value, overwriting
        /// any entry already stored under that key.
        /// </summary>
        public static void InitShellEntities(Dictionary<int, Entity> EntityTypeDictionary)
        {
            foreach (var shell in shells)
            {
                EntityTypeDictionary[(int) shell.type] = new Entity(shell.type, EntityCategory.Shell, false, true, false, shell.entityTypeName);
            }
        }

        /// <summary>
        /// Exact, case-sensitive match against the server names; the first matching row wins and
        /// unknown names give EntityType.None. Example: "BOMB" gives MineField.
        /// </summary>
        public static EntityType NameToEntityType(string inName)
        {
            foreach (var shell in ShellConfig.shells)
            {
                if (shell.entityTypeName == inName)
                {
                    return shell.type;
                }
            }
            return EntityType.None;
        }

        /// <summary>
        /// Reverse of NameToEntityType; types without a row give an empty string.
        /// </summary>
        public static string EntityTypeToName(EntityType inType)
        {
            foreach (var shell in shells)
            {
                if (shell.type == inType)
                {
                    return shell.entityTypeName;
                }
            }
            return string.Empty;
        }

        /// <summary>
        /// Returns null when the type has no row. SubtractAmmoOnAddEffect,
        /// SubtractEnergyCooldownOnAddEffect, IsDroneShell, GetShellsDrone and
        /// ShouldCreateViewClonesOnVolleyFire read fields of the result directly, so they require a
        /// type that has a row.
        /// </summary>
        private static ShellConfig GetConfig(EntityType type)
        {
            return shells.FirstOrDefault(s => s.type == type);
        }

        public static bool SubtractAmmoOnAddEffect(EntityType entityType)
        {
            return GetConfig(entityType).subtractAmmoOnAddEffect;
        }

        public static bool SubtractEnergyCooldownOnAddEffect(EntityType entityType)
        {
            return GetConfig(entityType).subtractEnergyCooldownOnAddEffect;
        }

        public static bool IsDroneShell(EntityType type)
        {
            return GetConfig(type).createdDroneType != AstroLords.Domain.ShipType.NONE;
        }

        /// <summary>
        /// Walks the Shell-category entity types in the order Entity returns them and gives the
        /// first whose row creates the given drone, or EntityType.None; each type walked needs a
        /// row here because the result of GetConfig is read directly. Example: WORM_LASER_DRONE
        /// maps back to WormLaserDroneShell.
        /// </summary>
        public static EntityType GetDronesParentShell(AstroLords.Domain.ShipType drone)
        {
            foreach (EntityType entityType in Entity.ReturnAllEntityTypeByCategory(EntityCategory.Shell))
            {
                if(GetConfig(entityType).createdDroneType == drone)
                    return entityType;
            }
            return EntityType.None;
        }

        public static AstroLords.Domain.ShipType GetShellsDrone(EntityType droneShell)
        {
            return GetConfig(droneShell).createdDroneType;
        }

        /// <summary>
        /// Types absent from WeaponConfig yield Undefined; otherwise the stored sector number is
        /// cast straight to the WeaponSector enum.
        /// </summary>
        public static AstroLords.Domain.WeaponSector GetShellSector(EntityType shell)
        {
            if (!WeaponConfig.Instance.GetConfigExists(shell))
                return AstroLords.Domain.WeaponSector.Undefined;

            var shellConfig = WeaponConfig.Instance.GetConfig(shell);
            return (AstroLords.Domain.WeaponSector)shellConfig.sector;
        }

        public static bool ShouldCreateViewClonesOnVolleyFire(EntityType shell)
        {
            return GetConfig(shell).createsViewClonesOnVolley;
        }

        public static Color GetWeaponSectorColor(EntityType shellType)
        {
            // Example: a type with no WeaponConfig entry gets sector Undefined, which reaches the
            // default case of the overload below and yields white with a log line.
            return GetWeaponSectorColor(GetShellSector(shellType));
        }

        /// <summary>
        /// Each of the five named sectors maps to its fixed colour; any other value, Undefined
        /// included, logs and returns white.
        /// </summary>
        public static Color GetWeaponSectorColor(AstroLords.Domain.WeaponSector sector)
        {
            Color color = Color.white;
            switch (sector)
            {
                case AstroLords.Domain.WeaponSector.Basic:
                    color = BasicWeaponColor;
                    break;
                case AstroLords.Domain.WeaponSector.Level1:
                    color = Level1WeaponColor;
                    break;
                case AstroLords.Domain.WeaponSector.Level2:
                    color = Level2WeaponColor;
                    break;
                case AstroLords.Domain.WeaponSector.Level3:
                    color = Level3WeaponColor;
                    break;
                case AstroLords.Domain.WeaponSector.Unique:
                    color = UniqueWeaponColor;
                    break;
                default:
                    Debug.Log("No sector color found for sector " + sector);
                    return Color.white;
            }

            return color;
        }


        /// <summary>
        /// Checks run in a fixed order and the first one that blocks wins: retreating or
        /// Disability2 blocks every weapon, Disability or AnotherDimension leave only Disspell, and
        /// ImmortalityAfterJoin leaves only Move. Example: a ship with both Disability and
        /// ImmortalityAfterJoin trying Disspell passes the third check but fails the fourth, so the
        /// result is false.
        /// </summary>
        public static bool CanUseWeaponBySpecialConditions(ShipBase ship, EntityType type)
        {
            if (ship.IsRetreating)
                return false;

            if (ship.HasEffect(Battle.Effects.EffectType.Disability2))
                return false;

            if (ship.HasEffect(Battle.Effects.EffectType.Disability) || ship.HasEffect(Battle.Effects.EffectType.AnotherDimension))
            {
                if (type != EntityType.Disspell)
                    return false;
            }

            if (ship.HasEffect(Battle.Effects.EffectType.ImmortalityAfterJoin) && type != EntityType.Move)
            {
                return false;
            }

            // Once the effect checks pass, types without a row and rows without a condition are
            // allowed; otherwise the row's condition decides.
            var config = GetConfig(type);
            if (config == null)
                return true;

            var canBeUsedFunc = config.canBeUsed;
            if (canBeUsedFunc == null)
                return true;

            return canBeUsedFunc(ship);
        }

        /// <summary>
        /// Both limits are optional: a missing shieldFactor or healthFactor property imposes
        /// nothing, and when both exist both must hold. A fraction equal to the minimum passes,
        /// since only a strictly larger minimum refuses. Example: shieldFactor 0.5 with 40 of 100
        /// shield gives 0.4, so the shell is refused.
        /// </summary>
        private static bool CanUseSelfDamageShell(ShipBase ship, EntityType shell)
        {
            AppUtils.Assert(shell == EntityType.UnlimitedEnergyShell || shell == EntityType.UnlimitedHealthShell, "Unsupported self-damage shell");

            var connfig = WeaponConfig.Instance.GetConfig(shell);

            if (connfig.ContainsProperty(AstroLords.Domain.WeaponConfigProperty.shieldFactor))
            {
                float minShieldFactor = connfig.GetFloatProperty(AstroLords.Domain.WeaponConfigProperty.shieldFactor);
                // Casting the numerator to float keeps the division fractional, so 40 of 100 gives
                // 0.4 even when the HP values are integers.
                float shipShieldFeactor = (float)ship.CurrShieldHP / ship.MaxShieldHP;
                if (minShieldFactor > shipShieldFeactor)
                    return false;
            }
            if (connfig.ContainsProperty(AstroLords.Domain.WeaponConfigProperty.healthFactor))
            {
                float minHealthFactor = connfig.GetFloatProperty(AstroLords.Domain.WeaponConfigProperty.healthFactor);
                float shipHealthFeactor = (float)ship.CurrHP / ship.MaxHP;
                if (minHealthFactor > shipHealthFeactor)
                    return false;
            }
            return true;
        }

        /// <summary>
        /// Gives NONE when WeaponConfig has no entry for the type.
        /// </summary>
        public static AstroLords.Domain.WeaponCategory GetWeaponCategory(EntityType shell)
        {
            var config = WeaponConfig.Instance.GetConfig(shell);

            return config != null ? config.category : AstroLords.Domain.WeaponCategory.NONE;
        }
    }
}
