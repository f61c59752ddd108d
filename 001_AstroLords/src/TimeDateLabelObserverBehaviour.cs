/*
 * Observes DateTime data and writes it to a UILabel using a format chosen by mode, unless a format
 * was set. The aggregation mode shows the date's ticks as a duration in hours, minutes and
 * seconds.
 */
using System;
using UnityEngine;

public sealed class TimeDateLabelObserverBehaviour : BaseDataTypeObserverBehaviour<DateTime>
{
    public enum ShowMode
    {
        TIME,
        DATE,
        TIME_DATE,
        AGREGATION_TIME
    }

    [SerializeField] private string _format;
    [SerializeField] private ShowMode _showMode;
    private UILabel _label;

    public override void Init()
    {
        base.Init();
        _label = GetComponent<UILabel>();

        // A format from the inspector takes priority over the mode.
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
                // Unlike the date modes, this has three fields, and the first counts total hours.
                _format = "{0:00}:{1:00}:{2:00}";
                break;
            case ShowMode.TIME_DATE:
                _format = "{0:d/M/yyyy HH:mm:ss}";
                break;
            default:
                break;
        }
    }

    protected override void DataHasChanged(string key, DateTime data)
    {
        base.DataHasChanged(key, data);

        if (_showMode == ShowMode.AGREGATION_TIME)
        {
            var timeSpan = new TimeSpan(data.Ticks);
            // Whole hours are not wrapped into days. For example, ticks worth 26 hours, 3 minutes
            // and 4 seconds give "26:03:04".
            _label.text = string.Format(_format, (int)timeSpan.TotalHours, timeSpan.Minutes, timeSpan.Seconds);
        }
        else
        {
            _label.text = string.Format(_format, data);
        }
    }
}
