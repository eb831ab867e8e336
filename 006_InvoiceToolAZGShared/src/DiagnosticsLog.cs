using System.Text;

namespace PrisaRel;

/// <summary>
/// Kleines zentrales Debugging-Protokoll des Programms
/// (<c>Diagnose.log</c> im Unterordner <see cref="AppInfo.OutFolderName"/>,
/// eine Zeile je Ereignis).
///
/// Die Datei ist eine Gemeinschaftsressource aller gleichzeitig laufenden
/// Prozesse. Daher werden schreibende Threads innerhalb des Prozesses
/// serialisiert, die Datei mit Lese-, Schreib- und Löschfreigabe geöffnet und
/// ab 1 MB rotiert.
/// </summary>
public static class DiagnosticsLog
{
    /// <summary>Ist die Datei größer, wird sie beim nächsten Schreiben rotiert.</summary>
    public const long MaxBytes = 1_000_000;

    /// <summary>Dateiname (im Unterordner <see cref="AppInfo.OutFolderName"/>).</summary>
    public const string FileName = "Diagnose.log";

    /// <summary>
    /// Serializes only the threads of this process. Other processes are coordinated by the share
    /// flags and the retry loop below.
    /// </summary>
    private static readonly object Sync = new();

    /// <summary>Vollständiger Pfad der Diagnosedatei bei gegebener Wurzel.</summary>
    public static string FilePath(string root) =>
        Path.Combine(root, AppInfo.OutFolderName, FileName);

    /// <summary>
    /// Schreibt eine Zeile (<b>immer anhängen</b>, nie überschreiben).
    /// Fehler beim Schreiben werden verschluckt (das Protokoll darf nie die
    /// Arbeit abbrechen). Mehrere Prozesse und Threads teilen die Datei:
    /// interne Serialisierung plus IO-Retry verhindern überlappende oder halb
    /// geschriebene Zeilen.
    /// </summary>
    public static void Write(string source, string message) => Write(ErrorLog.Root, source, message);

    public static void Write(string root, string source, string message)
    {
        try
        {
            lock (Sync)
            {
                var path = FilePath(root);
                Directory.CreateDirectory(Path.GetDirectoryName(path)!);
                try
                {
                    // Zu groß: als .bak beiseitelegen (einfach umbenennen).
                    if (File.Exists(path) && new FileInfo(path).Length > MaxBytes)
                    {
                        // Only one backup is kept, so an older .bak is replaced. If the move
                        // fails, the line is still appended to the oversized file.
                        File.Move(path, Path.ChangeExtension(path, ".bak"), overwrite: true);
                    }
                }
                catch
                {
                    // wird beim nächsten Schreiben erneut versucht
                }

                var line = $"{DateTime.Now:yyyy-MM-dd HH:mm:ss.fff}\t{AppInfo.Version}\t{source}\t{Environment.ProcessId}\t{message}{Environment.NewLine}";
                var bytes = new UTF8Encoding(false).GetBytes(line);
                // Up to 5 attempts, 20 ms apart, so a locked file costs about 100 ms while holding
                // the lock. After that the line is dropped.
                for (var attempt = 0; attempt < 5; attempt++)
                {
                    // Only IOException is retried. Any other exception ends the write at the outer
                    // catch.
                    try
                    {
                        // Delete sharing lets another process rename the file for rotation while
                        // this one still has it open.
                        using var stream = new FileStream(path, FileMode.Append, FileAccess.Write,
                            FileShare.ReadWrite | FileShare.Delete);
                        stream.Write(bytes, 0, bytes.Length);
                        return;
                    }
                    catch (IOException)
                    {
                        Thread.Sleep(20);
                    }
                }
            }
        }
        catch
        {
            // Protokoll ist best-effort: die Verarbeitung läuft weiter.
        }
    }
}
