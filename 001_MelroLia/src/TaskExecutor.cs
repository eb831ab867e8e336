/*
 * Runs a profile's task list against one invoice file. Execute walks the active tasks in list
 * order and hands each one to a handler. The handler fills a ProcessedItem with a status, a
 * message and a result text, and Execute appends that item to the file's processed items. All
 * handlers of one call share a single StorageManagerConfig, so they resolve paths with the same
 * processed date. Handlers that move files rewrite info.CurrentPath, so later tasks find the file
 * at its new place. An error, or a NotOverwritten result whose option asks to cancel, stops the
 * chain and records the remaining active tasks as skipped; run-once programs and a pending email
 * pause are carried in instance fields.
 */
using MimeKit;
using s2industries.ZUGFeRD;
using System;
using System.Collections.Generic;
using System.ComponentModel.DataAnnotations;
using System.IO;
using System.Linq;
using System.Security.Cryptography;
using System.Text;
using System.Xml;

namespace MelroLia
{
    /// <summary>
    /// Executes one or all active tasks of a profile.
    /// </summary>
    public class TaskExecutor
    {
        /// <summary>
        /// Account settings of the last email that was actually sent, not saved as a draft.
        /// SendEmail sets this field, and Execute clears it right after that task and hands it to
        /// EmailPauseHelper. The pause therefore happens once per sent email, before the next task
        /// starts.
        /// </summary>
        private SendSettings _pendingSendSettings;
        /// <summary>
        /// Programs that start once after processing, keyed by profile name and task type. TryAdd
        /// keeps the first ExecutionManager for a key, so many files handled by the same task of
        /// the same profile register only one entry. The dictionary outlives single Execute calls
        /// and is emptied only by ExecutePendingRunOncePrograms.
        /// </summary>
        private readonly Dictionary<string, ExecutionManager> _runOnceExecutionMangers = new Dictionary<string, ExecutionManager>();
        /// <summary>
        /// Name of the profile of the current Execute call. It is read when building run-once keys
        /// and when filling draft metadata.
        /// </summary>
        private string _profileName = string.Empty;
        /// <summary>
        /// Id of the current profile, stored in draft metadata. It stays -1 until Execute has run
        /// once.
        /// </summary>
        private int _profileId = -1;

        #region Public /**********************************************************************************/
        public TaskExecutor()
        {
        }

        /// <summary>
        /// Executes all active tasks of the given profile for the given invoice file.
        /// </summary>
        public void Execute(Profile profile, InvoiceFileInfo info)
        {
            // Profile identity is kept in fields because SetFileDateAndRunProgram and SendEmail
            // read it from here rather than from parameters.
            _profileName = profile.General.Name;
            _profileId = profile.General.Id;
            // Drops a pause request left over from an earlier call, and resets the stop flag so it
            // only reflects this run.
            _pendingSendSettings = null;
            info.TaskChainStopped = false;

            // Snapshot of the processing generation. Before each active task the loop compares it
            // with the current value, and abandons the run once another generation has started.
            int tasksProcessingGeneration = ProcessingGeneration.Current;
            // The processing mode picks which entry of info.CurrentPath the tasks work on. Each
            // handler receives this entry as ext and looks up its file path with it.
            InvoiceFileExtensions targetFileType = ProcessingModeHelper.GetTaskTargetFileType(profile.General.ProcessingMode);

            // Skip execution entirely when the file type this profile should process is not available
            if (!info.CurrentPath.ContainsKey(targetFileType) || info.CurrentPath[targetFileType] == null)
            {
                // Returning here adds no processed item, so the file shows no result for any task
                // of this profile.
                return;
            }

            // One config serves the whole chain. ProcessedDate is taken once, so every placeholder
            // and every date or time suffix in this run uses the same timestamp. Handlers set
            // extra members such as AttachmentName or ValidationReportExtension on this shared
            // object.
            StorageManagerConfig config = new StorageManagerConfig() { InvoiceFileInfo = info, ProcessedDate = DateTime.Now, InvoiceFileExtension = targetFileType };

            /* Determine the XML path for PDF processing files */
            if (profile.General.ProcessingMode == ProcessingMode.PdfExtractedXml)
            {
                // error stays non-null when extraction returns false or throws. Either way one
                // error item is recorded and no task runs.
                string error;

                try
                {
                    // On success the extracted XML sits in a fresh temporary folder and is
                    // registered under the xml key of info.CurrentPath. XML-based tasks then work
                    // on that temporary copy.
                    if (TryCreateXmlPathFromPdfMetadata(info, out error))
                    {
                        error = null;
                    }
                }
                catch (Exception exc)
                {
                    // Only one level is unwrapped: a wrapped exception shows its direct inner
                    // message, any other shows its own.
                    error = (exc.InnerException ?? exc).Message;
                    ErrorLog.Instance.Add(new ErrorLogItem(exc, string.Empty));
                }

                if (error != null)
                {
                    // The item is typed SaveFile because no task of the profile has run yet. The
                    // return skips every task of the profile.
                    info.ProcessedItems.Add(new ProcessedItem() { TaskType = TaskType.SaveFile, TimeStamp = DateTime.Now, Status = ProcessedItem.ResultStatus.Error, ErrorMessage = error });
                    return;
                }
            }

            // The loop is index-based because a chain stop must enumerate the tasks from i + 1
            // onward to record them as skipped.
            for (int i = 0; i < profile.Tasks.List.Count; i++)
            {
                TaskSettings task = profile.Tasks.List[i];
                // Inactive tasks neither run nor get an item, here or in the skipped list below.
                if (!task.Active) { continue; }

                if (ProcessingGeneration.Current != tasksProcessingGeneration)
                {
                    // The message is built from two shared strings around the profile name.
                    // Returning leaves the tasks from this point on without items.
                    ErrorLog.Instance.Add(new ErrorLogItem(new Exception(SharedGlobalStrings.dje_IBAX5A7B4A_48FC_9B6F_EE549F008EC1_ +
                        profile.General.Name + SharedGlobalStrings.EA9DCDB0D17E0A17BABC5CFEB14DCC9D), string.Empty));
                    return;
                }

                // Each task start resets the heartbeat. Long waits inside handlers, such as
                // WaitForFileRelease, reset it as well.
                IPCData.ResetLastHeartbeat();
                // The status starts unset. Every return path of every handler assigns one, and the
                // catch blocks below assign one when an exception escapes.
                ProcessedItem processedItem = new ProcessedItem() { TaskType = task.GetTaskType(), TimeStamp = DateTime.Now };

                try /* to process the file */
                {
                    // Type patterns are tested top to bottom and the first match wins. If one
                    // settings class derives from another, the order of these cases decides which
                    // handler runs.
                    switch (task)
                    {
                        // Rename and SaveFile use the Move handler without additional-file
                        // settings. A Move task passes its MoveAdditionalFilesSettings along.
                        case TaskSettingsRename rename:    Move(rename.StorageManager, rename.DateManager, rename.ExecutionManager, config, info, targetFileType, processedItem, null); break;
                        case TaskSettingsMove move:        Move(move.StorageManager, move.DateManager, move.ExecutionManager, config, info, targetFileType, processedItem, move.MoveAdditionalFilesSettings); break;
                        case TaskSettingsSaveFile copy:    Move(copy.StorageManager, copy.DateManager, copy.ExecutionManager, config, info, targetFileType, processedItem, null); break;
                        // Copy leaves info.CurrentPath untouched, so later tasks keep working on
                        // the source file.
                        case TaskSettingsCopy move:        Copy(move.StorageManager, move.DateManager, move.ExecutionManager, config, info, targetFileType, processedItem, move.CopyAdditionalFilesSettings); break;
                        case TaskSettingsDelete delete:    Delete(delete.DeleteSettings, info, targetFileType, processedItem); break;
                        case TaskSettingsSaveAttachments saveAttachments: SaveAttachments(saveAttachments, config, info, targetFileType, processedItem); break;
                        case TaskSettingsSaveExtract saveExtract: SaveExtract(saveExtract, config, info, processedItem); break;
                        case TaskSettingsSaveValidationReport saveValidation: SaveValidationReport(saveValidation, config, info, processedItem); break;
                        case TaskSettingsSaveAsPDFFile saveAsPDF:      SaveAsPDFFile(saveAsPDF, config, processedItem); break;
                        case TaskSettingsSendEmail sendEmail:          SendEmail(sendEmail, config, info, targetFileType, processedItem); break;
                        case TaskSettingsPrint print:                  Print(print, info, targetFileType, processedItem); break;
                        case TaskSettingsPrintAttachments printAttachments: PrintAttachments(printAttachments, info, targetFileType, processedItem); break;
                        case TaskSettingsSaveToDatabase saveToDatabase: SaveToDatabase(saveToDatabase, config, info, targetFileType, processedItem); break;
                        case TaskSettingsDatevExport datevExport: SaveToDatevExport(datevExport, config, info, processedItem); break;
                        case TaskSettingsSepaCreditTransfer sepaCreditTransfer: SaveToSepaCreditTransfer(sepaCreditTransfer, config, info, processedItem); break;
                        // Unknown settings types are recorded as Skipped. Since GetEndsChain only
                        // stops on Error or NotOverwritten, the chain carries on.
                        default: 
                            processedItem.Status = ProcessedItem.ResultStatus.Skipped; 
                            processedItem.ErrorMessage = SharedGlobalStrings.dje_TYPEISNOTSUPPORTEDYET4_;
                            break;
                    }
                }
                catch (MappingNoMatchException exc)
                {
                    // The exception carries its own result status, which need not be Error.
                    // GetEndsChain then decides from that status whether the chain stops.
                    processedItem.Status = exc.Status;
                    processedItem.ErrorMessage = exc.Message;
                }
                catch (Exception exc) 
                { 
                    processedItem.Status = ProcessedItem.ResultStatus.Error;
                    // Any other exception becomes a logged Error item, and GetEndsChain then ends
                    // the chain.
                    processedItem.ErrorMessage = ExceptionMessageHelper.GetTaskErrorMessage(exc);
                    ErrorLog.Instance.Add(new ErrorLogItem(exc, string.Empty));
                }
 
                // The item is added before the chain check, so a failing or blocking task is
                // listed ahead of the skipped entries of its successors.
                info.ProcessedItems.Add(processedItem);

                // Refresh a possibly cached entry of the invoice file after a successful email or print task
                if (processedItem.Status == ProcessedItem.ResultStatus.Success
                    && (task is TaskSettingsSendEmail || task is TaskSettingsPrint || task is TaskSettingsPrintAttachments))
                {
                    // The cache entry is updated only when the cache is initialized. A failing
                    // update is logged and does not change the task's result.
                    if (InvoiceFileInfos.Instance.IsInitialized)
                    {
                        try
                        {
                            InvoiceFileInfos.Instance.AddOrUpdate(info, true);
                        }
                        catch (Exception exc)
                        {
                            ErrorLog.Instance.Add(new ErrorLogItem(exc, string.Empty));
                        }
                    }
                }

                // After an email was sent, pause if required as a courtesy against mass email blocks
                if (_pendingSendSettings != null)
                {
                    // The field is cleared before pausing. A later task in this run that sends
                    // nothing therefore cannot trigger the same pause again.
                    SendSettings pendingSendSettings = _pendingSendSettings;
                    _pendingSendSettings = null;
                    EmailPauseHelper.PauseAfterSending(pendingSendSettings);
                }

                if (GetEndsChain(task, processedItem))
                {
                    // TaskChainStopped marks only a deliberate stop, meaning NotOverwritten under
                    // a cancelling option. A stop caused by an error leaves the flag false.
                    if (processedItem.Status != ProcessedItem.ResultStatus.Error)
                    {
                        info.TaskChainStopped = true;
                    }

                    // GetEndsChain returns true only for Error or NotOverwritten, so every
                    // non-error stop here is NotOverwritten. The text then tells a blocked
                    // database entry apart from a blocked file target.
                    string reason = processedItem.Status == ProcessedItem.ResultStatus.Error ? SharedGlobalStrings.dje_LASTTASKWITHERRORS2_ :
                                    task is TaskSettingsSaveToDatabase ? SharedGlobalStrings.dje_LASTTASKSKIPPEDENTRYALREADYETERED2_ : SharedGlobalStrings.dje_LASTTASKSKIPPEDFILEALREADYETERED2_;

                    // Create "Skipped" entries for all following tasks, as execution stopped prior to them
                    for (int u = i + 1; u < profile.Tasks.List.Count; u++)
                    {
                        TaskSettings t = profile.Tasks.List[u];
                        // Only active, non-null tasks get a skipped item, mirroring how the main
                        // loop ignores inactive tasks.
                        if (t != null && t.Active)
                        {
                            info.ProcessedItems.Add(new ProcessedItem() { TaskType = t.GetTaskType(), TimeStamp = DateTime.Now, Status = ProcessedItem.ResultStatus.Skipped, ErrorMessage = reason });
                        }
                    }

                    // Leaves the task loop, so no task after the stopping one runs.
                    break;
                }
            }
        }
        #endregion
        #region Private /*********************************************************************************/
        /// <summary>
        /// Moves the current file to the path the StorageManager builds and honors the exists
        /// option. Afterwards it points info.CurrentPath[ext] at the new place. The result text is
        /// the final target path, which can differ from the configured one after a numbering or
        /// date suffix.
        /// </summary>
        private void Move(StorageManager sm, DateManager dm, ExecutionManager execm, StorageManagerConfig config, InvoiceFileInfo info, InvoiceFileExtensions ext, ProcessedItem processedItem, MoveAdditionalFilesSettings additionalFilesSettings)
        {
            string sourceFilePath = info.CurrentPath[ext].GetFullPath();
            // A missing source becomes an Error item, which ends the chain.
            if (!File.Exists(sourceFilePath))
            {
                processedItem.Status = ProcessedItem.ResultStatus.Error;
                processedItem.ErrorMessage = SharedGlobalStrings.dje_THEFILEHASNOLOCA_;
                return;
            }

            // Timestamps are read before the move, so SetFileDateAndRunProgram can apply them to
            // the moved file as far as the DateManager asks.
            DateTime creationTime = File.GetCreationTime(sourceFilePath);
            DateTime lastWriteTime = File.GetLastWriteTime(sourceFilePath);

            string sourceFolderPath = Path.GetDirectoryName(sourceFilePath);
            string targetFilePath = sm.GetStoragePathCombined(config);
            // Compares full paths ignoring case. For example, C:\In\a.pdf and c:\in\A.PDF count as
            // one file, and paths that cannot be resolved count as different.
            bool isSameFile = IsSameFilePath(sourceFilePath, targetFilePath);

            // The exists check is skipped for the same file, whose target trivially exists as the
            // source itself. Otherwise a blocking option yields NotOverwritten, while the
            // numbering and date options may rewrite targetFilePath here.
            if (!isSameFile && !CanComplyWithFileExistsOption(sm.ExistsOption, ref targetFilePath, config.ProcessedDate))
            {
                processedItem.Status = ProcessedItem.ResultStatus.NotOverwritten;
                return;
            }

            if (isSameFile)
            {
                // Source and target are identical: Only a rename (case change) could be necessary
                if (!string.Equals(Path.GetFileName(sourceFilePath), Path.GetFileName(targetFilePath), StringComparison.Ordinal))
                {
                    File.Move(sourceFilePath, targetFilePath);
                }
            }
            else
            {
                // Creates the target folder, including any missing parents. An existing folder is
                // left as it is.
                Directory.CreateDirectory(Path.GetDirectoryName(targetFilePath));

                // Wait for the source file to be released before moving it together with the remaining files
                if (additionalFilesSettings != null && additionalFilesSettings.MoveRemainingFiles)
                {
                    // The wait depends on the main file's own timestamps and happens before
                    // anything is moved.
                    WaitForFileRelease(sourceFilePath, additionalFilesSettings.WaitingTimeInSeconds);
                }

                // The overwrite flag is true only for the Overwrite option. Under the other
                // options the target was either free or has been renamed above.
                FileHelper.MoveViaTemp(sourceFilePath, targetFilePath, sm.ExistsOption == StorageManager.FileExistsOption.Overwrite);

                if (additionalFilesSettings != null && additionalFilesSettings.MoveRemainingFiles)
                {
                    // Remaining files go to the folder of the final target path. sourceFolderPath
                    // was captured before the move, so it still names the original folder.
                    MoveOrCopyRemainingFiles(sourceFolderPath, sourceFilePath, Path.GetDirectoryName(targetFilePath), dm, true);
                }

                if (additionalFilesSettings != null && additionalFilesSettings.DeleteParentDirectoryIfEmpty)
                {
                    // This runs after the remaining files have been moved, so the folder can be
                    // empty by then. A folder that still holds entries is kept.
                    DeleteSourceDirectoryIfEmpty(sourceFolderPath);
                }
            }

            // From here on, later tasks and the database path columns read the new location.
            info.CurrentPath[ext] = new InvoiceFileInfo.PathParts() { FolderPath = Path.GetDirectoryName(targetFilePath), FileName = Path.GetFileName(targetFilePath) };

            SetFileDateAndRunProgram(targetFilePath, creationTime, lastWriteTime, dm, execm, processedItem.TaskType);

            // The modification date is mirrored into info only for the original file type, and
            // only when the DateManager updates that date. A failing read is logged and does not
            // affect the task status.
            if (dm != null && dm.ModificationDate?.UpdateDate == true && ext == info.OriginalFileType)
            {
                try
                {
                    info.DateModifiedUTC = File.GetLastWriteTimeUtc(targetFilePath);
                }
                catch (Exception exc) { ErrorLog.Instance.Add(new ErrorLogItem(exc, targetFilePath)); }
            }

            processedItem.Status = ProcessedItem.ResultStatus.Success;
            processedItem.ResultText = targetFilePath;
        }

