/*
 * Group of worker figures for one building entry, parented under the building's scaffolding
 * parent. Each ShowWorkersCount call destroys the current figures and clones a hidden template
 * once per worker, picking a random clip from the set chosen by state and footprint, with random
 * phase and heading. Sorting goes through a shared settings comparison.
 */
using System.Collections.Generic;
using UnityEngine;

public class WorkersBunchView : MonoBehaviour, System.IComparable<WorkersBunchView> {
	private enum AnimationType {
		Idle,
		Working
	}
	private BuildingStateVisualizationModel _model;
	
	[SerializeField]
	private List<AnimationClip> _working1Hex;
	[SerializeField]
	private List<AnimationClip> _working3Hex;
	[SerializeField]
	private List<AnimationClip> _working7Hex;
	[SerializeField]
	private List<AnimationClip> _idle7Hex;

	[SerializeField]
	private WorkerHolderView _singleWorkerPrefab;

	private List<WorkerHolderView> _workerViews;
	private int _workersToShow;

	public BuildingStateVisualizationModel Model {
		get {
			return _model;
		}
	}

	void Awake() {
	}

	/// <summary>
	/// Resets the local transform so the bunch sits on the parent's origin; a paused construction
	/// entry is only logged.
	/// </summary>
	public void InitAnimation(BuildingStateVisualizationModel model, Transform parent) {
		transform.parent = parent;
		transform.localPosition = Vector3.zero;
		transform.localRotation = Quaternion.identity;
		transform.localScale = Vector3.one;
		
		_model = model;
		if (model.Type == BuildingStateVisualizationModel.StateVisualization.ConstructionPaused) {
			Debug.LogError("cant show workers for paused construction - there are no workers there.");
		}
	}

	public int WorkersToShow {
		get {
			return _workersToShow;
		}
	}

	public void ShowWorkersCount(int workersToShow) {
		_workersToShow = workersToShow;
		List<AnimationClip> animationsWithPossibleWorkers = null;
		// Idle entries always use the idle clip set; the others choose by footprint, with anything
		// not single or triple hex using the seven-hex set.
		if (Model.Type == BuildingStateVisualizationModel.StateVisualization.WorkersIdle) {
			animationsWithPossibleWorkers = _idle7Hex;
		}
		else if (Model.HexCount == BaseLogic.BuildingPositionType.SingleHex) {
			animationsWithPossibleWorkers = _working1Hex;
		}
		else if (Model.HexCount == BaseLogic.BuildingPositionType.TripleHex) {
			animationsWithPossibleWorkers = _working3Hex;
		}
		else {
			animationsWithPossibleWorkers = _working7Hex;
		}
		
		// The template is hidden so only the clones show.
		_singleWorkerPrefab.gameObject.SetActive(false);
		if (_workerViews != null) { // removing old
			while (_workerViews.Count > 0) {
				if (_workerViews[0] != null && _workerViews[0].gameObject != null) {
					Destroy(_workerViews[0].gameObject);
				}
				_workerViews.RemoveAt(0);
			}
		}

		_workerViews = new List<WorkerHolderView>();
		
		// Zero workers leaves the bunch empty; a positive count needs a non-empty clip list for
		// Random.Range to yield a valid index.
		for (int i = 0; i < workersToShow; i++) {
			int index = Random.Range(0, animationsWithPossibleWorkers.Count);
			
			var animationClip = animationsWithPossibleWorkers[index];

			WorkerHolderView workerInstance = ClassUtils.Instantiate(_singleWorkerPrefab, true) as WorkerHolderView;
			workerInstance.gameObject.SetActive(true);
			workerInstance.transform.parent = transform;
			_workerViews.Add(workerInstance);
			
			if (_workerViews[i].animation != null) {
				_workerViews[i].animation.Play(animationClip.name);
				// A random start point keeps the figures out of step; Sample applies the pose at
				// once.
				_workerViews[i].animation[animationClip.name].normalizedTime = Random.value;
				_workerViews[i].animation.Sample();
			}
			_workerViews[i].transform.localEulerAngles = new Vector3(0, Random.value * 360 * 10f, 0);
			_workerViews[i].transform.localPosition = Vector3.zero;
		}
	}

	private void Update() {
	}

	public int CompareTo(WorkersBunchView other)
	{
		return WorkersVisualizationSettings.Instance.CompareViews(this, other);
	}
}
