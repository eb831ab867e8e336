/*
 * Builds zip backups of a data directory and of the profiles' sample folders, and writes them
 * back. Create writes into a sibling ".temp" file in this order: the manifest, then the support
 * text and diagnostics for support backups, then the data files filtered by IsExcluded, then the
 * sample folder files. On success it moves the temp file onto the target; on any failure it
 * deletes it. For support backups, core settings files are routed through BlankPasswords.
 * ReadManifest yields the manifest or null, and Restore uses that manifest's sample folder list to
 * map entries back onto disk.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.IO.Compression;
using System.Linq;
using System.Text;
using System.Text.Json;
using System.Text.Json.Nodes;
using System.Text.Json.Serialization;

namespace PrisaRel
{
	/// <summary>
	/// Creates and restores backup archives (<c>.zip</c>).
	///
	/// <para>User backup: the data directory of the installation. Profile sample folders
	/// are stored under <c>Beispielordner/</c> and restored into their original paths.</para>
	///
	/// <para>Support backup (<c>support</c>): adds <c>SUPPORT_BACKUP_INFO.txt</c> and a
	/// diagnostics file, removes passwords from <c>clserversettings.xml</c> and only takes the
	/// process logs from the sample folders. Both backup types exclude temporary files.</para>
	/// </summary>
	public static class BackupArchiver
	{
		/// <summary>
		/// ReadManifest looks for exactly this entry name, and a zip without it is not treated as a
		/// backup.
		/// </summary>
		public const string ManifestName = "Sicherung.json";
		public const string SupportInfoName = "SUPPORT_BACKUP_INFO.txt";
		/// <summary>
		/// Restore dispatches entries by these prefixes, so archives written with different
		/// prefixes restore nothing.
		/// </summary>
		public const string DataPrefix = "Daten/";
		public const string SamplesPrefix = "Beispielordner/";

		// Data that a backup should not copy.
		public static readonly string[] ExcludedTopFolders = { "Email", "clServer" };
		/// <summary>
		/// Folder names match only the first path segment of a nested file, and file names match
		/// only files at the root level (see IsExcluded).
		/// </summary>
		public static readonly string[] SupportExcludedTopFolders = { "ASTUpdate", "Sicherungen" };
		public static readonly string[] SupportExcludedFiles = { "FirmenDB.xml", "log-block-word-set-example.txt" };

		/// <summary>
		/// Shared by manifest writing, manifest reading and BlankPasswords; enums are written and
		/// read as names rather than numbers.
		/// </summary>
		private static readonly JsonSerializerOptions JsonOptions = new()
		{
			WriteIndented = true,
			Converters = { new JsonStringEnumConverter() }
		};

		// ---- Rules ----

		public static bool IsCoreFile(string relativePath)
		{
			// Matches the settings file at the root or any path under clServer ending in that
			// name, e.g. "clServer/a/clserversettings.xml" becomes
			// "clServer\a\clserversettings.xml" and is true, while "Other\clserversettings.xml" is
			// false.
			string normalized = relativePath.Replace('/', '\\');
			return normalized.Equals("clserversettings.xml", StringComparison.OrdinalIgnoreCase)
				|| (normalized.StartsWith("clServer\\", StringComparison.OrdinalIgnoreCase)
					&& normalized.EndsWith("clserversettings.xml", StringComparison.OrdinalIgnoreCase));
		}

		/// <summary>Returns <c>true</c> when at least one skipped file is a core file
		/// (<c>clserversettings.xml</c>).</summary>
		public static bool ContainsCoreFile(IEnumerable<string> skipped)
		{
			return skipped.Any(IsCoreFile);
		}

		/// <summary>
		/// Order matters: the support exception for clServer runs before the top-folder exclusion.
		/// Example: "clServer\clserversettings.xml" is kept for support and excluded otherwise, and
		/// "clServer\sub\clserversettings.xml" is excluded in both cases.
		/// </summary>
		public static bool IsExcluded(string relativePath, bool support)
		{
			// A path with no segments is treated as excluded.
			var parts = relativePath.Split(new[] { '\\', '/' }, StringSplitOptions.RemoveEmptyEntries);
			if (parts.Length == 0)
				return true;

			string top = parts[0];
			string fileName = parts[parts.Length - 1];

			// Support backups keep the server settings that live directly below "clServer".
			if (support && parts.Length == 2
				&& string.Equals(top, "clServer", StringComparison.OrdinalIgnoreCase)
				&& (fileName.EndsWith("clserversettings.xml", StringComparison.OrdinalIgnoreCase)
					|| fileName.EndsWith("clserversettings.bak", StringComparison.OrdinalIgnoreCase)))
				return false;

			// The length check means a root-level file named like an excluded folder is kept; only
			// files inside such a folder are dropped.
			if (parts.Length > 1 && ExcludedTopFolders.Any(f => string.Equals(f, top, StringComparison.OrdinalIgnoreCase)))
				return true;

			// Per-process temporary files.
			if (fileName.EndsWith(".temp", StringComparison.OrdinalIgnoreCase)
				|| string.Equals(fileName, "debug.log", StringComparison.OrdinalIgnoreCase))
				return true;
			if (fileName.EndsWith(".lck", StringComparison.OrdinalIgnoreCase)
				&& fileName.StartsWith("IncomingEmail_", StringComparison.OrdinalIgnoreCase))
				return true;

			if (support && parts.Length > 1 && SupportExcludedTopFolders.Any(f => string.Equals(f, top, StringComparison.OrdinalIgnoreCase)))
				return true;

			// E.g. "FirmenDB.xml" at the root is excluded from support backups, but
			// "x\FirmenDB.xml" is kept.
			if (support && parts.Length == 1 && SupportExcludedFiles.Any(f => string.Equals(f, fileName, StringComparison.OrdinalIgnoreCase)))
				return true;

			return false;
		}

		/// <summary>Removes passwords from a JSON document (support backups).</summary>
		public static string BlankPasswords(string json)
		{
			// Invalid JSON throws JsonException, which Create catches to record the file as
			// skipped. Input "null" parses to a null node and returns an empty string.
			var node = JsonNode.Parse(json);
			BlankPasswordNodes(node);
			return node?.ToJsonString(JsonOptions) ?? string.Empty;
		}

		internal static void BlankPasswordNodes(JsonNode? node)
		{
			if (node is JsonObject obj)
			{
				// Keys are copied first because assigning obj[key] while enumerating the object
				// would change the collection being iterated.
				foreach (string key in obj.Select(p => p.Key).ToList())
				{
					// Only string-valued "Password" properties, in any case, become empty. An
					// object or array value under that key is searched recursively instead, and a
					// number stays unchanged.
					if (string.Equals(key, "Password", StringComparison.OrdinalIgnoreCase)
						&& obj[key] is JsonValue value
						&& value.TryGetValue<string>(out _))
					{
						obj[key] = string.Empty;
						continue;
					}

					BlankPasswordNodes(obj[key]);
				}
			}
			else if (node is JsonArray array)
			{
				foreach (JsonNode? item in array)
					BlankPasswordNodes(item);
			}
		}

		// ---- Archive operations ----

		public static List<BackupSampleFolder> SampleFoldersOf(IEnumerable<ProcessingProfile> profiles)
		{
			var folders = new List<BackupSampleFolder>();
			foreach (var p in profiles)
			{
				// Profiles with no folder or a missing folder are left out, so Restore has nothing
				// to map for them.
				if (string.IsNullOrWhiteSpace(p.SampleFolder) || !Directory.Exists(p.SampleFolder))
					continue;

				// Normalizing to a full path without a trailing separator makes "C:\S\" and "c:\s"
				// one entry. Example: three profiles, two sharing a folder, give
				// "Beispielordner/1" with two ids and "Beispielordner/2" with one.
				string sampleFolder = Path.GetFullPath(p.SampleFolder).TrimEnd(Path.DirectorySeparatorChar, Path.AltDirectorySeparatorChar);
				var existing = folders.FirstOrDefault(f => string.Equals(f.Path, sampleFolder, StringComparison.OrdinalIgnoreCase));
				if (existing == null)
				{
					existing = new BackupSampleFolder
					{
						Entry = SamplesPrefix + (folders.Count + 1),
						Path = sampleFolder
					};
					folders.Add(existing);
				}

				existing.ProfileIds.Add(p.Id);
			}
			return folders;
		}

		public static BackupManifest Create(string root, IReadOnlyList<ProcessingProfile> profiles, string zipPath, bool support, List<string> skipped = null, string diagnostics = null)
		{
			string directoryName = Path.GetDirectoryName(zipPath);
			if (!string.IsNullOrEmpty(directoryName))
				Directory.CreateDirectory(directoryName);
			// Writing to a temp file means an existing archive at zipPath is replaced only once
			// the new one is complete. A leftover temp file is deleted first because
			// ZipArchiveMode.Create fails on an existing file.
			string tempPath = zipPath + ".temp";
			if (File.Exists(tempPath))
				File.Delete(tempPath);

			var manifest = new BackupManifest {
				Product = ProfileIO.AppName,
				Version = AppInfo.Version,
				CreatedAt = DateTime.Now,
				Root = Path.GetFullPath(root),
				Support = support,
				SampleFolders = SampleFoldersOf(profiles)
			};

			try
			{
				using (var zip = ZipFile.Open(tempPath, ZipArchiveMode.Create))
				{
					// The manifest is written first so that ReadManifest can find it.
					WriteTextEntry(zip, ManifestName, JsonSerializer.Serialize(manifest, JsonOptions));
					if (support)
					{
						WriteTextEntry(zip, SupportInfoName, CreateSupportDiagnosticsText(manifest));
						// Caller-supplied diagnostics take precedence; otherwise they are
						// generated from root.
						WriteTextEntry(zip, SupportDiagnostics.FileName, diagnostics ?? SupportDiagnostics.Describe(root, null, null));
					}

					foreach (string file in Directory.EnumerateFiles(root, "*", SearchOption.AllDirectories))
					{
						string relative = Path.GetRelativePath(root, file);
						if (IsExcluded(relative, support))
							continue;

						string entry = DataPrefix + relative.Replace('\\', '/');
						try
						{
							// A ".bak" file counts when its ".xml" twin is a core file, e.g.
							// "clServer\clserversettings.bak" becomes
							// "clServer\clserversettings.xml", which is a core file.
							if (support && (IsCoreFile(relative)
								|| (relative.EndsWith(".bak", StringComparison.OrdinalIgnoreCase) && IsCoreFile(Path.ChangeExtension(relative, ".xml")))))
							{
								WriteTextEntry(zip, entry, BlankPasswords(File.ReadAllText(file)));
							}
							else
							{
								zip.CreateEntryFromFile(file, entry, CompressionLevel.Fastest);
							}
						}
						catch (Exception ex) when (ex is IOException || ex is UnauthorizedAccessException || ex is JsonException)
						{
							skipped?.Add(relative);
						}
					}

					foreach (var sample in manifest.SampleFolders)
					{
						foreach (string file in Directory.EnumerateFiles(sample.Path, "*", SearchOption.AllDirectories))
						{
							string relative = Path.GetRelativePath(sample.Path, file);
							// Support backups keep only a "ProzessLogs.json" at the sample
							// folder's root; the same name in a subfolder does not match.
							if (relative.EndsWith(".temp", StringComparison.OrdinalIgnoreCase))
								continue;
							if (support && !string.Equals(relative, "ProzessLogs.json", StringComparison.OrdinalIgnoreCase))
								continue;

							try
							{
								zip.CreateEntryFromFile(file, sample.Entry + "/" + relative.Replace('\\', '/'), CompressionLevel.Fastest);
							}
							catch (Exception ex) when (ex is IOException || ex is UnauthorizedAccessException)
							{
								// Skipped sample files are reported as the folder's last path
								// segment plus the relative path, not the full path.
								skipped?.Add(Path.Combine(Path.GetFileName(sample.Path), relative));
							}
						}
					}
				}

				File.Move(tempPath, zipPath, true);
				return manifest;
			}
			catch
			{
				try
				{
					if (File.Exists(tempPath))
						File.Delete(tempPath);
				}
				catch
				{
					// Best-effort cleanup; the original exception is more useful to callers.
				}
				throw;
			}
		}

		private static void WriteTextEntry(ZipArchive archive, string entryName, string text)
		{
			var entry = archive.CreateEntry(entryName, CompressionLevel.Fastest);
			using var stream = entry.Open();
			// Text entries are written as UTF-8 without a byte order mark.
			using var writer = new StreamWriter(stream, new UTF8Encoding(false));
			writer.Write(text);
		}

		private static string CreateSupportDiagnosticsText(BackupManifest manifest)
		{
			var builder = new StringBuilder();
			builder.AppendLine(AppInfo.AppNamePlusVersion + " Unterstützungssicherung");
			// The creation time is written with its UTC offset.
			builder.AppendLine($"Erstellt: {manifest.CreatedAt:yyyy-MM-dd HH:mm:ss zzz} | Arbeitsordner: {manifest.Root}");
			builder.AppendLine();
			builder.AppendLine("Sie enthält absichtlich keine " + string.Join(", ", SupportExcludedFiles) + "-Datei und kein Email-Temp-Verzeichnis.");
			builder.AppendLine("Mailbox-Passwörter wurden aus clserversettings.xml entfernt.");
			builder.AppendLine("Software-Update-Dateien und temporäre Dateien sind nicht enthalten.");
			builder.AppendLine("Diese Sicherung ist für den technischen Support gedacht.");
			builder.AppendLine();
			builder.AppendLine("Supportinformationen dürfen nicht an Unbekannte oder Dritte weitergegeben werden.");
			builder.AppendLine("Die Diagnosedatei listet die relevanten Unternehmensordner, Anleitungsdateien, Dokumentdialekte");
			builder.AppendLine("und regionalgruppierten Logdateien; einzelne KI-Saldoprotokolle werden nicht aufgezählt.");
			builder.AppendLine("Enthalten sind:");
			builder.AppendLine("- die Einstellungen des Arbeitsordners");
			builder.AppendLine("- die Verarbeitungsprotokolle");
			builder.AppendLine("- die Email-Vorlagen");
			builder.AppendLine("- die Servereinstellungen ohne Passwörter");
			builder.AppendLine("- die Prozessprotokolle der Beispielordner");
			builder.AppendLine("- die Diagnosedatei");
			builder.AppendLine();
			builder.AppendLine("Zum Wiederherstellen die Sicherung in der Anwendung auswählen.");
			builder.AppendLine("Die Verarbeitung muss dafür angehalten sein.");
			return builder.ToString();
		}

		/// <summary>Reads the backup manifest; returns <c>null</c> when the file is no backup.</summary>
		public static BackupManifest ReadManifest(string zipPath)
		{
			// A missing file, a non-zip file or bad JSON all give null, the same as a missing
			// manifest entry.
			try
			{
				using var zip = ZipFile.OpenRead(zipPath);
				var entry = zip.GetEntry(ManifestName);
				if (entry == null)
					return null;

				using var reader = new StreamReader(entry.Open(), Encoding.UTF8);
				return JsonSerializer.Deserialize<BackupManifest>(reader.ReadToEnd(), JsonOptions);
			}
			catch
			{
				return null;
			}
		}

		/// <summary>
		/// Writes the archive entries into <paramref name="root"/> and the recorded sample folders.
		/// </summary>
		public static void Restore(string zipPath, string root, BackupManifest manifest)
		{
			using var zip = ZipFile.OpenRead(zipPath);
			foreach (var entry in zip.Entries)
			{
				// Directory entries have an empty Name; folders are created from the file paths
				// instead.
				if (string.IsNullOrEmpty(entry.Name))
					continue;

				string baseFolder = null;
				string relative = null;
				if (entry.FullName.StartsWith(DataPrefix, StringComparison.OrdinalIgnoreCase))
				{
					baseFolder = root;
					relative = entry.FullName.Substring(DataPrefix.Length);
				}
				else if (entry.FullName.StartsWith(SamplesPrefix, StringComparison.OrdinalIgnoreCase))
				{
					// Matching on the entry plus "/" keeps "Beispielordner/1" from claiming
					// "Beispielordner/10/...". Sample entries not listed in the manifest are
					// skipped.
					var sample = manifest.SampleFolders.FirstOrDefault(f => entry.FullName.StartsWith(f.Entry + "/", StringComparison.OrdinalIgnoreCase));
					if (sample == null)
						continue;

					baseFolder = sample.Path;
					relative = entry.FullName.Substring(sample.Entry.Length + 1);
				}

				// Entries with neither prefix, such as the manifest, support text and diagnostics,
				// are not restored.
				if (baseFolder == null || string.IsNullOrEmpty(relative))
					continue;

				// The trailing separator stops a base of "C:\Data" from accepting
				// "C:\DataOther\x". Any target that resolves outside the base is skipped.
				string baseFull = Path.GetFullPath(baseFolder).TrimEnd(Path.DirectorySeparatorChar) + Path.DirectorySeparatorChar;
				string target = Path.GetFullPath(Path.Combine(baseFull, relative.Replace('/', Path.DirectorySeparatorChar)));
				if (!target.StartsWith(baseFull, StringComparison.OrdinalIgnoreCase))
					continue; // path traversal guard

				Directory.CreateDirectory(Path.GetDirectoryName(target));
				// Extracting to a temp file and then moving it replaces an existing target only
				// after the entry has been fully written.
				string extractPath = target + ".temp";
				entry.ExtractToFile(extractPath, true);
				File.Move(extractPath, target, true);
			}
		}
	}
}
