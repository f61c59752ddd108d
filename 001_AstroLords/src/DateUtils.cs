/*
 * Formats dates and millisecond timestamps as text and converts milliseconds into larger time
 * units. It also subtracts times without going below zero and builds localized countdown strings.
 */
using System;

using AstroLords.Domain;

public static class DateUtils
{

    public static string getDate(DateTime date)
    {
        // Day and month are written without leading zeros, and "/" is replaced by the current
        // culture's date separator.
        return string.Format("{0:d/M/yyyy}", date);
    }
    public static string getDateWithTime(DateTime date)
    {
        return string.Format("{0:d/M/yyyy HH:mm:ss}", date);
    }

    public static string getDateWithTime(long date)
    {
        return getDateWithTime(AppUtils.dateByTimestamp(date));
    }

    public static string ToDateTimeString(this long timestamp)
    {
        return getDateWithTime(timestamp);
    }

    public static double totalSecondsFromMilliseconds(long milliseconds)
    {
        // Milliseconds are turned into ticks at 10,000 per millisecond, so 1500 ms becomes
        // 15,000,000 ticks, which is 1.5 seconds.
        return new TimeSpan(milliseconds * TimeSpan.TicksPerMillisecond).TotalSeconds;
    }

    public static double totalDaysFromMilliseconds(long milliseconds)
    {
        return new TimeSpan(milliseconds * TimeSpan.TicksPerMillisecond).TotalDays;
    }

    public static double totalMillisecondsFromHours(double hours)
    {
        return TimeSpan.FromHours(hours).TotalMilliseconds;
    }

    public static double totalHoursFromMilliseconds(long milliseconds)
    {
        return new TimeSpan(milliseconds * TimeSpan.TicksPerMillisecond).TotalHours;
    }

    public static double totalMinutesFromMilliseconds(long milliseconds)
    {
        return new TimeSpan(milliseconds * TimeSpan.TicksPerMillisecond).TotalMinutes;
    }

    /// <summary>
    /// When the first value is smaller, the result is clamped to zero instead of going negative.
    /// </summary>
    public static TimeSpan Substract(TimeSpan timeSpan1, TimeSpan timeSpan2)
    {
        if (timeSpan1 < timeSpan2)
        {
            return new TimeSpan(0);
        }
        return timeSpan1.Subtract(timeSpan2);
    }
    public static TimeSpan Substract(DateTime date1, DateTime date2)
    {
        if (date1 < date2)
        {
            return new TimeSpan(0);
        }
        return date1.Subtract(date2);
    }

    /// <summary>
    /// One day or more uses the days format with an unpadded day count. For example, 1 day 2 h 3 m
    /// 4 s passes "1", "02", "03" and "04" to the format. Anything shorter uses the hours-only
    /// format.
    /// </summary>
    public static string GetLocalizedDaysWithTime(TimeSpan timeSpan)
    {
        if (timeSpan.Days >= 1)
        {
            return string.Format(AstroLordsLocalization.getValue("DAYS_HOURS_MINUTES_SECONDS_FORMAT"), timeSpan.Days.ToString(), timeSpan.Hours.ToString("00"), timeSpan.Minutes.ToString("00"), timeSpan.Seconds.ToString("00"));
        }
        return string.Format(AstroLordsLocalization.getValue("HOURS_MINUTES_SECONDS_FORMAT"), timeSpan.Hours.ToString("00"), timeSpan.Minutes.ToString("00"), timeSpan.Seconds.ToString("00"));
    }
}
