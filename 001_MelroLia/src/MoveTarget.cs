using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;

namespace MelroLia
{
    /// <summary>
    /// Resolves where a file should be moved when it does not result in an invoice document.
    /// Resolution order: a per monitored folder override straight away, otherwise the settings folder.
    /// A relative path is anchored to the monitored folder the file is coming from when one can be found and
    /// to the folder of the file otherwise.
    /// An absolute path is used as configured.
    /// </summary>
    public static class MoveTargetFolder
    {
        /// <summary>
        /// Whether files should be moved for the given kind at all.
        /// </summary>
        public static bool IsActive(MoveTargetKind kind)
        {
            var processing = Options.Instance.Processing;
            // Any kind other than Errors and NoFilterMatch, NoInvoiceData included, uses the no
            // invoice data setting.
            return kind switch
            {
                MoveTargetKind.Errors => processing.MoveFilesCausingErrors,
                MoveTargetKind.NoFilterMatch => processing.MoveFilesNotMatchingFilterCriteria,
                _ => processing.MoveFilesWithoutInvoiceData
            };
        }

        /// <summary>
        /// The settings folder for the given kind, unexpanded as configured.
        /// </summary>
        public static string GetGeneralPath(MoveTargetKind kind)
        {
            var processing = Options.Instance.Processing;
            // A missing setting becomes an empty string, which ResolveForFile resolves to an empty
            // target, meaning no move.
            return kind switch
            {
                MoveTargetKind.Errors => processing.PathForFilesCausingErrors ?? string.Empty,
                MoveTargetKind.NoFilterMatch => processing.PathForFilesNotMatchingFilterCriteria ?? string.Empty,
                _ => processing.PathForFilesWithoutInvoiceData ?? string.Empty
            };
        }

        /// <summary>
        /// The per monitored folder overrides for the given kind, uses the stored options.
        /// </summary>
        public static List<MoveTargetOverride> GetOverrides(MoveTargetKind kind)
        {
            return GetOverrides(Options.Instance.Processing, kind);
        }

        /// <summary>
        /// A null processing gives a new empty list. A stored list is returned as is, so changes
        /// made to it change the options.
        /// </summary>
        public static List<MoveTargetOverride> GetOverrides(OptionsProcessing processing, MoveTargetKind kind)
        {
            var overrides = kind switch
            {
                MoveTargetKind.Errors => processing?.IndividualFoldersForFilesCausingErrors,
                MoveTargetKind.NoFilterMatch => processing?.IndividualFoldersForFilesNotMatchingFilterCriteria,
                _ => processing?.IndividualFoldersForFilesWithoutInvoiceData
            };

            return overrides ?? new List<MoveTargetOverride>();
        }

        /// <summary>
        /// A null list is stored as an empty one. processing itself must not be null.
        /// </summary>
        public static void SetOverrides(OptionsProcessing processing, MoveTargetKind kind, List<MoveTargetOverride> overrides)
        {
            overrides ??= new List<MoveTargetOverride>();

            switch (kind)
            {
                case MoveTargetKind.Errors:
                    processing.IndividualFoldersForFilesCausingErrors = overrides;
                    break;
                case MoveTargetKind.NoFilterMatch:
                    processing.IndividualFoldersForFilesNotMatchingFilterCriteria = overrides;
                    break;
                default:
                    processing.IndividualFoldersForFilesWithoutInvoiceData = overrides;
                    break;
            }
        }

        /// <summary>
        /// Whether a configured path is relative and therefore anchored to a monitored folder.
        /// </summary>
        public static bool IsRelative(string configuredPath)
        {
            var path = ExpandAndTrim(configuredPath);
            // An empty or whitespace path counts as neither relative nor rooted here.
            return path.Length > 0 && !Path.IsPathRooted(path);
        }

