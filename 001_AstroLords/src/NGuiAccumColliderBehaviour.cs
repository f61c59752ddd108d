/*
 * Keeps a trigger BoxCollider on this object, sized from the NGUI widgets of the object and all
 * its descendants. Start reuses an existing BoxCollider or adds one, then sizes it. Update resizes
 * it every frame while runtime updating is on. isEnabledCollider is read only in Start, so setting
 * it later does not toggle the collider.
 */
using System.Linq;
using UnityEngine;

public class NGuiAccumColliderBehaviour : MonoBehaviour
{
    [SerializeField]
    private bool _isRuntimeUpdated = true;
    [SerializeField]
    private bool _isEnabledCollider = true;

    public bool isRuntimeUpdated
    {
        set { _isRuntimeUpdated = value; }
    }
    public bool isEnabledCollider
    {
        set { _isEnabledCollider = value; }
    }

    private BoxCollider _collider; 

    void Start()
    {
        _collider = gameObject.collider as BoxCollider;
        _collider = null == _collider ? gameObject.AddComponent<BoxCollider>():_collider;

        _collider.isTrigger = true;
        _collider.enabled = _isEnabledCollider;
        calculateColliderSize();
    }

    void Update()
    {
        if (!_isRuntimeUpdated)
        {
            return;
        }
        calculateColliderSize();
    }

    private void calculateColliderSize()
    {
        // Each depth level moves the center 0.25 units along Vector3.back; next depth 4 moves it 1
        // unit. The size is given zero depth.
        var lvl = NGUITools.CalculateNextDepth(gameObject);

        Bounds bounds = getMaxBoundsSize(transform);
        _collider.center = bounds.center + Vector3.back * (lvl * 0.25f);
        _collider.size = new Vector3(bounds.size.x,bounds.size.y,0f);
        // The y center is then overwritten from the height and the local position: height 200 and
        // localPosition.y 30 give -100 - 30 = -130.
        _collider.center = new Vector3(_collider.center.x, -bounds.size.y * 0.5f - transform.localPosition.y, _collider.center.z);
    }

    private Bounds maxBounds(Bounds bounds1, Bounds bounds2)
    {
        // Takes the per-axis maximum of the centers and of the sizes separately, so the result is
        // not the box that encloses both. For example, centers (0,0,0) and (5,-5,0) give center
        // (5,0,0).
        var tmpBounds = bounds1;
        tmpBounds.center = Vector3.Max(tmpBounds.center, bounds2.center);
        tmpBounds.size = Vector3.Max(tmpBounds.size, bounds2.size);

        return tmpBounds;
    }

    private Bounds getMaxBoundsSize(Transform parent)
    {
        // Recurses into every descendant, measuring each one relative to its own transform before
        // merging.
        Bounds currBounds = NGUIMath.CalculateRelativeWidgetBounds(parent);
        foreach (Transform child in parent)
        {
            currBounds = maxBounds(currBounds,getMaxBoundsSize(child));
        }

        return currBounds;
    }
}
