/*
 * Runs one invoice file through one profile. It waits until the file is available, checks the
 * processing mode, and skips files the shared pool already knows by path, size and last write
 * time. It then reads the file, validates and filters it, hands it to TaskExecutor and records the
 * outcome in the pool, moving files without data, without a filter match or with errors when the
 * options ask for it. When a FileProfileRun is passed, several profiles share one file: the first
 * to pass the duplicate checks marks the run, and filter misses and error moves are left for a
 * single CompleteFileRun call afterwards. ProcessFileGuarded adds a no-progress timeout whose
 * result is built from CurrentlyProcessingInfo.
 */
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using static MelroLia.StorageManager;

namespace MelroLia
{
    /// <summary>
    /// Holds no per-file state of its own besides CurrentlyProcessingInfo; records live in the
    /// injected InvoiceFileInfos store, and unreadable-file tracking is static and shared by all
    /// instances.
    /// </summary>
    public class Processor
    {
        /// <summary>
        /// Called only after the read, the duplicate checks, the period filter and the profile
        /// filter have all passed. If it is null, nothing runs but the file is still saved with
        /// outcome Processed.
        /// </summary>
        public Action<Profile, InvoiceFileInfo> TaskExecutor { get; set; }

        // Rechnung, die gerade von ProcessFile verarbeitet wird.
       
        public InvoiceFileInfo CurrentlyProcessingInfo { get; private set; }
       
        /// <summary>
        /// Reset to null at the start of each ProcessFile call and set once a record exists, so
        /// BuildTimeoutResult copies items only from the file that was in progress.
        /// </summary>
        private void SetCurrentlyProcessingInfo(InvoiceFileInfo info)
        {
            CurrentlyProcessingInfo = info;
        }

        /// <summary>
        /// Keyed by path without regard to case; holds the time a path was first seen as unreadable
        /// and whether the one-time error for it has already been logged.
        /// </summary>
        static readonly ConcurrentDictionary<string, (DateTime firstSeenUtc, bool timeoutMarked)> _readWarmup =
            new ConcurrentDictionary<string, (DateTime, bool)>(StringComparer.OrdinalIgnoreCase);

        /// <summary>
        /// Misst, seit wann eine Datei nicht verarbeitet werden kann, und meldet nach 60 Minuten
        /// einmalig einen Fehler.
        /// </summary>
        static void TrackUnreadableSince(string filePath)
        {
            // All exceptions are swallowed so that tracking can never interrupt the processing
            // path that calls it.
            try
            {
                if (!File.Exists(filePath))
                {
                    // A vanished file drops its entry, so a file later appearing under the same
                    // path starts a fresh measurement.
                    _readWarmup.TryRemove(filePath, out _);
                    return;
                }
                // GetOrAdd keeps the first timestamp, so repeated calls measure from the first
                // failure: first seen at minute 0, a call at minute 65 gives 65 >= 60 and logs the
                // error.
                var entry = _readWarmup.GetOrAdd(filePath, _ => (DateTime.UtcNow, false));
                if (!entry.timeoutMarked && (DateTime.UtcNow - entry.firstSeenUtc).TotalMinutes >= 60)
                {
                    // The original start time is kept and the flag set, so the error is logged
                    // once per entry until ClearUnreadableTracking or a vanished file removes it.
                    _readWarmup[filePath] = (entry.firstSeenUtc, true);
                    ErrorLog.Instance.Add(new ErrorLogItem(
                        new System.Exception(Texts.Instance.I18n(1760304740) + 60.ToString() + Texts.Instance.I18n(1760304767) + Texts.Instance.I18n(1760304813) + filePath + Texts.Instance.I18n(1760345858)),
                        string.Empty));
                }
            }
            catch
            {
            }
        }

        /// <summary>
        /// Called once a file was read or handled as having no data, so a later unreadable period
        /// is measured from zero again.
        /// </summary>
        static void ClearUnreadableTracking(string filePath)
        {
            try
            {
                _readWarmup.TryRemove(filePath, out _);
            }
            catch
            {
            }
        }

