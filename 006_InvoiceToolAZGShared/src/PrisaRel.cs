/*
 * Defines the data types and one classification policy used around invoice processing: a
 * comparison result against an expected invoice, per-file outcomes with their task results, and a
 * flat set of filter values. ExternalProcessorPolicy decides which kind of processor process left
 * a heartbeat. FilterValues.From gathers file metadata and invoice model fields into one object,
 * replacing missing values with empty strings, zero, DateTime.MinValue or 380.
 */
using System;
using System.Collections.Generic;
using System.IO;
using InvoiceCore;

namespace PrisaRel;

public sealed class ExpectedCheck
{
    public s2industries.ZUGFeRD.InvoiceDescriptor? Expected { get; init; }
    public string? ExpectedSource { get; init; }
    public string SollValidation { get; init; } = string.Empty;
    public bool SollValid { get; init; } = true;
    public List<FieldResult> Fields { get; init; } = new();
    public List<string> SollNotOnPdf { get; init; } = new();
    public Outcome Outcome { get; init; }
    /// <summary>
    /// True only when an expected descriptor was set; ExpectedSource and the Soll fields carry no
    /// such check.
    /// </summary>
    public bool HasExpected => Expected is not null;
}

public static class ExternalProcessorPolicy
{
    /// <summary>Classifies the heartbeat a candidate processor process left.</summary>
    public static ExternalProcessorState Classify(
        ProcessorService.HeartbeatInfo? beat, bool alive, int ownPid,
        Func<int, bool> uiProcessAlive, Func<int, bool> processorAlive, string localMachine)
    {
        // A process that is not alive yields None before the heartbeat is looked at, even if one
        // exists.
        if (!alive) {
            return ExternalProcessorState.None;
        }
        if (beat is null || beat.Pid <= 0) {
            // No heartbeat or no recorded PID ...
            return ExternalProcessorState.Unknown;
        }
        // An empty Machine is treated as the local machine, so the PID checks below still run.
        if (beat.Machine.Length > 0 && !String.Equals(beat.Machine,localMachine,StringComparison.OrdinalIgnoreCase)) {
            return ExternalProcessorState.Unknown; // ... or on another machine, where we cannot check the PID.
        }
        // The recorded PID is checked apart from the alive flag; a dead PID yields None.
        if (!processorAlive(beat.Pid)) {
            return ExternalProcessorState.None;
        }
        // Order matters: IsService wins over any parent PID. A parent equal to ownPid means
        // Restarting; another living parent means OtherInstance, and a dead one means Orphan.
        // Example: ParentPid 0 with IsService false gives OtherProcess.
        return beat.IsService ? ExternalProcessorState.Service
            : beat.ParentPid > 0 && beat.ParentPid == ownPid ? ExternalProcessorState.Restarting
            : beat.ParentPid > 0 ? uiProcessAlive(beat.ParentPid) ? ExternalProcessorState.OtherInstance : ExternalProcessorState.Orphan
            : ExternalProcessorState.OtherProcess;
    }
}

public sealed record FileResult(
    string File,
    FileOutcome Outcome,
    string? OutputPath,
    string? MovedTo,
    ConversionResult? Conversion,
    List<string> Reasons)
{
    /// <summary>Task results recorded for this file.</summary>
    public List<TaskResult> Tasks { get; init; } = new();
    public bool NotProcessed { get; init; }
}

public sealed class FilterValues
{
    public string FilePath { get; set; } = string.Empty;
    public string FileName { get; set; } = string.Empty;
    public DateTime DateCreated { get; set; }
    public DateTime DateModified { get; set; }
    public long FileSize { get; set; }
    public string BuyerName { get; set; } = string.Empty;
    public string BuyerId { get; set; } = string.Empty;
    public string BuyerCountry { get; set; } = string.Empty;
    public string BuyerReference { get; set; } = string.Empty;
    public string OrderNo { get; set; } = string.Empty;
    public string ContractNo { get; set; } = string.Empty;
    public string ProjectNo { get; set; } = string.Empty;
    public DateTime InvoiceDate { get; set; }
    /// <summary>
    /// Same fallback as From uses when the type code does not parse as an integer.
    /// </summary>
    public int InvoiceType { get; set; } = 380;
    public decimal Amount { get; set; }
    public string DocumentText { get; set; } = string.Empty;

    public static FilterValues From(string pdfPath, InvoiceModel m, string? pageOneText)
    {
        // If the file does not exist, the dates become DateTime.MinValue and the size 0. FilePath
        // holds only the directory, not the full path.
        var info = new FileInfo(pdfPath);
        return new FilterValues {
            FilePath       = info.DirectoryName ?? string.Empty,
            FileName       = info.Name,
            DateCreated    = info.Exists ? info.CreationTime : DateTime.MinValue,
            DateModified   = info.Exists ? info.LastWriteTime : DateTime.MinValue,
            FileSize       = info.Exists ? info.Length : 0L,
            BuyerName      = m.BuyerName,
            BuyerId        = m.BuyerCustomerNo ?? string.Empty,
            BuyerCountry   = m.BuyerCountryCode,
            BuyerReference = m.LeitwegId ?? string.Empty,
            OrderNo        = m.OrderNo ?? string.Empty,
            ContractNo     = m.ContractText ?? string.Empty,
            ProjectNo      = m.ProjectText ?? string.Empty,
            InvoiceDate    = m.InvoiceDate ?? DateTime.MinValue,
            InvoiceType    = int.TryParse(InvoiceTypeCodes.Code(m.Type), out var code) ? code : 380,
            Amount         = m.Gross,
            DocumentText   = pageOneText ?? string.Empty,
        };
    }
}
