using Newtonsoft.Json;
using System;
using System.Collections.Generic;
using System.IO;
using System.Threading;

namespace MelroLia
{
    /// <summary>
    /// Liest InvoiceFileInfos aus per-Eintrag-Spooldateien im "Transfer"-Unterordner.
    /// 
    /// Der Schreiber (<see cref="InvoiceFileInfosTransferWriter"/>) legt je Datensatz eine
    /// eigene Datei an. Der Leser liest die Dateien in Sequenz-Reihenfolge und loescht zweiphasig:
    /// Erst nachdem das Caller-Callback die Eintraege bestaetigt hat, werden die Dateien geloescht;
    /// unbestaetigte Dateien bleiben fuer den naechsten Aufruf liegen.
    /// </summary>
    public class InvoiceFileInfosTransferReader
    {
        /// <summary>
        /// Serializes concurrent calls of <see cref="ImportTransferFiles"/>.
        /// </summary>
        private readonly object readerLock = new object();

        /// <summary>
        /// Paths that could not be deleted yet. They are retried at the next
        /// <see cref="ImportTransferFiles"/> call.
        /// </summary>
        private readonly HashSet<string> _pendingDeletions = new HashSet<string>(StringComparer.OrdinalIgnoreCase);

        /// <summary>
        /// readerLock and _pendingDeletions belong to each instance, so serialization and the
        /// deletion retries only hold when every caller goes through this one instance.
        /// </summary>
        public static readonly InvoiceFileInfosTransferReader Instance = new InvoiceFileInfosTransferReader();

        /// <summary>
        /// Reads and deletes transfer entries (per-entry spool files, oldest first) and returns
        /// the imported entries. Serialized via <see cref="readerLock"/>. Fehleingaben (im Sinne von
        /// Invoice == null bzw. ungültiger Datei) werden verworfen. Fehler beim Verarbeiten einzelner Dateien
        /// werden ignoriert, damit nachfolgende Dateien nicht vom Prozessieren abgehalten werden.
        ///
        /// Two-phase: the caller callback decides whether entries may be deleted. Returning false
        /// leaves the files on disk for retry.
        /// </summary>
        /// <param name="persistEntries">Called with the entries read. Return true when they are processed/persisted, so the files may be deleted.</param>
        public List<InvoiceFileInfo> ImportTransferFiles(Func<IReadOnlyList<InvoiceFileInfo>, bool> persistEntries = null, int maxCount = int.MaxValue)
        {
            lock (readerLock)
            {
                return ImportTransferFilesCore(persistEntries, maxCount);
            }
        }

