/*
 * Declares six destinations numbered in order; Locked is zero and Output five.
 */
namespace PrisaRel;

public enum PreviewDestination
{
    Locked,
    FilterMismatch,
    Rejected,
    Duplicate,
    Review,
    Output
}
