/*
 * Each time it is enabled, moves every direct child 0.001 forward on z.
 */
using UnityEngine;

public class ChatSettingsViewHAck : MonoBehaviour
{

    private void OnEnable()
    {
        foreach (Transform childTransform in transform)
        {
            var p = childTransform.localPosition;
            p.z += 0.001f;
            childTransform.localPosition = p;
        }
    }
}
