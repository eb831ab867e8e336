/*
 * Reasons validation was skipped; None, the zero default, means no reason.
 */
namespace MelroLia
{
    public enum ValidationNotCheckedReason
    {
        None,
        Disabled,
        NoXml,
        UnsupportedFormat,
        Zugferd10,
        Timeout,
        EngineError,
        RuleSetMissing,
    }
}
