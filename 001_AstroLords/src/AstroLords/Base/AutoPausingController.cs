using AstroLords.Base.Buildings;
using AstroLords.Buffs;
using AstroLords.Player;
using Assets.Scripts.Clean.Configuration;
using Assets.Scripts.Clean.Controllers;
using UnityEngine;

namespace AstroLords.Base
{
  /// <summary>
  /// Pauses buildings and conveyors when a base runs short of energy or workers, and unpauses them
  /// when enough is free; manual pauses are never touched.
  /// </summary>
  internal class AutoPausingController
  {
    /// <summary>
    /// Bases are processed at most once every half second unless forced.
    /// </summary>
    private const float Delay = 0.5f;

    private static int[] _cachedFreeWorkers;
    private static int[] _cachedFreeEnergy;

    public static bool EnoughEnergyWorkersForUnpausing(IAutoPausable pausable)
    {
      if (pausable == null)
      {
        return false;
      }

      IReadonlyBaseModel bm = PlayerModel.GetPlayer(pausable.PlayerId).GetBaseModel(pausable.BaseId);

      // Same as comparing workers with >=; both resources must cover the consumption.
      return bm.FreeEnergy >= pausable.AutoPausableEnergyConsumption && !(bm.FreeWorkers < pausable.AutoPausableWorkersConsumption);
    }

    public static void OnLogin()
    {
      // Sized for six bases; Update indexes by base Index, so a base Index of 6 or more goes out
      // of range.
      _cachedFreeWorkers = new int[6];
      _cachedFreeEnergy = new int[6];
    }

    public static void Update(BaseModel2 baseModel, bool force = false)
    {
      if (baseModel.PrevAutopausingProcessingTime + Delay > Time.time && !force)
      {
        return;
      }

      baseModel.PrevAutopausingProcessingTime = Time.time;
      int freeEnergy = baseModel.FreeEnergy;
      int freeWorkers = baseModel.FreeWorkers;
      // if we have info for the old moment - do nothing
      if (freeWorkers == _cachedFreeWorkers[baseModel.Index] && freeEnergy == _cachedFreeEnergy[baseModel.Index])
      {
        // Unchanged free resources since the last run mean no pausing state could change.
        return;
      }

      // Unpausing
      UpdateAutoUnPausing(baseModel, ref freeEnergy, ref freeWorkers);
      // Now pausing
      UpdateAutoPausing(baseModel, ref freeEnergy, ref freeWorkers);
      // If by some reason user somehow has enough resources to unpause conveyor after new autopausings -> unpause their freshly
      // paused conveyors
      UpdateAutoUnPausing(baseModel, ref freeEnergy, ref freeWorkers);
      _cachedFreeWorkers[baseModel.Index] = freeWorkers;
      _cachedFreeEnergy[baseModel.Index] = freeEnergy;
    }

    private static void UpdateAutoUnPausing(BaseModel2 baseModel, ref int freeEnergy, ref int freeWorkers)
    {
      // Skips only when both resources are negative; any non-negative amount may let something
      // resume.
      if (freeEnergy < 0 && freeWorkers < 0)
      {
        return; // we have enough resources overall, no need to unpause anything
      }

      // Unpausing follows the configured order, so earlier types get freed resources first.
      foreach (EntityType type in BasesConfig.Instance.NormalizationOrder)
      {
        foreach (IReadonlyBuildingModel building in baseModel.Buildings)
        {
          if (building.BuildingType != type)
          {
            continue;
          }
          var autoPausable = building as IAutoPausable;
          if (autoPausable == null)
          {
            continue;
          }
          bool buildingUnpaused = UnAutoPause(autoPausable, freeEnergy, freeWorkers);
          if (buildingUnpaused)
          {
            // We can't cache values since exact consumption Readjusts on manual pausing or unpausing.
            freeEnergy = baseModel.FreeEnergy;
            freeWorkers = baseModel.FreeWorkers;
          }
          // Now go through all conveyors of this building
          var producingBuilding = building as IReadonlyProducingBuildingModel;
          if (producingBuilding == null)
          {
            continue;
          }
          foreach (IReadonlyConveyorModel conveyor in producingBuilding.Conveyors)
          {
            if (conveyor.Id != -1)
            {
              autoPausable = conveyor as IAutoPausable;
              if (autoPausable != null)
              {
                bool unpaused = UnAutoPause(autoPausable, freeEnergy, freeWorkers);
                if (unpaused)
                {
                  // We can't cache values since exact consumption Readjusts on manual pausing or unpausing.
                  freeEnergy = baseModel.FreeEnergy;
                  freeWorkers = baseModel.FreeWorkers;
                }
              }
            }
          }
        }

        // Main building processing conveyors are unpaused last within this type, after its
        // constructions and demolitions.
        if (type == EntityType.MainBuilding)
        {
          // Unpause main's processing conveyors after constructions/demolitions paused otherwise.
          foreach (IReadonlyBuildingModel building in baseModel.Buildings)
          {
            if (!(building.CurrProcessConveyor is IAutoPausable autoPausable))
            {
              continue;
            }

            bool unpaused = UnAutoPause(autoPausable, freeEnergy, freeWorkers);
            if (unpaused)
            {
              // We can't cache values since exact consumption Readjusts on manual pausing or unpausing.
              freeEnergy = baseModel.FreeEnergy;
              freeWorkers = baseModel.FreeWorkers;
            }
          }
        }
      }
    }

