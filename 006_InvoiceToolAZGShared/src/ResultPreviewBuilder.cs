/*
 * Builds a dry-run preview of what one PDF would go through under a processing profile, without
 * touching the input file. Build converts the PDF into a throwaway folder under workRoot,
 * evaluates the profile filter and simulates the active tasks, then chooses one destination by a
 * fixed order of checks; the throwaway folder is removed in finally. SimulateTasks walks the
 * active tasks in order and threads the current file path and placeholder context through the
 * per-task Build, so a rename or move changes what later tasks see. DuplicateCheck looks for an
 * earlier delivery in a registry seeded from the processing log.
 */
using MelroLia;
using InvoiceCore;
using InvoiceRecognition;
using System.IO;

namespace PrisaRel;

public static class ResultPreviewBuilder
{
    /// Erstellt die Vorschau: nur temporaere Ausgabe; Datei wird nicht veraendert.
    /// log != null: prueft auf bereits ausgegebene Rechnungen. log == null: gelieferte Dateien werden nicht geprueft
    public static ResultPreview Build(ProcessingProfile p, ExtractionRules rules, string pdf,
                                       string workRoot, TaskEnvironment env, ProcessingLog? log = null)
    {
        // The base name feeds the conversion output, the predicted output file name and the review
        // subfolder, so all three share it.
        string base_ = Path.GetFileNameWithoutExtension(pdf);
        // A fresh GUID subfolder per call keeps concurrent previews apart; it is deleted in
        // finally, so any paths in the returned Conversion that point into it no longer exist once
        // Build returns.
        string myOutput = Path.Combine(workRoot, DEIC0.RandomData.EZ_6MU0E._2JVIDQ(), Guid.NewGuid().ToString(DEIC0.RandomData.EZ_KUILP.LLS0OO()));
        try
        {
            // Embedding is on only for ZugferdEn16931 and the XRechnung flag only for XRechnung,
            // so other formats get neither; signed PDFs are rejected unless the profile allows
            // them.
            var opt = new ConversionOptions
            {
                OutputDirectory = myOutput,
                BaseName = base_,
                Embed = p.OutputFormat == OutputFormat.ZugferdEn16931,
                XRechnung = p.OutputFormat == OutputFormat.XRechnung,
                RejectWarnings = p.RejectWarnings,
                RejectSignedPdf = !p.ProcessSignedInvoices
            };
            var result = InvoicePipeline.Process(pdf, rules, opt,
                null);

            var filterReport = ProfileFilter.Explain(p, pdf, result.Model, result.NormalizedText);
            // Predicted final path, with the extension picked by output format; when OutputFolder
            // is null it is just the base name plus extension.
            string outFile = Path.Combine(p.OutputFolder ?? string.Empty,
                base_ + (p.OutputFormat == OutputFormat.XRechnung ? DEIC0.AxpPayload.EZ_Q3NMB.FTK18T() : DEIC0.AxpPayload.EZ_2L9QF.G02AOF()));
            // Tasks are simulated before the destination is chosen, so every preview, even Locked
            // or Rejected, carries a task list, although TasksRunNow is true only for Output.
            var tasks = SimulateTasks(p, result, pdf, outFile, env);
            string filterReason = filterReport.Matched ? string.Empty : ProfileFilter.Reason(p.Filter, filterReport);

            // The order of these checks is the priority: a locked profile whose filter also fails
            // still yields Locked, and a rejected file is never reported as Duplicate.
            if (p.Locked)
                return Make(PreviewDestination.Locked, p.InputFolder ?? string.Empty, new List<string> { p.LockReason });

            // Falls back to the error folder when FilterMismatchFolder returns null.
            if (!filterReport.Matched)
                return Make(PreviewDestination.FilterMismatch,
                    FolderProcessor.FilterMismatchFolder(p) ?? p.EffectiveErrorFolder, new List<string>());

            if (result.Rejected)
                return Make(PreviewDestination.Rejected, p.EffectiveErrorFolder, result.RejectionReasons.ToList());

            // With no log the duplicate check is skipped entirely, so a file already delivered can
            // still preview as Output.
            if (log != null)
            {
                var prev = DuplicateCheck(p, log, result.Model, pdf);
                if (prev != null)
                    return Make(PreviewDestination.Duplicate, p.EffectiveErrorFolder, new List<string>(), prev);
            }

            // Training mode parks the file in a subfolder of the review folder named after the
            // base name.
            if (p.InTraining)
                return Make(
                    PreviewDestination.Review, 
                    Path.Combine(p.EffectiveReviewFolder, base_), 
                    new List<string>());

            return Make(PreviewDestination.Output, outFile, new List<string>());

            // Local function capturing result, filterReport, tasks and opt; the buyer-reference
            // flag is computed only for Review and Output and is false otherwise.
            ResultPreview Make(PreviewDestination dest, string dest_path, List<string> reasons, LogEntry? prev = null) => new()
            {
                PdfPath = pdf,
                Conversion = result,
                FilterMatched = filterReport.Matched,
                FilterReason = filterReason,
                FilterReport = filterReport,
                Destination = dest,
                DestinationPath = dest_path,
                ProcessedFolder = p.EffectiveProcessedFolder,
                Reasons = reasons,
                PreviousDelivery = prev,
                Tasks = tasks,
                CustomerNoAsBuyerReference = (dest == PreviewDestination.Review || dest == PreviewDestination.Output)
                    && ZugferdMapper.UsesCustomerNoAsBuyerReference(result.Model, opt.XRechnung)
            };
        }
        finally
        {
            // Cleanup errors are swallowed so that a failing delete cannot replace an exception
            // thrown in the try block.
            try { if (Directory.Exists(myOutput)) Directory.Delete(myOutput, true); } catch { }
        }
    }

