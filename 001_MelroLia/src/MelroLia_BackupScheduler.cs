using System;

namespace MelroLia
{
	public static class BackupScheduler
	{
		/// <summary>
		/// Idle time in minutes that has to pass before changes in connected profiles count as a backup change.
		/// Prevents a backup for every single change in the user interface.
		/// </summary>
		public const int ProfileChangeIdleMinutes = 15;

		/// <summary>
		/// True if the hourly backup interval has passed since the last backup.
		/// </summary>
		public static bool IsHourlyDue(OptionsBackup options, DateTime nowUtc, DateTime lastBackupUtc)
		{
			// An interval of zero or less counts as one hour. Example: last backup 90 minutes ago
			// with interval 2 gives 1.5 < 2, so it is not due.
			return options.BackupEveryXHours && (nowUtc - lastBackupUtc).TotalHours >= Math.Max(1, options.HourlyInterval);
		}

		/// <summary>
		/// True if changes in connected profiles are due to a backup:
		/// a change must have happened after the last backup and subsequent saves are grouped
		/// by waiting until the profile has been idle for <paramref name="idleMinutes"/>.
		/// </summary>
		/// <param name="lastProfileChangeUtc">DateTime.MinValue if no profile change happened in this session</param>
		public static bool IsProfileChangeDue(OptionsBackup options, DateTime nowUtc, DateTime lastBackupUtc, DateTime lastProfileChangeUtc, int idleMinutes = ProfileChangeIdleMinutes)
		{
			// DateTime.MinValue is never later than a backup time, so a session without profile
			// changes never triggers here.
			return options.BackupAfterProfileChanges
				&& lastProfileChangeUtc > lastBackupUtc
				&& (nowUtc - lastProfileChangeUtc).TotalMinutes >= idleMinutes;
		}

		/// <summary>
		/// True if any enabled backup trigger is due (hourly interval or idle profile changes).
		/// </summary>
		public static bool ShouldCreateBackup(OptionsBackup options, DateTime nowUtc, DateTime lastBackupUtc, DateTime lastProfileChangeUtc)
		{
			return options.CreateBackups
				&& (IsHourlyDue(options, nowUtc, lastBackupUtc)
					|| IsProfileChangeDue(options, nowUtc, lastBackupUtc, lastProfileChangeUtc));
		}

		/// <summary>
		/// True if the end of a running session should write a final backup without waiting
		/// for the profile idle time: either the hourly interval passed or profile changes
		/// happened after the last backup.
		/// </summary>
		public static bool ShouldFlushOnShutdown(OptionsBackup options, DateTime nowUtc, DateTime lastBackupUtc, DateTime lastProfileChangeUtc)
		{
			// Unlike IsProfileChangeDue there is no idle wait, so changes made in the last minutes
			// before exit are still backed up.
			return options.CreateBackups
				&& (IsHourlyDue(options, nowUtc, lastBackupUtc)
					|| (options.BackupAfterProfileChanges && lastProfileChangeUtc > lastBackupUtc));
		}
	}
}
