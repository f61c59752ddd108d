/*
 * Abstract observable base for starbase slot equipment. It holds a fixed slot index and a broken
 * or repairing state with repair start and end times. It can be built from a server record, from a
 * bare index, or from explicit values for clones. After construction only StartRepairing and
 * FinishRepairing change state, and both notify observers. Subclasses supply the accessible level,
 * repair duration and icon, and may override display strings whose defaults are "none" and a null
 * repair requirement.
 */
using Astrolords.Datatypes;
using AstroLords.Observers;
using AstroLords.Domain.Hangar.Starbase;
using UnityEngine;

namespace AstroLords.Base.Buildings.Starbase
{
    public abstract class StarbaseEquipmentModel : Observable, IReadonlyStarbaseEquipmentModel
    {
        public readonly int _index;

        public StarbaseEquipmentModel(int index)
        {
            _index = index;
            NotifyObservers();
        }

        public StarbaseEquipmentModel(CommandData data)
        {
            _index = data.GetInt("index");
            broken = data.GetBool("broken");

            repairing = false;
            // The presence of the "repairing" section alone marks the item as repairing; without
            // it, both dates stay 0.
            if (data.ContainsKey("repairing"))
            {
                repairing = true;
                var repairingData = data.GetCommandData("repairing");
                repairingStartDate = repairingData.GetLong("startDate");
                repairingEndDate = repairingData.GetLong("endDate");
            }
            NotifyObservers();
        }

        /// <summary>
        /// Unlike the other constructors, this one does not notify observers.
        /// </summary>
        protected StarbaseEquipmentModel(int index, bool broken, bool repairing, long repairingStartDate, long repairingEndDate)
        {
            _index = index;
            this.broken = broken;
            this.repairing = repairing;
            this.repairingStartDate = repairingStartDate;
            this.repairingEndDate = repairingEndDate;
        }

        public int index
        {
            get
            {
                return _index;
            }
        }
        public abstract int accessibleLevel { get; }

        public bool broken { get; private set; }
        public bool repairing { get; private set; }
        public long repairingStartDate { get; private set; }
        public long repairingEndDate { get; private set; }
        /// <summary>
        /// Starting a repair does not change broken; only FinishRepairing clears it.
        /// </summary>
        public void StartRepairing(long repairingStartDate, long repairingEndDate)
        {
            repairing = true;
            this.repairingStartDate = repairingStartDate;
            this.repairingEndDate = repairingEndDate;
            NotifyObservers();
        }

        public void FinishRepairing()
        {
            // Finishing a repair also clears broken, whether or not the item was broken.
            repairing = false;
            broken = false;

            NotifyObservers();
        }

        public abstract long GetRepairDuration();

        public virtual string SpriteName
        {
            get
            {
                return "none";
            }
        }

        public virtual string GetLocalizeSpriteName
        {
            get
            {
                return "none";
            }
        }

        public virtual EquipmentRepairRequirementInfo repairRequirementInfo
        {
            get
            {
                // Returns null by default, so a subclass that computes repair duration from these
                // points must override this property.
                return null;
            }
        }


        public virtual string GetLocalizeDescription
        {
            get
            {
                return "none";
            }
        }

        public virtual string GetLocalizeName
        {
            get
            {
                return "none";
            }
        }

        public abstract string Ico { get; }

        /// <summary>
        /// Plain aliases for the stored repair end and start times.
        /// </summary>
        public long GetEndRepairingTime
        {
            get
            {
                return repairingEndDate;
            }
        }

        public long GetStartRepairingTime
        {
            get
            {
                return repairingStartDate;
            }
        }

        public override string ToString()
        {
            return string.Format("[ind={0}, broken={1}, repairing={2}]", index, broken, repairing);
        }

        /// <summary>
        /// Only drops the observers; index and repair state remain readable.
        /// </summary>
        public void Destroy()
        {
            ClearObservers();
        }
    }
}
