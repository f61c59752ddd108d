/*
 * Label bound to several data paths at once. Key reports the first path. Each received value is
 * stored in a slot matching a path's position, and the label shows the localized _format filled
 * with every slot.
 */
using System;

using UnityEngine;

public class ExtendedMultyLabelObserverBehaviour : BaseDataTypeObserverBehaviour<object>
{
	[SerializeField]
	protected string[] _events;
	[SerializeField]
	protected string _format;

	[SerializeField]
	protected object[] _datas;

	public override string Key {
		get {
			if (_events != null && _events.Length > 0)
			{        
				return _events[0];
			}
			return string.Empty;
		}
	}

	public override void Init ()
	{
		// There is one slot per path, so _events must be set before Init.
		_datas = new object[_events.Length];
		base.Init ();
	}

	public override void DataChanged (string argKey, object data)
	{
		foreach(string _key in _events)
		{
			// Only paths under the sender's key are passed to the base handler.
			if(_key.StartsWith(argKey))
			{
				base.DataChanged(_key, data);
			}
		}
	}
		
	protected override void DataHasChanged (string key, object data)
	{
		base.DataHasChanged (key, data);
		
		int index = Array.IndexOf(_events, key);
		_datas[index] = data;
		
		Debug.Log ("DataHasChanged " + key + " " + data);
		// A _format of "{0}/{1}" with slots 5 and 10 gives "5/10"; slots not yet received are
		// null.
		NGUIUtils.setText(gameObject, string.Format(AstroLordsLocalization.insertFormattedText(_format), _datas));
	}
		
	#region Listener
	
	protected override void AddListener(bool isReceiveData)
	{
		if (IsReceiveDataFromParent)
		{
			return;
		}
		
		// Each path is registered as its own listener with this observer.
		foreach(string _key in _events)
		{
			if (string.IsNullOrEmpty(_key) || _key.Length < 2)
			{
				return;
			}
			DataBindingController.instance.addListener(_key, this, isReceiveData);
		}
	}
	
	protected override void RemoveListener()
	{
		foreach(string _key in _events)
		{
			if (_key == null || _key.Length < 2)
			{
				return;
			}
			DataBindingController.instance.removeListener(_key, this);
		}
	}
	#endregion
}
