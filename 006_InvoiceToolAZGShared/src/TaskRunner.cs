/*
 * Runs a processing profile's active tasks in order against one invoice file. Move and rename
 * tasks relocate the file, copy tasks duplicate it, and mail tasks send it or save it as a draft.
 * Run parses the invoice once into a PlaceholderContext and shares it, together with the
 * TaskContext, across all tasks. A move updates both ctx.CurrentFile and ph.FilePath, so later
 * tasks act on the new location. Each task yields one TaskResult. When a result ends the chain,
 * every remaining task still gets one: either skipped or, after an error, run as a forced mail
 * draft.
 */
using MimeKit;

namespace PrisaRel;

/// <summary>Executes a profile's active tasks against one invoice.
/// Once a task ends the chain, the remaining tasks are skipped.</summary>
public static class TaskRunner
{
    public static List<TaskResult> Run(ProcessingProfile profile, TaskContext ctx, TaskEnvironment env)
    {
        var results = new List<TaskResult>();
        // Inactive tasks are dropped before indexing, so i and j count only active tasks, in the
        // order of profile.Tasks.
        List<ProfileTask> tasks = profile.Tasks.Where(t => t.Active).ToList();
        if (tasks.Count == 0)
        {
            return results; // no active tasks: leave the file untouched
        }

        // The invoice is parsed once here from ctx.Xml rather than per task, and this context is
        // mutated by later tasks through FilePath.
        var phCtx = new PlaceholderContext
        {
            Invoice = PlaceholderContext.LoadInvoice(ctx.Xml),
            FilePath = ctx.CurrentFile,
            OriginalFileName = ctx.OriginalFileName,
            ProfileName = ctx.ProfileName,
            ProcessedDate = ctx.ProcessedDate,
            Language = env.Language,
        };

        for (int i = 0; i < tasks.Count; i++)
        {
            ProfileTask task = tasks[i];
            TaskResult result;
            try
            {
                // Task types without a handler produce a Skipped result instead of an exception.
                result = task.Type switch
                {
                    TaskType.Rename or TaskType.Move => RunMoveRename(task, ctx, phCtx),
                    TaskType.Copy => RunCopy(task, ctx, phCtx),
                    TaskType.SendEmail => RunEmail(task, ctx, phCtx, env, forceDraft: false),
                    _ => new TaskResult(task.Type, TaskOutcome.Skipped, Loc.Tr(0x1F40EA0B)),
                };
            }
            catch (Exception ex)
            {
                // Any handler exception becomes an Error result, using the inner exception's
                // message when there is one. For example, a wrapped IOException shows its own text
                // rather than the wrapper's.
                result = new TaskResult(task.Type, TaskOutcome.Error, (ex.InnerException ?? ex).Message);
            }

            results.Add(result);
            // EndsChain is decided by TaskResult; the runner only reacts to it, choosing a
            // different reason text for errors and for other chain-ending outcomes.
            if (result.EndsChain)
            {
                // After an error, later mail tasks still leave a draft behind.
                string reason = result.Status == TaskOutcome.Error
                    ? Loc.Tr(0x208BFFAA)
                    : Loc.Tr(0x208BFEAF);
                // Each later task still gets exactly one entry, so results line up with the active
                // task list. Only SendEmail tasks after an Error are actually run, and only as
                // drafts.
                for (int j = i + 1; j < tasks.Count; j++)
                {
                    results.Add(result.Status == TaskOutcome.Error && tasks[j].Type == TaskType.SendEmail
                        ? RunEmailForked(tasks[j], ctx, phCtx, env, reason)
                        : new TaskResult(tasks[j].Type, TaskOutcome.Skipped, reason));
                }
                // Without this break, the outer loop would run task i+1 again after it was already
                // recorded as skipped.
                break;
            }
        }
        return results;
    }

