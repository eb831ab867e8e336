using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;

namespace MelroLia
{
	public static class BackupRetention
	{
		public const string DateFormat = "yyyy-MM-dd HH-mm-ss";
		public const string LegacyDateFormat = "yyyy-MM-dd HH-mm";

		/// <summary>
		/// Parses the timestamp embedded in the file name between parenthesis.
		/// Falls back to the legacy format without seconds.
		/// </summary>
		public static DateTime? ParseBackupTimestamp(string filePath)
		{
			string fileName = Path.GetFileName(filePath);
			// The last opening parenthesis is used so that a parenthesis earlier in the name does
			// not get taken for the timestamp.
			int start = fileName.LastIndexOf('(');
			if (start < 0)
			{
				return null;
			}
			int end = fileName.IndexOf(')', start + 1);
			if (end < 0)
			{
				return null;
			}
			string timestamp = fileName.Substring(start + 1, end - start - 1);

			// The full format is tried first. Exact parsing means a name without seconds fails it
			// and matches only the legacy format.
			foreach (string format in new[] { DateFormat, LegacyDateFormat })
			{
				if (DateTime.TryParseExact(timestamp, format, CultureInfo.InvariantCulture, DateTimeStyles.None, out DateTime value))
				{
					return value;
				}
			}
			return null;
		}

		/// <summary>
		/// Selects all backups a user would consider outdated: keeps the most recent
		/// <paramref name="maxBackups"/> backups regardless of their age, and removes
		/// everything else.
		/// Only ZIP backups with a valid timestamp are considered; other files in the directory are untouched.
		/// </summary>
		public static List<string> SelectOutdatedBackups(IEnumerable<string> files, int maxBackups)
		{
			// A limit of zero or less still keeps the newest backup, so retention never deletes
			// every backup.
			int maxNumberToKeep = Math.Max(1, maxBackups);

			return files
				.Select(f => (Timestamp: ParseBackupTimestamp(f), File: f))
				.Where(x => x.Timestamp.HasValue)
				.OrderByDescending(x => x.Timestamp.Value)
				.Skip(maxNumberToKeep)
				.Select(x => x.File)
				.ToList();
		}

		public static void RemoveOutdatedBackups(string directory, int maxBackups)
		{
			try
			{
				if (string.IsNullOrWhiteSpace(directory) || !Directory.Exists(directory))
				{
					return;
				}

				// Only files starting with the current AppNamePlusVersion are enumerated, so
				// backups under other prefixes are neither counted nor removed.
				IEnumerable<string> outdatedFiles = SelectOutdatedBackups(Directory.EnumerateFiles(directory, AppData.AppNamePlusVersion + "*.zip"), maxBackups);

				foreach (string file in outdatedFiles)
				{
					// A failed delete is logged and the remaining files are still processed.
					if (FileHelper.DeleteFile(file) == false)
					{
						ErrorLog.Instance.Add(new ErrorLogItem(new Exception("Cannot remove outdated backup " + file), string.Empty));
					}
				}

				// Stale temp files older than a day are no longer needed.
				FileHelper.CleanupStaleTempFiles(directory, TimeSpan.FromDays(1), false);
			}
			catch (Exception ex)
			{
				ErrorLog.Instance.Add(new ErrorLogItem(ex, string.Empty));
			}
		}
	}
}
