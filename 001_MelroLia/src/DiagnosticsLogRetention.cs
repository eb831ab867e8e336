using System.Collections.Generic;
using System.IO;
using System.Text;

namespace MelroLia;

/// <summary>
/// Keeps the diagnostics log within a maximum age: a log whose first entry is too old
/// is moved to the backup file, and the backup file is pruned to the entries in the window.
/// </summary>
public static class DiagnosticsLogRetention
{
	/// <summary>
	/// Returns the number of lines pruned from the backup, or 0 when the path is empty or pruning
	/// fails. The live log is never pruned, only moved whole.
	/// </summary>
	public static int Apply(string logPath, System.DateTime nowLocal, System.TimeSpan maxAge)
	{
		if (string.IsNullOrEmpty(logPath)) { return 0; }
		System.DateTime datCutoff = nowLocal - maxAge;
		string bakPath = logPath + dje_zT4FDWNJ2LGM6Y7KLQ3JSGDZ9W3XUN9667S_ejd.dje_zUDCQ73NU_ejd(1760345727);
		try
		{
			System.DateTime? firstTimestamp = GetFirstTimestamp(logPath);
			// Rotation depends only on the log's first entry. A log without any timestamp never
			// rotates, and a rotated log replaces any earlier backup.
			if (firstTimestamp.HasValue && firstTimestamp.Value < datCutoff)
			{
				if (System.IO.File.Exists(bakPath)) { System.IO.File.Delete(bakPath); }
				System.IO.File.Move(logPath, bakPath);
			}
		}
		catch
		{
		}
		// Rotation failures are ignored so that pruning still runs on whatever backup exists.
		try
		{
			return PruneFile(bakPath, datCutoff);
		}
		catch
		{
			return 0;
		}
	}

	public static System.DateTime? GetFirstTimestamp(string path)
	{
		if (!System.IO.File.Exists(path)) { return null; }
		using (var stream = new System.IO.FileStream(path, System.IO.FileMode.Open, System.IO.FileAccess.Read, System.IO.FileShare.ReadWrite | System.IO.FileShare.Delete))
		using (var reader = new System.IO.StreamReader(stream, System.Text.Encoding.UTF8))
		{
			string str;
			while ((str = reader.ReadLine()) != null)
			{
				if (DiagnosticsLogExcerpt.TryParseTimestamp(str, out System.DateTime timestamp))
				{
					return timestamp;
				}
			}
			return null;
		}
	}

	/// <summary>
	/// Removes the entries older than the cut-off from the file and returns the number of
	/// removed lines. Lines without a timestamp stay with the entry they follow; lines before
	/// the first entry go with that entry. The file is deleted when nothing is left.
	/// </summary>
	public static int PruneFile(string path, System.DateTime cutoff)
	{
		if (!System.IO.File.Exists(path)) { return 0; }

		List<string> allLines = new List<string>();
		using (var stream = new System.IO.FileStream(path, System.IO.FileMode.Open, System.IO.FileAccess.Read, System.IO.FileShare.ReadWrite | System.IO.FileShare.Delete))
		using (var reader = new System.IO.StreamReader(stream, System.Text.Encoding.UTF8))
		{
			string str;
			while ((str = reader.ReadLine()) != null)
			{
				allLines.Add(str);
			}
		}

		List<string> keptLines = new List<string>();
		List<string> leadingLines = new List<string>();
		// Stays null until the first timestamped line. Lines seen before then are held back and
		// share that first entry's decision.
		bool? include = null;
		foreach (var strLine in allLines)
		{
			if (DiagnosticsLogExcerpt.TryParseTimestamp(strLine, out System.DateTime timestamp))
			{
				include = timestamp >= cutoff;
				if (leadingLines.Count > 0)
				{
					if (include.Value) { keptLines.AddRange(leadingLines); }
					leadingLines.Clear();
				}
				if (include.Value) { keptLines.Add(strLine); }
			}
			else if (!include.HasValue)
			{
				leadingLines.Add(strLine);
			}
			else if (include.Value)
			{
				keptLines.Add(strLine);
			}
		}
		// A file with no timestamp at all is left untouched.
		if (!include.HasValue) { return 0; }

		int removedCount = allLines.Count - keptLines.Count;
		if (removedCount == 0) { return 0; }
		if (keptLines.Count == 0)
		{
			System.IO.File.Delete(path);
			return removedCount;
		}

		System.Text.StringBuilder content = new StringBuilder();
		foreach (var strLine in keptLines)
		{
			content.Append(strLine).Append(System.Environment.NewLine);
		}
		// Written as UTF-8 without a byte order mark, with every line ending in
		// Environment.NewLine.
		FileHelper.WriteAllTextViaTemp(path, content.ToString(), new System.Text.UTF8Encoding(false), true);
		return removedCount;
	}
}
