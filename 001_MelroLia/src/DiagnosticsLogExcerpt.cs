using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Text;

namespace MelroLia;

/// <summary>
/// Builds a "last N hours" excerpt of the diagnostics log files, reading each log
/// file together with its backup predecessor.
/// </summary>
public static class DiagnosticsLogExcerpt
{
	public const int cDefaultWindowHours = 48;
	public const int cDefaultMaxLinesPerFile = 3000;

	public static readonly string[] LogFileNames = new string[]
	{
		dje_zT4FDWNJ2LGM6Y7KLQ3JSGDZ9W3XUN9667S_ejd.dje_zUDCQ73NU_ejd(1760345909)
	};

	/// <summary>
	/// Builds the full report section for all log files: for each one, include
	/// lines whose parsed timestamp is &gt;= nowLocal - window (last N hours).
	/// Lines that cannot be parsed inside an already-included block are kept
	/// so tracebacks stay complete.
	/// Caps output at maxLinesPerFile per file (takes the tail = most recent lines).
	/// Missing or unreadable files are noted but do not fail the whole report.
	/// </summary>
	public static string BuildReportSections(string appDataDirectory, System.DateTime nowLocal, System.TimeSpan window, int maxLinesPerFile)
	{
		System.Text.StringBuilder report = new StringBuilder();
		// With nowLocal at 12:00 and a 48-hour window, lines stamped from 12:00 two days earlier
		// onward qualify.
		System.DateTime datCutoff = nowLocal - window;
		foreach (var strFile in LogFileNames)
		{
			report.Append(dje_zT4FDWNJ2LGM6Y7KLQ3JSGDZ9W3XUN9667S_ejd.dje_zUDCQ73NU_ejd(1760345942)).Append(strFile).Append(dje_zT4FDWNJ2LGM6Y7KLQ3JSGDZ9W3XUN9667S_ejd.dje_zUDCQ73NU_ejd(1760345977)).Append(System.Environment.NewLine);
			// The cast truncates the shown hours, so a 36.5-hour window prints as 36.
			report.Append(dje_zT4FDWNJ2LGM6Y7KLQ3JSGDZ9W3XUN9667S_ejd.dje_zUDCQ73NU_ejd(1760346002)).Append(datCutoff.ToString(dje_zT4FDWNJ2LGM6Y7KLQ3JSGDZ9W3XUN9667S_ejd.dje_zUDCQ73NU_ejd(1760346017), System.Globalization.CultureInfo.InvariantCulture))
				.Append(dje_zT4FDWNJ2LGM6Y7KLQ3JSGDZ9W3XUN9667S_ejd.dje_zUDCQ73NU_ejd(1760346047)).Append(((int)window.TotalHours).ToString(System.Globalization.CultureInfo.InvariantCulture))
				.Append(dje_zT4FDWNJ2LGM6Y7KLQ3JSGDZ9W3XUN9667S_ejd.dje_zUDCQ73NU_ejd(1760346063)).Append(maxLinesPerFile.ToString(System.Globalization.CultureInfo.InvariantCulture)).Append(dje_zT4FDWNJ2LGM6Y7KLQ3JSGDZ9W3XUN9667S_ejd.dje_zUDCQ73NU_ejd(1760346085)).Append(System.Environment.NewLine);
			try
			{
				// A null directory becomes empty, which leaves the bare file name resolved against
				// the current directory.
				string strFullPath = System.IO.Path.Combine(appDataDirectory ?? string.Empty, strFile);
				List<string> lstNewest = ExtractRecentLines(strFullPath, datCutoff, maxLinesPerFile);
				// Null means neither the log nor its backup exists; an empty list means nothing
				// falls inside the window.
				if (lstNewest == null)
				{
					report.Append(dje_zT4FDWNJ2LGM6Y7KLQ3JSGDZ9W3XUN9667S_ejd.dje_zUDCQ73NU_ejd(1760346103)).Append(System.Environment.NewLine);
				}
				else if (lstNewest.Count == 0)
				{
					report.Append(dje_zT4FDWNJ2LGM6Y7KLQ3JSGDZ9W3XUN9667S_ejd.dje_zUDCQ73NU_ejd(1760345617)).Append(System.Environment.NewLine);
				}
				else
				{
					foreach (var strLine in lstNewest)
					{
						report.Append(strLine).Append(System.Environment.NewLine);
					}
				}
			}
			catch (System.Exception exc)
			{
				// A read failure is written into this file's section so the remaining files still
				// get reported.
				report.Append(dje_zT4FDWNJ2LGM6Y7KLQ3JSGDZ9W3XUN9667S_ejd.dje_zUDCQ73NU_ejd(1760345659)).Append(exc.Message).Append(')').Append(System.Environment.NewLine);
			}
			report.Append(dje_zT4FDWNJ2LGM6Y7KLQ3JSGDZ9W3XUN9667S_ejd.dje_zUDCQ73NU_ejd(1760345690)).Append(strFile).Append(dje_zT4FDWNJ2LGM6Y7KLQ3JSGDZ9W3XUN9667S_ejd.dje_zUDCQ73NU_ejd(1760345977)).Append(System.Environment.NewLine).Append(System.Environment.NewLine);
		}
		return report.ToString();
	}