        private List<InvoiceFileInfo> ImportTransferFilesCore(Func<IReadOnlyList<InvoiceFileInfo>, bool> persistEntries, int maxCount)
        {
            var list = new List<InvoiceFileInfo>();
            int count;

            try
            {
                string transferDirectory = GetTransferDirectoryPath();

                if (!Directory.Exists(transferDirectory))
                {
                    // Without the directory none of the remembered paths exist any more, so the
                    // retry list is dropped.
                    _pendingDeletions.Clear();
                    return list;
                }

                CleanupPendingDeletions();

                // Die ersten maxCount InvoiceFileInfos aus dem Transferfolder lesen.
                // Je Datei ein InvoiceFileInfo (Spooldateien, siehe InvoiceFileInfosTransferWriter).
                string[] files = Directory.GetFiles(transferDirectory, $"*{TransferFileNaming.SpoolExtension}");
                // Sorting by name gives write order only because file names start with the
                // sequence number.
                Array.Sort(files, StringComparer.OrdinalIgnoreCase);

                var readReceiptPaths = new List<string>();
                List<InvoiceFileInfo> cFileInfos = new();

                count = 0;

                foreach (string current in files)
                {
                    // Quarantined files also count, so maxCount limits the files handled, not the
                    // entries returned. A maxCount of 0 or less reads nothing.
                    if (count >= maxCount)
                    {
                        // Restliche Eintraege beim naechsten Aufruf.
                        break;
                    }

                    // Ziel-Datei kann noch nicht geloescht worden sein (_pendingDeletions)
                    if (_pendingDeletions.Contains(current))
                    {
                        continue;
                    }

                    try
                    {
                        InvoiceFileInfo entry = JsonConvert.DeserializeObject<InvoiceFileInfo>(File.ReadAllText(current, System.Text.Encoding.UTF8), Serializer.JsonSettings);

                        // An Id of -1 counts as an invalid entry, just like a null result.
                        if (entry != null && entry.Id != -1)
                        {
                            readReceiptPaths.Add(current);
                            cFileInfos.Add(entry);
                        }
                        else
                        {
                            IPCSpoolHelpers.MoveFileToFailedFolder(current);
                        }

                        // Fehleingabe trotzdem quittieren, sonst wuerde sie endlos retryen.
                        count++;
                    }
                    catch (JsonException)
                    {
                        // Defekte Datei raus — sonst blockiert sie jeden Case.
                        IPCSpoolHelpers.MoveFileToFailedFolder(current);
                        count++;
                    }
                    catch (IOException)
                    {
                        // In use - retry next poll
                    }
                    catch (Exception e)
                    {
                        // Unexpected errors are logged before quarantine, unlike JSON errors.
                        ErrorLog.Instance.Add(new ErrorLogItem(e, string.Empty));

                        // Best effort: quarantine, otherwise the broken file would block
                        // every following call.
                        IPCSpoolHelpers.MoveFileToFailedFolder(current);
                        count++;
                    }
                }

                if (cFileInfos.Count == 0)
                {
                    return list;
                }

                // Two-phase contract: hand the parsed entries over first, and only delete the
                // transfer files once the caller confirmed that they were processed/persisted.
                // Otherwise the files stay on disk for the next call.
                if (persistEntries != null)
                {
                    bool processed;

                    try
                    {
                        // The callback runs while readerLock is held, so if it blocks on another
                        // thread that calls ImportTransferFiles, both wait forever.
                        processed = persistEntries(cFileInfos);
                    }
                    catch (Exception e)
                    {
                        ErrorLog.Instance.Add(new ErrorLogItem(e, String.Empty));
                        processed = false;
                    }

                    if (!processed)
                    {
                        // The callback has already seen these entries, but an empty list comes
                        // back and the files stay, so the next call delivers them again. Callers
                        // must tolerate receiving the same entry twice.
                        return list;
                    }
                }

                foreach (string path in readReceiptPaths)
                {
                    if (!TryDeleteFile(path, out Exception exception))
                    {
                        // Remember the path and delete it at a later call.
                        _pendingDeletions.Add(path);

                        if (exception is UnauthorizedAccessException)
                        {
                            ErrorLog.Instance.Add(new ErrorLogItem(exception, String.Empty));
                        }
                    }
                }

                // Entries are returned even when some deletions were deferred. Those paths are
                // skipped on later calls until their deletion succeeds.
                list.AddRange(cFileInfos);
            }
            catch (Exception e)
            {
                ErrorLog.Instance.Add(new ErrorLogItem(e, String.Empty));
            }

            return list;
        }

        /// <summary>
        /// Retries deleting transfer files that could not be deleted earlier.
        /// </summary>
        private void CleanupPendingDeletions()
        {
            if (_pendingDeletions.Count == 0)
            {
                return;
            }

            // Work on a copy, because removing from a HashSet while enumerating it throws
            // InvalidOperationException.
            foreach (string path in new List<string>(_pendingDeletions))
            {
                if (TryDeleteFile(path, out _))
                {
                    _pendingDeletions.Remove(path);
                }
            }
        }

