/*
 * Tweens the alpha of every child widget that was fully opaque at Awake, linearly from `from` to
 * `to`, and deactivates the object when a finished tween ends at zero or below.
 */
using System.Collections.Generic;
using UnityEngine;

[AddComponentMenu("NGUI/Tween/Extended Tween Alpha")]
public class ExtendedTweenAlpha : UITweener {
	public float from;
	public float to = 1f;

    private float _alpha;

    private List<UIWidget> _widgets;

    public float alpha
    {
        get { return _alpha; }
        set 
        {
            _alpha = value;
            foreach (UIWidget widget in _widgets)
            {
                widget.alpha = value;
            }
        }
    }

    private void Awake()
    {
        _widgets = new List<UIWidget>();

        UIWidget[] allWidgets = GetComponentsInChildren<UIWidget>();

        foreach (UIWidget widget in allWidgets)
        {
            // Widgets that are already partly transparent are left out, so they keep their own
            // alpha.
            if (widget.alpha != 1)
            {
                continue;
            }

            _widgets.Add(widget);
        }
    }

    protected override void OnUpdate (float factor, bool isFinished) 
    { 
        alpha = from * (1f - factor) + to * factor;

        if (isFinished && alpha <= 0f)
        {
            gameObject.SetActive(false);
        }
    }

}
