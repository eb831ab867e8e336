/*
 * Holds the report settings for sending, storing, the schedule interval and the reporting period,
 * and turns the chosen Period into a concrete date range. GetStartDate and GetEndDate both switch
 * on Period, and LastXDays also reads PeriodDays. Pass the same currentDate to both methods to get
 * one matching window.
 */
#nullable disable

namespace MelroLia
{
  /// <summary>
  /// All variables that are exposed by the Report options tab
  /// </summary>
  public class OptionsReport
    {
        public bool SendReport { get; set; }

        public string Recipients { get; set; } = string.Empty;

        public bool StoreReport { get; set; }

        public string StorageDirectory { get; set; } = string.Empty;

        public Intervals Interval { get; set; } = Intervals.Week;

        public DayOfWeek IntervalDayOfWeek { get; set; } = DayOfWeek.Monday;

        public int IntervalDayOfMonth { get; set; } = 1;

        public DateTime IntervalTime { get; set; } = new DateTime(2000, 1, 1, 8, 0, 0);

        public Periods Period { get; set; } = Periods.LastXDays;

        public int PeriodDays { get; set; } = 7;

        public DateTime GetStartDate(DateTime currentDate)
        {
            DateTime result = DateTime.MinValue;

            switch (Period)
            {
                case Periods.Today:
                    result = currentDate;
                    break;
                case Periods.PreviousDay:
                    result = currentDate.AddDays(-1);
                    break;
                case Periods.PreviousWeek:
                    result = currentDate;
                    // Steps back to the Monday of currentDate's week, with no steps if it is
                    // already Monday; subtracting 7 then gives the previous week's Monday, e.g. a
                    // Wednesday goes back 2 days, then 7 more.
                    while (result.DayOfWeek != DayOfWeek.Monday)
                        result = result.AddDays(-1);
                    result = result.AddDays(-7);
                    break;
                case Periods.PreviousMonth:
                    // AddMonths(-1) also rolls a January date back into December of the previous
                    // year.
                    result = new DateTime(currentDate.AddMonths(-1).Year, currentDate.AddMonths(-1).Month, 1);
                    break;
                case Periods.LastXDays:
                    // With the default PeriodDays of 7 and a midnight currentDate, the window
                    // covers 8 calendar days, counting today.
                    result = currentDate.AddDays(-PeriodDays);
                    break;
                case Periods.FirstOfMonthUntilNow:
                    result = new DateTime(currentDate.Year, currentDate.Month, 1);
                    break;
            }
            return result;
        }

        public DateTime GetEndDate(DateTime currentDate)
        {
            DateTime result = DateTime.MaxValue;

            switch (Period)
            {
                case Periods.Today:
                    result = currentDate;
                    break;
                case Periods.PreviousDay:
                    result = currentDate.AddDays(-1);
                    break;
                case Periods.PreviousWeek:
                    result = currentDate;
                    while (result.DayOfWeek != DayOfWeek.Monday)
                        result = result.AddDays(-1);
                    // The day before this week's Monday is the Sunday that closes the previous
                    // week, matching the start from GetStartDate.
                    result = result.AddDays(-1);
                    break;
                case Periods.PreviousMonth:
                    // Last day of the previous month, e.g. a March currentDate gives February 28,
                    // or 29 in a leap year.
                    result = new DateTime(currentDate.AddMonths(-1).Year, currentDate.AddMonths(-1).Month, DateTime.DaysInMonth(currentDate.AddMonths(-1).Year, currentDate.AddMonths(-1).Month));
                    break;
                case Periods.LastXDays:
                    result = currentDate;
                    break;
                case Periods.FirstOfMonthUntilNow:
                    result = currentDate;
                    break;
            }

            // A midnight value becomes 23:59:59.999 of the same day, so the range includes the
            // whole end day.
            result = result.AddDays(1).AddMilliseconds(-1);

            return result;
        }

        #region Helpers
        public enum Intervals
        {
            Day,
            Week,
            Month
        }

        public enum Periods
        {
            Today,
            PreviousDay,
            PreviousWeek,
            PreviousMonth,
            LastXDays,
            FirstOfMonthUntilNow
        } 
        #endregion

    }
}
