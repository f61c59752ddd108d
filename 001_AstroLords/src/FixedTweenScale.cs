/*
 * Extends the library TweenScale so that child scroll bars are reset: after enabling, and again
 * when the tween finishes, scrollValue is set to 0 on every UIScrollBar found on a direct child.
 */
using UnityEngine;

public class FixedTweenScale : TweenScale {
    private bool _isNeedUpdateLayout;

    protected override void OnEnable() {
        _isNeedUpdateLayout  = true;
        base.OnEnable();
    }

    protected override void OnUpdate(float factor, bool isFinished) {
        base.OnUpdate(factor, isFinished);
        // On the finishing step the flag is set and then consumed within the same call.
        if(isFinished)
            _isNeedUpdateLayout = true;

        updateLayoutIfNeeded();
    }

    private void updateLayoutIfNeeded() {
        if(!_isNeedUpdateLayout)
            return;

        _isNeedUpdateLayout = false;

        UIScrollBar scrollBar;
        foreach (Transform child in transform)
        {
            scrollBar = child.GetComponent<UIScrollBar>();
            if (null == scrollBar)
                continue;

            scrollBar.scrollValue = 0;
        }
    }
}
