/*
 * Models one starbase cannon slot: a weapon type and quantity on top of the repair state from the
 * base class. Slot values such as sector, accessible level, repair requirement and description are
 * read from StarbaseConfig by slot index on every access. The quantity encodes state: a positive
 * number is a count, 0 means no weapon, and -1 is set by ClearWeapon and printed as "inf". Each
 * mutation notifies observers. Repair duration is the required repair points divided by the buffed
 * cannon repair performance.
 */
using Astrolords.Datatypes;
using AstroLords.Domain.Config;
using AstroLords.Domain;
using AstroLords.Domain.Hangar.Starbase;
using AstroLords.Configs;
using AstroLords.Buffs;
using AstroLords.Player;

namespace AstroLords.Base.Buildings.Starbase
{
    public class StarbaseCannonModel : StarbaseEquipmentModel, IReadonlyStarbaseCannonModel, IReadonlyStarbaseEquipmentModel
    {
        public StarbaseCannonModel(int index)
            : base(index)
        {
            weaponType = EntityType.None;
            NotifyObservers();
        }

        public StarbaseCannonModel(CommandData data)
            : base(data)
        {
            // The weapon type is read only when "quantity" is present; otherwise the type is None
            // and quantity keeps its default of 0.
            if (data.ContainsKey("quantity"))
            {
                weaponType = (EntityType)data.GetInt("weaponType");
                quantity = data.GetInt("quantity");
            }
            else
            {
                weaponType = EntityType.None;
            }
            NotifyObservers();
        }

        /// <summary>
        /// Used by Clone; routing through SetWeapon means a count of 0 forces None and observers
        /// are notified.
        /// </summary>
        protected StarbaseCannonModel(EntityType weaponType, int quantity, int index, bool broken, bool repairing, long repairingStartDate, long repairingEndDate)
            : base(index, broken, repairing, repairingStartDate, repairingEndDate)
        {
            this.SetWeapon(weaponType, quantity);
        }

        public int sector
        {
            get
            {
                // The sector is not stored; it is looked up from config by index on each read.
                return ConfigController.Instance.getConfig<StarbaseConfig>().GetSectorByIndex(index);
            }
        }

        public EntityType weaponType { get; private set; }

        public int quantity { get; private set; }

        public override int accessibleLevel
        {
            get
            {
                return ConfigController.Instance.getConfig<StarbaseConfig>().GetCannonAccessibleLevel(index);
            }
        }

        public override long GetRepairDuration()
        {
            // For example, 600 points at a performance of 2.0 gives 300, and the long cast
            // truncates any fraction toward zero.
            return (long)(repairRequirementInfo.points / CalcCannonRepairPerformance());
        }

        public void SetWeapon(EntityType shell, int count)
        {
            // A count of 0 forces None whatever shell is passed, while a negative count keeps the
            // shell.
            if (count == 0)
            {
                weaponType = EntityType.None;
            }
            else
            {
                weaponType = shell;
            }

            quantity = count;
            NotifyObservers();
        }

        public void ClearWeapon()
        {
            weaponType = EntityType.None;
            // Sets the -1 quantity state, which ToString reports as "inf".
            quantity = -1;
            NotifyObservers();
        }


        public override string SpriteName
        {
            get
            {
                // For index 2 this gives "cannon2", and the localize sprite name becomes
                // "Cannons_cannon2".
                return "cannon" + index;
            }
        }
        public override string GetLocalizeSpriteName
        {
            get
            {
                return "Cannons_" + SpriteName;
            }
        }

        public override EquipmentRepairRequirementInfo repairRequirementInfo
        {
            get
            {
                return ConfigController.Instance.getConfig<StarbaseConfig>().cannonSlots[index].cannonRepairRequirement;
            }
        }
        public override string GetLocalizeDescription
        {
            get
            {
                return AstroLordsLocalization.getFormat("CannonDescription_{0}_DESCRIPTION", ConfigController.Instance.getConfig<StarbaseConfig>().cannonSlots[index].weaponSector);
            }
        }
        public override string GetLocalizeName
        {
            get
            {
                return AstroLordsLocalization.getValue("HANGAR_MAIN_PANEL_CANNONS");
            }
        }

        public WeaponSector GetWeaponSector
        {
            get
            {
                return ConfigController.Instance.getConfig<StarbaseConfig>().cannonSlots[index].weaponSector;
            }
        }

        public override string ToString()
        {
            string res;
            // Only -1 prints "inf"; 0 and any other negative value print "no weapon".
            if (quantity > 0)
            {
                res = string.Format("weapon={0}X{1}", weaponType, quantity);
            }
            else if (quantity == -1)
            {
                res = string.Format("weapon={0} inf", weaponType, quantity);
            }
            else
            {
                res = "no weapon";
            }
            return string.Format("[Cannon:{0}, {1}",
                res, base.ToString());
        }

        public StarbaseCannonModel Clone()
        {
            // Copies the weapon and repair fields into a new cannon with the same index.
            return new StarbaseCannonModel(weaponType, quantity, index, broken, repairing, repairingStartDate, repairingEndDate);
        }

        public override string Ico
        {
            get
            {
                // The icon comes from a localized key built from the index, for example
                // "Cannons_cannon2_PICTURE" for index 2.
                return GetPicName(_index);
            }
        }

        public static string GetPicName(int ind)
        {
            return AstroLordsLocalization.getValue(string.Format("Cannons_cannon{0}_PICTURE", ind));
        }

        public static float CalcCannonRepairPerformance()
        {
            // The config base value is wrapped in a BuffableFloat keyed to the shown player and
            // shown base, read once and then destroyed. The result therefore reflects the base
            // currently shown, not any base stored on the cannon.
            float val = StarbaseConfig.Instance.RepairEquipmentPerformance;
            var modif = new BuffableFloat(val, "STARBASE/CANNON/REPAIR_PERFORMANCE", BaseView2.ShownPlayer.Id,
                new Buffs.PredicatesCollection().AddBaseId(BaseView2.ShownBase.Id));
            var res = modif.Value;
            modif.Destroy();
            return res;
        }
    }
}