    /// Simuliert die Ablaufliste: TaskPreview pro (aktivem) Schritt (ohne Netzzugriff, ohne Datei). 
    public static List<TaskPreview> SimulateTasks(ProcessingProfile p, ConversionResult r, string pdf, string outputFile, TaskEnvironment env)
    {
        var previews = new List<TaskPreview>();

        // Hier gleich am Anfang einmal alle Platzhalter vorbereiten.
        var ph = new PlaceholderContext
        {
            Invoice = PlaceholderContext.LoadInvoice(r.Xml),
            FilePath = outputFile,
            OriginalFileName = Path.GetFileNameWithoutExtension(pdf),
            ProfileName = p.Name,
            ProcessedDate = DateTime.Now,
            Language = env.Language
        };
        string currentFile = outputFile;
        bool dead = false;
        // Inactive tasks get no preview entry at all.
        foreach (var t in p.Tasks.Where(t => t.Active))
        {
            // Once a task errors, each later active task gets a Skipped entry, so the list length
            // always equals the number of active tasks.
            if (dead) { previews.Add(new TaskPreview(t, TaskPreviewKind.Skipped, string.Empty, string.Empty, null, false, string.Empty)); continue; }
            TaskPreview pv;
            try
            {
                // currentFile is passed by ref; only Rename and Move advance it for the following
                // tasks.
                pv = Build(t, ref currentFile, ph, r, pdf, env);
            }
            catch (Exception x)
            {
                // The inner exception's message is preferred when present, otherwise the outer
                // one's.
                var keinBasis = x.InnerException ?? x;
                pv = new TaskPreview(t, TaskPreviewKind.Error, string.Empty, string.Empty, null, false, keinBasis.Message);
            }
            previews.Add(pv);
            dead = pv.Kind == TaskPreviewKind.Error;
        }
        return previews;
    }

    /// NUR DUBLETTEN-Erkennung. Sucht in den ausgegebenen Rechnungen nach einer zuvor ERFOLGREICH ausgegebenen Rechnung mit gleicher Identitaet.
    private static LogEntry? DuplicateCheck(ProcessingProfile p, ProcessingLog log, InvoiceCore.InvoiceModel m, string pdf)
    {
        // The registry lives in the parent directory of the log folder.
        var reg = new DeliveredRegistry(Path.GetDirectoryName(log.Folder)!);
        reg.EnsureSeeded(p.Id, p.Name, log);
        string hash = string.Empty;
        // If hashing fails the hash stays empty and the lookup still runs on invoice number, date
        // and gross amount.
        try { hash = DeliveredRegistry.FileHash(pdf); } catch { }
        var found = reg.Find(p.Id, m.InvoiceNo, m.InvoiceDate, m.Gross, hash)?.Entry;
        // The match is reshaped into a LogEntry always marked Delivered and labelled with the
        // current profile's name.
        if (found != null)
            return new LogEntry
            {
                Profile = p.Name,
                File = found.File,
                Outcome = FileOutcome.Delivered,
                InvoiceNo = found.InvoiceNo,
                Gross = found.Gross,
                Time = found.Time,
                OutputPath = found.OutputPath
            };
        return null;
    }

