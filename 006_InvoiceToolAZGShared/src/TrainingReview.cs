/*
 * Manages the review buffer, where each subfolder holds one processed invoice waiting for a
 * decision. Pending scans the buffer root and builds one ReviewItem per usable subfolder. Confirm
 * or Reject then takes such an item, moves its files into the profile's target folders and deletes
 * the subfolder at the end. Confirm moves the output and reads the XML before moving the received
 * PDF. It can also record the invoice as delivered and run the profile's active tasks.
 */
using s2industries.ZUGFeRD;

namespace PrisaRel;

/// <summary>Lernpuffer: verarbeitete Rechnungen, die noch nicht bestätigt sind. Bestätigen speist das PDF ins Regressionsarchiv und triggert auf Wunsch die Aufgabenkette nach; Ablehnen legt Report/Fehlerlog in Fehler/.</summary>
public static class TrainingReview
{
    public sealed record ReviewItem(string Folder, string Stem, string OutputFile, string OriginalPdf, string? Xml, string? Report, string? Fields)
    {
        /// <summary>
        /// Read from the folder's local creation time on every access, so it fails once Cleanup has
        /// removed the folder.
        /// </summary>
        public DateTime Time { get => Directory.GetCreationTime(Folder); }
    }

    /// <summary>Ein Eintrag je Lernpuffer-Unterordner, neueste zuletzt.</summary>
    public static List<ReviewItem> Pending(ProcessingProfile p)
    {
        // Returns an empty list rather than throwing when the buffer root does not exist yet.
        var items = new List<ReviewItem>();
        var root = p.EffectiveReviewFolder;
        if (!Directory.Exists(root))
        {
            return items;
        }

        // Sorting by UTC creation time ascending puts the newest entry last.
        foreach (var folder in Directory.GetDirectories(root).OrderBy(Directory.GetCreationTimeUtc))
        {
            // The received original is the first PDF in the received subfolder; null if that
            // subfolder is missing.
            var received = Directory.Exists(Path.Combine(folder, Workdir.ReceivedSubdir))
                ? Directory.GetFiles(Path.Combine(folder, Workdir.ReceivedSubdir), "*.pdf").FirstOrDefault()
                : null;
            var stem = Path.GetFileName(folder);
            // A PDF in the folder is preferred as the output; otherwise the first XML whose name
            // does not end in .invoice.xml is used.
            var output = Directory.GetFiles(folder, "*.pdf").FirstOrDefault()
                ?? Directory.GetFiles(folder, "*.xml").FirstOrDefault(f => !f.EndsWith(".invoice.xml", StringComparison.OrdinalIgnoreCase));
            // Folders lacking either the received PDF or an output are skipped silently, so partly
            // written entries never appear.
            if (received is null || output is null)
            {
                continue;
            }

            // Xml is the first XML file in the folder and may be null; Report and Fields are
            // likewise optional.
            var xml = Directory.GetFiles(folder, "*.xml").FirstOrDefault()
                ?? (output.EndsWith(".xml", StringComparison.OrdinalIgnoreCase) ? output : null);
            items.Add(new ReviewItem(folder, stem, output, received,
                Xml: xml,
                Report: Directory.GetFiles(folder, "*" + ReportWriter.ReportSuffix).FirstOrDefault(),
                Fields: Directory.GetFiles(folder, "*.Werte.txt").FirstOrDefault()));
        }
        return items;
    }

    /// <summary>Eintrag bestätigt: Output → Ausgabe, empfangene Datei → Bearbeitet, XML → Beispielordner (Regressionsarchiv); optional Aufgabenkette. Lernpuffer-Ordner wird abgeräumt.</summary>
    public sealed record ConfirmResult(string OutputPath, string ProcessedPath, List<TaskResult> Tasks)
    {
        public List<string> Notes { get; init; } = [];
    }