        /// <summary>
        /// Returns true whenever source and target paths denote the same file, e.g. in case a Move
        /// task has no storage settings and therefore points back to the original source location.
        /// </summary>
        private static bool IsSameFilePath(string pathA, string pathB)
        {
            // GetFullPath resolves relative segments first. For example, a\..\b.pdf and b.pdf
            // under the same working directory compare as equal.
            try { return string.Equals(Path.GetFullPath(pathA), Path.GetFullPath(pathB), StringComparison.OrdinalIgnoreCase); }
            catch { return false; }
        }

        /// <summary>
        /// Works like Move, except the source stays in place and info.CurrentPath is unchanged. The
        /// exists option is checked on every call, since copying onto the source itself gets no
        /// special case.
        /// </summary>
        private void Copy(StorageManager sm, DateManager dm, ExecutionManager execm, StorageManagerConfig config, InvoiceFileInfo info, InvoiceFileExtensions ext, ProcessedItem processedItem, CopyAdditionalFilesSettings additionalFilesSettings)
        {
            string sourceFilePath = info.CurrentPath[ext].GetFullPath();
            if (!File.Exists(sourceFilePath))
            {
                processedItem.Status = ProcessedItem.ResultStatus.Error;
                processedItem.ErrorMessage = SharedGlobalStrings.dje_THEFILEHASNOLOCA_;
                return;
            }

            DateTime creationTime = File.GetCreationTime(sourceFilePath);
            DateTime lastWriteTime = File.GetLastWriteTime(sourceFilePath);

            string targetFilePath = sm.GetStoragePathCombined(config);
            // AddNumbering or a date option may change targetFilePath here. Cancel and SkipTask
            // return NotOverwritten before any file is written.
            if (!CanComplyWithFileExistsOption(sm.ExistsOption, ref targetFilePath, config.ProcessedDate))
            {
                processedItem.Status = ProcessedItem.ResultStatus.NotOverwritten;
                return;
            }

            Directory.CreateDirectory(Path.GetDirectoryName(targetFilePath));

            // Wait for the source file to be released before copying it together with the remaining files
            if (additionalFilesSettings != null && additionalFilesSettings.CopyRemainingFiles)
            {
                // Waits for the main file's settle time before the copy, when remaining files are
                // copied along with it.
                WaitForFileRelease(sourceFilePath, additionalFilesSettings.WaitingTimeInSeconds);
            }

            // Overwrites an existing target only under the Overwrite option.
            FileHelper.CopyViaTemp(sourceFilePath, targetFilePath, sm.ExistsOption == StorageManager.FileExistsOption.Overwrite);

            if (additionalFilesSettings != null && additionalFilesSettings.CopyRemainingFiles)
            {
                // The executed file still sits in the source folder, so MoveOrCopyRemainingFiles
                // filters it out to avoid copying it a second time.
                MoveOrCopyRemainingFiles(Path.GetDirectoryName(sourceFilePath), sourceFilePath, Path.GetDirectoryName(targetFilePath), dm, false);
            }

            // Applies the source file's timestamps and starts any configured program, just as Move
            // does.
            SetFileDateAndRunProgram(targetFilePath, creationTime, lastWriteTime, dm, execm, processedItem.TaskType);

            processedItem.Status = ProcessedItem.ResultStatus.Success;
            processedItem.ResultText = targetFilePath;
        }

        /// <summary>
        /// Waits until the given number of seconds has passed since the file's creation or last write time,
        /// unless a shutdown or cancellation is requested in the meantime.
        /// </summary>
        private static void WaitForFileRelease(string filePath, int waitingTimeInSeconds)
        {
            // A zero or negative waiting time returns immediately.
            if (waitingTimeInSeconds <= 0) { return; }

            try
            {
                DateTime creationTimeUtc = File.GetCreationTimeUtc(filePath);
                DateTime lastWriteTimeUtc = File.GetLastWriteTimeUtc(filePath);
                // The later of the two timestamps is the reference. For a file last written 5
                // seconds ago and a 30 second wait, the loop sleeps roughly 25 seconds.
                DateTime reference = creationTimeUtc > lastWriteTimeUtc ? creationTimeUtc : lastWriteTimeUtc;
                DateTime releaseDeadline = reference.AddSeconds(waitingTimeInSeconds);

                // Polls in 100 ms steps. If the deadline already lies in the past, for a file
                // older than the waiting time, the loop never runs.
                while (DateTime.UtcNow < releaseDeadline)
                {
                    // Shutdown or cancel flags end the wait early. The caller then goes ahead with
                    // the move or copy anyway.
                    if (IPCData.ShutDownProcesses || IPCData.ShutDownSignal) { break; }
                    if (IPCData.RequestCancelCheck || IPCData.CancelPostProcessing) { break; }

                    // The heartbeat is reset in every step, so a long wait keeps the heartbeat
                    // current.
                    IPCData.ResetLastHeartbeat();
                    System.Threading.Thread.Sleep(100);
                }
            }
            catch (Exception exc) { ErrorLog.Instance.Add(new ErrorLogItem(exc, string.Empty)); }
        }

        /// <summary>
        /// Copies or moves all files of the source directory to the target directory, except the executed file itself.
        /// </summary>
        private static void MoveOrCopyRemainingFiles(string sourceFolderPath, string executedFilePath, string targetFolderPath, DateManager dm, bool isMoving)
        {
            // Holds the target of the file being processed in the loop below.
            string targetFilePath;

            // Does nothing for empty folder paths, or when both folders resolve to the same
            // directory, compared ignoring case.
            if (string.IsNullOrEmpty(sourceFolderPath) || string.IsNullOrEmpty(targetFolderPath) 
                || string.Equals(Path.GetFullPath(sourceFolderPath), Path.GetFullPath(targetFolderPath), StringComparison.OrdinalIgnoreCase)) 
            {
                return; 
            }

            List<string> sourceFilePaths;
            try
            {
                // Takes only top-level files, so subfolders stay behind. The executed file is
                // excluded by a case-insensitive path comparison, and sorting by name gives a
                // stable processing order.
                sourceFilePaths = Directory.EnumerateFiles(sourceFolderPath, "*", SearchOption.TopDirectoryOnly)
                    .Where(f => !string.Equals(f, executedFilePath, StringComparison.OrdinalIgnoreCase))
                    .OrderBy(f => f, StringComparer.OrdinalIgnoreCase)
                    .ToList();
            }
            catch (Exception exc)
            {
                // An unreadable source folder is logged and no file is handled. The calling task
                // still reports its own result.
                ErrorLog.Instance.Add(new ErrorLogItem(exc, string.Empty));
                return;
            }

            foreach (string sourceFilePath in sourceFilePaths)
            {
                try
                {
                    // Each file keeps its name in the target folder. No exists option or numbering
                    // applies here, and overwrite is passed as false.
                    targetFilePath = Path.Combine(targetFolderPath, Path.GetFileName(sourceFilePath));

                    // Each file's own timestamps are captured before the transfer, so they can be
                    // applied afterwards.
                    DateTime creationTime = File.GetCreationTime(sourceFilePath);
                    DateTime lastWriteTime = File.GetLastWriteTime(sourceFilePath);

                    if (isMoving) { FileHelper.MoveViaTemp(sourceFilePath, targetFilePath, false); }
                    else { FileHelper.CopyViaTemp(sourceFilePath, targetFilePath, false); }

                    if (dm != null)
                    {
                        // The DateManager decides which of the captured timestamps end up on the
                        // copy.
                        FileHelper.SetFileDate(targetFilePath, creationTime, lastWriteTime, dm);
                    }
                }
                catch (Exception exc)
                {
                    // A failing file is logged and the loop moves on to the next one. The task
                    // status is not affected.
                    ErrorLog.Instance.Add(new ErrorLogItem(exc, sourceFilePath));
                }
            }
        }

        /// <summary>
        /// Removes the parent directory from the source location, but only in case it is empty.
        /// </summary>
        private static void DeleteSourceDirectoryIfEmpty(string sourceFolderPath)
        {
            try
            {
                // Subfolders count as entries too, so a folder that holds only an empty subfolder
                // is kept.
                if (!string.IsNullOrEmpty(sourceFolderPath)
                    && Directory.Exists(sourceFolderPath)
                    && !Directory.EnumerateFileSystemEntries(sourceFolderPath).Any())
                {
                    Directory.Delete(sourceFolderPath);
                }
            }
            catch (Exception exc)
            {
                ErrorLog.Instance.Add(new ErrorLogItem(exc, string.Empty));
            }
        }

        /// <summary>
        /// Applies the file dates and starts the configured program for a file a task has produced.
        /// Programs marked to run only once are merely registered here;
        /// ExecutePendingRunOncePrograms starts them later without a file.
        /// </summary>
        private void SetFileDateAndRunProgram(string path, DateTime creationTime, DateTime lastWriteTime, DateManager dm, ExecutionManager execm, TaskType taskType)
        {
            if (dm != null)
            {
                FileHelper.SetFileDate(path, creationTime, lastWriteTime, dm);
            }

            // No manager, or RunProgram switched off, means no program at all.
            if (execm == null || !execm.RunProgram) { return; }

            if (execm.RunOnlyOnce)
            {
                // The key joins the profile name and the task type's name with an underscore. A
                // second file of the same task keeps the first registration.
                _runOnceExecutionMangers.TryAdd($"{_profileName}_{taskType}", execm);
            }
            else
            {
                // The program's outcome is discarded, so a failing program does not change the
                // task status.
                execm.Execute(path, out _);
            }
        }