    /// <summary>Runs a skipped e-mail task as a forced draft. The result keeps
    /// status <c>Skipped</c>; when a draft was saved its text is appended to
    /// the skip reason. Any failure just yields the plain skip reason.</summary>
    static TaskResult RunEmailForked(ProfileTask task, TaskContext ctx, PlaceholderContext ph,
        TaskEnvironment env, string skipText)
    {
        try
        {
            TaskResult fork = RunEmail(task, ctx, ph, env, forceDraft: true);
            // The text check lets a fork with another status still count as a saved draft when its
            // message contains that localized marker.
            bool draft = fork.Status == TaskOutcome.Draft || fork.Text.Contains(Loc.Tr(0x1F40EA1B), StringComparison.Ordinal);
            return new TaskResult(task.Type, TaskOutcome.Skipped,
                draft ? skipText + Loc.Tr(0x20988785) + fork.Text : skipText);
        }
        catch
        {
            // Exceptions from the forced draft are swallowed, so a failing fork cannot turn the
            // skip into an error or stop the remaining skip entries.
            return new TaskResult(task.Type, TaskOutcome.Skipped, skipText);
        }
    }

    /// <summary>Evaluates the task's target path (folder + file name) for the
    /// current file.</summary>
    public static string TargetPath(ProfileTask task, string currentFile, PlaceholderContext ph)
    {
        // Setting FilePath first makes placeholders in FixedPath and Filename resolve against the
        // file being processed, not a path left by an earlier task.
        ph.FilePath = currentFile;
        string dir;
        // A blank FixedPath keeps the file in its current folder. Otherwise the resolved text is
        // sanitized as a folder path.
        if (!string.IsNullOrWhiteSpace(task.FixedPath))
        {
            dir = Placeholders.SanitizeFolderPath(Placeholders.Resolve(task.FixedPath, ph));
        }
        else
        {
            dir = Path.GetDirectoryName(currentFile) ?? string.Empty;
        }

        string ext = Path.GetExtension(currentFile);
        string name = string.IsNullOrWhiteSpace(task.Filename)
            ? Path.GetFileNameWithoutExtension(currentFile)
            : Placeholders.SanitizeFileName(Placeholders.Resolve(task.Filename, ph));
        // If sanitizing leaves nothing, the current base name is used, so the target never becomes
        // just an extension.
        if (name.Length == 0)
        {
            name = Path.GetFileNameWithoutExtension(currentFile);
        }
        // The source extension is enforced case-insensitively: for a.xml, a template yielding
        // INV-7.XML is kept, while INV-7 becomes INV-7.xml.
        if (!name.EndsWith(ext, StringComparison.OrdinalIgnoreCase))
        {
            name += ext;
        }
        return Path.Combine(dir, name);
    }

    /// <summary>Resolves an existing-file conflict according to the task's
    /// option; returns false when the task must not overwrite (cancel).</summary>
    public static bool ResolveExisting(FileExistsOption option, ref string dest, DateTime processed)
    {
        // With no conflict the option is irrelevant, and dest stays unchanged.
        if (!File.Exists(dest))
        {
            return true;
        }

        // Overwrite and Cancel decide immediately. The date and time options rename dest with a
        // formatted processing stamp, then fall through to the numbered search if that name is
        // taken too. Other options go straight to that search.
        switch (option)
        {
            case FileExistsOption.Overwrite:
                return true;
            case FileExistsOption.Cancel:
                return false;
            case FileExistsOption.AddDateProcessed:
                dest = WithSuffix(dest, processed.ToString(Loc.Tr(0x208B9B49)));
                break;
            case FileExistsOption.AddTimeProcessed:
                dest = WithSuffix(dest, processed.ToString(Loc.Tr(0x208BA046)));
                break;
        }
        if (!File.Exists(dest))
        {
            return true;
        }

        string dir = Path.GetDirectoryName(dest)!;
        string baseName = Path.GetFileNameWithoutExtension(dest);
        string ext = Path.GetExtension(dest);
        // The counter starts at 1 and has no upper bound. Candidates for report.xml are report_1,
        // report_2 and so on, each followed by the LangCs.TaskDraftSavedSuffix text and .xml.
        // Every option except Cancel therefore ends with true.
        for (int n = 1; ; n++)
        {
            string candidate = Path.Combine(dir, $"{baseName}_{n}{LangCs.TaskDraftSavedSuffix}{ext}");
            if (!File.Exists(candidate))
            {
                dest = candidate;
                return true;
            }
        }
    }

