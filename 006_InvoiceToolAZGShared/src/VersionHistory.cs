using System.Text;
using System.Text.Json;

namespace PrisaRel;

/// <summary>Alle Versionen, mit denen wann gearbeitet wurde.</summary>
public sealed class VersionHistory
{
    public const string FileName = "Versionen.json";

    /// <summary>So viele Versionen werden höchstens gemerkt.</summary>
    public const int MaxEntries = 20;

    /// <summary>Vorgesehene Anzahl angezeigter Einträge.</summary>
    public const int ShownEntries = 3;

    /// <summary>
    /// Entries run oldest first, and the last one is the version used most recently. Add, Current
    /// and ToText rely on this order.
    /// </summary>
    public List<VersionUse> Entries { get; set; } = new();

    static readonly JsonSerializerOptions JsonOptions = new() { WriteIndented = true };

    public static string PathIn(string root) => Path.Combine(root, FileName);

    /// <summary>Eine beschädigte Datei darf die Datenbasis nicht unbrauchbar machen.</summary>
    public static VersionHistory Load(string root)
    {
        try
        {
            var path = PathIn(root);
            if (File.Exists(path))
                return JsonSerializer.Deserialize<VersionHistory>(File.ReadAllText(path), JsonOptions)
                       ?? new VersionHistory();
        }
        catch (Exception ex)
        {
            ErrorLog.Write(nameof(VersionHistory), ex);
        }
        return new VersionHistory();
    }

    /// <summary>Über .tmp und Move, damit ein Abbruch die Datei nicht halb leer zurücklässt.</summary>
    public void Save(string root)
    {
        Directory.CreateDirectory(root);
        var path = PathIn(root);
        // Each save writes its own temporary file, so two saves never share one.
        var tmp = path + ".tmp-" + Guid.NewGuid().ToString("N") + ".tmp";
        File.WriteAllText(tmp, JsonSerializer.Serialize(this, JsonOptions), new UTF8Encoding(false));
        // The existing file stays untouched until the new content is fully written and moved over
        // it.
        File.Move(tmp, path, true);
    }

    /// <summary>Merkt die laufende Version. Kann nicht scheitern; Fehler landen im Log.</summary>
    public static VersionHistory Record(string root, string version, DateTime? nowUtc = null)
    {
        // Load does not throw, so only Add or Save failures reach the catch. If Save fails, the
        // returned history still holds the new entry in memory.
        var h = Load(root);
        try
        {
            h.Add(version, nowUtc ?? DateTime.UtcNow);
            h.Save(root);
        }
        catch (Exception ex)
        {
            ErrorLog.Write(nameof(VersionHistory), ex);
        }
        return h;
    }

    /// <summary>Eine Version mit anderer Schreibweise gilt als neu.</summary>
    public void Add(string version, DateTime nowUtc)
    {
        var last = Entries.LastOrDefault();
        // Only the last entry is compared, and the comparison is ordinal. Going 1.2 → 1.3 → 1.2
        // therefore gives three entries, and "1.2" vs "1.2.0" gives two.
        if (last != null && last.Version == version)
        {
            last.LastSeenUtc = nowUtc;
            return;
        }

        Entries.Add(new VersionUse { Version = version, FirstSeenUtc = nowUtc, LastSeenUtc = nowUtc });

        // The oldest entries go first. With 20 stored, adding a 21st removes index 0.
        while (Entries.Count > MaxEntries)
            Entries.RemoveAt(0);
    }

    /// <summary>Der Eintrag der laufenden Version, sonst null.</summary>
    public VersionUse? Current(string version)
    {
        var last = Entries.LastOrDefault();
        return last != null && last.Version == version ? last : null;
    }

    /// <summary>Die höchste jemals verwendete Version, die neuer als die laufende ist.</summary>
    public VersionUse? NewerThan(string current)
    {
        VersionUse? best = null;
        foreach (var e in Entries)
        {
            // Ranking uses the parsed version, not list position, so after a downgrade from 2.0
            // the 2.0 entry is still found.
            if (CompareVersions(e.Version, current) <= 0) continue;
            if (best == null || CompareVersions(e.Version, best.Version) > 0) best = e;
        }
        return best;
    }

    /// <summary>Sichern wird empfohlen, wenn es eine neuere Version gab und seit der ersten Nutzung der laufenden kein Backup entstand.</summary>
    public bool IsBackupAdvised(string current, DateTime lastBackupUtc)
        => NewerThan(current) != null
           && Current(current) is { } own
           && lastBackupUtc < own.FirstSeenUtc;

    /// <summary>Neueste zuerst, höchstens max Einträge; die laufende Version wird gekennzeichnet.</summary>
    public string ToText(string current, string currentLabel, Func<DateTime, string> formatLocal, int max = int.MaxValue)
    {
        var sb = new StringBuilder();
        var last = Entries.LastOrDefault();
        foreach (var e in Entries.AsEnumerable().Reverse().Take(max))
        {
            sb.Append(e.Version);
            // Only the last entry gets the label, and only if its version matches. An earlier
            // entry with the same string stays unmarked.
            if (ReferenceEquals(e, last) && e.Version == current)
                sb.Append(" (").Append(currentLabel).Append(')');
            sb.Append("  ").Append(formatLocal(e.FirstSeenUtc))
              .Append(" – ").Append(formatLocal(e.LastSeenUtc)).AppendLine();
        }
        // Removes the trailing newline. An empty history yields an empty string.
        return sb.ToString().TrimEnd();
    }

    /// <summary>Eine nicht lesbare Version gilt als älter als eine lesbare; zwei nicht lesbare werden ordinal verglichen.</summary>
    public static int CompareVersions(string a, string b)
    {
        var pa = Version.TryParse(a, out var va);
        var pb = Version.TryParse(b, out var vb);
        if (pa && pb) return va!.CompareTo(vb);
        if (pa) return 1;
        if (pb) return -1;
        return string.CompareOrdinal(a, b);
    }
}

/// <summary>Eine Version und die Zeitspanne, in der sie genutzt wurde.</summary>
public sealed class VersionUse
{
    public string Version { get; set; } = "";
    public DateTime FirstSeenUtc { get; set; }
    public DateTime LastSeenUtc { get; set; }
}