        /// <summary>
        /// Starts every registered run-once program once, ordered by key, and reports a failed
        /// start through Notification with the key as prefix. Clearing the dictionary afterwards
        /// keeps the same programs from starting again on the next call.
        /// </summary>
        public void ExecutePendingRunOncePrograms()
        {
            foreach (string key in _runOnceExecutionMangers.Keys.OrderBy(k => k))
            {
                if (!_runOnceExecutionMangers[key].ExecuteWithoutFile(out string error))
                {
                    Notification.ReportGeneralError($"{key}: {error}");
                }
            }
            _runOnceExecutionMangers.Clear();
        }

        /// <summary>
        /// Deletes the current file, either to the recycle bin or directly, and can then remove its
        /// empty parent folder. info.CurrentPath still names the deleted path, and the result text
        /// repeats it.
        /// </summary>
        private static void Delete(DeleteSettings ds, InvoiceFileInfo info, InvoiceFileExtensions ext, ProcessedItem processedItem)
        {
            string path = info.CurrentPath[ext].GetFullPath();
            // A file that no longer exists is an Error and ends the chain.
            if (!File.Exists(path))
            {
                processedItem.Status = ProcessedItem.ResultStatus.Error;
                processedItem.ErrorMessage = SharedGlobalStrings.dje_THEFILEHASNOLOCA_;
                return;
            }

            if (ds.DeleteType == DeleteSettings.DeleteTypes.SendToRecycleBin)
            {
                if (!FileHelper.SendToRecycleBin(path, out int win32ErrorCode))
                {
                    processedItem.Status = ProcessedItem.ResultStatus.Error;
                    // When the recycle bin call fails, a locked file gets its own message.
                    // Otherwise the Win32 error code is formatted into the shared message.
                    processedItem.ErrorMessage = FileHelper.GetIsFileLocked(path) ? SharedGlobalStrings.dje_FILELOCKED5_ : string.Format(SharedGlobalStrings.dje____REJECTEDTHECALL3_, win32ErrorCode);
                    return;
                }
            }
            else
            {
                if (!FileHelper.TryDeleteFile(path, out Exception exc))
                {
                    processedItem.Status = ProcessedItem.ResultStatus.Error;
                    // Prefers the inner exception's message, then the outer one's, then a shared
                    // fallback text when no exception was returned.
                    processedItem.ErrorMessage = (exc?.InnerException ?? exc)?.Message ?? SharedGlobalStrings.dje_THEFILEHASNOLOCA3_;
                    return;
                }
            }

            if (ds.DeleteParentDirectoryIfEmpty)
            {
                try
                {
                    string parent = Path.GetDirectoryName(path);
                    // The parent is removed only when it has no files or subfolders left. Any
                    // failure is ignored and the deletion still counts as success.
                    if (Directory.Exists(parent) && Directory.GetFileSystemEntries(parent).Length == 0)
                    {
                        Directory.Delete(parent);
                    }
                }
                catch { /* best-effort - deleting the parent folder is optional */ }
            }

            processedItem.Status = ProcessedItem.ResultStatus.Success;
            processedItem.ResultText = path;
        }

        /// <summary>
        /// Writes the XML embedded in the current PDF file to a temporary file and registers it as the XML path of the invoice.
        /// </summary>
        private static bool TryCreateXmlPathFromPdfMetadata(InvoiceFileInfo info, out string error)
        {
            error = null;
            // Without a PDF entry in info.CurrentPath there is nothing to extract, so the method
            // returns false with an error.
            if (!info.CurrentPath.ContainsKey(InvoiceFileExtensions.pdf) || info.CurrentPath[InvoiceFileExtensions.pdf] == null)
            {
                error = SharedGlobalStrings.dje_THEREISNOCURRENT_;
                return false;
            }

            string pdfFilePath = info.CurrentPath[InvoiceFileExtensions.pdf].GetFullPath();
            // Fails when the file data cannot be read or the PDF holds no embedded XML content.
            if (!FileDataProvider.Instance.TryGetFileData(pdfFilePath, out FileData fileData, out _) || fileData.XMLFileContent == null)
            {
                error = SharedGlobalStrings.dje_THEPDFFILEHASL_;
                return false;
            }

            // Each call gets its own folder, named from a new Guid under the app's temp path.
            // Extractions of equally named PDFs therefore never share a file.
            string tempDir = AppData.GetTempPath(Path.Combine(SharedGlobalStrings.dje_EXTRACTEDXML0_, Guid.NewGuid().ToString(SharedGlobalStrings.dje_ARANDOMUNIQUEFOL_)));
            Directory.CreateDirectory(tempDir);

            // The XML file takes the PDF's base name plus a shared suffix.
            string xmlFilePath = Path.Combine(tempDir, Path.GetFileNameWithoutExtension(pdfFilePath) + SharedGlobalStrings.dje__XML2_);
            // Overwrite is true, although the fresh folder normally holds no file yet.
            FileHelper.WriteAllBytesViaTemp(xmlFilePath, fileData.XMLFileContent, true);

            // Best-effort: keep the original timestamps. If this fails the file is still usable, so it is not treated as an error.
            try
            {
                if (File.Exists(pdfFilePath))
                {
                    File.SetCreationTime(xmlFilePath, File.GetCreationTime(pdfFilePath));
                    File.SetLastWriteTime(xmlFilePath, File.GetLastWriteTime(pdfFilePath));
                }
            }
            catch { /* best-effort */ }

            // Registering the path makes the XML available to the tasks that follow, without
            // touching the PDF entry.
            info.CurrentPath[InvoiceFileExtensions.xml] = new InvoiceFileInfo.PathParts() { FolderPath = tempDir, FileName = Path.GetFileName(xmlFilePath) };
            return true;
        }

        /// <summary>
        /// Gets all attachments of the currently loaded invoice: The XML file embedded in a PDF file,
        /// or the attachments of the invoice. If no suitable file is found an empty list is returned.
        /// </summary>
        private static List<(string Filename, byte[] Content)> GetCurrentAttachments(InvoiceFileInfo info, InvoiceFileExtensions ext)
        {
            List<(string Filename, byte[] Content)> list = new();
            FileData fileData;
            string pdfFilePath;

            // For a PDF, the embedded XML is its only attachment. A shared placeholder name is
            // used when the XML has no name.
            if (ext == InvoiceFileExtensions.pdf)
            {
                pdfFilePath = info.CurrentPath[InvoiceFileExtensions.pdf].GetFullPath();

                if (FileDataProvider.Instance.TryGetFileData(pdfFilePath, out fileData, out _) && fileData.XMLFileContent != null)
                {
                    list.Add((string.IsNullOrEmpty(fileData.XMLFileName) ? SharedGlobalStrings.dje_XMLPOSSIBLYINVALID7_ : fileData.XMLFileName, fileData.XMLFileContent));
                }
            }
            else
            {
                // For any other type, attachments come from the InvoicePropertyReader singleton,
                // meaning the currently loaded invoice, not from info. Entries without content are
                // dropped.
                foreach ((string filename, byte[] content) in InvoicePropertyReader.Instance.GetAttachments())
                {
                    if (content != null)
                    {
                        list.Add((filename, content));
                    }
                }
            }

            return list;
        }

        /// <summary>
        /// Writes each attachment that passes the AttachmentManager filter to its own storage path.
        /// It counts written and blocked attachments to choose the result status.
        /// </summary>
        private void SaveAttachments(TaskSettingsSaveAttachments task, StorageManagerConfig config, InvoiceFileInfo info, InvoiceFileExtensions ext, ProcessedItem processedItem)
        {
            string targetFilePath;
            int nAttachmentsStored = 0;
            int nAttachmentConditionMatches = 0;

            List<(string Filename, byte[] Content)> attachments = GetCurrentAttachments(info, ext);
            // No attachment at all yields NoMatch, which does not end the chain.
            if (attachments.Count == 0)
            {
                processedItem.Status = ProcessedItem.ResultStatus.NoMatch;
                processedItem.ErrorMessage = SharedGlobalStrings.dje_INVOICEHASNOATTACHME_;
                return;
            }

            List<string> storedAttachmentList = new List<string>();
            HashSet<string> storedAttachmentPathSet = new HashSet<string>(StringComparer.OrdinalIgnoreCase);
            foreach ((string attachmentName, byte[] attachmentContent) in attachments)
            {
                // Attachments rejected by the filter are not counted anywhere. If none passes, the
                // result is NoMatch.
                if (task.AttachmentManager.GetIsValid(attachmentName))
                {
                    // Set on the shared config so the StorageManager can build a separate path for
                    // each attachment.
                    config.AttachmentName = attachmentName;
                    targetFilePath = task.StorageManager.GetStoragePathCombined(config);

                    string originalTargetFilePath = targetFilePath;
                    if (!CanComplyWithFileExistsOption(task.StorageManager.ExistsOption, ref targetFilePath, config.ProcessedDate))
                    {
                        // A target blocked only because this call already wrote it, such as two
                        // attachments with the same name, does not count as blocked. With Cancel,
                        // the second of two same-named files leaves the result at Success.
                        if (!storedAttachmentPathSet.Contains(originalTargetFilePath))
                        {
                            nAttachmentConditionMatches++;
                        }
                        continue;
                    }

                    Directory.CreateDirectory(Path.GetDirectoryName(targetFilePath));
                    // Overwrites only under the Overwrite option. The target was checked or
                    // renamed just above.
                    FileHelper.WriteAllBytesViaTemp(targetFilePath, attachmentContent, task.StorageManager.ExistsOption == StorageManager.FileExistsOption.Overwrite);

                    storedAttachmentList.Add(targetFilePath);
                    storedAttachmentPathSet.Add(targetFilePath);
                    nAttachmentsStored++;
                }
            }

            // Any blocked attachment makes the task NotOverwritten, even when others were stored,
            // and that can end the chain. Example: three attachments, two written, one target
            // existing under Cancel gives NotOverwritten, and the result text still lists the two
            // written paths.
            processedItem.Status = nAttachmentConditionMatches > 0 ? ProcessedItem.ResultStatus.NotOverwritten : (nAttachmentsStored > 0 ? ProcessedItem.ResultStatus.Success : ProcessedItem.ResultStatus.NoMatch);
            processedItem.ResultText = string.Join(SharedGlobalStrings.dje__2CRLF6_, storedAttachmentList);
        }

        /// <summary>
        /// Saves the validation report of the current invoice in all configured formats, depending on the configured condition.
        /// </summary>
        public static void SaveValidationReport(TaskSettingsSaveValidationReport task, StorageManagerConfig config, InvoiceFileInfo info, ProcessedItem item)
        {
            ValidationResult result = info.Validation;
            if (result == null)
            {
                // Without a validation result nothing is written, and the task reports Skipped.
                item.Status = ProcessedItem.ResultStatus.Skipped;
                item.ErrorMessage = SharedGlobalStrings.dje_VALIDATIONREPORTISNOTALR_;
                return;
            }

            // Errors, warnings, or a schema error status all count as findings.
            bool hasFindings = result.ErrorCount > 0 || result.WarningCount > 0 || result.Status == ValidationStatus.SchemaError;

            if (task.Condition == TaskSettingsSaveValidationReport.Conditions.FindingsOnly && !hasFindings)
            {
                item.Status = ProcessedItem.ResultStatus.Skipped;
                item.ErrorMessage = SharedGlobalStrings.dje_INVOICEISCHECKEDWITHOUTERR_;
                return;
            }

            // ErrorsOnly looks at result.HasErrors alone, so warnings by themselves do not produce
            // a report.
            if (task.Condition == TaskSettingsSaveValidationReport.Conditions.ErrorsOnly && !result.HasErrors)
            {
                item.Status = ProcessedItem.ResultStatus.Skipped;
                item.ErrorMessage = SharedGlobalStrings.dje_INVOICEISCHECKEDWITHOUTERR2_;
                return;
            }

            string targetFilePath;
            List<string> storedFiles = new List<string>();

            try
            {
                // Resolve and check existence for all extensions first, so that both formats are
                // always stored together and a conflict aborts the task before anything is written.
                List<(string Ext, string Path)> targets = new List<(string, string)>();
                // Each extension briefly becomes the shared config's ValidationReportExtension, so
                // the StorageManager resolves a separate path for every format.
                foreach (string ext in task.GetExtensions())
                {
                    config.ValidationReportExtension = ext;
                    string resolvedPath = task.StorageManager.GetStoragePathCombined(config);

                    // The path may be renamed by numbering or a date suffix. A blocking option
                    // returns before any report is written, and the finally block still clears the
                    // extension.
                    if (!CanComplyWithFileExistsOption(task.StorageManager.ExistsOption, ref resolvedPath, config.ProcessedDate))
                    {
                        item.Status = ProcessedItem.ResultStatus.NotOverwritten;
                        return;
                    }

                    targets.Add((ext, resolvedPath));
                }

                foreach ((string ext, string path) in targets)
                {
                    targetFilePath = path;
                    // Format is chosen by comparing the extension with a shared string. The XML
                    // report gets the processed date in UTC, while the HTML report gets it
                    // unchanged.
                    string content = ext == SharedGlobalStrings.dje__XML3_ ? ValidationReportWriter.BuildXml(info, result, config.ProcessedDate.ToUniversalTime()) : ValidationReportWriter.BuildHtml(info, result, config.ProcessedDate);

                    Directory.CreateDirectory(Path.GetDirectoryName(targetFilePath));
                    bool overwriteReportTargetFile = task.StorageManager.ExistsOption == StorageManager.FileExistsOption.Overwrite;
                    // Written as UTF-8 without a byte order mark, overwriting only under the
                    // Overwrite option.
                    FileHelper.WriteAllTextViaTemp(targetFilePath, content, new UTF8Encoding(false), overwriteReportTargetFile);
                    storedFiles.Add(targetFilePath);
                }
            }
            finally
            {
                // Clears the extension so later tasks using the same config do not resolve
                // report-specific paths.
                config.ValidationReportExtension = null;
            }

            item.Status = ProcessedItem.ResultStatus.Success;
            item.ResultText = string.Join(SharedGlobalStrings.dje__2CRLF6_, storedFiles);
        }

