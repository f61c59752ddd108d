using UnityEngine;

/// <summary>
/// <para>Shows actual counter of the resource.</para>
/// <para>Colors border dependng on whether the number is enough or not</para>
/// </summary>
public class UIResourceLabel : MonoBehaviour
{
    /// <summary>
    /// Shown when the amount is enough. Otherwise the border turns red.
    /// </summary>
    private static Color _enoughColor = new Color(0, 0.78F, 1, 1);
    private static Color _notEnoughColor = Color.red;

    #region UNITY_INSPECTOR_FIELDS

    [SerializeField]
    private UISlicedSprite _border;

    [SerializeField]
    private UILabel _label;

    /// <summary>
    /// Starts as false, but the border colour only changes once isEnough is assigned.
    /// </summary>
    private bool _isEnough = false;

    #endregion

    public bool isEnough
    {
        get
        {
            return _isEnough;
        }

        set
        {
            _isEnough = value;
            _border.color = _isEnough ? _enoughColor : _notEnoughColor;
        }
    }

    /// <summary>
    /// Write-only. The number is not stored, only shown as text.
    /// </summary>
    public int value
    {
        set
        {
            _label.text = value.ToString();
        }
    }
}