        /// <summary>
        /// Outcome tells the caller what happened; a null InvoiceFileInfo on return means the
        /// record must not be kept. forceReprocess skips both known-file checks, postReadFilter can
        /// reject a parsed file, and run links this call to the other profiles processing the same
        /// file.
        /// </summary>
        public ProcessResult ProcessFile(Profile profile, string filePath, bool forceReprocess = false, Func<InvoiceFileInfo, bool> postReadFilter = null, FileProfileRun run = null)
        {
            ProcessResult res = new ProcessResult();
            // Compared with ProcessingGeneration.Current before each final pool write; if it no
            // longer matches, the record is dropped instead of saved.
            int generation = ProcessingGeneration.BeginNew();
            string message;

            // Cleared before any early return, so a timeout during the availability wait does not
            // copy items from the previous file.
            SetCurrentlyProcessingInfo(null);

            // A missing file is deferred without a message and without unreadable-time tracking.
            if (!System.IO.File.Exists(filePath))
            {
                res.Outcome = ProcessOutcome.ReadDeferred;
                return res;
            }

            // Dateien werden nicht angefasst, solange sie noch kopiert werden: Es wird auf
            // verfuegbare Datei + Groessenstabilitaet gewartet, Profile mit unvereinbarem ProcessingMode werden
            // hier verworfen (kein Leser-Versuch, kein Fingerprint-Eintrag).
            if (Options.Instance.Processing.FileAvailabilityTimeoutSeconds > 0 || Options.Instance.Processing.FileSizeStableSeconds > 0)
            {
                // Negative option values are clamped to zero; this wait is only entered when at
                // least one of the two settings is positive.
                FileHelper.WaitUntilFileIsAvailable(filePath, out var available,
                    Math.Max(0, Options.Instance.Processing.FileAvailabilityTimeoutSeconds),
                    Math.Max(0, Options.Instance.Processing.FileSizeStableSeconds));
                if (!available)
                {
                    TrackUnreadableSince(filePath);
                    res.Outcome = ProcessOutcome.ReadDeferred;
                    res.Message = Texts.Instance.I18n(1760304856, "The file is still being copied or locked, it will be processed in a later cycle: ") + filePath + Texts.Instance.I18n(1760345858);
                    return res;
                }
            }

            // Checked after the wait but before reading, so a rejected mode leaves no pool entry.
            if (!ProcessingModeHelper.Accepts(profile.General.ProcessingMode, filePath))
            {
                res.Outcome = ProcessOutcome.WrongMode;
                return res;
            }

            // -1 marks an unknown size; the known-file checks below then do not match and the file
            // is read.
            long fileSizeNow = -1;
            DateTime lastWriteNow = DateTime.MinValue;
            try
            {
                FileInfo fileInfoNow = new FileInfo(filePath);
                fileSizeNow = fileInfoNow.Length;
                lastWriteNow = fileInfoNow.LastWriteTimeUtc;
            }
            catch
            {
            }

            // A run whose DuplicateCheckPassed is already set belongs to a later profile on the
            // same file; without this, the record saved by the first profile would make every
            // later profile report AlreadyProcessed.
            bool checkKnown = (!forceReprocess) && (run == null || !run.DuplicateCheckPassed);
            if (checkKnown && fileSizeNow >= 0 && _pool.GetContainsKey(filePath, fileSizeNow, lastWriteNow))
            {
                res.Outcome = ProcessOutcome.AlreadyProcessed;
                return res;
            }

            // message receives the reader's error text when reading fails.
            InvoiceFileInfo invoiceInfo = new InvoiceFileInfo(filePath, _pool.GetNewId(), out message);
            invoiceInfo.ProfileId = profile.General.Id;
            res.InvoiceFileInfo = invoiceInfo;
            // From here on a timeout result can carry the items gathered for this file.
            SetCurrentlyProcessingInfo(invoiceInfo);

            if (!invoiceInfo.HasSuccessfullyRead)
            {
                // A failed read on a file that may still be written is retried in a later cycle:
                // no pool entry, and InvoiceFileInfo is cleared so the caller keeps nothing.
                if (MayStillBeWrittenTo(filePath))
                {
                    // Leser scheitert, waehrend die Datei evtl. noch geschrieben wird: Retry-fähig machen, nicht in Errors verbannen.
                    TrackUnreadableSince(filePath);
                    res.Outcome = ProcessOutcome.ReadDeferred;
                    res.Message = message;
                    res.InvoiceFileInfo = null;
                    return res;
                }
                // The file is final but unreadable; validation still runs on the partial record.
                res.Outcome = ProcessOutcome.NoInvoiceData;
                res.Message = message;
                ValidationService.ValidateForProcessing(invoiceInfo);
                // forceReprocess skipped the earlier check, so it is repeated here to avoid
                // overwriting an entry another run wrote meanwhile.
                if (forceReprocess && fileSizeNow >= 0 && _pool.GetContainsKey(filePath, fileSizeNow, lastWriteNow))
                {
                    // file was concurrently processed by a parallel run, keep the existing entry
                    res.InvoiceFileInfo = null;
                    return res;
                }
                if (ProcessingGeneration.Current != generation)
                {
                    // switch happened while this file was processed, record is kept for the next load
                    res.InvoiceFileInfo = null;
                    return res;
                }
                // The item records the reader's message so the no-data status stays visible in the
                // pool.
                ProcessedItem noDataItem = new ProcessedItem() { TaskType = TaskType.None, Status = ProcessedItem.ResultStatus.NoInvoiceData, ErrorMessage = message, TimeStamp = DateTime.Now };
                invoiceInfo.ProcessedItems.Add(noDataItem);
                // Dateien ohne Daten werden nur verschoben, wenn die Option aktiv ist.
                // Ansonsten bleiben sie unveraendert liegen.
                if (Options.Instance.Processing.MoveFilesWithoutInvoiceData)
                {
                    // Saved with true before the move and again with false afterwards, so the pool
                    // ends up holding the path MoveFileTo updated; the second save also runs when
                    // no move happens.
                    _pool.AddOrUpdate(invoiceInfo, true);
                    MoveFileTo(profile, invoiceInfo, MoveTargetKind.NoInvoiceData, noDataItem);
                }
                ClearUnreadableTracking(filePath);
                _pool.AddOrUpdate(invoiceInfo, false);
                return res;
            }
            ClearUnreadableTracking(filePath);

            // Only reached with checkKnown set: a different file with the same content key is
            // stored as a legacy record and reported AlreadyProcessed without being run.
            if (checkKnown
                && Options.Instance.Processing.TreatSameInvoiceContentAsAlreadyKnown
                && _pool.GetContainsContentKey(invoiceInfo.GetContentKey()))
            {
                // same invoice content already processed from another file, store as legacy
                invoiceInfo.IsLegacyInvoice = true;
                _pool.AddOrUpdate(invoiceInfo, false);
                res.Outcome = ProcessOutcome.AlreadyProcessed;
                res.InvoiceFileInfo = null;
                res.Message = Texts.Instance.I18n(1760301340) + filePath + Texts.Instance.I18n(1760301370);
                return res;
            }

            if (run != null)
            {
                // Set only after both known-file checks passed, so later profiles of this run
                // bypass them.
                run.DuplicateCheckPassed = true;
            }
            // Returns with InvoiceFileInfo still set and nothing written to the pool.
            if (postReadFilter != null && !postReadFilter(invoiceInfo))
            {
                // Die Datei ist schon geparst; der Aufrufer entscheidet, ob die Infos wieder entfernt werden.
                res.Outcome = ProcessOutcome.OutsidePeriod;
                return res;
            }
            ValidationService.ValidateForProcessing(invoiceInfo);

            FilterEvaluator filterEvaluator = new FilterEvaluator();

            // invalidCriteria lists the criteria that failed and is handed back to the caller in
            // the result.
            if (!filterEvaluator.Evaluate(profile.Filter, invoiceInfo, out var invalidCriteria))
            {
                res.Outcome = ProcessOutcome.FilterNotMatched;
                res.Message = MelroLia.SharedGlobalStrings.FilterHasToMatch();
                res.InvalidCriteria = invalidCriteria;

                // With a run, the no-match item stays on the record and no move or pool write
                // happens here.
                if (run != null)
                {
                    invoiceInfo.ProcessedItems.Add(_MakeNoMatchItem(res.Message));
                    // shared with the other profiles, the move decision is made later in CompleteFileRun
                    return res;
                }

                // Same parallel-run recheck as for files without data, applied before the move.
                if (forceReprocess && fileSizeNow >= 0 && _pool.GetContainsKey(filePath, fileSizeNow, lastWriteNow))
                {
                    // file was concurrently processed by a parallel run, forget this one-off record
                    res.InvoiceFileInfo = null;
                    return res;
                }

                // A changed generation drops the record before anything is moved or saved.
                if (ProcessingGeneration.Current != generation)
                {
                    res.InvoiceFileInfo = null;
                    return res;
                }

                ProcessedItem notMatchedItem = _MakeNoMatchItem(res.Message);
                invoiceInfo.ProcessedItems.Add(notMatchedItem);
                // Moves the file only when the option is set; the pool is updated either way.
                _MoveUnMatchedFile(profile, invoiceInfo, notMatchedItem);
                return res;
            }

            try
            {
                // Task exceptions are logged and do not stop the file from being saved as
                // Processed.
                this.TaskExecutor?.Invoke(profile, invoiceInfo);
            }
            catch (Exception ex)
            {
                ErrorLog.Instance.Add(new ErrorLogItem(ex, string.Empty));
            }

            // Checked after the tasks because they may run long; a change means the pool is not
            // written.
            if (ProcessingGeneration.Current != generation)
            {
                // processing generation changed meanwhile, the cache record is not written
                res.InvoiceFileInfo = null;
                return res;
            }

            if (Options.Instance.Processing.MoveFilesCausingErrors)
            {
                // Only the first item with status Error is used as the result item for the move.
                var errorItem = invoiceInfo.ProcessedItems.Find(i => i.Status == ProcessedItem.ResultStatus.Error);
                if (errorItem != null)
                {
                    // With a run, the move is deferred to CompleteFileRun so that several profiles
                    // failing on one file move it only once.
                    if (run != null)
                    {
                        // first profile of this run with an error wins
                        if (run.ErrorMoveCandidate == null)
                        {
                            run.ErrorMoveCandidate = invoiceInfo;
                            run.ErrorMoveProfile = profile;
                        }
                    }
                    else
                    {
                        // Saved before the move, then saved again below with the updated path.
                        _pool.AddOrUpdate(invoiceInfo, true);
                        MoveFileTo(profile, invoiceInfo, MoveTargetKind.Errors, errorItem);
                    }
                }
            }

            // Outcome is Processed even when a task reported an error; the error shows only in
            // ProcessedItems.
            _pool.AddOrUpdate(invoiceInfo, true);
            res.Outcome = ProcessOutcome.Processed;
            return res;
        }