        /// <summary>
        /// Writes the values of the checked extract rules as CSV rows, either to a file of its own
        /// or appended to a collective file. For collective files, an index of invoice keys plus a
        /// comparison of rows keeps the same invoice from being appended twice.
        /// </summary>
        private static void SaveExtract(TaskSettingsSaveExtract task, StorageManagerConfig config, InvoiceFileInfo info, ProcessedItem item)
        {
            string targetFilePath;
            List<RuleInfo> rules = task.ExtractManager.CheckedRuleInfos;
            // Without checked rules there is nothing to write, so the result is NoMatch.
            if (rules == null || rules.Count == 0)
            {
                item.Status = ProcessedItem.ResultStatus.NoMatch;
                item.ErrorMessage = SharedGlobalStrings.dje_INVOICEHASNOEXTRACTRULES_;
                return;
            }

            // The delimiter comes from the settings first, then the original culture's list
            // separator, then a shared default.
            string delimiter = !string.IsNullOrEmpty(task.ExtractManager.CSVDelimiter) ? task.ExtractManager.CSVDelimiter : (AppData.OriginalCulture?.TextInfo.ListSeparator ?? SharedGlobalStrings.dje__F14_);
            targetFilePath = task.StorageManager.GetStoragePathCombined(config);
            bool isCollective = task.ExtractManager.CSVCollectiveFile;

            // Restore the collective file from its backup copy if needed
            if (isCollective)
            {
                // Restores the collective file from its backup first, so the existence check and
                // duplicate detection below see the restored file.
                FileHelper.RestoreFromBackupIfNeeded(targetFilePath);
            }

            bool fileExists = File.Exists(targetFilePath);
            if (!isCollective && fileExists)
            {
                // A separate file that already exists goes through the exists option. After
                // numbering, fileExists is re-read for the new name.
                if (!CanComplyWithFileExistsOption(task.StorageManager.ExistsOption, ref targetFilePath, config.ProcessedDate))
                {
                    item.Status = ProcessedItem.ResultStatus.NotOverwritten;
                    return;
                }

                fileExists = File.Exists(targetFilePath);
            }

            StringBuilder line = new StringBuilder();
            // The header goes into every separate file, but into a collective file only when it is
            // created.
            if (task.ExtractManager.CSVColumnHeader && (!isCollective || !fileExists))
            {
                line.AppendLine(string.Join(delimiter, rules.Select(r => FixNewLines(r.GetName(), delimiter))));
            }

            // If any checked rule reads a line-item property, one row per line item is written,
            // numbered from 1. Each rule is evaluated for that line. Zero line items give no data
            // rows at all.
            if (rules.Any(r => r.PropertyType == RuleInfo.PropertyTypes.InvoiceProperty && InvoicePropertyReader.GetIsLineItemProperty(r.InvoiceProperty)))
            {
                int numberOfLineItems = InvoicePropertyReader.Instance.GetNumberOfLineItems();
                for (int lineNo = 1; lineNo <= numberOfLineItems; lineNo++)
                {
                    line.AppendLine(string.Join(delimiter, rules.Select(r => FixNewLines(r.GetValue(info, lineNo, config.ProcessedDate), delimiter))));
                }
            }
            else
            {
                // Otherwise the invoice produces exactly one row.
                line.AppendLine(string.Join(delimiter, rules.Select(r => FixNewLines(r.GetValue(info, config.ProcessedDate), delimiter))));
            }

            Directory.CreateDirectory(Path.GetDirectoryName(targetFilePath));
            // The same encoding is used to write new rows and to read back an existing collective
            // file.
            Encoding encoding = task.ExtractManager.GetEncoding();

            if (isCollective && fileExists)
            {
                // Decide whether the collective file already contains this invoice: Based on the
                // content of the existing file, and on the index file (which additionally
                // recognizes invoices whose data has changed)
                string[] dataLinesToWrite = line.ToString().Split(new[] { SharedGlobalStrings.dje__2CRLF6_, SharedGlobalStrings.dje__F14_ }, StringSplitOptions.RemoveEmptyEntries);

                byte[] existingContent = File.ReadAllBytes(targetFilePath);
                // The hash of the content before appending is used to load the index and, when
                // only the key is added, to save it again.
                string preHash = ExtractCollectorIndex.ComputeHash(existingContent);

                HashSet<string> existingLines = new HashSet<string>(StringComparer.Ordinal);
                // Reads with byte order mark detection enabled and ignores empty lines.
                using (StreamReader reader = new StreamReader(new MemoryStream(existingContent), encoding, true))
                {
                    string existingLine = reader.ReadLine();
                    while (existingLine != null)
                    {
                        if (existingLine.Length > 0)
                        {
                            existingLines.Add(existingLine);
                        }

                        existingLine = reader.ReadLine();
                    }
                }

                string key = ExtractCollectorIndex.BuildKey(info);
                HashSet<string> knownKeys = ExtractCollectorIndex.TryLoadKeys(targetFilePath, preHash);
                // The index match needs both a loaded index and a key. BuildKey returning null
                // disables this path.
                bool invoiceAlreadyExtracted = knownKeys != null && key != null && knownKeys.Contains(key);

                // Content match: every new row already appears verbatim as a line in the file.
                // Example: rows "1;A" and "2;B" both present means Skipped, even without an index
                // entry. Zero rows never match.
                bool data_is_already_present = !invoiceAlreadyExtracted && dataLinesToWrite.Length > 0 && dataLinesToWrite.All(existingLines.Contains);

                if (invoiceAlreadyExtracted || data_is_already_present)
                {
                    // When the rows matched but the index lacked the key, the key is added. The
                    // index is saved against the unchanged content hash, so the next run can
                    // recognize the invoice through the index.
                    if (data_is_already_present && knownKeys != null && key != null && knownKeys.Add(key))
                    {
                        ExtractCollectorIndex.TrySave(targetFilePath, preHash, knownKeys);
                    }

                    // Skipped does not end the chain.
                    item.Status = ProcessedItem.ResultStatus.Skipped;
                    item.ErrorMessage = SharedGlobalStrings.dje_THEEXTRACTEDDATAISALRE_ + Path.GetFileName(targetFilePath);
                    return;
                }

                // Back up the current collective file before touching it (see FileHelper.RestoreFromBackupIfNeeded)
                FileHelper.UpdateBackupCopy(targetFilePath);

                // Appends the new rows and flushes them to the file.
                FileHelper.AppendAllTextFlushed(targetFilePath, line.ToString(), encoding);

                // Without a usable index, a new one holding only this key is started. It is saved
                // with the hash of the file after appending.
                HashSet<string> newKeys = knownKeys ?? new HashSet<string>(StringComparer.Ordinal);
                if (key != null)
                {
                    newKeys.Add(key);
                }
                ExtractCollectorIndex.TrySave(targetFilePath, ExtractCollectorIndex.ComputeFileHash(targetFilePath), newKeys);
            }
            else
            {
                // Collective files are never overwritten
                bool overwriteExtractFile = !isCollective && task.StorageManager.ExistsOption == StorageManager.FileExistsOption.Overwrite;
                // A new collective file is written without overwriting. A separate file is
                // overwritten only under the Overwrite option.
                FileHelper.WriteAllTextViaTemp(targetFilePath, line.ToString(), encoding, overwriteExtractFile);

                if (isCollective)
                {
                    // A newly created collective file starts its index with this invoice's key.
                    HashSet<string> newKeys = new HashSet<string>(StringComparer.Ordinal);
                    string key = ExtractCollectorIndex.BuildKey(info);
                    if (key != null)
                    {
                        newKeys.Add(key);
                    }
                    ExtractCollectorIndex.TrySave(targetFilePath, ExtractCollectorIndex.ComputeFileHash(targetFilePath), newKeys);
                }
            }

            item.Status = ProcessedItem.ResultStatus.Success;
            item.ResultText = targetFilePath;
        }

        /// <summary>
        /// Determines whether the execution of a given task shall end the task chain.
        /// </summary>
        public static bool GetEndsChain(TaskSettings task, ProcessedItem item)
        {
            // A missing item never ends the chain.
            if (item == null) { return false; }
            if (item.Status == ProcessedItem.ResultStatus.Error) { return true; }
            // Beyond errors, only NotOverwritten can stop the chain; Success, Skipped and NoMatch
            // always let it continue.
            if (item.Status != ProcessedItem.ResultStatus.NotOverwritten) { return false; }

            if (task is TaskSettingsSaveToDatabase saveToDatabase)
            {
                // For the database, only the CancelChain option stops. Any other option lets the
                // chain carry on past an existing entry.
                return saveToDatabase.EntryExistsOption == TaskSettingsSaveToDatabase.EntryExistsOptions.CancelChain;
            }

            // File tasks stop unless their option is SkipTask, so Cancel stops and SkipTask
            // continues. For a task without an option, the enum member with value zero is compared
            // instead.
            return GetFileExistsOption(task).GetValueOrDefault() != StorageManager.FileExistsOption.SkipTask;
        }

        /// <summary>
        /// Gets the FileExistsOption of a given task or null if the task has no such option.
        /// </summary>
        public static StorageManager.FileExistsOption? GetFileExistsOption(TaskSettings task)
        {
            // Print reports its PDF output option. Types not listed here return null, and so does
            // a task whose StorageManager is null.
            switch (task)
            {
                case TaskSettingsRename rename:    return rename.StorageManager?.ExistsOption;
                case TaskSettingsMove move:        return move.StorageManager?.ExistsOption;
                case TaskSettingsCopy move:        return move.StorageManager?.ExistsOption;
                case TaskSettingsSaveFile copy:    return copy.StorageManager?.ExistsOption;
                case TaskSettingsSaveAttachments saveAttachments: return saveAttachments.StorageManager?.ExistsOption;
                case TaskSettingsSaveExtract saveExtract: return saveExtract.StorageManager?.ExistsOption;
                case TaskSettingsSaveAsPDFFile saveAsPDF: return saveAsPDF.StorageManager?.ExistsOption;
                case TaskSettingsSaveValidationReport saveValidation: return saveValidation.StorageManager?.ExistsOption;
                case TaskSettingsPrint print: return print.PrintSettings?.PdfOutputExistsOption;
                default: return null;
            }
        }

