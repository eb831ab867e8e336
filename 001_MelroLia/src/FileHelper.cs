/*
 * Provides file-system helpers built around durable replace-style saves. Content is produced into
 * a uniquely named temp file beside the destination, flushed, and then moved over the destination.
 * When that move is denied, the content is written straight to the destination and the folder is
 * remembered in a shared dictionary until the leftover temp can be deleted. Around this sit
 * retrying delete, move and copy operations tuned by public static counts and sleep delegates,
 * lock and size-stability waits, recycle-bin or trash removal, timestamp setting, and a
 * backup-copy scheme that restores a file from its ".txt" sibling.
 */
using System;
using System.IO;
using System.Runtime.InteropServices;
using System.Security.Cryptography;
using System.Threading;
using System.Threading.Tasks;
using Microsoft.Win32;
using System.Collections.Concurrent;

namespace MelroLia
{
    /// <summary>
    /// Static and stateless apart from the long-path flag, the direct-write folder map and the
    /// public retry settings, all of which are shared process-wide by every caller.
    /// </summary>
    public static class FileHelper
    {
        /// <summary>
        /// Matches the suffix that GetTempPathBeside and PurgeOrphanTempFilesBeside pass as a
        /// literal, so a change here must be made there too.
        /// </summary>
        public const string TempFileSuffix = ".tmp";
        /// <summary>
        /// Based on flags from https://docs.microsoft.com/en-us/windows/win32/api/shellapi/ns-shellapi-shfileopstructa
        /// Flags that indicate options selected when performing an SHFile
        /// </summary>
        /// <remarks>
        /// FOF_ALLOWUNDO
        /// FOF_NOCONFIRMATION
        /// FOF_NOERRORUI
        /// FOF_SILENT
        /// </remarks>
        public const int RecycleBinFlags = 0x0040 | 0x0010 | 0x0400 | 0x0004;

        /// <summary>
        /// Used only on Windows through SendToRecycleBinOnce; it returns a nonzero code on failure
        /// and reports user or shell cancellation through fAnyOperationsAborted in the struct.
        /// </summary>
        [DllImport("shell32.dll", CharSet = CharSet.Unicode, EntryPoint = "SHFileOperation")]
        private static extern int SHFileOperation(ref SHFILEOPSTRUCT lpFileOp);

        /// <summary>
        /// Read at most once per process, on the first FitsMaxPath call that sees a path of 260
        /// characters or more, and cached afterwards; a registry change during the run is therefore
        /// not seen.
        /// </summary>
        private static readonly Lazy<bool> _longPathsEnabled = new Lazy<bool>(() =>
        {
            // Any failure to open or read the key, including running where the Windows registry is
            // unavailable, counts as long paths being disabled.
            try
            {
                using (RegistryKey key = Registry.LocalMachine.OpenSubKey(
                    @"SYSTEM\CurrentControlSet\Control\FileSystem"))
                {
                    // Only a DWORD value of exactly 1 enables long paths; a missing key or value,
                    // another type or any other number yields false.
                    return (key?.GetValue("LongPathsEnabled") is int v) && v == 1;
                }
            }
            catch { return false; }
        });

        /// <summary>
        /// Keys are full directory paths compared case-insensitively; each value is the path of a
        /// temp file that could not be deleted after a direct write into that folder, and it serves
        /// as the probe for whether the folder is still restricted.
        /// </summary>
        private static readonly ConcurrentDictionary<string,string> _directWriteFolders =
            new ConcurrentDictionary<string,string>(StringComparer.OrdinalIgnoreCase);

        /// <summary>
        /// These retry settings are mutable statics, so changing one affects every caller in the
        /// process; the sleep delegates receive the 1-based attempt number.
        /// </summary>
        public static int VerifyRetryCount = 4;
        /// <summary>
        /// Backs off linearly: with 4 attempts the waits are 50, 100 and 150 ms, 300 ms in total,
        /// and none follows the last attempt.
        /// </summary>
        public static Action<int> SleepForVerify = i => Thread.Sleep(50 * i);
        public static int RecycleBinLockWaitSeconds = 10;

        /// <summary>
        /// With 19 attempts and a fixed 50 ms pause between them, a delete keeps retrying for about
        /// 900 ms of sleep; WithRetryOnLock also uses this count and delegate.
        /// </summary>
        public static int DeleteRetryCount = 19;
        /// <summary>
        /// Ignores the attempt number, so every pause is the same 50 ms.
        /// </summary>
        public static Action<int> SleepForDelete = i => Thread.Sleep(50);

        public static int MoveRetryCount = 19;
        public static Action<int> SleepForMove = i => Thread.Sleep(50);

        // -------------------------------------------------------
        // FlushToDisk
        // -------------------------------------------------------

        public static void WriteAllBytesFlushed(string path, byte[] bytes)
        {
            // FileMode.Create truncates an existing file, and FileShare.None keeps other handles
            // out until the flush completes.
            using (var fs = new FileStream(path, FileMode.Create, FileAccess.Write, FileShare.None))
            {
                fs.Write(bytes, 0, bytes.Length);
                // Passing true asks the OS to write its buffers through to the device, not just to
                // empty the stream buffer, so the bytes are durable before a later move.
                fs.Flush(flushToDisk: true);
            }
        }

        /// <summary>
        /// Asynchronous counterpart of WriteAllBytesFlushed; the data is written asynchronously but
        /// the final flush to disk is a synchronous call.
        /// </summary>
        public static async Task WriteAllBytesFlushedAsync(string path, byte[] bytes, CancellationToken ct = default)
        {
            using (var fs = new FileStream(path, FileMode.Create, FileAccess.Write, FileShare.None,
                                           bufferSize: 4096, useAsync: true))
            {
                await fs.WriteAsync(bytes.AsMemory(0, bytes.Length), ct);
                fs.Flush(flushToDisk: true);
            }
        }

        /// <summary>
        /// The preamble is written once, at the start of the new file; with the default
        /// Encoding.UTF8 it is non-empty, so the output begins with a byte order mark.
        /// </summary>
        public static void WriteAllTextFlushed(string path, string text, System.Text.Encoding encoding = null)
        {
            if (encoding == null) encoding = System.Text.Encoding.UTF8;
            byte[] preamble = encoding.GetPreamble();
            // Null text is written as an empty body, so the file still gets created and, with a
            // preamble-bearing encoding, holds only the preamble.
            byte[] bytes    = encoding.GetBytes(text ?? string.Empty);

            using (var fs = new FileStream(path, FileMode.Create, FileAccess.Write, FileShare.None))
            {
                if (preamble.Length > 0)
                    fs.Write(preamble, 0, preamble.Length);
                fs.Write(bytes, 0, bytes.Length);
                fs.Flush(flushToDisk: true);
            }
        }

