using Assets.Scripts.AstroLords.Config;
using UnityEngine;

/// <summary>
/// Rescales gameobject when loading on devices with different resolutions. Useful for UI.
/// Best results when it's attached to the root element responsible for background of the shown element.
/// works on gameobject level.
/// </summary>
public class RescaleForMobile : MonoBehaviour
{
    /// <summary>Manual height.</summary>
    public const int ManualHeight = 710;
  
    /// <summary>Whether the gameobject has been rescaled.</summary>
    private bool _isRescaled;

    /// <summary>Transform to rescale.</summary>
    [SerializeField]
    private Transform _transform;

    /// <summary>Reposition presenter.</summary>
    public bool Centered = true;

    /// <summary>
    /// The shadow margins are left out of the fitted size, so the shadow may run past the screen
    /// edge. _yOffset raises the centered object by 8 units times the scale.
    /// </summary>
    private float _xShadow = 14f;
    private float _yShadow = 20f;
    private float _yOffset = 8f;

    private void Awake()
    {
        if (_transform == null)
        {
            _transform = transform;
        }
    }

    /// <summary>Rescales when enabled.</summary>
    private void OnEnable()
    {
        // Only mobile rescales. The call is deferred a frame, so bounds are measured after this
        // frame's enable-time setup.
        if (AppGlobalVariables.IsMobile)
        {
            MonoBehaviourInstance.ExecuteAtNextFrame(Rescale);
        }
    }

    /// <summary>Rescales gameobject.</summary>
    private void Rescale()
    {
        // The object may be destroyed before the deferred call runs; Unity's overloaded null check
        // catches that.
        if (this == null || transform == null)
        {
            return;
        }

        // Resetting to 1 means bounds are measured unscaled and repeated enables do not compound
        // the scale.
        transform.localScale = Vector3.one;

        // 1. calculate size of the target object so that the object fills the area after being rescaled and centered.
        Bounds bounds = NGUIMath.CalculateRelativeWidgetBounds(_transform);

        // 2. get width and height of the target object.
        float w = bounds.size.x - _xShadow;
        float h = bounds.size.y - _yShadow;

        // 3. scales that fit the object to the screen width and to the screen height.
        float xrs = (Screen.width * UIRoot.GetPixelSizeAdjustment(gameObject)) / w;
        float yrs = (Screen.height * UIRoot.GetPixelSizeAdjustment(gameObject)) / h;

        // The smaller scale keeps the whole object on the screen.
        float finalScale = Mathf.Min(xrs, yrs);
        transform.localScale *= finalScale;
        GameObjectUtils.setZScale(transform, 1f);

        // Bounds come from _transform, but the scale goes on this object's own transform. Child
        // draggable panels get their z scaled, while the root keeps z at 1.
        UIDraggablePanel[] panels = transform.GetComponentsInChildren<UIDraggablePanel>(true);
        foreach (UIDraggablePanel panel in panels)
        {
            if (panel.transform == transform)
            {
                continue;
            }

            GameObjectUtils.setZScale(panel.transform, finalScale);
        }

        if (Centered)
        {
            // Negating the scaled bounds center puts the object's center on the parent origin.
            Vector3 newPosition = new Vector3(
            -1f * finalScale * bounds.center.x,
            -1f * finalScale * bounds.center.y + (finalScale * _yOffset),
            transform.localPosition.z);
            transform.localPosition = newPosition;
        }

        _isRescaled = true;
    }
}
