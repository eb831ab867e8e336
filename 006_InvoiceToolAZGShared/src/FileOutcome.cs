/*
 * Nine named results, numbered 0 to 8; an unset value reads as Delivered.
 */
namespace PrisaRel;

public enum FileOutcome
{
    Delivered,
    Review,
    Rejected,
    Filtered,
    Error,
    Skipped,
    Sent,
    Failed,
    Exported
}
