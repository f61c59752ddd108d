/*
 * Describes statistics categories and maps buff names to them through two static registries. Each
 * constructed category registers itself in BuffTypeNameToType by name, and the first lookup by
 * buff name builds BuffNameToType from every registered category's predicates. Reset clears both,
 * so categories must be constructed again before further lookups; the buff-name map is built only
 * once between resets, so categories added after the first lookup are missing from it.
 */
using System.Collections.Generic;
using System.Linq;
using AstroLords.Buffs;
using Astrolords.Datatypes;

namespace AstroLords.Domain
{
    public class StatisticsConfigInfo : BaseConfigInfo
    {
        public static Dictionary<string, StatisticsConfigInfo> BuffNameToType;
        
        public string name;
        public string[] predicates;

        public static Dictionary<string, StatisticsConfigInfo> BuffTypeNameToType;

        /// <summary>
        /// Leading slashes are stripped from predicates here and TrimSlashes later removes a
        /// trailing one, so "/laser/" is stored as "laser/" and mapped as "laser". When two
        /// categories share a name, the first one constructed stays registered.
        /// </summary>
        public StatisticsConfigInfo(CommandData data) : this()
        {
            name = data.GetString("name");
            predicates = (string[])data.GetArray("predicates").ToArray(typeof(string));

            for (int i = 0; i < predicates.Length; i++)
            {
                if (predicates[i].Length > 0 && predicates[i][0] == '/')
                {
                    predicates[i] = predicates[i].Substring(1);
                }
            }
            
            if (BuffTypeNameToType == null)
                BuffTypeNameToType = new Dictionary<string, StatisticsConfigInfo>();
            if(!BuffTypeNameToType.ContainsKey(name))
                BuffTypeNameToType.Add(name, this);
        }

        /// <summary>
        /// Exact-match lookup of a buff name; names that no predicate lists fall back to the
        /// category named OTHER, so that category must be registered.
        /// </summary>
        public static StatisticsConfigInfo statisticsCategoryByBuffName(string buffName)
        {
            if (BuffNameToType == null)
            {
                Init();
            }
            if (BuffNameToType.ContainsKey(buffName))
                return BuffNameToType[buffName];
            else
                return BuffTypeNameToType["OTHER"];
        }

        /// <summary>
        /// Collects the distinct statisticsCategory values of the given buffs.
        /// </summary>
        public static List<StatisticsConfigInfo> generateStatConfigsByBuffs(List<BuffConfig> buffs)
        {
            HashSet<StatisticsConfigInfo> result = new HashSet<StatisticsConfigInfo>();
            
            foreach (var buff in buffs)
            {
                if(result.Contains(buff.statisticsCategory))
                    continue;
                
                result.Add(buff.statisticsCategory);

            }

            return result.ToList();
        }

        public static void Reset()
        {
            BuffNameToType = null;
            BuffTypeNameToType = null;
        }

        /// <summary>
        /// Requires BuffTypeNameToType to be filled. Dictionary.Add throws ArgumentException if two
        /// predicates trim to the same name, whether within one category or across categories.
        /// </summary>
        private static void Init()
        {
            BuffNameToType = new Dictionary<string, StatisticsConfigInfo>();
            foreach (var bt in BuffTypeNameToType)
            {
                foreach (var buffName in bt.Value.predicates)
                {
                    string trimmedName = TrimSlashes(buffName);
                    BuffNameToType.Add(trimmedName, bt.Value);
                }
            }
        }

        private static string TrimSlashes(string buffName)
        {
            if (buffName.Length > 0 && buffName[0] == '/')
            {
                buffName = buffName.Remove(0, 1);
            }

            if (buffName.Length > 0 && buffName[buffName.Length - 1] == '/')
            {
                buffName = buffName.Remove(buffName.Length - 1, 1);
            }

            return buffName;
        }

        public StatisticsConfigInfo()
        {
        }

        /// <summary>
        /// Copies name and a fresh predicates array; the clone is not added to either registry.
        /// </summary>
        public StatisticsConfigInfo Clone()
        {
            StatisticsConfigInfo res = new StatisticsConfigInfo();
            res.name = name;
            if (predicates != null)
            {
                res.predicates = new string[predicates.Length];
                for (int i = 0; i < predicates.Length; i++)
                {
                    res.predicates[i] = predicates[i];
                }
            }
            return res;
        }

        public override object key
        {
            get { return name; }
        }

        /// <summary>
        /// Substring match, so predicate "laser" accepts "heavy_laser_2"; a category with no
        /// predicates accepts every buff name.
        /// </summary>
        public bool isContainsBuffName(string buffName)
        {
            if(predicates == null || predicates.Length == 0)
                return true;

            foreach (var predi in predicates)
            {
                if (buffName.Contains(predi))
                    return true;
            }

            return false;
        }
        
        public string icon
        {
            get
            {
                return AstroLordsLocalization.getImageFormat("statistics_{0}_icon", name);
            }
        }

        public string picture
        {
            get
            {
                return AstroLordsLocalization.getImageFormat("statistics_{0}_picture", name);
            }
        }

        public string LocalizedName
        {
            get { return AstroLordsLocalization.getFormat("statistics_{0}_title", name); }
        }
    }
}
