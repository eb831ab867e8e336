/*
 * Empties the program's temporary view folders. Clean resolves each known folder under the temp
 * root and the program folder, then adds up the files CleanFolder deleted. CleanFolder deletes
 * files first so that subfolders can become empty, then removes the empty ones. It swallows every
 * failure, so cleanup never throws.
 */
namespace PrisaRel;

/// <summary>Temporäre Ordner für Ansichten.</summary>
public static class ViewTemp
{
    public const string Receipts = "Sichtbeleg";
    public const string Drafts   = "Entwuerfe";
    public const string Reports  = "Pruefberichte";

    static readonly string[] Known = { Receipts, Drafts, Reports };

    /// <summary>Pfad eines Unterordners im temporären Programmordner.</summary>
    public static string Folder(string name, string? tempPath = null)
        => Path.Combine(tempPath ?? Path.GetTempPath(), TempFolderNameCore.AppRoot, name);

    /// <summary>Leert alle bekannten Ordner und liefert die Zahl gelöschter Dateien.</summary>
    public static int Clean(string? tempPath = null)
    {
        var n = 0;
        foreach (var name in Known)
            n += CleanFolder(Folder(name, tempPath));
        return n;
    }

    /// <summary>Löscht alle Dateien und danach leere Unterordner; Fehler werden übergangen.</summary>
    public static int CleanFolder(string folder)
    {
        var deleted = 0;
        try
        {
            if (!Directory.Exists(folder)) return 0;

            foreach (var f in Directory.GetFiles(folder, "*", SearchOption.AllDirectories))
            {
                // Attributes are reset first so read-only files can be deleted too; a file that
                // still fails is skipped and not counted.
                try { File.SetAttributes(f, FileAttributes.Normal); File.Delete(f); deleted++; }
                catch { }
            }

            // Longest paths first means children go before their parents, so a parent emptied this
            // way is deleted too; the root folder itself stays.
            foreach (var d in Directory.GetDirectories(folder, "*", SearchOption.AllDirectories)
                                      .OrderByDescending(p => p.Length))
            {
                try { if (!Directory.EnumerateFileSystemEntries(d).Any()) Directory.Delete(d); }
                catch { }
            }
        }
        catch { }

        return deleted;
    }
}
