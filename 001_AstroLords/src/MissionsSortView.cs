/*
 * Holds the sort key and direction for the missions list and shows one arrow object per key and
 * direction. A button press for the current key flips the direction, while another key starts out
 * descending. Each such change refreshes the arrows and notifies registered observers.
 */
using AstroLords.Observers;
using System;
using UnityEngine;

public class MissionsSortView : MonoBehaviour, IObservable
{
	public enum Type
	{
		MissionType,
		ChangeTime,
		Source,
		Destination
	}

	[SerializeField]
	private GameObject _missionTypeDescParent;
	[SerializeField]
	private GameObject _missionTypeAscParent;

	[SerializeField]
	private GameObject _changeTimeDescParent;
	[SerializeField]
	private GameObject _changeTimeAscParent;

	[SerializeField]
	private GameObject _sourceDescParent;
	[SerializeField]
	private GameObject _sourceAscParent;

	[SerializeField]
	private GameObject _destDescParent;
	[SerializeField]
	private GameObject _destAscParent;

	/// <summary>
	/// Read by the popup's comparer on every comparison.
	/// </summary>
	public Type SelectedType { get; private set; }
	public bool SelectedDescending { get; private set; }

	private Observable _obseravble = new Observable();

	/// <summary>
	/// Sets the default of change time, descending, without notifying observers, so the caller's
	/// own refresh applies it.
	/// </summary>
	public void Init()
	{
		SelectedType = Type.ChangeTime;
		SelectedDescending = true;
	}

	private void OnEnable()
	{
		UpdateView();
	}

	private void UpdateView()
	{
		// Exactly one of the eight arrow objects is active, the one for the selected key and
		// direction.
		_missionTypeDescParent.SetActive(SelectedType == Type.MissionType && SelectedDescending == true);
		_missionTypeAscParent.SetActive(SelectedType == Type.MissionType && SelectedDescending == false);

		_changeTimeDescParent.SetActive(SelectedType == Type.ChangeTime && SelectedDescending == true);
		_changeTimeAscParent.SetActive(SelectedType == Type.ChangeTime && SelectedDescending == false);

		_sourceDescParent.SetActive(SelectedType == Type.Source && SelectedDescending == true);
		_sourceAscParent.SetActive(SelectedType == Type.Source && SelectedDescending == false);

		_destDescParent.SetActive(SelectedType == Type.Destination && SelectedDescending == true);
		_destAscParent.SetActive(SelectedType == Type.Destination && SelectedDescending == false);
	}

	public void OnMissionTypePressed()
	{
		OnTypePressed(Type.MissionType);
	}

	public void OnChangeTimePressed()
	{
		OnTypePressed(Type.ChangeTime);
	}

	public void OnSourcePressed()
	{
		OnTypePressed(Type.Source);
	}

	public void OnDestinationPressed()
	{
		OnTypePressed(Type.Destination);
	}

	private void OnTypePressed(Type pressedType)
	{
		// Pressing the active key toggles the direction; for example, change time descending
		// becomes change time ascending.
		if (pressedType == SelectedType) {
			SetSelection(SelectedType, !SelectedDescending);
		}
		else {
			SetSelection(pressedType, true);
		}
	}

	private void SetSelection(Type type, bool descending)
	{
		SelectedType = type;
		SelectedDescending = descending;
		UpdateView();
		// Observers are notified after the arrows update, so a listener sees the new SelectedType
		// and SelectedDescending.
		_obseravble.NotifyObservers();
	}

	public void AddObserver(AstroLords.Observers.IObserver observer)
	{
		_obseravble.AddObserver(observer);
	}

	public void RemoveObserver(AstroLords.Observers.IObserver observer)
	{
		_obseravble.RemoveObserver(observer);
	}

	/// <summary>
	/// Batch calls are passed straight to the inner observable, which handles grouping
	/// notifications.
	/// </summary>
	public void StartBatchChange()
	{
		_obseravble.StartBatchChange();
	}

	public void EndBatchChange()
	{
		_obseravble.EndBatchChange();
	}
}
