/*
 * A list layout that measures every item as zero-sized, so items advance only by the spacing.
 */
using UnityEngine;

public class DataListFixedStretchedObserverBehaviour : DataListObserverBehaviour
{
    protected override Bounds calculateRelativeWidgetBounds(Transform trChild)
    {
        return new Bounds(Vector3.zero, Vector3.zero);
    }
}