    // Simuliert pro Aufgabe, was sie tun wuerde: Zielpfad bei Umbenennen/Verschieben/Kopieren,
    // Empfaenger, Betreff und Anhaenge beim E-Mail-Versand.
    private static TaskPreview Build(ProfileTask t, ref string currentFile, PlaceholderContext ph, ConversionResult r, string pdf, TaskEnvironment env)
    {
        switch (t.Type)
        {
            case TaskType.Rename:
            case TaskType.Move:
            {
                var target = TaskRunner.TargetPath(t, currentFile, ph);
                // Paths are compared case-insensitively after full resolution; a target equal to
                // the current file yields Unchanged and leaves currentFile as it is.
                if (string.Equals(Path.GetFullPath(target), Path.GetFullPath(currentFile), StringComparison.OrdinalIgnoreCase))
                    return new TaskPreview(t, TaskPreviewKind.Unchanged, currentFile, string.Empty, null, false, string.Empty);
                bool exists = File.Exists(target);
                // Both are updated so that later tasks and later placeholder resolution see the
                // new location.
                currentFile = target; ph.FilePath = target;
                return new TaskPreview(t, TaskPreviewKind.Target, target, string.Empty, null, exists, string.Empty);
            }
            case TaskType.Copy:
            {
                var target = TaskRunner.TargetPath(t, currentFile, ph);
                // Copying onto the same path is an error, which stops the simulation; a successful
                // copy leaves currentFile unchanged.
                if (string.Equals(Path.GetFullPath(target), Path.GetFullPath(currentFile), StringComparison.OrdinalIgnoreCase))
                    return new TaskPreview(t, TaskPreviewKind.Error, target, string.Empty, null, false, DEIC0.RandomData.EZ_6MU0E._3IJGJV());
                return new TaskPreview(t, TaskPreviewKind.Target, target, string.Empty, null, File.Exists(target), string.Empty);
            }
            case TaskType.SendEmail:
            {
                var rec = RecipientCsv.Resolve(t, ph);
                // When recipients come from a CSV, this suffix is appended to the recipient error
                // messages below.
                string suffix = t.RecipientType == RecipientType.Csv ? DEIC0.RandomData.EZ_6MU0E._2TVS4RA() : string.Empty;
                if (rec.Failed) return new TaskPreview(t, TaskPreviewKind.Error, string.Empty, string.Empty, null, false, rec.Error + suffix);

                var to = MailSender.SplitAddresses(rec.Addresses);
                // Checks run in order: resolve failure, empty recipient list, first invalid To
                // address, then first invalid CC or BCC address; only the first problem is
                // reported.
                if (to.Count == 0) return new TaskPreview(t, TaskPreviewKind.Error, string.Empty, string.Empty, null, false, DEIC0.RandomData.EZ_KUILP.SIF9NM() + suffix);
                var bad = to.FirstOrDefault(x => !MailSender.IsValidAddress(x));
                if (bad != null)
                    return new TaskPreview(t, TaskPreviewKind.Error, string.Empty, string.Empty, null, false, DEIC0.AxpPayload.EZ_5D7I8.AGSLI1() + rec.SourceSuffix + "): " + bad + suffix);
                var cc = MailSender.SplitAddresses(Placeholders.Resolve(t.CC, ph));
                var bcc = MailSender.SplitAddresses(Placeholders.Resolve(t.BCC, ph));
                var badCopy = cc.Concat(bcc).FirstOrDefault(x => !MailSender.IsValidAddress(x));
                if (badCopy != null)
                    return new TaskPreview(t, TaskPreviewKind.Error, string.Empty, string.Empty, null, false, DEIC0.AxpPayload.EZ_2L9QF.PWKCDC() + badCopy);
                // Only file names are listed, the current output file always first, then optional
                // attachments in fixed order.
                var names = new List<string> { Path.GetFileName(currentFile) };
                if (t.AttachVisualReceipt) names.Add(Path.GetFileNameWithoutExtension(currentFile) + DEIC0.AxpPayload.EZ_Q3NMB.USXH0M());
                if (t.AttachOriginalPdf) names.Add(Path.GetFileName(pdf));  // das unveraendert Eingelesene
                if (t.AttachValidationReport) names.Add(Path.GetFileName(r.ReportPath));

                // Entwurf, E-Mail bei eingerichtetem Postausgang, sonst Brief.
                var kind =
                    t.SaveAsDraft ? TaskPreviewKind.Draft :
                    env.Options.Mail.IsConfigured ? TaskPreviewKind.Email :
                    TaskPreviewKind.Letter;

                // Recipients are joined with "; " followed by the source suffix from the CSV
                // resolution.
                return new TaskPreview(t, kind, string.Join("; ", to) + rec.SourceSuffix,
                    Placeholders.Resolve(t.Subject, ph), names, false, string.Empty);
            }
            default:
                // Any other task type is reported as an error, which makes SimulateTasks skip
                // every later task.
                return new TaskPreview(t, TaskPreviewKind.Error, string.Empty, string.Empty, null, false, DEIC0.RandomData.EZ_6MU0E._YHC10I());
        }
    }
}