	/// <summary>
	/// Scans the backup file first and then the file itself and returns the lines
	/// at or after the cut-off, with a leading truncation notice if maxLines was
	/// exceeded (latest entries are kept).
	/// Returns null if neither file exists.
	/// </summary>
	public static System.Collections.Generic.List<string> ExtractRecentLines(string path, System.DateTime since, int maxLines)
	{
		string bakPath = path + dje_zT4FDWNJ2LGM6Y7KLQ3JSGDZ9W3XUN9667S_ejd.dje_zUDCQ73NU_ejd(1760345727);
		bool existsPath = System.IO.File.Exists(path);
		bool existsBak = System.IO.File.Exists(bakPath);
		if (!existsPath && !existsBak) { return null; }

		List<string> lines = new List<string>();
		// The backup holds the older entries, so scanning it first keeps the combined list in time
		// order.
		if (existsBak) { ScanFile(bakPath, since, lines); }
		if (existsPath) { ScanFile(path, since, lines); }

		// A cap of zero or less disables trimming. For example, 3500 lines with a cap of 3000 drop
		// the oldest 500 and prepend a notice giving 500.
		if (maxLines > 0 && lines.Count > maxLines)
		{
			int infKeep = lines.Count - maxLines;
			lines.RemoveRange(0, infKeep);
			// The notice is inserted after trimming, so a capped result holds maxLines + 1 lines.
			lines.Insert(0, dje_zT4FDWNJ2LGM6Y7KLQ3JSGDZ9W3XUN9667S_ejd.dje_zUDCQ73NU_ejd(1760345738) + infKeep.ToString(System.Globalization.CultureInfo.InvariantCulture) + dje_zT4FDWNJ2LGM6Y7KLQ3JSGDZ9W3XUN9667S_ejd.dje_zUDCQ73NU_ejd(1760345750));
		}
		return lines;
	}

	private static void ScanFile(string filePath, System.DateTime since, List<string> outLines)
	{
		// Sharing read, write and delete lets the log be read while it is still being written,
		// moved or pruned.
		using (var stream = new System.IO.FileStream(filePath, System.IO.FileMode.Open, System.IO.FileAccess.Read, System.IO.FileShare.ReadWrite | System.IO.FileShare.Delete))
		using (var reader = new System.IO.StreamReader(stream, System.Text.Encoding.UTF8, true))
		{
			// Reset per file, so lines before the first timestamp in a file are never included.
			bool include = false;
			string str;
			while ((str = reader.ReadLine()) != null)
			{
				if (TryParseTimestamp(str, out System.DateTime timestamp))
				{
					include = timestamp >= since;
				}
				// else: include depends on the current block marker
				if (include) { outLines.Add(str); }
			}
		}
	}

	/// <summary>
	/// Parses the 19-character timestamp enclosed by '[' at position 0 and ']' at
	/// position 20. Returns false for lines that do not start with such a prefix.
	/// </summary>
	public static bool TryParseTimestamp(string line, out System.DateTime timestamp)
	{
		timestamp = default;
		// The length check comes first so that reading positions 0 and 20 cannot go out of range.
		if (line == null || line.Length < 21 || line[0] != '[' || line[20] != ']') { return false; }
		return System.DateTime.TryParseExact(
			line.Substring(1, 19),
			dje_zT4FDWNJ2LGM6Y7KLQ3JSGDZ9W3XUN9667S_ejd.dje_zUDCQ73NU_ejd(1760346017),
			System.Globalization.CultureInfo.InvariantCulture,
			System.Globalization.DateTimeStyles.None,
			out timestamp);
	}
}
