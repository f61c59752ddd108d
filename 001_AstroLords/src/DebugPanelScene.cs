/*
 * Sets up the debug panel when this component starts, and destroys the panel's object when this
 * component is destroyed.
 */
using UnityEngine;

public class DebugPanelScene : MonoBehaviour
{
    private void Start()
    {
        DebugPanel.Init(true);
    }

    void Update ()
    {
        
    }

    private void OnDestroy()
    {
        Destroy(DebugPanel.Instance.gameObject);
    }
}
