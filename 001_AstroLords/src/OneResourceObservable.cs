/*
 * Observable that stores the resource type and base id of the latest change before notifying;
 * ending a batch notifies with EntityType.None and -1.
 */
using AstroLords.Observers;
using UnityEngine;


public class OneResourceObservable : Observable
{
    public OneResourceObservable()
    {
    }

    public long BaseId { get; private set; }
    public EntityType Type { get; private set; }

    public void NotifyObservers(EntityType type, long baseId)
    {
        Type = type;
        BaseId = baseId;
        NotifyObservers();
    }

    protected override void EndBatchChangeVirtual()
    {
        base.EndBatchChangeVirtual();
        NotifyObservers(EntityType.None, -1);
    }
}
