/*
 * Declares six notification kinds, numbered zero to five in order.
 */
namespace PrisaRel;

public enum NotificationKind
{
    Rejected,
    Review,
    TaskFailed,
    NoMatch,
    Error,
    Inactive
}
