using System;

namespace MelroLia
{
    // Durable shared coordination marker for the personal error report.
    // Stored as UTC DateTimes; these only gate sending, they never change report
    // content, so they are kept out of Options.
    public class ErrorReportSendMarker
    {
        public const string cFileName = "ErrorReportSendMarker.json";

        // GUI scheduled-run gate (has the user been notified yet?)
        public DateTime ScheduledNewestEntryUtc { get; set; } = DateTime.MinValue;
        public DateTime ScheduledLastSentUtc { get; set; } = DateTime.MinValue;
        public DateTime ScheduledLastRunUtc { get; set; } = DateTime.MinValue;    // last attempt

        // CLI advisory gate
        public DateTime CliNewestEntryUtc { get; set; } = DateTime.MinValue;
        public DateTime CliLastSentUtc { get; set; } = DateTime.MinValue;

        /// <summary>
        /// A null load result falls back to a fresh marker with every gate at MinValue, so every
        /// entry then counts as new.
        /// </summary>
        public static ErrorReportSendMarker Load()
        {
            new Serializer(AppData.GetAppDataPath(cFileName)).Load<ErrorReportSendMarker>(out var loaded);
            return loaded ?? new ErrorReportSendMarker();
        }

        public void Save()
        {
            // The TrySave result is discarded, so callers are never told when a save fails.
            new Serializer(AppData.GetAppDataPath(cFileName)).TrySave(this, out _);
        }
    }
}
