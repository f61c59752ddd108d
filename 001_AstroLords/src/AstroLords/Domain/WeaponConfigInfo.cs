/*
 * Parses one weapon's config record into its entity type, category and sector, and keeps the raw
 * record so other properties can be read on demand by WeaponConfigProperty name. The type is the
 * key under which WeaponConfig stores the weapon. Static helpers convert sectors to and from their
 * config names and map slot indices to sectors for starbases and other owners.
 */
using System;
using Astrolords.Datatypes;

namespace AstroLords.Domain
{
    [Serializable]
    public sealed class WeaponConfigInfo : BaseConfigInfo
    {
        public readonly EntityType type;
        public readonly WeaponCategory category;
        public readonly int sector;
        private CommandData _data;

        /// <summary>
        /// Enum.Parse throws ArgumentException for a category name not in WeaponCategory, while an
        /// unknown sector name becomes Basic. A true unique flag overrides whatever sector was
        /// named.
        /// </summary>
        public WeaponConfigInfo (CommandData data)
        {
            _data = data;
            type = Entity.NameToEntityType (data.GetString ("weaponType"));
            category = (WeaponCategory)Enum.Parse (typeof(WeaponCategory), data.GetString ("weaponCategory"));
            sector = (int)NameToSector (data.GetString ("sector"));
           
            if (data.ContainsKey("unique") && data.GetBool("unique"))
            {
                sector = (int)WeaponSector.Unique;
            }
        }

        public CommandData Data
        {
            get { return _data; }
        }

        public override object key {
            get
            {
                return type;
            }
        }

        #region Sector

        public bool unique { get { return sector == (int)WeaponSector.Unique; } }

        #endregion

        /// <summary>
        /// The enum member's name is the data key, so renaming a WeaponConfigProperty member
        /// changes which entry is read.
        /// </summary>
        public float GetFloatProperty (WeaponConfigProperty property)
        {
            return _data.GetFloat (property.ToString ());
        }

        public int GetIntProperty (WeaponConfigProperty property)
        {
            return _data.GetInt (property.ToString ());
        }

        public bool ContainsProperty(WeaponConfigProperty property)
        {
            return _data.ContainsKey(property.ToString());
        }

        /// <summary>
        /// Inverse of SectorToName for the five known names; any other string, including null, maps
        /// to Basic.
        /// </summary>
        public static WeaponSector NameToSector (string inName)
        {
            switch (inName)
            {
                case "BASIC":
                    return WeaponSector.Basic;
                case "LEVEL_1":
                    return WeaponSector.Level1;
                case "LEVEL_2":
                    return WeaponSector.Level2;
                case "LEVEL_3":
                    return WeaponSector.Level3;
                case "UNIQUE":
                    return WeaponSector.Unique;
            }
            return WeaponSector.Basic;
        }

        public static string SectorToName (WeaponSector inSector)
        {
            switch (inSector)
            {
                case WeaponSector.Basic:
                    return "BASIC";
                case WeaponSector.Level1:
                    return "LEVEL_1";
                case WeaponSector.Level2:
                    return "LEVEL_2";
                case WeaponSector.Level3:
                    return "LEVEL_3";
                case WeaponSector.Unique:
                    return "UNIQUE";
            }
            return "BASIC";
        }

        /// <summary>
        /// Starbase slots map one-to-one, 0 to 3 giving Basic to Level3; otherwise slots come in
        /// groups: 0–2 Basic, 3–4 Level1, 5–6 Level2, 7–8 Level3. Any other index, including
        /// negatives, is Unique, so slot 4 is Level1 off a starbase but Unique on one.
        /// </summary>
        public static WeaponSector SlotIndToSector(int slotInd, bool belongsStarbase)
        {
            if (belongsStarbase)
            {
                switch (slotInd)
                {
                    case 0:
                        return WeaponSector.Basic;
                    case 1:
                        return WeaponSector.Level1;
                    case 2:
                        return WeaponSector.Level2;
                    case 3:
                        return WeaponSector.Level3;
                    default:
                        return WeaponSector.Unique;
                }
            }

            switch (slotInd)
            {
                case 0:
                case 1:
                case 2:
                    return WeaponSector.Basic;
                case 3:
                case 4:
                    return WeaponSector.Level1;
                case 5:
                case 6:
                    return WeaponSector.Level2;
                case 7:
                case 8:
                    return WeaponSector.Level3;
                default:
                    return WeaponSector.Unique;
            }
        }
        
        /// <summary>
        /// Needs WeaponConfig to have been constructed first; returns null when no config exists
        /// for shell.
        /// </summary>
        public static WeaponConfigInfo GetWeaponConfig(EntityType shell)
        {
            return WeaponConfig.Instance.GetConfig(shell);
        }
    }
}