        /// <summary>
        /// Runs ProcessFile under NoProgressGuard; when the guard reports it did not complete, a
        /// timeout record replaces whatever result the call may still produce.
        /// </summary>
        public ProcessResult ProcessFileGuarded(Profile profile, string filePath, int noProgressTimeoutSeconds, bool forceReprocess = false, Func<InvoiceFileInfo, bool> postReadFilter = null, FileProfileRun run = null)
        {
            ProcessResult result = null;
            // result is assigned inside the delegate, so it is only read after the guard reports
            // completion.
            bool completed = NoProgressGuard.Run(delegate { result = this.ProcessFile(profile, filePath, forceReprocess, postReadFilter, run); }, noProgressTimeoutSeconds);

            if (!completed)
            {
                return BuildTimeoutResult(profile, filePath, noProgressTimeoutSeconds);
            }

            return result;
        }

        /// <summary>
        /// UI toggelt den advisory StopNote einer bereits verarbeiteten Rechnung und persistiert sofort
        /// (nur Pool-Save, kein Dateiverschieben / kein Rebuild).
        /// </summary>
        public void UpdateStopNote(InvoiceFileInfo info, string note)
        {
            if (info == null) return;
            // Empty and null notes are treated alike; both are stored as null.
            string cleaned = string.IsNullOrEmpty(note) ? null : note;
            // Ordinal comparison: setting null over null, or an empty note over null, returns
            // without saving.
            if (string.Equals(info.StopNote, cleaned, StringComparison.Ordinal)) return;
            info.StopNote = cleaned;
            try
            {
                // A failed save is logged, but the new note stays on the record in memory.
                _pool.AddOrUpdate(info, true);
            }
            catch (Exception ex)
            {
                ErrorLog.Instance.Add(new ErrorLogItem(ex, string.Empty));
            }
        }

