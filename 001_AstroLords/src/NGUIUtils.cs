/*
 * Small helpers over NGUI components. The single setters fetch a UIWidget, UILabel or UISprite
 * from a GameObject and assign one property, while the recursive variants apply alpha or a depth
 * shift to every widget under the object. CalculateRelativeWidgetBounds takes the four corners of
 * each widget into a root transform's local space and builds an axis-aligned box around them. The
 * three layer indices are resolved by name once, when the class is first initialized.
 */
using UnityEngine;

/// <summary>
/// Утилиты для работы с NGUI
/// </summary>
public class NGUIUtils  {
    /// <summary>
    /// LayerMask.NameToLayer returns -1 for a layer name not defined in the project.
    /// </summary>
    public static readonly int NGUI_LAYER = LayerMask.NameToLayer("GUI");
    public static readonly int NGUI_3D_LAYER = LayerMask.NameToLayer("3d GUI");
    public static readonly int OORT_SPHERE_LAYER = LayerMask.NameToLayer("OortSphere");

    /// <summary>
    /// Устанавливает z-координату виджета NGUI
    /// </summary>
    /// <param name="gameObject"></param>
    /// <param name="depth"></param>
    public static void setDepth(GameObject gameObject, int depth)
    {
        UIWidget widget = gameObject.GetComponent<UIWidget>();
        
        // Without a UIWidget the call does nothing.
        if (null == widget)
        {
            return;
        }

        widget.depth = depth;
    }

    /// <summary>
    /// Устанавливает текст лейбла
    /// </summary>
    /// <param name="gameObject"></param>
    /// <param name="text"></param>
    public static void setText(GameObject gameObject, string text)
    {
        UILabel label = gameObject.GetComponent<UILabel>();
        
        if (null == label)
        {
            return;
        }

        label.text = text;
    }

    /// <summary>
    /// Устанавливает прозрачность виджета
    /// </summary>
    /// <param name="gameObject"></param>
    /// <param name="alpha"></param>
    public static void setAlpha(GameObject gameObject, float alpha)
    {
        if (null == gameObject)
        {
            return;
        }
        UIWidget widget = gameObject.GetComponent<UIWidget>();
        if (null == widget)
        {
            return;
        }

        widget.alpha = alpha;
    }

    /// <summary>
    /// Устанавливает прозрачность виджету и всем его детям
    /// </summary>
    /// <param name="gameObject"></param>
    /// <param name="alpha"></param>
    public static void setAlphaRecursively(GameObject gameObject, float alpha)
    {
        if (null == gameObject)
        {
            return;
        }

        // GetComponentsInChildren includes the object's own widget and, by default, only widgets
        // on active objects, so inactive children keep their alpha.
        UIWidget[] widgets = gameObject.GetComponentsInChildren<UIWidget>();
        foreach (var widget in widgets)
        {
            widget.alpha = alpha;
        }
    }

    public static void offsetDepthRecursively(GameObject gameObject, int depthOffset)
    {
        if (null == gameObject)
        {
            return;
        }

        UIWidget[] widgets = gameObject.GetComponentsInChildren<UIWidget>();
        foreach (var widget in widgets)
        {
            // Adds to each existing depth rather than setting it, so two calls with 5 shift every
            // widget by 10, and a negative offset shifts them back.
            widget.depth += depthOffset;
        }
    }

    /// <summary>
    /// Устанавливает цвет виджета
    /// </summary>
    /// <param name="gameObject"></param>
    /// <param name="_color"></param>
    public static void setColor(GameObject gameObject, Color _color)
    {
        UIWidget widget = gameObject.GetComponent<UIWidget>();
        
        if (null == widget)
        {
            return;
        }

        widget.color = _color;
    }

    /// <summary>
    /// Устанавливает спрайт на виджет
    /// </summary>
    /// <param name="sprObject"></param>
    /// <param name="name"></param>
    public static void setSpriteByName(GameObject sprObject, string name)
    {
        if (null == sprObject)
        {
            return;
        }

        UISprite sprite = sprObject.GetComponent<UISprite>();

        sprite.spriteName = name;
    }

    /// <summary>
    /// Устанавливает атлас на виджет UISprite
    /// </summary>
    /// <param name="sprObject"></param>
    /// <param name="atlas"></param>
    public static void setAtlas(GameObject sprObject, UIAtlas atlas)
    {
        if (null == sprObject || null == atlas)
        {
            return;
        }

        UISprite sprite = sprObject.GetComponent<UISprite>();

        sprite.atlas = atlas;
    }

