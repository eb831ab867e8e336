/*
 * Three possible outcomes when deciding whether a scheduled error report goes out.
 */
namespace MelroLia
{
    public enum ErrorReportScheduleAction
    {
        NotDue,
        SkipNoNewEntries,
        Send,
    }
}
