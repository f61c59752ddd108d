using UnityEngine;

/// <summary>
/// Shrinks UILabel on not fit
/// </summary>
public class ShrinkOnNotFit : MonoBehaviour
{
    #region Fields

    /// <summary>
    /// Scale, passed at start
    /// </summary>
    private Vector3 _originScale;

    #endregion

    #region Public fields

    /// <summary>
    /// Maximum length of text without shrinks
    /// </summary>
    public int MaxChars;

    /// <summary>
    /// Your label
    /// </summary>
    [SerializeField]
    private UILabel _label;

    #endregion

    #region Methods

    private void Awake()
    {
        if (_label == null)
        {
            _label = GetComponent<UILabel>();
        }

        if (_label != null)
        {
            _originScale = _label.transform.localScale;
        }
    }

    /// <summary>
    /// Every to check if label doesn't fit
    /// </summary>
    private void Update()
    {
        // Runs every frame and expects a label to exist; if Awake found none, this throws. Text
        // exactly MaxChars long still counts as fitting.
        if (_label.text.Length > MaxChars)
        {
            _label.shrinkToFit = true;
        }
        else
        {
            _label.shrinkToFit = false;
            // Turning shrinking off does not undo the scale it applied, so the scale saved in
            // Awake is put back by hand.
            _label.transform.localScale = _originScale;
        }
    }

    #endregion
}
