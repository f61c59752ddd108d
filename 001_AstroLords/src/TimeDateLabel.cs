/*
 * Shows a DateTime on a UILabel in one of four modes, or shows a fixed default text. Awake sets a
 * format for the mode only when none was set. Setting Value refreshes the label and ends
 * default-text mode.
 */
using System;
using UnityEngine;

public sealed class TimeDateLabel : MonoBehaviour
{
    public enum ShowMode
    {
        TIME,
        DATE,
        TIME_DATE,
        AGREGATION_TIME
    }

    [SerializeField] private string _defaultText;
    [SerializeField] private string _format;
    [SerializeField] private ShowMode _showMode;
    private UILabel _label;
    private DateTime _date;
    private bool _defaultTextSet;

    public void Awake()
    {
        _label = GetComponent<UILabel>();

        // A custom format from the inspector takes priority over the mode.
        if (!string.IsNullOrEmpty(_format))
        {
            return;
        }

        switch (_showMode)
        {
            case ShowMode.DATE:
                _format = "{0:d/M/yyyy}";
                break;              
             case ShowMode.TIME:
                _format = "{0:HH:mm:ss}";
                break;
            case ShowMode.AGREGATION_TIME:
                // Four fields: days, hours, minutes and seconds.
                _format = "{0:00}:{1:00}:{2:00}:{3:00}";
                break;
            case ShowMode.TIME_DATE:
                _format = "{0:d/M/yyyy HH:mm:ss}";
                break;
            default:
                break;
        }
    }

    public DateTime Value
    {
        get
        {
            return _date;
        }

        set
        {
            // While the date is shown, changes under one second are ignored. For example,
            // 12:00:00.4 after 12:00:00 does nothing. After SetDefaultText any value applies.
            if (!_defaultTextSet)
            {
                if (Mathf.Abs((float)(_date - value).TotalSeconds) < 1)
                {
                    return;
                }
            }

            _date = value;
            _defaultTextSet = false;
            UpdateView();
        }
    }

    private void UpdateView()
    {
        // Before Awake there is no label, so nothing is drawn. The value is still stored.
        if(_label == null)
        {
            return;
        }

        if(_defaultTextSet)
        {
            _label.text = _defaultText;
            return;
        }

        if (_showMode == ShowMode.AGREGATION_TIME)
        {
            // The date's ticks are read as a duration. For example, 1 day, 2 hours, 3 minutes and
            // 4 seconds gives "01:02:03:04".
            var timeSpan = new TimeSpan(_date.Ticks);
            _label.text = string.Format(_format, (int)timeSpan.TotalDays, timeSpan.Hours, timeSpan.Minutes, timeSpan.Seconds);
        }
        else
        {
            _label.text = string.Format(_format, _date);
        }
    }

    public void SetDefaultText()
    {
        // The default text stays until the next Value assignment.
        _defaultTextSet = true;
        UpdateView();
    }
}