        // Temp file next to the destination

        public static string GetTempPathBeside(string destinationPath)
        {
            // Each request for a temp path first removes day-old temps for the same target name,
            // so crashed saves do not pile up next to the destination.
            PurgeOrphanTempFilesBeside(destinationPath);

            // For a bare file name, the directory is resolved against the current working
            // directory.
            string dir = GetDirectoryNameSafe(destinationPath);
            if (!string.IsNullOrEmpty(dir))
            {
                // The temp is placed in the destination's folder so that the later File.Move is a
                // rename on the same volume.
                string sibling = Path.Combine(dir, BuildSiblingFileName(destinationPath, ".tmp"));
                // Falls through to the system temp folder when the sibling would exceed the
                // 260-character limit and long paths are off, or when no directory could be found.
                if (FitsMaxPath(sibling))
                    return sibling;
            }

            string fallbackDir = Path.GetTempPath();
            // Fallback names carry no target hash, so PurgeOrphanTempFilesBeside never matches
            // them.
            return Path.Combine(fallbackDir, $".oma-{Guid.NewGuid():N}.tmp");
        }

        /// <summary>
        /// Produces a name like ".oma-" + 8 hash hex + "-" + 8 GUID hex + suffix; with ".tmp" that
        /// is 26 characters, and the GUID part makes concurrent saves to one target use different
        /// files.
        /// </summary>
        public static string BuildSiblingFileName(string targetPath, string suffix)
        {
            return GetSiblingNamePrefix(targetPath) + Guid.NewGuid().ToString("N").Substring(0, 8) + suffix;
        }

        /// <summary>
        /// Puts a wildcard where BuildSiblingFileName places the GUID part, so the pattern matches
        /// every temp made for the same target name and suffix.
        /// </summary>
        public static string GetSiblingSearchPattern(string targetPath, string suffix)
        {
            return GetSiblingNamePrefix(targetPath) + "*" + suffix;
        }

        /// <summary>
        /// The prefix depends only on the lower-cased file name: "Report.PDF" and "report.pdf" give
        /// the same prefix, while the directory part plays no role.
        /// </summary>
        private static string GetSiblingNamePrefix(string targetPath)
        {
            string fileName = Path.GetFileName(targetPath) ?? string.Empty;
            byte[] utf8 = System.Text.Encoding.UTF8.GetBytes(fileName.ToLowerInvariant());
            using (var sha = System.Security.Cryptography.SHA256.Create())
            {
                byte[] hash = sha.ComputeHash(utf8);
                // Uses the first 4 bytes of the SHA-256 hash, giving 8 hex characters after
                // lower-casing.
                string hex  = Convert.ToHexString(hash, 0, 4).ToLowerInvariant();
                return $".oma-{hex}-";
            }
        }

        /// <summary>
        /// Returns null instead of throwing for paths that GetDirectoryName or GetFullPath reject;
        /// a root path also yields null or an empty result, and callers treat both alike.
        /// </summary>
        private static string GetDirectoryNameSafe(string path)
        {
            try
            {
                string dir = Path.GetDirectoryName(path);
                if (string.IsNullOrEmpty(dir))
                    dir = Path.GetDirectoryName(Path.GetFullPath(path));
                return dir;
            }
            catch { return null; }
        }

        /// <summary>
        /// Paths shorter than 260 characters always fit; the registry is consulted only for longer
        /// ones.
        /// </summary>
        private static bool FitsMaxPath(string path)
        {
            return path.Length < 260 || _longPathsEnabled.Value;
        }

        /// <summary>
        /// Best effort: any failure while enumerating is swallowed, because purging must never stop
        /// the save that triggered it.
        /// </summary>
        private static void PurgeOrphanTempFilesBeside(string destinationPath)
        {
            try
            {
                string dir = GetDirectoryNameSafe(destinationPath);
                if (string.IsNullOrEmpty(dir) || !Directory.Exists(dir)) return;

                // The 24-hour age keeps a concurrent save's temp file, which is fresh, from being
                // deleted.
                DateTime cutoffUtc = DateTime.UtcNow.AddHours(-24);
                foreach (string file in Directory.EnumerateFiles(dir,
                             GetSiblingSearchPattern(destinationPath, ".tmp")))
                {
                    // TryDeleteFile may first wait for a locked file, so a locked orphan can delay
                    // the save by the lock wait plus the delete retries.
                    if (File.GetLastWriteTimeUtc(file) < cutoffUtc)
                        TryDeleteFile(file, out _);
                }
            }
            catch { }
        }

        // -------------------------------------------------------
        // SaveViaTemp
        // -------------------------------------------------------

        private static void SaveViaTemp(string destinationPath, bool overwrite, Action<string, bool> producer)
        {
            // A folder memoised as restricted skips the temp file entirely and writes the
            // destination in place.
            if (DestinationFolderAllowsDirectWrite(destinationPath))
            {
                EnsureWritable(destinationPath, overwrite, producer);
                return;
            }

            string temp = GetTempPathBeside(destinationPath);
            try
            {
                // The producer is told to overwrite because the temp name is new; a producer that
                // copies with File.Copy would otherwise fail only if a file of that name already
                // existed.
                producer(temp, true);
            }
            catch
            {
                // On a producer failure the partial temp is removed before the original exception
                // is rethrown, so the destination stays untouched.
                TryDeleteFile(temp, out _);
                throw;
            }

            FinalizeViaTemp(temp, destinationPath, overwrite, producer);
        }

        /// <summary>
        /// Requires the temp to be complete and flushed; on success the destination is replaced by
        /// the temp in one rename.
        /// </summary>
        private static void FinalizeViaTemp(string tempPath, string destinationPath, bool overwrite, Action<string, bool> producer)
        {
            try
            {
                // With overwrite false an existing destination makes the move throw an IOException
                // that is not treated as access denied, so the temp is deleted and the error
                // rethrown.
                File.Move(tempPath, destinationPath, overwrite);
                return;
            }
            catch (Exception ex)
            {
                // Only denied access switches to writing in place; every other failure is reported
                // to the caller.
                if (IsAccessDeniedException(ex))
                {
                    HandleProtectedFolderMove(tempPath, destinationPath, overwrite, producer, ex);
                    return;
                }

                TryDeleteFile(tempPath, out _);
                throw;
            }
        }

