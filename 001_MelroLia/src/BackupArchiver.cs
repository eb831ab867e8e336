/*
 * Builds zip backups of an application data folder and restores them. CreateBackupZip walks every
 * file under the source folder and drops those rejected by IsExcludedRelativePath. In support mode
 * (excludeSensitive) it also drops the support-excluded files and folders, writes an info text
 * entry first, and rewrites bundled JSON files through GetJsonWithPasswordsBlanked. Each entry
 * name is prefixed with the source folder's own name. RestoreBackupZip extracts entries into a
 * target folder and skips any entry that resolves outside it; both directions write through
 * FileHelper.SaveViaTemp.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.IO;
using System.IO.Compression;
using System.Text;
using System.Text.Json;
using System.Text.Json.Nodes;

namespace MelroLia;

public static class BackupArchiver
{
	public const string SupportBackupInfoFileName = "SUPPORT_BACKUP_INFO.txt";

	public static readonly string[] ExcludedTopFolders = ["Backup", "Logs", "Temp"];
	public static readonly string[] ExcludedStateFiles = ["JobState.json", "Jobs.json"];
	public static readonly string[] CoreBackupFiles = ["AppOptions.json", "Users.json"];

	public static readonly string[] SupportBackupExcludedFiles =
	[
		"updcheck.bat",
		"InvoiceProofGenerator.exe",
		"updcheck.exe",
		"difwiz.exe",
		"difwiz.cmd"
	];

	public static readonly string[] SupportBackupExcludedTopFolders = ["Backup", "MasterData"];
	public static readonly string[] SupportBackupExcludedInvoiceDataFiles = ["OutgoingInvoices.json"];
	public static readonly string[] SupportBackupExcludedInvoiceDataFolders = ["Invoices"];
	private static readonly string[] SupportBackupBundledFiles =
	[
		"AppOptions.json",
		"ERPConnection.json",
		"Users.json",
		"TenantConfig.json",
		"signature_cropped.png",
		"signature_uncropped.png"
	];
	private static readonly string[] PasswordBlankJsonKeys =
	[
		"Password",
		"NetworkPassword"
	];

	public static bool GetContainsCoreFile(IEnumerable<string> relativePaths)
	{
		// Matching uses only the file name, so a core file in any subfolder counts, and a null
		// sequence yields false.
		return relativePaths != null && relativePaths.Any(path => CoreBackupFiles.Any(fileName => string.Equals(Path.GetFileName(path), fileName, StringComparison.OrdinalIgnoreCase)));
	}

	public static bool IsExcludedFile(string relativePath)
	{
		var fileName = Path.GetFileName(relativePath);
		// Checks ignore the folder and case, so "Sub/JOBS.JSON" and "a/x.Log" are both excluded.
		return fileName.EndsWith(".log", StringComparison.OrdinalIgnoreCase)
			|| fileName.EndsWith(".tmp", StringComparison.OrdinalIgnoreCase)
			|| fileName.EndsWith(".bak", StringComparison.OrdinalIgnoreCase)
			|| fileName.EndsWith(".old", StringComparison.OrdinalIgnoreCase)
			|| ExcludedStateFiles.Any(excludedFileName => string.Equals(excludedFileName, fileName, StringComparison.OrdinalIgnoreCase));
	}

	public static bool IsExcludedRelativePath(string relativePath)
	{
		// Takes the first non-empty segment, e.g. "Logs\\a.txt" gives "Logs", which is excluded; a
		// root-level file literally named "Logs" is excluded the same way.
		var topFolder = relativePath
			.Split(['\\', '/'], StringSplitOptions.RemoveEmptyEntries)
			.FirstOrDefault() ?? string.Empty;

		if (ExcludedTopFolders.Any(excludedFolder => string.Equals(excludedFolder, topFolder, StringComparison.OrdinalIgnoreCase)))
		{
			return true;
		}

		return IsExcludedFile(relativePath);
	}

	public static string GetJsonWithPasswordsBlanked(string json)
	{
		// Malformed JSON throws JsonException here, and CreateBackupZip records that file as
		// skipped. A JSON "null" document gives a null root and an empty result.
		var root = JsonNode.Parse(json);
		BlankPasswords(root);
		return root?.ToJsonString(new JsonSerializerOptions { WriteIndented = true }) ?? string.Empty;
	}

	private static void BlankPasswords(JsonNode? node)
	{
		if (node is JsonObject obj)
		{
			// The keys are copied to a list first because assigning obj[key] while enumerating obj
			// itself would modify the collection during enumeration.
			foreach (var key in obj.Select(pair => pair.Key).ToList())
			{
				var value = obj[key];
				// Only string values are blanked. {"Password": 5} stays as it is, while an object
				// under a password key is searched recursively instead.
				if (PasswordBlankJsonKeys.Any(blankKey => string.Equals(key, blankKey, StringComparison.OrdinalIgnoreCase)) && value is JsonValue jsonValue && jsonValue.TryGetValue<string>(out _))
				{
					obj[key] = string.Empty;
					continue;
				}

				BlankPasswords(value);
			}
		}
		else if (node is JsonArray arr)
		{
			foreach (var item in arr)
			{
				BlankPasswords(item);
			}
		}
	}

	public static void CreateBackupZip(string sourceDir, string zipPath, bool excludeSensitive = false, List<string>? skippedFiles = null)
	{
		var parentDir = Path.GetDirectoryName(zipPath);
		if (!string.IsNullOrEmpty(parentDir))
		{
			Directory.CreateDirectory(parentDir);
		}

		FileHelper.SaveViaTemp(zipPath, tempPath =>
		{
			using var archive = ZipFile.Open(tempPath, ZipArchiveMode.Create);
			// Trailing separators are trimmed so that Name yields the last folder, e.g.
			// "C:\\Data\\MelroLia\\" gives "MelroLia". Entries then become
			// "MelroLia/AppOptions.json".
			var entryPrefix = new DirectoryInfo(sourceDir.TrimEnd(Path.DirectorySeparatorChar, Path.AltDirectorySeparatorChar)).Name;

			if (excludeSensitive)
			{
				// The info entry is written before any file entries.
				AddSupportBackupInfoEntry(archive, entryPrefix);
			}

			foreach (var filePath in Directory.EnumerateFiles(sourceDir, "*", SearchOption.AllDirectories))
			{
				var relativePath = Path.GetRelativePath(sourceDir, filePath);
				if (IsExcludedRelativePath(relativePath))
				{
					continue;
				}

				var fileName = Path.GetFileName(relativePath);
				// These support-only filters run after the general exclusions and have no effect
				// when excludeSensitive is false.
				if (excludeSensitive && SupportBackupExcludedFiles.Any(excludedFileName => string.Equals(excludedFileName, fileName, StringComparison.OrdinalIgnoreCase)))
				{
					continue;
				}

				if (excludeSensitive && SupportBackupExcludedInvoiceDataFiles.Any(excludedFileName => string.Equals(excludedFileName, fileName, StringComparison.OrdinalIgnoreCase)))
				{
					continue;
				}

				if (excludeSensitive && IsInSupportExcludedFolder(relativePath))
				{
					continue;
				}

				// Backslashes are replaced so that entry names use forward slashes on every
				// platform.
				var entryName = Path.Combine(entryPrefix, relativePath).Replace('\\', '/');
				try
				{
					// Only the JSON names from the bundled list are rewritten; the PNG names in
					// that list fail the extension test and are copied unchanged below.
					if (excludeSensitive && fileName.EndsWith(".json", StringComparison.OrdinalIgnoreCase) && SupportBackupBundledFiles.Any(bundledFileName => string.Equals(bundledFileName, fileName, StringComparison.OrdinalIgnoreCase)))
					{
						CreateStringEntry(archive, entryName, GetJsonWithPasswordsBlanked(File.ReadAllText(filePath)));
					}
					else
					{
						archive.CreateEntryFromFile(filePath, entryName, CompressionLevel.Fastest);
					}
				}
				catch (IOException)
				{
					// A failure on one file does not abort the archive: the file is listed when a
					// list was supplied, otherwise it is simply left out.
					skippedFiles?.Add(relativePath);
				}
				catch (System.Text.Json.JsonException)
				{
					skippedFiles?.Add(relativePath);
				}
			}
		}, true);
	}

	public static bool IsInSupportExcludedFolder(string relativePath)
	{
		var parts = (relativePath ?? string.Empty).Split(['\\', '/'], StringSplitOptions.RemoveEmptyEntries);
		// A single-segment path is a root-level file, so a root file named "MasterData" is kept;
		// only files inside those folders are dropped.
		if (parts.Length <= 1)
		{
			return false;
		}

		return SupportBackupExcludedTopFolders.Any(folder => string.Equals(folder, parts[0], StringComparison.OrdinalIgnoreCase))
			|| SupportBackupExcludedInvoiceDataFolders.Any(folder => string.Equals(folder, parts[0], StringComparison.OrdinalIgnoreCase));
	}

	private static void CreateStringEntry(ZipArchive archive, string entryName, string content)
	{
		// The writer is disposed before the stream, which flushes content into the entry.
		// Encoding.UTF8 makes StreamWriter emit a byte order mark first.
		using var stream = archive.CreateEntry(entryName, CompressionLevel.Fastest).Open();
		using var writer = new StreamWriter(stream, Encoding.UTF8);
		writer.Write(content);
	}

	private static void AddSupportBackupInfoEntry(ZipArchive archive, string entryPrefix)
	{
		var sb = new StringBuilder();
		sb.AppendLine($"{AppData.AppNamePlusVersion}: This is a Support Backup.");
		// Uses local time, not UTC.
		sb.AppendLine($"Created at: {DateTime.Now:dd.MM.yyyy HH:mm:ss}");
		sb.AppendLine($"App version:  {System.Reflection.Assembly.GetExecutingAssembly().GetName().Version}");
		sb.AppendLine();
		sb.AppendLine("Intentionally excluded for privacy purposes:");

		foreach (var fileName in SupportBackupExcludedFiles)
		{
			sb.AppendLine("* " + fileName);
		}

		sb.AppendLine("* " + string.Join(", ", SupportBackupExcludedTopFolders) + " folders");
		sb.AppendLine();
		sb.AppendLine("From Invoices folder:");

		foreach (var fileName in SupportBackupExcludedInvoiceDataFiles)
		{
			sb.AppendLine("* " + fileName + " (contains sales data)");
		}

		foreach (var folderName in SupportBackupExcludedInvoiceDataFolders)
		{
			sb.AppendLine("* " + folderName + " (This folder can contain personal data)");
		}

		sb.AppendLine("* rest of the Invoices folder");
		sb.AppendLine();
		sb.AppendLine("Always excluded: Backup, Logs and Temp folders and job state files,");
		sb.AppendLine("as well as *.log, *.tmp, *.bak and *.old files.");
		sb.AppendLine();
		sb.AppendLine("Bundled additionally for diagnostic purposes:");
		sb.AppendLine("* ERPConnection.json");
		sb.AppendLine("* TenantConfig.json");
		sb.AppendLine("* signature_cropped.png");
		sb.AppendLine("* signature_uncropped.png");
		sb.AppendLine();
		sb.AppendLine("Password values in Users.json and ERPConnection.json are blanked to remove security-sensitive data.");
		sb.AppendLine("Files that could not be read while creating this backup are missing.");
		sb.AppendLine("This archive does NOT represent a full backup.");
		sb.AppendLine("Please do NOT import it as a restore.");

		// Placed under the same prefix folder as the file entries.
		CreateStringEntry(archive, entryPrefix + '/' + SupportBackupInfoFileName, sb.ToString());
	}

	public static void RestoreBackupZip(string zipPath, string targetDir)
	{
		Directory.CreateDirectory(targetDir);
		// A trailing separator is appended so that a sibling such as "C:\\TargetX" cannot pass the
		// prefix check against "C:\\Target".
		var targetRoot = Path.GetFullPath(targetDir);
		if (!targetRoot.EndsWith(Path.DirectorySeparatorChar))
		{
			targetRoot += Path.DirectorySeparatorChar;
		}

		using var archive = ZipFile.OpenRead(zipPath);
		foreach (var entry in archive.Entries)
		{
			// An empty Name marks a directory entry; folders are instead created on demand for
			// each file.
			if (string.IsNullOrEmpty(entry.Name))
			{
				continue;
			}

			// Entry names keep the backup's prefix folder, so files land in
			// targetDir/<prefix>/...; entries whose ".." segments resolve outside targetRoot are
			// skipped.
			var destinationPath = Path.GetFullPath(Path.Combine(targetDir, entry.FullName));
			if (!destinationPath.StartsWith(targetRoot, StringComparison.OrdinalIgnoreCase))
			{
				continue;
			}

			var destinationDir = Path.GetDirectoryName(destinationPath);
			if (!string.IsNullOrEmpty(destinationDir))
			{
				Directory.CreateDirectory(destinationDir);
			}

			// Extraction writes to the temporary path supplied by SaveViaTemp rather than directly
			// to destinationPath.
			FileHelper.SaveViaTemp(destinationPath, tempPath => entry.ExtractToFile(tempPath), true);
		}
	}
}
