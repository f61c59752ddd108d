/*
 * Drives a scene's lifecycle through overridable hooks. OnEnable calls Init,
 * registerNotifications, OnConfigLoad and mainRequest in that order. The base Init already calls
 * OnConfigLoad and mainRequest, so unless a subclass overrides Init, both run twice on each
 * enable. OnDisable unregisters notifications and releases the shared AppFacade that subclasses
 * create. The controller also serves as an IPopUpHandler: it exposes its GameObject, and OnClose
 * does nothing until overridden.
 */
using UnityEngine;


using AstroLords.Domain;
using Assets.Scripts.AstroLords.Config;

using AstroLords.Player;

using Assets.Scripts.AstroLords.Configs;
using Assets.Scripts.AstroLords.Server;
using Assets.Scripts.AstroLords.Server.Requests;

using AstroLords.UI;
using AstroLords.Base;
using AstroLords.Config;
using AstroLords.Common.Configs;

/**
    Базовый класс для любой сцены. 
*/
public class BaseSceneController : MonoBehaviour, IPopUpHandler
{
	protected AppFacade _facade;

	//-------------------------------------------------
	public virtual void OnEnable()
	{
		Init();	
		registerNotifications();
		OnConfigLoad();
        mainRequest();
	}

	//-------------------------------------------------
	public virtual void OnDisable()
	{
		unRegisterNotifications();
		
		if (_facade != null)
		{
			_facade.Dealloc();
			_facade = null;
		}
	}
	
	//-------------------------------------------------
	protected virtual void Start()
	{
	}
	
	//-------------------------------------------------
	protected virtual void Init()
	{		
		AstroLordsLocalization.updateLanguage();
		OnConfigLoad();
        mainRequest();
	}

    /// <summary>
    /// Reuses an existing component of type T on this object, or adds one, and passes this
    /// controller to its Initialize on every call.
    /// </summary>
    protected T InitInternalController<T>() where T : BaseBehaviour, IInternalController
    {
        T controller = GetComponent<T>();
        controller = null == controller ? gameObject.AddComponent<T>() : controller;
        controller.Initialize(this);
        return controller;
    }

	//-------------------------------------------------
	bool _isDealloced = false;
	void OnDestroy()
	{
		if (_isDealloced)
			return;
	}

	void OnApplicationQuit()
	{
		_isDealloced = true;
	}
	
	//-------------------------------------------------
	protected virtual void registerNotifications()
	{
		
	}
	
	//-------------------------------------------------
	protected virtual void unRegisterNotifications()
	{
	}

	//-------------------------------------------------
	protected virtual void OnConfigLoad()
	{
		// Removing this handler from the download event has no effect when it was never attached,
		// so calling it on each enable does no harm.
		AstroLords.Configs.ConfigController.Instance.OnDownloadConfigCompleteEvent -= OnConfigLoad;
	}
	
	//-------------------------------------------------
	protected virtual void LateUpdate()
	{
	}

    public virtual void mainRequest() { }

    /// <summary>
    /// Explicit interface implementation that hands the popup system this component's GameObject.
    /// </summary>
    GameObject IPopUpHandler.gameObject { get { return gameObject; } }
    public virtual void OnClose() { }
}
