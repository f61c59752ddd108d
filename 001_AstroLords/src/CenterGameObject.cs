/*
 * Shifts a target transform so that the center of its widget bounds lands on the local origin,
 * optionally on one axis only. Alignment runs on enable, when a UITable or UIGrid on the same
 * object finishes repositioning, or when the public Center flag is set. In play mode it is
 * deferred by _delayAfterEnable, or to the next frame when no delay is set; in the editor it runs
 * at once.
 */
using UnityEngine;

[ExecuteInEditMode]
public class CenterGameObject : MonoBehaviour
{

    [SerializeField]
    private Transform _objectToCenter;

    [SerializeField]
    private Transform _relativeTo;

    [SerializeField]
    private float _delayAfterEnable;

    [SerializeField]
    private bool _obsoleteAlg = true;

    [SerializeField]
    private bool _horizontal = true;

    [SerializeField]
    private bool _vertical = true;

    public bool Center = false;

    private UITable _table;
    private UIGrid _grid;

    void Awake()
    {
        _table = GetComponent<UITable>();
        if (_table != null)
        {
            // The handler is subscribed here and removed in OnDestroy, so the layout component
            // holds no handler after this object is destroyed.
            _table.onReposition += StartCenterTableAlign;
        }
        _grid = GetComponent<UIGrid>();
        if (_grid != null)
        {
            _grid.onReposition += StartCenterTableAlign;
        }
    }

    void OnEnable()
    {
        // Aligns immediately and then again after the deferral, so the position is refreshed once
        // the layout has settled.
        CenterTableAlign();
        StartCenterTableAlign();
    }

    void Update()
    {
        if (Center)
        {
            // The flag is cleared before the alignment is requested, so each request runs once.
            Center = false;
            StartCenterTableAlign();
        }
    }

    void OnDestroy()
    {
        if (_table != null)
        {
            _table.onReposition -= StartCenterTableAlign;
        }
        if (_grid != null)
        {
            _grid.onReposition -= StartCenterTableAlign;
        }
    }

    public void StartCenterTableAlign()
    {
        if (!Application.isPlaying)
        {
            CenterTableAlign();
        }
        else
        {
            if (_delayAfterEnable > 0)
            {
                MonoBehaviourInstance.ExecuteAfterDelay(_delayAfterEnable, CenterTableAlign);
            }
            else
            {
                MonoBehaviourInstance.ExecuteAtNextFrame(CenterTableAlign);
            }
        }
    }

    private void CenterTableAlign()
    {
        // Alignment is also skipped while this component is disabled, which lets an owner such as
        // ElementSelectionPopup switch centering off even with deferred calls still pending.
        if (_objectToCenter == null || !enabled)
        {
            return;
        }

        Bounds bounds;
        if (_relativeTo != null)
        {
            // Bounds are measured in _relativeTo's space when it is set, otherwise in the target's
            // own space.
            bounds = NGUIMath.CalculateRelativeWidgetBounds(_relativeTo, _objectToCenter);
        }
        else
        {
            bounds = NGUIMath.CalculateRelativeWidgetBounds(_objectToCenter);
        }
        var initialPos = _objectToCenter.localPosition;
        var newPos = _objectToCenter.localPosition;
        newPos.x = (-1) * bounds.center.x;
        newPos.y = (-1)*bounds.center.y;
        // The new algorithm adds minus the bounds center to the current position and keeps z. The
        // obsolete one sets x and y to minus the center. For example, with a bounds center of (30,
        // -10), an object at (5, 0) moves to (-25, 10) with the new algorithm and to (-30, 10)
        // with the old one.
        if (!_obsoleteAlg)
        {
            newPos.z = 0;
            _objectToCenter.localPosition += newPos;
        }
        else
        {
            _objectToCenter.localPosition = newPos;
        }

        // Axes that are switched off are restored from the position read before the move.
        if (!_horizontal)
        {
            _objectToCenter.localPosition =
                new Vector3(initialPos.x, _objectToCenter.localPosition.y, _objectToCenter.localPosition.z);
        }
        if (!_vertical)
        {
            _objectToCenter.localPosition = new Vector3(_objectToCenter.localPosition.x, initialPos.y,
                _objectToCenter.localPosition.z);
        }
    }
}
