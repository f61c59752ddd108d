/*
 * Splits the converted data on newlines and adds each line to the listener's UITextList. It then
 * sends OnSelect and a large OnScroll to that object.
 */
using System;
using UnityEngine;

public class TextListObserverBehaviour : DataObserverBehaviour
{
    protected override void SetValueToListener(object newValue, GameObject listener)
    {
        base.SetValueToListener(newValue, listener);
        var textList = listener.GetComponent<UITextList>();
        // The list is always cleared, so null data leaves it empty.
        textList.Clear();

        if (newValue != null)
        {
            string[] values = ConvertValue(newValue).Split(new string[] { "\n" }, StringSplitOptions.None);

            foreach (string line in values)
                textList.Add(line);
            textList.SendMessage("OnSelect", true, SendMessageOptions.DontRequireReceiver);
            textList.SendMessage("OnScroll", 10000, SendMessageOptions.DontRequireReceiver);
        }
    }

    protected override GameObject[] GetAddedListeners(GameObject listener, string key)
    {
        // Only the listener itself receives values.
        return new GameObject[] { listener };
    }
}