        /// <summary>
        /// Sends the current invoice (PDF or ZUGFeRD) as email message.
        /// </summary>
        private void SendEmail(TaskSettingsSendEmail task, StorageManagerConfig config, InvoiceFileInfo info, InvoiceFileExtensions ext, ProcessedItem processedItem)
        {
            // Custom send settings replace the global transmission options only when the task asks
            // for them.
            SendSettings sendSettings = task.UseCustomSendSettings ? task.CustomSendSettings : Options.Instance.Transmissions;
            List<string> recipientList = new List<string>();

            // Obtain recipient(s) - either fixed or a placeholder interpreted as email address
            string recipient;
            string sourceSuffix = string.Empty;
            if (task.RecipientType == TaskSettingsSendEmail.RecipientTypes.Fixed)
            {
                // Placeholders in the fixed address are replaced first. Any invalid placeholder
                // fails the task and lists the offending names.
                recipient = Replace(task.RecipientFixedEmailAddress, info, config.ProcessedDate, out List<InvoiceProperties> invalidPlaceholdersRecipient);
                if (invalidPlaceholdersRecipient.Count > 0)
                {
                    processedItem.Status = ProcessedItem.ResultStatus.Error;
                    processedItem.ErrorMessage = SharedGlobalStrings.dje_INVALIDPLACEHOLDERS_ +
                                                 SharedGlobalStrings.dje____REJECTEDTHECALL3_ + string.Join(SharedGlobalStrings.dje__COMMA15_, invalidPlaceholdersRecipient);
                    return;
                }
                recipient = RecipientListHelper.GetWithPlaceholdersReplaced(recipient);
                // Splits on commas and semicolons and drops empty parts. Two addresses separated
                // by "; " give two entries, the second with a leading space, trimmed only for
                // validation and the result text.
                recipientList.AddRange(recipient.Split(new[] { ',', ';' }, StringSplitOptions.RemoveEmptyEntries));
            }
            else
            {
                // The recipient is resolved from a placeholder, optionally via a CSV file with a fallback address
                string recipientPlaceholder = Replace(task.RecipientPlaceholder, info, config.ProcessedDate, out List<InvoiceProperties> invalidPlaceholdersRecipient);
                if (invalidPlaceholdersRecipient.Count > 0)
                {
                    processedItem.Status = ProcessedItem.ResultStatus.Error;
                    processedItem.ErrorMessage = SharedGlobalStrings.dje_INVALIDPLACEHOLDERS_ +
                                                 SharedGlobalStrings.dje____REJECTEDTHECALL3_ + string.Join(SharedGlobalStrings.dje__COMMA15_, invalidPlaceholdersRecipient);
                    return;
                }

                string recipientCsvFallbackEmailAddress = Replace(task.RecipientCSVFallbackEmailAddress, info, config.ProcessedDate);
                recipient = EmailHelper.ResolveCsvRecipient(task, recipientPlaceholder, recipientCsvFallbackEmailAddress, out EmailHelper.RecipientSource recipientSource, out string csvError);
                if (string.IsNullOrWhiteSpace(recipient))
                {
                    processedItem.Status = ProcessedItem.ResultStatus.Error;
                    // An empty resolution fails the task, with the CSV error when one is given and
                    // a shared message otherwise.
                    processedItem.ErrorMessage = string.IsNullOrEmpty(csvError) ? SharedGlobalStrings.dje_RECIPIENTISNOTSPECIFIE : csvError;
                    return;
                }
                // The suffix records where the recipient came from and is appended to the result
                // text.
                sourceSuffix = EmailHelper.GetRecipientSourceSuffix(recipientSource);
                recipientList.AddRange(recipient.Split(new[] { ',', ';' }, StringSplitOptions.RemoveEmptyEntries));
            }

            if (recipientList.Count == 0)
            {
                // Only separators and no address yields NoMatch, which does not end the chain.
                processedItem.Status = ProcessedItem.ResultStatus.NoMatch;
                processedItem.ErrorMessage = SharedGlobalStrings.dje_INVOICEHASNORECIPIEN;
                return;
            }

            // Any recipient invalid?
            string invalidRecipient = recipientList.Select(e => e.Trim()).FirstOrDefault(e => !new EmailAddressAttribute().IsValid(e));
            if (invalidRecipient != null)
            {
                processedItem.Status = ProcessedItem.ResultStatus.Error;
                processedItem.ErrorMessage = SharedGlobalStrings.dje_RECIPIENTISNOTSPECIFIE + SharedGlobalStrings.dje____REJECTEDTHECALL3_ + invalidRecipient;
                return;
            }

            string subject = Replace(task.Subject, info, config.ProcessedDate);
            // This flag sits on a shared singleton and is set only while the body is built, so
            // multiline values render as HTML in HTML messages. The finally block resets it even
            // on failure, so CC, BCC and later tasks get plain text.
            InvoicePropertyReader.Instance.MultilineAsHtml = task.SendHTMLMessage;
            string message;
            try
            {
                message = Replace(task.Message, info, config.ProcessedDate);
            }
            finally
            {
                InvoicePropertyReader.Instance.MultilineAsHtml = false;
            }

            // A missing invoice file fails before any attachment is resolved.
            string invoiceFilePath = info.CurrentPath[ext].GetFullPath();
            if (!File.Exists(invoiceFilePath))
            {
                processedItem.Status = ProcessedItem.ResultStatus.Error;
                processedItem.ErrorMessage = string.Format(SharedGlobalStrings.dje_THEFILEHASNOLOCATIONOR, invoiceFilePath);
                return;
            }
            // The invoice file is always the first attachment.
            List<string> attachmentFilePaths = new List<string>() { invoiceFilePath };
            if (task.AdditionalAttachmentFilePaths != null && task.AdditionalAttachmentFilePaths.Count > 0)
            {
                // Blank entries are ignored, and the paths are used literally, without
                // placeholders. Any other path that does not exist fails the task and lists those
                // paths.
                List<string> invalidAttachmentPlaceholders = task.AdditionalAttachmentFilePaths.Where(p => !string.IsNullOrWhiteSpace(p) && !File.Exists(p)).ToList();
                if (invalidAttachmentPlaceholders.Count > 0)
                {
                    processedItem.Status = ProcessedItem.ResultStatus.Error;
                    processedItem.ErrorMessage = SharedGlobalStrings.dje_RECIPIENTISNOTSPECIFIE2_ + SharedGlobalStrings.dje____REJECTEDTHECALL3_ + string.Join(SharedGlobalStrings.dje__COMMA15_, invalidAttachmentPlaceholders);
                    return;
                }
                attachmentFilePaths.AddRange(task.AdditionalAttachmentFilePaths.Where(p => !string.IsNullOrWhiteSpace(p)));
            }
            List<DynamicAttachmentResolver.Match> dynamicAttachmentMatches = null;
            if (task.DynamicAttachments != null && task.DynamicAttachments.Count > 0)
            {
                // Placeholders in the dynamic attachment patterns are resolved by this callback,
                // which throws with the invalid names. A false result fails the task with the
                // resolver's error.
                if (!DynamicAttachmentResolver.TryResolve(task.DynamicAttachments, info.CurrentPath[ext].GetFullPath(),
                        p =>
                        {
                            string replaced = Replace(p, info, config.ProcessedDate, out List<InvoiceProperties> invalidPlaceholders);
                            if (invalidPlaceholders.Count > 0)
                            {
                                throw new Exception(SharedGlobalStrings.dje_INVALIDPLACEHOLDERSINATTACHMENTPATH_ + SharedGlobalStrings.dje____REJECTEDTHECALL3_ + string.Join(SharedGlobalStrings.dje__COMMA15_, invalidPlaceholders));
                            }
                            return replaced;
                        }, out dynamicAttachmentMatches, out string dynamicAttachmentError))
                {
                    processedItem.Status = ProcessedItem.ResultStatus.Error;
                    processedItem.ErrorMessage = SharedGlobalStrings.dje_RECIPIENTISNOTSPECIFIE2_ + SharedGlobalStrings.dje____REJECTEDTHECALL3_ + dynamicAttachmentError;
                    return;
                }
                // Every file matched by any dynamic attachment entry is added in match order.
                attachmentFilePaths.AddRange(dynamicAttachmentMatches.SelectMany(m => m.Files));
            }
            string tempVisualizationPdfFile = null;
            // The visualization PDF is attached only when it can be created. A failure silently
            // leaves it out.
            if (task.SendVisualizationPDF && new XMLPrintHelper().TryCreatePrintableXMLFile(task.VisualizationPDFSettings, out tempVisualizationPdfFile, out _))
            {
                attachmentFilePaths.Add(tempVisualizationPdfFile);
            }

            string tempValidationReportDir = null;
            // The HTML report is attached only for a checked validation. It is written to a unique
            // folder under the system temp path, and a failure is logged while the email still
            // goes out without it.
            if (task.AttachValidationReport && info.Validation != null && info.Validation.IsChecked)
            {
                try
                {
                    tempValidationReportDir = Path.Combine(Path.GetTempPath(), SharedGlobalStrings.dje_ACCTASKEMAIL_ + Guid.NewGuid().ToString(SharedGlobalStrings.dje_ARANDOMUNIQUEFOL_));
                    Directory.CreateDirectory(tempValidationReportDir);
                    string reportBase = Path.GetFileNameWithoutExtension(info.GetOriginalFileName());
                    if (string.IsNullOrWhiteSpace(reportBase)) { reportBase = SharedGlobalStrings.dje_INVOICE; }
                    string tempValidationReportFile = Path.Combine(tempValidationReportDir, reportBase + SharedGlobalStrings.dje__PK56_ + ValidationReportWriter.FileNameSuffix + SharedGlobalStrings.dje__HTML5_);
                    // The report is built with a null date here, unlike the saved reports, which
                    // receive the processed date.
                    File.WriteAllText(tempValidationReportFile, ValidationReportWriter.BuildHtml(info, info.Validation, null), new UTF8Encoding(false));
                    attachmentFilePaths.Add(tempValidationReportFile);
                }
                catch (Exception exc)
                {
                    ErrorLog.Instance.Add(new ErrorLogItem(exc, info.GetOriginalFileName()));
                }
            }

            // CC and BCC get file, invoice and mapping placeholders replaced, then go through the
            // recipient list helper, but are not validated as addresses.
            string cc = RecipientListHelper.GetWithPlaceholdersReplaced(Replace(task.CC, info, config.ProcessedDate));
            string bcc = RecipientListHelper.GetWithPlaceholdersReplaced(Replace(task.BCC, info, config.ProcessedDate));

            try
            {
                if (task.SaveAsDraft)
                {
                    // A draft is built and saved with metadata naming the profile, the file path,
                    // the invoice id and the send settings. Nothing is sent, and no pause is
                    // requested.
                    MimeMessage draft = EmailDraftManager.BuildDraftMessage(sendSettings, recipientList, subject, message, task.SendHTMLMessage, attachmentFilePaths, cc, bcc);
                    EmailDraftMetadata metadata = new EmailDraftMetadata
                    {
                        ProfileName = _profileName,
                        ProfileId = _profileId,
                        FilePath = info.CurrentPath[ext].GetFullPath(),
                        InvoiceFileInfoId = info.Id,
                        AccountType = sendSettings.AccountType,
                        SendSettings = Serializer.GetObjectCopy(sendSettings)
                    };
                    EmailDraftManager.SaveDraft(draft, metadata);

                    processedItem.SavedAsDraft = true;
                    processedItem.DraftId = metadata.Id;
                }
                else
                {
                    // Exchange Online accounts are sent through EmailSenderGraph. Every other
                    // account type goes through SMTP.
                    switch (sendSettings.AccountType)
                    {
                        case SendSettings.AccountTypes.ExchangeOnline:
                            EmailSenderGraph.Send(sendSettings, recipientList, subject, message, task.SendHTMLMessage, attachmentFilePaths, out _, cc, bcc);
                            break;
                        default:
                            EmailSenderSMTP.Send(sendSettings, recipientList, subject, message, task.SendHTMLMessage, attachmentFilePaths, out _, cc, bcc);
                            break;
                    }
                }
            }
            finally
            {
                // Remove temporary additional files again, in case they could be created
                if (tempVisualizationPdfFile != null) 
                { 
                    // The temporary visualization and report are removed whether sending succeeded
                    // or threw.
                    FileHelper.TryDeleteFile(tempVisualizationPdfFile, out _); 
                }
                if (tempValidationReportDir != null)
                {
                    try { if (Directory.Exists(tempValidationReportDir)) { Directory.Delete(tempValidationReportDir, true); } }
                    catch { /* best effort - removing the temporary report is optional */ }
                }
            }

            processedItem.Status = ProcessedItem.ResultStatus.Success;
            // The result text lists the trimmed recipients plus the source suffix, followed by CC
            // and BCC when they are set.
            string emailInfo = string.Join(SharedGlobalStrings.dje__COMMA15_, recipientList.Select(e => e.Trim())) + sourceSuffix;
            if (!string.IsNullOrWhiteSpace(cc)) { emailInfo += SharedGlobalStrings.dje__CCINFO7_ + cc; }
            if (!string.IsNullOrWhiteSpace(bcc)) { emailInfo += SharedGlobalStrings.dje__BCCINFO3_ + bcc; }
            processedItem.ResultText = emailInfo;

            // Apply the configured subsequent operations to the dynamically attached files only after sending
            if (dynamicAttachmentMatches != null)
            {
                // This is reached only after a successful send or draft. When sending throws, the
                // dynamically attached files are left untouched.
                DynamicAttachmentResolver.ApplySubsequentOperations(dynamicAttachmentMatches);
            }

            // Remember the email account, so a possibly required pause is awaited after this task
            if (!task.SaveAsDraft)
            {
                // Only real sends request the pause that Execute applies after this task.
                _pendingSendSettings = sendSettings;
            }
        }

        /// <summary>
        /// Saves a printable PDF visualization of the current invoice.
        /// </summary>
        private void SaveAsPDFFile(TaskSettingsSaveAsPDFFile task, StorageManagerConfig config, ProcessedItem processedItem)
        {
            // The printable visualization is created as a temporary file. On failure that file is
            // deleted and the error, or a shared fallback text, is reported.
            if (!new XMLPrintHelper().TryCreatePrintableXMLFile(task.AdditionalXMLSettings, out string filePath, out string error))
            {
                FileHelper.TryDeleteFile(filePath, out _);
                processedItem.Status = ProcessedItem.ResultStatus.Error;
                processedItem.ErrorMessage = string.IsNullOrEmpty(error) ? SharedGlobalStrings.dje_UNKNOWNERRORTRYINGT7_ : error;
                return;
            }

            try
            {
                string targetFilePath = task.StorageManager.GetStoragePathCombined(config);
                // The exists option may rename the target or block it with NotOverwritten. The
                // finally block removes the temporary file either way.
                if (!CanComplyWithFileExistsOption(task.StorageManager.ExistsOption, ref targetFilePath, config.ProcessedDate))
                {
                    processedItem.Status = ProcessedItem.ResultStatus.NotOverwritten;
                    return;
                }

                Directory.CreateDirectory(Path.GetDirectoryName(targetFilePath));
                FileHelper.CopyViaTemp(filePath, targetFilePath, task.StorageManager.ExistsOption == StorageManager.FileExistsOption.Overwrite);

                string originalFilePath = config.InvoiceFileInfo.CurrentPath[config.InvoiceFileExtension].GetFullPath();
                // Timestamps come from the current invoice file, or the current time when that
                // file is gone, and are applied through the DateManager.
                DateTime creationTime = File.Exists(originalFilePath) ? File.GetCreationTime(originalFilePath) : DateTime.Now;
                DateTime lastWriteTime = File.Exists(originalFilePath) ? File.GetLastWriteTime(originalFilePath) : DateTime.Now;

                SetFileDateAndRunProgram(targetFilePath, creationTime, lastWriteTime, task.DateManager, task.ExecutionManager, processedItem.TaskType);

                processedItem.Status = ProcessedItem.ResultStatus.Success;
                processedItem.ResultText = targetFilePath;
            }
            finally
            {
                // The temporary visualization is deleted on every path, including early returns
                // and exceptions.
                FileHelper.TryDeleteFile(filePath, out _);
            }
        }

