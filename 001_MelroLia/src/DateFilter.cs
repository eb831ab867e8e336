namespace MelroLia
{
    /// <summary>
    /// Date condition of a filter: older/newer than a number of periods, equal (or not) to that age,
    /// or between two dates.
    /// </summary>
    public class DateFilter
    {
        public enum ComparisonOperators
        {
            None,
            NewerThan,
            OlderThan,
            Between,
            EqualTo,
            BeforeOrAfter
        }

        public enum Periods
        {
            Day,
            Days,
            Week,
            Weeks,
            Month,
            Months,
            Quarters,
            Year,
            Years
        }

        public ComparisonOperators Operator { get; set; }
        public int Value { get; set; } = 1;
        public Periods Period { get; set; } = Periods.Days;
        public DateTime DateFrom { get; set; } = DateTime.Today;
        public DateTime DateTo { get; set; } = DateTime.Today;

        /// <summary>
        /// Returns true if the given date fulfils this filter (always true for <see cref="ComparisonOperators.None"/>).
        /// </summary>
        public bool GetIsValidDate(DateTime date)
        {
            return GetIsValidDate(date, DateTime.Now);
        }

        internal bool GetIsValidDate(DateTime date, DateTime now)
        {
            switch (Operator)
            {
                case ComparisonOperators.NewerThan:
                    return date > GetLimit(now);
                case ComparisonOperators.OlderThan:
                    return date < GetLimit(now);
                case ComparisonOperators.Between:
                    DateTime from = DateFrom <= DateTo ? DateFrom : DateTo;
                    DateTime to = DateFrom <= DateTo ? DateTo : DateFrom;
                    return date.Date >= from.Date && date.Date <= to.Date;
                case ComparisonOperators.EqualTo:
                    return GetElapsedPeriods(date, now) == Value;
                case ComparisonOperators.BeforeOrAfter:
                    return GetElapsedPeriods(date, now) != Value;
                default:
                    return true;
            }
        }

        /// <summary>The moment that lies <see cref="Value"/> periods before now.</summary>
        private DateTime GetLimit(DateTime now)
        {
            switch (Period)
            {
                case Periods.Week:
                case Periods.Weeks: return now.AddDays(-7 * Value);
                case Periods.Month:
                case Periods.Months: return now.AddMonths(-Value);
                case Periods.Quarters: return now.AddMonths(-3 * Value);
                case Periods.Year:
                case Periods.Years: return now.AddYears(-Value);
                default: return now.AddDays(-Value);
            }
        }

        /// <summary>Number of whole periods between the date and now.</summary>
        private int GetElapsedPeriods(DateTime date, DateTime now)
        {
            int days = (now.Date - date.Date).Days;
            int months = (now.Year - date.Year) * 12 + now.Month - date.Month - (now.Day < date.Day ? 1 : 0);
            switch (Period)
            {
                case Periods.Week:
                case Periods.Weeks: return days / 7;
                case Periods.Month:
                case Periods.Months: return months;
                case Periods.Quarters: return months / 3;
                case Periods.Year:
                case Periods.Years: return months / 12;
                default: return days;
            }
        }
    }
}