    /// <summary>
    /// Without env, the delivered registry and the task chain are skipped; without store, the
    /// profile is not saved.
    /// </summary>
    public static ConfirmResult Confirm(ProcessingProfile p, ReviewItem item, ProfileStore? store = null, TaskEnvironment? env = null)
    {
        Directory.CreateDirectory(p.OutputFolder);
        var outPath = FolderProcessor.UniquePath(Path.Combine(p.OutputFolder, Path.GetFileName(item.OutputFile)));
        FileLockRetry.Move(item.OutputFile, outPath);

        // If the XML is the output itself, it was just moved, so its bytes must be read from
        // outPath instead of the old buffer path.
        var received = item.Xml is not null && string.Equals(item.Xml, item.OutputFile, StringComparison.OrdinalIgnoreCase)
            ? outPath
            : item.Xml;
        // An empty array stands for no XML; the later registry, note and task steps check
        // raw.Length before parsing.
        var raw = received is not null && File.Exists(received) ? File.ReadAllBytes(received) : [];
        // Eingang in den Beispielordner: dort liegen das PDF und die bestätigte Vergleichs-XML (Regressionsarchiv).
        Directory.CreateDirectory(p.SampleFolder);
        var sampleIn = Path.Combine(p.SampleFolder, Path.GetFileName(item.OriginalPdf));
        // File.Copy below does not overwrite, so a name clash in the sample folder is redirected
        // through UniquePath first.
        if (File.Exists(sampleIn))
        {
            sampleIn = FolderProcessor.UniquePath(sampleIn);
        }

        File.Copy(item.OriginalPdf, sampleIn);
        if (received is not null)
        {
            var confirmed = RegressionCheck.ConfirmedPathFor(sampleIn, p.SampleFolder);
            Directory.CreateDirectory(Path.GetDirectoryName(confirmed)!);
            // The confirmed comparison XML replaces any earlier one for the same sample PDF.
            File.Copy(received, confirmed, overwrite: true);
        }
        // Hash vor dem Move – der Mover kann den Originalordner bereits wegräumen.
        Directory.CreateDirectory(p.EffectiveProcessedFolder);
        var processed = FolderProcessor.UniquePath(Path.Combine(p.EffectiveProcessedFolder, Path.GetFileName(item.OriginalPdf)));
        string sourceHash = string.Empty;
        // On failure the hash stays empty and the registry entry is written without it.
        try { sourceHash = DeliveredRegistry.FileHash(item.OriginalPdf); } catch { /* Hash ist nur eine Zusatzhürde */ }
        FileLockRetry.Move(item.OriginalPdf, processed);
        // Geliefert-Register: die gelieferte Rechnung samt Hash der Original-PDF vermerken.
        if (env is not null)
        {
            try
            {
                // Only invoices with a non-empty invoice number are registered; any exception here
                // is logged and Confirm continues.
                var invoice = raw.Length > 0 ? PlaceholderContext.LoadInvoice(raw) : null;
                if (invoice is not null && !string.IsNullOrEmpty(invoice.InvoiceNo))
                {
                    new DeliveredRegistry(env.Root).Add(p.Id, new DeliveredInvoice
                    {
                        InvoiceNo = invoice.InvoiceNo,
                        InvoiceDate = invoice.InvoiceDate,
                        Gross = invoice.GrandTotalAmount,
                        FileHash = sourceHash,
                        File = Path.GetFileName(item.OriginalPdf),
                        OutputPath = outPath,
                    });
                }
            }
            catch (Exception registryEx)
            {
                ErrorLog.Write("Training-Geliefert", registryEx); // Register ist kein Abbruchgrund
            }
        }
        // Kundennummer als Käuferreferenz (BT-10) → Hinweis im Ergebnis.
        var notes = new List<string>();
        try
        {
            // The buyer-reference note is only checked for XRechnung output, and any error here
            // just leaves the list without that note.
            if (p.OutputFormat == OutputFormat.XRechnung && raw.Length > 0)
            {
                var invoice = PlaceholderContext.LoadInvoice(raw);
                if (invoice is not null && InvoiceCore.ZugferdMapper.UsesCustomerNoAsBuyerReference(invoice, true))
                {
                    notes.Add(InvoiceCore.ZugferdMapper.CustomerNoAsBuyerReferenceNote);
                }
            }
        }
        catch { /* Hinweis ist Best-effort */ }
        var tasks = new List<TaskResult>();
        // Tasks run only with an environment and at least one active task; the context points at
        // the moved output and the processed original.
        if (env is not null && p.Tasks.Any(t => t.Active))
        {
            var seller = string.Empty;
            try { seller = p.LoadExtractionRules().Seller.Name; } catch { /* Name ist nur für den Nachrichtentext */ }
            var ctx = new TaskContext
            {
                CurrentFile = outPath,
                Xml = raw,
                OriginalPdf = processed,
                ReportPath = item.Report,
                OriginalFileName = Path.GetFileNameWithoutExtension(item.OriginalPdf),
                ProfileName = p.Name,
                ProfileId = p.Id,
                ReceiptLeftText = seller,
            };
            tasks = TaskRunner.Run(p, ctx, env);
            // A task may move or rename the output, so the result reports wherever the chain left
            // it.
            outPath = ctx.CurrentFile;
        }

        // Cleanup runs last, after every file the steps above need has been moved or copied out of
        // the buffer folder.
        Cleanup(item.Folder);
        store?.Save(p);
        return new ConfirmResult(outPath, processed, tasks) { Notes = notes };
    }

    /// <summary>Eintrag abgelehnt: PDF samt Report/Felder/Log in Fehler ablegen, mit Begründung protokollieren. Liefert den Fehler-Pfad.</summary>
    public static string Reject(ProcessingProfile p, ReviewItem item, string reason)
    {
        // Only the received original is moved; the output and XML inside the buffer folder are
        // deleted by Cleanup without being kept.
        Directory.CreateDirectory(p.EffectiveErrorFolder);
        var target = FolderProcessor.UniquePath(Path.Combine(p.EffectiveErrorFolder, Path.GetFileName(item.OriginalPdf)));
        FileLockRetry.Move(item.OriginalPdf, target);
        // Report, field values and log are named after the moved PDF's final stem, so they stay
        // paired even when UniquePath renamed it.
        var targetStem = Path.GetFileNameWithoutExtension(target);
        if (item.Report is not null)
        {
            File.Copy(item.Report, Path.Combine(p.EffectiveErrorFolder, targetStem + ReportWriter.ReportSuffix), overwrite: true);
        }

        if (item.Fields is not null)
        {
            File.Copy(item.Fields, Path.Combine(p.EffectiveErrorFolder, targetStem + ".Werte.txt"), overwrite: true);
        }

        var log = Path.Combine(p.EffectiveErrorFolder, targetStem + ".error.log");
        // The timestamp uses round-trip format O, and the log is written as UTF-8 without a byte
        // order mark, overwriting any log of the same name.
        File.WriteAllText(log, $"Zeitpunkt: {DateTime.Now:O}\r\nAbgelehnt im Lernpuffer: {reason}\r\n",
            new System.Text.UTF8Encoding(false));

        Cleanup(item.Folder);
        return target;
    }

    private static void Cleanup(string folder)
    {
        try
        {
            // Recursive delete; any exception is swallowed, so a locked leftover folder does not
            // fail Confirm or Reject.
            Directory.Delete(folder, true);
        }
        catch
        {
            // Best-effort: ein Rest stört nicht.
        }
    }
}
