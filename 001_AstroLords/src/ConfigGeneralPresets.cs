 /*
  * Reads per-lord presets from the "lordPresets" object, turning each key into an EntityType and
  * its data into a GeneralPresetConfig. A preset holds a list of SkillInfo for every
  * TreeSkillCategory, built from skill names and integer values. It also holds an optional list of
  * premium ship types, parsed by enum name. Both the outer config and each preset set a static
  * Instance when constructed. After loading, GeneralPresetConfig.Instance is therefore the preset
  * for the last key read.
  */
 using System.Collections;
using System.Collections.Generic;
using AstroLords.Domain;
 using Astrolords.Datatypes;
 using Assets.Scripts.AstroLords.Domain;
 using UnityEngine;

public class ConfigGeneralPresets : BaseDataConfigInfo
{
    public static ConfigGeneralPresets Instance;

    public readonly Dictionary<EntityType, GeneralPresetConfig> Presets;

    public ConfigGeneralPresets(CommandData data) : base(data)
    {
        Instance = this;

        Presets = new Dictionary<EntityType, GeneralPresetConfig>();
        CommandData lordPresets = data.GetCommandData("lordPresets");

        foreach (var lordPresetKey in lordPresets.GetKeys())
        {
            CommandData lordPreset = lordPresets.GetCommandData(lordPresetKey);
            EntityType generalType = Entity.NameToEntityType(lordPresetKey);
            GeneralPresetConfig generalPresetConfig = new GeneralPresetConfig(generalType, lordPreset);
            // Add throws if two keys resolve to the same EntityType.
            Presets.Add(generalType, generalPresetConfig);
        }
    }

    public class GeneralPresetConfig
    {
        public readonly EntityType GeneralType;
        //Изученные и ограбленные скилы. Если скила нет в группе, то и приемник не будет показывать этот скил
        public readonly Dictionary<TreeSkillCategory, List<SkillInfo>> LearnedSkillsByType;
        //Корабли для покупки за синюю валюту.  Обычные корабли показывают как купленные. Премиум показывают только те, чьи ID есть в этом списке
        public readonly List<ShipType>  PremiumShips;
        public static ConfigGeneralPresets.GeneralPresetConfig Instance {get; private set;}

        public GeneralPresetConfig(EntityType generalType, CommandData data)
        {
            Instance = this;
            GeneralType = generalType;

            LearnedSkillsByType = new Dictionary<TreeSkillCategory, List<SkillInfo>>();
            CommandData skills = data.GetCommandData("skills");

            // Every category gets an entry, left empty when "skills" has no key with that
            // category's name, so lookups by category never miss.
            foreach (TreeSkillCategory category in System.Enum.GetValues(typeof(TreeSkillCategory)))
            {
                List<SkillInfo> sInfos = new List<SkillInfo>();

                if(skills.ContainsKey(category.ToString()))
                {
                    CommandData categorySkills = skills.GetCommandData(category.ToString());
                    foreach (var skillName in categorySkills.GetKeys())
                    {
                        SkillInfo sInfo = new SkillInfo(category, skillName, categorySkills.GetInt(skillName));
                        sInfos.Add(sInfo);
                    }
                }
                LearnedSkillsByType.Add(category, sInfos);
            }

            // Without "boughtShipTypes", PremiumShips stays null. Any name that is not a ShipType
            // member makes Enum.Parse throw.
            if (data.ContainsKey("boughtShipTypes"))
            {
                ArrayList shipIds = data.GetArray("boughtShipTypes");
                PremiumShips = new List<ShipType>();
                foreach (string item in shipIds)
                {
                    ShipType premShipType = (ShipType) System.Enum.Parse(typeof (ShipType), item);
                    PremiumShips.Add(premShipType);
                }
            }
        }

        public int FirstPremiumShipInd
        {
            get
            {
                // Requires PremiumShips to be non-null and non-empty; otherwise this indexing
                // throws.
                return AstroLords.Domain.ShipsConfig.ShipConfig.PremiumShipInd(PremiumShips[0]);
            }
        }
    }
}
