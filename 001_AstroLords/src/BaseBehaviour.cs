/*
 * Runs Init and Dealloc from Unity's enable callbacks. OnEnable calls Init only when the object is
 * not initialized, and OnDisable calls Dealloc only when it is initialized and not yet
 * deallocated. Overrides of Init and Dealloc must call the base versions, because only those set
 * the flags.
 */
using UnityEngine;

public class BaseBehaviour : MonoBehaviour
{
    private bool _isStarted;
    private bool _isInited;
    private bool _isDealloced;

    public BaseBehaviour()
    {}
    public virtual void Init()
    {
        _isInited = true;
        _isDealloced = false;
    }
    public virtual void Dealloc()
    {
        _isDealloced = true;
        _isInited = false;
    }

    public bool isInited { get { return _isInited;} }
    public bool isDealloced { get { return _isDealloced;} }

    protected virtual void LateUpdate()
    {}

    protected virtual void Update()
    {}

    protected bool isStarted { get { return _isStarted;} }

    public virtual void OnDisable()
    {
        if (_isDealloced)
        {
            return;            
        }

        if (!_isInited)
        {
            return;
        }

        Dealloc();
    }

    void OnApplicationQuit()
    {
        // Setting the dealloc flag makes any later OnDisable skip Dealloc.
        _isDealloced = true;
    }

    public virtual void OnEnable()
    {
        // Set on every enable, including when Init is skipped.
        _isStarted = true;

        if (_isInited) {
            return;
        }
        
        Init();
    }

    protected virtual void Awake()
    {
       
    }
}
