/*
 * Shared list of per-building visualization entries that keeps at most one entry per building id
 * and notifies observers after every public change.
 */
using System.Collections.Generic;
using UnityEngine;
using AstroLords.Observers;

public class BuildingsStateVisualizationModel : Observable {
	private static BuildingsStateVisualizationModel _instance;
	private List<BuildingStateVisualizationModel> _stateVisualizations;

	private BuildingsStateVisualizationModel() {
		_stateVisualizations = new List<BuildingStateVisualizationModel>();
	}

	public static BuildingsStateVisualizationModel Instance {
		get {
			if (_instance == null) {
				_instance = new BuildingsStateVisualizationModel();
			}
			return _instance;
		}
	}

	/// <summary>
	/// Linear search returning the first entry for the id, or null.
	/// </summary>
	public BuildingStateVisualizationModel GetStateVisualization(long buildingId) {
		foreach (var item in _stateVisualizations) {
			if (item.BuildingId == buildingId) {
				return item;
			}
		}
		return null;
	}
	
	public IEnumerable<BuildingStateVisualizationModel> Models {
		get {
			return _stateVisualizations;
		}
	}

	public void RemoveStateVisualization(long buildingId) {
		RemoveStateVisualizationNoNotify(buildingId);
		NotifyObservers();
	}

	/// <summary>
	/// A missing id passes null to List.Remove, which finds nothing and leaves the list unchanged.
	/// </summary>
	private void RemoveStateVisualizationNoNotify(long buildingId) {
		_stateVisualizations.Remove(GetStateVisualization(buildingId));
	}

	/// <summary>
	/// Replaces any entry for the same building without an extra notification, so one add sends
	/// exactly one notification.
	/// </summary>
	public void AddStateVisualization(BuildingStateVisualizationModel newModel) {
		var oldModel = GetStateVisualization(newModel.BuildingId); 
		if (oldModel != null) {
			RemoveStateVisualizationNoNotify(oldModel.BuildingId);
		}
		_stateVisualizations.Add(newModel);
		NotifyObservers();
	}
	
	public void Clear() {
		_stateVisualizations.Clear();
		NotifyObservers();
	}
}