        /// <summary>
        /// Resolves a configured path against the given base folder, expanded and normalized.
        /// A relative path without a base folder resolves to an empty string.
        /// </summary>
        public static string Resolve(string configuredPath, string baseFolder)
        {
            var path = ExpandAndTrim(configuredPath);
            if (path.Length == 0)
            {
                return string.Empty;
            }

            if (Path.IsPathRooted(path))
            {
                return NormalizeFolder(path);
            }

            // A relative path without a base gives an empty result rather than being resolved
            // against the current directory.
            if (string.IsNullOrWhiteSpace(baseFolder))
            {
                return string.Empty;
            }

            // For example, base C:\In with "..\Out" gives C:\Out, and with "Errors\" gives
            // C:\In\Errors.
            return NormalizeFolder(Path.GetFullPath(Path.Combine(baseFolder, path)));
        }

        /// <summary>
        /// The monitored folder the run for a file started with, or the folder of the file when nothing matches.
        /// The longest monitored folder covering the file wins as the most specific match.
        /// </summary>
        public static string GetBaseFolder(Profile profile, string filePath)
        {
            var folder = FullPath(Path.GetDirectoryName(filePath));
            string best = null;

            foreach (var monitored in profile?.MonitoredFolders?.Folders ?? new List<MonitoredFolder>())
            {
                if (monitored == null || string.IsNullOrWhiteSpace(monitored.Path))
                {
                    continue;
                }

                var path = FullPath(Watcher.ExpandPath(monitored.Path));
                if (path.Length == 0)
                {
                    continue;
                }

                // Without IncludeSubfolders, only the exact folder matches. With C:\In
                // (subfolders) and C:\In\A (no subfolders), a file in C:\In\A gives C:\In\A, and a
                // file in C:\In\A\B gives C:\In.
                var covers = string.Equals(path, folder, StringComparison.OrdinalIgnoreCase)
                             || (monitored.IncludeSubfolders && IsInside(folder, path));
                if (covers && (best == null || path.Length > best.Length))
                {
                    best = path;
                }
            }

            // When no monitored folder covers the file, its own folder is the anchor.
            return best ?? folder;
        }

        /// <summary>
        /// The most specific override whose monitored folder contains the folder of the given file.
        /// </summary>
        public static MoveTargetOverride FindOverride(IEnumerable<MoveTargetOverride> overrides, string filePath)
        {
            var folder = FullPath(Path.GetDirectoryName(filePath));
            MoveTargetOverride best = null;
            var bestLength = -1;

            foreach (var candidate in overrides ?? Enumerable.Empty<MoveTargetOverride>())
            {
                if (candidate == null
                    || string.IsNullOrWhiteSpace(candidate.MonitoredFolder)
                    || string.IsNullOrWhiteSpace(candidate.TargetFolder))
                {
                    continue;
                }

                var monitored = FullPath(Watcher.ExpandPath(candidate.MonitoredFolder));
                if (monitored.Length == 0)
                {
                    continue;
                }

                // Overrides always cover subfolders, whatever the monitored folder's own setting
                // is. The strict comparison means that of two equally long matches, the first one
                // wins.
                var covers = string.Equals(monitored, folder, StringComparison.OrdinalIgnoreCase)
                             || IsInside(folder, monitored);
                if (covers && monitored.Length > bestLength)
                {
                    best = candidate;
                    bestLength = monitored.Length;
                }
            }

            return best;
        }

        /// <summary>
        /// The resolved target folder for a file, or an empty string when the file should not be moved at all.
        /// A file found in a per monitored folder target folder is not moved again.
        ///
        /// The arrival path, when given, is what matches overrides and the monitored folder instead of the
        /// current location of the file.
        /// </summary>
        public static string ResolveForFile(MoveTargetKind kind, Profile profile, string filePath, string arrivalPath = null)
        {
            // The arrival path is used only for matching. The already-there checks below still use
            // the file's current folder.
            var location = string.IsNullOrWhiteSpace(arrivalPath) ? filePath : arrivalPath;
            var target = FindOverride(GetOverrides(kind), location);
            if (target != null)
            {
                // A matching override takes precedence over the general path, even when the
                // general path is configured.
                return ResolveRelativeTarget(target.TargetFolder, FullPath(Watcher.ExpandPath(target.MonitoredFolder)), filePath);
            }

            // A file already sitting in an override target of this kind is not moved again by the
            // general path.
            if (GetIsIndividualTarget(kind, Path.GetDirectoryName(filePath)))
            {
                return string.Empty;
            }

            var general = GetGeneralPath(kind);
            // An absolute or empty general path needs no anchor. An empty one resolves to an empty
            // string, meaning no move.
            if (!IsRelative(general))
            {
                return Resolve(general, null);
            }

            return ResolveRelativeTarget(general, GetBaseFolder(profile, location), filePath);
        }

