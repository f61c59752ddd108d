/*
 * Passes each key-down character from Unity GUI events to NGUI's selected object as OnInput text
 * whenever AstroInput.inputString is empty.
 */
using UnityEngine;

public class AdditionUIInput : MonoBehaviour
{
    void OnGUI()
    {
        Event currentEvent = Event.current;

        if ((null != currentEvent) && currentEvent.type == EventType.KeyDown)
        {
            if (0 == AstroInput.inputString.Length)
            {
                    UICamera.Notify(UICamera.selectedObject, "OnInput", "" + currentEvent.character);
            }
        }
    }
}
