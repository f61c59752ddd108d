using System;
using UnityEngine;

using Object = UnityEngine.Object;

public class Instantiator : MonoBehaviour
{
    // Prefab to instantiate.
    [SerializeField]
    public GameObject _prefab;

    // Private reference to the instance of the prefab.
    protected GameObject _instance;

    // On enable instantiate the prefab as a child.
    public virtual void OnEnable()
    {
        _instance = NGUITools.AddChild(gameObject, _prefab, false);
    }

    void OnDisable()
    {
        // Guards against a prefab that failed to instantiate or was already destroyed.
        if (_instance == null) return;
        _instance.SetActive(false);
        
        // Captured in a local so the deferred destroy targets this instance even if OnEnable
        // replaces the field first.
        var instanceToDestroy = _instance;
        MonoBehaviourInstance.ExecuteAtNextFrame(() => Object.Destroy(instanceToDestroy));
    }
}
