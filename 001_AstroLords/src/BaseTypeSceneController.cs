/*
 * Extends the scene controller with a model of type T1 and a view of type T2. Init creates the
 * model through Binding.init and wraps this controller and the model in an AppFacade. OnDisable
 * deallocates the model and view before the base class releases the facade. OnClose destroys the
 * view's objects and then this controller's own GameObject.
 */
using UnityEngine;

public class BaseTypeSceneController<T1, T2> : BaseSceneController where T1 : IDealloc, IBindable, new() where T2 : BaseView, new() 
{
    [SerializeField]
    protected T1 _model;
    [SerializeField]
    protected T2 _view = new T2();

    protected override void Init()
    {
        base.Init();
        // The model is created after base.Init, so OnConfigLoad and mainRequest, which base.Init
        // calls, run before _model and _facade exist.
        _model = Binding.init<T1>();
        _facade = new AppFacade(this, _model);
    }

    public override void OnDisable()
    {
        // Has no null check, so Init must have run before the component is disabled.
        _model.Dealloc();
        if (null != _view)
        {
            _view.Dealloc();
        }

        // The view stays null after disable; OnClose then has no view objects to destroy.
        _view = null;

        // Called last so that the facade is released after the model and view.
        base.OnDisable();
    }

    public T1 model { get { return _model; } }
    public T2 view { get { return _view; } }

    public override void OnClose()
    {
        base.OnClose();
        var gameObjects = null == _view ? new GameObject[0] : _view.getViewObjects;
        foreach (var viewObject in gameObjects)
        {
            GameObjectUtils.setActive(viewObject, false);
            UnityEngine.Object.Destroy(viewObject);
        }

        // Deactivated first because Destroy takes effect only at the end of the frame.
        GameObjectUtils.setActive(gameObject, false);
        UnityEngine.Object.Destroy(gameObject);
    }
}
