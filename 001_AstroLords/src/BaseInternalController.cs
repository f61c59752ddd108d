/*
 * Generic base for a scene's internal controllers; Initialize casts the given scene controller to
 * T.
 */
using UnityEngine;

public class BaseInternalController<T>: BaseBehaviour, IInternalController where T:BaseSceneController
{
    protected T controller;

    public void Initialize(BaseSceneController controller)
    {
        this.controller = (T)controller;
    }

    public override void Dealloc()
    {
        base.Dealloc();
    }
}