        /// <summary>
        /// Also catches an IOException carrying the HResult this method treats as access denied,
        /// because a denied rename can surface either way.
        /// </summary>
        private static bool IsAccessDeniedException(Exception exception)
        {
            return exception is UnauthorizedAccessException ||
                   (exception is IOException && exception.HResult == unchecked((int)0x80070005));
        }

        // -------------------------------------------------------
        // DestinationFolderAllowsDirectWrite
        //
        // Memoised per destination directory so only the first file in a run
        // pays the temp-probe cost.
        // -------------------------------------------------------

        public static void ResetDirectWriteFolders()
        {
            // After clearing, the next save into each folder goes through the temp path again and
            // re-learns whether the folder is restricted.
            _directWriteFolders.Clear();
        }

        /// <summary>
        /// Produces the dictionary key; using the full path makes relative and absolute spellings
        /// of one folder share an entry.
        /// </summary>
        private static string GetNormalizedDirectory(string path)
        {
            try
            {
                string dir = GetDirectoryNameSafe(path);
                return string.IsNullOrEmpty(dir) ? null : Path.GetFullPath(dir);
            }
            catch { return null; }
        }

        /// <summary>
        /// Returns true only while the folder's remembered leftover temp still cannot be deleted.
        /// </summary>
        private static bool DestinationFolderAllowsDirectWrite(string destinationPath)
        {
            // Skips path normalisation when nothing has been memoised.
            if (_directWriteFolders.IsEmpty) return false;

            string dir = GetNormalizedDirectory(destinationPath);
            if (dir == null || !_directWriteFolders.TryGetValue(dir, out string knownGoodTemp))
                return false;

            // A successful delete means the folder has stopped blocking file removal, so the entry
            // is dropped and this save goes back to temp-then-move.
            if (CanDeleteFile(knownGoodTemp))
            {
                _directWriteFolders.TryRemove(dir, out _);
                return false;
            }

            return true;
        }

        /// <summary>
        /// File.Delete does not throw when the file is already absent, so a missing path also
        /// counts as deletable.
        /// </summary>
        private static bool CanDeleteFile(string path)
        {
            try
            {
                File.Delete(path);
                // Checked after the delete because a delete can succeed without the file
                // disappearing at once.
                return !File.Exists(path);
            }
            catch { return false; }
        }

        /// <summary>
        /// Writes in place: the producer receives the real destination and the caller's overwrite
        /// flag.
        /// </summary>
        private static void EnsureWritable(string destinationPath, bool overwrite, Action<string, bool> producer)
        {
            // The thrown IOException carries a fixed HResult next to the message, so callers can
            // match it by code.
            if (!overwrite && File.Exists(destinationPath))
                throw new IOException($"Destination '{destinationPath}' already exists.") { HResult = unchecked((int)0x800700B7) };

            // File.Copy-based producers get the caller's overwrite flag here, whereas the temp
            // path always received true.
            producer(destinationPath, overwrite);
        }

        /// <summary>
        /// Runs after a denied move: the same producer is run a second time, now against the
        /// destination, so every producer must give the same result when called twice with
        /// different paths.
        /// </summary>
        private static void HandleProtectedFolderMove(
            string tempPath, string destinationPath, bool overwrite,
            Action<string, bool> producer, Exception moveException)
        {
            try
            {
                // If the direct write also fails, that newer exception is the one rethrown and the
                // move exception is not surfaced.
                EnsureWritable(destinationPath, overwrite, producer);
            }
            catch
            {
                CanDeleteFile(tempPath);
                throw;
            }

            // A temp that cannot be deleted is the sign of a folder that allows writes but blocks
            // deletes and renames.
            bool tempDeleted = CanDeleteFile(tempPath);

            string dir = GetNormalizedDirectory(destinationPath);
            // Only that case is memoised, and the leftover temp becomes the probe that
            // DestinationFolderAllowsDirectWrite tries to delete on each later save.
            if (!tempDeleted && dir != null)
                _directWriteFolders[dir] = tempPath;

            TryLogProtectedWriteWarning(destinationPath, tempPath, tempDeleted, moveException);
        }

        /// <summary>
        /// Logging is best effort; a missing resource string, a bad format or a logging failure is
        /// swallowed so that a save which already succeeded does not throw.
        /// </summary>
        private static void TryLogProtectedWriteWarning(
            string destinationPath, string tempPath, bool tempDeleted, Exception moveException)
        {
            try
            {
                // The resource string receives three format arguments: destination folder, file
                // name and the move exception's message.
                string detail = string.Format(
                    SharedStrings.Get("FileHelper_ProtectedFolderWriteWarning"),
                    Path.GetDirectoryName(destinationPath),
                    Path.GetFileName(destinationPath),
                    moveException.Message);

                if (!tempDeleted)
                    detail += "\r\n" + string.Format(
                        SharedStrings.Get("FileHelper_ProtectedFolderLeftTempFile"),
                        Path.GetFileName(tempPath));

                // The warning is wrapped in a new Exception only so that it fits ErrorLogItem; no
                // exception is thrown.
                ErrorLog.Instance.Add(new ErrorLogItem(new Exception(detail), string.Empty));
            }
            catch { }
        }

        /// <summary>
        /// The producer ignores the overwrite flag because WriteAllBytesFlushed always truncates;
        /// the overwrite rule is enforced by the move or by EnsureWritable.
        /// </summary>
        public static void WriteAllBytesViaTemp(string path, byte[] bytes, bool overwrite = true)
        {
            SaveViaTemp(path, overwrite, (tmp, _) => WriteAllBytesFlushed(tmp, bytes));
        }

        /// <summary>
        /// Same flow as WriteAllBytesViaTemp with text; a preamble is written to whichever file the
        /// producer receives.
        /// </summary>
        public static void WriteAllTextViaTemp(
            string path, string text,
            System.Text.Encoding encoding = null,
            bool overwrite = true)
        {
            SaveViaTemp(path, overwrite, (tmp, _) => WriteAllTextFlushed(tmp, text, encoding));
        }

        /// <summary>
        /// No preamble is written, so appending does not insert a byte order mark in the middle of
        /// an existing file.
        /// </summary>
        public static void AppendAllTextFlushed(string path, string text, System.Text.Encoding encoding = null)
        {
            if (encoding == null) encoding = System.Text.Encoding.UTF8;
            byte[] bytes = encoding.GetBytes(text ?? string.Empty);

            // FileShare.Read lets readers keep the file open during the append, but blocks other
            // writers.
            using (var fs = new FileStream(path, FileMode.Append, FileAccess.Write, FileShare.Read))
            {
                fs.Write(bytes, 0, bytes.Length);
                fs.Flush(flushToDisk: true);
            }
        }

