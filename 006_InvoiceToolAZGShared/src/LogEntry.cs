/*
 * Records the result of handling one file: profile, file, invoice number, outcome, amount, paths
 * and duration, with ToString giving a readable text form.
 */
namespace PrisaRel;

public sealed class LogEntry
{
    /// <summary>
    /// Defaults to local time when the entry is created.
    /// </summary>
    public DateTime Time { get; set; } = DateTime.Now;
    public string Profile { get; set; } = string.Empty;
    public string File { get; set; } = string.Empty;
    public string InvoiceNo { get; set; } = string.Empty;
    public List<string> Reasons { get; set; } = [];
    public List<string> Tasks { get; set; } = [];
    public FileOutcome Outcome { get; set; }
    public decimal? Gross { get; set; }
    public string? OutputPath { get; set; }
    public string? MovedTo { get; set; }
    public long DurationMs { get; set; }

    /// <summary>
    /// Optional parts appear only when set. Gross uses the current culture, so 12.5 becomes "12.50
    /// €" or "12,50 €". OutputPath starts a new indented line, and reasons and tasks come after it.
    /// MovedTo and DurationMs are never shown.
    /// </summary>
    public override string ToString() => $"{Time:yyyy-MM-dd HH:mm:ss}  [{Profile}]  {File}  →  {Outcome}" +
                                         (InvoiceNo.Length > 0 ? $"  {InvoiceNo}" : string.Empty) +
                                         (Gross.HasValue ? $"  {Gross.Value.ToString("0.00")} €" : string.Empty) +
                                         (OutputPath != null ? $"\n    → {OutputPath}" : string.Empty) +
                                         (Reasons.Count > 0 ? "  " + string.Join(" | ", Reasons) : string.Empty) +
                                         (Tasks.Count > 0 ? "  " + string.Join(" | ", Tasks) : string.Empty);
}
