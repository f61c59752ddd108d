/*
 * When updateTable is still set after the base step, also sends Reposition upward through this
 * object and its parents, without requiring a receiver.
 */
using UnityEngine;

public class FixedExtendedTweenScale : ExtendedTweenScale {
    protected override void OnUpdate(float factor, bool isFinished) {
        base.OnUpdate(factor, isFinished);
        if(updateTable)
            gameObject.SendMessageUpwards("Reposition", SendMessageOptions.DontRequireReceiver);
    }
}
