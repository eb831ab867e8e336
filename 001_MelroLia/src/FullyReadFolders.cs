/*
 * Keeps a persisted set of folder paths recorded as fully read, loaded from and saved to a JSON
 * file under the profiles application-data path. Paths are stored as given but always compared in
 * normalized form: trailing separators trimmed and invariant lowercase. Callers query membership,
 * ask whether a path lies strictly below a recorded monitored root, and prune records against
 * roots that active profiles still watch. Root paths from profiles are expanded through
 * Watcher.ExpandPath before comparison, so records match expanded roots.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;

namespace MelroLia
{
    /// <summary>
    /// Global record of monitored folders that were, at some point, processed
    /// successfully in their entirety. Only the folder path is recorded — membership
    /// means "this folder is already fully read".
    /// </summary>
    public class FullyReadFolders
    {
        public const string cFileName = "FullyReadFolders.json";

        public HashSet<string> Items { get; set; } = new();

        private static string _GetPath()
        {
            return AppData.GetAppDataPath(AppData.cPath_Profiles + "FullyReadFolders.json");
        }

        public static bool GetFileExists()
        {
            return File.Exists(_GetPath());
        }

        public static FullyReadFolders Load()
        {
            new Serializer(_GetPath()).Load(out FullyReadFolders? items);
            // When the serializer yields null, an empty record set is returned, so callers always
            // get an instance.
            return items ?? new FullyReadFolders();
        }

        public void Save()
        {
            // The TrySave outcome is discarded, so a failed write goes unreported.
            new Serializer(_GetPath()).TrySave(this, out _);
        }

        public static string Normalize(string folderPath)
        {
            // Null becomes empty; for example "C:\Data\" and "c:/data/" both normalize to
            // "c:\data" and "c:/data", so separator style inside a path still matters.
            return (folderPath ?? string.Empty).TrimEnd('\\', '/').ToLowerInvariant();
        }

        public bool Contains(string folderPath)
        {
            string normalized = Normalize(folderPath);
            // Items uses the default case-sensitive comparer and keeps raw paths, so each stored
            // entry is normalized on every lookup, which makes the scan linear.
            return Items.Any(x => Normalize(x) == normalized);
        }

        public bool Add(string folderPath)
        {
            if (string.IsNullOrWhiteSpace(folderPath) || Contains(folderPath))
            {
                return false;
            }

            // The raw path is stored; the duplicate check above is what keeps case or
            // trailing-slash variants out.
            Items.Add(folderPath);
            return true;
        }

        /// <summary>True when <paramref name="folderPath"/> lies below a monitored root that is recorded as fully read.</summary>
        public bool GetIsUnderKnownRoot(string folderPath, IEnumerable<string>? monitoredRootPaths)
        {
            if (monitoredRootPaths == null)
            {
                return false;
            }

            string candidate = Normalize(folderPath);

            foreach (string rootRaw in monitoredRootPaths)
            {
                string root = Normalize(Watcher.ExpandPath(rootRaw));
                // The length check plus root followed by a backslash requires a real child: with
                // root "c:\data", "c:\data\sub" passes while "c:\data" and "c:\database" do not.
                // The root itself must also be recorded.
                if (root.Length > 0 && candidate.Length > root.Length
                    && candidate.StartsWith(root + "\\", StringComparison.Ordinal)
                    && Contains(root))
                {
                    return true;
                }
            }

            return false;
        }

        public FullyReadFolders Clone()
        {
            // A fresh set holds the same strings, so adding to or pruning the clone leaves this
            // instance unchanged.
            return new FullyReadFolders { Items = new HashSet<string>(Items) };
        }

        /// <summary>True when <paramref name="folderPath"/> is exactly a known monitored root folder.</summary>
        public static bool GetIsMonitoredRoot(string folderPath, IEnumerable<string>? monitoredRootPaths)
        {
            if (monitoredRootPaths == null)
            {
                return false;
            }

            string candidate = Normalize(folderPath);

            foreach (string rootRaw in monitoredRootPaths)
            {
                // Unlike the instance checks, this static test ignores the recorded Items
                // entirely.
                if (candidate == Normalize(Watcher.ExpandPath(rootRaw)))
                {
                    return true;
                }
            }

            return false;
        }

        /// <summary>Removes entries that are no longer monitored-folder roots of any profile. Returns whether anything changed.</summary>
        public bool Prune(IEnumerable<string>? monitoredRootPaths)
        {
            if (monitoredRootPaths == null)
            {
                return false;
            }

            var monitoredRoots = new HashSet<string>();

            foreach (string rootRaw in monitoredRootPaths)
            {
                string root = Normalize(Watcher.ExpandPath(rootRaw));
                // Roots that normalize to empty are skipped so they can never keep an entry alive.
                if (root.Length > 0)
                {
                    monitoredRoots.Add(root);
                }
            }

            int before = Items.Count;
            // An empty root list, as opposed to null, removes every record.
            Items.RemoveWhere(x => !monitoredRoots.Contains(Normalize(x)));
            return Items.Count != before;
        }

        /// <summary>Removes entries that no active profile watches anymore. Returns whether anything changed.</summary>
        public bool PruneOrphaned(IEnumerable<Profile>? allProfiles)
        {
            if (allProfiles == null)
            {
                return false;
            }

            ICollection<Profile> profiles = allProfiles as ICollection<Profile> ?? allProfiles.ToList();
            if (profiles.Count == 0)
            {
                // Profiles present but none active still produces an empty root list, which makes
                // Prune clear every record.
                return false; // nothing loaded yet — never wipe records blindly
            }

            IEnumerable<string> monitoredRoots = profiles
                .Where(x => x != null && x.General?.Active == true && x.MonitoredFolders?.Folders != null)
                .SelectMany(x => x.MonitoredFolders!.Folders!)
                .Where(x => x != null)
                .Select(x => x.Path);

            return Prune(monitoredRoots);
        }
    }
}
