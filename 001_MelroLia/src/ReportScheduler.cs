using System;

namespace MelroLia;

/// <summary>
/// Date math for the report intervals.
/// </summary>
public static class ReportScheduler
{
  /// <summary>
  /// The last time the scheduled trigger of this report happened,
  /// e.g. Daily at 06:00 -> today 06:00 (or yesterday 06:00 if it's not due yet),
  /// Weekly -> back to the configured weekday,
  /// Monthly -> back to the configured day of month, clamped if the month is shorter.
  /// </summary>
  public static DateTime GetMostRecentTrigger(OptionsReport report, DateTime now) =>
    GetMostRecentTrigger(report.Interval, report.IntervalDayOfWeek, report.IntervalDayOfMonth,
      report.IntervalTime.TimeOfDay, now);

  public static DateTime GetMostRecentTrigger(OptionsReport.Intervals interval, DayOfWeek dayOfWeek,
    int dayOfMonth, TimeSpan t, DateTime now)
  {
    switch (interval)
    {
      case OptionsReport.Intervals.Day:
      {
        var due = now.Date + t;
        return due > now ? due.AddDays(-1) : due;
      }

      case OptionsReport.Intervals.Week:
      {
        // Adding 7 keeps the dividend non-negative, since C# % keeps the sign. Example: now
        // Tuesday (2), target Friday (5) gives (2-5+7)%7 = 4 days back.
        var shift = (((int)now.DayOfWeek - (int)dayOfWeek) + 7) % 7;
        var due = now.Date.AddDays(-shift) + t;
        return due > now ? due.AddDays(-7) : due;
      }

      case OptionsReport.Intervals.Month:
      {
        var due = MonthlyTrigger(now.Year, now.Month, dayOfMonth, t);
        if (due > now)
        {
          // The clamp is redone for the previous month, so day 31 falls back to February 28 or 29.
          var prev = now.AddMonths(-1);
          due = MonthlyTrigger(prev.Year, prev.Month, dayOfMonth, t);
        }

        return due;
      }

      default:
        // Nothing is earlier than MinValue, so IsDue stays false for an unknown interval.
        return DateTime.MinValue;
    }
  }

  private static DateTime MonthlyTrigger(int year, int month, int dayOfMonth, TimeSpan t)
  {
    // Out-of-range days are clamped: 31 in April becomes 30, and 0 or negatives become 1.
    var day = Math.Min(Math.Max(1, dayOfMonth), DateTime.DaysInMonth(year, month));
    return new DateTime(year, month, day) + t;
  }

  public static bool IsDue(OptionsReport report, DateTime now, DateTime lastSent) =>
    lastSent.ToLocal() < GetMostRecentTrigger(report, now);

  public static bool IsDue(OptionsErrorReport errorReport, DateTime now, DateTime lastRun) =>
    lastRun.ToLocal() <
    GetMostRecentTrigger(errorReport.Interval, errorReport.IntervalDayOfWeek, errorReport.IntervalDayOfMonth,
      errorReport.IntervalTime.TimeOfDay, now);
}
