#nullable enable
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;

namespace PrisaRel;

// Which .azgbackup files are kept in the backup folder: the number comes from
// BackupOptions.MaxCount, the timestamp (DateFormat) is read back from the
// file name, where BackupManager.FileNameFor puts it (at the end of the name).

public static class BackupRetention
{
    public const string DateFormat = "yyyy-MM-dd HH-mm-ss";

    public static DateTime? ParseTimestamp(string path)
    {
        var name = Path.GetFileNameWithoutExtension(path);
        if (name.Length < DateFormat.Length)
            return null;
        return DateTime.TryParseExact(name[^DateFormat.Length..], DateFormat, CultureInfo.InvariantCulture, DateTimeStyles.None, out var stamp) ? stamp : null;
    }

    /// <summary>Pure: which files to delete when only the newest maxCount stay.</summary>
    public static List<string> SelectOutdated(IEnumerable<string> files, int maxCount) =>
        files.Select(f => (Stamp: ParseTimestamp(f), Path: f))
             .Where(x => x.Stamp.HasValue)
             .OrderByDescending(x => x.Stamp!.Value)
             .Skip(Math.Max(1, maxCount))
             .Select(x => x.Path)
             .ToList();

    public static void RemoveOutdated(string folder, int maxCount)
    {
        try
        {
            if (string.IsNullOrWhiteSpace(folder) || !Directory.Exists(folder))
                return;
            foreach (var path in SelectOutdated(Directory.EnumerateFiles(folder, BackupManager.FilePattern), maxCount))
            {
                try { File.Delete(path); }
                catch (Exception ex) { ErrorLog.Write(Texts.CouldNotDeleteBackup + path, ex); }
            }
            // Leftovers of an interrupted backup, older than a day.
            foreach (var tmp in Directory.EnumerateFiles(folder, "Backup 20*.azgbackup.tmp"))
            {
                try { if (DateTime.UtcNow - File.GetLastWriteTimeUtc(tmp) > TimeSpan.FromDays(1)) File.Delete(tmp); } catch { }
            }
        }
        catch (Exception ex) { ErrorLog.Write(Texts.OldBackupsCheckFailed, ex); }
    }
}