        /// <summary>
        /// Prints a given invoice (PDF) with given settings to a printer.
        /// </summary>
        private static void Print(TaskSettingsPrint task, InvoiceFileInfo info, InvoiceFileExtensions ext, ProcessedItem processedItem)
        {
            PagePrintSettings printSettings = task.PrintSettings;
            string filePath;
            string tempVisualizationPdfFile = null;
            // The PDF itself is printed only when the chain works on the PDF and no visualization
            // is requested. Every other case prints a temporary visualization, deleted in the
            // finally block.
            if (ext == InvoiceFileExtensions.pdf && !task.PrintVisualization)
            {
                filePath = info.CurrentPath[InvoiceFileExtensions.pdf].GetFullPath();
                if (!File.Exists(filePath))
                {
                    processedItem.Status = ProcessedItem.ResultStatus.Error;
                    processedItem.ErrorMessage = SharedGlobalStrings.dje_THEFILEHASNOLOCA2_;
                    return;
                }
            }
            else
            {
                if (!new XMLPrintHelper().TryCreatePrintableXMLFile(task.AdditionalXMLSettings, out tempVisualizationPdfFile, out string errorMessage))
                {
                    FileHelper.TryDeleteFile(tempVisualizationPdfFile, out _);
                    processedItem.Status = ProcessedItem.ResultStatus.Error;
                    processedItem.ErrorMessage = string.IsNullOrEmpty(errorMessage) ? SharedGlobalStrings.dje_UNKNOWNERRORTRYINGT7_ : errorMessage;
                    return;
                }
                filePath = tempVisualizationPdfFile;
            }

            try // to process the file, i.e. print it to a printer or save it as PDF file
            {
                if (printSettings.SaveAsPdfToFile)
                {
                    // One timestamp serves the folder pattern, the file name pattern and any date
                    // suffix.
                    DateTime now = DateTime.Now;
                    string pdfOutputFolder = StorageManager.SanitizeFolderPath(Replace(printSettings.PdfOutputFolder, info, now));
                    string pdfOutputFileName = Replace(printSettings.PdfOutputFileNamePattern, info, now);
                    // Invalid characters are removed, then spaces and dots are trimmed at both
                    // ends. " Invoice 42. " becomes "Invoice 42".
                    pdfOutputFileName = FilePropertyReader.GetPropertyWithoutInvalidCharacters(pdfOutputFileName).Trim(' ', '.');
                    if (string.IsNullOrEmpty(pdfOutputFileName))
                    {
                        // An empty name falls back to the printed file's base name. For a
                        // visualization, that is the temporary file's name.
                        pdfOutputFileName = Path.GetFileNameWithoutExtension(filePath);
                    }
                    // The name is lowercased before the suffix check. A name already ending in
                    // dje__PDF5_, in any case, is not extended again.
                    if (!pdfOutputFileName.ToLower().EndsWith(SharedGlobalStrings.dje__PDF5_))
                    {
                        pdfOutputFileName += SharedGlobalStrings.dje__PDF5_;
                    }
                    if (string.IsNullOrWhiteSpace(pdfOutputFolder))
                    {
                        // A blank folder falls back to the folder of the current invoice file.
                        pdfOutputFolder = info.CurrentPath[ext].FolderPath;
                    }
                    string outputFilePath = DriveMappingResolver.Instance.Resolve(Path.Combine(pdfOutputFolder, pdfOutputFileName));
                    // A blocked output yields NotOverwritten. GetFileExistsOption reports this
                    // option, so GetEndsChain can stop on it.
                    if (!CanComplyWithFileExistsOption(printSettings.PdfOutputExistsOption, ref outputFilePath, now))
                    {
                        processedItem.Status = ProcessedItem.ResultStatus.NotOverwritten;
                        return;
                    }
                    Directory.CreateDirectory(Path.GetDirectoryName(outputFilePath));
                    FileHelper.CopyViaTemp(filePath, outputFilePath, printSettings.PdfOutputExistsOption == StorageManager.FileExistsOption.Overwrite);
                    processedItem.Status = ProcessedItem.ResultStatus.Success;
                    processedItem.ResultText = outputFilePath;
                }
                else
                {
                    // The name stored in the settings is resolved to the printer actually used.
                    string printerName = PrinterHelper.GetEffectivePrinterName(printSettings.PrinterName);

                    // Wait until the printer is available

                    if (!PrinterAvailability.WaitUntilAvailable(printerName, out string printerAvailabilityError))
                    {
                        processedItem.Status = ProcessedItem.ResultStatus.Error;
                        processedItem.ErrorMessage = printerAvailabilityError;
                        return;
                    }

                    // The detailed status check is skipped when the simplified availability check
                    // is enabled in the options.
                    if (!Options.Instance.Other.SimplifiedPrinterAvailabilityCheck && !PrinterHelper.GetPrinterHasValidStatus(printerName))
                    {
                        processedItem.Status = ProcessedItem.ResultStatus.Error;
                        processedItem.ErrorMessage = SharedGlobalStrings.dje_THEPRINTERHASANI;
                        return;
                    }

                    if (PdfPrintHelper.Print(filePath, printSettings, printerName, null, out string lastScriptError))
                    {
                        processedItem.Status = ProcessedItem.ResultStatus.Success;
                        processedItem.ResultText = printerName;
                    }
                    else
                    {
                        processedItem.Status = ProcessedItem.ResultStatus.Error;
                        // A failed print joins a shared message with the last script error from
                        // PdfPrintHelper.
                        processedItem.ErrorMessage = SharedGlobalStrings.dje_UNKNOWNERRORTRYINGT3_ + SharedGlobalStrings.dje____REJECTEDTHECALL3_ + lastScriptError;
                        return;
                    }
                }
            }
            finally
            {
                if (tempVisualizationPdfFile != null) 
                { 
                    FileHelper.TryDeleteFile(tempVisualizationPdfFile, out _); 
                }
            }
        }

        /// <summary>
        /// Prints all attachments (image or PDF files) of the current invoice using given print settings.
        /// </summary>
        private static void PrintAttachments(TaskSettingsPrintAttachments task, InvoiceFileInfo info, InvoiceFileExtensions ext, ProcessedItem processedItem)
        {
            string filePath;
            int nAttachmentsPrinted = 0;

            List<(string Filename, byte[] Content)> attachments = GetCurrentAttachments(info, ext);
            if (attachments.Count == 0)
            {
                processedItem.Status = ProcessedItem.ResultStatus.NoMatch;
                processedItem.ErrorMessage = SharedGlobalStrings.dje_INVOICEHASNOATTACHME_;
                return;
            }

            // The printer is checked once, before any attachment is written to disk.
            string printerName = PrinterHelper.GetEffectivePrinterName(task.PrintSettings.PrinterName);

            if (!PrinterAvailability.WaitUntilAvailable(printerName, out string printerAvailabilityError))
            {
                processedItem.Status = ProcessedItem.ResultStatus.Error;
                processedItem.ErrorMessage = printerAvailabilityError;
                return;
            }

            if (!Options.Instance.Other.SimplifiedPrinterAvailabilityCheck && !PrinterHelper.GetPrinterHasValidStatus(printerName))
            {
                processedItem.Status = ProcessedItem.ResultStatus.Error;
                processedItem.ErrorMessage = SharedGlobalStrings.dje_THEPRINTERHASANI;
                return;
            }

            string[] supportedImageExtensions = {
                SharedGlobalStrings.dje__JPEG9_, SharedGlobalStrings.dje__JPG0_, SharedGlobalStrings.dje__PNG6_, SharedGlobalStrings.dje__GIF2_, SharedGlobalStrings.dje__BMP1_, SharedGlobalStrings.dje__TIFF7_, SharedGlobalStrings.dje__TIF3_
            };

            string lastScriptError = null;

            foreach ((string filename, byte[] content) in attachments)
            {
                // A name must pass both the contains filter and the does-not-contain filter.
                if (Filter.IsValidProperty(task.XMLAttachmentSettings.AttachmentNameC, filename, Filter.ComparisonOperators.Contains, true) &&
                    Filter.IsValidProperty(task.XMLAttachmentSettings.AttachmentNameDNC, filename, Filter.ComparisonOperators.DoesNotContain, true))
                {
                    string extension = Path.GetExtension(filename).ToLowerInvariant();
                    bool isPdf = extension == SharedGlobalStrings.dje__PDF5_;
                    // Only PDFs and the listed image extensions are printed. Any other attachment
                    // is silently passed over.
                    bool isImage = Array.IndexOf(supportedImageExtensions, extension) >= 0;

                    if (isPdf || isImage)
                    {
                        // The temp file is named after the sanitized attachment name and is
                        // deleted in the finally block, even when printing throws.
                        filePath = AppData.GetTempPath(FilePropertyReader.GetPropertyWithoutInvalidCharacters(filename));
                        System.IO.File.WriteAllBytes(filePath, content);
                        try
                        {
                            bool printed = isPdf
                                ? PdfPrintHelper.Print(filePath, task.PrintSettings, printerName, null, out lastScriptError)
                                : ImagePrintHelper.Print(filePath, task.PrintSettings, printerName, null, out lastScriptError);

                            if (printed) { nAttachmentsPrinted++; }
                        }
                        finally
                        {
                            FileHelper.TryDeleteFile(filePath, out _);
                        }
                    }
                }
            }

            // One printed attachment is enough for Success, even when others failed.
            if (nAttachmentsPrinted > 0)
            {
                processedItem.Status = ProcessedItem.ResultStatus.Success;
                processedItem.ResultText = $"{nAttachmentsPrinted} attachment(s) printed to {printerName}";
            }
            else
            {
                // With nothing printed, the task is an Error if the last attempt left an error
                // text. Otherwise it is NoMatch, for example when no attachment passed the filters
                // or had a supported type.
                processedItem.Status = string.IsNullOrEmpty(lastScriptError) ? ProcessedItem.ResultStatus.NoMatch : ProcessedItem.ResultStatus.Error;
                processedItem.ErrorMessage = lastScriptError;
            }
        }

        /// <summary>
        /// Appends bookings for the current invoice to the DATEV export file of its month.
        /// </summary>
        private static void SaveToDatevExport(TaskSettingsDatevExport task, StorageManagerConfig config, InvoiceFileInfo info, ProcessedItem item)
        {
            OptionsDatev datevOptions = Options.Instance.Datev;
            // Without DATEV options configured, nothing is exported and the task fails.
            if (!datevOptions.GetIsConfigured())
            {
                item.Status = ProcessedItem.ResultStatus.Error;
                item.ErrorMessage = SharedGlobalStrings.dje_DATEVISNOTCONFIGURED_;
                return;
            }

            // The folder pattern gets its placeholders replaced, is sanitized, then passed through
            // drive mapping.
            string targetFolder = DriveMappingResolver.Instance.Resolve(StorageManager.SanitizeFolderPath(Replace(task.TargetFolder, info, config.ProcessedDate)));
            if (string.IsNullOrWhiteSpace(targetFolder))
            {
                item.Status = ProcessedItem.ResultStatus.Error;
                item.ErrorMessage = SharedGlobalStrings.dje_DATEVTARGETFOLDERISMISSING_;
                return;
            }

            string account = Replace(task.Account, info, config.ProcessedDate)?.Trim() ?? string.Empty;
            string contraAccount = Replace(task.ContraAccount, info, config.ProcessedDate)?.Trim() ?? string.Empty;

            // Both accounts must be non-empty and contain only digits. "4400" passes, while "44
            // 00" or an empty value fails.
            if (account.Length == 0 || !account.All(char.IsDigit))
            {
                item.Status = ProcessedItem.ResultStatus.Error;
                item.ErrorMessage = string.Format(SharedGlobalStrings.dje_INVALIDACCOUNTNUMBER0_, account);
                return;
            }

            if (contraAccount.Length == 0 || !contraAccount.All(char.IsDigit))
            {
                item.Status = ProcessedItem.ResultStatus.Error;
                item.ErrorMessage = string.Format(SharedGlobalStrings.dje_INVALIDACCOUNTNUMBER0_, contraAccount);
                return;
            }

            InvoiceDescriptor descriptor = InvoicePropertyReader.Instance.GetInvoiceDescriptor();
            DateTime? invoiceDate = descriptor?.InvoiceDate;
            // A readable descriptor with an invoice date is required, because the date picks the
            // export file and becomes the document date.
            if (descriptor == null || !invoiceDate.HasValue)
            {
                item.Status = ProcessedItem.ResultStatus.Error;
                item.ErrorMessage = SharedGlobalStrings.dje_INVOICEDATEISMISSING_;
                return;
            }

            bool isOutgoing = task.Direction == TaskSettingsDatevExport.Directions.Outgoing;
            string invoiceNo = descriptor.InvoiceNo ?? string.Empty;
            // Outgoing invoices use the buyer's name as booking text and incoming ones the
            // seller's name, or empty when missing.
            string bookingText = (isOutgoing ? descriptor.Buyer?.Name : descriptor.Seller?.Name) ?? string.Empty;

            string exportFilePath = Path.Combine(targetFolder, DatevExport.GetFileName(invoiceDate.Value));
            // A restored backup is in place before the duplicate check reads the export file.
            FileHelper.RestoreFromBackupIfNeeded(exportFilePath);

            // A booking with the same invoice number and date already in the file makes the task
            // Skipped, without appending anything.
            if (DatevExport.ContainsBooking(exportFilePath, invoiceNo, invoiceDate.Value))
            {
                item.Status = ProcessedItem.ResultStatus.Skipped;
                item.ErrorMessage = string.Format(SharedGlobalStrings.dje_BOOKINGALREADYEXPORTED0_, Path.GetFileName(exportFilePath));
                return;
            }

            List<DatevBookingRow> bookings = new List<DatevBookingRow>();
            List<Tax> taxes = descriptor.GetApplicableTradeTaxes();
            if (taxes != null && taxes.Count > 0)
            {
                foreach (Tax tax in taxes)
                {
                    // Each tax breakdown entry gives one gross booking. A basis of 100.00 with
                    // 19.00 tax at 19 percent gives 119.00 at rate 19.
                    bookings.Add(CreateDatevBooking(tax.BasisAmount + tax.TaxAmount, tax.Percent));
                }
            }
            else
            {
                // Without a tax breakdown, a single booking uses the grand total, else the due
                // payable amount, else zero, at rate zero.
                decimal grossAmount = descriptor.GrandTotalAmount ?? descriptor.DuePayableAmount.GetValueOrDefault();
                bookings.Add(CreateDatevBooking(grossAmount, decimal.Zero));
            }

            // The result text is the file path returned by the export.
            string resultFilePath = DatevExport.AppendBookings(targetFolder, invoiceDate.Value, datevOptions, bookings, config.ProcessedDate);
            item.Status = ProcessedItem.ResultStatus.Success;
            item.ResultText = resultFilePath;

            // Creates a booking row for a given gross amount and tax rate
            DatevBookingRow CreateDatevBooking(decimal grossAmount, decimal taxRate)
            {
                // Builds one booking row: the row's Account takes the task's contra account and
                // its ContraAccount takes the task's account. Debit/credit is "S" for outgoing and
                // "H" otherwise. The tax key is empty when the task uses an automatic account,
                // else it comes from the rate and direction.
                return new DatevBookingRow
                {
                    GrossAmount = grossAmount,
                    DebitCredit = isOutgoing ? "S" : "H",
                    Account = contraAccount,
                    ContraAccount = account,
                    TaxKey = task.UseAutomaticAccount
                        ? string.Empty
                        : DatevExport.GetTaxKeyForRate(taxRate, task.Direction),
                    DocumentDate = invoiceDate.Value,
                    DocumentField1 = invoiceNo,
                    BookingText = bookingText
                };
            }
        }

