/*
 * Binds UI listeners to model objects through dotted key paths. addModel maps each popup root, the
 * nearest ancestor carrying BaseSceneController, to one model; listeners outside any such root use
 * AppFacade.DataBindingModel. addListener registers a listener under its key and under every
 * prefix of that key. Changes reported through Binding.onBindingModelChanged or notifyOnKeyChanged
 * only mark keys. update later pushes each marked key's current value to its listeners in Depth
 * order. Errors while applying values are logged and forwarded to OnError.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using UnityEngine;

public class DataBindingController : BaseSingletonController<DataBindingController>
{		
	public static Action<ObserverException> OnError;

	/// <summary>
	/// Per model, maps each key path and its prefixes to the listeners registered under them, and
	/// records which keys changed since the last flush.
	/// </summary>
	private Dictionary<object, DictionaryWithList<string, IDataObserver>> _listenerForModelsMap;
	private Dictionary<GameObject, object> _viewToModelMap;
    
	
	private float _time;

	public DataBindingController()
	{
		_viewToModelMap = new Dictionary<GameObject, object>();
		_listenerForModelsMap = new Dictionary<object, DictionaryWithList<string, IDataObserver>>();
		_time = 0;
        // This subscription is removed in Dealloc, which also sets both maps to null.
        Binding.onBindingModelChanged += onBindingModelChanged;
	}

	public override void Dealloc()
	{
        Binding.onBindingModelChanged -= onBindingModelChanged;
        
		_viewToModelMap.Clear();
		_viewToModelMap = null; 

		_listenerForModelsMap.Clear();
		_listenerForModelsMap = null;
		
		base.Dealloc();
	}
	
	public void addModel(object model, GameObject popup)
	{
		if (_viewToModelMap.ContainsKey(popup))
		{
			Debug.LogWarning(string.Format("Uiroot {0} already mapped with model {1}", popup, model));
			return;
		}

		_viewToModelMap.Add(popup, model);
		// Binding the same model to a second popup makes this Add throw, since listener maps are
		// keyed by the model itself.
		_listenerForModelsMap.Add(model, new DictionaryWithList<string, IDataObserver>());
	}
	
	public void removeModel(object model)
	{
		_viewToModelMap.removeAllValues(model);
		_listenerForModelsMap.Remove(model);
	}

	public ObserverLinkType getLinkTypeForListener(string key, GameObject listener)
	{
		// An empty key or "." means the listener takes its value from its parent.
		if (string.IsNullOrEmpty(key) || key.Equals("."))
		{
			return ObserverLinkType.ReceiveFromParent;
		}
		var listenerKeys = new List<string>(key.Split('.'));
		var model = GetModelByChildTransform(listener.transform);
		// from parent
		if (model == null && key.StartsWith("."))
		{
			return ObserverLinkType.ReceiveFromParent;
		}
		

		// If the whole path resolves on the model, the listener links straight to it.
		if (listenerKeys.isExistFieldsOrPropertiesByKey(model))
		{
			// full link
			return ObserverLinkType.Link;
		}

		//source path must be a list
		listenerKeys = new List<string>(key.Split('.'));
		var lastType = listenerKeys.getLastTypeByKey(model);

		// Otherwise the type reached along the path decides; a key without a leading "." must end
		// at an IEnumerable, or it is an error.
		if (!key.StartsWith(".") && !typeof(IEnumerable).IsAssignableFrom(lastType))
		{
			Debug.LogError(key + " path not exists in " + model + " from listener " + listener.globalChildName(), listener);
			return ObserverLinkType.Error;
		}

		
		// Missing, IList, Array, ArrayList and IDictionary give ReceiveListFromParent. Every other
		// type gives ReceiveFromParent, including an IEnumerable that is not a list, such as a
		// string.
		return (lastType == typeof(System.Reflection.Missing) ||
			typeof(IList).IsAssignableFrom(lastType) ||
			lastType == typeof(Array) || 
			lastType == typeof(ArrayList) || 
            typeof(IDictionary).IsAssignableFrom(lastType)) 
			? ObserverLinkType.ReceiveListFromParent : ObserverLinkType.ReceiveFromParent;
	}

	public bool addListener(string key,IDataObserver listener, bool isReceiveData)
	{
		var listenerKeys = new List<string>(key.Split('.'));
		
		var model = modelByListener(listener);
		// A path that does not resolve marks the listener as Error and registers nothing.
		if (!listenerKeys.isExistFieldsOrPropertiesByKey(model))
		{
			Debug.LogError(key + " path not exists in " + model + " from listener " + listener.name, listener.gameObject);
			listener.observerLinkType = ObserverLinkType.Error;
			return false;
		}

		listenerKeys = new List<string>(key.Split('.'));
		
		var mapLink = _listenerForModelsMap[model];
		// Registers the listener under the full key and each shorter prefix. For "a.b.c" the loop
		// adds "a.b.c", then "a.b", then "a". A change to "a" therefore also reaches this
		// listener, which receives key "a" and the value of "a".
		for (int i = listenerKeys.Count - 1; i >= 0; i--)
		{
			mapLink.Add(string.Join(".",listenerKeys.ToArray()),listener);
			listenerKeys.RemoveAt(i);
		}

		if (isReceiveData)
		{
            try
            {
                // The current value is pushed at once. A failure goes to fireOnError, the
                // registration stays, and the method still returns true.
                listener.DataChanged(key, getListenerValueByKey(key, model)); 
            }
            catch(Exception e)
            {
                fireOnError("Can`t apply data to listener by key " + key, e);
            }
		}
		
		return true;
	}
	
	public void removeListener(string key, IDataObserver listener)
	{
		var listenerKeys = new List<string>(key.Split('.'));

		var model = modelByListener(listener);
		if (model == null)
			return;

		var mapLink = _listenerForModelsMap[model];
		// Removes the same prefix entries that addListener added.
		for (int i = listenerKeys.Count - 1; i >= 0; i--)
		{
			mapLink.Remove(string.Join(".",listenerKeys.ToArray()),listener);
			listenerKeys.RemoveAt(i);
		}
	}
	
	
    
    /// <summary>
    /// Unity does not call this lowercase method itself. It adds up frame time and flushes only
    /// once 0.1 s has built up, about every sixth frame at 60 fps; any time past 0.1 s is dropped
    /// when _time resets.
    /// </summary>
    public virtual void update()
    {
        _time += Time.deltaTime;
        if (_time < .1f)
        {
            return;
        }
        _time = 0;

		// Keys are copied first so that models removed during listener callbacks neither break the
		// loop nor get visited.
		var allModels = _listenerForModelsMap.Keys.ToList();
		foreach (var model in allModels)
		{
			if (!_listenerForModelsMap.ContainsKey(model))
			{
				continue;
			}

			var graph = _listenerForModelsMap[model];
			foreach (var key in graph.ChangedValues)
			{
				updateData(key, from listeners in graph[key] orderby listeners.Depth select listeners, model);
			}
			// Changed marks are cleared only after every changed key of this model has been
			// pushed.
			graph.ClearChanged();
		}

    }

	/// <summary>
	/// Walks up from tr itself until it finds a transform with BaseSceneController, and returns
	/// null past the top of the hierarchy.
	/// </summary>
	public GameObject GetScenePopupChildTransform (Transform tr)
	{
		while(true)
		{
			if( tr == null )
				return null;

			if( tr.GetComponent<BaseSceneController>() != null )
			{
				return tr.gameObject;
			}

			tr = tr.parent;
		}
	}
	
	public object GetModelByChildTransform(Transform tr)
	{
		var popUp = GetScenePopupChildTransform(tr);
		if (popUp != null)
		{
			// A scene root with no registered model yields null rather than the global model.
			if (!_viewToModelMap.ContainsKey(popUp.gameObject))
			{
				Debug.Log("Not found binding model for popup " + popUp.gameObject);
				return null;
			}
			
			return _viewToModelMap[popUp.gameObject];
		}
		
		return AppFacade.DataBindingModel;
	}

    public void notifyOnKeyChanged(object model, string key)
    {
        onBindingModelChanged(model, key);        
    }

	public object modelByListener(IDataObserver listener)
	{
		return GetModelByChildTransform(listener.gameObject.transform);
	}



	private void updateData(string key, IEnumerable<IDataObserver> sortListeners, object model)
	{
		// Each listener has its own try, so one failure does not stop the rest, and the value is
		// read again for each listener.
		foreach (var listener in sortListeners)
		{
            try
            {
                if (listener.isDealloced)
                {
                    continue;
                }
                listener.DataChanged(key, getListenerValueByKey(key, model));
            }
            catch (Exception e)
            {
                fireOnError("Can`t apply data to listener by key " + key, e);
            }
		}
	}

	private void onBindingModelChanged(object model, string key)
	{
		// Changes for models that were never added are only logged.
		if (!_listenerForModelsMap.ContainsKey(model))
		{
			Debug.LogWarning("Not found changed model " + model + " with key " + key);
			return;
		}
        
        _listenerForModelsMap[model].Change(key);
	}
    

	private object getListenerValueByKey(string key, object model)
	{
		return getValueByKeys(model, new List<string>(key.Split('.')));
	}
	
	/// <summary>
	/// Resolves the path one member at a time, taking keys from the front. For "a.b" it reads a on
	/// the model, then b on that result, and returns once the list is empty.
	/// </summary>
	private object getValueByKeys(object model, List<string> keys)
	{
		if (keys.Count == 0)
		{
			return model;
		}

		var nextModel = model.getValueByObjectAndFieldName(keys[0]);
		keys.RemoveAt(0);
		return getValueByKeys(nextModel, keys);
	}

	private void fireOnError(string message, Exception innerException)
	{
        // The exception is always logged, and it is wrapped in an ObserverException only when
        // OnError has subscribers.
        Debug.LogException(innerException);
	    if (null == OnError)
        {
            return;
        }

        OnError(new ObserverException(message, innerException));
	}
}