        // -------------------------------------------------------
        // Move
        // -------------------------------------------------------

        public static void CopyViaTemp(string source, string destination, bool overwrite)
        {
            // The flag passed in as "bo" is true when the copy targets a fresh temp and is the
            // caller's overwrite flag when a restricted folder is written in place.
            SaveViaTemp(destination, overwrite, (tmp, bo) =>
            {
                // Each copy attempt is retried while the source or target is held by another
                // process.
                WithRetryOnLock(() => File.Copy(source, tmp, bo));
                // File.Copy does not flush, so the copied bytes are forced to disk before the temp
                // is renamed.
                FlushToDisk(tmp);
            });
        }
        
        /// <summary>
        /// On one volume this is a plain rename; across volumes it becomes a copy via temp followed
        /// by deleting the source.
        /// </summary>
        public static void MoveViaTemp(string source, string destination, bool overwrite)
        {
            string sourceRoot = Path.GetPathRoot(Path.GetFullPath(source));
            string destRoot   = Path.GetPathRoot(Path.GetFullPath(destination));

            // Roots are compared case-insensitively, so "C:\" and "c:\" count as one volume and
            // take the rename path.
            if (string.Equals(sourceRoot, destRoot, StringComparison.OrdinalIgnoreCase))
            {
                WithRetryOnLock(() => File.Move(source, destination, overwrite));
                return;
            }

            // Recorded before copying so that a failed cleanup can tell a destination it created
            // from one it overwrote.
            bool destinationPreExisted = File.Exists(destination);
            CopyViaTemp(source, destination, overwrite);
            try
            {
                WithRetryOnLock(() => File.Delete(source));
            }
            catch
            {
                // If the source cannot be deleted, a destination that did not exist before is
                // removed again, leaving only the source; an overwritten destination keeps the new
                // content.
                if (!destinationPreExisted)
                    TryDeleteFile(destination, out _);
                throw;
            }
        }

        /// <summary>
        /// Treats denied access as a possibly temporary lock, as well as IOExceptions whose Win32
        /// code, held in the low 16 bits of HResult, is 32 or 33.
        /// </summary>
        private static bool IsRetryableLockException(Exception exception)
        {
            if (exception is UnauthorizedAccessException)
                return true;

            if (exception is IOException ioException)
            {
                int errorCode = ioException.HResult & 0xFFFF;
                return errorCode == 32 || errorCode == 33; // sharing or lock violation
            }

            return false;
        }

        /// <summary>
        /// Runs the action up to DeleteRetryCount times; the exception filter lets the last
        /// attempt's exception, or any non-lock exception, propagate unchanged with its stack.
        /// </summary>
        private static void WithRetryOnLock(Action action)
        {
            // With 19 attempts, attempts 1 to 18 may fail and sleep, and a failure on attempt 19
            // escapes.
            int attempt = 1;
            while (true)
            {
                try
                {
                    action();
                    return;
                }
                catch (Exception ex) when (IsRetryableLockException(ex) && attempt < DeleteRetryCount)
                {
                    SleepForDelete(attempt);
                }
                attempt++;
            }
        }
        
        /// <summary>
        /// Moves the database file and all SQLite sidecar files from
        /// <paramref name="oldPath"/> to <paramref name="newPath"/>.
        /// Failures are logged and not rethrown.
        /// </summary>
        public static void MigrateDatabaseWithSidecars(string oldPath, string newPath)
        {
            // Every failure is logged and swallowed, so the caller cannot tell a completed
            // migration from a skipped or failed one.
            try
            {
                if (!File.Exists(oldPath))
                    return;

                // An existing target is never overwritten; in that case the old database and all
                // its sidecars stay where they are.
                if (File.Exists(newPath))
                    return;

                Directory.CreateDirectory(Path.GetDirectoryName(newPath));
                // The main file moves first; if this throws, no sidecar has been moved.
                File.Move(oldPath, newPath);

                // Sidecars are optional: each one moves only if present at the old path and absent
                // at the new one, and an exception here ends the loop with the earlier moves kept.
                foreach (string suffix in new[] { "-wal", "-wal.flag", "-shm" })
                {
                    if (File.Exists(oldPath + suffix) && !File.Exists(newPath + suffix))
                        File.Move(oldPath + suffix, newPath + suffix);
                }
            }
            catch (Exception ex)
            {
                ErrorLog.Instance.Add(new ErrorLogItem(ex, string.Empty));
            }
        }
        
        /// <summary>
        /// Основной метод — пишет через temp-файл, потом переименовывает.
        /// Если переименование запрещено (отказ в доступе) — пишет напрямую в destination.
        /// </summary>
        public static void SaveViaTemp(string destinationPath, Action<string> saveAction, bool overwrite = true)
        {
            // The wrapped action can open the temp however it likes, so the temp is flushed to
            // disk afterwards before the move.
            SaveViaTemp(destinationPath, overwrite, (tmp, _) => { saveAction(tmp); FlushToDisk(tmp); });
        }

        /// <summary>
        /// Flushes any OS-buffered writes for a file currently on disk to durable storage.
        /// </summary>
        public static void FlushToDisk(string path)
        {
            // Reopens an existing file only to force the OS buffers out; a missing file or an open
            // failure is swallowed and nothing is reported.
            try
            {
                // The wide sharing lets this open succeed while other handles still hold the file,
                // including a handle opened for delete.
                using (var fs = new FileStream(path, FileMode.Open, FileAccess.ReadWrite,
                                               FileShare.ReadWrite | FileShare.Delete))
                {
                    fs.Flush(flushToDisk: true);
                }
            }
            catch
            {
            }
        }

        /// <summary>
        ///     Проверяет, что файл существует и имеет ожидаемый размер.
        /// </summary>
        public static bool VerifySavedFile(string path, long expectedSize = -1, long minSize = 0)
        {
            // Each missing, wrongly sized or unreadable result is retried after a growing pause,
            // for files that a writer or scanner has not finished with yet.
            if (string.IsNullOrEmpty(path))
                return false;

            // With 4 attempts the file is checked up to four times over about 300 ms of sleep.
            for (int attempt = 1; attempt <= VerifyRetryCount; attempt++)
            {
                try
                {
                    if (!File.Exists(path))
                    {
                        if (attempt < VerifyRetryCount)
                            SleepForVerify(attempt);
                        else
                            return false;
                        continue;
                    }

                    long actualSize = new FileInfo(path).Length;

                    // A negative expectedSize, such as the default -1, skips the exact-size check.
                    if (expectedSize >= 0 && actualSize != expectedSize)
                    {
                        if (attempt < VerifyRetryCount)
                            SleepForVerify(attempt);
                        else
                            return false;
                        continue;
                    }

                    // The minimum is inclusive: with minSize 1 an empty file fails and a 1-byte
                    // file passes.
                    if (actualSize < minSize)
                    {
                        if (attempt < VerifyRetryCount)
                            SleepForVerify(attempt);
                        else
                            return false;
                        continue;
                    }

                    return true;
                }
                catch
                {
                    // After an exception on the last attempt no sleep follows and the loop exits
                    // to return false.
                    if (attempt < VerifyRetryCount)
                        SleepForVerify(attempt);
                }
            }

            return false;
        }

