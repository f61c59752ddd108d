using UnityEngine;

#if !UNITY_WINRT || UNITY_EDITOR
#endif

public abstract class ButtonCore : MonoBehaviour
{
    [SerializeField]
    private KeyCode[] _hotKeys;

    public event OnButton onDown;
    public event OnButton onUp;

	protected Collider _collider;
	
	private bool _isTouch;

    public object Tag { get; set; }

    protected virtual void Awake()
    {
		_collider = GetComponent<Collider>();
    }

	protected virtual void Update()
	{
        if (AstroInput.touchCount > 0)
	    {
	        Touch touch = AstroInput.GetTouch(0);
	        switch (touch.phase)
	        {
	            case TouchPhase.Began :
	                Ray ray = Camera.main.ScreenPointToRay(touch.position);
	                RaycastHit hit;
                    if(_collider.Raycast(ray, out hit, float.PositiveInfinity))
					{
						_isTouch = true;
						OnMouseDown ();
					}
	            break;
                case TouchPhase.Ended:
                    ray = Camera.main.ScreenPointToRay(touch.position);
                    if (_collider.Raycast(ray, out hit, float.PositiveInfinity) && _isTouch)
                    {
                        _isTouch = false;
                        OnMouseUpAsButton();
                    }
                    else 
                    {
                        _isTouch = false;
                        OnUpAction ();
                    }
                    break;
	        }
        }

        if (_hotKeys.Length > 0)
            foreach (var key in _hotKeys)
            {
                if (AstroInput.GetKeyUp(key))
                {
                    OnMouseUpAsButton();
                    break;
                }
            }

	}

    protected void OnMouseDown()
    {
        if (enabled)
        {
            OnDownAction();

            if (onDown != null)
            {
                onDown(this);
            }
        }
    }

    protected void OnMouseUpAsButton()
    {
        if (enabled)
        {
            OnUpAction();

            if (onUp != null)
            {
                onUp(this);
            }
        }
    }

    protected void OnMouseExit()
    {
        if (enabled)
        {
            OnUpAction();
        }
    }

    public void Hide()
    {
        gameObject.SetActive(false);
    }

    public void Show()
    {
        gameObject.SetActive(true);
    }

    protected virtual void OnDownAction()
    {
    }

    protected virtual void OnUpAction()
    {
    }


}