    /// <summary>
    /// Builds the folder, the base name, an underscore, the suffix, the LangCs.TaskDraftSavedSuffix
    /// text and the original extension, staying in the same folder as path.
    /// </summary>
    static string WithSuffix(string path, string suffix)
    {
        string dir = Path.GetDirectoryName(path)!;
        return Path.Combine(dir, Path.GetFileNameWithoutExtension(path) + "_" + suffix + LangCs.TaskDraftSavedSuffix + Path.GetExtension(path));
    }

    /// <summary>
    /// Moves or renames the current file to its target and, on success, makes the destination the
    /// current file for all later tasks.
    /// </summary>
    static TaskResult RunMoveRename(ProfileTask task, TaskContext ctx, PlaceholderContext ph)
    {
        string src = ctx.CurrentFile;
        if (!File.Exists(src))
        {
            return new TaskResult(task.Type, TaskOutcome.Error, LangCs.TaskSourceMissing + src);
        }

        string dest = TargetPath(task, src, ph);
        // Full paths are compared case-insensitively, so a template producing the present name
        // succeeds without touching the file.
        if (string.Equals(Path.GetFullPath(dest), Path.GetFullPath(src), StringComparison.OrdinalIgnoreCase))
        {
            return new TaskResult(task.Type, TaskOutcome.Success, dest); // nothing to do
        }

        // This must follow the same-path check, since the existing source would otherwise count as
        // a conflict with itself.
        if (!ResolveExisting(task.ExistsOption, ref dest, ctx.ProcessedDate))
        {
            return new TaskResult(task.Type, TaskOutcome.NotOverwritten, LangCs.TaskNotOverwrote + dest);
        }

        Directory.CreateDirectory(Path.GetDirectoryName(dest)!);
        // The overwrite flag is true only for the Overwrite option. Other options have already
        // moved dest to a free name.
        FileLockRetry.Move(src, dest, task.ExistsOption == FileExistsOption.Overwrite);
        // Both contexts follow the moved file, so later copy and mail tasks use the new path.
        ctx.CurrentFile = dest;
        ph.FilePath = dest;
        return new TaskResult(task.Type, TaskOutcome.Success, dest);
    }

    /// <summary>
    /// Copies the current file to its target; unlike a move, the current file stays where it was.
    /// </summary>
    static TaskResult RunCopy(ProfileTask task, TaskContext ctx, PlaceholderContext ph)
    {
        string src = ctx.CurrentFile;
        if (!File.Exists(src))
        {
            return new TaskResult(task.Type, TaskOutcome.Error, LangCs.TaskSourceMissing + src);
        }

        string dest = TargetPath(task, src, ph);
        // Copying onto itself is an Error here, whereas the same case in RunMoveRename counts as
        // Success.
        if (string.Equals(Path.GetFullPath(dest), Path.GetFullPath(src), StringComparison.OrdinalIgnoreCase))
        {
            return new TaskResult(task.Type, TaskOutcome.Error, LangCs.TaskCopySame);
        }
        if (!ResolveExisting(task.ExistsOption, ref dest, ctx.ProcessedDate))
        {
            return new TaskResult(task.Type, TaskOutcome.NotOverwritten, LangCs.TaskNotOverwrote + dest);
        }

        Directory.CreateDirectory(Path.GetDirectoryName(dest)!);
        FileLockRetry.Copy(src, dest, task.ExistsOption == FileExistsOption.Overwrite);
        return new TaskResult(task.Type, TaskOutcome.Success, dest);
    }