        /// <summary>
        /// Ziel des Zwei-Phasen-Durchlaufs: nach allen Profilen eine Datei genau einmal behandeln.
        /// Wurde sie von keinem Profil verarbeitet, wird sie anhand des ersten No-Match-Ergebnisses verschoben.
        /// </summary>
        public ProcessResult CompleteFileRun(FileProfileRun run, bool forceReprocess = false)
        {
            // A null run returns null, the same as a file that needs no move.
            if (run == null)
            {
                return null;
            }

            // Runs first and independently of the checks below, so a recorded error move happens
            // even if another profile processed the file.
            ApplyPendingErrorMove(run);

            // Verarbeitet, zurueckgestellt oder ohne No-Match-Ergebnis: nichts zu verschieben.
            if (run.ProcessedByAnyProfile || run.Deferred || run.NoMatchResults.Count == 0)
            {
                return null;
            }

            // Item1 is the profile and Item2 its result; the earliest no-match entry decides the
            // move target.
            ProcessResult firstMatchResult = run.NoMatchResults[0].Item2;
            InvoiceFileInfo info = firstMatchResult.InvoiceFileInfo;
            if (info == null)
            {
                // A result without a record is returned unchanged with nothing moved.
                return firstMatchResult;
            }

            try
            {
                FileInfo fi = new FileInfo(run.FilePath);
                // Exists is read fresh here since the file may have changed during the profile
                // loop.
                if (!fi.Exists)
                {
                    // Datei inzwischen geloescht, ein No-Match-Result allein rechtfertigt keinen Cache-Eintrag.
                    firstMatchResult.InvoiceFileInfo = null;
                    return firstMatchResult;
                }

                // As in ProcessFile, a forced run backs off when another run has already recorded
                // the file.
                if (forceReprocess && _pool.GetContainsKey(run.FilePath, fi.Length, fi.LastWriteTimeUtc))
                {
                    firstMatchResult.InvoiceFileInfo = null;
                    return firstMatchResult;
                }

                // The item may be null; MoveFileTo then moves the file but records no target text.
                ProcessedItem noMatchItem = info.ProcessedItems.Find(i => i.Status == ProcessedItem.ResultStatus.NoMatch);
                _MoveUnMatchedFile(run.NoMatchResults[0].Item1, info, noMatchItem);
            }
            catch (Exception ex)
            {
                // Any failure is logged with the path and the record is dropped from the result.
                ErrorLog.Instance.Add(new ErrorLogItem(ex, run.FilePath));
                firstMatchResult.InvoiceFileInfo = null;
            }

            return firstMatchResult;
        }

