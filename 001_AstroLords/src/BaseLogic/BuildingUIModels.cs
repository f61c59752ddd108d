/*
 * Reads, for each base type, a list of level thresholds with sprite names, and answers lookups by
 * building level or by sector. Every lookup uses the MAIN_DEFAULT list when the base type has no
 * entry. All lookups treat each list as ordered by ascending Level, in the order the data gives.
 */
using static Assets.Scripts.Clean.Configuration.BasesConfig;
using Astrolords.Datatypes;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;


namespace BaseLogic
{
    public class BuildingUIModels
    {

        /// <summary>
        /// Only base types whose name is a key in the data get an entry here; each list keeps the
        /// order of the data array.
        /// </summary>
        public Dictionary<BaseType, List<BuildingLevelModel>> LevelsModel;


        public BuildingUIModels(CommandData commandData)
        {
            LevelsModel = new Dictionary<BaseType, List<BuildingLevelModel>>();
            foreach (BaseType type in Enum.GetValues(typeof(BaseType)))
            {
                if (commandData.ContainsKey(type.ToString()))
                {
                    List<BuildingLevelModel> levelModels = new List<BuildingLevelModel>();
                    foreach (CommandData subdata in commandData.GetArray(type.ToString()))
                    {
                        levelModels.Add(new BuildingLevelModel(subdata));
                    }
                    LevelsModel.Add(type, levelModels );
                }
            }
        }

        /// <summary>
        /// Picks the sprite of the last entry whose Level is at most the given level, or the first
        /// sprite if none is. With levels 1, 5 and 10, level 7 gives the sprite of level 5.
        /// </summary>
        public string GetSpriteNameForLevelAndBaseType(int level, BaseType type)
        {

            List<BuildingLevelModel> modelList;
            if (!LevelsModel.ContainsKey(type))
            {
                // Indexing throws KeyNotFoundException when MAIN_DEFAULT has no entry either.
                modelList = LevelsModel[BaseType.MAIN_DEFAULT];
            }
            else {
                modelList = LevelsModel[type];
            }
            
            string spriteName = modelList[0].SpriteName;
            foreach (BuildingLevelModel model in modelList)
            {
                if (model.Level <= level)
                {
                    spriteName = model.SpriteName;
                }
            }
            return spriteName;

           
        }

        /// <summary>
        /// Scans from the end and returns the highest index above 0 whose Level is below the given
        /// level, or equals it while the previous entry is below it. With levels 1, 5 and 10: level
        /// 11 gives 2, level 10 gives 2, level 7 gives 1, and level 1 gives 0.
        /// </summary>
        public int GetModelUpdateIndexForLevel(int level, BaseType type)
        {
            List<BuildingLevelModel> modelList;
            if (!LevelsModel.ContainsKey(type))
            {
                modelList = LevelsModel[BaseType.MAIN_DEFAULT];
            }
            else
            {
                modelList = LevelsModel[type];
            }

            for (int i = modelList.Count - 1; i > 0; i--)
            {
                if (modelList[i].Level < level)
                {
                    return i;
                }
                if (modelList[i].Level == level && modelList[i-1].Level < level)
                {
                    return i;
                }
            }
            return 0;
        }

        /// <summary>
        /// Sectors count from 1. With levels 1, 5 and 10: sector 1 gives "1-4", sector 3 gives "10"
        /// because the last sector has no upper bound, and sector 4 gives an empty string.
        /// </summary>
        public string GetRangeForUpgradeAtSector(int sector, BaseType type)
        {
            List<BuildingLevelModel> modelList;
            if (!LevelsModel.ContainsKey(type))
            {
                modelList = LevelsModel[BaseType.MAIN_DEFAULT];
            }
            else
            {
                modelList = LevelsModel[type];
            }

            if (sector > modelList.Count)
            {
                return string.Empty;
            }
            string result = string.Empty; 
            
                
            if (sector == modelList.Count)
            {
                result = string.Format("{0}", modelList[sector -1].Level);
            }
            else
            {
                result = string.Format("{0}-{1}", modelList[sector - 1].Level, modelList[sector].Level-1);
            }
            return result;
        }

        /// <summary>
        /// Returns the first level of a 1-based sector, for example 5 for sector 2 with levels 1, 5
        /// and 10, or -1 past the last sector.
        /// </summary>
        public int GetStartLevelForSector(int sector, BaseType type)
        {
            List<BuildingLevelModel> modelList;
            if (!LevelsModel.ContainsKey(type))
            {
                modelList = LevelsModel[BaseType.MAIN_DEFAULT];
            }
            else
            {
                modelList = LevelsModel[type];
            }

            if (sector > modelList.Count)
            {
                return -1;
            }
            return modelList[sector - 1].Level;
        }
    }
    
    public class BuildingLevelModel
    {
        public int Level;
        public string SpriteName;
        

        /// <summary>
        /// Both level and spriteName are read from the entry's data.
        /// </summary>
        public BuildingLevelModel(CommandData data) {
            this.Level = data.GetInt("level");
            this.SpriteName = data.GetString("spriteName");
            
        }
    }
}
