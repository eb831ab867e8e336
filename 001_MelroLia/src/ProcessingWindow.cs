/*
 * Allows any time when no limit is set; otherwise the weekday must be listed and the time of day
 * must fall in the configured range.
 */
namespace MelroLia;

public static class ProcessingWindow
{
    public static bool IsWithinProcessingWindow(OptionsProcessing options, DateTime now)
    {
        if (options == null || !options.LimitProcessingWindow)
        {
            return true;
        }

        if (options.ProcessWeekdays == null || !options.ProcessWeekdays.Contains(now.DayOfWeek))
        {
            return false;
        }

        // Only the time of day from now is kept. ProcessTo is exclusive, so with 08:00 to 17:00,
        // 17:00 itself is outside the window.
        DateTime compareTime = OptionsProcessing.cDateForLimitProcessingWindow + now.TimeOfDay;
        return compareTime >= options.ProcessFrom && compareTime < options.ProcessTo;
    }
}
