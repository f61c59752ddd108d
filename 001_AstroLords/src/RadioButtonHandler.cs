/*
 * One option of a radio group. A click flips Checked, which reports to the controller, while
 * programmatic changes notify an optional target by SendMessage instead.
 */
using UnityEngine;

public class RadioButtonHandler : MonoBehaviour
{
    private RadioButtonController _controller;
    public void SetController(RadioButtonController controller)
    {
        _controller = controller;
    }

    public GameObject _onChangedTarget;
    public string _onChangedFunctionName;
    private bool _checked = false;
    public bool Checked
    {
        get
        {
            return _checked;
        }
        // Reports every assignment to the controller once one is set, even an assignment that
        // leaves the value unchanged.
        set
        {
            _checked = value;
            if (_controller != null)
            {
                _controller.OnRadioButtonCheckedChanged(this);
            }
        }
    }

    private bool _receiveOnClick = true;
    public void SetCheckProgramatically(bool val)
    {
        if (_checked != val && null != _onChangedTarget)
        {
            // OnClick is ignored while the message is being handled, so a target that clicks this
            // object in response does not flip Checked again.
            _receiveOnClick = false;
            _onChangedTarget.SendMessage(_onChangedFunctionName, gameObject, SendMessageOptions.DontRequireReceiver);
            _receiveOnClick = true;
        }
        _checked = val;
    }

    public void OnClick()
    {
        if (!_receiveOnClick)
        {
            return;
        }
        Checked = !Checked;
    }
}
