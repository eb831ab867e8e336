namespace PrisaRel;

public static class LogEntryActions
{
    /// <summary>
    /// Sent entries may be requeued but, unlike the other outcomes, not added to samples.
    /// </summary>
    public static bool CanReprocess(LogEntry e) =>
        e.Outcome is FileOutcome.Sent or FileOutcome.Skipped or FileOutcome.Failed or FileOutcome.Exported && EntryFile(e);

    public static bool CanAddToSamples(LogEntry e) => e.Outcome != FileOutcome.Sent && EntryFile(e);

    /// <summary>
    /// The entry's file counts only while MovedTo is set and that file still exists on disk.
    /// </summary>
    static bool EntryFile(LogEntry e) => !string.IsNullOrEmpty(e.MovedTo) && File.Exists(e.MovedTo);

    /// <summary>
    /// Where <see cref="Requeue"/> leaves its marker: one small plain-text file per item,
    /// named <c>{profileId}__{moved-file name}.pending</c> and holding its invoice number.
    /// </summary>
    public static string RequeueMarkerPath(string root, string profileId, string fileName) =>
        Path.Combine(root, ".requeue", $"{profileId}__{fileName}.pending");

    /// <summary>
    /// Moves the file back into the input folder; <paramref name="result"/> is the target path or the failure reason.
    /// </summary>
    /// <param name="root">
    /// When not null, leaves a marker (see <see cref="RequeueMarkerPath"/>) holding the
    /// entry's invoice number before the file is moved.
    /// </param>
    public static bool Requeue(ProcessingProfile p, LogEntry e, out string result, string? root = null)
    {
        if (!CanReprocess(e))
        {
            result = "File no longer exists: " + (e.MovedTo ?? "(unknown)");
            return false;
        }
        if (string.IsNullOrWhiteSpace(p.InputFolder))
        {
            result = "Profile has no input folder.";
            return false;
        }

        try
        {
            Directory.CreateDirectory(p.InputFolder);
            string target = FolderProcessor.UniquePath(Path.Combine(p.InputFolder, Path.GetFileName(e.MovedTo!)));

            // The marker is named after the target file name, which can differ from the MovedTo
            // name. It is written before the move so it already exists when the file appears in
            // the input folder.
            if (root != null)
            {
                string marker = RequeueMarkerPath(root, p.Id, Path.GetFileName(target));
                Directory.CreateDirectory(Path.GetDirectoryName(marker)!);
                File.WriteAllText(marker, e.InvoiceNo);
            }

            // If the move throws, a marker written above stays behind.
            FileLockRetry.Move(e.MovedTo!, target, false);
            result = target;
            return true;
        }
        catch (Exception ex)
        {
            result = ex.Message;
            return false;
        }
    }

    /// <summary>
    /// Returns the sample path the file was copied to, or the failure / not-available message.
    /// </summary>
    public static bool AddToSamples(ProcessingProfile p, LogEntry e, out string result)
    {
        if (!CanAddToSamples(e))
        {
            result = "File no longer exists: " + (e.MovedTo ?? "(unknown)");
            return false;
        }
        if (string.IsNullOrWhiteSpace(p.SampleFolder))
        {
            result = "Profile has no sample folder configured.";
            return false;
        }

        try
        {
            Directory.CreateDirectory(p.SampleFolder);
            string target = FolderProcessor.UniquePath(Path.Combine(p.SampleFolder, Path.GetFileName(e.MovedTo!)));
            // File.Copy does not overwrite, so an existing target throws and its message is
            // returned as the result.
            File.Copy(e.MovedTo!, target);
            result = target;
            return true;
        }
        catch (Exception ex)
        {
            result = ex.Message;
            return false;
        }
    }
}