        /// <summary>
        /// Whether a folder is itself an override target folder for the given kind.
        /// </summary>
        public static bool GetIsIndividualTarget(MoveTargetKind kind, string folder)
        {
            var normalized = FullPath(folder);
            if (normalized.Length == 0)
            {
                return false;
            }

            foreach (var candidate in GetOverrides(kind))
            {
                if (candidate == null || string.IsNullOrWhiteSpace(candidate.MonitoredFolder) || string.IsNullOrWhiteSpace(candidate.TargetFolder))
                {
                    continue;
                }

                string target;
                // A candidate that cannot be resolved is skipped, so one bad entry does not stop
                // the search.
                try
                {
                    target = FullPath(Resolve(candidate.TargetFolder, FullPath(Watcher.ExpandPath(candidate.MonitoredFolder))));
                }
                catch
                {
                    continue;
                }

                if (target.Length > 0 && string.Equals(target, normalized, StringComparison.OrdinalIgnoreCase))
                {
                    return true;
                }
            }

            return false;
        }

        private static string ResolveRelativeTarget(string configuredPath, string baseFolder, string filePath)
        {
            if (!IsRelative(configuredPath))
            {
                return Resolve(configuredPath, null);
            }

            var fileFolder = FullPath(Path.GetDirectoryName(filePath));
            // Empty and "." segments are dropped. For example, ".\Errors\" becomes the suffix
            // "\Errors", and a file already in C:\In\Errors then returns an empty target, so it is
            // not moved into C:\In\Errors\Errors.
            var relativeParts = ExpandAndTrim(configuredPath)
                .Split(new[] { Path.DirectorySeparatorChar, Path.AltDirectorySeparatorChar }, StringSplitOptions.RemoveEmptyEntries)
                .Where(part => part != ".")
                .ToArray();

            // With "..", the target is not a predictable suffix of the file's folder, so the check
            // is skipped.
            if (relativeParts.Length > 0 && !relativeParts.Contains(".."))
            {
                var suffix = Path.DirectorySeparatorChar + string.Join(Path.DirectorySeparatorChar.ToString(), relativeParts);
                if (fileFolder.EndsWith(suffix, StringComparison.OrdinalIgnoreCase))
                {
                    return string.Empty;
                }
            }

            return Resolve(configuredPath, baseFolder);
        }

        /// <summary>
        /// The general and per monitored folder override target folders of all active kinds which lie inside
        /// the given monitored folder.
        /// An empty override target folder is not included.
        /// </summary>
        public static List<string> GetFoldersInside(string monitoredRoot)
        {
            var inside = new List<string>();
            var root = FullPath(monitoredRoot);
            if (root.Length == 0)
            {
                return inside;
            }

            // Inactive kinds add nothing, even when folders are configured for them.
            foreach (var kind in new[] { MoveTargetKind.Errors, MoveTargetKind.NoFilterMatch, MoveTargetKind.NoInvoiceData })
            {
                if (!IsActive(kind))
                {
                    continue;
                }

                // The general path is anchored to the given root. Override targets are anchored to
                // their own monitored folder, which may lie elsewhere.
                AddIfInside(GetGeneralPath(kind), root, root, inside);
                foreach (var overrideTarget in GetOverrides(kind))
                {
                    if (overrideTarget != null && !string.IsNullOrWhiteSpace(overrideTarget.MonitoredFolder) && !string.IsNullOrWhiteSpace(overrideTarget.TargetFolder))
                    {
                        AddIfInside(overrideTarget.TargetFolder, FullPath(Watcher.ExpandPath(overrideTarget.MonitoredFolder)), root, inside);
                    }
                }
            }

            return inside;
        }

