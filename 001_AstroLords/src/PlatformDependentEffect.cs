/*
 * During Awake, looks up a component on the camera's GameObject by the type name in EffectName and
 * keeps it in _Effect.
 */
using UnityEngine;

public class PlatformDependentEffect : MonoBehaviour
{
    public bool disableOnIOS = true;
    public bool disableOnAndroid = true;
    public bool enableInEditor = true;

    public string EffectName;
    private Component _Effect;

    void Awake()
    {
        if(EffectName != null)
        {
            _Effect = camera.GetComponent(EffectName);
        }
    }
}
