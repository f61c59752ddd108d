/*
 * Swaps the inherited camera between two parameter sets: the near set is the serialized one
 * captured in Awake, and the far set is serialized separately. Each set is a class instance, so
 * switching shares it rather than copying it.
 */
using UnityEngine;

public class SwitchableCameraManager : InertialCameraManager
{
    [SerializeField]
    InertialCameraManager.Parameters _farCameraParameters;

    Parameters _closeCameraParameters;

    protected override void Awake()
    {
        base.Awake();
        _closeCameraParameters = CurrParameters;
    }

    protected override void Start()
    {
        base.Start();
    }

    public void SwitchToFar()
    {
        CurrParameters = _farCameraParameters;
    }

    public void SwitchToNear()
    {
        CurrParameters = _closeCameraParameters;
    }

    protected override void Update()
    {
        base.Update();
    }
}
