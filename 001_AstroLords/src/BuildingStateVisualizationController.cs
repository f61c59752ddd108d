/*
 * Rebuilds the shared per-building visualization entries for the shown base: an idle-worker entry
 * at the main building, a construction entry for each running or paused process, and a working
 * entry where a normal process uses workers. Entries left unclaimed are removed, a finished event
 * fires for constructions that disappeared, and the view is shown, redrawing on a later tick.
 */
using System;
using System.Collections.Generic;
using Assets.Scripts.AstroLords.Config;
using UnityEngine;
using Assets.Scripts.Datatypes;

public class BuildingStateVisualizationController {
	/// <summary>
	/// Fires once per building whose construction entry disappeared during a refresh, but not on a
	/// new asteroid.
	/// </summary>
	public static event Action OnBuildingFinished;

	public static void RemoveAll() {
		BuildingStateVisualizationView.Instance.Hide();
	}

	public static void UpdateStateVisualizations(bool newAsteroid = false) {
		// While the alien base is shown, entries and views stay as they are.
		if(AppGlobalVariables.getUIStrategy.isAlienBaseShowed)
		{
			return;
		}

		BuildingsStateVisualizationModel.Instance.AddObserver(BuildingStateVisualizationView.Instance);
		// Snapshot taken before any change, compared at the end to spot finished constructions.
		List<long> buildingsIdsWhereConstruction = new List<long>();
		foreach (var item in BuildingsStateVisualizationModel.Instance.Models) {
			if (item.Type == BuildingStateVisualizationModel.StateVisualization.Construction || 
				item.Type == BuildingStateVisualizationModel.StateVisualization.ConstructionPaused) {
				buildingsIdsWhereConstruction.Add(item.BuildingId);
			}
		}

		// Every existing id starts stale; ids that get an entry below are struck off and the rest
		// are removed.
		List<long> staleModels = new List<long>();
		foreach (var item in BuildingsStateVisualizationModel.Instance.Models) {
			staleModels.Add(item.BuildingId);
		}

		int freeWorkers = AstroLords.Player.BaseView2.ShownBase.FreeWorkers;
		var mainBuilding = AstroLords.Player.BaseView2.ShownBase.GetBuildingByType(EntityType.MainBuilding);
		if (mainBuilding != null) {
			long buildingId = mainBuilding.Id;
			var activeStateVisualization = BuildingsStateVisualizationModel.Instance.
				GetStateVisualization(buildingId);
			// Idle and working entries use long.MaxValue and long.MinValue as times, so equality
			// turns on type, ids, footprint and worker count.
			var newStateVisualization = new BuildingStateVisualizationModel(
				BuildingStateVisualizationModel.StateVisualization.WorkersIdle,
				buildingId,
				AstroLords.Player.BaseView2.ShownBaseId,
				mainBuilding.Configuration.PositionType,
				long.MaxValue,
				long.MinValue,
				freeWorkers);
			if (activeStateVisualization != null && activeStateVisualization.Equals(newStateVisualization)) {
				// same so do nothing
			}
			else {
				BuildingsStateVisualizationModel.Instance.AddStateVisualization(newStateVisualization);
			}

			staleModels.Remove(buildingId);
		}

		foreach (var building in AstroLords.Player.BaseView2.ShownBaseAsteroidModel.Buildings) {
			if (building.BuildingModel == null) {
				continue;
			}

			var conveyor = building.BuildingModel.CurrProcessConveyor;
			// Queued conveyors get no construction entry.
			bool haveProcess = conveyor != null && !conveyor.IsInQueue;
			if (!haveProcess) {
				continue;
			}

			var activeStateVisualization = BuildingsStateVisualizationModel.Instance.
				GetStateVisualization(building.Id);
			var stateViz = !conveyor.IsPaused ?
				BuildingStateVisualizationModel.StateVisualization.Construction :
				BuildingStateVisualizationModel.StateVisualization.ConstructionPaused;
			// Start is completion minus one product's duration, e.g. 50000 and 20000 give 30000.
			var newStateVisualization = new BuildingStateVisualizationModel(
				stateViz,
				building.Id,
				AstroLords.Player.BaseView2.ShownBaseId,
				building.Configuration.PositionType,
				conveyor.EstimatedCompletionTime, 
				conveyor.EstimatedCompletionTime - conveyor.DurationPerOneProduct,
				conveyor.WorkerConsumption);

			if (activeStateVisualization != null) {
				staleModels.Remove (activeStateVisualization.BuildingId);
			}

			if (newStateVisualization != null) {
				BuildingsStateVisualizationModel.Instance.AddStateVisualization(newStateVisualization);
			}
		}

		// setting up workers
		foreach (var building in AstroLords.Player.BaseView2.ShownBaseAsteroidModel.Buildings) {
			if (building.BuildingModel == null) {
				continue;
			}

			int workersCount = building.BuildingModel.WorkerConsumption;
			if (building.GetProcessType() != ProcessType.NORMAL) {
				workersCount = 0;
			}
			if (workersCount <= 0) {
				continue;
			}

			var activeStateVisualization = BuildingsStateVisualizationModel.Instance.
				GetStateVisualization(building.Id);
			// A building with both a process and workers ends up with this working entry, since
			// adding replaces the construction entry for the same id.
			var newStateVisualization = new BuildingStateVisualizationModel(
				BuildingStateVisualizationModel.StateVisualization.WorkersWorking,
				building.Id,
				AstroLords.Player.BaseView2.ShownBaseId,
				building.Configuration.PositionType,
				long.MaxValue, 
				long.MinValue,
				workersCount);

			if (activeStateVisualization != null && activeStateVisualization.Equals(newStateVisualization)) {
				// same so do nothing
				staleModels.Remove(building.Id);
			}
			else {
				BuildingsStateVisualizationModel.Instance.AddStateVisualization(newStateVisualization);
				staleModels.Remove(building.Id);
			}
		}

		// clear stale models
		foreach (int item in staleModels) {
			BuildingsStateVisualizationModel.Instance.RemoveStateVisualization(item);
		}

		if (!newAsteroid) {
			// firing finished building construction
			foreach (int prevConstructins in buildingsIdsWhereConstruction) {
				bool foundCurrentConstruction = false;
				foreach (var item in BuildingsStateVisualizationModel.Instance.Models) {
					if (item.BuildingId == prevConstructins) {
						if (item.Type == BuildingStateVisualizationModel.StateVisualization.Construction || 
							item.Type == BuildingStateVisualizationModel.StateVisualization.ConstructionPaused) {
							foundCurrentConstruction = true;
							break;
						}
					}
				}
				if (!foundCurrentConstruction && OnBuildingFinished != null) {
					OnBuildingFinished();
				}
			}
		}
		// Sets the view's change flag; the redraw runs in its Update once the client tick moves
		// on.
		BuildingStateVisualizationView.Instance.Show();
	}

	public static void UpdateDebug() {
		if (AstroInput.GetKeyUp(KeyCode.Return)) {
			LogModel();
		}
	}

	public static void LogModel() {
	}

	public void ClearModel() {
		// Empties the shared model and notifies the view, whose next redraw drops scaffolding and
		// bunches without an entry.
		BuildingsStateVisualizationModel.Instance.Clear();
	}
}