        /// <summary>
        /// Adds a SEPA credit transfer for the current invoice to the SEPA file of the processing date.
        /// </summary>
        private static void SaveToSepaCreditTransfer(TaskSettingsSepaCreditTransfer task, StorageManagerConfig config, InvoiceFileInfo info, ProcessedItem item)
        {
            // Resolves the folder, debtor and plan settings first. Any problem there is an Error
            // that ends the chain.
            if (!TryPrepareSepa(task, info, config.ProcessedDate, out string targetFolder, out SepaPlanSettings settings, out string error))
            {
                item.Status = ProcessedItem.ResultStatus.Error;
                item.ErrorMessage = error;
                return;
            }

            // TryPrepareSepa leaves the folder unmapped, so drive mapping is applied here before
            // any file access.
            targetFolder = DriveMappingResolver.Instance.Resolve(targetFolder);
            string key = info.GetContentKey();
            if (string.IsNullOrEmpty(key))
            {
                item.Status = ProcessedItem.ResultStatus.Error;
                item.ErrorMessage = SharedGlobalStrings.dje_INVOICECONTENTKEYISMISSING_;
                return;
            }

            SepaPaymentRegister register = SepaPaymentRegister.Current;
            // A payment registered earlier for the same content key makes the task Skipped, naming
            // the earlier date and file.
            if (register.TryGet(key, out SepaPaymentRegister.Entry existingEntry))
            {
                item.Status = ProcessedItem.ResultStatus.Skipped;
                item.ErrorMessage = string.Format(SharedGlobalStrings.dje_PAYMENTALREADYREGISTERED01_, existingEntry.RegisteredAt.ToString(SharedGlobalStrings.dje_REGISTRATIONDATEFORMAT_), Path.GetFileName(existingEntry.FilePath));
                return;
            }

            // Unreadable invoice data throws, and Execute turns that into an Error item.
            SepaPlan plan = SepaPaymentPlanner.Plan(SepaInvoiceDataReader.FromReader(InvoicePropertyReader.Instance) ?? throw new InvalidOperationException(SharedGlobalStrings.dje_INVOICEDATAISNOTREADABLE_), settings, config.ProcessedDate);
            if (plan.Outcome != SepaPlan.Outcomes.Pay)
            {
                // A Skip outcome is Skipped. Every other outcome except Pay is an Error carrying
                // the planner's message.
                item.Status = plan.Outcome == SepaPlan.Outcomes.Skip ? ProcessedItem.ResultStatus.Skipped : ProcessedItem.ResultStatus.Error;
                item.ErrorMessage = plan.Message;
                return;
            }

            SepaCreditTransferFile.AddResult addResult;
            string sepaFilePath;
            try
            {
                // Adds the payment to the file for the processed date. Parse-type failures of an
                // existing file are reported with that file's expected path, while other
                // exceptions reach Execute.
                addResult = SepaCreditTransferFile.AddPayment(targetFolder, config.ProcessedDate, plan.Payment, DateTime.Now, out sepaFilePath);
            }
            catch (Exception exc) when (exc is XmlException || exc is InvalidDataException || exc is FormatException)
            {
                ErrorLog.Instance.Add(new ErrorLogItem(exc, string.Empty));
                item.Status = ProcessedItem.ResultStatus.Error;
                item.ErrorMessage = string.Format(SharedGlobalStrings.dje_SEPAFILEISINVALID0_, Path.Combine(targetFolder, SepaCreditTransferFile.GetFileName(config.ProcessedDate)));
                return;
            }

            DateTime registeredAt = DateTime.Now;
            // The payment is registered even when it was already in the file, so later runs stop
            // at the register check.
            register.Add(new SepaPaymentRegister.Entry() { Key = key, RegisteredAt = registeredAt, ExecutionDate = plan.Payment.ExecutionDate, Amount = plan.Payment.Amount, FilePath = sepaFilePath });

            if (addResult == SepaCreditTransferFile.AddResult.AlreadyInFile)
            {
                item.Status = ProcessedItem.ResultStatus.Skipped;
                item.ErrorMessage = string.Format(SharedGlobalStrings.dje_PAYMENTALREADYREGISTERED01_, registeredAt.ToString(SharedGlobalStrings.dje_REGISTRATIONDATEFORMAT_), Path.GetFileName(sepaFilePath));
                return;
            }

            item.Status = ProcessedItem.ResultStatus.Success;
            // The result text is the SEPA file path, a shared separator and the planner's summary.
            item.ResultText = sepaFilePath + SharedGlobalStrings.dje__2CRLF6_ + SepaPaymentPlanner.FormatSummary(plan);
        }

        /// <summary>
        /// Resolves the target folder and the planning settings of a SEPA credit transfer task.
        /// </summary>
        public static bool TryPrepareSepa(TaskSettingsSepaCreditTransfer task, InvoiceFileInfo info, DateTime processedDate, out string targetFolder, out SepaPlanSettings settings, out string error)
        {
            settings = null;
            // The folder pattern gets its placeholders replaced and is sanitized. A blank result
            // fails with a missing-folder error.
            targetFolder = StorageManager.SanitizeFolderPath(Replace(task.TargetFolder, info, processedDate));
            if (string.IsNullOrWhiteSpace(targetFolder))
            {
                error = SharedGlobalStrings.dje_SEPATARGETFOLDERISMISSING_;
                return false;
            }

            if (!TryGetSepaDebtor(task, info, processedDate, out SepaDebtor debtor, out error))
            {
                return false;
            }

            // The debtor is resolved and validated before the plan settings are built. Remittance
            // text is trimmed, and null becomes empty.
            settings = new SepaPlanSettings()
            {
                Debtor = debtor,
                ExecutionMode = task.ExecutionMode,
                BusinessDaysBeforeDueDate = task.BusinessDaysBeforeDueDate,
                UseCashDiscount = task.UseCashDiscount,
                ReplaceSpecialCharacters = task.ReplaceSpecialCharacters,
                RemittanceInformation = Replace(task.RemittanceInformation, info, processedDate)?.Trim() ?? string.Empty
            };
            return true;
        }

        /// <summary>
        /// Resolves and validates the debtor (name, IBAN and optional BIC) of a SEPA credit transfer task.
        /// </summary>
        private static bool TryGetSepaDebtor(TaskSettingsSepaCreditTransfer task, InvoiceFileInfo info, DateTime processedDate, out SepaDebtor debtor, out string error)
        {
            debtor = null;
            error = null;
            // The name is cleaned by SepaText.CleanText with 70 and the special-character flag.
            // IBAN and BIC are only trimmed here.
            string name = SepaText.CleanText(Replace(task.DebtorName, info, processedDate), 70, task.ReplaceSpecialCharacters);
            string iban = Replace(task.DebtorIban, info, processedDate)?.Trim() ?? string.Empty;
            string bic = Replace(task.DebtorBic, info, processedDate)?.Trim() ?? string.Empty;

            // Name and IBAN are required, while the BIC is optional.
            if (name.Length == 0 || iban.Length == 0)
            {
                error = SharedGlobalStrings.dje_DEBTORNAMEORIBANISMISSING_;
                return false;
            }

            if (!SepaAccount.IsValidIban(iban))
            {
                error = string.Format(SharedGlobalStrings.dje_INVALIDIBAN0_, iban);
                return false;
            }

            // An empty BIC skips validation.
            if (bic.Length > 0 && !SepaAccount.IsValidBic(bic))
            {
                error = string.Format(SharedGlobalStrings.dje_INVALIDBIC0_, bic);
                return false;
            }

            // The stored IBAN and BIC are the normalized forms of the validated input.
            debtor = new SepaDebtor() { Name = name, Iban = SepaAccount.NormalizeIban(iban), Bic = SepaAccount.NormalizeBic(bic) };
            return true;
        }

        /// <summary>
        /// Stores the invoice as a row in the configured SQL Server table, optionally with its line
        /// items in a positions table. An existing entry is handled according to EntryExistsOption.
        /// </summary>
        private static void SaveToDatabase(TaskSettingsSaveToDatabase task, StorageManagerConfig config, InvoiceFileInfo info, InvoiceFileExtensions ext, ProcessedItem item)
        {
            SQLServerSettings settings = task.SQLServerSettings;
            // An unconfigured connection fails the task before anything touches the database.
            if (!settings.GetIsConfigured())
            {
                item.Status = ProcessedItem.ResultStatus.Error;
                item.ErrorMessage = SharedGlobalStrings.dje_THECONNECTIONISNOTCONF;
                return;
            }

            // Reject a manually entered positions table name that is not a plain SQL identifier
            // BEFORE the schema sync, so no table is ever created under a bogus name - the predefined default is exempt
            if (task.SavePositions && !string.IsNullOrWhiteSpace(task.PositionsTableName) && !SQLIdentifier.IsValidTableName(task.PositionsTableName))
            {
                item.Status = ProcessedItem.ResultStatus.Error;
                item.ErrorMessage = SharedGlobalStrings.dje_THEPOSITIONSTABLENAMEISN + System.Environment.NewLine + task.PositionsTableName.Trim() + SharedGlobalStrings.dje__HASNOADMISSIBLEFOR;
                return;
            }

            // A custom name that passed the check above is used, or else the predefined default.
            string positionsTableName = task.GetEffectivePositionsTableName();

            // Make sure the target tables match the current schema
            if (!SQLServerSchemaSync.EnsureSchemaUpToDate(settings, positionsTableName, out string schemaSyncError))
            {
                item.Status = ProcessedItem.ResultStatus.Error;
                item.ErrorMessage = schemaSyncError;
                return;
            }

            // Match the properties of the current invoice to the column names specified in Settings
            GetSQLColumnProperties(settings.InvoiceDataTable, info, ext, config.ProcessedDate);
            // The hash argument is null when the hash column is disabled, since disabled columns
            // are set to null.
            SQLServerEntryWriter entryWriter = new SQLServerEntryWriter(settings, info.InvoiceId, info.InvoiceDate, info.InvoiceSellerName, settings.InvoiceDataTable.FileHash.Value as string);

            // Respect an already existing entry by the given behaviour
            if (!entryWriter.TryGetEntryAlreadyExists(out bool entryExists, out string error))
            {
                item.Status = ProcessedItem.ResultStatus.Error;
                item.ErrorMessage = error;
                return;
            }

            if (entryExists)
            {
                // Any option other than Overwrite returns NotOverwritten. GetEndsChain ends the
                // chain only under CancelChain.
                if (task.EntryExistsOption != TaskSettingsSaveToDatabase.EntryExistsOptions.Overwrite)
                {
                    item.Status = ProcessedItem.ResultStatus.NotOverwritten;
                    item.ErrorMessage = SharedGlobalStrings.dje_ANENTRYFORTHISINVOIC;
                    return;
                }

                // Itemized positions of the invoice to overwrite shall not be stored twice
                if (!entryWriter.TryDeleteOldEntries(positionsTableName, out error))
                {
                    item.Status = ProcessedItem.ResultStatus.Error;
                    item.ErrorMessage = error;
                    return;
                }
            }

            // Read the itemized positions to store, if requested - a failure to read them is only logged
            List<PrintableLineItem> printableLineItems = null;
            // Line items are read only when positions are requested and a table name exists. A
            // read failure is logged and null is passed on.
            if (task.SavePositions && !string.IsNullOrEmpty(positionsTableName))
            {
                try
                {
                    printableLineItems = InvoicePropertyReader.Instance.GetPrintableLineItems();
                }
                catch (Exception exc)
                {
                    ErrorLog.Instance.Add(new ErrorLogItem(exc, string.Empty));
                    printableLineItems = null;
                }
            }

            // The positions table name is passed only when SavePositions is set.
            if (!entryWriter.TryWriteEntryWithPositions(task.SavePositions ? positionsTableName : null, printableLineItems, out _, out bool entryAlreadyExistsByCriticalFields, out error))
            {
                item.Status = ProcessedItem.ResultStatus.Error;
                item.ErrorMessage = error;
                return;
            }

            // A duplicate detected by the critical fields while writing counts as NotOverwritten,
            // just like an existing entry.
            if (entryAlreadyExistsByCriticalFields)
            {
                item.Status = ProcessedItem.ResultStatus.NotOverwritten;
                item.ErrorMessage = SharedGlobalStrings.dje_ANENTRYFORTHISINVOIC;
                return;
            }

            item.Status = ProcessedItem.ResultStatus.Success;
            // The result text names the database and table, plus the positions table when
            // positions were stored.
            item.ResultText = settings.DatabaseName + SharedGlobalStrings.dje___TABLE4_ + settings.TableName + (task.SavePositions && !string.IsNullOrEmpty(positionsTableName) ? SharedGlobalStrings.dje___BUT3_ + positionsTableName + SharedGlobalStrings.dje_IMPORTED : string.Empty);

            return;
        }