        private static bool TryDeleteFile(string filePath, out Exception exception)
        {
            exception = null;

            try
            {
                if (File.Exists(filePath))
                {
                    File.Delete(filePath);
                }

                // A missing file counts as deleted. The check after Delete reports false if the
                // file still shows up.
                return !File.Exists(filePath);
            }
            catch (Exception e) when (e is IOException || e is UnauthorizedAccessException)
            {
                exception = e;
                return false;
            }
        }

        private static string GetTransferDirectoryPath()
        {
            return AppData.GetAppDataPath(InvoiceFileInfosTransferWriter.cFolderName);
        }
    }

    /// <summary>
    /// Schreibt InvoiceFileInfos als je-Eintrag-Spooldatei in den "Transfer"-Unterordner;
    /// Gegenstueck: <see cref="InvoiceFileInfosTransferReader"/>.
    ///
    /// Je Datensatz entsteht eine eigene Datei mit laufender Sequenz + Zeitstempel;
    /// geschrieben wird crash-sicher (Write &amp; Flush in eine Arbeitsdatei, dann Rename).
    /// Die Sequenz wird beim Initialisieren aus der hoechsten vorhandenen Sequenz im Ordner
    /// fortgesetzt.
    /// </summary>
    public class InvoiceFileInfosTransferWriter
    {
        public const string cFolderName = "Transfer";

        private int _nextSequence;

        public InvoiceFileInfosTransferWriter()
        {
            _nextSequence = 0;
        }

        public static readonly InvoiceFileInfosTransferWriter Instance = new InvoiceFileInfosTransferWriter();

        /// <summary>
        /// Scans the Transfer folder for the highest sequence number already present and
        /// deletes leftover work files.
        /// </summary>
        public void Initialize()
        {
            string transferDirectory = GetTransferDirectoryPath();

            Directory.CreateDirectory(transferDirectory);

            int maxSequence = 0;

            foreach (string path in Directory.GetFiles(transferDirectory, $"*{TransferFileNaming.SpoolExtension}"))
            {
                maxSequence = Math.Max(maxSequence, GetSequenceFromFileName(path));
            }

            // Leftover work files from a previous crashed write run.
            foreach (string path in Directory.GetFiles(transferDirectory, $"*{TransferFileNaming.InProgressExtension}"))
            {
                // Sequences of leftover work files are counted too, so a number that was already
                // handed out is never reused.
                maxSequence = Math.Max(maxSequence, GetSequenceFromFileName(path));
                FileHelper.TryDeleteFile(path, out _);
            }

            // The value is the last sequence used, and Increment adds one before use. For example,
            // with files 7_… and 12_… present, the next write gets 12 + 1 = 13.
            _nextSequence = maxSequence;
        }

        /// <summary>
        /// Ein InvoiceFileInfo je Transfer-Datei schreiben (Spool-Datei statt gemeinsamer Transfer-Datei).
        /// </summary>
        public void WriteTransferFile(InvoiceFileInfo invoiceFileInfo)
        {
            try
            {
                string transferDirectory = GetTransferDirectoryPath();

                Directory.CreateDirectory(transferDirectory);

                // Interlocked gives concurrent writers distinct sequence numbers, so their file
                // names never collide.
                int sequence = Interlocked.Increment(ref _nextSequence);
                // The timestamp is UTC, so file names do not shift with the time zone or daylight
                // saving.
                string timestamp = DateTime.UtcNow.ToString(TransferFileNaming.SpoolTimestampFormat);

                string fileName = $"{sequence.ToString(TransferFileNaming.SequenceFormat)}{TransferFileNaming.SequenceSeparator}{timestamp}";
                string tempPath = Path.Combine(transferDirectory, fileName + TransferFileNaming.InProgressExtension);
                string destinationPath = Path.Combine(transferDirectory, fileName + TransferFileNaming.EntryExtension);

                string json = JsonConvert.SerializeObject(invoiceFileInfo, Formatting.Indented, Serializer.JsonSettings);
                FileHelper.WriteAllTextFlushed(tempPath, json, System.Text.Encoding.UTF8);

                // overwrite: false means an existing file is never replaced. If the rename fails,
                // the work file stays behind until the next Initialize deletes it.
                if (!FileHelper.TryMoveFile(tempPath, destinationPath, overwrite: false, out Exception moveException))
                {
                    // The move may report failure without an exception, so a generic IOException
                    // stands in to reach the catch.
                    throw moveException ?? new IOException($"Renaming '{tempPath}' to '{destinationPath}' failed.");
                }
            }
            catch (Exception e)
            {
                // All errors are swallowed, so a failed write loses the entry and leaves only an
                // ErrorLog item behind.
                ErrorLog.Instance.Add(new ErrorLogItem(e, string.Empty));
            }
        }

