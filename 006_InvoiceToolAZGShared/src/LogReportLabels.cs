/*
 * Holds the captions of a log report, each fetched from LocalizationService.Text when an instance
 * is built and open to replacement afterwards through its setter. OutcomeText is a delegate rather
 * than a string, so a caller can swap the whole mapping from FileOutcome to caption, and the
 * default looks up its text on every call.
 */
using System;
using MelroLia.Localization;

namespace PrisaRel;

/// <summary>
/// Texts of the log report.
/// </summary>
public sealed class LogReportLabels
{
    /// <summary>
    /// The outcome as words.
    /// </summary>
    public Func<FileOutcome, String> OutcomeText
    {
        // The discard arm gives a fallback caption for any FileOutcome value not listed, including
        // a cast integer outside the enum, so the delegate never throws for an unknown outcome.
        get;
        set;
    }
        = outcome => outcome switch
        {
            FileOutcome.Delivered => LocalizationService.Text(523413028),
            FileOutcome.Sent => LocalizationService.Text(523410090),
            FileOutcome.Review => LocalizationService.Text(523410424),
            FileOutcome.Rejected => LocalizationService.Text(523410396),
            FileOutcome.Filtered => LocalizationService.Text(523410380),
            FileOutcome.Error => LocalizationService.Text(523410336),
            _ => LocalizationService.Text(523410333)
        };

    /// <summary>
    /// The string captions here are resolved once by their initializers at construction, so a later
    /// change of localization does not reach an existing instance.
    /// </summary>
    public String Overview { get; set; }
        = LocalizationService.Text(523410547);

    public String OverviewTitle { get; set; }
        = LocalizationService.Text(523410531);

    public String Period { get; set; }
        = LocalizationService.Text(523410485);

    public String FilesWithStatus { get; set; }
        = LocalizationService.Text(523410468);

    /// <summary>
    /// Uses the same text number as the Delivered arm of OutcomeText, so the sheet name and that
    /// outcome word match unless one of them is reassigned.
    /// </summary>
    public String SheetDelivered { get; set; }
        = LocalizationService.Text(523413028);

    /// <summary>
    /// Unlike SheetDelivered and SheetRejected, this uses a different text number from the Review
    /// arm of OutcomeText.
    /// </summary>
    public String SheetReview { get; set; }
        = LocalizationService.Text(523410461);

    /// <summary>
    /// Shares its text number with the Rejected arm of OutcomeText.
    /// </summary>
    public String SheetRejected { get; set; }
        = LocalizationService.Text(523410396);

    public String SheetOther { get; set; }
        = LocalizationService.Text(523410434);

    public String Profile { get; set; }
        = LocalizationService.Text(523410673);

    public String Processed { get; set; }
        = LocalizationService.Text(523410662);

    public String File { get; set; }
        = LocalizationService.Text(523410640);

    public String Outcome { get; set; }
        = LocalizationService.Text(523410628);

    public String InvoiceNo { get; set; }
        = LocalizationService.Text(523410635);

    public String Gross { get; set; }
        = LocalizationService.Text(523410593);

    public String Output { get; set; }
        = LocalizationService.Text(523410588);

    public String MovedTo { get; set; }
        = LocalizationService.Text(523410562);

    public String Tasks { get; set; }
        = LocalizationService.Text(523410807);

    public String Messages { get; set; }
        = LocalizationService.Text(523410790);

    public String Renamed { get; set; }
        = LocalizationService.Text(523410774);

    public String Copied { get; set; }
        = LocalizationService.Text(523410767);

    public String Moved { get; set; }
        = LocalizationService.Text(523410726);

    public String Sent { get; set; }
        = LocalizationService.Text(523410712);

    public String Drafts { get; set; }
        = LocalizationService.Text(523410929);

    public String TasksNotExecuted { get; set; }
        = LocalizationService.Text(523410903);
}