        /// <summary>
        /// Fuehrt den vorgemerkten Fehler-Verschiebevorgang des Laufs einmalig aus.
        /// </summary>
        void ApplyPendingErrorMove(FileProfileRun run)
        {
            // The pending move is cleared before any check, so a second call does nothing even if
            // this move throws.
            InvoiceFileInfo info = run.ErrorMoveCandidate;
            Profile profile = run.ErrorMoveProfile;
            run.ErrorMoveCandidate = null;
            run.ErrorMoveProfile = null;

            // The option is read again at completion time, so switching it off in between cancels
            // the move.
            if (info == null || !Options.Instance.Processing.MoveFilesCausingErrors)
            {
                return;
            }

            try
            {
                var errorItem = info.ProcessedItems.Find(i => i.Status == ProcessedItem.ResultStatus.Error);
                // The pool is saved and MovedErrorInfo set only when the move actually happened.
                if (MoveFileTo(profile, info, MoveTargetKind.Errors, errorItem))
                {
                    _pool.AddOrUpdate(info, true);
                    run.MovedErrorInfo = info;
                }
            }
            catch (Exception ex)
            {
                ErrorLog.Instance.Add(new ErrorLogItem(ex, run.FilePath));
            }
        }

        /// <summary>
        /// Status NoMatch is what CompleteFileRun searches for when it picks the result item for
        /// the move.
        /// </summary>
        static ProcessedItem _MakeNoMatchItem(string message)
        {
            return new ProcessedItem() { TaskType = TaskType.None, Status = ProcessedItem.ResultStatus.NoMatch, ErrorMessage = message, TimeStamp = DateTime.Now };
        }

        /// <summary>
        /// Same two-step save as files without data: with true before a move, then with false in
        /// every case.
        /// </summary>
        void _MoveUnMatchedFile(Profile profile, InvoiceFileInfo invoiceInfo, ProcessedItem noMatchItem)
        {
            if (Options.Instance.Processing.MoveFilesNotMatchingFilterCriteria)
            {
                _pool.AddOrUpdate(invoiceInfo, true);
                MoveFileTo(profile, invoiceInfo, MoveTargetKind.NoFilterMatch, noMatchItem);
            }
            _pool.AddOrUpdate(invoiceInfo, false);
        }

