/*
 * Immutable record holding one validation result, with its status, messages, HTML report, timing
 * and read error.
 */
#nullable enable
using System.Collections.Generic;
using MelroLia;

namespace InvoiceCore;

public sealed record ValidationOutcome(
    ValidationStatus Status,
    string Summary,
    IReadOnlyList<string> Errors,
    string ReportHtml,
    long DurationMs,
    string? ReadError,
    bool Passed)
{
    /// <summary>
    /// Only Invalid and SchemaError count as invalid.
    /// </summary>
    public bool IsInvalid => Status is ValidationStatus.Invalid or ValidationStatus.SchemaError;

    /// <summary>
    /// Not positional, so it stays empty unless set in an initializer.
    /// </summary>
    public string Envelope { get; init; } = string.Empty;
}
