/*
 * Sends OnClick to this object's components when keyCode is released, unless an NGUI input field
 * has focus.
 */
using UnityEngine;

public class UIButtonKey : MonoBehaviour
{
	public KeyCode keyCode;

	void Update ()
	{
        if (!UICamera.inputHasFocus && AstroInput.GetKeyUp(keyCode))
		{
			SendMessage("OnClick", SendMessageOptions.DontRequireReceiver);
		}
	}
}
