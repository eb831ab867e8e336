using Decryption.Version4;

namespace PrisaRel;

public static class LicenseDisplay
{
    public const int ExpiryWarningDays = 30;
    public const int GraceDays = 21;
    public const int DemoMaxProfiles = 2;

    /// <summary>
    /// Shown date is maxDate minus the grace days with the time dropped, so a maxDate 21 days after
    /// some day at 15:00 shows that day at midnight.
    /// </summary>
    public static DateTime GetShownExpiration(DateTime maxDate) => maxDate.AddDays(-GraceDays).Date;

    /// <summary>
    /// Drives the banner/red-indicator logic.
    /// Lifetime licenses and demo mode never warn.
    /// </summary>
    public static LicenseExpiryHint GetExpiryHint(bool purchasedLicense, bool lifetime, DateTime shownExpiration, DateTime today)
    {
        // A default expiration date counts as "no date known" and gives no hint, like demo and
        // lifetime licenses.
        if (!purchasedLicense || lifetime || shownExpiration == default) return new LicenseExpiryHint { Kind = LicenseExpiryHintKind.None };

        // Whole calendar days, times ignored. Shown date 30 days away gives Upcoming, 31 gives
        // None, and yesterday gives GracePeriod with DaysLeft -1.
        int daysLeft = (shownExpiration.Date - today.Date).Days;
        if (daysLeft < 0) return new LicenseExpiryHint { Kind = LicenseExpiryHintKind.GracePeriod, DaysLeft = daysLeft, ExpirationDate = shownExpiration.Date };
        if (daysLeft <= ExpiryWarningDays) return new LicenseExpiryHint { Kind = LicenseExpiryHintKind.Upcoming, DaysLeft = daysLeft, ExpirationDate = shownExpiration.Date };
        return new LicenseExpiryHint { Kind = LicenseExpiryHintKind.None };
    }

    /// <summary>
    /// The Order button disappears once a paid license exists.
    /// </summary>
    public static bool ShouldShowOrderButton(bool purchasedLicense) => !purchasedLicense;

    /// <summary>
    /// A valid demo license (<see cref="PIDType.Demo"/>) does not count as purchased.
    /// </summary>
    public static bool IsPurchased(bool valid, PIDType? licenseType) => valid && licenseType != PIDType.Demo;

    /// <summary>
    /// Demo installations are capped at <see cref="DemoMaxProfiles"/>.
    /// </summary>
    public static bool CanAddProfiles(bool purchasedLicense, int currentCount, int added = 1) =>
        purchasedLicense || added <= 0 || currentCount + added <= DemoMaxProfiles;

    public static string GetOrderUrl(bool german) =>
        german ? "https://www.beldanex.de/index.php/customer/product/bestellformular-invoice-expert/" : "https://www.beldanex.com/ordering-form/";

    /// <summary>
    /// Human-readable line for the system log view.
    /// </summary>
    public static string GetRejectLogText(LicenseRejectReason reason, DateTime date, int serverStatusCode)
    {
        var text = "License rejected: " + reason;
        // DateTime.MinValue means "no date" and leaves the date part out.
        if (date != DateTime.MinValue) text += " — " + date.ToString("yyyy-MM-dd", System.Globalization.CultureInfo.InvariantCulture) + " (Windows clock UTC)";
        if (serverStatusCode != 0) text += " — ServerStatus " + serverStatusCode.ToString(System.Globalization.CultureInfo.InvariantCulture);
        return text;
    }
}

public sealed class LicenseExpiryHint
{
    public LicenseExpiryHintKind Kind { get; init; }
    public int DaysLeft { get; init; }
    public DateTime ExpirationDate { get; init; }
}
