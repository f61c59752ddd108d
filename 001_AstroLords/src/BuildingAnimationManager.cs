/*
 * Gives buildings their own clip names for the shared start, loop and end animation.
 */
using UnityEngine;

public class BuildingAnimationManager : StartEndAnimationManager
{
    protected override void Awake()
    {
        base.Awake();
        this.initializingAnimationName = "_for_work";
        this.mainAnimationName = "_work";
    }
}
