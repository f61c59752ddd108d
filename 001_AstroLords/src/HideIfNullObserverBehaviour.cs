/*
 * Keeps this object active only while the bound value is null, and hides it for any other value.
 */
using UnityEngine;

public class HideIfNullObserverBehaviour : DataObserverBehaviour
{
    protected override void SetValueToListener(object newValue, GameObject listener)
    {
        base.SetValueToListener(newValue, listener);
        gameObject.SetActive(newValue == null);
    }
}
