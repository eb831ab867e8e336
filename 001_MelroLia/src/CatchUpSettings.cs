/*
 * Holds user settings for catching up invoices: chosen profiles, an optional date window, a
 * notification flag and the period preset. Load reads them through Serializer from the app-data
 * file and falls back to defaults, and Save writes them back. GetIsValidDate applies the window to
 * an invoice.
 */
using System;
using System.Collections.Generic;

namespace MelroLia;

/// <summary>
/// User level settings, stored in AppData
/// </summary>
public class CatchUpSettings
{
    /// <summary>
    /// Load and Save both resolve this name through AppData.GetAppDataPath, so they read and write
    /// the same file.
    /// </summary>
    public const string cFileName = "CatchUpSettings.json";

    /// <summary>
    /// Has no initializer, so a default instance leaves this null.
    /// </summary>
    public List<int> ProfileIDs { get; set; }
    public bool LimitPeriod { get; set; }
    public DateTypes DateType { get; set; }
    public DateTime DateFrom { get; set; }
    public DateTime DateTo { get; set; }
    public bool SendNotifications { get; set; }

    /// <summary>
    /// Aktuell gewählter Zeitraum-Präset — wird persistiert, damit beim nächsten
    /// Öffnen der Abhol-Maske derselbe Filter erscheint. Bei
    /// <see cref="CatchUpPeriodPreset.Custom"/> gelten <see cref="DateFrom"/>/<see cref="DateTo"/>.
    /// </summary>
    public CatchUpPeriodPreset PeriodPreset { get; set; }

    /// <summary>
    /// Liefert die UI-Beschriftung für einen DateType.
    /// </summary>
    public static string GetDateTypeName(DateTypes dateType) => dateType switch
    {
        DateTypes.InvoiceDate => SharedGlobalStrings.Dat_InvoiceDate,
        DateTypes.DueDate => SharedGlobalStrings.Dat_DueDate,
        _ => string.Empty
    };

    public bool GetIsValidDate(InvoiceFileInfo invoiceFileInfo)
    {
        // With no period limit, or no invoice info, every invoice passes.
        if (!LimitPeriod || invoiceFileInfo == null)
            return true;

        DateTime valueDate = DateType == DateTypes.DueDate ? invoiceFileInfo.InvoiceDueDate : invoiceFileInfo.InvoiceDate;
        // Swapped bounds are normalized: From 31 Mar and To 1 Mar still give the range 1–31 Mar,
        // with both ends inclusive.
        DateTime startDateRange = DateFrom <= DateTo ? DateFrom : DateTo;
        DateTime endDateRange = DateTo >= DateFrom ? DateTo : DateFrom;

        return valueDate >= startDateRange && valueDate <= endDateRange;
    }

    public static CatchUpSettings Load()
    {
        // The Load result flag is discarded, and a null result falls back to a fresh default
        // instance.
        _ = new Serializer(AppData.GetAppDataPath(cFileName)).Load<CatchUpSettings>(out CatchUpSettings settings);

        return settings ?? new CatchUpSettings();
    }

    public void Save()
    {
        // A failed save does not throw; only an error-log entry records it.
        if (!new Serializer(AppData.GetAppDataPath(cFileName)).TrySave(this, out string errorMessage))
            ErrorLog.Instance.Add(new ErrorLogItem(new Exception(errorMessage), string.Empty));
    }

    public enum DateTypes
    {
        InvoiceDate,
        DueDate
    }
}
