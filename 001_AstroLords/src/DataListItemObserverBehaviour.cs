using UnityEngine;

/// <summary>
/// This list is fed only by its parent item and never registers with the binding controller.
/// </summary>
public class DataListItemObserverBehaviour : DataListObserverBehaviour
{
    public override void Init()
    {
        base.Init();
    }

    // данные приходят только от родителя, подписка на события не нужна
    protected override void AddListener(bool isReceiveData)
    {

    }
}
