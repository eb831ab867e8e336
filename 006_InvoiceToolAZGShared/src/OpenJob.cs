/*
 * Mutable state of a job in progress. Each new instance gets a fresh GUID id, the current UTC
 * start time, and the creating process id and machine name, so a job can be traced to where it
 * started.
 */
using System;

namespace PrisaRel;
public sealed class OpenJob
{
    public OpenJobStage Stage { get; set; }

    public bool IsReview { get; set; }

    /// <summary>
    /// Gross stays null until it is assigned.
    /// </summary>
    public decimal? Gross { get; set; }

    public string Id { get; set; } = Guid.NewGuid().ToString(dje_zF6WVRA2GHLTAYALT5TFVV7HF45W8WV6JDS_ejd.dje_zJK9UT8HK_ejd(523405313));

    public string ProfileId { get; set; } = string.Empty;

    public string InputPath { get; set; } = string.Empty;

    public string FileHash { get; set; } = string.Empty;

    public string OutputPath { get; set; } = string.Empty;

    public string ProcessedPath { get; set; } = string.Empty;

    public string InvoiceNo { get; set; } = string.Empty;

    public DateTime StartedUtc { get; set; } = DateTime.UtcNow;

    public int Pid { get; set; } = Environment.ProcessId;

    public string Machine { get; set; } = Environment.MachineName;
}
