/*
 * Appends one timestamped line per error, with the app version, context and optional exception
 * type and message, to a text file under Root. Writes and clears share one lock, and their
 * failures are swallowed.
 */
using System;
using System.IO;

namespace PrisaRel
{
    /// <summary>
    /// Sammelt kurze Fehlerzeilen aller AZG-Apps in DATA\.iDMS\AZGErrors.txt.
    /// Bei mehr als 2 MB wird die Datei per Move auf .old rotiert.
    /// </summary>
    public static class ErrorLog
    {
        /// <summary>
        /// Shared by Write and Clear so that rotation, appending and deleting don't interleave
        /// within this process.
        /// </summary>
        private static readonly object Sync = new object();

        public static string Root { get; set; } = ProfileStore.DefaultRoot;
        public static string FilePath => Path.Combine(Root, ".iDMS", "AZGErrors.txt");

        /// <summary>Setzt die Fehlerzeilen zurueck.</summary>
        public static void Clear()
        {
            lock (Sync)
                foreach (string file in new[] { FilePath, Path.ChangeExtension(FilePath, ".old") })
                    try { if (File.Exists(file)) File.Delete(file); } catch { }
        }

        public static void Write(string context, Exception ex = null)
        {
            try
            {
                lock (Sync)
                {
                    string path = FilePath;
                    Directory.CreateDirectory(Path.GetDirectoryName(path));
                    // Past 2,000,000 bytes the file replaces any existing .old copy, so one older
                    // generation remains and the next append starts a new file.
                    if (File.Exists(path) && new FileInfo(path).Length > 2000000)
                        File.Move(path, Path.ChangeExtension(path, ".old"), true);
                    var line = new System.Text.StringBuilder();
                    line.Append('[').Append(DateTime.Now.ToString("yyyy-MM-dd HH:mm:ss")).Append("] v")
                        .Append(AppInfo.Version).Append(" | ").Append(context);
                    if (ex != null) line.Append(": ").Append(ex.GetType().Name).Append(": ").Append(ex.Message);
                    line.AppendLine();
                    // Writes UTF-8 without a byte-order mark.
                    File.AppendAllText(path, line.ToString(), new System.Text.UTF8Encoding(false));
                }
            }
            catch { }
        }
    }
}
