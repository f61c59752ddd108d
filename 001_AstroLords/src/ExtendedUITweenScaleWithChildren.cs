/*
 * After each scale step of the base tween, immediately repositions every active ExtendedUITable on
 * this object or below it.
 */
using UnityEngine;

public class ExtendedUITweenScaleWithChildren : FixedExtendedTweenScale
{
    protected override void OnUpdate(float factor, bool isFinished)
    {
        base.OnUpdate(factor, isFinished);
        var tables = gameObject.GetComponentsInChildren<ExtendedUITable>();
        for (int i = 0; i < tables.Length; i++)
        {
            tables[i].Reposition();
        }
    }
}
