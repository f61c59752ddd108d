/*
 * Keeps a static list of facades, one per opened scene controller or popup, and exposes the newest
 * one's controller, message receiver and data-binding model through static accessors. Each
 * constructor adds itself to the list and becomes current. Dealloc removes it, makes the last
 * remaining entry current and calls that entry's acivate hook, and both paths raise
 * OnInstanceChange. Separately, the class lazily builds one holder GameObject and hangs one child
 * per component type beneath it, so getMonoSingleton, DestroyMonoSingleton and
 * checkOnMonoSingleton all work on the shared _monoInstances map.
 */
using UnityEngine;
using System;
using System.Collections.Generic;
using AstroLords.Configs;
using AstroLords.Services;

public class AppFacade
{
    /// <summary>
    /// Raised with no arguments after every add to or removal from the facade list; subscribers
    /// read the static accessors to see which facade is now current.
    /// </summary>
    public static Action OnInstanceChange;
    
    /// <summary>
    /// The most recently made current facade, or null once the list is empty.
    /// </summary>
    private static AppFacade _instance;    
    private readonly BaseSceneController _controller;
    private static GameObject _monoInstance = null;
    /// <summary>
    /// One component per type, each on its own child of _monoInstance; an entry whose Unity object
    /// was destroyed compares equal to null and is replaced on the next lookup.
    /// </summary>
    private static Dictionary<Type, Component> _monoInstances = new Dictionary<Type, Component>();
    private readonly object _dataBindingModel;
    private readonly GameObject _uiSendMessageReceiver;
    /// <summary>
    /// Live facades in creation order; the last element becomes current when a facade is
    /// deallocated.
    /// </summary>
    private static List<AppFacade> _instances = new List<AppFacade>();

    [Obsolete("Deprecated, use ConfigController.Instance", false)]
    public static ConfigController ConfigController
    {
        get { return ConfigController.Instance; }
    }
    
    [Obsolete("Deprecated, use PopUpController.Instance", false)]
    public static PopUpController PopUpController
    {
        get { return global::PopUpController.Instance; }
    }

    public static GameObject UiSendMessageReceiver
    {
        get { return _instance == null ? null : _instance._uiSendMessageReceiver; }
    }

    [Obsolete("Deprecated", false)]
    public static T getController<T>() where T : BaseSceneController
    {
        return _instance == null ? null : _instance._controller as T;
    }
    
    public static bool isExistController<T>()
    {
        return _instance != null && null != _instance._controller && _instance._controller is T;
    }

    public static bool isExistFacade
    {
        get {
            return null != _instance;
        }
    }

    /// <summary>
    /// Returns the single component of type T, creating the holder object and the component on
    /// first use.
    /// </summary>
    public static T getMonoSingleton<T>() where T : Component
    {
        if (null == _monoInstance)
        {
            // Reuses a holder already in the scene under that name before creating a new one, so
            // the holder is not duplicated after the static reference is lost.
            _monoInstance = GameObject.Find("SyroLio");
            if (_monoInstance == null)
            {
                _monoInstance = new GameObject("SyroLio");
            }
            BaseClient.DontDestroyOnLoad(_monoInstance, false);
        }

        Type type = typeof(T);

        // Unity's overloaded equality makes a destroyed component compare equal to null, so a
        // stale entry is removed here and a fresh child is created in its place.
        if (!_monoInstances.ContainsKey(type) || _monoInstances[type] == null)
        {
            if (_monoInstances.ContainsKey(type))
            {
                _monoInstances.Remove(type);
            }

            GameObject go = new GameObject(type.Name);
            go.transform.parent = _monoInstance.transform;
            _monoInstances.Add(type, go.AddComponent<T>());
        }

        return (T)_monoInstances[type];
    }

    /// <summary>
    /// The map is cleared before the holder is destroyed immediately, so a later getMonoSingleton
    /// rebuilds everything from scratch.
    /// </summary>
    public static void DestroyMonoSingleton()
    {
        if (null == _monoInstance)
        {
            return;
        }

        _monoInstances.Clear();
        UnityEngine.Object.DestroyImmediate(_monoInstance);
        _monoInstance = null;
    }

    public static void DestroyMonoSingleton<T>()
    {
        if (null == _monoInstance)
        {
            return;
        }

        Type type = typeof(T);

        if (!_monoInstances.ContainsKey(type))
        {
            return;
        }

        // Destroy is deferred to the end of the frame, so the component is still alive briefly
        // even though it has already left the map.
        UnityEngine.Object.Destroy(_monoInstances[type].gameObject);
        _monoInstances.Remove(type);
    }

