using UnityEngine;

/// <summary>
/// The system clipboard as a string: copy by setting Value, paste by reading it.
/// </summary>
public static class Clipboard
{
    public static string Value
    {
        get { return GUIUtility.systemCopyBuffer; }
        set { GUIUtility.systemCopyBuffer = value; }
    }
}
