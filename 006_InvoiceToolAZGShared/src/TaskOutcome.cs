/*
 * Declares five task outcomes; Success is zero and therefore the default.
 */
namespace PrisaRel;

public enum TaskOutcome
{
    Success,
    Draft,
    Error,
    Skipped,
    NotOverwritten
}
