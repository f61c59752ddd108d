/*
 * Adds paste support to an NGUI input field: while the field is selected, a paste shortcut appends
 * the clipboard text to the end and raises the input-changed notification.
 */
using UnityEngine;

public class UIInputWithClipboard : UIInput
{
    protected override void Update()
    {
        base.Update();

        if(GetPasteButtonsDown() && selected) {
            text += Clipboard.Value;
            SendInputChanged();
        }
    }

    protected bool GetPasteButtonsDown() {
        // True on the frame V goes down while either Control key or either Command key is held.
        return AstroInput.GetKey(KeyCode.LeftControl) && AstroInput.GetKeyDown(KeyCode.V)
            || AstroInput.GetKey(KeyCode.LeftCommand) && AstroInput.GetKeyDown(KeyCode.V)
            || AstroInput.GetKey(KeyCode.RightControl) && AstroInput.GetKeyDown(KeyCode.V)
            || AstroInput.GetKey(KeyCode.RightCommand) && AstroInput.GetKeyDown(KeyCode.V);
    }
}
