/*
 * Keeps a static stack of alert texts with the newest at index 0, and notifies observers when
 * alerts are added or the enabled flag changes. When disabled, it drops queued alerts and ignores
 * new ones. Logout discards the observer list and the stack.
 */
using System;
using System.Collections.Generic;
using AstroLords.Observers;

public class AlertsManager
{
	private static Observable _observable = new Observable();

	public static Observable Observable { get { return _observable; } }

	private static List<string> _alertsStack = new List<string>();
	private static bool _enabled = true;

	public static void OnLogin()
	{
	}

	public static void OnLogout()
	{
		// Creating a new Observable drops every observer registered before logout.
		_observable = new AstroLords.Observers.Observable();
		_alertsStack.Clear();
	}

	public static void ShowAlert(string alert)
	{
		if (_enabled == false)
		{
			return;
		}

		// Duplicates are removed before the push, so each text appears at most once: from
		// ["B","A"], ShowAlert("A") gives ["A","B"].
		while (_alertsStack.Contains(alert))
		{
			_alertsStack.Remove(alert);
		}
		_alertsStack.Insert(0, alert);
		Observable.NotifyObservers();
	}

	public static string GetTopAlert()
	{
		if (_alertsStack.Count == 0 || _enabled == false)
		{
			return string.Empty;
		}

		return _alertsStack[0];
	}
	
	public static void RemoveTopAlert()
	{
		if (_alertsStack.Count == 0)
		{
			return;
		}

		// No notification is sent here; AlertView re-reads the stack itself after removing.
		_alertsStack.RemoveAt(0);
	}

	public static void SetEnabled(bool enabled)
	{
		if (enabled == false)
		{
			_alertsStack.Clear();
		}

		_enabled = enabled;
		Observable.NotifyObservers();
	}
}
