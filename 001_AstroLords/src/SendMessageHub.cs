/*
 * Send forwards to each target the function name at the same index, with this GameObject as the
 * argument.
 */
using UnityEngine;
using System.Collections.Generic;

public class SendMessageHub : MonoBehaviour
{
    public List<GameObject> Targets;
    public List<string> FunctionNames;
    public void Send()
    {        
        for (int i = 0; i < Targets.Count; ++i)
        {
            Targets[i].SendMessage(FunctionNames[i], gameObject, SendMessageOptions.DontRequireReceiver);
        }
    }
}
