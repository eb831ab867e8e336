/*
 * Four named choices; None is 0, so an unset value means None.
 */
namespace PrisaRel;

public enum LicenseExpiryHintKind
{
    None,
    Upcoming,
    GracePeriod,
    Expired
}
