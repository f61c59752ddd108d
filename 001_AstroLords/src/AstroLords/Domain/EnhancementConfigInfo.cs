/*
 * Describes a named enhancement with its buffs and card cover type, parsed from config data. The
 * name serves as the key.
 */
using System;
using System.Collections.Generic;
using AstroLords.Buffs;
using Astrolords.Datatypes;

namespace AstroLords.Domain
{
    public class EnhancementConfigInfo : BaseConfigInfo
    {
        public string name;
        [Obsolete]
        public List<BuffInfo> buffs;
        public List<BuffConfig> BuffsConfig;
        public CardCoverType cardCoverType;

        public EnhancementConfigInfo()
        {
            buffs = new List<BuffInfo>();
            BuffsConfig = new List<BuffConfig>();
        }

        public EnhancementConfigInfo(CommandData data)
            : this()
        {
            name = data.GetString("name");

            // Each buff entry is parsed twice, into the older BuffInfo list and into BuffConfig,
            // so both lists have the same length and order.
            foreach (CommandData buffData in data.GetArray("buffs"))
            {
                buffs.Add(new BuffInfo(buffData));
                BuffsConfig.Add(new BuffConfig(buffData));
            }

            // Enum.Parse throws when type is not a CardCoverType member name.
            cardCoverType = (CardCoverType)Enum.Parse(typeof(CardCoverType), data.GetString("type"));
        }

        public override object key {
            get { return name; }
        }
    }
}
