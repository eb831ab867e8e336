/*
 * Holds settings for a scheduled error report, with sending off by default. It reuses the interval
 * enumeration from OptionsReport and defaults to weekly on Monday at 08:00.
 */
using System;

namespace MelroLia;

public class OptionsErrorReport
{
    private bool _sendReport;
    private OptionsReport.Intervals _interval = OptionsReport.Intervals.Week;
    private DayOfWeek _intervalDayOfWeek = DayOfWeek.Monday;
    /// <summary>
    /// Defaults to the first day; the setter does not check the value against month lengths.
    /// </summary>
    private int _intervalDayOfMonth = 1;
    /// <summary>
    /// The default carries 08:00 as its time of day, with a fixed date part.
    /// </summary>
    private DateTime _intervalTime = new(2000, 1, 1, 8, 0, 0);
    /// <summary>
    /// Recipients are kept as one string that starts empty; nothing here parses its format.
    /// </summary>
    private string _recipients = string.Empty;
    private bool _onlyIfNewEntries = true;

    public OptionsErrorReport()
    {
    }
    
    public bool SendReport
    {
        get => _sendReport;
        set => _sendReport = value;
    }

    public OptionsReport.Intervals Interval
    {
        get => _interval;
        set => _interval = value;
    }

    public DayOfWeek IntervalDayOfWeek
    {
        get => _intervalDayOfWeek;
        set => _intervalDayOfWeek = value;
    }

    public int IntervalDayOfMonth
    {
        get => _intervalDayOfMonth;
        set => _intervalDayOfMonth = value;
    }

    public DateTime IntervalTime
    {
        get => _intervalTime;
        set => _intervalTime = value;
    }

    public string Recipients
    {
        get => _recipients;
        set => _recipients = value;
    }

    public bool OnlyIfNewEntries
    {
        get => _onlyIfNewEntries;
        set => _onlyIfNewEntries = value;
    }
}