        ProcessResult BuildTimeoutResult(Profile profile, string filePath, int noProgressTimeoutSeconds)
        {
            // The message includes the configured timeout seconds and is also written to the error
            // log.
            string message = SharedGlobalStrings.ProcessingTimedOut() + Texts.Instance.I18n(1760345840) + noProgressTimeoutSeconds + Texts.Instance.I18n(1760301482);
            ProcessResult result = new ProcessResult() { Outcome = ProcessOutcome.TimedOut, Message = message };

            ErrorLog.Instance.Add(new ErrorLogItem(new Exception(message), filePath));

            try
            {
                // Built as a fresh record with a new id instead of reusing
                // CurrentlyProcessingInfo; IsLegacyInvoice is reset so it counts as an ordinary
                // entry.
                InvoiceFileInfo timeoutInfo = InvoiceFileInfo.CreateLegacyMarker(filePath);
                timeoutInfo.IsLegacyInvoice = false;
                timeoutInfo.Id = _pool.GetNewId();
                timeoutInfo.ProfileId = profile.General.Id;

                try
                {
                    InvoiceFileInfo lastInfo = CurrentlyProcessingInfo;
                    if (lastInfo != null)
                    {
                        // Items are copied from a ToArray snapshot, and any failure while copying
                        // is ignored so the timeout record is still written.
                        foreach (var item in lastInfo.ProcessedItems.ToArray())
                        {
                            timeoutInfo.ProcessedItems.Add(item);
                        }
                    }
                }
                catch
                {
                }

                // The timeout itself is appended last as an Error item.
                timeoutInfo.ProcessedItems.Add(new ProcessedItem() { TaskType = TaskType.None, Status = ProcessedItem.ResultStatus.Error, ErrorMessage = message, TimeStamp = DateTime.Now });

                // If building or saving fails, the error is logged and the result carries no
                // record.
                _pool.AddOrUpdate(timeoutInfo, true);
                result.InvoiceFileInfo = timeoutInfo;
            }
            catch (Exception ex)
            {
                ErrorLog.Instance.Add(new ErrorLogItem(ex, filePath));
            }

            return result;
        }

        /// <summary>
        /// Returns false without moving when there is no record, no current path for the original
        /// file type, no source file, an empty target, or a target equal to the source folder.
        /// </summary>
        private static bool MoveFileTo(Profile profile, InvoiceFileInfo invoiceInfo, MoveTargetKind kind, ProcessedItem resultItem)
        {
            string sourcePath = null;
            string destinationFilePath = null;
            string targetFolder = null;
            try
            {
                if (invoiceInfo == null)
                {
                    return false;
                }
                InvoiceFileInfo.PathParts currentPath;
                if (!invoiceInfo.CurrentPath.TryGetValue(invoiceInfo.OriginalFileType, out currentPath) || currentPath == null)
                {
                    return false;
                }

                sourcePath = currentPath.GetFullPath();
                if (!System.IO.File.Exists(sourcePath))
                {
                    return false;
                }

                // Originalpfad der Quelldatei ermitteln, sofern bekannt.
                string sourceOriginalFolder;
                // The original folder is passed only when the record has one for the original file
                // type; otherwise the resolver gets null.
                if (invoiceInfo.OriginalPath != null
                    && invoiceInfo.OriginalPath.TryGetValue(invoiceInfo.OriginalFileType, out InvoiceFileInfo.PathParts originalParts)
                    && !string.IsNullOrEmpty(originalParts?.FolderPath))
                {
                    sourceOriginalFolder = originalParts.GetFullPath();
                }
                else
                {
                    sourceOriginalFolder = null;
                }
                targetFolder = MoveTargetFolder.ResolveForFile(kind, profile, sourcePath, sourceOriginalFolder);
                // Both sides are normalised with GetFullPath and compared ignoring case, so a
                // target that resolves to the source's own folder counts as no move.
                if (targetFolder.Length == 0 || string.Equals(System.IO.Path.GetFullPath(targetFolder), System.IO.Path.GetFullPath(System.IO.Path.GetDirectoryName(sourcePath)), StringComparison.OrdinalIgnoreCase))
                {
                    return false;
                }

                System.IO.Directory.CreateDirectory(targetFolder);

                // The file keeps its name; only on a collision is a processing-time variant from
                // StorageManager used.
                destinationFilePath = System.IO.Path.Combine(targetFolder, currentPath.FileName);
                if (System.IO.File.Exists(destinationFilePath))
                {
                    destinationFilePath = GetFilenameWithDateProcessed(destinationFilePath, FileExistsOption.AddTimeProcessed, DateTime.Now);
                }

                // Timestamps are read before the move and restored after it; failure to restore is
                // ignored.
                System.DateTime originalCreationDateTime = System.IO.File.GetCreationTime(sourcePath);
                System.DateTime originalLastWriteDateTime = System.IO.File.GetLastWriteTime(sourcePath);

                // overwrite is false, so a destination that appears between the check and the move
                // ends in the catch block.
                FileHelper.MoveViaTemp(sourcePath, destinationFilePath, overwrite: false);

                try
                {
                    System.IO.File.SetCreationTime(destinationFilePath, originalCreationDateTime);
                    System.IO.File.SetLastWriteTime(destinationFilePath, originalLastWriteDateTime);
                }
                catch { }

                // The record's path is updated in place; callers save the pool afterwards to
                // persist the new location.
                currentPath.FolderPath = System.IO.Path.GetDirectoryName(destinationFilePath);
                currentPath.FileName = System.IO.Path.GetFileName(destinationFilePath);

                // the move target is only recorded if the result item has no result text yet
                if (resultItem != null && string.IsNullOrEmpty(resultItem.ResultText))
                {
                    // An existing result text is never overwritten.
                    resultItem.ResultText = destinationFilePath;
                }

                return true;
            }
            catch (Exception ex)
            {
                // The error is logged and the user is notified; when the target folder was never
                // resolved, the general path for this kind is shown instead.
                ErrorLog.Instance.Add(new ErrorLogItem(ex, sourcePath));

                // Datei konnte nicht verschoben werden; Benutzer informieren.
                Notification.ReportGeneralError(
                    SharedGlobalStrings.CouldntMoveFileHint1() + System.Environment.NewLine + System.Environment.NewLine +
                    sourcePath + System.Environment.NewLine + System.Environment.NewLine +
                    SharedGlobalStrings.CouldntMoveFileHint2() + Texts.Instance.I18n(1760345804) + (string.IsNullOrEmpty(targetFolder) ? MoveTargetFolder.GetGeneralPath(kind) : targetFolder));
                return false;
            }
        }

