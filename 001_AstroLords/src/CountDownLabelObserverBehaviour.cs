/*
 * Shows a countdown to an end time taken from bound data, in the same millisecond units as
 * AppGlobalVariables.ServerTick. Each frame formats the remaining time into the label, and hides
 * the label once the end is reached.
 */
using System;
using Assets.Scripts.AstroLords.Config;
using UnityEngine;

public sealed class CountDownLabelObserverBehaviour : BaseDataTypeObserverBehaviour<long>
{
	private UILabel _label;

	private long _endsAt;
	
	public override void Init ()
	{
		base.Init ();

		_label = GetComponent<UILabel>();
	}
	protected override void DataHasChanged (string key, long data)
	{
		base.DataHasChanged (key, data);

		_endsAt = data;
	}

	protected override void Update()
	{
		base.Update();
		if (_endsAt - AppGlobalVariables.ServerTick > 0)
		{
			_label.enabled = true;
			// An end 90,000 ahead of ServerTick gives a 90-second TimeSpan.
			_label.text = DateUtils.GetLocalizedDaysWithTime(TimeSpan.FromMilliseconds(_endsAt - AppGlobalVariables.ServerTick));
		}
		else
		{
			_label.enabled = false;
		}
	}
}
