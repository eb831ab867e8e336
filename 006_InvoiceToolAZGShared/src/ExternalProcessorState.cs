/*
 * Declares seven processor states; None is zero and the default value.
 */
namespace PrisaRel;

public enum ExternalProcessorState
{
    None,
    Service,
    OtherProcess,
    Orphan,
    OtherInstance,
    Unknown,
    Restarting
}
