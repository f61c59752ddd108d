/*
 * Shows one factory conveyor slot as an upgrade comparison: the slot at the current level of the
 * current building beside the same slot at the next level of the selected branch. Init builds both
 * models through GetConveyor and CreateConveyorFromConfig. GetConveyor picks the slot by position
 * from the building's max-level slot list and returns null when that slot is not open at the asked
 * level. CreateConveyorFromConfig then builds a display-only model that carries that level's
 * buffs. Which of the two results is null decides which lock overlay and which conveyor view are
 * shown.
 */
using UnityEngine;
using System.Collections.Generic;
using AstroLords.Base;
using AstroLords.Base.Buildings;
using AstroLords.Buffs;
using AstroLords.Player;
using BaseLogic;

namespace AstroLords.Buildings.View
{
    public class FactoryConveyorUpgradeView : MonoBehaviour
    {
        /// <summary>
        /// Shows the slot as it is at the current level; hidden when the slot is closed there.
        /// </summary>
        [SerializeField] private ConveyorView _currLevelConveyor;

        [SerializeField] private ConveyorView _nextLevelConveyor;

        /// <summary>
        /// Covers the whole slot when neither level has it open.
        /// </summary>
        [SerializeField] private GameObject _bothConveyorsLock;
        [SerializeField] private UILabel _bothConveyorsLockTitle;

        /// <summary>
        /// Covers only the current-level side, for a slot that opens with the upgrade itself.
        /// </summary>
        [SerializeField] private GameObject _currConveyorsLock;
        [SerializeField] private UILabel _currConveyorsLockTitle;

        [SerializeField] private UILabel _conveyorIndLabel;

        public void Init(EntityType buildingType, EntityType selectedBranch, int level, int conveyorInd)
        {
            if (_conveyorIndLabel != null)
            {
                // The index is zero-based and the label is one-based, so index 1 reads "2".
                _conveyorIndLabel.text = (conveyorInd + 1).ToString();
            }

            ConveyorModel currLevelModel = GetConveyor(buildingType, level, conveyorInd);
            // The next level is looked up on the selected branch type, which need not equal
            // buildingType.
            ConveyorModel nextLevelModel = GetConveyor(selectedBranch, level + 1, conveyorInd);

            if (currLevelModel == null && nextLevelModel == null)
            {
                _bothConveyorsLock.SetActive(true);
                _bothConveyorsLockTitle.text = GetLockTitle(conveyorInd);
            }
            else
            {
                _bothConveyorsLock.SetActive(false);
            }

            // Requiring level above 0 means a building that is not yet built shows no
            // current-level lock, even when the next level opens the slot.
            if (currLevelModel == null && nextLevelModel != null && level > 0)
            {
                _currConveyorsLock.SetActive(true);
                _currConveyorsLockTitle.text = GetLockTitle(conveyorInd);
            }
            else
            {
                _currConveyorsLock.SetActive(false);
            }

            if (currLevelModel != null)
            {
                _currLevelConveyor.Init(currLevelModel, false);
                _currLevelConveyor.gameObject.SetActive(true);
            }
            else
            {
                _currLevelConveyor.gameObject.SetActive(false);
            }
            if (nextLevelModel != null)
            {
                _nextLevelConveyor.Init(nextLevelModel, false);
                _nextLevelConveyor.gameObject.SetActive(true);
            }
            else
            {
                _nextLevelConveyor.gameObject.SetActive(false);
            }
        }

        private ConveyorModel GetConveyor(EntityType buildingType, int level, int conveyorInd)
        {
            int counter = 0;
            BuildingConfig buildingConfig = BuildingConfig.GetBuildingConfig(buildingType);
            List<ConveyorSlotConfig> slots = new List<ConveyorSlotConfig>();
            // Slots come from the max-level config so that every slot the building can ever have
            // is counted. Inserting each one at index 0 reverses their enumeration order, and that
            // reversed order decides which slot conveyorInd points to.
            foreach (ConveyorSlotConfig config in buildingConfig.GetLevelConfig(buildingConfig.MaxLevel).ConveyorSlots.Values)
            {
                slots.Insert(0, config);
            }
            foreach (ConveyorSlotConfig config in slots)
            {
                if (counter == conveyorInd)
                {
                    // Example: a slot opening at level 3, asked for at level 2, yields null, which
                    // Init turns into a lock. An index past the last slot also falls through to
                    // null.
                    if (config.OpensAtLevel > level)
                    {
                        return null;
                    }
                    return CreateConveyorFromConfig(config, buildingType, level);

                }
                counter++;
            }
            return null;
        }

        private ConveyorModel CreateConveyorFromConfig(ConveyorSlotConfig conveyorConfig, EntityType buildingType, int level)
        {
            BuildingConfig buildingConfig = BuildingConfig.GetBuildingConfig(buildingType);
            // Most arguments are constants; only the shown base id, the current player id, the
            // product type, the building type and the level vary.
            ConveyorModel model = new ConveyorModel(
                -1,
                BaseView2.ShownBaseId,
                PlayerModel.CurrPlayer.Id,
                -1,
                conveyorConfig.Product.ProductType,
                1,
                0,
                false,
                false,
                0,
                buildingType,
                level,
                false
            );
            // The level's buffs are resolved for the current player and shown base with building
            // id -1, then applied as the model's custom buff set, so the preview reflects that
            // level.
            List<BuffConfig> conveyorBufs = buildingConfig.GetLevelConfig(level).GetBuffConfigsCopy();
            List<Buff> customCoveyorBufs = new List<Buff>();
            foreach (BuffConfig buffConfig in conveyorBufs)
            {
                Buff conveyorBuff = BuildingModel.SolveMacrosForBuilding(PlayerModel.CurrPlayer.Id, BaseView2.ShownBaseId, -1, buildingType, buffConfig);
                customCoveyorBufs.Add(conveyorBuff);
            }
            model.ApplyCustomBuffsSet(customCoveyorBufs);
            return model;
        }

        private string GetLockTitle(int conveyorInd)
        {
            // Every index other than 1, including 0, gets the third-conveyor text.
            if (conveyorInd == 1)
            {
                return AstroLordsLocalization.getValue("CURRENTBUILDING_SECOND_CONVEYOR_CONDITION");
            }
            else
            {
                return AstroLordsLocalization.getValue("CURRENTBUILDING_THIRD_CONVEYOR_CONDITION");
            }
        }
    }
}