    /// <summary>
    /// Вычисляет размеры виджета
    /// </summary>
    /// <param name="trans"></param>
    /// <returns></returns>
    public static Bounds CalculateRelativeWidgetBounds(Transform trans)
    {
        // Measures a hierarchy in its own local space by passing the same transform as both root
        // and child.
        return CalculateRelativeWidgetBounds(trans, trans);
    }

    public static Bounds CalculateRelativeWidgetBounds(Transform root, Transform child)
    {
        var widgets = child.GetComponentsInChildren<UIWidget>();

        // If nothing is found under child, a second lookup checks child's own components.
        if (widgets.Length == 0)
        {
            widgets = child.GetComponents<UIWidget>();
        }

        if (widgets.Length == 0)
        {
            // With no widgets, the result is a zero-size box at root.position.
            return new Bounds(root.position, Vector3.zero);
        }

        // Starting at the float extremes lets the first corner replace both min and max.
        Vector3 min = new Vector3(float.MaxValue, float.MaxValue, float.MaxValue);
        Vector3 max = new Vector3(float.MinValue, float.MinValue, float.MinValue);
        Matrix4x4 worldToLocalMatrix = root.worldToLocalMatrix;
        for (int i = 0, imax = widgets.Length; i < imax; ++i)
        {
            UIWidget widget = widgets[i];
            Vector2 size = widget.relativeSize;
            Vector2 pivotOffset = widget.pivotOffset;
            Transform widgetTransform = widget.cachedTransform;
            // Widget-local centre from the pivot: size (100,40) with pivotOffset (0,0) puts the
            // centre at (50,-20), so the corners below span x from 0 to 100 and y from -40 to 0.
            float centerX = ((pivotOffset.x + 0.5f) * size.x);
            float centerY = ((pivotOffset.y - 0.5f) * size.y);
            size *= 0.5f;
            Vector3 point = new Vector3(centerX - size.x, centerY - size.y, 0f);
            // Each corner goes from widget space to world space and then into root's local space,
            // so rotated or scaled widgets contribute their real extents.
            point = widgetTransform.TransformPoint(point);
            point = worldToLocalMatrix.MultiplyPoint3x4(point);
            max = Vector3.Max(point, max);
            min = Vector3.Min(point, min);
            point = new Vector3(centerX - size.x, centerY + size.y, 0f);
            point = widgetTransform.TransformPoint(point);
            point = worldToLocalMatrix.MultiplyPoint3x4(point);
            max = Vector3.Max(point, max);
            min = Vector3.Min(point, min);
            point = new Vector3(centerX + size.x, centerY - size.y, 0f);
            point = widgetTransform.TransformPoint(point);
            point = worldToLocalMatrix.MultiplyPoint3x4(point);
            max = Vector3.Max(point, max);
            min = Vector3.Min(point, min);
            point = new Vector3(centerX + size.x, centerY + size.y, 0f);
            point = widgetTransform.TransformPoint(point);
            point = worldToLocalMatrix.MultiplyPoint3x4(point);
            max = Vector3.Max(point, max);
            min = Vector3.Min(point, min);
        }
        // A zero-size box at min, grown to include max, spans exactly from min to max.
        Bounds result = new Bounds(min, Vector3.zero);
        result.Encapsulate(max);
        return result;
    }

    public static void ClampSpriteScaleRelatively(UISprite sprite, float xScale, float yScale, bool scaleUp = false)
    {
        var prevScale = sprite.transform.localScale;
        // xScale and yScale are per-axis targets compared with the current localScale, and the
        // smaller ratio is applied to all axes, which keeps proportions. Scale (2,4,1) with
        // targets 1 and 1 gives min(0.5, 0.25) = 0.25 and a new scale of (0.5,1,0.25).
        var minScale = Mathf.Min(xScale / prevScale.x, yScale / prevScale.y);
        
        // Without scaleUp the factor is clamped to [0,1], so the sprite only shrinks; ratios 3 and
        // 2 give 1 and leave it unchanged.
        if (!scaleUp)
        {
            minScale = Mathf.Clamp01(minScale);
        }
        sprite.transform.localScale *= minScale;
    }

}
