/*
 * Sets the controlled object's active state once in Awake from the two default flags, and falls
 * back to this component's own GameObject when none is assigned. When both flags are set, the
 * object ends up inactive.
 */
using UnityEngine;
using Assets.Scripts.BattleFront.Models;

public class BattleFrontDependent : MonoBehaviour
{
    public bool disableWhenBattleFront = true;
    public bool enableWhenBattleFront = true;
    public bool enableInEditor = true;

    public bool disableByDefault;
    public bool enableByDefault;

    public GameObject _objToControl;

    void Awake()
    {
        if(_objToControl == null)
        {
            _objToControl = gameObject;
        }

        bool disable  = false;
        bool enable = false;

        if(!disable && enableByDefault)
        {
            _objToControl.SetActive(true);
        }

        if (!enable && disableByDefault)
        {
            _objToControl.SetActive(false);
        }
    }
}
