/*
 * A pooled effect object whose position is set directly through SetPosition.
 */
using UnityEngine;

public class SlowLaser : PoolItemWithAftereffect
{
    public Vector3 StartPoint { get; private set; }
    public Vector3 EndPoint { get; private set; }

    public override void Activate()
    {
        base.Activate();
    }

    public void SetPosition(Vector3 point)
    {
        transform.position = point;
    }
}
