/*
 * Turns a LicenseRejectReason into localized user text. GetFailureText gives the long message for
 * a dialog, and GetShortReasonText gives a brief suffix for a status line. AppendShortReason joins
 * a status line and that suffix. GetNeedsManualDownloadPage tells the caller whether the manual
 * download page applies. Only the Revalidation and ServerDown texts use the date, which is
 * inserted into their format strings.
 */
using System;
using Decryption.Version4;

namespace AutomaticZugferdGenerator.Services;

public static class RegistrationMessages
{
    public static bool GetNeedsManualDownloadPage(LicenseRejectReason reason)
    {
        // Only None and ExpiredRelease return true. Every other reason returns false.
        return reason == LicenseRejectReason.None ||
               reason == LicenseRejectReason.ExpiredRelease;
    }

    public static string GetFailureText(LicenseRejectReason reason, DateTime date)
    {
        // DateTime.MinValue means no date, so the placeholder becomes empty rather than showing
        // the minimum date. Other dates use the short date pattern of the current UI culture.
        var dateText = date == DateTime.MinValue ? string.Empty : date.ToString("d", System.Globalization.CultureInfo.CurrentUICulture);
        return reason switch
        {
            LicenseRejectReason.MachineMismatch => Localization.UIStrings.Get("Register.mismatch.machine"),
            LicenseRejectReason.ExpiredRelease => Localization.UIStrings.Get("Register.expired.body"),
            LicenseRejectReason.WrongApplication => Localization.UIStrings.Get("Register.mismatch.wrongApp"),
            LicenseRejectReason.VersionNotCovered => Localization.UIStrings.Get("Register.mismatch.version"),
            LicenseRejectReason.Revalidation => string.Format(Localization.UIStrings.Get("App.Error.LicenceRevalidationFailed"), dateText),
            LicenseRejectReason.ServerDown => string.Format(Localization.UIStrings.Get("App.Error.LicenceServerDown"), dateText),
            LicenseRejectReason.NoEntitlement => Localization.UIStrings.Get("Register.expired.noEntitlement"),
            _ => Localization.UIStrings.Get("Register.failed.body")
        };
    }

    public static string GetShortReasonText(LicenseRejectReason reason, DateTime date)
    {
        // The date is formatted the same way as in GetFailureText, with MinValue again giving an
        // empty string.
        var dateText = date == DateTime.MinValue
            ? string.Empty
            : date.ToString("d", System.Globalization.CultureInfo.CurrentUICulture);
        return reason switch
        {
            LicenseRejectReason.MachineMismatch => Localization.UIStrings.Get("Register.short.machine"),
            LicenseRejectReason.ExpiredRelease => Localization.UIStrings.Get("Register.short.expired"),
            LicenseRejectReason.WrongApplication => Localization.UIStrings.Get("Register.short.wrongApp"),
            LicenseRejectReason.VersionNotCovered => Localization.UIStrings.Get("Register.short.version"),
            LicenseRejectReason.Revalidation => string.Format(Localization.UIStrings.Get("Register.short.expiredOn"), dateText),
            LicenseRejectReason.ServerDown => string.Format(Localization.UIStrings.Get("Register.short.valid"), dateText),
            LicenseRejectReason.NoEntitlement => Localization.UIStrings.Get("Register.short.noEntitlement"),
            _ => string.Empty
        };
    }

    public static string AppendShortReason(string status, LicenseRejectReason reason, DateTime date)
    {
        if (reason == LicenseRejectReason.None)
            return status;
        var short1 = GetShortReasonText(reason, date);
        // A separating space is added only when there is text to append. Status "Licensed" with
        // MachineMismatch becomes "Licensed " plus the machine text, and an unmapped reason leaves
        // "Licensed" unchanged.
        return short1.Length == 0 ? status : status + " " + short1;
    }
}