        /// <summary>
        /// Sets all three timestamps to the same value, interpreted as local time; any failure,
        /// including a missing file, is ignored.
        /// </summary>
        public static void SetFileDate(string filePath, DateTime date)
        {
            try
            {
                System.IO.File.SetCreationTime(filePath, date);
                System.IO.File.SetLastWriteTime(filePath, date);
                System.IO.File.SetLastAccessTime(filePath, date);
            }
            catch { }
        }

        /// <summary>
        /// Same as SetFileDate but for a directory; failures are ignored.
        /// </summary>
        public static void SetFolderDate(string folderPath, DateTime date)
        {
            try
            {
                System.IO.Directory.SetCreationTime(folderPath, date);
                System.IO.Directory.SetLastWriteTime(folderPath, date);
                System.IO.Directory.SetLastAccessTime(folderPath, date);
            }
            catch { }
        }


        /// <summary>
        /// This methods will set
        /// the creation and modification date of a given file!
        /// </summary>
        /// <param name="fileName">name of the file to set the dates for</param>
        /// <param name="originalCreationDate">the original creation date of the file</param>
        /// <param name="originalModificationDate">the original modification date of the file</param>
        /// <param name="dateManager">information about the dates to set</param>
        public static void SetFileDate(
            string fileName,
            DateTime originalCreationDate,
            DateTime originalModificationDate,
            DateManager dateManager)
        {
            // Creation and modification dates are decided independently, each with its own try, so
            // a failure in one does not stop the other.
            if (dateManager == null)
                return;

            if (dateManager.CreationDate.UpdateDate)
            {
                try
                {
                    // A DateType without a case here leaves the creation time unchanged.
                    switch (dateManager.CreationDate.DateType)
                    {
                        case DateManager.DateTypes.OriginalDate:
                            File.SetCreationTime(fileName, originalCreationDate);
                            break;
                        case DateManager.DateTypes.FileModificationDate:
                            File.SetCreationTime(fileName, originalModificationDate);
                            break;
                        case DateManager.DateTypes.InvoiceDate:
                            // The invoice date is read as a string and parsed exactly with
                            // DataAccess.dateFormat in the invariant culture; a missing or
                            // malformed value throws and is swallowed, leaving the date as it was.
                            string invoiceDateInvariant = InvoicePropertyReader.Instance
                                .GetPropertyValue(InvoiceProperties.InvoiceDateComplete);
                            File.SetCreationTime(fileName, DateTime.ParseExact(invoiceDateInvariant, DataAccess.dateFormat, System.Globalization.CultureInfo.InvariantCulture));
                            break;
                    }
                }
                catch { }
            }

            // Mirrors the creation block, but here the cross-over case takes the original creation
            // date instead of the modification date.
            if (dateManager.ModificationDate.UpdateDate)
            {
                try
                {
                    switch (dateManager.ModificationDate.DateType)
                    {
                        case DateManager.DateTypes.OriginalDate:
                            File.SetLastWriteTime(fileName, originalModificationDate);
                            break;
                        case DateManager.DateTypes.FileCreationDate:
                            File.SetLastWriteTime(fileName, originalCreationDate);
                            break;
                        case DateManager.DateTypes.InvoiceDate:
                            string invoiceDateInvariant = InvoicePropertyReader.Instance
                                .GetPropertyValue(InvoiceProperties.InvoiceDateComplete);
                            File.SetLastWriteTime(fileName, DateTime.ParseExact(invoiceDateInvariant, DataAccess.dateFormat, System.Globalization.CultureInfo.InvariantCulture));
                            break;
                    }
                }
                catch { }
            }
        }

        #region RECYCLE_BIN_FUNCTIONS

        /// <summary>
        /// Moves a file to the Windows Recycle Bin.
        /// </summary>
        /// <param name="path">The absolute path to the file</param>
        /// <returns>True if deleted succesfully</returns>
        public static bool SendToRecycleBin(string path)
        {
            int errorCode;
            // The error code is discarded; callers get only success or failure.
            return SendToRecycleBin(path, out errorCode);
        }

        /// <summary>
        /// Moves a file to the Windows Recycle Bin.
        /// </summary>
        /// <param name="path">The abolute path to the file</param>
        /// <param name="errorCode">On failure, the last error received from the Windows API</param>
        /// <returns>True if deleted succesfully</returns>
        public static bool SendToRecycleBin(string path, out int errorCode)
        {
            // Success is judged by the file's absence, not by the API result; errorCode holds the
            // last attempt's code when false is returned.
            errorCode = 0;

            // A blank path or a file that is already gone counts as success.
            if (string.IsNullOrWhiteSpace(path) || !File.Exists(path))
                return true; // Already gone: nothing to recycle.

            // Give a transient scanner/indexer lock a bounded window to release before handing
            // the file to the shell; SHFileOperation itself has no retry for sharing violations.
            bool fileStable;
            // The outcome of this wait is not checked; recycling is attempted whether or not the
            // file became free within RecycleBinLockWaitSeconds.
            WaitUntilFileIsAvailable(path, out fileStable, RecycleBinLockWaitSeconds);

            for (int attempt = 1; attempt <= DeleteRetryCount; attempt++)
            {
                // Each attempt sends the whole request again; a nonzero code does not end the loop
                // early.
                errorCode = SendToRecycleBinOnce(path);

                if (!File.Exists(path))
                {
                    errorCode = 0;
                    return true;
                }

                // A zero code with the file still present is reported as cancelled, so a false
                // result always comes with a nonzero errorCode.
                if (errorCode == 0)
                    errorCode = 1223; // ERROR_CANCELLED: treat silently ignored deletion as user aborted

                if (attempt < DeleteRetryCount)
                    SleepForDelete(attempt);
            }

            return false;
        }

