/*
 * Decides whether a scheduled error report is due. Reporting must be enabled, the scheduler must
 * find a run due since the marker's last run, and, when new entries are required, there must be
 * entries newer than the newest one the marker has recorded.
 */
using System;

namespace MelroLia
{
    public static class ErrorReportSchedule
    {
        // Decides whether the GUI scheduled timer should send a report this tick.
        public static ErrorReportScheduleAction Decide(OptionsErrorReport options, DateTime nowLocal, ErrorReportSendMarker marker, DateTime newestEntryUtc)
        {
            if (options == null || !options.SendReport)
                return ErrorReportScheduleAction.NotDue;

            if (!ReportScheduler.IsDue(options, nowLocal, marker?.ScheduledLastRunUtc ?? DateTime.MinValue))
                return ErrorReportScheduleAction.NotDue;

            if (options.OnlyIfNewEntries)
            {
                // A missing marker falls back to MinValue. An entry time equal to the recorded one
                // counts as not new, so only strictly newer entries allow a send.
                DateTime knownUtc = TimeHelper.ToUtc(marker?.ScheduledNewestEntryUtc ?? DateTime.MinValue);
                if (newestEntryUtc <= knownUtc)
                    return ErrorReportScheduleAction.SkipNoNewEntries;
            }

            return ErrorReportScheduleAction.Send;
        }

        // Advisory only: whether the CLI *could* send.
        public static bool HasNewEntriesForCli(ErrorReportSendMarker marker, DateTime newestEntryUtc)
        {
            // The CLI check reads its own marker field, separate from the scheduled gate.
            DateTime knownUtc = TimeHelper.ToUtc(marker?.CliNewestEntryUtc ?? DateTime.MinValue);
            return newestEntryUtc > knownUtc;
        }
    }
}
