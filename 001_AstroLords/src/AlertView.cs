/*
 * Shows the top alert from AlertsManager in a single window. It re-reads the top alert when
 * enabled and whenever the manager notifies its observers. Closing removes that alert and shows
 * the next one, so queued alerts appear one after another.
 */
using System;
using AstroLords.Observers;
using UnityEngine;

public class AlertView : MonoBehaviour, IObserver
{
	[SerializeField]
	private GameObject _alertParent = null;

	[SerializeField]
	private UILabel _message = null;

	[SerializeField]
	private StretchByContent _stretchWindow = null;

	void IObserver.UpdateData(IObservable data)
	{
		ShowAlertIfExists();
	}

	public static AlertView Instance { get; private set; }

	void OnEnable()
	{
		// Instance is a single static slot, so a second enabled view would overwrite it.
		AppUtils.Assert(Instance == null, "Multiple AlertView's should not occur");

		Instance = this;

		// This runs before the view registers as an observer, so an alert queued while the view
		// was disabled still appears.
		ShowAlertIfExists();

		AlertsManager.Observable.AddObserver(this);
	}

	void OnDisable()
	{
		Instance = null;
		AlertsManager.Observable.RemoveObserver(this);
	}

	private void ShowAlertIfExists()
	{
		string alert = AlertsManager.GetTopAlert();
		// GetTopAlert returns an empty string when the stack is empty or alerts are disabled, and
		// both cases hide the window.
		if (string.IsNullOrEmpty(alert))
		{
			_alertParent.SetActive(false);
			return;
		}

		_alertParent.SetActive(true);

		_message.text = alert;

		if (_stretchWindow != null)
		{
			_stretchWindow.StartStretching();
		}
	}

	public void OnClosePressed()
	{
		// This stops other popups opening in the same frame as the close click.
		PopUpController.Instance.DisableOpeningPopupsInCurrFrame();
		AlertsManager.RemoveTopAlert();

		// The window is hidden first and then reopened only if another alert is left.
		_alertParent.SetActive(false);
		ShowAlertIfExists();
	}
}
