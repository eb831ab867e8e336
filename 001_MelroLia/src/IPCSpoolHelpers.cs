using System;
using System.IO;

namespace MelroLia
{
	/// <summary>
	/// Common helpers for spool-directory operations: moving poison files to a
	/// "Failed" subfolder and removing old files from it.
	/// </summary>
	public static class IPCSpoolHelpers
	{
		// ── POISON-FILE CLEANUP CONSTANTS ──────────────────────────────────
		public const String cFailedFolderName = "Failed";
		public const Int32 cFailedRetentionDays = 30;

		// ── MOVE TO FAILED FOLDER ──────────────────────────────────────────

		/// <summary>
		/// Move a poison or unreadable file to a "Failed" subfolder within the
		/// same directory so it is not processed again.
		/// Calls <see cref="CleanupOldFailedFiles"/> after each move.
		/// </summary>
		public static void MoveFileToFailedFolder(String filePath)
		{
			try
			{
				var dir = Path.GetDirectoryName(filePath);
				if (String.IsNullOrEmpty(dir))
					return;

				var failedDir = Path.Combine(dir, cFailedFolderName);
				Directory.CreateDirectory(failedDir);

				var dest = Path.Combine(failedDir, Path.GetFileName(filePath));
				if (!FileHelper.TryMoveFile(filePath, dest, overwrite: true, out var moveError) && moveError != null)
					ErrorLog.Instance.Add(new ErrorLogItem(moveError));

				CleanupOldFailedFiles(failedDir);
			}
			catch (Exception ex)
			{
				ErrorLog.Instance.Add(new ErrorLogItem(ex));
			}
		}

		// ── CLEANUP OLD FAILED FILES ───────────────────────────────────────

		/// <summary>
		/// Delete files in the Failed folder older than <see cref="cFailedRetentionDays"/> days
		/// so poison files do not accumulate indefinitely.
		/// Silently ignores all exceptions.
		/// </summary>
		public static void CleanupOldFailedFiles(String failedDir)
		{
			try
			{
				if (String.IsNullOrEmpty(failedDir) || !Directory.Exists(failedDir))
					return;

				var cutoff = DateTime.UtcNow.AddDays(-cFailedRetentionDays);
				foreach (var file in Directory.EnumerateFiles(failedDir))
				{
					try
					{
						if (File.GetLastWriteTimeUtc(file) < cutoff)
						{
							FileHelper.TryDeleteFile(file, out _);
						}
					}
					catch { /* ignore per-file error */ }
				}
			}
			catch { /* ignore */ }
		}
	}
}
