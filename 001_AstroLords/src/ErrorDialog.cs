using UnityEngine;

/// <summary>
/// A Dialog whose Text property reads and writes its error label directly.
/// </summary>
public class ErrorDialog : Dialog
{
    [SerializeField]
    private UILabel _errorLabel;

    public string Text
    {
        get { return _errorLabel.text; }
        set { _errorLabel.text = value; }
    }
}