    private static bool UnAutoPause(IAutoPausable autopausable, int freeEnergy, int freeWorkers)
    {
      if (autopausable.ManualPaused)
      {
        return false;
      }
      if (!autopausable.AutoPaused)
      {
        return false;
      }
      // Resumes only if current free amounts cover this item's full consumption, so unpausing
      // can't drive the base negative.
      if (autopausable.AutoPausableEnergyConsumption <= freeEnergy
          && autopausable.AutoPausableWorkersConsumption <= freeWorkers)
      {
        autopausable.AutoPaused = false;

        if (autopausable is IReadonlySwitchableBuildingModel summonBuilding)
        {
          BuffsController.OnBuildingChanged(summonBuilding.PlayerId, summonBuilding.Id);
        }

        return true;
      }

      return false;
    }

    private static void UpdateAutoPausing(BaseModel2 baseModel, ref int freeEnergy, ref int freeWorkers)
    {
      // Any negative resource triggers pausing.
      if (freeEnergy >= 0 && freeWorkers >= 0)
      {
        return; // we have enough resources overall, no need to pause anything
      }

      foreach (EntityType type in BasesConfig.Instance.NormalizationOrder)
      {
        // Main processing conveyors are paused before construction and demolition, the mirror of
        // the unpause order.
        if (type == EntityType.MainBuilding)
        {
          // Pause processing conveyors in main before constructions and demolitions ones.
          foreach (IReadonlyBuildingModel building in baseModel.Buildings)
          {
            if (!(building.CurrProcessConveyor is IAutoPausable autoPausable))
            {
              continue;
            }

            bool paused = AutoPause(autoPausable, freeEnergy, freeWorkers);
            if (paused)
            {
              // We can't cache values since exact consumption Readjusts on manual pausing or unpausing.
              freeEnergy = baseModel.FreeEnergy;
              freeWorkers = baseModel.FreeWorkers;
            }
          }
        }

        foreach (IReadonlyBuildingModel building in baseModel.Buildings)
        {
          if (building.BuildingType != type)
          {
            continue;
          }
          var autoPausable = building as IAutoPausable;
          if (autoPausable == null)
          {
            continue;
          }
          bool buildingPaused = AutoPause(autoPausable, freeEnergy, freeWorkers);
          if (buildingPaused)
          {
            // We can't cache values since exact consumption Readjusts on manual pausing or unpausing.
            freeEnergy = baseModel.FreeEnergy;
            freeWorkers = baseModel.FreeWorkers;
          }
          // Now go through all conveyors of this building
          var producingBuilding = building as IReadonlyProducingBuildingModel;
          if (producingBuilding == null)
          {
            continue;
          }
          foreach (IReadonlyConveyorModel conveyor in producingBuilding.Conveyors)
          {
            if (conveyor.Id != -1)
            {
              autoPausable = conveyor as IAutoPausable;
              if (autoPausable != null)
              {
                bool paused = AutoPause(autoPausable, freeEnergy, freeWorkers);
                if (paused)
                {
                  // We can't cache values since exact consumption Readjusts on manual pausing or unpausing.
                  freeEnergy = baseModel.FreeEnergy;
                  freeWorkers = baseModel.FreeWorkers;
                }
              }
            }
          }
        }
      }
    }

    private static bool AutoPause(IAutoPausable autopausable, int freeEnergy, int freeWorkers)
    {
      if (autopausable.ManualPaused || autopausable.AutoPaused)
      {
        return false;
      }
      // Only items that actually consume the short resource are paused; items with zero
      // consumption keep running.
      if ((autopausable.AutoPausableEnergyConsumption > 0 && freeEnergy < 0) || (autopausable.AutoPausableWorkersConsumption > 0 && freeWorkers < 0))
      {
        autopausable.AutoPaused = true;

        if (autopausable is IReadonlySwitchableBuildingModel summonBuilding)
        {
          BuffsController.OnBuildingChanged(summonBuilding.PlayerId, summonBuilding.Id);
        }

        return true;
      }
      return false;
    }
  }
}