        /// <summary>
        /// Deletes all files in the Transfer directory (best effort: locked files are skipped)
        /// and resets the sequence.
        /// </summary>
        public void ClearTransferFiles()
        {
            try
            {
                string transferDirectory = GetTransferDirectoryPath();

                if (Directory.Exists(transferDirectory))
                {
                    // This loop deletes every file regardless of extension, including work files.
                    foreach (string path in Directory.GetFiles(transferDirectory))
                    {
                        FileHelper.TryDeleteFile(path, out _);
                    }
                }

                _nextSequence = 0;
            }
            catch (Exception e)
            {
                ErrorLog.Instance.Add(new ErrorLogItem(e, string.Empty));
            }
        }

        /// <summary>
        /// Extracts the numeric sequence prefix of a file name ("&lt;sequence&gt;_&lt;timestamp&gt;").
        /// 0 when there is no valid sequence prefix.
        /// </summary>
        private static int GetSequenceFromFileName(string filePath)
        {
            string fileName = Path.GetFileNameWithoutExtension(filePath);
            int separatorIndex = fileName.IndexOf('_');

            // The separator must come after at least one character. "42_x" gives 42, while "_x"
            // and "abc_x" give 0.
            if (separatorIndex > 0 && int.TryParse(fileName.Substring(0, separatorIndex), out int sequence))
            {
                return sequence;
            }

            return 0;
        }

        /// <summary>
        /// Deletes spool files in <paramref name="directory"/> and its transfer subfolder whose
        /// UTC LastWriteTime is older than <paramref name="cutoffUtc"/>. Returns the number of
        /// deleted files.
        /// </summary>
        public static int DeleteOlderThan(string directory, DateTime cutoffUtc)
        {
            int deleted = 0;

            // For a null directory, string.Empty keeps Path.Combine from throwing, and the check
            // below skips both paths.
            foreach (string subDirectory in new[] { directory, Path.Combine(directory ?? string.Empty, "Transfer") })
            {
                try
                {
                    if (string.IsNullOrEmpty(directory) || !Directory.Exists(subDirectory))
                    {
                        continue;
                    }

                    foreach (string file in Directory.GetFiles(subDirectory, $"*{TransferFileNaming.SpoolExtension}"))
                    {
                        try
                        {
                            // DateTime comparison ignores Kind, so cutoffUtc must really be UTC. A
                            // local time is compared tick for tick without conversion.
                            if (File.GetLastWriteTimeUtc(file) < cutoffUtc
                                && FileHelper.TryDeleteFile(file, out _))
                            {
                                deleted++;
                            }
                        }
                        catch
                        {
                            // best effort per file
                        }
                    }
                }
                catch
                {
                    // best effort per directory
                }
            }

            return deleted;
        }

        /// <summary>
        /// Deletes transfer files in the default Transfer directory — see the
        /// directory overload.
        /// </summary>
        public static int DeleteOlderThan(DateTime cutoffUtc) => DeleteOlderThan(GetTransferDirectoryPath(), cutoffUtc);

        private static string GetTransferDirectoryPath()
        {
            return AppData.GetAppDataPath(cFolderName);
        }
    }
}