    /// <summary>
    /// Returns true if no component is registered for this type or this is the registered one;
    /// otherwise the duplicate's GameObject is destroyed and false is returned.
    /// </summary>
    public static bool checkOnMonoSingleton(Component component)
    {
        Type type = component.GetType();
        if (!_monoInstances.ContainsKey(type))
            return true;
        if (_monoInstances[type] == component)
        {
            return true;
        }
        else
        {
            UnityEngine.Object.Destroy(component.gameObject);
            return false;
        }
    }     

    public static bool IsExistService<T>()
    {
        // Only the key is checked, so this stays true for a registered component whose object has
        // since been destroyed.
        return _monoInstances.ContainsKey(typeof(T));
    }

    public AppFacade(BaseSceneController controller)
    {        
        _controller = controller;
        // _uiSendMessageReceiver is still null inside a constructor, so this gives the
        // controller's GameObject when a controller is passed, and null otherwise.
        _uiSendMessageReceiver = null != _controller && null == _uiSendMessageReceiver ? _controller.gameObject : _uiSendMessageReceiver;
        addInstance();
    }
    
    public AppFacade (object dataBindingModel, GameObject popup)
    {
        BaseSceneController sceneController = popup.GetComponent<BaseSceneController>();
        // The popup becomes the receiver only if it carries a BaseSceneController.
        _uiSendMessageReceiver = null != sceneController ? popup : null;
        addInstance();
        // Assigned after addInstance, so OnInstanceChange handlers that run inside addInstance
        // still see DataBindingModel as null for this facade.
        _dataBindingModel = dataBindingModel;
        BaseSingletonController<DataBindingController>.instance.addModel(dataBindingModel, popup);
    }
    
    public AppFacade(BaseSceneController controller, object dataBindingModel)
    {
        _controller = controller;
        _uiSendMessageReceiver = null != _controller && null == _uiSendMessageReceiver ? _controller.gameObject : _uiSendMessageReceiver;
        addInstance();
        _dataBindingModel = dataBindingModel;
        // controller.gameObject is dereferenced here, so this overload needs a non-null
        // controller.
        BaseSingletonController<DataBindingController>.instance.addModel(dataBindingModel, controller.gameObject);
    }
    
    public AppFacade (object dataBindingModel, GameObject popup, BaseAppService service) : this(dataBindingModel, popup)
    {
    }

    public AppFacade(BaseSceneController controller, object dataBindingModel, BaseAppService service) : this(controller, dataBindingModel)
    {
    }

    public static object DataBindingModel
    {
        get { return _instance == null ? null : _instance._dataBindingModel; }
    }

    /// <summary>
    /// Unregisters first, so the next facade is already current when this model is removed from
    /// data binding.
    /// </summary>
    public virtual void Dealloc()
    {
        removeInstance();
        
        if (_dataBindingModel == null)
            return;
        BaseSingletonController<DataBindingController>.instance.removeModel(_dataBindingModel);
    }

    private UIRoot lastRoot
    {
        get { return PopUpController.GetLastActiveUIRoot().GetComponent<UIRoot>(); }
    }

    /// <summary>
    /// Hook called on the facade that removeInstance makes current; empty here.
    /// </summary>
    protected virtual void acivate()
    {
        
    }

    private void addInstance()
    {
        _instances.Add(this);
        _instance = this;

        if (null != OnInstanceChange)
            OnInstanceChange();
    }

    /// <summary>
    /// Removing any facade, not only the current one, makes the last remaining entry current.
    /// Example: with A, B and C live, Dealloc on A leaves [B, C], and C becomes current again and
    /// gets acivate.
    /// </summary>
    private void removeInstance()
    {
        _instances.Remove(this);
        _instance = null;

        if (_instances.Count > 0)
        {
            _instance = _instances[_instances.Count - 1];
            _instance.acivate();

            
        }

        if (null != OnInstanceChange)
            OnInstanceChange();
    }
}

/// <summary>
/// Each closed generic type gets its own static _instance, read through instance; Dealloc resets it
/// to null before the base facade unregisters.
/// </summary>
public class TypedAppFacade<T> : AppFacade where T : class
{
    protected static T _instance;

    public TypedAppFacade (object dataBindingModel, GameObject popup) : base(dataBindingModel, popup)
    {
    }

    public TypedAppFacade(object dataBindingModel, GameObject popup, BaseAppService service) : base(dataBindingModel, popup, service)
    {
    }

    public TypedAppFacade(BaseSceneController controller, object dataBindingModel, BaseAppService service) : base(controller, dataBindingModel, service)
    {
    }

    public static T instance
    {
        get { return _instance; }
    }

    public override void Dealloc()
    {
        _instance = null;
        base.Dealloc();
    }
}