        /// <summary>
        /// Sets the Value of every column of the invoice data table from the file paths, invoice
        /// properties and descriptor amounts. It fills the shared table in place rather than
        /// returning values.
        /// </summary>
        private static void GetSQLColumnProperties(InvoiceDataTable invoiceDataTable, InvoiceFileInfo info, InvoiceFileExtensions ext, DateTime processedDate)
        {
            // Shortcuts to frequently used file paths
            string property;
            InvoiceFileInfo.PathParts pathParts;
            InvoicePropertyReader r = InvoicePropertyReader.Instance;
            InvoiceDescriptor descriptor = null;
            // When the descriptor cannot be read, the amount columns below get DBNull.
            try { descriptor = r.GetInvoiceDescriptor(); } catch { /* empty invoice file / unreadable XML - amount columns stay empty */ }
            // Without an entry for ext, the path columns become empty strings and the hash becomes
            // empty.
            pathParts = info.CurrentPath.TryGetValue(ext, out InvoiceFileInfo.PathParts val) ? val : null;

            foreach (DBColumn dbc in invoiceDataTable.GetColumns())
            {
                // Bypass disabled columns
                if (!dbc.Enabled) { dbc.Value = null; continue; }

                // Switch columns by identifier name
                property = dbc.Identifier;

                // Switch identifier value
                switch (property)
                {
                    // Invoice columns
                    case SQLServerSchemaSync.ColumnFolderPath: dbc.Value = pathParts?.FolderPath ?? string.Empty; break;
                    case SQLServerSchemaSync.ColumnFileName: dbc.Value = pathParts?.FileName ?? string.Empty; break;
                    case SQLServerSchemaSync.ColumnFilePath: dbc.Value = pathParts?.GetFullPath() ?? string.Empty; break;
                    case SQLServerSchemaSync.ColumnDateProcessed: dbc.Value = processedDate; break;
                    // The hash is read from the current file at call time, as uppercase hex, or
                    // empty when unreadable.
                    case SQLServerSchemaSync.ColumnFileHash: dbc.Value = TryComputeFileSha256(pathParts); break;
                    // The PDF and XML columns read the files of those types no matter which type
                    // the chain processes.
                    case SQLServerSchemaSync.ColumnFilePDF: dbc.Value = GetCurrentAttachmentContent(dbc, info, InvoiceFileExtensions.pdf); break;
                    case SQLServerSchemaSync.ColumnFileXML: dbc.Value = GetCurrentAttachmentContent(dbc, info, InvoiceFileExtensions.xml); break;

                    // Electronic invoice columns
                    case SQLServerSchemaSync.ColumnID: dbc.Value = info.InvoiceId ?? string.Empty; break;
                    // Date columns hold the date part, or DBNull for an unset date.
                    case SQLServerSchemaSync.ColumnDateInvoice: dbc.Value = TaskExecutor.GetDateOrDBNull(info.InvoiceDate); break;
                    case SQLServerSchemaSync.ColumnDatePayment: dbc.Value = TaskExecutor.GetDateOrDBNull(info.InvoiceDueDate); break;
                    case SQLServerSchemaSync.ColumnTypeOfDocument: dbc.Value = info.InvoiceType; break;
                    case SQLServerSchemaSync.ColumnAmount: dbc.Value = info.InvoiceAmount; break;
                    case SQLServerSchemaSync.ColumnCurrency: dbc.Value = info.InvoiceCurrency ?? string.Empty; break;
                    case SQLServerSchemaSync.ColumnBusinessPartner: dbc.Value = info.InvoiceSellerName ?? string.Empty; break;
                    case SQLServerSchemaSync.ColumnVATIdentificationOfSupplier: dbc.Value = info.InvoiceSellerId ?? string.Empty; break;
                    case SQLServerSchemaSync.ColumnDebtor: dbc.Value = info.InvoiceBuyerName ?? string.Empty; break;
                    case SQLServerSchemaSync.ColumnVATIdentificationOfCustomer: dbc.Value = info.InvoiceBuyerId ?? string.Empty; break;
                    case SQLServerSchemaSync.ColumnBuyerReference: dbc.Value = info.InvoiceBuyerReference ?? string.Empty; break;
                    case SQLServerSchemaSync.ColumnProjectIdentificationNumber: dbc.Value = info.InvoiceSpecifiedProcuringProjectIdAndOrName ?? string.Empty; break;
                    // Amount columns hold the descriptor's value, or DBNull when the descriptor or
                    // the amount is missing.
                    case SQLServerSchemaSync.ColumnTotalNetAmount: dbc.Value = TaskExecutor.GetAmountOrDBNull(descriptor?.LineTotalAmount); break;
                    case SQLServerSchemaSync.ColumnTotalDiscountAmount: dbc.Value = TaskExecutor.GetAmountOrDBNull(descriptor?.AllowanceTotalAmount); break;
                    case SQLServerSchemaSync.ColumnTotalFees: dbc.Value = TaskExecutor.GetAmountOrDBNull(descriptor?.ChargeTotalAmount); break;
                    case SQLServerSchemaSync.ColumnTotalTaxableAmount: dbc.Value = TaskExecutor.GetAmountOrDBNull(descriptor?.TaxBasisAmount); break;
                    case SQLServerSchemaSync.ColumnTotalTax: dbc.Value = TaskExecutor.GetAmountOrDBNull(descriptor?.TaxTotalAmount); break;
                    case SQLServerSchemaSync.ColumnTotalPrepaidAmount: dbc.Value = TaskExecutor.GetAmountOrDBNull(descriptor?.TotalPrepaidAmount); break;
                    case SQLServerSchemaSync.ColumnTotalRounding: dbc.Value = TaskExecutor.GetAmountOrDBNull(descriptor?.RoundingAmount); break;
                    case SQLServerSchemaSync.ColumnTotalRemainingAmountDue: dbc.Value = TaskExecutor.GetAmountOrDBNull(descriptor?.DuePayableAmount); break;

                    // Fallback
                    default: dbc.Value = Enum.TryParse(invoiceDataTable.GetPropertyName(dbc), out InvoiceProperties prop) ? r.GetPropertyValue(prop) ?? string.Empty : string.Empty; break;
                }
            }
        }

        /// <summary>
        /// Computes the SHA-256 hash of the invoice file as hex string. Best-effort: unreadable files yield an empty string.
        /// </summary>
        private static string TryComputeFileSha256(InvoiceFileInfo.PathParts pathParts)
        {
            try
            {
                string filePath = pathParts?.GetFullPath();
                // A missing path or file gives an empty string without logging.
                if (string.IsNullOrEmpty(filePath) || !File.Exists(filePath)) { return string.Empty; }

                using SHA256 sha256 = SHA256.Create();
                using FileStream stream = File.OpenRead(filePath);
                // Convert.ToHexString returns uppercase hex, 64 characters for the 32 bytes of
                // SHA-256.
                return Convert.ToHexString(sha256.ComputeHash(stream));
            }
            catch (Exception exc)
            {
                ErrorLog.Instance.Add(new ErrorLogItem(exc, string.Empty));
                return string.Empty;
            }
        }

        /// <summary>
        /// Reads the current PDF or XML file of the invoice as binary content.
        /// </summary>
        private static object GetCurrentAttachmentContent(DBColumn dbc, InvoiceFileInfo info, InvoiceFileExtensions ext)
        {
            // A disabled column gets null without touching the file system.
            if (!dbc.Enabled) { return null; };

            try
            {
                string filePath = info.CurrentPath.TryGetValue(ext, out InvoiceFileInfo.PathParts pp) ? pp?.GetFullPath() : null;

                // A missing entry or file gives null. A read failure is logged and also gives
                // null.
                return !string.IsNullOrEmpty(filePath) && File.Exists(filePath) ? File.ReadAllBytes(filePath) : (object)null;
            }
            catch (Exception exc) { ErrorLog.Instance.Add(new ErrorLogItem(exc, string.Empty)); return null; }
        }

        /// <summary>
        /// Replaces placeholders in a given string with properties of a given invoice file.
        /// </summary>
        private static string Replace(string s, InvoiceFileInfo info, DateTime processedDate)
        {
            return Replace(s, info, processedDate, out _);
        }

        /// <summary>
        /// Replaces placeholders in a given string with properties of a given invoice file and returns invalid placeholders.
        /// </summary>
        private static string Replace(string s, InvoiceFileInfo info, DateTime processedDate, out List<InvoiceProperties> invalidPlaceholders)
        {
            invalidPlaceholders = new List<InvoiceProperties>();
            // Null becomes an empty string and empty stays empty, both with an empty invalid list
            // and without any lookup.
            if (string.IsNullOrEmpty(s)) { return s ?? string.Empty; }

            // File properties are replaced first, then invoice properties, which collects the
            // invalid ones, and finally mappings on the combined result.
            return MappingReplacer.ReplaceMappings(
                PropertyPlaceHolderHelper.GetWithInvoicePropertiesReplaced(
                    PropertyPlaceHolderHelper.GetWithFilePropertiesReplaced(s, info, processedDate), out invalidPlaceholders),
                info, processedDate);
        }

        /// <summary>
        /// Helper function to add multiline feature to an entry
        /// </summary>
        private static string FixNewLines(string s, string delimiter)
        {
            // A null value is written as an empty field.
            if (s == null) { s = string.Empty; }

            // Add multiline using surrounding double quotes in case the value contains e.g. a dynamic CSV-delimiter, double quotes or new-line characters
            if (s.Contains(delimiter) || s.Contains("\"") || s.Contains(Environment.NewLine) || s.Contains(SharedGlobalStrings.dje__2CRLF6_) || s.Contains(SharedGlobalStrings.dje__F14_))
            {
                // Doubles the quotes and wraps the value. With delimiter ";", a;b becomes "a;b"
                // and say "hi" becomes "say ""hi""". Environment.NewLine is swapped for a shared
                // string.
                return "\"" + s.Replace("\"", "\"\"").Replace(Environment.NewLine, SharedGlobalStrings.dje__2CRLF5_) + "\"";
            }

            return s;
        }

        /// <summary>
        /// Returns whether writing to filePath may go ahead, and may rewrite filePath. Callers
        /// treat false as NotOverwritten.
        /// </summary>
        private static bool CanComplyWithFileExistsOption(StorageManager.FileExistsOption existsOption, ref string filePath, DateTime processedDate)
        {
            // A free target needs no decision, and the path stays as it is.
            if (!File.Exists(filePath)) { return true; }

            switch (existsOption)
            {
                case StorageManager.FileExistsOption.Overwrite: return true;
                case StorageManager.FileExistsOption.Cancel: 
                // Cancel and SkipTask both block the write. They differ only in GetEndsChain,
                // where SkipTask lets the chain continue.
                case StorageManager.FileExistsOption.SkipTask: return false;
                case StorageManager.FileExistsOption.AddNumbering:
                    // The numbered name comes from StorageManager.GetFilenameWithNumber.
                    filePath = StorageManager.GetFilenameWithNumber(filePath);
                    return true;
                case StorageManager.FileExistsOption.AddDateProcessed:
                case StorageManager.FileExistsOption.AddTimeProcessed:
                    // Both the date and the time option derive the new name from the processed
                    // date, so all tasks of one run share it.
                    filePath = StorageManager.GetFilenameWithDateProcessed(filePath, existsOption, processedDate);
                    return true;
                // Unknown option values let the write go ahead.
                default: return true;
            }
        }

        /// <summary>
        /// Returns the date part of a given date, or DBNull for an unset date.
        /// </summary>
        internal static object GetDateOrDBNull(DateTime d)
        {
            // DateTime.MinValue counts as unset and becomes DBNull. Any other value loses its time
            // of day.
            return d == DateTime.MinValue ? DBNull.Value : d.Date;
        }

        /// <summary>
        /// Returns a given amount, or DBNull for a missing amount.
        /// </summary>
        internal static object GetAmountOrDBNull(decimal? d)
        {
            // A missing amount becomes DBNull, and a present one is returned as its decimal value.
            return d == null ? DBNull.Value : d.Value;
        }
        #endregion
    }
}
