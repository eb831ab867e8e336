/*
 * Keeps a JSON file of the program versions that have run, each with its first and last sighting
 * time, holding at most 20 entries with the oldest first. Load only reads the file, while Record
 * reads it, adds the given version and writes the whole history back through a temporary file. I/O
 * and access errors on reading are retried and then logged, and unreadable JSON gives an empty
 * history. NewerThan and IsBackupAdvised use the entries to detect that a higher version ran
 * before the current one, and to advise a backup in that case.
 */
using System.IO;
using System.Text;
using Newtonsoft.Json;

namespace MelroLia;

public sealed class ProgramVersionHistory
{
    /// <summary>
    /// File name under the application data directory used when no path is passed.
    /// </summary>
    public const string FileName = "Versionen.json";
    public const int MaxEntries = 20;
    public const int ShownEntries = 3;

    public List<ProgramVersionUse> Entries { get; set; } = new List<ProgramVersionUse>();

    public ProgramVersionHistory()
    {
    }

    public static string GetDefaultPath()
    {
        return Path.Combine(AppData.GetAppDataDirectory(), FileName);
    }

    /// <summary>
    /// If reading fails, TryLoad's false result is ignored here and the empty history it created is
    /// returned.
    /// </summary>
    public static ProgramVersionHistory Load(string path = null)
    {
        TryLoad(path ?? GetDefaultPath(), out var history);

        return history;
    }

    private static bool TryLoad(string path, out ProgramVersionHistory history)
    {
        history = new ProgramVersionHistory();
        // I/O or access errors wait 100, 200, 300 and then 400 ms after attempts one to four, and
        // the fifth failure is logged and returns false. A missing file counts as success with an
        // empty history.
        for (int attempt = 1; ; attempt++)
        {
            try
            {
                if (!File.Exists(path))
                {
                    return true;
                }
                var text = File.ReadAllText(path, Encoding.UTF8);
                try
                {
                    var loaded = JsonConvert.DeserializeObject<ProgramVersionHistory>(text, Serializer.JsonSettings);
                    // A null result or null Entries keeps the empty history. Null items are
                    // removed so that the later methods can read every entry's fields.
                    if (loaded?.Entries != null)
                    {
                        loaded.Entries.RemoveAll(entry => entry == null);
                        history = loaded;
                    }
                }
                catch (JsonException e)
                {
                    ErrorLog.Instance.Add(new ErrorLogItem(e, FileName));
                }

                return true;
            }
            catch (Exception e) when (e is IOException or UnauthorizedAccessException)
            {
                if (attempt >= 5)
                {
                    ErrorLog.Instance.Add(new ErrorLogItem(e, FileName));
                    return false;
                }
                Thread.Sleep(100 * attempt);
            }
        }
    }

    public static ProgramVersionHistory Record(string version, DateTime? nowUtc = null, string path = null)
    {
        path ??= GetDefaultPath();
        // When the file cannot be read nothing is written, so a history that exists but is locked
        // is not replaced by one holding only the current version.
        if (!TryLoad(path, out var history))
        {
            return history;
        }
        try
        {
            history.Add(version, nowUtc ?? DateTime.UtcNow);
            Directory.CreateDirectory(Path.GetDirectoryName(path));
            FileHelper.WriteAllTextViaTemp(path, JsonConvert.SerializeObject(history, Formatting.Indented, Serializer.JsonSettings), new UTF8Encoding(encoderShouldEmitUTF8Identifier: false), true);
        }
        catch (Exception e)
        {
            ErrorLog.Instance.Add(new ErrorLogItem(e, FileName));
        }
        return history;
    }

    public void Add(string version, DateTime nowUtc)
    {
        // Only the newest entry is compared, so running 1.2, then 1.3, then 1.2 again gives three
        // entries and a version can appear more than once. Past 20 entries the oldest are removed
        // from the front.
        var last = Entries.LastOrDefault();
        if (last != null && last.Version == version)
        {
            last.LastSeenUtc = nowUtc;
        }
        else
        {
            Entries.Add(new ProgramVersionUse
            {
                Version = version,
                FirstSeenUtc = nowUtc,
                LastSeenUtc = nowUtc
            });
        }
        while (Entries.Count > MaxEntries)
        {
            Entries.RemoveAt(0);
        }
    }

    public ProgramVersionUse Current(string version)
    {
        var last = Entries.LastOrDefault();

        return last != null && last.Version == version ? last : null;
    }

    /// <summary>
    /// Returns the highest version above current, for example entries 1.2, 2.0 and 1.5 with current
    /// 1.5 give the 2.0 entry, or null if none is higher.
    /// </summary>
    public ProgramVersionUse NewerThan(string current)
    {
        ProgramVersionUse newer = null;
        foreach (var entry in Entries)
        {
            if (CompareVersions(entry.Version, current) > 0)
            {
                if (newer == null || CompareVersions(entry.Version, newer.Version) > 0)
                {
                    newer = entry;
                }
            }
        }

        return newer;
    }

    /// <summary>
    /// True only when a higher version has been recorded, the newest entry is the current version,
    /// and the last backup is earlier than that entry's first sighting.
    /// </summary>
    public bool IsBackupAdvised(string current, DateTime lastBackupUtc)
    {
        if (NewerThan(current) == null)
        {
            return false;
        }
        var currentEntry = Current(current);

        return currentEntry != null && lastBackupUtc.ToUtc() < currentEntry.FirstSeenUtc.ToUtc();
    }

    /// <summary>
    /// Entries are listed newest first, at most max of them. The label is added only to the newest
    /// entry, and only if it matches current.
    /// </summary>
    public string ToText(string current, string currentLabel, Func<DateTime, string> format, int max = int.MaxValue)
    {
        var builder = new StringBuilder();
        var last = Entries.LastOrDefault();
        foreach (var entry in Entries.AsEnumerable().Reverse().Take(max))
        {
            builder.Append(entry.Version);
            if (entry == last && entry.Version == current)
            {
                builder.Append(" (").Append(currentLabel).Append(')');
            }
            builder.Append(" – ").Append(format(entry.FirstSeenUtc)).Append(" … ").Append(format(entry.LastSeenUtc)).AppendLine();
        }

        return builder.ToString().TrimEnd();
    }

    /// <summary>
    /// Parseable versions compare numerically, so 1.10 is above 1.9, and any parseable string sorts
    /// above an unparseable one. Two unparseable strings compare ordinally.
    /// </summary>
    public static int CompareVersions(string a, string b)
    {
        bool aOk = Version.TryParse(a, out var va);
        bool bOk = Version.TryParse(b, out var vb);
        if (aOk && bOk)
        {
            return va.CompareTo(vb);
        }
        if (aOk)
        {
            return 1;
        }
        if (bOk)
        {
            return -1;
        }

        return string.CompareOrdinal(a, b);
    }
}

public sealed class ProgramVersionUse
{
    public string Version { get; set; } = string.Empty;
    public DateTime FirstSeenUtc { get; set; }
    public DateTime LastSeenUtc { get; set; }
}
