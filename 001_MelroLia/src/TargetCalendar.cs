using System;

namespace MelroLia;

/// <summary>
/// Banking-day calendar used to compute the FDB extractor's effective cut-off. The actual
/// alignment logic lives in the Python extractor; this mirrors it so the GUI hint matches.
/// Weekends plus Neujahr, Tag der Arbeit, Karfreitag, Ostermontag and both Christmas days.
///
/// Easter Sunday per the Meeus/Jones/Butcher algorithm, valid for the Gregorian era in general.
/// </summary>
public static class TargetCalendar
{
    public static bool IsBusinessDay(DateTime date)
    {
        DateTime d = date.Date;
        if (d.DayOfWeek == DayOfWeek.Saturday || d.DayOfWeek == DayOfWeek.Sunday) return false;
        if (d.Month == 1 && d.Day == 1)  return false;                          // Neujahr
        if (d.Month == 5 && d.Day == 1)  return false;                          // Tag der Arbeit
        if (d.Month == 12 && (d.Day == 25 || d.Day == 26)) return false;         // Weihnachten
        DateTime easter = GetEasterSunday(d.Year);
        // Karfreitag is two days before Easter Sunday and Ostermontag the day after.
        if (d == easter.AddDays(-2) || d == easter.AddDays(1)) return false;     // Karfreitag / Ostermontag
        return true;
    }

    public static DateTime PreviousOrSame(DateTime date)
    {
        DateTime d = date.Date;
        while (!IsBusinessDay(d)) d = d.AddDays(-1);
        return d;
    }

    public static DateTime NextOrSame(DateTime date)
    {
        DateTime d = date.Date;
        while (!IsBusinessDay(d)) d = d.AddDays(1);
        return d;
    }

    /// <summary>
    /// Always returns a date strictly after the input's date.
    /// </summary>
    public static DateTime NextAfter(DateTime date) => NextOrSame(date.Date.AddDays(1));

    /// <summary>date minus N consecutive business days; intermediate dates normalised down.</summary>
    public static DateTime SubtractBusinessDays(DateTime date, int days)
    {
        DateTime d = PreviousOrSame(date);
        // Each step goes back one day, then down past weekends and holidays; zero or negative days
        // just normalises the date. Example: the Tuesday after Easter minus 1 gives the Thursday
        // before Karfreitag.
        for (int i = 0; i < days; i++) d = PreviousOrSame(d.AddDays(-1));
        return d;
    }

    public static DateTime GetEasterSunday(int year)
    {
        int a = year % 19;
        int b = year / 100;
        int c = year % 100;
        int d = b / 4;
        int e = b % 4;
        int f = (b + 8) / 25;
        int g = (b - f + 1) / 3;
        int h = (19 * a + b - d - g + 15) % 30;
        int k = c / 4;
        int l = c % 4;
        int m = (32 + 2 * e + 2 * k - h - l) % 7;
        int n = (a + 11 * h + 22 * m) / 451;
        int month = (h + m - 7 * n + 114) / 31;
        int day   = ((h + m - 7 * n + 114) % 31) + 1;
        // Example: for 2024, h = 4 and m = 5 give 123, so month 3 and day 31.
        return new DateTime(year, month, day);
    }
}
