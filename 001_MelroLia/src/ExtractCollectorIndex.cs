using System.Security.Cryptography;
using System.Text;

namespace MelroLia
{
    // Persistiert einen LAUFÜBERGREIFENDEN Inhalts-Index über alle bekannten WinAxpFactories-
    // Collector-Ordner. Pro Ordner eine Datei im AppData, Header (vollständiger Ordnerpfad +
    // Collector-Hash), darunter die Keys der bekannten Belege. Stimmen Pfad und Collector-Hash
    // noch, ist die erste Bearbeitung nach einem Programmstart sofort fertig (Delta-Mode).
    public static class ExtractCollectorIndex
    {
        public const string cFolderName = "ExtractIndex";

        // Key einer Datei (Content-Key bevorzugt, Datei-Hash als Fallback). Null, wenn kein
        // eindeutiger Beleg identifizierbar ist.
        public static string? BuildKey(InvoiceFileInfo? info)
        {
            if (info == null)
                return null;
            // The content key takes precedence, so the same receipt saved under different file
            // bytes still maps to one key. The file hash applies only when there is no content
            // key.
            string? content = info.GetContentKey();
            if (!String.IsNullOrEmpty(content))
                return MakeSafe("content:" + content);
            string hash = info.GetHash();
            if (!String.IsNullOrEmpty(hash))
                return MakeSafe("file:" + hash);
            return null;
        }

        // CR/LF steuern das Zeilenformat des Index-Files (ein Key pro Zeile) – ein Key darf
        // sie nicht enthalten. CR/LF werden daher zu Leerzeichen gemacht.
        private static string MakeSafe(string key)
        {
            return key.Replace('\r', ' ').Replace('\n', ' ');
        }

        /// <summary>
        /// Gives 64 uppercase hex characters. TryLoadKeys compares the stored collector hash
        /// case-insensitively, so the hex case does not matter.
        /// </summary>
        public static string ComputeHash(byte[] content)
        {
            return Convert.ToHexString(SHA256.HashData(content));
        }

        public static string ComputeFileHash(string path)
        {
            // FileShare.ReadWrite lets hashing proceed while another process still has the file
            // open for writing.
            using (FileStream fs = new FileStream(path, FileMode.Open, FileAccess.Read, FileShare.ReadWrite))
                return Convert.ToHexString(SHA256.HashData(fs));
        }

        public static string GetIndexPath(string collectorPath)
        {
            // Resolving and lowercasing the path first lets "C:\Data\In" and "c:\data\.\in" share
            // one index file. The name is always 64 hex characters plus ".txt", whatever the path
            // length.
            string normalizedPath = Path.GetFullPath(collectorPath).ToLowerInvariant();
            string fileName = Convert.ToHexString(SHA256.HashData(Encoding.UTF8.GetBytes(normalizedPath))) + ".txt";
            return Path.Combine(AppData.GetAppDataPath(ZXP.RebexZip.Secrets.s00014), fileName);
        }

        // Keys aus dem zuletzt am Ordner-Scan gebauten Ergebnis – Basis für den Delta-Mode.
        public static HashSet<string>? TryLoadKeys(string collectorPath, string collectorContentHash)
        {
            try
            {
                string indexPath = GetIndexPath(collectorPath);
                if (!File.Exists(indexPath))
                    return null;

                string[] lines = File.ReadAllLines(indexPath, Encoding.UTF8);
                if (lines.Length < 2)
                    return null;

                // Pfad und Collector-Hash müssen unverändert sein – sonst wird ein voller Scan erzwungen.
                if (!String.Equals(lines[0], Path.GetFullPath(collectorPath), StringComparison.OrdinalIgnoreCase))
                    return null;
                if (!String.Equals(lines[1], collectorContentHash, StringComparison.OrdinalIgnoreCase))
                    return null;

                // Keys compare ordinally, unlike the case-insensitive header. Empty lines, such as
                // a trailing one, are skipped.
                HashSet<string> keys = new HashSet<string>(StringComparer.Ordinal);
                for (int i = 2; i < lines.Length; i++)
                    if (lines[i].Length > 0)
                        keys.Add(lines[i]);
                return keys;
            }
            catch (Exception e)
            {
                // Any read or parse error yields null, which forces a full scan.
                ErrorLog.Instance.Add(new ErrorLogItem(e));
                return null;
            }
        }

        // Keys mit dem aktuellen Collector-Hash persistieren. Schreibfehler
        // (gesperrter Ordner, volles Laufwerk) werden nur geloggt – der Index bleibt eine reine
        // Optimierung.
        public static void TrySave(string collectorPath, string collectorContentHash, IEnumerable<string> keys)
        {
            try
            {
                StringBuilder sb = new StringBuilder();
                // Header order must match TryLoadKeys: path first, hash second. Keys come through
                // BuildKey, so none contains CR/LF and each stays on one line.
                sb.AppendLine(Path.GetFullPath(collectorPath));
                sb.AppendLine(collectorContentHash);
                foreach (string key in keys)
                    sb.AppendLine(key);

                string indexPath = GetIndexPath(collectorPath);
                // The AppData subfolder may not exist before the first save.
                Directory.CreateDirectory(Path.GetDirectoryName(indexPath)!);
                FileHelper.WriteAllTextViaTemp(indexPath, sb.ToString(), Encoding.UTF8, true);
            }
            catch (Exception e)
            {
                ErrorLog.Instance.Add(new ErrorLogItem(e));
            }
        }
    }
}
