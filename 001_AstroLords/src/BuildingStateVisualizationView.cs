/*
 * Keeps scene objects in step with the shared model: scaffolding for construction entries, worker
 * bunches for the other non-paused entries of the shown base, and one selection marker. Model
 * changes only set a flag and record the client tick; Update redraws once the tick has moved past
 * it, first removing views whose entry changed or vanished, then creating views for uncovered
 * entries, then spreading a capped worker count over the bunches.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using AstroLords.Observers;
using System.Linq;
using AstroLords.Base;
using Assets.Scripts.Base;
using Assets.Scripts.AstroLords.Config;

public class BuildingStateVisualizationView : IObserver {
	private static BuildingStateVisualizationView _instance;
	private List<ConstructionScaffoldingView> _scaffoldingViews;
	private List<WorkersBunchView> _workerViews;
	private GameObject _selection;
	private bool _shown;

	private BuildingStateVisualizationView() {
		_scaffoldingViews = new List<ConstructionScaffoldingView>();
		_workerViews = new List<WorkersBunchView>();
	}

	public static BuildingStateVisualizationView Instance {
		get {
			if (_instance == null) {
				_instance = new BuildingStateVisualizationView();
			}
			return _instance;
		}
	}
	
	/// <summary>
	/// Matches by value equality of the model, so any change in the entry misses the old view.
	/// </summary>
	private ConstructionScaffoldingView GetScaffoldingView(BuildingStateVisualizationModel model) {
		foreach (var item in _scaffoldingViews) {
			if (item.Model.Equals(model)) {
				return item;
			}
		}
		return null;
	}
	
	/// <summary>
	/// Clears any view equal to this model, then parents a new scaffolding for the building's
	/// footprint under its scaffolding parent; returns without adding if the building view or
	/// prefab is missing.
	/// </summary>
	private void AddOrReplaceScaffoldingView(BuildingStateVisualizationModel model) {
		RemoveScaffoldingView(model);
		var buildingView = AstroLords.Player.BaseView2.ShownBaseAsteroidModel.GetBuildingView(model.BuildingId);
		if (buildingView == null) {
			return;
		}
		var constructionPlace = buildingView.GetScaffoldingParent();
		var scaffolding = BaseResourceContainer.Instance.GetConstructionScaffolding(buildingView.Configuration.PositionType);
		if (scaffolding == null) {
			return;
		}
		scaffolding.gameObject.SetParent(constructionPlace.gameObject);
		scaffolding.InitBuildingAnimation(model);
		_scaffoldingViews.Add(scaffolding);
	}
	
	private void RemoveScaffoldingView(BuildingStateVisualizationModel model) {
		var scaffoldingView = GetScaffoldingView(model);
		if (scaffoldingView != null) {
			_scaffoldingViews.Remove(scaffoldingView);
			GameObject.Destroy(scaffoldingView.gameObject);
		}
	}
	
	/// <summary>
	/// Walks backwards because each removal shrinks the list.
	/// </summary>
	private void HideScaffoldings() {
		for (int i = _scaffoldingViews.Count - 1; i >= 0; i--) {
			RemoveScaffoldingView(_scaffoldingViews[i].Model);
		}
	}

	/// <summary>
	/// At most one selection marker exists; the previous one is destroyed first.
	/// </summary>
	public void AddOrReplaceSelectionView(long buildingId) {
		RemoveSelectionView();
		var buildingView = AstroLords.Player.BaseView2.ShownBaseAsteroidModel.GetBuildingView(buildingId);
		if (buildingView == null) {
			return;
		}
		var constructionPlace = buildingView.GetScaffoldingParent();
		var selection = BaseResourceContainer.Instance.GetConstructionSelection(buildingView.Configuration.PositionType);
		if (selection == null) {
			return;
		}
		selection.gameObject.SetParent(constructionPlace.gameObject);
		_selection = selection;
	}
	
	public void RemoveSelectionView() {
		if (_selection != null) {
			GameObject.Destroy(_selection);
			_selection = null;
		}
	}

	public IEnumerable<WorkersBunchView> WorkerViews {
		get {
			return _workerViews;
		}
	}

	private WorkersBunchView GetWorkerView(BuildingStateVisualizationModel model) {
		foreach (var item in _workerViews) {
			if (item.Model.Equals(model)) {
				return item;
			}
		}
		return null;
	}
	
	/// <summary>
	/// Lookup by building id, used to keep at most one bunch per building.
	/// </summary>
	private WorkersBunchView GetWorkerView(long buildingId) {
		foreach (var item in _workerViews) {
			if (item.Model.BuildingId == buildingId) {
				return item;
			}
		}
		return null;
	}

	/// <summary>
	/// Any bunch for the building is destroyed before a new one is attached to the scaffolding
	/// parent; its worker count is set later by UpdateWorkers.
	/// </summary>
	public void AddOrReplaceWorkerView(BuildingStateVisualizationModel model) {
		RemoveWorkerView(model.BuildingId);
		var buildingView = AstroLords.Player.BaseView2.ShownBaseAsteroidModel.GetBuildingView(model.BuildingId);
		if (buildingView == null) {
			return;
		}
		var constructionPlace = buildingView.GetScaffoldingParent();
		var workersView = BaseResourceContainer.Instance.CreateWorkerView();
		if (workersView == null) {
			Debug.Log("No prefab for worker ");
			return;
		}

		workersView.InitAnimation(model, constructionPlace);
		_workerViews.Add(workersView);
	}
	
	public void RemoveWorkerView(BuildingStateVisualizationModel model) {
		var workersView = GetWorkerView(model);
		_workerViews.Remove(workersView);
		if (workersView != null) {
			GameObject.Destroy(workersView.gameObject);
		}
	}

	public void RemoveWorkerView(long buildingId) {
		var workersView = GetWorkerView(buildingId);
		if (workersView != null) {
			_workerViews.Remove(workersView);
			GameObject.Destroy(workersView.gameObject);
		}
	}
	
	private void HideWorkers() {
		for (int i = _workerViews.Count - 1; i >= 0; i--) {
			RemoveWorkerView(_workerViews[i].Model);
		}
	}

	/// <summary>
	/// Repeat calls do nothing until Show is called again.
	/// </summary>
	public void Hide() {
		if (!_shown) {
			return;
		}
		_shown = false;

		HideScaffoldings();
		RemoveSelectionView();
		HideWorkers();
	}
	
	public void Show() {
		_shown = true;
		UpdateData(null);
	}
	
	bool _changesExist;
	private long changesTick;

	/// <summary>
	/// Records the tick of the change; Update waits for a later tick, so several changes in one
	/// tick cause a single redraw.
	/// </summary>
	public void UpdateData(IObservable data) {
		_changesExist = true;
		changesTick = AppGlobalVariables.ClientTick;
	}
	
	private void UpdateScaffoldings() {
		List<BuildingStateVisualizationModel> toRemoveModels = new List<BuildingStateVisualizationModel>();
		foreach (var item in _instance._scaffoldingViews) {
			var currModel = BuildingsStateVisualizationModel.Instance.GetStateVisualization(item.Model.BuildingId);
			// Compares references, so a replaced entry drops its scaffolding even when equal by
			// value; the loop below then recreates it.
			if (currModel == null || currModel != item.Model) {
				toRemoveModels.Add(item.Model);
			}
		}

		foreach (var item in toRemoveModels) {
			RemoveScaffoldingView(item);
		}

		foreach (var model in BuildingsStateVisualizationModel.Instance.Models) {
			if (model.Type != BuildingStateVisualizationModel.StateVisualization.Construction &&
			    model.Type != BuildingStateVisualizationModel.StateVisualization.ConstructionPaused) {
				continue;
			}

			var scaffoldingView = GetScaffoldingView(model);
			if (scaffoldingView != null) {
				continue;
			}
			AddOrReplaceScaffoldingView(model);
		}
	}
	
	private void UpdateWorkers() {
		List<BuildingStateVisualizationModel> toRemoveModels = new List<BuildingStateVisualizationModel>();
		foreach (var item in _workerViews) {
			var currModel = BuildingsStateVisualizationModel.Instance.GetStateVisualization(item.Model.BuildingId);
			// A bunch goes when its entry is gone, changed by value, or belongs to another base.
			if (currModel == null || !currModel.Equals(item.Model) || 
			    item.Model.BaseId != AstroLords.Player.BaseView2.ShownBaseId) {
				toRemoveModels.Add(item.Model);
			}
		}
		
		foreach (var item in toRemoveModels) {
			RemoveWorkerView(item);
		}
		
		foreach (var model in BuildingsStateVisualizationModel.Instance.Models) {
			// Every non-paused entry of the shown base gets a bunch, running construction entries
			// included.
			if (model.Type == BuildingStateVisualizationModel.StateVisualization.ConstructionPaused ||
			    model.BaseId != AstroLords.Player.BaseView2.ShownBaseId) {
				continue;
			}
			
			var workersView = GetWorkerView(model.BuildingId);
			if (workersView != null) {
				continue;
			}
			AddOrReplaceWorkerView(model);
		}

		int maxWorkersToShow = WorkersVisualizationSettings.Instance.MaxShownWorkers;
		int allWorkers = 0;
		foreach (var item in _workerViews) {
			allWorkers += item.Model.RealWorkersCount;
		}

		bool haveSpace = allWorkers < maxWorkersToShow;
		if (haveSpace) {
			foreach (var item in _workerViews) {
				item.ShowWorkersCount(item.Model.RealWorkersCount);
			}
		}
		else {
			// At or above the cap, bunches are sorted by the settings comparison. With more
			// bunches than the cap, the first cap bunches show one worker and the rest none.
			// Otherwise each shows one plus a share of the leftover: cap 10 with sorted bunches of
			// 5, 4 and 3 (total 12) leaves 7, so the first shows 5 using 4, the next 4 using 3,
			// the last 1.
			_workerViews.Sort();
			bool haveSmallBunches = _workerViews.Count <= maxWorkersToShow;
			if (!haveSmallBunches) {
				for (int i = 0; i < maxWorkersToShow; i++) {
					_workerViews[i].ShowWorkersCount(1);
				}
				for (int i = maxWorkersToShow; i < _workerViews.Count; i++) {
					_workerViews[i].ShowWorkersCount(0);
				}
			}
			else {
				int unDistributedWorkers = maxWorkersToShow - _workerViews.Count;
				for (int i = 0; i < _workerViews.Count; i++) {
					var currBunch = _workerViews[i];
					int workersToAdd = Mathf.Min(unDistributedWorkers, currBunch.Model.RealWorkersCount - 1);
					currBunch.ShowWorkersCount(workersToAdd + 1);
					unDistributedWorkers -= workersToAdd;
				}
			}
		}
	}

	/// <summary>
	/// Stale references are dropped every call; the redraw waits until the client tick has passed
	/// the one recorded in UpdateData.
	/// </summary>
	public void Update() {
		RemoveDestroyedWorkerViews();
		if (_changesExist && changesTick < AppGlobalVariables.ClientTick) {
			UpdateScaffoldings();
			UpdateWorkers();
			_changesExist = false;
		}
	}

	private void RemoveDestroyedWorkerViews() {
		for (int i = _workerViews.Count - 1; i >= 0; i--) {
			// Bunches destroyed elsewhere compare equal to null under Unity's equality and are
			// removed from the list here.
			if (_workerViews[i] == null || _workerViews[i].gameObject == null) {
				if (_workerViews[i] != null && _workerViews[i].gameObject != null) {
					GameObject.Destroy(_workerViews[i].gameObject);
				}
				_workerViews.RemoveAt(i);
			}
		}
	}
}
