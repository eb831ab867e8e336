using System.Globalization;
using Avalonia.Media;
using AutomaticZugferdGenerator.Localization;
using PrisaRel;

namespace AutomaticZugferdGenerator.ViewModels;

/// <summary>
/// A log row with its derived texts.
/// </summary>
public sealed class LogEntryViewModel
{
    private const string NoValue = "—";

    public LogEntryViewModel(LogEntry entry, IBrush profileColor)
    {
        Entry = entry;
        ProfileColorBrush = profileColor;
    }

    public LogEntry Entry { get; }
    public IBrush ProfileColorBrush { get; }

    // Column values.
    public DateTime TimeStampRaw => Entry.Time;
    public FileOutcome Outcome => Entry.Outcome;
    public string ProfileName => Entry.Profile;
    public string FileName => Entry.File;

    /// <summary>0 main, 1 failed, 2 not recognized, 3 rest.</summary>
    public int TabIndex => Entry.Outcome switch
    {
        FileOutcome.Delivered or FileOutcome.Sent or FileOutcome.Exported or FileOutcome.Skipped => 0,
        FileOutcome.Review => 1,
        FileOutcome.Rejected => 2,
        _ => 3
    };

    public string OutcomeText => Entry.Outcome switch
    {
        FileOutcome.Delivered => UIStrings.Get("OutcomeConverted"),
        FileOutcome.Skipped => UIStrings.Get("OutcomeSkippedExists"),
        FileOutcome.Failed => UIStrings.Get("OutcomeFailed"),
        FileOutcome.Rejected => UIStrings.Get("OutcomeUnrecognized"),
        FileOutcome.Filtered => UIStrings.Get("LogFilterFiltered"),
        FileOutcome.Error => UIStrings.Get("LogFilterError"),
        FileOutcome.Review => UIStrings.Get("LogFilterNeedsReview"),
        FileOutcome.Sent => UIStrings.Get("wiz.log.sent"),
        FileOutcome.Exported => UIStrings.Get("OutcomeExported"),
        _ => UIStrings.Get("OutcomeWaitingForFile")
    };

    public string ProcCaptions => $"{UIStrings.Get("ColumnTimestamp")}\t{UIStrings.Get("ColumnProfile")}\t{UIStrings.Get("ColumnProcessingDuration")}";
    public string ProcValues => $"{Entry.Time.ToString("G", CultureInfo.CurrentCulture)}\t{Entry.Profile}\t{Entry.DurationMs / 1000.0:0.###} s";
    public string Info1Captions => $"{UIStrings.Get("ColumnFile")}\t{UIStrings.Get("ColumnInvoiceNo")}\t{UIStrings.Get("ColumnGrossAmount")}";
    public string Info1Values => $"{Entry.File}\t{(Entry.InvoiceNo.Length > 0 ? Entry.InvoiceNo : NoValue)}\t{(Entry.Gross is not null ? Entry.Gross.Value.ToString("0.00", CultureInfo.CurrentCulture) + " €" : NoValue)}";
    public string Info2Captions => $"{UIStrings.Get("ColumnOutcome")}\t{UIStrings.Get("ColumnOutputFile")}\t{UIStrings.Get("ColumnMovedToFile")}";
    public string Info2Values => $"{OutcomeText}\t{Entry.OutputPath ?? NoValue}\t{Entry.MovedTo ?? NoValue}";

    /// <summary>The outcome reasons leading the status cell; without reasons the plain outcome text, none for a skipped file with tasks.</summary>
    private IEnumerable<string> StatusHead => Entry.Reasons.Count > 0 ? Entry.Reasons
        : Entry.Outcome == FileOutcome.Skipped && Entry.Tasks.Count > 0 ? []
        : [OutcomeText];

    /// <summary>The status cell: the leading texts, then all the tasks.</summary>
    public string StatusValues => string.Join('\t', StatusHead.Concat(Entry.Tasks));

    /// <summary>Index of the task where the chain ended, negative when there is none.</summary>
    private int FailedTaskIndex => TaskResult.FirstChainEnd(Entry.Tasks);

    public bool HasFailedTask => FailedTaskIndex >= 0;

    /// <summary>The status cell up to the task where the chain ended.</summary>
    public string StatusOkValues
    {
        get
        {
            int failed = FailedTaskIndex;
            return string.Join('\t', StatusHead.Concat(failed >= 0 ? Entry.Tasks.Take(failed) : Entry.Tasks));
        }
    }

    /// <summary>The task where it ended, then all tasks after it.</summary>
    public string StatusFailedValues
    {
        get
        {
            int failed = FailedTaskIndex;
            return failed >= 0 ? string.Join('\t', Entry.Tasks.Skip(failed)) : string.Empty;
        }
    }

    /// <summary>The output file, else the moved file.</summary>
    public string? FilePath => Entry.OutputPath ?? Entry.MovedTo;
    public bool CanOpenFile => FilePath is not null && File.Exists(FilePath);
    public bool HasProfile => Entry.Profile.Length > 0;
    public bool CanReprocess => HasProfile && LogEntryActions.CanReprocess(Entry);
    public bool CanAddToSamples => HasProfile && LogEntryActions.CanAddToSamples(Entry);
    public bool CanShowHelp => Entry.Outcome is FileOutcome.Rejected or FileOutcome.Filtered or FileOutcome.Error;
    public bool CanSendToSupport => (Entry.MovedTo is not null && File.Exists(Entry.MovedTo)) || (Entry.OutputPath is not null && File.Exists(Entry.OutputPath));

    /// <summary>The report next to the moved file, else the first report in the folder above it.</summary>
    public string? ReportPath
    {
        get
        {
            if (Entry.MovedTo is null) return null;
            var dir = Path.GetDirectoryName(Entry.MovedTo) ?? string.Empty;
            var file = Path.GetFileNameWithoutExtension(Entry.MovedTo);
            var exact = Path.Combine(dir, file + ".xreport");
            if (File.Exists(exact)) return exact;
            var parent = Path.GetDirectoryName(dir);
            if (parent is not null)
            {
                var definvoice = Directory.Exists(parent) ? Directory.GetFiles(parent, "*.xreport").FirstOrDefault() : null;
                if (definvoice is not null) return definvoice;
            }
            return null;
        }
    }

    public bool HasValidation => ReportPath is not null;
    public bool HasVisualization => Entry.OutputPath is not null && Entry.Outcome is FileOutcome.Delivered or FileOutcome.Skipped or FileOutcome.Failed;

    /// <summary>Text the search box matches against: the log columns, reasons and tasks.</summary>
    public string SearchText => string.Join('\n', [Entry.Profile, Entry.File, Entry.InvoiceNo, OutcomeText, Entry.OutputPath ?? string.Empty, Entry.MovedTo ?? string.Empty, string.Join('\n', Entry.Reasons), string.Join('\n', Entry.Tasks)]);

    // Copy menu.
    public string ToClipboardText() => $"{Entry.Time:yyyy-MM-dd HH:mm:ss}\t{Entry.Profile}\t{Entry.File}\t{OutcomeText}\t{Entry.InvoiceNo}\t{(Entry.Gross is not null ? Entry.Gross.Value.ToString("0.00", CultureInfo.CurrentCulture) : string.Empty)}\t{Entry.OutputPath ?? string.Empty}\t{Entry.MovedTo ?? string.Empty}\t{string.Join(" ", StatusHead.Concat(Entry.Tasks))}";
}
