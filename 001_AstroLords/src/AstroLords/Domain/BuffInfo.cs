/*
 * Describes one buff, a named value that is either an addition or a multiplier. It is parsed from
 * server data, built from a name and value, or copied from another instance. It feeds the
 * localized text shown in UI. Visibility and limit text go through the BuffConfig built in the
 * data constructor.
 */
using AstroLords.Buffs;
using AstroLords.Domain.Base;
using Astrolords.Datatypes;
using System;

namespace AstroLords.Domain
{
    [Obsolete]
    [Serializable]
    public class BuffInfo
    {
        public readonly string shortName;
        public readonly string name;
        public readonly bool isMultiplier;

        public float buffValue;
        private StatisticsConfigInfo _statisticsCategory;
        private BuffConfig _buffConfig;

        public BuffInfo()
        {
        }

        public BuffInfo(string name, float buffValue)
        {
            this.name = name;
            this.buffValue = buffValue;
        }

        public BuffInfo(BuffInfo info)
        {
            this.name = info.name;
            this.shortName = info.shortName;
            this.buffValue = info.buffValue;
            this.isMultiplier = info.isMultiplier;
            this._statisticsCategory = info._statisticsCategory;
            this._buffConfig = info._buffConfig;
        }

        /// <summary>
        /// When a record has both "addition" and "multiplier", the multiplier is read second and
        /// overwrites buffValue; with neither key, buffValue stays 0.
        /// </summary>
        public BuffInfo(CommandData data)
        {
            _buffConfig = new BuffConfig(data);
            name = data.GetString("predicate");
            shortName = _buffConfig.Name;
            if (data.ContainsKey("addition"))
            {
                buffValue = data.GetFloat("addition");
            }
            isMultiplier = data.ContainsKey("multiplier");
            if (isMultiplier)
            {
				buffValue = data.GetFloat("multiplier");
            }
        }

        public bool IsVisible
        {
            get { return AstroLordsLocalization.BuffIsVisible(_buffConfig.FullPredicate); }
        }

        /// <summary>
        /// Joins the name with the flag's text, so "armor" as a multiplier gives "armor_True", and
        /// the additive form of the same buff gets a different key.
        /// </summary>
        public string key
        {
            get { return name + "_" + isMultiplier; }
        }

        public virtual string getBuffValue
        {
            // The same buffValue is passed for both the additive and the multiplier slot; the two
            // flags decide which one the formatter uses.
            get { return BuffsContainer.GetLocalizedValue(!isMultiplier, buffValue, isMultiplier, buffValue); }
        }

        public virtual string getLocalizedName
        {
            get { return BuffsContainer.GetLocalizedBuffTitle(name); }
        }

        public StatisticsConfigInfo statisticsCategory
        {
            get
            {
                // Caches the lookup by short name; a null result is not cached, so the lookup runs
                // again on the next read.
                if (_statisticsCategory == null)
                {
                    _statisticsCategory = StatisticsConfigInfo.statisticsCategoryByBuffName(shortName);
                }
                return _statisticsCategory;
            }
        }

        public string GetLocalizedBuffView()
        {
            // The value is wrapped in a [FFFFFF]…[-] colour tag, so it shows in white after the
            // localized name.
            return string.Format("{0}  [FFFFFF]{1}[-]", getLocalizedName, getBuffValue);
        }

        public string LocalizedBuffLimitsView
        {
            get { return BuffConfig.GetLocalizedBuffLimitsForBuff(_buffConfig); }
        }
    }
}