        /// <summary>
        /// Returns a Win32-style code: 0 on success, the API result on failure, or 1223 when the
        /// call succeeded but an operation was aborted.
        /// </summary>
        private static int SendToRecycleBinOnce(string path)
        {
            if (!OperatingSystem.IsWindows())
                return MoveToTrash(path);

            // Function 3 is the delete operation; with the undo flag in RecycleBinFlags the file
            // goes to the Recycle Bin instead of being removed for good, and the constant fits the
            // short fFlags field.
            SHFILEOPSTRUCT fileop = new SHFILEOPSTRUCT
            {
                wFunc = 3, // FO_DELETE
                fFlags = RecycleBinFlags,
                pFrom = path + '\0' + '\0' // double-null-terminated string for the API
            };

            int result = SHFileOperation(ref fileop);
            if (result != 0 || !fileop.fAnyOperationsAborted)
                return result;

            return 1223; // ERROR_CANCELLED
        }

        /// <summary>
        /// Stand-in for the Windows recycle bin elsewhere: moves the file into the user's trash as the
        /// freedesktop.org trash specification describes it (files/ plus an info/*.trashinfo entry), so that
        /// file managers can restore it. Returns 0 on success, otherwise an error code as SHFileOperation would.
        /// </summary>
        private static int MoveToTrash(string path)
        {
            // Any exception, such as a missing home folder or a denied move, is mapped to code 5
            // so that SendToRecycleBin keeps retrying and reporting in the same way.
            try
            {
                // Falls back to ~/.local/share when XDG_DATA_HOME is unset or empty.
                string dataHome = Environment.GetEnvironmentVariable("XDG_DATA_HOME");
                if (string.IsNullOrEmpty(dataHome))
                    dataHome = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.UserProfile), ".local", "share");
                string trash = Path.Combine(dataHome, "Trash");
                Directory.CreateDirectory(Path.Combine(trash, "files"));
                Directory.CreateDirectory(Path.Combine(trash, "info"));

                string name = Path.GetFileName(path);
                // Picks a name free in both files and info; for "report.pdf" the tries are
                // "report.pdf", then "report.2.pdf", "report.3.pdf" and so on.
                for (int n = 2; File.Exists(Path.Combine(trash, "files", name)) || File.Exists(Path.Combine(trash, "info", name + ".trashinfo")); n++)
                    name = Path.GetFileNameWithoutExtension(path) + "." + n + Path.GetExtension(path);

