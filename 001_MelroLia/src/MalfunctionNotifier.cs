using System;
using System.Diagnostics;

namespace MelroLia
{
    /// <summary>
    /// Emits the fallback notification for a processing malfunction via the Windows event log.
    /// </summary>
    public static class MalfunctionNotifier
    {
        private const string EventLogSource = "ELRENEX Symbiose";

        /// <summary>
        /// Builds the standard stillstand notice text.
        /// </summary>
        public static string GetStillstandMessage(DateTime sinceLocal)
        {
            // sinceLocal fills the template placeholder as given, so callers must convert UTC to
            // local time first.
            return string.Format(SharedGlobalStrings.StillstandMessage(), sinceLocal);
        }

        /// <summary>
        /// Writes the malfunction notice to the Windows event log as a warning. Swallowed
        /// on failure so a missing registered source or permission problem never blocks the caller.
        /// </summary>
        public static void WriteToEventLog(string message)
        {
            // The event log API exists only on Windows. Elsewhere nothing is written and nothing
            // is logged.
            if (!OperatingSystem.IsWindows())
            {
                return;
            }

            try
            {
                // Writing under a source that is not registered can throw, and the catch below
                // handles that.
                using (EventLog eventLog = new EventLog(EventLogSource) { Source = EventLogSource })
                {
                    eventLog.WriteEntry(AppData.AppNamePlusVersion + " - " + message, EventLogEntryType.Warning);
                }
            }
            catch (Exception ex)
            {
                // Failures go to the application error log instead of reaching the caller.
                ErrorLog.Instance.Add(new ErrorLogItem(ex, "MalfunctionNotifier.WriteToEventLog"));
            }
        }
    }
}
