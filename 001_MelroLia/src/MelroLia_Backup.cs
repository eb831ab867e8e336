using System;
using System.IO;
using System.Linq;

namespace MelroLia
{
	public static class BackupManager
	{
		/// <summary>
		/// Determines the backup directory from spezified options or the default directory.
		/// </summary>
		public static string ResolveBackupDirectory(OptionsBackup options)
		{
			return string.IsNullOrWhiteSpace(options?.BackupDirectory)
				? AppData.GetDefaultBackupDirectory()
				: options.BackupDirectory;
		}

		/// <summary>
		/// Saves a backup of the configuration files.
		/// </summary>
		/// <param name="options">Backup options to use</param>
		/// <param name="updateStamp">Flag whether the LastAutoBackupUtc stamp should be updated (false for manual backups)</param>
		/// <param name="result">File path of backup file or error message</param>
		/// <returns><c>true</c> if the backup could be created successfully</returns>
		/// <remarks>
		/// The files from ExcludedStateFiles are not part of this backup; only
		/// <see cref="CreateSupportBackup"/> includes them.
		/// </remarks>
		public static bool CreateBackup(OptionsBackup options, bool updateStamp, out string result)
		{
			result = string.Empty;

			try
			{
				string backupDirectory = ResolveBackupDirectory(options);
				string zipFileName = $"{AppData.AppNamePlusVersion}-Backup ({DateTime.Now.ToString(BackupRetention.DateFormat)}).zip";
				string zipPath = Path.Combine(backupDirectory, zipFileName);

				// ExcludedStateFiles are skipped; files in use by another process are collected.
				System.Collections.Generic.List<string> skippedFiles = new System.Collections.Generic.List<string>();
				BackupArchiver.CreateBackupZip(AppData.GetAppDataDirectory(), zipPath, false, skippedFiles);
				if (skippedFiles.Count > 0)
				{
					if (BackupArchiver.GetContainsCoreFile(skippedFiles))
					{
						// Losing core files is a fatal problem: discard the incomplete backup.
						FileHelper.TryDeleteFile(zipPath, out _);
						result = "Backup could not be created because these core configuration files are in use by another process and were skipped: "
							+ string.Join(", ", skippedFiles);
						ErrorLog.Instance.Add(new ErrorLogItem(new Exception(result), string.Empty));
						return false;
					}

					// Other files (databases) may be in use; their backup is best effort.
					ErrorLog.Instance.Add(new ErrorLogItem(
						new Exception("Backup created without these database files because they are in use by another process: "
							+ string.Join(", ", skippedFiles)), string.Empty));
				}

				BackupRetention.RemoveOutdatedBackups(backupDirectory, options.MaxNumberOfBackups);

				if (updateStamp)
				{
					// Record the state this backup was created from, so an unsaved exit can detect
					// changes accumulated after this point and flush them in a single final backup.
					BackupState state = BackupState.Load();
					state.LastAutoBackupUtc = DateTime.UtcNow;
					state.Save();
				}

				result = zipPath;
				return true;
			}
			catch (Exception ex)
			{
				ErrorLog.Instance.Add(new ErrorLogItem(ex, string.Empty));
				result = ex.InnerException?.Message ?? ex.Message;
				return false;
			}
		}

		/// <summary>
		/// Creates a complete snapshot of the configuration files for support purposes:
		/// unlike regular backups, ExcludedStateFiles are included, so support can
		/// fully reproduce the application state.
		/// <paramref name="error"/> receives a message on failure.
		/// </summary>
		public static bool CreateSupportBackup(string zipPath, out string error)
		{
			error = string.Empty;

			try
			{
				BackupArchiver.CreateBackupZip(AppData.GetAppDataDirectory(), zipPath, true, null);
				return true;
			}
			catch (Exception ex)
			{
				ErrorLog.Instance.Add(new ErrorLogItem(ex, string.Empty));
				error = ex.InnerException?.Message ?? ex.Message;
				return false;
			}
		}

