/*
 * Static helpers that turn license data into what the UI and log show. GetShownExpiration produces
 * the date that GetExpiryHint classifies, and IsPurchased produces the purchasedLicense flag used
 * by GetExpiryHint and ShouldShowOrderButton.
 */
using System;
using System.Globalization;
using Decryption.Version4;

namespace MelroLia;

public static class LicenseDisplay
{
    public const int ExpiryWarningDays = 30;
    public const int GraceDays = 21;

    /// <summary>
    /// The shown date lies GraceDays before maxDate with the time dropped. For example, a maxDate
    /// on the 31st gives the 10th of the same month.
    /// </summary>
    public static DateTime GetShownExpiration(DateTime maxDate) => maxDate.AddDays(-GraceDays).Date;

    /// <summary>
    /// Returns None when the license is unpurchased, lifetime, or has a default date. Days are
    /// counted from dates only, so the time of day has no effect. A negative count gives
    /// GracePeriod, and 0 to 30 gives Upcoming, so 30 warns while 31 does not.
    /// </summary>
    public static LicenseExpiryHint GetExpiryHint(bool purchasedLicense, bool lifetime, DateTime shownExpiration, DateTime today)
    {
        if (!purchasedLicense || lifetime || shownExpiration == default)
        {
            return new LicenseExpiryHint { Kind = LicenseExpiryHintKind.None };
        }

        var daysLeft = (shownExpiration.Date - today.Date).Days;
        if (daysLeft < 0)
        {
            return new LicenseExpiryHint { Kind = LicenseExpiryHintKind.GracePeriod, DaysLeft = daysLeft, ExpirationDate = shownExpiration.Date };
        }

        if (daysLeft <= ExpiryWarningDays)
        {
            return new LicenseExpiryHint { Kind = LicenseExpiryHintKind.Upcoming, DaysLeft = daysLeft, ExpirationDate = shownExpiration.Date };
        }

        return new LicenseExpiryHint { Kind = LicenseExpiryHintKind.None };
    }

    public static bool ShouldShowOrderButton(bool purchasedLicense) => !purchasedLicense;

    /// <summary>
    /// A valid license with a null type still counts as purchased, because null is not Evaluation.
    /// </summary>
    public static bool IsPurchased(bool valid, PIDType? licenseType) => valid && licenseType != PIDType.Evaluation;

    public static string GetOrderUrl(bool german) => german
        ? (string)(dje_zT4FDWNJ2LGM6Y7KLQ3JSGDZ9W3XUN9667S_ejd.dje_zUDCQ73NU_ejd(1760361937))
        : (string)(dje_zT4FDWNJ2LGM6Y7KLQ3JSGDZ9W3XUN9667S_ejd.dje_zUDCQ73NU_ejd(1760361844));

    /// <summary>
    /// The date part is added only when date is not MinValue, and the status part only when the
    /// code is nonzero. Both are formatted invariantly.
    /// </summary>
    public static string GetRejectLogText(LicenseRejectReason reason, DateTime date, int serverStatusCode)
    {
        var text = (string)(dje_zT4FDWNJ2LGM6Y7KLQ3JSGDZ9W3XUN9667S_ejd.dje_zUDCQ73NU_ejd(1760361521) + reason);
        if (date != DateTime.MinValue)
        {
            text += (string)(dje_zT4FDWNJ2LGM6Y7KLQ3JSGDZ9W3XUN9667S_ejd.dje_zUDCQ73NU_ejd(1760345840) + date.ToString((string)(dje_zT4FDWNJ2LGM6Y7KLQ3JSGDZ9W3XUN9667S_ejd.dje_zUDCQ73NU_ejd(1760333232)), CultureInfo.InvariantCulture) + dje_zT4FDWNJ2LGM6Y7KLQ3JSGDZ9W3XUN9667S_ejd.dje_zUDCQ73NU_ejd(1760345849));
        }

        if (serverStatusCode != 0)
        {
            text += (string)(dje_zT4FDWNJ2LGM6Y7KLQ3JSGDZ9W3XUN9667S_ejd.dje_zUDCQ73NU_ejd(1760361563) + serverStatusCode.ToString(CultureInfo.InvariantCulture));
        }

        return text;
    }
}

/// <summary>
/// DaysLeft and ExpirationDate stay at their defaults when Kind is None.
/// </summary>
public sealed class LicenseExpiryHint
{
    public LicenseExpiryHintKind Kind { get; init; }
    public int DaysLeft { get; init; }
    public DateTime ExpirationDate { get; init; }
}
