#nullable enable
using System;

namespace PrisaRel;

// Backup scheduling: the backup every X hours, and the changes backup after
// the profiles were changed — created ProfileChangeIdleMinutes (15 min) after
// the change. The hourly interval still applies when both are on.
// Dates are UTC; timestamps are passed in so the decisions are testable on
// their own.

public static class BackupScheduler
{
    public const int ProfileChangeIdleMinutes = 15;

    /// <summary>
    /// A last backup at DateTime.MinValue makes the gap huge, so this is due at once.
    /// </summary>
    public static bool IsHourlyDue(BackupOptions o, DateTime nowUtc, DateTime lastBackupUtc) =>
        o.EveryXHours && (nowUtc - lastBackupUtc).TotalHours >= Math.Max(1, o.IntervalHours);

    /// <summary>
    /// Waits until the profiles have been quiet for idleMinutes, e.g. a change at 10:00 is due from
    /// 10:15.
    /// </summary>
    public static bool IsProfileChangeDue(BackupOptions o, DateTime nowUtc, DateTime lastBackupUtc, DateTime lastProfileChangeUtc, int idleMinutes = ProfileChangeIdleMinutes) =>
        o.AfterProfileChanges && lastProfileChangeUtc > lastBackupUtc && (nowUtc - lastProfileChangeUtc).TotalMinutes >= idleMinutes;

    public static bool ShouldCreateBackup(BackupOptions o, DateTime nowUtc, DateTime lastBackupUtc, DateTime lastProfileChangeUtc) =>
        o.Enabled && (IsHourlyDue(o, nowUtc, lastBackupUtc) || IsProfileChangeDue(o, nowUtc, lastBackupUtc, lastProfileChangeUtc));

    /// <summary>
    /// The idle wait is skipped here, so any profile change newer than the last backup forces one
    /// now.
    /// </summary>
    public static bool ShouldFlushOnShutdown(BackupOptions o, DateTime nowUtc, DateTime lastBackupUtc, DateTime lastProfileChangeUtc) =>
        o.Enabled && (IsHourlyDue(o, nowUtc, lastBackupUtc) || (o.AfterProfileChanges && lastProfileChangeUtc > lastBackupUtc));
}
