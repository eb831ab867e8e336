/*
 * Eight named choices, numbered 0 to 7; an unset value reads as Target.
 */
namespace PrisaRel;

public enum TaskPreviewKind
{
    Target,
    Unchanged,
    Email,
    Draft,
    DraftNotConfigured,
    Error,
    Skipped,
    Letter
}