                // The info entry is written before the move; the path is percent-encoded with
                // slashes kept, and the deletion time is local time without a zone.
                File.WriteAllText(Path.Combine(trash, "info", name + ".trashinfo"),
                    "[Trash Info]\nPath=" + Uri.EscapeDataString(Path.GetFullPath(path)).Replace("%2F", "/") + "\nDeletionDate=" + DateTime.Now.ToString("yyyy-MM-ddTHH:mm:ss") + "\n");
                // If this move fails, the info entry already written stays behind and code 5 is
                // returned.
                File.Move(path, Path.Combine(trash, "files", name));
                return 0;
            }
            catch (Exception)
            {
                return 5; // ERROR_ACCESS_DENIED
            }
        }

        #endregion

        #region

        /// <summary>
        /// Checks whether a file is locked by another process.
        /// </summary>
        /// <param name="fileName">path to the file that should be checked</param>
        /// <returns>true if the file is locked and cannot be deleted, false otherwise</returns>
        public static bool GetIsFileLocked(string fileName)
        {
            // A missing file counts as not locked, so callers that wait on it return at once.
            if (!File.Exists(fileName))
                return false;

            // The probe stream is closed in finally, so the check itself holds the file only for
            // an instant.
            FileStream stream = null;
            try
            {
                // Try to open the file with exclusive read-write access.
                stream = File.Open(fileName, FileMode.Open, FileAccess.ReadWrite, FileShare.None);
            }
            catch (UnauthorizedAccessException)
            {
                // Brief fallback: if you don't have write permissions, try opening with read-only access
                try
                {
                    // Retried read-only for callers who lack write access; FileShare.None still
                    // makes any other open handle show up as a lock.
                    stream = File.Open(fileName, FileMode.Open, FileAccess.Read, FileShare.None);
                }
                catch (Exception)
                {
                    // Any failure counts as locked, including a file that this account cannot read
                    // at all.
                    return true; // If you can't open it even in read-only mode, it's locked.
                }
            }
            catch (Exception)
            {
                // Sharing violations, vanished files and other errors all report locked.
                return true; // Generic error (eg file in use)
            }
            finally
            {
                stream?.Close();
            }

            return false; // File is not locked and can be deleted
        }

        /// <summary>
        /// Actively waits until the file is free and optionally until its size stops changing.
        /// </summary>
        /// <param name="path">Path to file</param>
        /// <param name="isAvailable">Out param - saying if the file is available</param>
        /// <param name="maxSeconds">Seconds after which we stop waiting for the file to be unlocked. We just continue after this.</param>
        /// <param name="stableSeconds">If != 0 wait for the file size to not change stableSeconds * 10 times within stableSeconds * 3 </param>
        public static void WaitUntilFileIsAvailable(string path, out bool isAvailable, int maxSeconds = 10, int stableSeconds = 0)
        {
            // Polls every 50 ms until the file opens exclusively or maxSeconds pass; on timeout
            // isAvailable stays false and the caller decides whether to go on.
            isAvailable = !FileHelper.GetIsFileLocked(path);

            if (!isAvailable)
            {
                DateTime startTime = DateTime.UtcNow;

                // With the default 10 seconds the loop makes about 200 checks before giving up.
                while (!isAvailable && (DateTime.UtcNow - startTime).TotalSeconds <= maxSeconds)
                {
                    isAvailable = !FileHelper.GetIsFileLocked(path);

                    if (!isAvailable)
                        Thread.Sleep(50);
                }
            }

            // The stability check runs only once the lock is gone and only when stableSeconds is
            // positive.
            if (isAvailable && stableSeconds > 0)
                isAvailable = WaitForFileSizeStability(path, stableSeconds);
        }


        /// <summary>
        ///     Waits until the file size is stable (not changed) for a specified number of seconds.<br/>
        ///     Needs to wait stableSeconds * 10 times within stableSeconds * 3.
        /// </summary>
        /// <param name="path">The path to the file</param>
        /// <param name="stableSeconds">Number of seconds the file must stay unchanged</param>
        /// <returns>true if the file size is stable</returns>
        public static bool WaitForFileSizeStability(string path, int stableSeconds)
        {
            // Samples the file every 100 ms and requires stableSeconds * 10 consecutive unchanged
            // samples within stableSeconds * 3 seconds; any error returns false.
            try
            {
                if (!File.Exists(path))
                    return false;

                // The last write time is compared with local DateTime.Now, while the polling
                // window below is timed in UTC.
                FileInfo fileInfo = new FileInfo(path);

                // If the file hasn't been modified within stableSeconds, return true!
                if ((DateTime.Now - fileInfo.LastWriteTime).TotalSeconds > stableSeconds)
                    return true;

                // Size and last write time together form the baseline; a change to either one
                // resets the count.
                long lastSize = fileInfo.Length;
                DateTime lastWriteTime = fileInfo.LastWriteTime;

                int stableCount = 0;
                DateTime startTime = DateTime.UtcNow;

                // With stableSeconds 2 the loop needs 20 unchanged samples, about 2 s, within a 6
                // s window; a change after 5 s leaves too little time, so false is returned.
                while (stableCount < stableSeconds * 10 && (DateTime.UtcNow - startTime).TotalSeconds <= stableSeconds * 3)
                {
                    // Gives up at once when the process is shutting down, so the wait does not
                    // hold up exit.
                    if (IPCData.ShutDownProcesses)
                        return false;

                    Thread.Sleep(100);
                    fileInfo.Refresh();

                    if (!fileInfo.Exists)
                        return false; // The file is no longer there!

                    if (fileInfo.Length == lastSize && fileInfo.LastWriteTime == lastWriteTime)
                    {
                        stableCount++; // Count the stable cycles.
                    }
                    else
                    {
                        stableCount = 0; // Reset stablity check
                        lastSize = fileInfo.Length;
                        lastWriteTime = fileInfo.LastWriteTime;
                    }
                }

                return stableCount >= stableSeconds * 10;
            }
            catch
            {
                return false; // An error occurred - e.g. because the file is locked.
            }
        }

        /// <summary>
        /// Deletes files in a background thread without waiting for the result.
        /// </summary>
        /// <param name="filePaths">The paths of the files to delete</param>
        public static void DeleteFilesWithoutWaiting(params string[] filePaths)
        {
            // Starts one foreground thread per existing file; their results are discarded, so
            // failures are silent.
            foreach (string filePath in filePaths)
            {
                if (!string.IsNullOrWhiteSpace(filePath) && File.Exists(filePath))
                {
                    // Because the threads are not background threads, each delete, including its
                    // lock wait and retries, can keep the process alive until it finishes.
                    Thread fileDeleteThread = new Thread(() => DeleteFile(filePath));
                    fileDeleteThread.Start(); // not needed to wait until the file is deleted 
                }
            }
        }

        /// <summary>
        /// Returns true when the file is absent at the end; lastException keeps the latest
        /// exception, which may be older than the last attempt if a later attempt did not throw but
        /// the file remained.
        /// </summary>
        public static bool TryDeleteFile(string filePath, out Exception lastException)
        {
            lastException = null;

            if (string.IsNullOrWhiteSpace(filePath))
                return true;

            if (!File.Exists(filePath))
                return true;

            bool isAvailable;
            // Waits up to 10 seconds for a lock to clear before the retry loop; the wait's outcome
            // is ignored.
            WaitUntilFileIsAvailable(filePath, out isAvailable);

            for (int attempt = 1; attempt <= DeleteRetryCount; attempt++)
            {
                try
                {
                    File.Delete(filePath);

                    // A delete can succeed while the file stays visible for a moment, so only its
                    // disappearance ends the loop.
                    if (!File.Exists(filePath))
                        return true;
                }
                catch (Exception ex)
                {
                    lastException = ex;
                }

                if (attempt < DeleteRetryCount)
                    SleepForDelete(attempt);
            }

            // One last existence check catches a file that disappeared during the final pause.
            return !File.Exists(filePath);
        }

        /// <summary>
        /// Discards the exception detail from TryDeleteFile.
        /// </summary>
        public static bool DeleteFile(string filePath)
        {
            return TryDeleteFile(filePath, out _);
        }
        
        /// <summary>
        /// Unlike TryDeleteFile, no lock wait precedes the retries; success requires the
        /// destination to exist and the source to be gone.
        /// </summary>
        public static bool TryMoveFile(string source, string destination, bool overwrite, out Exception lastException)
        {
            lastException = null;

            // Invalid arguments are reported through lastException instead of being thrown.
            if (string.IsNullOrWhiteSpace(source) || string.IsNullOrWhiteSpace(destination))
            {
                lastException = new ArgumentException(
                    "Source and destination must not be empty.");
                return false;
            }

            if (!File.Exists(source))
            {
                lastException = new FileNotFoundException(
                    "Source file does not exist.", source);
                return false;
            }

            for (int attempt = 1; attempt <= MoveRetryCount; attempt++)
            {
                try
                {
                    File.Move(source, destination, overwrite);

                    // A move that returns without error but leaves the source in place counts as a
                    // failure and is retried.
                    if (File.Exists(destination) && !File.Exists(source))
                        return true;
                }
                catch (Exception ex)
                {
                    lastException = ex;
                }

                if (attempt < MoveRetryCount)
                    SleepForMove(attempt);
            }

            return File.Exists(destination) && !File.Exists(source);
        }

        /// <summary>
        /// Deletes stale leftover temp files in a specific directory only.
        /// This is intentionally very limited: no recursive wildcard scan over temp,
        /// no frequent background janitor, no delete based only on random GUID pattern.
        /// Important: maxAge should be significantly bigger than the longest expected
        /// export/processing time, so an active save never hits its own temp file.
        /// </summary>
        public static void CleanupStaleTempFiles(string directory, TimeSpan maxAge, bool recursive = false)
        {
            // Unlike PurgeOrphanTempFilesBeside, this matches every *.tmp file, not only names
            // produced by BuildSiblingFileName.
            try
            {
                if (string.IsNullOrWhiteSpace(directory) || !Directory.Exists(directory))
                    return;

                // Example: with maxAge of 2 hours, a .tmp file last written 3 hours ago is deleted
                // and one written 1 hour ago is kept.
                DateTime cutUtc = DateTime.UtcNow - maxAge;
                SearchOption option = recursive ? SearchOption.AllDirectories : SearchOption.TopDirectoryOnly;

                foreach (string file in Directory.EnumerateFiles(directory, "*.tmp", option))
                {
                    try
                    {
                        // Per-file errors are swallowed so one bad entry does not stop the rest of
                        // the scan.
                        if (File.GetLastWriteTimeUtc(file) < cutUtc)
                            TryDeleteFile(file, out _);
                    }
                    catch { }
                }
            }
            catch { }
        }

        /// <summary>
        /// Ensures a leading dot and lower-cases: "PDF" gives ".pdf", ".Txt" gives ".txt", and null
        /// or empty gives ".".
        /// </summary>
        public static string GetFileExtensionFormatted(string fileExtension)
        {
            string working = fileExtension ?? string.Empty;
            if (!working.StartsWith("."))
                working = "." + working;
            return working.ToLower();
        }

        #endregion

        #region Backup Copy

        /// <summary>
        /// If the standard database is missing but the backup copy is found, the database will be restored from the backup.
        /// </summary>
        public static bool RestoreFromBackupIfNeeded(string path)
        {
            // Restores by copying the backup over the file through the temp flow; returns true
            // only when a restore was attempted.
            string backup = GetBackupCopyPath(path);

            // No backup means nothing to restore from, even if the file itself is missing.
            if (!File.Exists(backup))
                return false;

            bool restoreNeeded;

            if (!File.Exists(path))
            {
                restoreNeeded = true;
            }
            else
            {
                long backupLength = new FileInfo(backup).Length;
                long pathLength = new FileInfo(path).Length;

                // Equal lengths never restore; a shorter file always does; a longer file does so
                // only when it lacks a trailing line feed and starts with the backup's exact
                // bytes. Example: backup 100 bytes, file 120 bytes ending in "x" whose first 100
                // bytes match gives a restore.
                restoreNeeded = backupLength > pathLength
                    || (backupLength < pathLength
                        && !HasTrailingLineFeed(path)
                        && SegmentsEqual(path, backup));
            }

            if (restoreNeeded)
                CopyViaTemp(backup, path, overwrite: true);

            return restoreNeeded;
        }

        /// <summary>
        /// The backup is the same path with ".txt" appended, so "data.db" is backed up as
        /// "data.db.txt".
        /// </summary>
        private static string GetBackupCopyPath(string path)
        {
            return path + ".txt";
        }

        /// <summary>
        /// Returns true on any read error, which blocks the restore path that depends on a missing
        /// line feed.
        /// </summary>
        private static bool HasTrailingLineFeed(string path)
        {
            try
            {
                using (FileStream fileStream = new FileStream(path, FileMode.Open, FileAccess.Read, FileShare.ReadWrite))
                {
                    // An empty file counts as ending with a line feed.
                    if (fileStream.Length == 0)
                        return true;

                    // A trailing line feed may be followed by a single 0x00 byte.
                    fileStream.Seek(-1, SeekOrigin.End);
                    int lastByte = fileStream.ReadByte();

                    if (lastByte == 0x0A)
                        return true;

                    // Handles the single 0x00 byte that may follow the final line feed.
                    if (lastByte == 0x00 && fileStream.Length >= 2)
                    {
                        fileStream.Seek(-2, SeekOrigin.End);
                        return fileStream.ReadByte() == 0x0A;
                    }

                    return false;
                }
            }
            catch
            {
                return true;
            }
        }

        /// <summary>
        /// Compares the leading bytes of the file and its backup copy (the bytes the two
        /// files have in common) to see whether the file grew at the end or was modified
        /// somewhere inside. Returns true when the beginning matches.
        /// </summary>
        private static bool SegmentsEqual(string path, string backup)
        {
            // Returns false when the two files cannot be opened or read, so a compare failure
            // never triggers a restore.
            try
            {
                using (FileStream fileStream = new FileStream(path, FileMode.Open, FileAccess.Read, FileShare.ReadWrite))
                using (FileStream backupStream = new FileStream(backup, FileMode.Open, FileAccess.Read, FileShare.ReadWrite))
                {
                    // Both buffers are 80 KiB, and the backup's chunk size decides how much of the
                    // file is compared each round.
                    byte[] leftBuffer = new byte[81920];
                    byte[] rightBuffer = new byte[81920];

                    for (;;)
                    {
                        // The backup drives the loop; reaching its end with every chunk equal
                        // means the file starts with the whole backup.
                        int bytesRead = backupStream.Read(rightBuffer, 0, rightBuffer.Length);

                        if (bytesRead == 0)
                            return true; // The whole backup matched its beginning.

                        int offset = 0;

                        // Stream.Read can return fewer bytes than asked, so the file side is
                        // filled in a loop until it holds exactly as many bytes as the backup
                        // chunk.
                        while (offset < bytesRead)
                        {
                            int read = fileStream.Read(leftBuffer, offset, bytesRead - offset);

                            if (read == 0)
                                return false; // The file is shorter than the backup.

                            offset += read;
                        }

                        if (!leftBuffer.AsSpan(0, bytesRead).SequenceEqual(rightBuffer.AsSpan(0, bytesRead)))
                            return false;
                    }
                }
            }
            catch
            {
                // Cannot compare — treat as already in sync to avoid destructive restore.
                return false;
            }
        }

        /// <summary>
        /// Copies the current database file to its backup location (path + ".txt").
        /// </summary>
        public static void UpdateBackupCopy(string path)
        {
            // Does nothing when the file is missing, so an existing backup is never cleared.
            if (!File.Exists(path))
                return;

            // Uses the same temp-then-move path as other saves, so a crash mid-copy leaves the
            // previous backup whole.
            CopyViaTemp(path, GetBackupCopyPath(path), overwrite: true);
        }
        
        #endregion

        #region PINVOKE
        
        #pragma warning disable SYSLIB1054  // [DllImport] не поддерживается source-generator
        /// <summary>
        /// Field order and Unicode strings must follow the native structure, since the API reads
        /// the fields by position.
        /// </summary>
        [StructLayout(LayoutKind.Sequential, CharSet = CharSet.Unicode)]
        private struct SHFILEOPSTRUCT
        {
            /// <summary>
            /// Left zero, meaning no owner window for any dialog.
            /// </summary>
            public IntPtr hwnd;
            [MarshalAs(UnmanagedType.U4)]
            public int wFunc;
            /// <summary>
            /// Must end with two null characters, which SendToRecycleBinOnce appends.
            /// </summary>
            public string pFrom;
            /// <summary>
            /// Unused for deletes and left null.
            /// </summary>
            public string pTo;
            /// <summary>
            /// Declared as short, so flag values above 0xFFFF cannot be stored here.
            /// </summary>
            public short fFlags;
            [MarshalAs(UnmanagedType.Bool)]
            public bool fAnyOperationsAborted;
            public IntPtr hNameMappings;
            public string lpszProgressTitle;
        }

        #endregion
    }
}