    /// <summary>Builds an e-mail from the task's mail definition and sends it
    /// via SMTP. The mail is saved as a draft instead when drafting is
    /// requested, when SMTP is not configured, when the CSV recipients are
    /// unusable, or when sending fails.</summary>
    static TaskResult RunEmail(ProfileTask task, TaskContext ctx, PlaceholderContext ph,
        TaskEnvironment env, bool forceDraft)
    {
        MailSettings mail = env.Options.Mail;

        if (!File.Exists(ctx.CurrentFile))
        {
            return new TaskResult(task.Type, TaskOutcome.Error, LangCs.TaskAttachMissing + ctx.CurrentFile + LangCs.TaskAttachMissingSuffix);
        }

        // A locked or unreadable attachment fails the task; a transient lock
        // is retried first.
        try
        {
            // Opening and disposing a read stream only tests readability. FileLockRetry.Run
            // repeats this for a passing lock, and only IOException or UnauthorizedAccessException
            // becomes a locked-attachment Error.
            FileLockRetry.Run(() => { using var probe = File.OpenRead(ctx.CurrentFile); });
        }
        catch (Exception ex) when (ex is IOException or UnauthorizedAccessException)
        {
            return new TaskResult(task.Type, TaskOutcome.Error, LangCs.TaskAttachLocked + ctx.CurrentFile + LangCs.TaskAttachMissingSuffix);
        }

        // An unresolved, empty or invalid recipient expression is an error.
        // Recipients from the CSV lookup instead keep the mail as a draft
        // together with the error.
        RecipientResolution recipients = RecipientCsv.Resolve(task, ph);
        bool fromCsv = task.RecipientType == RecipientType.Csv;
        if (recipients.Failed && !fromCsv)
        {
            return new TaskResult(task.Type, TaskOutcome.Error, recipients.Error!);
        }
        // A failed CSV lookup leaves To empty, and error keeps the lookup's message, so the draft
        // branch below is taken.
        List<string> to = recipients.Failed ? new List<string>() : MailSender.SplitAddresses(recipients.Addresses);
        string? error = recipients.Error;
        // An empty list with no earlier error is fatal for direct recipients, but for CSV
        // recipients it only records TaskNoRecipient and continues to a draft.
        if (error == null && to.Count == 0)
        {
            if (!fromCsv)
            {
                return new TaskResult(task.Type, TaskOutcome.Error, LangCs.TaskNoRecipient);
            }
            error = LangCs.TaskNoRecipient;
        }
        // Only the first invalid address is reported. For CSV recipients the whole To list is
        // cleared, so the draft carries no To addresses.
        string? weak = to.FirstOrDefault(a => !MailSender.IsValidAddress(a));
        if (weak != null)
        {
            if (!fromCsv)
            {
                return new TaskResult(task.Type, TaskOutcome.Error, LangCs.TaskInvalidRecipient + weak);
            }
            error = LangCs.TaskInvalidCsvRecipient + recipients.SourceSuffix + LangCs.TaskInvalidCsvRecipientSep + weak;
            to.Clear();
        }

        // CC and BCC are checked for every recipient type, and an invalid address fails the task
        // even for CSV recipients.
        string? badCc = MailSender.SplitAddresses(Placeholders.Resolve(task.CC, ph)).FirstOrDefault(
            a => !MailSender.IsValidAddress(a));
        if (badCc != null)
        {
            return new TaskResult(task.Type, TaskOutcome.Error, LangCs.TaskInvalidRecipient + badCc);
        }
        string? badBcc = MailSender.SplitAddresses(Placeholders.Resolve(task.BCC, ph)).FirstOrDefault(
            a => !MailSender.IsValidAddress(a));
        if (badBcc != null)
        {
            return new TaskResult(task.Type, TaskOutcome.Error, LangCs.TaskInvalidRecipient + badBcc);
        }

        string subject = Placeholders.Resolve(task.Subject, ph);
        string body = Placeholders.Resolve(task.Message, ph);

        // Transient attachments (visual receipt) live in a private temp
        // folder that is always removed afterwards.
        string tempDir = Path.Combine(Path.GetTempPath(), LangCs.MailTempDir, LangCs.WorkerProfile + Guid.NewGuid().ToString(LangCs.Dn));
        try
        {
            var attachments = new List<string> { ctx.CurrentFile };
            string notes = string.Empty;
            // A failed receipt does not fail the mail; its error is appended to notes and shown in
            // the result text.
            if (task.AttachVisualReceipt)
            {
                Directory.CreateDirectory(tempDir);
                string tiffPath = Path.Combine(tempDir, Path.GetFileNameWithoutExtension(ctx.CurrentFile) + LangCs.ExtTif);
                if (InvoiceCore.VisualReceipt.TryCreate(ctx.Xml, tiffPath, ctx.ReceiptLeftText, out string? receiptError))
                {
                    attachments.Add(tiffPath);
                }
                else
                {
                    notes += LangCs.TaskReceiptFailed + receiptError;
                }
            }
            // The original PDF and the report are attached only when their path is set and the
            // file still exists. Missing ones are left out without any note.
            if (task.AttachOriginalPdf && ctx.OriginalPdf != null && File.Exists(ctx.OriginalPdf))
            {
                attachments.Add(ctx.OriginalPdf);
            }
            if (task.AttachValidationReport && ctx.ReportPath != null && File.Exists(ctx.ReportPath))
            {
                attachments.Add(ctx.ReportPath);
            }

            // CC and BCC are resolved again and passed as unsplit strings; they are the same texts
            // validated above.
            MimeMessage msg = MailSender.Build(mail, to,
                Placeholders.Resolve(task.CC, ph),
                Placeholders.Resolve(task.BCC, ph),
                subject, body, attachments);

            // Draft metadata takes invoice fields when the invoice parsed, otherwise empty strings
            // and a null gross amount.
            var draftInfo = new EmailDraftInfo
            {
                ProfileId = ctx.ProfileId,
                ProfileName = ctx.ProfileName,
                InvoiceNo = ph.Invoice?.InvoiceNo ?? string.Empty,
                To = string.Join(Loc.Tr(0x208BEBCF), to),
                Subject = subject,
                FileName = Path.GetFileName(ctx.CurrentFile),
                Gross = ph.Invoice?.GrandTotalAmount,
                OutputPath = ctx.CurrentFile,
                OriginalPath = ctx.OriginalPdf ?? string.Empty,
                BuyerName = ph.Invoice?.Buyer?.Name ?? string.Empty,
            };

            string sent = string.Join(Loc.Tr(0x208BEBCF), to) + recipients.SourceSuffix;
            // The order is recipient error, then requested or forced draft, then missing SMTP
            // settings, then sending. Each branch that does not send saves the draft before
            // returning.
            if (error != null)
            {
                // The broken field is surfaced before the normal mail outcome.
                EmailDrafts.Save(env.Root, msg, draftInfo, ctx.Xml);
                return new TaskResult(task.Type, TaskOutcome.Error,
                    LangCs.TaskRecipientNote + error + LangCs.TaskRecipientNoteSep + notes);
            }
            if (task.SaveAsDraft || forceDraft)
            {
                EmailDrafts.Save(env.Root, msg, draftInfo, ctx.Xml);
                return new TaskResult(task.Type, TaskOutcome.Draft, LangCs.TaskDraftSaved + sent + LangCs.TaskDraftSavedSuffix + notes);
            }
            if (!mail.IsConfigured)
            {
                EmailDrafts.Save(env.Root, msg, draftInfo, ctx.Xml);
                return new TaskResult(task.Type, TaskOutcome.Error, LangCs.TaskNoSmtpSettings + sent + LangCs.TaskDraftSavedSuffix);
            }
            // A send failure saves the same message as a draft and reports Error with the inner or
            // outer exception message.
            try
            {
                MailSender.Send(env.Root, mail, msg);
                return new TaskResult(task.Type, TaskOutcome.Success, LangCs.TaskSent + sent + notes);
            }
            catch (Exception ex)
            {
                EmailDrafts.Save(env.Root, msg, draftInfo, ctx.Xml);
                return new TaskResult(task.Type, TaskOutcome.Error,
                    LangCs.TaskSmtpError + (ex.InnerException ?? ex).Message + LangCs.TaskSmtpErrorMid + sent + LangCs.TaskDraftSavedSuffix);
            }
        }
        finally
        {
            // The finally block cleans up after every return and after any exception. Delete
            // errors are ignored so they cannot replace the task's result, and the Exists check
            // skips cleanup when no receipt folder was made.
            try { if (Directory.Exists(tempDir)) Directory.Delete(tempDir, true); } catch { /* best effort */ }
        }
    }
}