        private static void AddIfInside(string configuredPath, string anchorFolder, string root, List<string> inside)
        {
            string resolved;
            try
            {
                resolved = FullPath(Resolve(configuredPath, anchorFolder));
            }
            catch
            {
                return;
            }

            // Only folders strictly inside the root are added, never the root itself. Duplicates
            // that differ only in case are added once.
            if (IsInside(resolved, root)
                && !inside.Contains(resolved, StringComparer.OrdinalIgnoreCase))
            {
                inside.Add(resolved);
            }
        }

        /// <summary>
        /// Whether a folder is one of the given folders or inside one of them.
        /// </summary>
        public static bool IsInAny(string folder, List<string> targets)
        {
            // Only folder is normalized here, so targets must already be full, normalized paths,
            // such as those from GetFoldersInside.
            if (targets == null || targets.Count == 0)
            {
                return false;
            }

            var normalized = FullPath(folder);
            foreach (var target in targets)
            {
                if (string.Equals(normalized, target, StringComparison.OrdinalIgnoreCase) || IsInside(normalized, target))
                {
                    return true;
                }
            }

            return false;
        }

        public static bool IsInside(string folder, string parent)
        {
            if (string.IsNullOrEmpty(folder) || string.IsNullOrEmpty(parent))
            {
                return false;
            }

            // The separator is appended so that C:\InBox is not treated as inside C:\In. The
            // length check makes an equal folder not count as inside.
            return folder.Length > parent.Length
                   && folder.StartsWith(parent.TrimEnd(Path.DirectorySeparatorChar) + Path.DirectorySeparatorChar, StringComparison.OrdinalIgnoreCase);
        }

        public static bool IsSameFolder(string first, string second)
        {
            // Null is treated as empty, so two null or empty paths compare as the same folder.
            return string.Equals(FullPath(Watcher.ExpandPath(first ?? string.Empty)), FullPath(Watcher.ExpandPath(second ?? string.Empty)), StringComparison.OrdinalIgnoreCase);
        }

        private static string ExpandAndTrim(string configuredPath)
        {
            return string.IsNullOrWhiteSpace(configuredPath) ? string.Empty : Watcher.ExpandPath(configuredPath.Trim());
        }

        private static string NormalizeFolder(string folder)
        {
            if (string.IsNullOrEmpty(folder))
            {
                return string.Empty;
            }

            var normalized = folder.TrimEnd(Path.DirectorySeparatorChar, Path.AltDirectorySeparatorChar);
            // Trailing separators are removed, except that a drive root stays "C:\", because "C:"
            // alone means the current directory on that drive.
            return normalized.Length == 2 && normalized[1] == ':' ? normalized + Path.DirectorySeparatorChar : normalized;
        }

        private static string FullPath(string configuredPath)
        {
            if (string.IsNullOrWhiteSpace(configuredPath))
            {
                return string.Empty;
            }

            // A path that GetFullPath rejects is still returned, normalized but not made absolute.
            try
            {
                return NormalizeFolder(Path.GetFullPath(configuredPath));
            }
            catch
            {
                return NormalizeFolder(configuredPath);
            }
        }
    }

    /// <summary>
    /// Which kind of move a target folder belongs to.
    /// </summary>
    public enum MoveTargetKind
    {
        Errors,
        NoFilterMatch,
        NoInvoiceData
    }

    /// <summary>
    /// A target folder for files coming out of one specific monitored folder.
    /// </summary>
    public class MoveTargetOverride
    {
        public string MonitoredFolder { get; set; } = string.Empty;

        public string TargetFolder { get; set; } = string.Empty;

        public MoveTargetOverride()
        {
        }

        public MoveTargetOverride(string monitoredFolder, string targetFolder)
        {
            MonitoredFolder = monitoredFolder;
            TargetFolder = targetFolder;
        }
    }
}
