namespace MelroLia
{
    // Classification of a license with respect to its expiry.
    public enum LicenseExpiryHintKind
    {
        // No hint applicable.
        None,

        // Expiry is close ahead.
        Upcoming,

        // Expiry has passed recently; grace period is running.
        GracePeriod,
    }
}
