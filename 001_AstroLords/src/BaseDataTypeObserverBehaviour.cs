/*
 * Base for behaviours bound to a dotted data path (EventName) through DataBindingController. Init
 * registers the listener unless the value comes from a parent. DataChanged strips the incoming key
 * from the path, walks the rest through the data's fields, stores the value as T and calls
 * DataHasChanged. While the object is inactive, a change is only marked, and OnEnable replays it.
 */
using System;
using System.Collections;
using System.Collections.Generic;

using UnityEngine;

public class BaseDataTypeObserverBehaviour<T> : BaseObserverBehaviour
{
	[SerializeField]
	protected string EventName;
	[SerializeField]
	private ObserverLinkType _observerLinkType;

	public override void Init ()
	{
		base.Init ();

		// Depth counts the path segments: "player.fleet.name" gives 3 and an empty name gives 0.
		_depth = string.IsNullOrEmpty(EventName) ? 0 : EventName.Split('.').Length;

		AddListener(true);
	}
	
	public override void Dealloc ()
	{		
		RemoveListener();
		base.Dealloc ();
	}
	
	public override object Data
	{
		get
		{
			return _data;
		}
	}

	public override string Key
	{
		get
		{
			return EventName;
		}
	}

	public override bool IsReceiveDataFromParent
	{
		get
		{
			// The link type is resolved once from DataBindingController and cached in the
			// serialized field. After that, later reads skip the lookup.
			if (_observerLinkType == ObserverLinkType.Unknown)
			{
				_observerLinkType = DataBindingController.instance.getLinkTypeForListener(Key, gameObject);	
			}
			return _observerLinkType == ObserverLinkType.ReceiveFromParent;
		}
	}

	public override ObserverLinkType observerLinkType
	{	
		get 
		{
			return _observerLinkType;
		}
		set
		{
			_observerLinkType = value;
		}
	}

	private int _depth;
	public override int Depth
	{
		get
		{
			return _depth;																						
		}
	}

	private T _data;
	public T GetData
	{
		get
		{	
			return (T)Data;
		}
	}

	#region Override methods
	public override void DataChanged (string argKey, object data)
	{
		// A change can arrive before Init, so it runs first to set up the depth and listener.
		if (!isInited)
		{
			Init();
		}

		// The sender's key is removed from this path, leaving the part still to walk: Key
		// "player.fleet" with argKey "player" leaves ".fleet", and the next line makes it "fleet".
		var receivedKey = string.IsNullOrEmpty(Key) ? string.Empty : StringUtils.replaceFirst(Key, argKey, string.Empty);
		receivedKey = ((receivedKey != null) && receivedKey.StartsWith(".")) ? receivedKey.Remove(0, 1) : receivedKey;
		
		var value = GetObjectByKey(data, receivedKey);
		// For a value-type T, a value of the wrong type is not stored. The change is only flagged
		// so that a later enable retries it.
		if (!IsNullableType && !(value is T))
		{
			IsDataChanged = true;
			return;
		}
		
		// The flag is sticky, so a change seen while inactive is still pending when OnEnable runs.
		IsDataChanged = IsDataChanged || CheckIsDataChanged(_data, value);
		
		try
		{
			_data = (T) value;
		}
		catch (Exception exception)
		{
			Debug.LogError(string.Format("Cant cast {0} to {1} for {2}", value, _data, GameObjectUtils.globalChildName(transform)), gameObject);
			Debug.LogException(exception);
		}

		// While inactive, the value is stored but subclasses are not told; OnEnable delivers it
		// later through UpdateData.
		if (gameObject == null || !gameObject.activeInHierarchy)
		{
			return;
		}
		
		DataHasChanged(Key, _data);
		IsDataChanged = false;
	}

	public override void OnEnable ()
	{
		base.OnEnable ();
		// The stored value is replayed only after Init and only when a change is still pending.
		if (!isInited || !IsDataChanged)
		{
			return;
		}

		UpdateData();
	}

	protected virtual void UpdateData()
	{
		DataChanged(Key, _data);
	}

	protected bool IsDataChanged { get; private set; }

	#endregion

	#region Privates methods

	private bool CheckIsDataChanged(object data, object receivedData)
	{
		if (data == null && receivedData != null)
		{
			return true;
		}
		if (receivedData == null && data != null)
		{
			return true;
		}

		// Both-null still counts as a change, so the first delivery of null reaches
		// DataHasChanged.
		if (receivedData == null && data == null)
		{
			return true;
		}

		// Collections always count as changed because Equals would only compare references.
		if ((receivedData is Array) || (receivedData is IDictionary) || (receivedData is IList))
		{
			return true;
		}

		return (!data.Equals(receivedData));
	}

	protected virtual bool CheckIsDataEquals(object data, object receivedData)
	{
		if (data == null && receivedData != null)
		{
			return false;
		}
		if (receivedData == null && data != null)
		{
			return false;
		}

		if (receivedData == null && data == null)
		{
			return true;
		}
	
		return data.Equals(receivedData);
	}
	
	private object GetObjectByKey (object parentObject, string key)
	{
		// An empty remainder means the received object itself is the value.
		if (key.Length <= 0)
		{			
			return parentObject;
		}
		return GetObjectByKeys(parentObject, new List<string>(key.Split('.')));
	}
	
	private object GetObjectByKeys(object parentObject, List<string> keys)
	{
		if (keys.Count <= 0)
		{
			return parentObject;
		}
		
		// Each step reads one field or property by name and consumes that key, recursing until the
		// list is empty.
		parentObject = ClassUtils.getValueByObjectAndFieldName(parentObject, keys[0]);
		keys.RemoveAt(0);
		return GetObjectByKeys(parentObject, keys);
	}

	protected virtual void DataHasChanged(string key, T data)
	{
	}

	protected virtual void SetValueToListener(object newValue, GameObject listener)
	{
	}

	/// <summary>
	/// Reference types accept any value, null included, so the type check above applies only to
	/// value types.
	/// </summary>
	private bool IsNullableType { get { return !typeof(T).IsValueType; } }

	#endregion

	#region Listener

	protected virtual void AddListener(bool isReceiveData)
	{
		// Observers fed by a parent get values pushed by that parent and do not register.
		if (IsReceiveDataFromParent)
		{
			return;
		}

		// Names shorter than two characters are not registered.
		if (string.IsNullOrEmpty(EventName) || EventName.Length < 2)
		{
			return;
		}
		DataBindingController.instance.addListener(EventName, this, isReceiveData);
	}
	
	protected virtual void RemoveListener()
	{
		if (EventName == null || EventName.Length < 2)
		{
			return;
		}
		DataBindingController.instance.removeListener(EventName, this);
	}

	
	protected T1 getModel<T1>() where T1 : IBindable
	{
		// A failed cast is logged with the object's value before the cast below is tried.
		var data = DataBindingController.instance.GetModelByChildTransform(transform);
		if (!(data is T1))
		{
			Debug.LogError(data + " Can`t cast to " + typeof(T1));
		}
		return (T1)DataBindingController.instance.GetModelByChildTransform(transform);
	}

	#endregion

}
