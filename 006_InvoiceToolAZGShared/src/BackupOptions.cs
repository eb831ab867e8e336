#nullable enable

namespace PrisaRel;

// How the folder backups are run. This class only carries the values; the
// scheduling decisions are in BackupScheduler, the folder I/O in BackupManager.

public sealed class BackupOptions
{
    public bool Enabled { get; set; } = true;
    /// <summary>
    /// Turning this off stops only the timed backup; the profile-change backup still depends on
    /// AfterProfileChanges.
    /// </summary>
    public bool EveryXHours { get; set; } = true;
    /// <summary>
    /// BackupScheduler treats values below 1 as 1 hour.
    /// </summary>
    public int IntervalHours { get; set; } = 4;
    public string Folder { get; set; } = string.Empty;
    public int MaxCount { get; set; } = 50;

    // Create a backup ~15 minutes after every invoice-profile change.
    public bool AfterProfileChanges { get; set; }
}