        /// <summary>
        /// Datei gilt als noch schreibend, wenn sie fehlt, gesperrt ist oder innerhalb der letzten 10 Sekunden verändert wurde.
        /// </summary>
        private static bool MayStillBeWrittenTo(string path)
        {
            // Any exception counts as still being written, so the caller defers the file instead
            // of marking it as without data.
            try
            {
                if (!System.IO.File.Exists(path))
                {
                    return true;
                }
                if (FileHelper.GetIsFileLocked(path))
                {
                    return true;
                }
                TimeSpan since = System.DateTime.UtcNow - System.IO.File.GetLastWriteTimeUtc(path);
                // Last written 4 seconds ago gives true; 12 seconds ago gives false.
                return since.TotalSeconds < 10d;
            }
            catch
            {
                return true;
            }
        }

        /// <summary>
        /// ReadDeferred and TimedOut leave the file for a later attempt; the other outcomes say why
        /// a file was skipped or that it was processed.
        /// </summary>
        public enum ProcessOutcome
        {
            WrongMode,
            AlreadyProcessed,
            NoInvoiceData,
            FilterNotMatched,
            OutsidePeriod,
            Processed,
            TimedOut,
            ReadDeferred
        }

        /// <summary>
        /// Message starts empty and InvalidCriteria as an empty list; ProcessFile fills
        /// InvalidCriteria only on a filter miss.
        /// </summary>
        public class ProcessResult
        {
            public ProcessOutcome Outcome { get; set; }
            public string Message { get; set; } = string.Empty;
            public InvoiceFileInfo InvoiceFileInfo { get; set; }
            public List<FilterCriteria> InvalidCriteria { get; set; } = new List<FilterCriteria>();
        }

        /// <summary>
        /// Uses the shared InvoiceFileInfos instance as the store.
        /// </summary>
        public Processor():this(InvoiceFileInfos.Instance) { }

        /// <summary>
        /// The given store receives every pool read and write of this processor.
        /// </summary>
        public Processor(InvoiceFileInfos store)
        {
            _pool = store;
        }

        private readonly InvoiceFileInfos _pool;
    }
}
