/*
 * Turns each settled PDF in one profile's input folder into an e-invoice and files the input by
 * outcome. ProcessPending first settles jobs the journal left open from an earlier run, then calls
 * ProcessFile for each pending file in name order. ProcessFile copies the input into a private
 * work folder and runs the recognition pipeline on that copy. It then applies the profile filter,
 * the pipeline's rejection and the delivered-register check, in that order, before routing the
 * file to output, review, filter, error or rejection folders. The job journal records a job once
 * its output is filed and again once its original is filed, so RecoverAbandonedJobs can decide
 * whether to take an output back or report it.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Text;
using System.Text.Json;
using System.Threading;
using InvoiceCore;
using InvoiceRecognition;

namespace PrisaRel;

/// <summary>
/// Processes the files of one profile folder: run the conversion pipeline over each
/// pending file, then route the result by outcome (delivered / rejected / filtered /
/// review / error).
/// </summary>
public sealed class FolderProcessor
{
    /// <summary>
    /// Public reason texts: a password-protected PDF, a file busy in another process, a file
    /// already taken from the input folder, and a run interrupted after the e-invoice was written.
    /// </summary>
    public const string PasswordReason = "Die PDF-Datei ist mit einem Kennwort zum Öffnen geschützt und lässt sich nicht lesen.";
    public const string BusyReason = "Die Datei wird gerade von einem anderen Prozess verarbeitet oder ist in einem anderen Programm geöffnet; sie bleibt für den nächsten Durchlauf liegen.";
    public const string GoneReason = "Die Datei wurde inzwischen von einem anderen Prozess aus dem Eingangsordner übernommen.";
    public const string InterruptedReason = "Verarbeitung wurde unterbrochen (Programm oder Rechner beendet), nachdem die E-Rechnung ausgegeben war.";

    /// <summary>
    /// Mutable through the Profile setter, so later calls use the new profile's folders and rules.
    /// The register and journal stay rooted where the constructor placed them.
    /// </summary>
    private ProcessingProfile profile;
    private readonly ProcessingLog log;
    private readonly string workRoot;
    /// <summary>
    /// When null, ProcessFile skips TaskRunner and delivers with an empty task list.
    /// </summary>
    private TaskEnvironment environment;

    public FolderProcessor(ProcessingProfile profile, ProcessingLog log, string workRoot)
    {
        this.profile = profile;
        this.log = log;
        this.workRoot = workRoot;
        // Register and journal are built once, under the parent of log.Folder.
        // MigratePageOneContains runs only on the profile passed here, not on one assigned later
        // through Profile.
        registry = new DeliveredRegistry(LogsRoot());
        jobJournal = new JobJournal(LogsRoot());
        this.profile.MigratePageOneContains();
    }

    /// <summary>The environment the tasks run against; without it no tasks run.</summary>
    public TaskEnvironment? Environment
    {
        get => environment;
        set => environment = value;
    }

    /// <summary>
    /// Cache for Recognition: the loaded rules plus the UTC write time of the rules file they came
    /// from.
    /// </summary>
    private DateTime rulesStamp;
    private ExtractionRules? rules;

    /// <summary>The logs root, parent of the log folder; delivered register and job journal live there.</summary>
    private string LogsRoot() => Path.GetDirectoryName(log.Folder)!;

    /// <summary>
    /// Records of invoices delivered earlier; FindDelivered queries it and ProcessFile adds to it
    /// once an original is filed.
    /// </summary>
    private readonly DeliveredRegistry registry;
    /// <summary>
    /// Open-job records that let RecoverAbandonedJobs settle a run that stopped midway.
    /// </summary>
    private readonly JobJournal jobJournal;

    /// <summary>True when the operator requeued this file; the marker is consumed.</summary>
    private bool ConsumeRequeueMarker(string pdf)
    {
        // The marker path depends only on the logs root, the profile id and the input's file name,
        // not on its content.
        string marker = LogEntryActions.RequeueMarkerPath(LogsRoot(), profile.Id, Path.GetFileName(pdf));
        if (!File.Exists(marker))
        {
            return false;
        }

        // A failed delete is ignored and the method still returns true. A marker that can't be
        // removed therefore keeps skipping the duplicate check for later files of the same name.
        try
        {
            File.Delete(marker);
        }
        catch
        {
        }

        return true;
    }

    /// <summary>A note when the customer number is used as the buyer reference.</summary>
    private List<string> BuyerReferenceNotes(ConversionResult result)
    {
        // The second argument tells the mapper whether the profile writes XRechnung.
        if (!ZugferdMapper.UsesCustomerNoAsBuyerReference(result.Model, profile.OutputFormat == OutputFormat.XRechnung))
        {
            return new List<string>();
        }

        return new List<string> { "Kundennummer als Käuferreferenz übernommen." };
    }

    /// <summary>Moves a file that didn't match the filter to its folder, or into the error folder when none is set.</summary>
    private string SettleFilterMismatch(string pdf, ConversionResult result, List<string> reasons)
    {
        // With no folder configured, the file goes to the error folder with an "_Gefiltert.txt"
        // reason file.
        string? folder = FilterMismatchFolder(profile);
        if (folder == null)
        {
            return Reject(pdf, result, reasons, "Gefiltert");
        }

        Directory.CreateDirectory(folder);
        // The name is made unique first, e.g. "R-17.pdf" becomes "R-17_2.pdf" when taken. The
        // overwrite flag only matters if that name appears between the check and the move.
        string target = UniquePath(Path.Combine(folder, Path.GetFileName(pdf)));
        FileLockRetry.Move(pdf, target, true);
        return target;
    }

    /// <summary>
    /// The folder a file that didn't match the profile's filter is moved to, or null to
    /// send it to the error folder. CustomFolder with a blank path counts as null.
    /// </summary>
    public static string? FilterMismatchFolder(ProcessingProfile p) => p.FilterMismatchAction switch
    {
        FilterMismatchAction.ProcessedFolder => p.EffectiveProcessedFolder,
        FilterMismatchAction.CustomFolder when !string.IsNullOrWhiteSpace(p.FilterMismatchFolder) => p.FilterMismatchFolder!,
        _ => null,
    };

    /// <summary>The profile this processor works on.</summary>
    public ProcessingProfile Profile { get => profile; set => profile = value; }

    /// <summary>The profile's extraction rules, reloaded when their file changes.</summary>
    public ExtractionRules Recognition
    {
        get
        {
            // For a missing file .NET returns a fixed default time instead of throwing. The rules
            // are then loaded on first access and kept until the file appears.
            var stamp = File.GetLastWriteTimeUtc(profile.ExtractionRulesPath);
            if (rules == null || stamp != rulesStamp)
            {
                // If loading throws, the old rules and stamp stay in place and the exception
                // reaches the caller. In ProcessFile that routes the file to the error folder.
                rules = profile.LoadExtractionRules();
                rulesStamp = stamp;
            }

            return rules;
        }
    }

    /// <summary>Every settled PDF still waiting in the input folder.</summary>
    public List<string> PendingFiles()
    {
        // A missing input folder means nothing is pending, not an error.
        if (!Directory.Exists(profile.InputFolder))
        {
            return new List<string>();
        }

        // The profile pattern may match other files, so the ".pdf" extension is checked too.
        // IsSettled opens each candidate, and the result is ordered by full path ignoring case,
        // e.g. a.pdf, B.pdf, c.pdf.
        return Directory
            .GetFiles(profile.InputFolder, profile.FilePattern, SearchOption.TopDirectoryOnly)
            .Where(f => f.EndsWith(".pdf", System.StringComparison.OrdinalIgnoreCase) && IsSettled(f))
            .OrderBy(f => f, StringComparer.OrdinalIgnoreCase)
            .ToList();
    }

    /// <summary>
    /// True when the file is done being written: its last write is at least two seconds
    /// old and it opens exclusively with content.
    /// </summary>
    public static bool IsSettled(string path) => IsQuiet(path, FileShare.None);

    private static bool IsQuiet(string path, FileShare share)
    {
        try
        {
            // A file last written 1.5 seconds ago is skipped now and picked up on a later run.
            if (DateTime.UtcNow - File.GetLastWriteTimeUtc(path) < TimeSpan.FromSeconds(2))
            {
                return false;
            }

            using FileStream stream = new FileStream(path, FileMode.Open, FileAccess.Read, share);
            return stream.Length > 0;
        }
        catch (IOException)
        {
            return false;
        }
        catch (UnauthorizedAccessException)
        {
            return false;
        }
    }

    /// <summary>
    /// The known list against the PDFs currently in the folder: settled files that are
    /// not known yet, and known files that are no longer there.
    /// </summary>
    public static (List<string> New, List<string> Missing) CompareSampleFolder(string folder, IEnumerable<string> known)
    {
        // An unreadable folder returns two empty lists, the same answer as "nothing changed".
        string[] files;
        try
        {
            files = Directory.GetFiles(folder, "*.pdf", SearchOption.TopDirectoryOnly);
        }
        catch (IOException)
        {
            return (new List<string>(), new List<string>());
        }
        catch (UnauthorizedAccessException)
        {
            return (new List<string>(), new List<string>());
        }

        // Matching compares full path strings ignoring case. Known entries match only when they
        // are full paths in the form Directory.GetFiles returns.
        var knownSet = new HashSet<string>(known, StringComparer.OrdinalIgnoreCase);
        var present = new HashSet<string>(files, StringComparer.OrdinalIgnoreCase);
        // With known {X\a.pdf, X\b.pdf} and a folder holding a.pdf and c.pdf, New is [X\c.pdf] and
        // Missing is [X\b.pdf]. New uses FileShare.Read, so a file still open only for reading can
        // count as quiet.
        return (files
                .Where(f => !knownSet.Contains(f) && IsQuiet(f, FileShare.Read))
                .OrderBy(f => f, StringComparer.OrdinalIgnoreCase)
                .ToList(),
            knownSet
                .Where(k => !present.Contains(k))
                .ToList());
    }

    /// <summary>Recovers abandoned jobs, then processes every pending file; returns the number processed.</summary>
    /// <param name="results">Collects this profile's records into the same list.</param>
    public int ProcessPending(CancellationToken ct = default, List<FileResult>? results = null)
    {
        // Counts only files processed in this call; recovered jobs go into results but not into
        // the count.
        int n = 0;
        foreach (FileResult r in RecoverAbandonedJobs())
        {
            results?.Add(r);
        }

        foreach (string pdf in PendingFiles())
        {
            // Cancellation is checked between files only, so a file already in progress runs to
            // the end.
            if (ct.IsCancellationRequested)
            {
                break;
            }

            var fr = ProcessFile(pdf);
            // Busy and vanished files are marked NotProcessed, left out of results and not
            // counted. A locked profile's Skipped result is counted and returned but never logged.
            if (!fr.NotProcessed)
            {
                results?.Add(fr);
                n++;
            }
        }

        return n;
    }

    public FileResult ProcessFile(string pdf)
    {
        // Times the whole run for the log's DurationMs.
        var sw = Stopwatch.StartNew();
        var baseName = Path.GetFileNameWithoutExtension(pdf);
        // Each run gets its own folder under workRoot/profileId, named by local time plus six GUID
        // hex digits, so parallel runs can't collide. The finally block removes it.
        var workDir = Path.Combine(
            workRoot,
            profile.Id,
            DateTime.Now.ToString("yyyyMMdd-HHmmss") + '_' + Guid.NewGuid().ToString("N").Substring(0, 6));
        FileStream? src = null;
        // Starts as the input path and changes to the working copy once it exists. The catch
        // block's marker check reads whichever one it holds at that point.
        string converted = pdf;
        OpenJob? journal = null;

        // Every logged outcome passes through here: at most ten reasons go into the log. A job
        // record still held is completed, so the journal no longer treats it as open.
        FileResult write_log_and_return(FileResult result)
        {
            log.Add(new LogEntry
            {
                Profile = profile.Name,
                File = Path.GetFileName(pdf),
                Outcome = result.Outcome,
                Reasons = result.Reasons.Take(10).ToList(),
                InvoiceNo = result.Conversion?.Model.InvoiceNo ?? string.Empty,
                Gross = result.Conversion?.Model.Gross,
                OutputPath = result.OutputPath,
                MovedTo = result.MovedTo,
                DurationMs = sw.ElapsedMilliseconds,
                Tasks = result.Tasks.Select(tr => tr.ToString()).ToList(),
            });
            if (journal != null)
            {
                jobJournal.Complete(journal);
            }

            return result;
        }

        try
        {
            // Returns before opening the file, so the input stays, nothing is journaled and
            // nothing is logged.
            if (profile.Locked)
            {
                return new FileResult(pdf, FileOutcome.Skipped, null, null, null,
                    new List<string> { "Profil gesperrt: " + profile.LockReason });
            }

            try
            {
                // Held open for the whole run; the Delete share still lets the file be moved.
                src = new FileStream(pdf, FileMode.Open, FileAccess.Read, FileShare.Delete);
            }
            catch (Exception ex) when (ex is FileNotFoundException or DirectoryNotFoundException)
            {
                return new FileResult(pdf, FileOutcome.Skipped, null, null, null,
                    new List<string> { "Datei wurde inzwischen von einem anderen Prozess aus dem Eingangsordner übernommen." })
                {
                    NotProcessed = true,
                };
            }
            catch (Exception ex) when (ex is IOException or UnauthorizedAccessException)
            {
                return new FileResult(pdf, FileOutcome.Skipped, null, null, null,
                    new List<string> { "Die Datei wird gerade von einem anderen Prozess verarbeitet oder ist in einem anderen Programm geöffnet; sie bleibt für den nächsten Durchlauf liegen." })
                {
                    NotProcessed = true,
                };
            }

            // The pipeline works on a copy in "quelle", so the input is only read and can be moved
            // while its copy is processed.
            converted = Path.Combine(workDir, "quelle", Path.GetFileName(pdf));
            Directory.CreateDirectory(Path.GetDirectoryName(converted)!);
            using (var copy = File.Create(converted))
            {
                src.CopyTo(copy);
            }

            // Hash of the copied bytes; used for the duplicate check, the journal record and the
            // register entry.
            string hash = DeliveredRegistry.FileHash(converted);

            // Embedding is set only for the ZUGFeRD EN 16931 format. Signed PDFs are rejected
            // unless the profile allows them.
            var options = new ConversionOptions
            {
                OutputDirectory = workDir,
                BaseName = baseName,
                Embed = profile.OutputFormat == OutputFormat.ZugferdEn16931,
                XRechnung = profile.OutputFormat == OutputFormat.XRechnung,
                RejectWarnings = profile.RejectWarnings,
                RejectSignedPdf = !profile.ProcessSignedInvoices,
            };
            var result = InvoicePipeline.Process(converted, Recognition, options);

            // Consumed only after the pipeline returns. If Process throws, the marker survives for
            // the next run, but a filtered or rejected file still uses it up.
            var requeued = ConsumeRequeueMarker(pdf);

            var normalizedText = result.NormalizedText;
            // The filter is checked before the pipeline's rejection, so a non-matching file counts
            // as filtered even when the pipeline rejected it.
            var filterReport = ProfileFilter.Explain(profile, pdf, result.Model, normalizedText);
            if (!filterReport.Matched)
            {
                var filterReasons = new List<string> { "Explizit nicht verarbeitet (:SKIPPED): " + ProfileFilter.Reason(profile.Filter, filterReport) };
                var filteredTo = SettleFilterMismatch(pdf, result, filterReasons);
                return write_log_and_return(new FileResult(pdf, FileOutcome.Filtered, null, filteredTo, result, filterReasons));
            }

            if (result.Rejected)
            {
                var rejectionReasons = result.RejectionReasons.ToList();
                return write_log_and_return(new FileResult(pdf, FileOutcome.Rejected, null,
                    Reject(pdf, result, rejectionReasons, "Abgelehnt"), result, rejectionReasons));
            }

            // Already delivered earlier; a file the operator requeued skips the check.
            if (!requeued)
            {
                var match = FindDelivered(result.Model, hash);
                if (match != null)
                {
                    var duplicateReasons = new List<string> { DeliveredRegistry.Reason(match, result.Model.InvoiceNo, result.Model.InvoiceDate, result.Model.Gross) };
                    return write_log_and_return(new FileResult(pdf, FileOutcome.Rejected, null,
                        Reject(pdf, result, duplicateReasons, "Abgelehnt"), result, duplicateReasons));
                }
            }

            // Serves the output PDF when the pipeline made one, else the XML. For input "R-17.pdf"
            // with only XML, outName is "R-17.xml".
            string toServe = result.OutputPdfPath ?? result.XmlPath;
            string outName = baseName + (result.OutputPdfPath != null ? ".pdf" : ".xml");

            // Training mode sends everything to a review subfolder and does not touch the register
            // or run tasks.
            if (profile.InTraining)
            {
                var dir = Path.Combine(profile.EffectiveReviewFolder, baseName);
                // If review/R-17 exists, the folder becomes review/R-17_2.
                dir = UniqueDirectory(dir);
                Directory.CreateDirectory(Path.Combine(dir, "original"));

                FileLockRetry.Move(toServe, Path.Combine(dir, outName), true);
                if (result.OutputPdfPath != null)
                {
                    // With a PDF output, the XML is copied as well, so the review folder holds
                    // both.
                    File.Copy(result.XmlPath, Path.Combine(dir, Path.GetFileName(result.XmlPath)), true);
                }
                // Extraction report and field dump ride along to the review folder.
                File.Copy(result.ReportPath, Path.Combine(dir, Path.GetFileName(result.ReportPath)), true);
                File.Copy(result.FieldsPath, Path.Combine(dir, Path.GetFileName(result.FieldsPath)), true);

                var reviewOrig = Path.Combine(dir, "original", Path.GetFileName(pdf));
                // Journaled from the output onwards, like the live path.
                journal = new OpenJob
                {
                    ProfileId = profile.Id,
                    Stage = OpenJobStage.OutputFiled,
                    InputPath = pdf,
                    FileHash = hash,
                    OutputPath = dir,
                    IsReview = true,
                    InvoiceNo = result.Model.InvoiceNo,
                    Gross = result.Model.Gross,
                };
                jobJournal.Write(journal);
                // If the original can't be moved, the review folder is removed and the record
                // closed before rethrowing. The outer catch then sends the input to the error
                // folder, because journal is null.
                try
                {
                    FileLockRetry.Move(pdf, reviewOrig, true);
                }
                catch
                {
                    try { Directory.Delete(dir, true); } catch { /* best effort */ }
                    jobJournal.Complete(journal);
                    journal = null;
                    throw;
                }

                // Completed here and cleared, so write_log_and_return doesn't complete it a second
                // time.
                jobJournal.Complete(journal);
                journal = null;
                return write_log_and_return(new FileResult(pdf, FileOutcome.Review, Path.Combine(dir, outName), reviewOrig,
                    result, BuyerReferenceNotes(result)));
            }

            var notes = new List<string>();
            // These notes are read from the working copy of the input, not from the output.
            if (PdfEmbedder.TryLoadEmbedded(converted, out _) != null)
            {
                notes.Add("XML eingebettet (PDF/A-3)");
            }

            if (result.OutputPdfPath != null)
            {
                notes.AddRange(PdfFileMarkers.NotesForEmbeddedOutput(converted));
            }

            notes.AddRange(BuyerReferenceNotes(result));

            Directory.CreateDirectory(profile.OutputFolder);
            // Never overwrites: if out/R-17.pdf exists, the output becomes out/R-17_2.pdf.
            var outputPath = MoveUnique(toServe, Path.Combine(profile.OutputFolder, outName));

            // One journal record per job from here: the output is real.
            journal = new OpenJob
            {
                ProfileId = profile.Id,
                Stage = OpenJobStage.OutputFiled,
                InputPath = pdf,
                FileHash = hash,
                OutputPath = outputPath,
                InvoiceNo = result.Model.InvoiceNo,
                Gross = result.Model.Gross,
            };
            jobJournal.Write(journal);

            // Original to the processed folder.
            string movedOrig;
            try
            {
                Directory.CreateDirectory(profile.EffectiveProcessedFolder);
                movedOrig = UniquePath(Path.Combine(profile.EffectiveProcessedFolder, Path.GetFileName(pdf)));
                // If this move fails, the catch deletes the output and closes the record before
                // rethrowing. The outer catch then moves the input to the error folder with a
                // "Fehler" reason file.
                FileLockRetry.Move(pdf, movedOrig, true);
            }
            catch
            {
                // Input untouched: take the output back, otherwise a later run would
                // deliver it a second time.
                try { File.Delete(outputPath); } catch { /* best effort */ }
                jobJournal.Complete(journal);
                journal = null;
                throw;
            }

            // Set to null so the finally block doesn't dispose it again.
            src.Dispose(); // the source has been moved
            src = null;
            // Registered only after the original has left the input folder, so later runs
            // recognise this invoice as delivered.
            registry.Add(profile.Id, new DeliveredInvoice
            {
                InvoiceNo = result.Model.InvoiceNo, InvoiceDate = result.Model.InvoiceDate, Gross = result.Model.Gross,
                FileHash = hash, File = Path.GetFileName(pdf), OutputPath = outputPath,
            });
            // Rewritten at OriginalFiled, so a failure from here on is reported with the output
            // and processed paths. Recovery reports it as delivered with its tasks interrupted.
            journal.Stage = OpenJobStage.OriginalFiled;
            journal.ProcessedPath = movedOrig;
            jobJournal.Write(journal);

            // Task chain; tasks may retarget CurrentFile.
            var ctx = new TaskContext
            {
                CurrentFile = outputPath,
                Xml = result.Xml,
                OriginalPdf = movedOrig,
                ReportPath = result.ReportPath,
                OriginalFileName = baseName,
                ProfileName = profile.Name,
                ProfileId = profile.Id,
                ReceiptLeftText = Recognition.Seller.Name,
            };
            var taskResults = Environment != null
                ? TaskRunner.Run(profile, ctx, Environment)
                : new List<TaskResult>();

            return write_log_and_return(new FileResult(pdf, FileOutcome.Delivered, ctx.CurrentFile, movedOrig, result, notes)
            {
                Tasks = taskResults,
            });
        }
        catch (Exception ex)
        {
            // A step that fails after the invoice was filed is reported with a short note.
            var message = ex.Message.Contains("nach Schritt", System.StringComparison.OrdinalIgnoreCase)
                && File.Exists(converted) && PdfFileMarkers.Read(converted).Item2
                ? "Besonderheiten: E-Rechnung ist erstellt registriert, weitere Schritte fehlgeschlagen"
                : ex.Message;
            // The original is already filed, so nothing is moved to the error folder. The result
            // points at the journal's paths, and the log helper closes the record.
            if (journal != null && journal.Stage == OpenJobStage.OriginalFiled)
            {
                return write_log_and_return(new FileResult(pdf, FileOutcome.Error, journal.OutputPath, journal.ProcessedPath, null,
                    new List<string> { message }));
            }

            // Best effort: the failed file goes to the error folder with its reasons.
            string? errorPath = null;
            try
            {
                // Moves the input to the error folder with the message and the full exception
                // text; no report copies, since no result is passed. If this fails too, errorPath
                // stays null and the input stays where it was.
                errorPath = Reject(pdf, null, new[] { message, ex.ToString() }, "Fehler");
            }
            catch { }

            return write_log_and_return(new FileResult(pdf, FileOutcome.Error, null, errorPath, null,
                new List<string> { message }));
        }
        finally
        {
            // Runs for every exit, early returns included. It releases the input handle, then
            // removes the work folder; a locked one is left behind.
            src?.Dispose();
            try
            {
                if (Directory.Exists(workDir))
                {
                    Directory.Delete(workDir, true);
                }
            }
            catch
            {
                /* leave the work folder if it's locked */
            }
        }
    }

    private DeliveredMatch? FindDelivered(InvoiceModel model, string hash)
    {
        // Called before every lookup with the profile's id, name and the log.
        registry.EnsureSeeded(profile.Id, profile.Name, log);
        return registry.Find(profile.Id, model.InvoiceNo, model.InvoiceDate, model.Gross, hash);
    }

    /// <summary>
    /// Settles every job of this profile that was left open: an output whose unchanged
    /// original is still in the input folder is taken back so the file is processed again;
    /// a filed job is reported as delivered with its tasks interrupted; an output whose
    /// original is gone is reported as an error.
    /// </summary>
    private List<FileResult> RecoverAbandonedJobs()
    {
        var recovered = new List<FileResult>();
        // Each record is handled in its own try. A failure is written to the error log and the
        // record is not completed, so the next start tries again.
        foreach (var j in jobJournal.Abandoned(profile.Id))
        {
            try
            {
                // The output was filed but the unchanged input is still waiting. The output, a
                // file or a review folder, is removed and only a diagnostics note is written. The
                // pending loop in the same ProcessPending call then processes the file again.
                if (j.Stage == OpenJobStage.OutputFiled && File.Exists(j.InputPath)
                    && HasSameContent(j.InputPath, j.FileHash))
                {
                    if (j.IsReview)
                    {
                        if (Directory.Exists(j.OutputPath))
                        {
                            Directory.Delete(j.OutputPath, true);
                        }
                    }
                    else if (File.Exists(j.OutputPath))
                    {
                        File.Delete(j.OutputPath);
                    }

                    DiagnosticsLog.Write(LogsRoot(),
                        "später-eingeliefert-reset",
                        $"{Path.GetFileName(j.InputPath)}: nochmals in den Eingabeordner gelegt → wird erneut erfasst; " +
                        $"die bisher bereitgelegte Ausgabe ({j.OutputPath}) wurde zurückgenommen");
                }
                else if (!j.IsReview || j.Stage == OpenJobStage.OutputFiled)
                {
                    var filed = j.Stage == OpenJobStage.OriginalFiled;
                    var reasons = new List<string>();
                    var tasks = new List<TaskResult>();
                    if (filed)
                    {
                        // Tasks are not rerun. The first active task is reported as interrupted,
                        // or, with none active, a note says so.
                        var firstTask = profile.Tasks.FirstOrDefault(t => t.Active);
                        if (firstTask == null)
                        {
                            reasons.Add("keine aktive Aufgabe konfiguriert");
                        }
                        else
                        {
                            reasons.Add("nicht ausgeführt (Folge-Aufgaben abgebrochen)");
                            tasks.Add(new TaskResult(firstTask.Type, TaskOutcome.Error,
                                "während der Verarbeitung unterbrochen — durch Neustart ausgelöst"));
                        }
                    }
                    else
                    {
                        // Not filed and the input is missing or changed: the output stays in place
                        // and the job is reported as an error.
                        reasons.Add("Eingangsdatei war beim Neustart nicht mehr da — deshalb zugestellt, aber nicht mehr weitergeschaltet: " + j.OutputPath + ")");
                    }

                    var fr = new FileResult(j.InputPath, filed ? FileOutcome.Delivered : FileOutcome.Error, j.OutputPath, filed ? j.ProcessedPath : null, null, reasons)
                    {
                        Tasks = tasks,
                    };
                    log.Add(new LogEntry
                    {
                        Profile = profile.Name,
                        File = Path.GetFileName(j.InputPath),
                        Outcome = fr.Outcome,
                        Reasons = reasons,
                        InvoiceNo = j.InvoiceNo,
                        Gross = j.Gross,
                        OutputPath = j.OutputPath,
                        MovedTo = fr.MovedTo,
                        Tasks = tasks.Select(tr => tr.ToString()).ToList(),
                    });
                    recovered.Add(fr);
                }

                // Closed only after it was handled without an exception.
                jobJournal.Complete(j);
            }
            catch (Exception ex)
            {
                ErrorLog.Write("Übernahme beim Start", ex);
            }
        }
        return recovered;
    }

    /// <summary>True when the file's hash equals the recorded one.</summary>
    private static bool HasSameContent(string path, string hash)
    {
        try
        {
            // An empty recorded hash never matches. A read failure also returns false, so the job
            // is reported instead of taken back.
            return hash.Length > 0
                && string.Equals(DeliveredRegistry.FileHash(path), hash, StringComparison.OrdinalIgnoreCase);
        }
        catch
        {
            return false;
        }
    }

    /// <summary>
    /// Moves a file into the profile's error folder, copies the report and the field dump
    /// next to it and writes a text file with <paramref name="classification"/> as its
    /// headline and every reason; returns the file's new path.
    /// </summary>
    private string Reject(string pdf, ConversionResult? result, IEnumerable<string> reasons, string classification)
    {
        Directory.CreateDirectory(profile.EffectiveErrorFolder);
        // Reason files are named after the unique destination. If error/R-17.pdf exists, the input
        // becomes R-17_2.pdf, next to R-17_2_Befunde.txt, R-17_2_Felder.txt and
        // R-17_2_Abgelehnt.txt.
        var dest = UniquePath(Path.Combine(profile.EffectiveErrorFolder, Path.GetFileName(pdf)));
        var destBase = Path.GetFileNameWithoutExtension(dest);

        FileLockRetry.Move(pdf, dest, true);
        if (result != null)
        {
            if (File.Exists(result.ReportPath))
            {
                File.Copy(result.ReportPath, Path.Combine(profile.EffectiveErrorFolder, destBase + "_Befunde.txt"), true);
            }
            if (File.Exists(result.FieldsPath))
            {
                File.Copy(result.FieldsPath, Path.Combine(profile.EffectiveErrorFolder, destBase + "_Felder.txt"), true);
            }
        }

        // Classification headline plus every reason.
        var text = new StringBuilder();
        // Headline: classification, profile name and local time to the minute.
        text.AppendLine($"{classification}: {profile.Name}, {DateTime.Now:yyyy-MM-dd HH:mm}");
        text.AppendLine("Quelldatei: " + Path.GetFileName(pdf));
        text.AppendLine();
        foreach (var reason in reasons)
        {
            text.AppendLine("• " + reason);
        }

        // Written as UTF-8 without a byte order mark, replacing any older file of that name.
        File.WriteAllText(Path.Combine(profile.EffectiveErrorFolder, destBase + "_" + classification + ".txt"), text.ToString(), new UTF8Encoding(false));
        return dest;
    }

    /// <summary>Move with collision as <see cref="UniquePath"/>.</summary>
    private static string MoveUnique(string source, string path)
    {
        // Moves without overwrite. If the chosen name appeared after UniquePath checked it and
        // both files exist, the next free name is tried. After 20 retries the exception reaches
        // the caller, as does any other failure.
        int attempts = 0;
        while (true)
        {
            var candidate = UniquePath(path);
            try
            {
                FileLockRetry.Move(source, candidate, false);
                return candidate;
            }
            catch (IOException) when (attempts < 20
                && File.Exists(candidate) && File.Exists(source))
            {
                // The name was taken in the meantime: try the next free one.
                attempts++;
            }
        }
    }

    /// <summary>A free file name next to <paramref name="path"/>: name.ext, name_2.ext, ...</summary>
    public static string UniquePath(string path)
    {
        // Only files are checked, not folders. If a.pdf and a_2.pdf exist, the result is a_3.pdf.
        // Checking and using the name are separate steps, which is why MoveUnique retries.
        if (!File.Exists(path))
        {
            return path;
        }

        var folder = Path.GetDirectoryName(path)!;
        var name = Path.GetFileNameWithoutExtension(path);
        var ext = Path.GetExtension(path);
        for (int n = 2; ; n++)
        {
            var candidate = Path.Combine(folder, $"{name}_{n}{ext}");
            if (!File.Exists(candidate))
            {
                return candidate;
            }
        }
    }

    /// <summary>A free folder name: name, name_2, ....</summary>
    public static string UniqueDirectory(string path)
    {
        if (!Directory.Exists(path))
        {
            return path;
        }

        // The suffix is appended to the whole path, e.g. review/R-17 becomes review/R-17_2. Only
        // folders are checked.
        for (int n = 2; ; n++)
        {
            var candidate = $"{path}_{n}";
            if (!Directory.Exists(candidate))
            {
                return candidate;
            }
        }
    }
}
