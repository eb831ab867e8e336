/*
 * Finds files on disk for a list of dynamic attachment settings that belong to one invoice file,
 * and can later delete or move those files. TryResolve calls ResolveFiles once per attachment on
 * each pass of a polling loop. It keeps the latest sorted file list per attachment in a dictionary
 * until the lists stop changing, every waiting time has run out, or an IPCData shutdown or cancel
 * flag is set. It then applies the existence and multi-match rules to build Match objects.
 * ApplySubsequentOperations is the later step that takes that Match list. NaturalFilenameComparer
 * gives each list a fixed order, so lists from one pass can be compared with the next.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Threading;

namespace MelroLia
{
    /// <summary>
    /// Resolves dynamic attachments by searching configured source folders
    /// for files matching the configured filter, applying the configured multi-match rule
    /// when more than one candidate is found.
    /// </summary>
    public static class DynamicAttachmentResolver
    {
        /// <summary>
        /// A successfully resolved attachment together with the file(s) it refers to.
        /// </summary>
        public sealed class Match
        {
            /// <summary>
            /// Null until set; TryResolve always sets it, and ApplySubsequentOperations reads its
            /// settings without a null check.
            /// </summary>
            public DynamicAttachment Attachment;
            /// <summary>
            /// Holds a single file when a newest or oldest rule picked it, otherwise every match in
            /// natural filename order; never empty for matches built by TryResolve.
            /// </summary>
            public List<string> Files = new List<string>();
        }

        /// <summary>
        /// Resolves all given attachments for a processed invoice.
        /// If an attachment can not be resolved, <paramref name="errorMsg"/> is populated
        /// and false is returned.
        /// </summary>
        /// <param name="attachments">Configured dynamic attachments</param>
        /// <param name="invoiceFilePath">Full path of the processed invoice file (also used as a base folder)</param>
        /// <param name="resolvePlaceholders">Callback which resolves script placeholders/database tokens in strings</param>
        /// <param name="matches">Resolved attachments</param>
        /// <param name="errorMsg">Error message in case of failure</param>
        /// <returns>true on success, otherwise false</returns>
        public static bool TryResolve(
            IEnumerable<DynamicAttachment> attachments,
            string invoiceFilePath,
            Func<string, string> resolvePlaceholders,
            out List<Match> matches,
            out string errorMsg)
        {
            // Both outputs are set first so every return path leaves them non-null; on a later
            // failure, matches still holds the entries added for attachments before the failing
            // one.
            matches = new List<Match>();
            errorMsg = string.Empty;

            // The input is materialized once because it is enumerated on every polling pass; a
            // null or empty input succeeds at once with no matches and no waiting.
            var list = (attachments ?? Enumerable.Empty<DynamicAttachment>()).ToList();
            if (list.Count == 0)
            {
                return true;
            }

            // Attachments without a source folder are searched next to the invoice; if the path
            // has no directory part this is empty and ResolveFiles finds nothing.
            string invoiceDir = Path.GetDirectoryName(invoiceFilePath) ?? string.Empty;

            // the resolution may have to wait for files which are still being generated (checked every second)
            DateTime startedAt = DateTime.UtcNow;
            Dictionary<DynamicAttachment, List<string>> latestResolved = new Dictionary<DynamicAttachment, List<string>>();

            int stableCounter = 0; // number of passes without a change of the resolved files
            // The first pass always counts as a change because nothing was stored yet, so an early
            // successful exit needs at least two passes with identical results, e.g. files found
            // at t=0 and unchanged at t≈1s end the wait after one sleep.
            while (true)
            {
                bool changeDetected = false;
                foreach (DynamicAttachment attachment in list)
                {
                    List<string> currentFiles = ResolveFiles(attachment, invoiceDir, invoiceFilePath, resolvePlaceholders);

                    // ResolveFiles returns sorted lists, so SequenceEqual flags only real
                    // additions, removals or renames, not a different enumeration order.
                    if (!latestResolved.TryGetValue(attachment, out List<string> previousFiles) ||
                        !currentFiles.SequenceEqual(previousFiles))
                    {
                        changeDetected = true;
                    }

                    latestResolved[attachment] = currentFiles;
                }

                // Counts consecutive passes without a change in any attachment; a change in any
                // one attachment resets it to zero.
                stableCounter = changeDetected ? 0 : stableCounter + 1;

                // The longest MaxWaitingTimeInSeconds decides: with limits of 5 and 30 seconds,
                // polling may go on for about 30 seconds; if every limit is zero or less, the loop
                // ends after its first pass.
                bool anyWaitingTimeLeft = list.Any(a =>
                    (DateTime.UtcNow - startedAt).TotalSeconds < a.MaxWaitingTimeInSeconds);

                // A CanExist attachment counts as resolved even with no files, so on its own it
                // never forces further waiting.
                bool allResolved = list.All(a => latestResolved[a].Count > 0 ||
                    a.ExistenceType == DynamicAttachment.ExistenceTypes.CanExist);

                // Leaving on timeout or on a flag is not a failure here; the checks after the loop
                // judge only what the last pass found.
                if (!anyWaitingTimeLeft || (allResolved && stableCounter >= 1) ||
                    IPCData.ShutDownProcesses || IPCData.ShutDownSignal ||
                    IPCData.RequestCancelCheck || IPCData.CancelPostProcessing)
                {
                    break;
                }

                IPCData.ResetLastHeartbeat();
                Thread.Sleep(1000);
            }

            foreach (DynamicAttachment attachment in list)
            {
                List<string> files = latestResolved[attachment];

                // An empty result fails the whole call only for MustExist; other existence types
                // are simply left out of matches.
                if (files.Count == 0)
                {
                    if (attachment.ExistenceType != DynamicAttachment.ExistenceTypes.MustExist)
                    {
                        continue;
                    }

                    errorMsg = SharedGlobalStrings.DynamicAttachmentNotFound() +
                               DmsResources.NameSeparator() + attachment.Name;
                    return false;
                }

                if (files.Count > 1)
                {
                    // Any handling value other than the three listed keeps all files in the match.
                    switch (attachment.MultiMatchHandling)
                    {
                        case DynamicAttachment.MultiMatchHandlings.ReportError:
                            errorMsg = SharedGlobalStrings.DynamicAttachmentMultipleMatches() +
                                       DmsResources.NameSeparator() + attachment.Name;
                            return false;
                        case DynamicAttachment.MultiMatchHandlings.ProcessNewestFile:
                            // OrderBy is stable, so among files with the same last write time the
                            // one first in natural filename order wins; the oldest case below
                            // behaves the same way.
                            files = new List<string> { files.OrderByDescending(File.GetLastWriteTime).First() };
                            break;
                        case DynamicAttachment.MultiMatchHandlings.ProcessOldestFile:
                            files = new List<string> { files.OrderBy(File.GetLastWriteTime).First() };
                            break;
                    }
                }

                matches.Add(new Match { Attachment = attachment, Files = files });
            }

            return true;
        }

        /// <summary>
        /// Resolves the files which match a dynamic attachment configuration in its source folder.
        /// </summary>
        private static List<string> ResolveFiles(
            DynamicAttachment attachment,
            string invoiceDir,
            string invoiceFilePath,
            Func<string, string> resolvePlaceholders)
        {
            // A blank SourceFolder falls back to the invoice folder; otherwise the value is
            // trimmed, environment variables are expanded and the drive mapping is applied, in
            // that order.
            string sourceFolder = string.IsNullOrWhiteSpace(attachment.SourceFolder)
                ? invoiceDir
                : DriveMappingResolver.Instance.Resolve(
                    Environment.ExpandEnvironmentVariables(attachment.SourceFolder.Trim()));

            // A missing folder is not an error; it yields no files, so TryResolve keeps polling
            // until the folder appears or time runs out.
            if (string.IsNullOrEmpty(sourceFolder) || !Directory.Exists(sourceFolder))
            {
                return new List<string>();
            }

            // The name pattern is resolved again on every pass; with no callback, or a callback
            // returning null, the raw Filename is used, and a null Filename becomes empty.
            string filename = resolvePlaceholders?.Invoke(attachment.Filename ?? string.Empty) ?? attachment.Filename ?? string.Empty;

            List<string> candidates = new List<string>();
            try
            {
                foreach (string filepath in Directory.EnumerateFiles(sourceFolder, @"*.*", SearchOption.TopDirectoryOnly))
                {
                    // Compares the full enumerated path with the invoice path, ignoring case.
                    if (string.Equals(filepath, invoiceFilePath, StringComparison.OrdinalIgnoreCase))
                    {
                        // never attach the invoice file itself
                        continue;
                    }

                    string filenameToTest = Path.GetFileName(filepath);
                    // Contains is delegated to the shared Filter helper; every other operator
                    // means an exact, case-insensitive file-name match.
                    bool matches = attachment.ComparisonOperator == DynamicAttachment.ComparisonOperators.Contains
                        ? Filter.IsValidProperty(filename, filenameToTest, Filter.ComparisonOperators.Contains, false)
                        : filename.Equals(filenameToTest, StringComparison.OrdinalIgnoreCase);

                    if (matches)
                    {
                        candidates.Add(filepath);
                    }
                }
            }
            catch (Exception ex)
            {
                // Errors while listing are logged, and the candidates collected up to that point
                // are still returned.
                ErrorLog.Instance.Add(new ErrorLogItem(ex, sourceFolder));
            }

            // Natural order keeps each pass's result stable, e.g. F_2.pdf sorts before F_10.pdf.
            return candidates.OrderBy(f => f, NaturalFilenameComparer.Instance).ToList();
        }

        /// <summary>
        /// Applies the configured subsequent file operation (delete resp. move) to all resolved files
        /// of the respective attachment configuration.
        /// </summary>
        public static void ApplySubsequentOperations(IEnumerable<Match> matches)
        {
            // Each file is handled on its own; a failure on one file is logged and the rest still
            // run.
            foreach (Match match in matches ?? Enumerable.Empty<Match>())
            {
                if (!match.Attachment.ApplySubsequentFileOperation)
                {
                    continue;
                }

                foreach (string filepath in match.Files)
                {
                    try
                    {
                        // Any operation other than DeleteFile is treated as a move; with a blank
                        // destination folder nothing happens to the file.
                        if (match.Attachment.SubsequentFileOperation == DynamicAttachment.SubsequentFileOperations.DeleteFile)
                        {
                            File.Delete(filepath);
                        }
                        else if (!string.IsNullOrWhiteSpace(match.Attachment.DestinationFolder))
                        {
                            // The destination goes through the same trim, expand and drive-mapping
                            // steps as the source folder, and is created if missing.
                            string dir = DriveMappingResolver.Instance.Resolve(
                                Environment.ExpandEnvironmentVariables(match.Attachment.DestinationFolder.Trim()));
                            Directory.CreateDirectory(dir);
                            // Keeps the file name; if a file with that name already exists there,
                            // File.Move throws, the error is only logged and the source stays in
                            // place.
                            File.Move(filepath, Path.Combine(dir, Path.GetFileName(filepath)));
                        }
                    }
                    catch (Exception ex)
                    {
                        ErrorLog.Instance.Add(new ErrorLogItem(ex, filepath));
                    }
                }
            }
        }

        /// <summary>
        /// Natural filename comparer - e.g. "F_1.pdf" &lt; "F_2.pdf" &lt; "F_10.pdf" (case-insensitive).
        /// </summary>
        private sealed class NaturalFilenameComparer : IComparer<string>
        {
            /// <summary>
            /// Holds no state, so one shared instance serves every sort.
            /// </summary>
            public static readonly NaturalFilenameComparer Instance = new NaturalFilenameComparer();

            /// <summary>
            /// Walks both strings together: digit runs are compared as numbers, and other
            /// characters by their upper-invariant form.
            /// </summary>
            public int Compare(string x, string y)
            {
                x = x ?? string.Empty;
                y = y ?? string.Empty;

                int i = 0, j = 0;
                while (i < x.Length && j < y.Length)
                {
                    if (char.IsDigit(x[i]) && char.IsDigit(y[j]))
                    {
                        int si = i, sj = j;
                        while (i < x.Length && char.IsDigit(x[i])) { i++; }
                        while (j < y.Length && char.IsDigit(y[j])) { j++; }

                        // Leading zeros are stripped so a longer run means a larger number and
                        // equal lengths compare ordinally, e.g. "10" vs "9" returns 2-1 and "12"
                        // vs "19" compares '2' with '9'; "007" and "7" tie, and the walk
                        // continues.
                        string nx = x.Substring(si, i - si).TrimStart('0');
                        string ny = y.Substring(sj, j - sj).TrimStart('0');

                        if (nx.Length != ny.Length)
                        {
                            return nx.Length - ny.Length;
                        }

                        int numCompare = string.CompareOrdinal(nx, ny);
                        if (numCompare != 0)
                        {
                            return numCompare;
                        }
                    }
                    else
                    {
                        int charCompare = char.ToUpperInvariant(x[i]).CompareTo(char.ToUpperInvariant(y[j]));
                        if (charCompare != 0)
                        {
                            return charCompare;
                        }

                        i++;
                        j++;
                    }
                }

                // When one string runs out, the one with fewer characters left sorts first, e.g.
                // "F_1" before "F_1.pdf" (0 vs 4 left), while "F_01" and "F_1" end equal at 0.
                return (x.Length - i) - (y.Length - j);
            }
        }
    }
}
