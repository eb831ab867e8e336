/*
 * Works out which profiles affect each other through a stop profile, meaning a profile that is
 * active, has an active task and is set to stop processing after it applies. Two profiles share
 * files when their processing modes accept the same extension, ignoring case, and a monitored
 * folder of one equals the other's folder or contains it as a subfolder being watched. Each query
 * rebuilds the application order with BuildOrderedList and finds the profile in it by reference or
 * by nonzero Id. It then scans forward for later profiles the stop profile covers, or backward for
 * earlier stop profiles. Acknowledged Ids stored on the profile let
 * HasUnacknowledgedEarlierStopProfiles ignore hints already confirmed, and BuildStopNote turns a
 * list of affected profiles into a localized message.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;

namespace MelroLia
{
    public static class StopProfileAnalyzer
    {
        /// <summary>
        /// Limit on the names joined into BuildStopNote's list; with 8 names, 5 are listed and the
        /// "More" text receives 3.
        /// </summary>
        public const int MaxNamesInNote = 5;

        /// <summary>Hat das Profil mindestens eine aktive Aufgabe?</summary>
        public static bool HasActiveTask(Profile profile)
        {
            if (profile == null)
            {
                return false;
            }

            // A null Tasks or List yields false, and null task entries are skipped.
            return profile.Tasks?.List?.Any(t => t != null && t.Active) ?? false;
        }

        /// <summary>Aktives Profil mit aktiver Aufgabe, das die weitere Verarbeitung nach sich stoppt?</summary>
        private static bool IsOrderStopProfile(Profile profile)
        {
            // A null profile or General makes the chain false before the flags are read.
            return profile?.General != null &&
                   profile.General.Active &&
                   profile.General.StopProcessingAfterApplying &&
                   HasActiveTask(profile);
        }

        /// <summary>Gleiche verarbeitbare Dateiendung und überlappende überwachte Ordner?</summary>
        public static bool ShareFiles(Profile a, Profile b, Func<string, string> expandPath = null)
        {
            if (a?.General == null || b?.General == null)
            {
                return false;
            }

            // If the accepted extensions differ, the profiles are treated as not sharing files and
            // the folders are never compared.
            if (!string.Equals(
                    ProcessingModeHelper.GetAcceptedExtension(a.General.ProcessingMode),
                    ProcessingModeHelper.GetAcceptedExtension(b.General.ProcessingMode),
                    StringComparison.OrdinalIgnoreCase))
            {
                return false;
            }

            return FoldersOverlap(a, b, expandPath);
        }

        /// <summary>Überschneiden sich die überwachten Ordner beider Profile?</summary>
        public static bool FoldersOverlap(Profile a, Profile b, Func<string, string> expandPath = null)
        {
            // A null argument falls back to Watcher.ExpandPath, so callers may pass their own
            // expansion.
            expandPath = expandPath ?? Watcher.ExpandPath;

            // Null entries and blank paths are dropped, so they never take part in a comparison.
            List<MonitoredFolder> sourceFolders = a?.MonitoredFolders?.Folders?
                .Where(f => f != null && !string.IsNullOrWhiteSpace(f.Path))
                .ToList();

            List<MonitoredFolder> targetFolders = b?.MonitoredFolders?.Folders?
                .Where(f => f != null && !string.IsNullOrWhiteSpace(f.Path))
                .ToList();

            // If either side has no usable folder, there is no overlap.
            if (sourceFolders == null || targetFolders == null ||
                sourceFolders.Count == 0 || targetFolders.Count == 0)
            {
                return false;
            }

            foreach (MonitoredFolder sourceFolder in sourceFolders)
            {
                // The source path is normalized once per source folder, and the target path is
                // normalized again for every pair.
                string sourcePath = NormalizeFolderPath(expandPath, sourceFolder.Path);
                foreach (MonitoredFolder targetFolder in targetFolders)
                {
                    string targetPath = NormalizeFolderPath(expandPath, targetFolder.Path);
                    // A path that normalizes to empty is skipped, so it can never count as equal
                    // to another folder or as a parent of one.
                    if (sourcePath.Length == 0 || targetPath.Length == 0)
                    {
                        continue;
                    }

                    if (string.Equals(sourcePath, targetPath, StringComparison.OrdinalIgnoreCase))
                    {
                        return true;
                    }

                    // Appending the separator stops sibling names from matching: with subfolders,
                    // C:\Data contains C:\Data\In but not C:\Data2. Containment counts only when
                    // the containing folder watches subfolders.
                    if (sourceFolder.IncludeSubfolders &&
                        targetPath.StartsWith(sourcePath + Path.DirectorySeparatorChar, StringComparison.OrdinalIgnoreCase))
                    {
                        return true;
                    }

                    // The same check in the other direction, for a target folder that contains the
                    // source folder.
                    if (targetFolder.IncludeSubfolders &&
                        sourcePath.StartsWith(targetPath + Path.DirectorySeparatorChar, StringComparison.OrdinalIgnoreCase))
                    {
                        return true;
                    }
                }
            }

            return false;
        }

        /// <summary>
        /// Expands the path and uses the raw path if expansion returns null or throws. It then
        /// trims whitespace, unifies the separators and strips trailing separators, so "C:\Data\"
        /// equals "C:\Data".
        /// </summary>
        private static string NormalizeFolderPath(Func<string, string> expandPath, string path)
        {
            string expanded;
            try
            {
                expanded = expandPath(path) ?? path;
            }
            catch
            {
                expanded = path;
            }

            return (expanded ?? string.Empty)
                .Trim()
                .Replace(Path.AltDirectorySeparatorChar, Path.DirectorySeparatorChar)
                .TrimEnd(Path.DirectorySeparatorChar);
        }

        // ===========================================================
        // Reihenfolge der Profile nachbauen
        // ===========================================================

        private static List<Profile> BuildOrderedList(IReadOnlyList<Profile> current, Profile profile)
        {
            // Copies the input so the caller's list is not changed; null gives an empty list.
            List<Profile> list = new List<Profile>(current ?? Array.Empty<Profile>());
            // The profile is added only when neither its instance nor its nonzero Id is found, so
            // the later IndexOf on the sorted list can locate it.
            if (profile != null && IndexOf(list, profile) == list.Count)
            {
                list.Add(profile);
            }

            // The returned order comes from Profiles.GetInApplicationOrder, not from the order of
            // the input.
            return Profiles.GetInApplicationOrder(list);
        }

        /// <summary>
        /// Returns list.Count rather than -1 when nothing is found. An Id of 0 never matches, so
        /// profiles with Id 0 are found only by reference.
        /// </summary>
        private static int IndexOf(IReadOnlyList<Profile> list, Profile profile)
        {
            for (int i = 0; i < list.Count; i++)
            {
                if (ReferenceEquals(list[i], profile))
                {
                    return i;
                }

                if (list[i]?.General != null && profile?.General != null &&
                    list[i].General.Id == profile.General.Id && profile.General.Id != 0)
                {
                    return i;
                }
            }

            return list.Count;
        }

        // ===========================================================
        // Spätere Profile, deren Dateien von einem Stopp-Profil mitverarbeitet werden
        // ===========================================================

        /// <summary>
        /// Spätere, aktive Profile, deren Dateien das Stopp-Profil bereits verarbeitet —
        /// also alle aktiven Profile nach dem Stopp-Profil, die mit ihm Dateien teilen
        /// (<see cref="ShareFiles"/>). Hat das Stopp-Profil aktive Filter, wird keine
        /// Liste ermittelt.
        /// </summary>
        public static List<Profile> GetLaterProfilesCoveredByStop(Profile stopProfile, IReadOnlyList<Profile> ordered, Func<string, string> expandPath = null)
        {
            List<Profile> result = new List<Profile>();
            if (ordered == null || !IsOrderStopProfile(stopProfile))
            {
                return result;
            }

            if (stopProfile.Filter != null && stopProfile.Filter.HasActiveFilters())
            {
                return result;
            }

            ordered = BuildOrderedList(ordered, stopProfile);
            // The stop profile is present after BuildOrderedList. If another entry has the same
            // Id, the index may point at that entry instead of this instance.
            int stopIndex = IndexOf(ordered, stopProfile);
            for (int i = stopIndex + 1; i < ordered.Count; i++)
            {
                Profile candidate = ordered[i];

                // Skips entries without General, any further occurrence of the stop instance,
                // inactive profiles and profiles that share no files. Candidates need neither an
                // active task nor a stop setting.
                if (candidate?.General == null || ReferenceEquals(candidate, stopProfile) ||
                    !candidate.General.Active || !ShareFiles(stopProfile, candidate, expandPath))
                {
                    continue;
                }

                result.Add(candidate);
            }

            return result;
        }

        // ===========================================================
        // Aktive Vorgängerprofile mit derselben Quelle wie ein Profil
        // ===========================================================

        /// <summary>
        /// Aktive Stopp-Profile, die in der Anwendungsreihenfolge VOR dem Profil stehen, mit ihm
        /// Dateien teilen (<see cref="ShareFiles"/>) und deren Filter sich mit denen des Profils
        /// überschneiden können.
        /// </summary>
        public static List<Profile> GetEarlierStopProfiles(Profile profile, IReadOnlyList<Profile> ordered, Func<string, string> expandPath = null)
        {
            List<Profile> result = new List<Profile>();
            // The profile itself must be active with an active task, but it does not have to be a
            // stop profile.
            if (ordered == null || profile?.General == null || !profile.General.Active || !HasActiveTask(profile))
            {
                return result;
            }

            ordered = BuildOrderedList(ordered, profile);
            int profileIndex = IndexOf(ordered, profile);
            // Only entries before the profile's position are scanned; if the profile comes first,
            // nothing is scanned.
            for (int i = 0; i < profileIndex && i < ordered.Count; i++)
            {
                Profile candidate = ordered[i];

                // Unlike the forward query, which returns nothing whenever the stop profile has
                // any active filter, here FilterOverlapAnalyzer.CanShareFiles decides for each
                // pair.
                if (ReferenceEquals(candidate, profile) ||
                    !IsOrderStopProfile(candidate) ||
                    !ShareFiles(candidate, profile, expandPath) ||
                    !FilterOverlapAnalyzer.CanShareFiles(candidate.Filter, profile.Filter))
                {
                    continue;
                }

                result.Add(candidate);
            }

            return result;
        }

        /// <summary>Vorgängerprofile ohne bestätigten Hinweis? Fehlt die Reihenfolge, zählt keine Quelle.</summary>
        public static bool HasUnacknowledgedEarlierStopProfiles(Profile profile, IReadOnlyList<Profile> ordered, Func<string, string> expandPath = null)
        {
            // A null list means every earlier stop profile counts as unacknowledged.
            List<int> acknowledged = profile?.General?.AcknowledgedEarlierStopProfileIds;
            // Example: earlier stop profiles with Ids 3 and 7 and an acknowledged list of [3] give
            // true, because 7 is missing. An empty result, for instance when ordered is null,
            // gives false.
            return GetEarlierStopProfiles(profile, ordered, expandPath)
                .Any(p => acknowledged == null || !acknowledged.Contains(p.General.Id));
        }

        /// <summary>Merkt bestätigte Vorgänger-Stopp-Ids; ohne Vorgänger wird der Hinweis zurückgesetzt.</summary>
        public static void AcknowledgeEarlierStopProfiles(Profile profile, IReadOnlyList<Profile> ordered, Func<string, string> expandPath = null)
        {
            if (profile?.General == null) return;

            // Distinct removes repeated Ids, which can arise when several entries in the order
            // carry the same Id.
            List<int> ids = GetEarlierStopProfiles(profile, ordered, expandPath)
                .Select(p => p.General.Id)
                .Distinct()
                .ToList();

            // The stored list is replaced as a whole, so Ids of profiles that no longer come
            // earlier drop out. When none remain, null is stored instead of an empty list.
            profile.General.AcknowledgedEarlierStopProfileIds = ids.Count > 0 ? ids : null;
        }

        /// <summary>Notiz am (nicht überprüften) Stopp-Profil: kurze fertige Meldung, Namensliste gekürzt.</summary>
        public static string BuildStopNote(Profile stopProfile, IReadOnlyList<Profile> notChecked)
        {
            // Entries that are null or lack General are skipped, while a null name becomes an
            // empty string and is still counted.
            List<string> names = (notChecked ?? Array.Empty<Profile>())
                .Where(p => p?.General != null)
                .Select(p => p.General.Name ?? string.Empty)
                .ToList();

            // With no names there is nothing to report, and an empty string is returned.
            if (names.Count == 0)
            {
                return string.Empty;
            }

            string list = string.Join(", ", names.Take(MaxNamesInNote));
            if (names.Count > MaxNamesInNote)
            {
                // The "More" format gets the number of omitted names as its argument.
                list += string.Format(SharedStrings.Get("SharedMessages.StopProfileNote.More"), names.Count - MaxNamesInNote);
            }

            string stoppName = stopProfile?.General?.Name ?? string.Empty;
            // The Single format gets the stop profile's name and the one name. The Multi format
            // also gets the total count, omitted names included.
            return names.Count == 1
                ? string.Format(SharedStrings.Get("SharedMessages.StopProfileNote.Single"), stoppName, list)
                : string.Format(SharedStrings.Get("SharedMessages.StopProfileNote.Multi"), stoppName, names.Count, list);
        }
    }
}
