using System;
using System.Collections.Generic;

namespace MelroLia;

/// <summary>
/// Tracks everything that happened for one input file while the processor looped
/// over every configured profile. The checksum/duplicate-processing check may run
/// only once per file, so its outcome is shared across profiles; the final "no
/// profile matched" report is up to the LAST profile that examined the file and its
/// unmatched invoices folder. That decision must not depend on the order profiles
/// ended up in the work list.
/// </summary>
public class FileProfileRun
{
    private readonly string filePath;
    private readonly List<(Profile profile, Processor.ProcessResult result)> noMatchResults = new();

    public FileProfileRun(string filePath)
    {
        this.filePath = filePath;
    }

    public string FilePath => filePath;

    /// <summary>
    /// Outcome of the checksum/duplicate check shared by all profiles for this file.
    /// </summary>
    public bool DuplicateCheckPassed { get; set; }

    /// <summary>The "Invalid:" no-match message has been emitted for this file (once).</summary>
    public bool InvalidInvoiceReported { get; set; }

    public bool ProcessedByAnyProfile { get; private set; }
    private void SetProcessedByAnyProfile(bool value) => ProcessedByAnyProfile = value;

    public bool Deferred { get; private set; }
    private void SetDeferred(bool value) => Deferred = value;

    /// <summary>Error copy recorded by the last failed existing-file transaction, if the file was not processed.</summary>
    public InvoiceFileInfo ErrorMoveCandidate { get; set; }
    public Profile ErrorMoveProfile { get; set; }
    public InvoiceFileInfo MovedErrorInfo { get; set; }

    /// <summary>
    /// Message context for a non-processed outcome: the profile, whose unmatched
    /// invoices folder framed the message, and the result (message + error).
    /// </summary>
    public List<(Profile profile, Processor.ProcessResult result)> NoMatchResults => noMatchResults;

    /// <summary>
    /// Records one profile's result. Returns false when the file should no longer be
    /// presented to the remaining profiles (stop-after-processed-file).
    /// </summary>
    public bool Record(Profile profile, Processor.ProcessResult result)
    {
        // A null result has no outcome and falls to the default branch, so it also stops the file
        // from reaching the remaining profiles.
        switch (result?.Outcome)
        {
            case Processor.ProcessOutcome.OutsidePeriod:
            case Processor.ProcessOutcome.TimedOut:
                return false;
            case Processor.ProcessOutcome.Processed:
                SetProcessedByAnyProfile(true);
                // Only an explicit true stops further profiles; a missing profile or General
                // section lets the file go on.
                return profile?.General?.StopProcessingAfterApplying != true;
            case Processor.ProcessOutcome.FilterNotMatched:
                // The profile is kept with its result, so the no-match report can be framed by the
                // last profile that examined the file.
                NoMatchResults.Add((profile, result));
                return true;
            case Processor.ProcessOutcome.WrongMode:
                return true;
            case Processor.ProcessOutcome.ReadDeferred:
                // A deferred read ends the loop for this file and marks it for a later attempt.
                SetDeferred(true);
                return false;
            default:
                return false;
        }
    }

    /// <summary>Marks the file when identification failed before any result was available.</summary>
    public void RecordFailure() => SetDeferred(true);

    /// <summary>
    /// Groups queued work by file path (case-insensitive) while preserving first
    /// encounter order and recording the profiles to try in that order.
    /// </summary>
    public static List<(string filePath, List<Profile> profiles)> GroupByFile(IEnumerable<(Profile profile, string filePath)> work)
    {
        var handled = new List<(string filePath, List<Profile> profiles)>();
        // Paths differing only in case, such as "A.pdf" and "a.pdf", share one entry, and the
        // first spelling seen becomes the key.
        var index = new Dictionary<string, int>(StringComparer.OrdinalIgnoreCase);

        foreach (var (profile, filePath) in work)
        {
            // Entries without a profile or path are dropped without notice.
            if (profile == null || string.IsNullOrEmpty(filePath))
                continue;
            if (!index.TryGetValue(filePath, out int pos))
            {
                pos = handled.Count;
                index[filePath] = pos;
                handled.Add((filePath, new List<Profile>()));
            }
            // A profile queued twice for one file keeps only its first position.
            if (!handled[pos].profiles.Contains(profile))
                handled[pos].profiles.Add(profile);
        }

        return handled;
    }
}
