/*
 * Groups buffs under one base, or under a general group when the base is null, merging equal buffs
 * and summing all of them into one display string.
 */
using System.Collections.Generic;
using UnityEngine;

namespace AstroLords.Domain.Account
{
    public class SortedBuffsContainer
    {
        public readonly Domain.Base.BaseInfo baseInfo;
        public readonly List<BuffsContainer> buffs;

        public SortedBuffsContainer(Domain.Base.BaseInfo baseInfo)
        {
            this.baseInfo = baseInfo;
            this.buffs = new List<BuffsContainer>();
        }

        public string localizedName
        {
            get { return baseInfo == null ? AstroLordsLocalization.getValue("GENERAL") : baseInfo.name; }
        }

        public string getFormatedLocation
        {
            get { return baseInfo == null ? null : baseInfo.GetFormattedLocationInfo(); }
        }

        /// <summary>
        /// Sums every buff's multiplier and addition. Multipliers 0.15 and 0.10 give 0.25, printed
        /// as 25 with a sign prefix and a percent sign. A zero sum of either kind is left out, so
        /// an empty list gives an empty string.
        /// </summary>
        public string getAgregateValue
        {
            get
            {
                var multiplier = 0f;
                var addition = 0f;
                foreach (var i in buffs)
                {
                    multiplier += i.Multiplier;
                    addition += i.Addition;
                }

                var result = string.Empty;
                if (multiplier != 0)
                {
                    result += string.Format("{0}{1:f0}% ", StringUtils.signByValue(multiplier), multiplier * 100);
                }

                if (addition != 0)
                {
                    result += string.Format("{0}{1:f0}", StringUtils.signByValue(addition), addition);
                }

                return result;
            }
        }

        /// <summary>
        /// Merges with the first buff that EqualsBuff matches: that entry is removed, additions and
        /// multipliers are summed, and the new descriptor is kept unless it is null. The merged
        /// buff goes to the end of the list.
        /// </summary>
        public void AddBuff(BuffsContainer addedBuff)
        {
            foreach (var currBuff in buffs)
            {
                if (!currBuff.EqualsBuff(addedBuff))
                {
                    continue;
                }

                buffs.Remove(currBuff);

                BuffableDescriptor descriptor = null;
                if (addedBuff.Descriptor != null)
                {
                    descriptor = addedBuff.Descriptor;
                }
                else
                {
                    descriptor = currBuff.Descriptor;
                }

                addedBuff = new BuffsContainer(addedBuff.FullPredicate,
                    currBuff.Addition + addedBuff.Addition, currBuff.Multiplier + addedBuff.Multiplier,
                    descriptor);
                // Leaving the loop right after Remove is required, because continuing a foreach
                // over a modified List throws InvalidOperationException.
                break;
            }

            buffs.Add(addedBuff);
        }
    }
}
