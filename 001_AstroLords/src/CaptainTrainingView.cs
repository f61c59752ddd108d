/*
 * Shows whether a captain is in training and, while one runs, its progress and time left. It
 * observes the captain only while its object is active. Init moves the subscription from the old
 * captain to the new one, OnEnable and OnDisable add and remove it, and each notification
 * refreshes which panel is visible. Update refreshes the slider and label every frame.
 */
using AstroLords.Domain;
using AstroLords.Hangar.Training;
using AstroLords.Observers;
using UnityEngine;

public class CaptainTrainingView : MonoBehaviour, IObserver
{
	private LordInfo _captain;
	[SerializeField]
	private GameObject _noTrainingParent;
	[SerializeField]
	private GameObject _trainingInProcessParent;
	[SerializeField]
	private UILabel _trainigTimeLeftLabel;
	[SerializeField]
	private UISlider _trainingProgress;
	private bool _shownEquippingAllowed;

	public static CaptainTrainingView Instance { get; private set; }

	public LordInfo Captain
	{
		get { return _captain; }
	}

	public void Init(LordInfo captain)
	{
		Instance = this;
		// Unsubscribes from the previous captain before switching, so one view never observes two
		// captains.
		if (gameObject.activeInHierarchy && _captain != null)
		{
			_captain.RemoveObserver(this);
		}
		_captain = captain;
		if (gameObject.activeInHierarchy)
		{
			_captain.AddObserver(this);
		}

		UpdateView();
	}

	private void OnEnable()
	{
		if (_captain != null)
		{
			_captain.AddObserver(this);
		}
	}

	private void OnDisable()
	{
		if (_captain != null)
		{
			_captain.RemoveObserver(this);
		}
	}

	public void UpdateData(IObservable data)
	{
		if (!gameObject.activeInHierarchy)
		{
			return;
		}

		UpdateView();
	}

	private void UpdateView()
	{
		_noTrainingParent.SetActive(_captain.Training == null);
		_trainingInProcessParent.SetActive(!(_captain.Training == null));
	}

	private void Update()
	{
		if (_captain.Training == null)
		{
			return;
		}

		_trainingProgress.sliderValue = _captain.Training.TrainingProgress;
		_trainigTimeLeftLabel.text = _captain.Training.LocalizedTimeLeft;
	}

	public void OnTrainingClicked()
	{
		OnTrainingClicked(_captain);
	}

	/// <summary>
	/// Opens the training setup popup when no training runs, otherwise the in-progress popup.
	/// </summary>
	public static void OnTrainingClicked(LordInfo cap)
	{
		if (cap.Training == null)
		{
			PopUpLordTraining.Show(cap.Id);
		} 
		else
		{
			PopUpTrainingLordInProgress.Show(cap.Id);
		}
	}
}
