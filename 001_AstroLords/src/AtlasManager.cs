/*
 * Maps game entities, ships, currencies, missions, buildings and buff predicates to sprite names
 * and to the UIAtlas that holds them, and on the desktop UI loads and tracks a set of managed
 * atlases. PreloadAtlases must run first: on the desktop it fills ManagedAtlasesByName, and on the
 * mobile UI it loads only two atlases into fields; most atlas members read one or the other.
 * PreloadingAtlasTextures is a coroutine that walks the managed atlases one at a time, updating
 * the counter and current-atlas fields that AtlasPreloadingProgress reads. RetainAtlas and
 * ReleaseAtlas pass widget tracking to a ManagedAtlas only while DLC.ManageMemory is on. The
 * sprite-name lookups branch on AppGlobalVariables.MobileUI because the two layouts use different
 * atlases and sprite names.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using Assets.Scripts.AstroLords.Config;
using static AstroLords.Domain.ShipsConfig;
using Assets.Scripts.Clean.Configuration;
using AstroLords.Domain;
using AstroLords.Domain.Improves;
using AstroLords.Domain.Missions;
using AstroLords.Quests;
using System.Linq;
using UnityEngine;

/// <summary>
/// All state lives in static fields, so every caller shares one set of loaded atlases and one
/// preloading progress.
/// </summary>
public static class AtlasManager
{
    #region Atlas name constants
    /// <summary>
    /// These names are keys into ManagedAtlasesByName and must match the loaded UIAtlas object's
    /// name, because PreloadAtlases keys entries by atlas.name and not by resource path.
    /// </summary>
    public const string MainGUIAtlas = "MainGUIAtlas";
    public const string HangarAtlas = "HangarAtlas";
    public const string PremiumAtlas = "PremiumAtlas";
    /// <summary>
    /// MobileAtlas and MobileIconsAtlas are never put in the managed dictionary; when MobileUI is
    /// on, GetAtlasByName resolves only these two names, returning the fields that PreloadAtlases
    /// filled.
    /// </summary>
    public const string MobileAtlas = "MobileAtlas";
    public const string MobileIconsAtlas = "MobileIconsAtlas";
    #endregion

    /// <summary>
    /// If buildings picture name ends with this suffix it must be drawn with glow effect.
    /// </summary>
    private const string BuildingGlowSuffix = "_glow";
    /// <summary>
    /// Placeholder sprite name returned when no picture is configured: by GetShellIcon for a
    /// missing localization key, by LanguageSprite for an unknown code and by the desktop branch of
    /// GetEntityPicName for Resource11 to Resource19.
    /// </summary>
    public const string UnderConstruction = "UC";

    /// <summary>
    /// Prefix for the sector bubble sprites in kQuarterColors; for example kBubble + "red" gives
    /// "buble_red".
    /// </summary>
    private const string kBubble = "buble_";

    /// <summary>
    /// Null until PreloadAtlases runs on the desktop UI; members that read it without a null check
    /// require that call to have happened first.
    /// </summary>
    private static Dictionary<string, ManagedAtlas> ManagedAtlasesByName;

    /// <summary>
    /// Maps each atlas resource path (the key, passed to Resources.Load) to its texture path.
    /// GetAtlasTexturePath(atlasPath, qualityLevel) prefixes the value with a quality folder, and
    /// TextureNames keeps only its last segment. In every entry the two paths are the same string.
    /// Adding an entry here adds that atlas to loading and preloading, as PreloadAtlases iterates
    /// these keys.
    /// </summary>
    private static readonly Dictionary<string, string> _atlasAndTexturePaths = new Dictionary<string, string>
                                                                            {
                                                                                {
                                                                                    "ManagedAtlases/AwardsAtlas/AwardsAtlas",
                                                                                    "ManagedAtlases/AwardsAtlas/AwardsAtlas"
                                                                                    },
                                                                                {
                                                                                    "ManagedAtlases/BuildingsAtlas/BuildingsAtlas",
                                                                                    "ManagedAtlases/BuildingsAtlas/BuildingsAtlas"
                                                                                    },
                                                                                {
                                                                                    "ManagedAtlases/GeneralInfoAtlas/GeneralInfoAtlas",
                                                                                    "ManagedAtlases/GeneralInfoAtlas/GeneralInfoAtlas"
                                                                                    },
                                                                                {
                                                                                    "ManagedAtlases/HangarAtlas/HangarAtlas",
                                                                                    "ManagedAtlases/HangarAtlas/HangarAtlas"
                                                                                    },
                                                                                {
                                                                                    "ManagedAtlases/MissionsAtlas/MissionsAtlas",
                                                                                    "ManagedAtlases/MissionsAtlas/MissionsAtlas"
                                                                                    },
                                                                                {
                                                                                    "ManagedAtlases/LevelUpAtlas/LevelUpAtlas",
                                                                                    "ManagedAtlases/LevelUpAtlas/LevelUpAtlas"
                                                                                    },
																				{
																				    "ManagedAtlases/MainGUIAtlas/MainGUIAtlas",
																					"ManagedAtlases/MainGUIAtlas/MainGUIAtlas"
																				    },
                                                                                {
                                                                                    "ManagedAtlases/PremiumAtlas/PremiumAtlas",
                                                                                    "ManagedAtlases/PremiumAtlas/PremiumAtlas"
                                                                                    },
                                                                                {
                                                                                    "ManagedAtlases/ScienceAtlas/ScienceAtlas",
                                                                                    "ManagedAtlases/ScienceAtlas/ScienceAtlas"
                                                                                    },
                                                                                {
                                                                                    "ManagedAtlases/ShipGUIAtlas/ShipGUIAtlas",
                                                                                    "ManagedAtlases/ShipGUIAtlas/ShipGUIAtlas"
                                                                                    },
                                                                                {
                                                                                    "ManagedAtlases/SkillsAtlas/SkillsAtlas",
                                                                                    "ManagedAtlases/SkillsAtlas/SkillsAtlas"
                                                                                    },
                                                                            };

    #region Managed atlases

    /// <summary>
    /// Number of atlases PreloadingAtlasTextures has finished in its current run; reset to 0 at the
    /// start of each run that does not exit early.
    /// </summary>
    private static int _atlasesPreloaded = 0;
    /// <summary>
    /// Atlas the preloading loop is working on, read by AtlasPreloadingProgress for its fractional
    /// part; null before any run and after a run completes.
    /// </summary>
    private static ManagedAtlas _currentlyPreloadingAtlas = null;

    /// <summary>
    /// Set only on the mobile UI, by PreloadAtlases; GetAtlasByName returns these directly.
    /// </summary>
    private static UIAtlas _mobileAtlas;
    private static UIAtlas _mobileIconsAtlas;

    /// <summary>
    /// On the mobile UI it loads the two mobile atlases on every call and returns without building
    /// the managed dictionary. On the desktop it runs once: a second call finds the dictionary
    /// already created and returns at once.
    /// </summary>
    public static void PreloadAtlases()
    {
        if (AppGlobalVariables.MobileUI)
        {
            // Resources.Load returns null when nothing is at the path, and the as-cast also yields
            // null for an asset of another type; GetAtlasByName then hands that null to callers.
            _mobileAtlas = Resources.Load("UI/Mobile/Atlases/MobileAtlas", typeof(UIAtlas)) as UIAtlas;
            _mobileIconsAtlas = Resources.Load("UI/Mobile/Atlases/MobileIconsAtlas", typeof(UIAtlas)) as UIAtlas;
            return;
        }

        if (ManagedAtlasesByName != null)
        {
            return;
        }
        // Created before the loop, so even if some atlases fail to load the dictionary exists and
        // later calls return early instead of retrying.
        ManagedAtlasesByName = new Dictionary<string, ManagedAtlas>();
        foreach (var atlasPath in AtlasPathes)
        {
            var atlas = Resources.Load(atlasPath, typeof (UIAtlas)) as UIAtlas;
            if (atlas == null)
            {
                // A missing atlas is only logged and skipped, so later lookups of its name get
                // null from GetAtlasByName and are not counted by the progress and preload
                // members.
                Debug.LogError("AtlasManager: atlas not found by path: " + atlasPath);
            }
            else
            {
                // Keyed by the loaded asset's name, not by its path; two paths whose atlases share
                // a name would make Add throw ArgumentException. The texture path comes from the
                // same table entry.
                ManagedAtlasesByName.Add(atlas.name, new ManagedAtlas(atlas, GetAtlasTexturePath(atlasPath), DLC.ManageMemory));
            }
        }

        // With memory management off, texture quality is set once here for every managed atlas;
        // with it on, this step is skipped and UpdateAtlasesQuality asserts against being called.
        if (!DLC.ManageMemory)
        {
            UpdateAtlasesQuality();
        }
    }

    /// <summary>
    /// A no-op on the mobile UI. Otherwise it asks every managed atlas to refresh its texture
    /// quality; it reads ManagedAtlasesByName without a null check, so PreloadAtlases must have run
    /// on the desktop first.
    /// </summary>
    public static void UpdateAtlasesQuality()
    {
        if (AppGlobalVariables.MobileUI) return;
        AppUtils.Assert(!DLC.ManageMemory, "Shouldn't update atalases quality manually while DLC.ManageMemory on. It should be updated in UIWidget.Retain instead");
        foreach (ManagedAtlas managedAtlas in ManagedAtlasesByName.Values)
        {
            managedAtlas.UpdateTextureQuality();
        }
    }

    /// <summary>
    /// Builds a new list on every read, in the dictionary's enumeration order, so callers can
    /// change the list without touching the table.
    /// </summary>
    public static List<string> AtlasPathes { get { return _atlasAndTexturePaths.Keys.ToList(); } }

    /// <summary>
    /// Throws KeyNotFoundException for a path not in _atlasAndTexturePaths; PreloadAtlases only
    /// passes keys taken from AtlasPathes.
    /// </summary>
    public static string GetAtlasTexturePath(string atlasPath)
    {
        return _atlasAndTexturePaths[atlasPath];
    }

    /// <summary>
    /// Texture file names without folders; for example "ManagedAtlases/SkillsAtlas/SkillsAtlas"
    /// becomes "SkillsAtlas".
    /// </summary>
    public static List<string> TextureNames { get {return _atlasAndTexturePaths.Values.Select(x => TexturePathToTextureName(x)).ToList();} }

    /// <summary>
    /// Prefixes the texture path with a quality folder: qualityLevel "X" with the skills atlas path
    /// gives "X/ManagedAtlases/SkillsAtlas/SkillsAtlas". Throws for an unknown atlas path, like the
    /// one-argument overload.
    /// </summary>
    public static string GetAtlasTexturePath(string atlasPath, string qualityLevel)
    {
        return qualityLevel + "/" + _atlasAndTexturePaths[atlasPath];
    }

    /// <summary>
    /// Returns the text after the last slash. With no slash, LastIndexOf gives -1, so Substring(0)
    /// returns the whole string; a trailing slash gives an empty string.
    /// </summary>
    public static string TexturePathToTextureName(string texturePath)
    {
        return texturePath.Substring(texturePath.LastIndexOf("/") + 1);
    }

    /// <summary>
    /// True before preloading (null dictionary) or when every managed atlas reports IsCached; All
    /// is also true for an empty dictionary.
    /// </summary>
    public static bool AreAtlasesCached
    {
        get
        {
            return ManagedAtlasesByName == null || ManagedAtlasesByName.Values.All(atlas => atlas.IsCached);
        }
    }

    /// <summary>
    /// Unlike AreAtlasesCached it has no null check, so it needs PreloadAtlases to have run on the
    /// desktop first.
    /// </summary>
    public static bool AreAtlasesLoaded
    {
        get
        {
            return ManagedAtlasesByName.Values.All(atlas => atlas.IsTexturePreloaded);
        }
    }

    /// <summary>
    /// Coroutine whose nested waits are started on DLC.Instance. With leaveInMemory true each
    /// texture stays loaded; with false each texture this run loads itself is unloaded right after,
    /// and the early exit checks IsCached instead of IsTexturePreloaded.
    /// </summary>
    public static IEnumerator PreloadingAtlasTextures(bool leaveInMemory)
    {
        // && binds tighter than ||, so this reads as (keep and all loaded) or (do not keep and all
        // cached); on that exit the progress fields keep whatever values they had.
        if (leaveInMemory && AreAtlasesLoaded
          || !leaveInMemory && AreAtlasesCached)
        {
            yield break;
        }

        _atlasesPreloaded = 0;

        foreach (ManagedAtlas atlas in ManagedAtlasesByName.Values)
        {
            // Set before the check, so progress includes this atlas's partial progress even when
            // another caller is already loading it.
            _currentlyPreloadingAtlas = atlas;

            // This coroutine loads the texture only when it is neither loaded nor in flight, and
            // waits for the nested coroutine to end before moving on, so atlases load one at a
            // time in dictionary order.
            if (!atlas.IsTexturePreloaded && !atlas.IsTexturePreloading)
            {
                yield return DLC.Instance.StartCoroutine(atlas.PreloadingTextureAndSettingIt());

                if (!leaveInMemory)
                {
                    // Only textures loaded in this branch are unloaded; atlases already loaded, or
                    // being loaded by someone else, are left as they are.
                    atlas.UnloadTexture();
                }
            }
            else
            {
                // Waits one frame at a time for a load started elsewhere; an atlas that is already
                // loaded skips the loop and is simply counted.
                while (atlas.IsTexturePreloading)
                {
                    yield return new WaitForEndOfFrame();
                }
            }

            _atlasesPreloaded++;
        }

        _currentlyPreloadingAtlas = null;
    }

    /// <summary>
    /// Fraction of managed atlases done, from 0 to 1: finished count plus the current atlas's own
    /// progress, over the total. Example: 11 atlases, 3 done and the fourth at 0.5 gives 3.5 / 11,
    /// about 0.32. The numerator is a float, so the division is not integer division.
    /// </summary>
    public static float AtlasPreloadingProgress
    {
        get
        {
            return (_atlasesPreloaded + (_currentlyPreloadingAtlas != null ? _currentlyPreloadingAtlas.PreloadingProgress : 0.0f))/
               ManagedAtlasesByName.Count;
        }
    }

    /// <summary>
    /// Returns false and does nothing when there is no DLC instance, memory management is off, or
    /// the name is not a managed atlas (the two mobile names never are); otherwise passes the
    /// caller to that atlas's Retain and returns true.
    /// </summary>
    public static bool RetainAtlas(string atlasName, UIWidget caller)
    {
        if (DLC.Instance == null || !DLC.ManageMemory)
        {
            return false;
        }

        if (!ManagedAtlasesByName.ContainsKey(atlasName))
        {
            return false;
        }
        ManagedAtlasesByName[atlasName].Retain(caller);
        return true;
    }

    /// <summary>
    /// Mirror of RetainAtlas with the same guards and return values, forwarding the caller to that
    /// atlas's Release instead.
    /// </summary>
    public static bool ReleaseAtlas(string atlasName, UIWidget caller)
    {
        if (DLC.Instance == null || !DLC.ManageMemory)
        {
            return false;
        }

        if (!ManagedAtlasesByName.ContainsKey(atlasName))
        {
            return false;
        }
        ManagedAtlasesByName[atlasName].Release(caller);
        return true;
    }
    #endregion

    /// <summary>
    /// On the mobile UI only the two mobile names resolve, so every desktop atlas name returns null
    /// there. On the desktop a null, empty or unknown name returns null instead of throwing.
    /// </summary>
    public static UIAtlas GetAtlasByName(string name)
    {
        if (AppGlobalVariables.MobileUI)
        {
            switch (name)
            {
                case MobileAtlas:
                    return _mobileAtlas;

                case MobileIconsAtlas:
                    return _mobileIconsAtlas;
            }

            return null;
        }

        if(!string.IsNullOrEmpty(name) && ManagedAtlasesByName.ContainsKey(name))
        {
            return ManagedAtlasesByName[name].Atlas;
        }
        return null;
    }

    /// <summary>
    /// Always returns the main GUI atlas; buildingType is not read.
    /// </summary>
    public static UIAtlas GetBulletAtlas (EntityType buildingType)
    {
		return GetAtlasByName(MainGUIAtlas);
	}
    
	/// <summary>
	/// Uses the atlas name from the building's config, so a config naming an atlas that is not
	/// managed gives null.
	/// </summary>
	public static UIAtlas GetBuildingAtlas (EntityType buildingType)
    {
        return GetAtlasByName(BasesConfig.Instance.GetBuildingConfig(buildingType).AtlasName);
    }

    #region Entity geters
    /// <summary>
    /// Resolves in stages: shells and buildings return first on both layouts, then a
    /// layout-specific switch, then a shared switch whose names still depend on bMobile; any type
    /// left over falls to a localized weapons picture key.
    /// </summary>
    public static string GetEntityPicName(EntityType entity)
    {
        // Stays false on the desktop; set only in the mobile branch so the shared switch below can
        // choose the mobile variants.
        bool bMobile = false;
        if (Entity.EntityTypeToCategory(entity) == EntityCategory.Shell)
        {
            return GetShellIcon(entity);
        }
        if (Entity.EntityTypeToCategory(entity) == EntityCategory.Building)
        {
            // Buildings use level 1 and the base currently shown, through
            // GetBuildingPictureName(EntityType, int).
            return GetBuildingPictureName(entity, 1);
        }
        // Mobile names for people, experience, resources and currencies; types not listed here
        // continue to the shared switch.
        if (AppGlobalVariables.MobileUI)
        {
            bMobile = true;
            switch (entity)
            {
                case EntityType.Pilot:
                    return "pilot-big";
                case EntityType.Worker:
                    return "worker-big";
                case EntityType.Spy:
                    return "spy-big";
                case EntityType.Experiance:
                    return "ico - star";

                case EntityType.Resource1:
                    return "resource1";

                case EntityType.Resource2:
                    return "resource2";

                case EntityType.Resource3:
                    return "resource3";

                case EntityType.Resource4:
                    return "resource4";

                case EntityType.Resource5:
                    return "resource5";

                case EntityType.Resource6:
                    return "resource6";

                case EntityType.Resource7:
                    return "resource7";

                case EntityType.Resource8:
                    return "resource8";

                case EntityType.Resource9:
                    return "resource9";


                case EntityType.Resource10:
                    return "resource10";


                case EntityType.Resource11:
                    // Resource11 to Resource19 share one placeholder on mobile, a literal rather
                    // than the UnderConstruction constant the desktop branch returns.
                    return "UNDER_CONSTRUCTION";
                case EntityType.Resource12:
                    return "UNDER_CONSTRUCTION";
                case EntityType.Resource13:
                    return "UNDER_CONSTRUCTION";
                case EntityType.Resource14:
                    return "UNDER_CONSTRUCTION";
                case EntityType.Resource15:
                    return "UNDER_CONSTRUCTION";
                case EntityType.Resource16:
                    return "UNDER_CONSTRUCTION";
                case EntityType.Resource17:
                    return "UNDER_CONSTRUCTION";
                case EntityType.Resource18:
                    return "UNDER_CONSTRUCTION";
                case EntityType.Resource19:
                    return "UNDER_CONSTRUCTION";

                case EntityType.Currency1:
                    return "currency1";

                case EntityType.Currency2:
                    return "currency2";
            }
        }
        else
        {
            // Desktop names for resources and currencies; experience gets a different sprite here
            // than in the mobile branch.
            switch (entity)
            {
                case EntityType.Resource1:
                    return "resource1";

                case EntityType.Resource2:
                    return "resource2";

                case EntityType.Resource3:
                    return "resource3";

                case EntityType.Resource4:
                    return "resource4";

                case EntityType.Resource5:
                    return "resource5";

                case EntityType.Resource6:
                    return "resource6";

                case EntityType.Resource7:
                    return "resource7";

                case EntityType.Resource8:
                    return "resource8";

                case EntityType.Resource9:
                    return "resource9";


                case EntityType.Resource10:
                    return "resource10";


                case EntityType.Resource11:
                    return UnderConstruction;
                case EntityType.Resource12:
                    return UnderConstruction;
                case EntityType.Resource13:
                    return UnderConstruction;
                case EntityType.Resource14:
                    return UnderConstruction;
                case EntityType.Resource15:
                    return UnderConstruction;
                case EntityType.Resource16:
                    return UnderConstruction;
                case EntityType.Resource17:
                    return UnderConstruction;
                case EntityType.Resource18:
                    return UnderConstruction;
                case EntityType.Resource19:
                    return UnderConstruction;

                case EntityType.Currency1:
                    return "currency1";

                case EntityType.Currency2:
                    return "currency2";
                case EntityType.Experiance:
                    return "lvl_icon";
            }
        }

        // Reached for entity types the earlier switches did not return for; each ternary picks the
        // mobile sprite when bMobile was set above.
        switch (entity)
        {
            case EntityType.Minerals:
                return "crystals";
			case EntityType.Microchip:
				return "microchip_ico";
            case EntityType.Minibot:
                return bMobile ? "minibot_icon_big" : "minibot-icon";
            case EntityType.Pilot:
                return bMobile ? "pilot-big" : "ico - resource pilot";
            case EntityType.Worker:
                return bMobile ? "worker-big" : "ico - resource worker";

            case EntityType.Spy:
                return bMobile ? "spy-big" : "ico - resource spy";

            case EntityType.Fighter:
                return "FIGHTERS";

            case EntityType.Deuterium:
                return bMobile ? "deyteriy_icon-big" : "deyteriy-icon";

            case EntityType.Credits:
                return "credit_ico";

            case EntityType.Tritium:
                return bMobile ? "tritiy-big" : "tritiy";

            case EntityType.NukePlant:
                return "zavod-2";//nuclear

            case EntityType.Surprise:
                return "art_ (13)";

            case EntityType.Energy:
                return "ico - resource energy";

            case EntityType.DeuteriumDiscount:
            case EntityType.TritiumDiscount:
            case EntityType.CreditsDiscount:
                return "Sale_V";

		    case EntityType.Experiance:
		        return "ico - star general level";

            default:
                // For every remaining type the template "weapons_{0}_picture" and the entity's
                // name go to AstroLordsLocalization.getFormat, and its result is used as the
                // sprite name.
                return AstroLordsLocalization.getFormat("weapons_{0}_picture", Entity.EntityTypeToName(entity));
        }
    }

    /// <summary>
    /// Must agree with GetEntityPicName, since SetEntityIcon sets the atlas and the sprite name
    /// from the two calls separately. On the mobile UI every type returns from the first switch,
    /// through its default. On the desktop the discount types, shells, cards and buildings go to
    /// the hangar atlas, PremiumService to the premium atlas and all others to the main GUI atlas.
    /// </summary>
    public static UIAtlas GetEntityAtlas(EntityType entity)
    {
        if (AppGlobalVariables.MobileUI)
        {
            switch (entity)
            {
                case EntityType.Deuterium:
                case EntityType.Tritium:
                case EntityType.Credits:
                case EntityType.DeuteriumDiscount:
                case EntityType.TritiumDiscount:
                case EntityType.CreditsDiscount:
                case EntityType.QuestCard:
                case EntityType.Worker:
                case EntityType.Spy:
                case EntityType.Pilot:
                case EntityType.Microchip:
                case EntityType.Minibot:
                case EntityType.Minerals:
                case EntityType.Energy:
                    return GetAtlasByName(MobileAtlas);

                default:
                    return GetAtlasByName(MobileIconsAtlas);
            }
        }
        else
        {
            switch (entity)
            {
                case EntityType.DeuteriumDiscount:
                case EntityType.TritiumDiscount:
                case EntityType.CreditsDiscount:
                    return GetAtlasByName(HangarAtlas);

            }
        }
            // Only reached on the desktop, because the mobile switch above returns in every case.
            if (Entity.EntityTypeToCategory(entity) == EntityCategory.Shell)
            {
                return GetAtlasByName(HangarAtlas);
            }
            if (Entity.EntityTypeToCategory(entity) == EntityCategory.Card)
            {
                return GetAtlasByName(HangarAtlas);
            }
            if (Entity.EntityTypeToCategory(entity) == EntityCategory.Building)
            {
                return GetAtlasByName(HangarAtlas);
            }
            if (entity == EntityType.PremiumService)
            {
                return GetAtlasByName(PremiumAtlas);
            }
            return GetAtlasByName(MainGUIAtlas);
        
    }

    /// <summary>
    /// Pairs the atlas and the name chosen for the same type by GetEntityAtlas and
    /// GetEntityPicName; sprite must not be null.
    /// </summary>
    public static void SetEntityIcon(UISprite sprite, EntityType type)
    {
        sprite.atlas = GetEntityAtlas(type);
        sprite.spriteName = GetEntityPicName(type);
    }

    /// <summary>
    /// Unmapped categories are logged and get an empty name instead of an exception.
    /// </summary>
    public static string GetEntityCategoryPicName(EntityCategory category)
    {
        switch (category)
        {
			case EntityCategory.Microchip:
				return "microchip_ico";
            case EntityCategory.Minibot:
                return "minibot_icon_big";
            case EntityCategory.Shell:
                return "weapons";
            case EntityCategory.Resource:
                return "crystals";
            case EntityCategory.People:
                return "cyborgs";
            default:
                Debug.Log(string.Format("picture for category {0} not set", category.ToString()));
                return string.Empty;
        }
    }
    #endregion

    #region Card geters
    /// <summary>
    /// Improves, officers, artifacts and quest cards build an image key from the item name through
    /// getImageFormat, and Pack reuses the weapons template. Contract and Boss have fixed names,
    /// Boss chosen by layout. Any other type logs an error and gets an empty name.
    /// </summary>
    public static string GetIdentifyableEntityPicName(EntityType entity, string name)
    {
        switch (entity)
        {
            case EntityType.Improve:
                return AstroLordsLocalization.getImageFormat("improves_{0}_picture", name);
            case EntityType.Officer:
                return AstroLordsLocalization.getImageFormat("officers_{0}_picture", name);
            case EntityType.Artifact:
                return AstroLordsLocalization.getImageFormat("artifacts_{0}_picture", name);
            case EntityType.QuestCard:
                return AstroLordsLocalization.getImageFormat("CARD_QUESTS_{0}_picture", name);
            case EntityType.Contract:
                return "contract_icon";
            case EntityType.Pack:
                return AstroLordsLocalization.getImageFormat("weapons_{0}_picture", name);
            case EntityType.Boss:
                return AppGlobalVariables.MobileUI ? "boss-1" : "bossslot";
            default:
                Debug.LogError("IdentifiableItemView cant show item of type " + entity.ToString());
                return string.Empty;
        }
    }
    #endregion

    #region Advisor geters
    /// <summary>
    /// Unlisted advisors log a warning and get an empty name.
    /// </summary>
    public static string GetAdvisorPicName(Advisors advisor)
    {
        switch (advisor)
        {
            case Advisors.MAIN:
                return "main_adv";
            case Advisors.SPY:
                return "spy_adv";
            case Advisors.EXPLORER:
                return "explorer";
            case Advisors.SCIENTIST:
                return "scientist";
            case Advisors.BUILDER:
                return "builder";
            case Advisors.MILITARIST:
                return "military";
            case Advisors.DIPLOMAT:
                return "diplomacy";
            case Advisors.PRODUCER:
                return "production";
            default:
                UnityEngine.Debug.LogWarning("No picture set for advisor = " + advisor.ToString());
                return string.Empty;
        }
    }
    #endregion

    #region Default geters
    /// <summary>
    /// Hangar atlas on the desktop, MobileAtlas on mobile.
    /// </summary>
    public static UIAtlas GetDefaultAtlas()
    {
        if (AppGlobalVariables.MobileUI)
        {
            return GetAtlasByName(MobileAtlas);
        }

        return GetAtlasByName(HangarAtlas);
    }
    #endregion

    #region Science geters
    public static string GetSciencePicName(string name)
    {
        return AstroLordsLocalization.getFormat("sciences_{0}_picture", name);
    }

    /// <summary>
    /// name is not read; the atlas depends only on the layout. The desktop branch passes the
    /// literal "ScienceAtlas", which resolves only if the loaded science atlas asset carries that
    /// name.
    /// </summary>
    public static UIAtlas GetSciencePicAtlas(string name)
    {
        if (AppGlobalVariables.MobileUI)
        {
            return GetAtlasByName(MobileIconsAtlas);
        }

        return GetAtlasByName("ScienceAtlas");
    }
    #endregion

    #region Shell geters

    /// <summary>
    /// Builds a key from the shell's name, for example "WEAPONS_X_PICTURE" for a shell named "X",
    /// and returns its localized value as the sprite name; when the key is absent it returns
    /// UnderConstruction instead.
    /// </summary>
    public static string GetShellIcon(EntityType shellType)
    {
        string locKey = string.Format("WEAPONS_{0}_PICTURE", Entity.EntityTypeToName(shellType));
        if (AstroLordsLocalization.KeyExists(locKey))
            return AstroLordsLocalization.getValue(locKey);
        else
            return UnderConstruction;
    }

    #endregion

    #region Ships getters
    /// <summary>
    /// Sets sprite name, tint and a fixed local scale. Bosses 0 to 2 and 4 to 6 reuse the same
    /// three sprites, told apart by a green or red tint; BOSS_SHIP_3 and BOSS_FIRST, BOSS_SECOND
    /// and BOSS_THIRD stay white, and any other ship gets "alien" in white.
    /// </summary>
    public static void SetPresetBattleIcon(UISprite ico, ShipType shipType)
    {
        string spriteName = string.Empty;
        // Default tint kept by every case that does not assign one, so a reused sprite always
        // loses any earlier tint.
        Color spriteColor = Color.white;
        switch (shipType)
        {
            case ShipType.BOSS_SHIP_0:
                spriteName = "boss-1";
                spriteColor = Color.green;
                break;
            case ShipType.BOSS_SHIP_1:
                spriteName = "boss2";
                spriteColor = Color.green;
                break;
            case ShipType.BOSS_SHIP_2:
                spriteName = "boss";
                spriteColor = Color.green;
                break;
			case ShipType.BOSS_SHIP_3:
				spriteName = "TRADE_STATION_PICTURE";
				break;

            case ShipType.BOSS_SHIP_4:
                spriteName = "boss-1";
                spriteColor = Color.red;
                break;
            case ShipType.BOSS_SHIP_5:
                spriteName = "boss2";
                spriteColor = Color.red;
                break;
            case ShipType.BOSS_SHIP_6:
                spriteName = "boss";
                spriteColor = Color.red;
                break;



            case ShipType.BOSS_FIRST:
                spriteName = "boss-1";
                break;
            case ShipType.BOSS_SECOND:
                spriteName = "boss2";
                break;
            case ShipType.BOSS_THIRD:
                spriteName = "boss";
                break;
            default:
                spriteName = "alien";
                break;
        }
        ico.color = spriteColor;
        ico.spriteName = spriteName;
        // The scale overwrites the sprite's previous size for every ship type.
        ico.transform.localScale = new Vector3(30, 40, 1);
    }

    /// <summary>
    /// Bosses and the user dreadnought and assassin types have fixed names; every other type passes
    /// "ships_{0}_ICON" and the ShipType value to getImageFormat.
    /// </summary>
    public static string GetShipIcon(ShipType shipType)
    {
        switch (shipType)
        {
            case ShipType.BOSS_FIRST:
                return "boss_ico1";
            case ShipType.BOSS_SECOND:
                return "boss_ico2";
            case ShipType.BOSS_THIRD:
                return "boss_ico3";
            case ShipType.USER_SHIP_0:
                return "DREADNOUGHT";
            case ShipType.PREMIUM_USER_SHIP_0:
                return "PREMIUM_DREADNOUGHT";
            case ShipType.USER_SHIP_1:
                return "ASSASIN";
            case ShipType.PREMIUM_USER_SHIP_1:
                return "PREMIUM_ASSASIN";
            default:
                return AstroLordsLocalization.getImageFormat("ships_{0}_ICON", shipType);
        }
    }

    /// <summary>
    /// Sets only the sprite name and leaves the sprite's atlas as it is. The mobile branch names
    /// alien and user ships explicitly and derives all others from a ship index; the desktop branch
    /// lists known types one by one and leaves the sprite unchanged for any type it does not list.
    /// </summary>
    public static void SetBigImageForShip(ShipType shipType, UISprite _shipIcon)
    {
        if (AppGlobalVariables.MobileUI)
        {
            string shipNum;
            switch (shipType)
            {
                case ShipType.ALIEN_SCOUT:
                    shipNum = "Scout_alien";
                    break;
                case ShipType.ALIEN_FRIGATE:
                    shipNum = "Frigate_alien";
                    break;
                case ShipType.ALIEN_DESTROYER:
                    shipNum = "Destroyer_alien";
                    break;
                case ShipType.ALIEN_CRUISER:
                    shipNum = "Cruiser_alien";
                    break;
                case ShipType.ALIEN_BATTLESHIP:
                    shipNum = "Battleship_alien";
                    break;
                case ShipType.ALIEN_TITAN:
                    shipNum = "Titan_alien";
                    break;
                case ShipType.ALIEN_ATLANTIS:
                    shipNum = "Atlanntic_alien";
                    break;
                case ShipType.USER_SHIP_0:
                    shipNum = "Ship_Dreadnought_LVLUP_icon";
                    break;
                case ShipType.PREMIUM_USER_SHIP_0:
                    shipNum = "Ship_Dreadnought_LVLUP_PREMIUM";
                    break;
                case ShipType.USER_SHIP_1:
                    shipNum = "Ship_assasin_LVLUP_icon";
                    break;
                case ShipType.PREMIUM_USER_SHIP_1:
                    shipNum = "Ship_assasin_LVLUP_PREMIUM";
                    break;
                default:
                {
                    // Example of the derived name: a non-premium type whose enum value is 3 gives
                    // "Ship3_LVLUP_icon", while a premium type whose PremiumShipInd is 2 gives
                    // "Ship3_LVLUP_PREMIUM", because only the premium index is shifted by one.
                    int shipInd = -1;
                    bool isPrem = ShipConfig.IsShipPremium(shipType);
                    if (!isPrem)
                    {
                        shipInd = (int) shipType;
                    }
                    else
                    {
                        shipInd = ShipConfig.PremiumShipInd(shipType) + 1;
                    }
                    shipNum = string.Format("Ship{0}_LVLUP_{1}", shipInd, isPrem ? "PREMIUM" : "icon");
                }
                    break;
            }
            _shipIcon.spriteName = shipNum;
            return;
        }
        switch (shipType)
        {
            case ShipType.SCOUT:
                _shipIcon.spriteName = "Ship1_LVLUP_icon";
                break;
            case ShipType.FRIGATE:
                _shipIcon.spriteName = "Ship2_LVLUP_icon";
                break;
            case ShipType.DESTROYER:
                _shipIcon.spriteName = "Ship3_LVLUP_icon";
                break;
            case ShipType.CRUISER:
                _shipIcon.spriteName = "Ship4_LVLUP_icon";
                break;
            case ShipType.BATTLESHIP:
                _shipIcon.spriteName = "Ship5_LVLUP_icon";
                break;
            case ShipType.TITAN:
                _shipIcon.spriteName = "Ship6_LVLUP_icon";
                break;
            case ShipType.ATLANTIS:
                _shipIcon.spriteName = "Ship7_LVLUP_icon";
                break;
            case ShipType.PREMIUM_SCOUT:
                _shipIcon.spriteName = "Ship1_LVLUP_PREMIUM";
                break;
            case ShipType.PREMIUM_FRIGATE:
                _shipIcon.spriteName = "Ship2_LVLUP_PREMIUM";
                break;
            case ShipType.PREMIUM_DESTROYER:
                _shipIcon.spriteName = "Ship3_LVLUP_PREMIUM";
                break;
            case ShipType.PREMIUM_CRUISER:
                _shipIcon.spriteName = "Ship4_LVLUP_PREMIUM";
                break;
            case ShipType.PREMIUM_BATTLESHIP:
                _shipIcon.spriteName = "Ship5_LVLUP_PREMIUM";
                break;
            case ShipType.PREMIUM_TITAN:
                _shipIcon.spriteName = "Ship6_LVLUP_PREMIUM";
                break;
            case ShipType.PREMIUM_ATLANTIS:
                _shipIcon.spriteName = "Ship7_LVLUP_PREMIUM";
                break;
            case ShipType.ALIEN_SCOUT:
                _shipIcon.spriteName = "Scout_alien";
                break;
            case ShipType.ALIEN_FRIGATE:
                _shipIcon.spriteName = "Frigate_alien";
                break;
            case ShipType.ALIEN_DESTROYER:
                _shipIcon.spriteName = "Destroyer_alien";
                break;
            case ShipType.ALIEN_CRUISER:
                _shipIcon.spriteName = "Cruiser_alien";
                break;
            case ShipType.ALIEN_BATTLESHIP:
                _shipIcon.spriteName = "Battleship_alien";
                break;
            case ShipType.ALIEN_TITAN:
                _shipIcon.spriteName = "Titan_alien";
                break;
            case ShipType.ALIEN_ATLANTIS:
                _shipIcon.spriteName = "Atlanntic_alien";
                break;
            case ShipType.USER_SHIP_1:
                _shipIcon.spriteName = "Ship_assasin_LVLUP_icon";
                break;
            case ShipType.PREMIUM_USER_SHIP_1:
                _shipIcon.spriteName = "Ship_assasin_LVLUP_PREMIUM";
                break;
            case ShipType.USER_SHIP_0:
                _shipIcon.spriteName = "Ship_Dreadnought_LVLUP_icon";
                break;
            case ShipType.PREMIUM_USER_SHIP_0:
                _shipIcon.spriteName = "Ship_Dreadnought_LVLUP_PREMIUM";
                break;
        }
    }
#endregion

#region Currency geters
    /// <summary>
    /// CREDITS and any unlisted currency share the credits sprite, because default sits in the same
    /// section.
    /// </summary>
    public static string GetCurrencyPicName(CurrencyType currency)
    {
        switch (currency)
        {
            case CurrencyType.CREDITS:
            default:
                return "credit_ico";
            case CurrencyType.DEUTERIUM:
                return "deyteriy_icon-big";
            case CurrencyType.TRITIUM:
                return "tritiy-big";
        }
    }

    /// <summary>
    /// Always the hangar atlas; currency is not read.
    /// </summary>
    public static UIAtlas GetCurrencyPicAtlas(CurrencyType currency)
    {
        return GetAtlasByName(HangarAtlas);
    }

    /// <summary>
    /// Components are RGBA from 0 to 1; credits and unlisted currencies get green 200/255, about
    /// 0.78, with full red-free blue and opacity.
    /// </summary>
    public static Color GetCurrencyBackground(CurrencyType currency)
    {
        switch (currency)
        {
            case CurrencyType.CREDITS:
            default:
	            return new Color(0f, 200f/255, 1f, 1f);
            case CurrencyType.DEUTERIUM:
                return new Color(1, 0, 1, 1f);
            case CurrencyType.TRITIUM:
                return new Color(0, 1, 0, 1f);
        }
    }

#endregion

    #region Weapon related

    /// <summary>
    /// Maps a weapon to a colored bubble through its configured sector; a weapon with no config
    /// gives an empty string, and a sector outside 0 to 5 throws IndexOutOfRangeException.
    /// </summary>
    public static string GetWeaponBubblePicName(EntityType shellType)
    {
        WeaponConfigInfo conf = WeaponConfig.Instance.GetConfig(shellType);
        if (conf == null)
        {
            return string.Empty;
        }
        return kQuarterColors[conf.sector];
    }


    /// <summary>
    /// Same table, indexed by the sector that SlotIndToSector derives from the slot index with its
    /// second argument false; the sector's enum value is the array index.
    /// </summary>
    public static string GetWeaponBubblePicName(int slotInd)
    {
        return kQuarterColors[(int) WeaponConfigInfo.SlotIndToSector(slotInd, false)];
    }

    /// <summary>
    /// Reads the enhancement config for the item name through AppFacade.ConfigController and
    /// formats its card cover type into the localization key.
    /// </summary>
    public static string GetCardPicName(string identifiableItemName)
    {
        return AstroLordsLocalization.getFormat("cardCoverType_{0}_picture", AppFacade.ConfigController.enhancementConfigByKey(identifiableItemName).cardCoverType);
    }

    /// <summary>
    /// Indexed by sector: sectors 0 and 1 both give the green bubble, then 2 blue, 3 orange, 4 red
    /// and 5 purple.
    /// </summary>
    public static string[] kQuarterColors = new string[]
                                            {kBubble + "green", kBubble + "green", kBubble + "blue", kBubble + "orange", kBubble + "red", kBubble + "purple"};

    /// <summary>
    /// Unlisted categories fall back to the constructions sprite.
    /// </summary>
    public static string GetWeaponCategoryPicName(WeaponCategory category)
    {
        switch (category)
        {
            case WeaponCategory.CONSTRUCTIONS:
                return "constructions";
            case WeaponCategory.EXTRICATION:
                return "outgoing";
            case WeaponCategory.LASERS:
                return "lasers";
            case WeaponCategory.ROCKETS:
                return "rockets";

            default:
                return "constructions";
        }
    }
    #endregion

    /// <summary>
    /// Uses the same key as GetLordIcon, so both return the same name for a given lord.
    /// </summary>
    public static string GetLordIconFullHeight(EntityType lordType)
    {
        return AstroLordsLocalization.getFormat("lords_{0}_picture", Entity.EntityTypeToName(lordType));
    }

    public static string GetLordIcon(EntityType lordType)
    {
        return AstroLordsLocalization.getFormat("lords_{0}_picture", Entity.EntityTypeToName(lordType));
    }

#region Other stuff
    /// <summary>
    /// Fixed sprite names shared by GetBuffPredicatePictureName and other callers; they are
    /// readonly fields rather than compile-time constants.
    /// </summary>
    public static readonly string WeaponLimitSpriteName = "cargo_icon";
    public static readonly string StarbaseHPSpriteName = "clean-w";
    public static readonly string RadarRadiusSpriteName = "radar_icon";
	public static readonly string AccuracySpriteName = "INTELLIGENCE_BIG";
    public static readonly string OfficerSlotsSpriteName = "generals-panel";
    public static readonly string ArtifactSlotsSpriteName = "ico - star";
    public static readonly string AIUsesWeaponSpriteName = "ignor-user";
    public static readonly string ScienceIco = "ico - science";
    public static readonly string StarbaseIco = "starport_lvl2_ico";

    /// <summary>
    /// For example expFactor 2 asks getFormat for the template "BonusExperience_{0}_PICTURE" with
    /// "2".
    /// </summary>
    public static string GetExperiencePicture(int expFactor)
    {
        return AstroLordsLocalization.getFormat("BonusExperience_{0}_PICTURE", expFactor.ToString());
    }

    /// <summary>
    /// Uses the BaseType member name, so renaming an enum member changes the key looked up.
    /// </summary>
    public static string GetBaseIconPicName(BasesConfig.BaseType baseType)
    {
        return AstroLordsLocalization.getFormat("Asteroids_{0}_picture", baseType.ToString());
    }

    /// <summary>
    /// Gets the name of the building picture.
    /// </summary>
    /// <returns>The building picture name.</returns>
    /// <param name="buildingType">Building type.</param>
    public static string GetBuildingPictureName(EntityType buildingType)
    {
        // Config sprite name with no level or base variant; the mobile branch of the
        // three-argument overload uses it too.
        var cnf = BasesConfig.Instance.GetBuildingConfig(buildingType);
        return cnf.SpriteName;
    }

    /// <summary>
    /// Gets the name of the building picture.
    /// </summary>
    /// <returns>The building picture name.</returns>
    /// <param name="buildingType">Building type.</param>
    public static string GetBuildingPictureName(EntityType buildingType, int level, BasesConfig.BaseType shownBase)
    {
        string res = null;
        var cnf = BasesConfig.Instance.GetBuildingConfig(buildingType);
        // Desktop sprites vary by level and by the base passed in; on mobile both are ignored and
        // the config sprite is used.
        if(!AppGlobalVariables.MobileUI)
        res = cnf.DefaultBuildingUIModels.GetSpriteNameForLevelAndBaseType(level, shownBase);
        else
            res = GetBuildingPictureName(buildingType);

        // The main building replaces either result, choosing by the base currently shown in
        // BaseView2 rather than by shownBase.
        if (buildingType == EntityType.MainBuilding)
        {
            if (AstroLords.Player.BaseView2.ShownBase.Type != BasesConfig.BaseType.MAIN_PREMIUM_2)
            {
                res = "GC_1";
            }
            else
            {
                res = "pyramid_1";
            }
        }
        return res;
    }

    /// <summary>
    /// Atlas and name follow the same layout rule: mobile uses MobileIconsAtlas, the desktop the
    /// config's atlas. A name carrying the glow suffix is stripped and tinted with DeuteriumColor,
    /// and every other name resets the tint to white.
    /// </summary>
    public static void SetBuildingPicture(EntityType buildingType, int level, UISprite sprite)
    {
        BaseLogic.BuildingConfig cnf = BasesConfig.Instance.GetBuildingConfig(buildingType);
        string atlasName = AppGlobalVariables.MobileUI ? MobileIconsAtlas : cnf.AtlasName;
        sprite.atlas = GetAtlasByName(atlasName);
        bool isGlowing;
        sprite.spriteName = GetBuildingPictureName(buildingType, level, out isGlowing);
        sprite.color = isGlowing ? AppGlobalConstants.DeuteriumColor : Color.white;
    }

    /// <summary>
    /// Uses the base currently shown, so the result changes when the player views another base.
    /// </summary>
    public static string GetBuildingPictureName(EntityType buildingType, int level)
    {
        return GetBuildingPictureName(buildingType, level, AstroLords.Player.BaseView2.ShownBase.Type);
    }
    /// <summary>
    /// Example: a name "tower_glow" yields glow true and "tower". Replace removes every occurrence
    /// of the suffix, not only a trailing one.
    /// </summary>
    public static string GetBuildingPictureName(EntityType buildingType, int level, out bool glow)
    {
        var result = GetBuildingPictureName(buildingType, level);
        glow = !(result.IndexOf(BuildingGlowSuffix) == -1);
        result = result.Replace(BuildingGlowSuffix, string.Empty);
        return result;
    }

    /// <summary>
    /// Layout-specific sprite names, chosen on every read, so they follow a change of MobileUI.
    /// </summary>
    public static string InQueuePicName { get { return AppGlobalVariables.MobileUI ? "buildintg-queue" : "buildintg-turn"; } }
    public static string PausePicName { get { return AppGlobalVariables.MobileUI ? "pause-building" : "pause"; } }
    public static string BattleSymbolSpriteName { get { return AppGlobalVariables.MobileUI ? "BATTLE_BIG" : "arena-btn-l"; } }

    /// <summary>
    /// Tests substrings in a fixed order and returns the first match, so order settles overlaps:
    /// RESEARCH_POINTS_GENERATION is tested before the broader RESEARCH, and a predicate naming
    /// both ROCKET and LASER gets the rockets sprite. Matching is case-sensitive; no match gives an
    /// empty string.
    /// </summary>
    public static string GetBuffPredicatePictureName(string buffPredicate)
    {
        // Any predicate mentioning RESOURCE or MINERALS shares the minerals icon, so this test
        // runs before the more specific ones below.
        if (buffPredicate.Contains("MINERALS") || buffPredicate.Contains("RESOURCE"))
        {
            return AtlasManager.GetEntityPicName(EntityType.Minerals);
        }
        if (buffPredicate.Contains("SHELL"))
        {
            return AtlasManager.GetEntityCategoryPicName(EntityCategory.Shell);
        }
        if (buffPredicate.Contains("MINIBOT"))
        {
            return AtlasManager.GetEntityPicName(EntityType.Minibot);
        }
		if (buffPredicate.Contains("MICROCHIP"))
		{
			return AtlasManager.GetEntityPicName(EntityType.Microchip);
		}
        if (buffPredicate.Contains("ENERGY"))
        {
            return AtlasManager.GetEntityPicName(EntityType.Energy);
        }
        if (buffPredicate.Contains("RESEARCH_POINTS_GENERATION"))
        {
            return ScienceIco;
        }
        if (buffPredicate.Contains("RESEARCH"))
        {
            return GetEntityPicName(EntityType.Science);
        }
        if (buffPredicate.Contains("WEAPON_LIMIT"))
        {
            return WeaponLimitSpriteName;
        }
        if (buffPredicate.Contains("HEALTH_LIMIT"))
        {
            return StarbaseHPSpriteName;
        }
        if (buffPredicate.Contains("BOMBER"))
        {
            return GetWeaponCategoryPicName(WeaponCategory.EXTRICATION);
        }
        if (buffPredicate.Contains("ROCKET"))
        {
            return GetWeaponCategoryPicName(WeaponCategory.ROCKETS);
        }
        if (buffPredicate.Contains("DISINTEGRATOR"))
        {
            return GetWeaponCategoryPicName(WeaponCategory.CONSTRUCTIONS);
        }
        if (buffPredicate.Contains("LASER"))
        {
            return GetWeaponCategoryPicName(WeaponCategory.LASERS);
        }
        if (buffPredicate.Contains("HABITAT") || buffPredicate.Contains("PEOPLE/CAPACITY"))
        {
            return GetEntityCategoryPicName(EntityCategory.People);
        }
        if (buffPredicate.Contains("LOTS_LIMIT"))
        {
            return "max-limit";
        }
        if (buffPredicate.Contains("ACCURACY"))
        {
            return AccuracySpriteName;
        }
        if (buffPredicate.Contains("OPENED"))
        {
            return AIUsesWeaponSpriteName;
        }
        // Both slot checks need SLOT_LIMIT together with the card kind; a SLOT_LIMIT predicate
        // naming neither OFFICER nor ARTIFACT falls through to the remaining tests.
        if (buffPredicate.Contains("SLOT_LIMIT") && buffPredicate.Contains("OFFICER"))
        {
            return OfficerSlotsSpriteName;
        }
        if (buffPredicate.Contains("SLOT_LIMIT") && buffPredicate.Contains("ARTIFACT"))
        {
            return ArtifactSlotsSpriteName;
        }
        if (buffPredicate.Contains("BULLET_FACTOR"))
        {
            return GetEntityCategoryPicName(EntityCategory.Shell);
        }
        if (buffPredicate.Contains("DAMAGE_FACTOR"))
        {
            return "BATTLE_BIG";
        }
        return string.Empty;
    }

    /// <summary>
    /// Only exact, case-sensitive two-letter codes match; anything else, including lowercase "en",
    /// null or an empty string, gets UnderConstruction.
    /// </summary>
    public static string LanguageSprite(string language)
    {
        switch (language)
        {
            case "DE":
                return "germany";
            case "EN":
                return "united_kingdom";
            case "FR":
                return "france";
            case "PL":
                return "poland";
            case "RU":
                return "russia";
            case "TR":
                return "turkey";
        }
        return UnderConstruction;
    }

    /// <summary>
    /// default is listed first but only matches types no other label names; both layouts group
    /// mission types identically and differ only in sprite names.
    /// </summary>
    public static string GetMissionTypePicName(MissionType type)
    {
        if (AppGlobalVariables.MobileUI)
        {
            switch (type)
            {
                default:
                    return "research-icon-WHITE";
                case MissionType.PIRATE_RAID:
                case MissionType.ESPIONAGE:
                case MissionType.COUNTER_ESPIONAGE_ON_ALLY:
                case MissionType.SPIES_EVACUATION:
                    return "new-spy-icon-WHITE";
                case MissionType.ROBBERY:
                case MissionType.CAPTURE:
                case MissionType.COUNTER_ESPIONAGE_SELF:
                    return "attack-icon copyWHITE";
                case MissionType.CAPTURE_EMPTY_ASTEROID:
                    return "base-iconWHITE";
                case MissionType.ATTACK_ASSISTANCE:
                case MissionType.SUPPORT:
                case MissionType.LORDS_RELOCATION:
                    return "ship-help-iconWHITE";
            }
        }
        else
        {
            switch (type)
            {
                default:
                    return "research-icon";
                case MissionType.PIRATE_RAID:
                case MissionType.ESPIONAGE:
                case MissionType.COUNTER_ESPIONAGE_ON_ALLY:
                case MissionType.SPIES_EVACUATION:
                    return "new-FIRSTspy-icon";
                case MissionType.ROBBERY:
                case MissionType.CAPTURE:
                case MissionType.COUNTER_ESPIONAGE_SELF:
                    return "attack-icon";
                case MissionType.CAPTURE_EMPTY_ASTEROID:
                    return "base-icon";
                case MissionType.ATTACK_ASSISTANCE:
                case MissionType.SUPPORT:
                case MissionType.LORDS_RELOCATION:
                    return "ship-help-icon";
            }
        }
    }
    #endregion
}