		/// <summary>
		/// Path of the snapshot ZIP that is written in the backup directory just before
		/// <see cref="Restore"/> overwrites the configuration files. It carries no timestamp,
		/// so it is excluded from backup rotation and serves as a manual safety net.
		/// </summary>
		public static string GetPreRestoreZipPath(OptionsBackup options)
		{
			return Path.Combine(ResolveBackupDirectory(options), $"{AppData.AppNamePlusVersion}-PreRestoreSnapshot.zip");
		}

		/// <summary>
		/// Replaces the current configuration with the specified backup file.
		/// A pre-restore snapshot ZIP is written first.
		/// If extracting the backup fails, the snapshot is restored automatically.
		/// If the application is still running, it should be closed and restarted afterwards.
		/// </summary>
		public static bool Restore(string zipPath, out string error)
		{
			error = string.Empty;
			string copy = null;

			try
			{
				string appDataDirectory = AppData.GetAppDataDirectory();
				string root = Directory.GetParent(appDataDirectory.TrimEnd(Path.DirectorySeparatorChar, Path.AltDirectorySeparatorChar))?.FullName;
				if (string.IsNullOrEmpty(root))
				{
					error = "Could not determine application data directory";
					return false;
				}

				// Safety net: snapshot the current configuration before overwriting it.
				string preRestoreZipPath = GetPreRestoreZipPath(Options.Instance.Backup);
				// Restoring the snapshot itself: read it from a copy, since the new snapshot is written to the same path.
				if (string.Equals(Path.GetFullPath(zipPath), Path.GetFullPath(preRestoreZipPath), StringComparison.OrdinalIgnoreCase))
				{
					copy = Path.Combine(Path.GetTempPath(), Path.GetRandomFileName());
					File.Copy(zipPath, copy);
					zipPath = copy;
				}
				try
				{
					System.Collections.Generic.List<string> skippedFiles = new System.Collections.Generic.List<string>();
					BackupArchiver.CreateBackupZip(appDataDirectory, preRestoreZipPath, false, skippedFiles);
					// Restoring while core configuration files are in use by another process
					// would mix old and new files - refuse to proceed.
					if (BackupArchiver.GetContainsCoreFile(skippedFiles))
					{
						error = "Restore was aborted because these core configuration files are in use by another process and could not be secured first: "
							+ string.Join(", ", skippedFiles) + ". Another instance of the application may still be running";
						ErrorLog.Instance.Add(new ErrorLogItem(new Exception(error), string.Empty));
						return false;
					}
				}
				catch (Exception exSnapshot)
				{
					ErrorLog.Instance.Add(new ErrorLogItem(exSnapshot, string.Empty));
					error = "Restore was aborted because the safety snapshot of the current configuration could not be created: " + (exSnapshot.InnerException ?? exSnapshot).Message;
					return false;
				}

				try
				{
					BackupArchiver.RestoreBackupZip(zipPath, root);
				}
				catch (Exception ex)
				{
					ErrorLog.Instance.Add(new ErrorLogItem(ex, string.Empty));

					// Extraction failed (backup incomplete or damaged): restore the snapshot
					// so the application keeps its previous configuration.
					try
					{
						BackupArchiver.RestoreBackupZip(preRestoreZipPath, root);
						error = "Restore of the selected backup failed. The previous configuration was restored automatically: " + (ex.InnerException ?? ex).Message;
					}
					catch (Exception exRollback)
					{
						ErrorLog.Instance.Add(new ErrorLogItem(exRollback, string.Empty));
						error = "Restore of the selected backup failed and restoring the pre-restore snapshot failed as well. Manually restore this file: " + preRestoreZipPath + ". Details: " + (ex.InnerException ?? ex).Message;
					}

					return false;
				}

				// Remove state files that are not part of the backup zip: otherwise they would keep
				// state from the newer session while the restored configuration is from the older one.
				foreach (string fileName in BackupArchiver.ExcludedStateFiles)
				{
					try
					{
						File.Delete(Path.Combine(appDataDirectory, fileName));
					}
					catch { /* File is probably locked; it will be overwritten by the next regular save */ }
				}

				return true;
			}
			catch (Exception ex)
			{
				ErrorLog.Instance.Add(new ErrorLogItem(ex, string.Empty));
				error = ex.InnerException?.Message ?? ex.Message;
				return false;
			}
			finally
			{
				if (copy != null) try { File.Delete(copy); } catch { }
			}
		}

	}
}
