using Newtonsoft.Json;
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text.RegularExpressions;

namespace MelroLia
{
    public class Profiles
    {
        public const string cFileName = "Profiles.json";
        public const string cFallbackFileName = "LocalCopyOfCentrallyManagedProfiles.json";

        /// <summary>
        /// A separate, local-only file carrying the per-profile statuses keyed by profile id.
        /// Contains no profile configuration.
        /// </summary>
        public const string cStatusFileName = "ProfileStatuses.json";
        private static string _lastSavedProfileStatusJson;

        public List<Profile> List { get; set; } = new List<Profile>();

        private readonly object _thisLock = new object();

        public SortingCriteria SortingCriterion { get; set; } = SortingCriteria.Name;
        public enum SortingCriteria
        {
            Status,
            Name,
            CreationTime,
            LastRegularUse,
            LastSubsequentUse,
            MonitoredFolders,
            Comment
        }
        public SortingDirections SortingDirection { get; set; }
        public enum SortingDirections
        {
            Ascending,
            Descending
        }

        public int MaxId {get;set;}

        /// <summary>
        /// If non-null, and an attempt is made to save an empty central profile file, this is called;
        /// if it returns false the save is declined. Null = never block.
        /// </summary>
        public static Func<bool> ConfirmSaveEmptyCentralProfileFile;

        // Caches the configured central-file setting once it was detected as a version-1 file, so the
        // "ignored" warning fires only when the configured path changes.
        private static volatile string _version1CentralFileSetting;

        /// <summary>
        /// Raised (once per configured central-file setting) when a version-1 central profile file is
        /// detected and therefore ignored. Null by default.
        /// </summary>
        public static Action<string> OnCentralFileFromVersion1Ignored;

        /// <summary>
        /// Raised with a short message when a profiles save fails. Null by default.
        /// </summary>
        public static Action<string> OnSaveFailed;

        /// <summary>
        /// Raised at the end of a save.
        /// </summary>
        public static event System.Action OnSaved;

        private void ValidateAndEnsureMaxId()
        {
            if (List.Any())
            {
                var maxIdInList = List.Max(p => p.General.Id);
                // This only raises MaxId; an empty list leaves it as it is.
                if (MaxId < maxIdInList)
                {
                    MaxId = maxIdInList;
                }
            }
        }

        public int GetNewId()
        {
            ValidateAndEnsureMaxId();
            // MaxId never decreases, and Delete does not lower it, so ids of removed profiles are
            // not handed out again. Example: ids 3 and 7 with MaxId 5 → MaxId becomes 7 and 8 is
            // returned.
            return ++MaxId;
        }

        public void Add(Profile profile)
        {
            Add(profile, DateTime.Now);
        }

        public void Add(Profile profile, DateTime creationTime)
        {
            profile.General.Id = GetNewId();
            profile.General.CreationTime = creationTime;
            profile.General.AcknowledgedEarlierStopProfileIds = null;
            profile.General.LastActivationTime = DateTime.MinValue;
            //Just in case we are re-adding a profile that was previously deactivated, we must set LastDeactivationTime to avoid an issue:
            if (profile.General.LastDeactivationTime.ToUtc() < creationTime.ToUtc().AddMinutes(-5))
                profile.General.LastDeactivationTime = DateTime.MinValue;
            List.Add(profile);
            return;

        }

        public void Delete(Profile profile)
        {
            // Removing a profile that is not in the list does nothing.
            List.Remove(profile);
            return;
        }

        /// <summary>
        /// Orders the profiles Active first, then by profile name.
        /// </summary>
        public static List<Profile> GetInApplicationOrder(IEnumerable<Profile> profiles)
        {
            // A null profile or a null General counts as inactive. Under the default comparer,
            // null names sort before non-null ones.
            return (profiles ?? Enumerable.Empty<Profile>())
                .OrderByDescending(p => p != null && p.General != null && p.General.Active)
                .ThenBy(p => p?.General?.Name)
                .ToList();
        }

        /// <summary>
        /// Sorts the list by the current sorting criterion and direction, active profiles first.
        /// </summary>
        public void UpdateSorting(bool save)
        {
            List<Profile> profiles;
            //Arrange:
            switch (this.SortingCriterion)
            {
                case SortingCriteria.Status:
                    // Only the Status criterion lets the direction move inactive profiles first.
                    // Every other criterion keeps active profiles first in both directions.
                    if (this.SortingDirection == SortingDirections.Ascending)
                        profiles = List.OrderByDescending(p => p.General.Active).ThenBy(p => p.General.Name).ToList();
                    else
                        profiles = List.OrderBy(p => p.General.Active).ThenBy(p => p.General.Name).ToList();
                    break;
                case SortingCriteria.Name:
                    if (this.SortingDirection == SortingDirections.Ascending)
                        profiles = List.OrderByDescending(p => p.General.Active).ThenBy(p => p.General.Name).ToList();
                    else
                        profiles = List.OrderByDescending(p => p.General.Active).ThenByDescending(p => p.General.Name).ToList();
                    break;
                case SortingCriteria.CreationTime:
                    if (this.SortingDirection == SortingDirections.Ascending)
                        profiles = List.OrderByDescending(p => p.General.Active).ThenBy(p => p.General.CreationTime).ThenBy(p => p.General.Name).ToList();
                    else
                        profiles = List.OrderByDescending(p => p.General.Active).ThenByDescending(p => p.General.CreationTime).ThenBy(p => p.General.Name).ToList();
                    break;
                case SortingCriteria.LastRegularUse:
                    if (this.SortingDirection == SortingDirections.Ascending)
                        profiles = List.OrderByDescending(p => p.General.Active).ThenBy(p => p.Status.LastApplicationTime).ThenBy(p => p.General.Name).ToList();
                    else
                        profiles = List.OrderByDescending(p => p.General.Active).ThenByDescending(p => p.Status.LastApplicationTime).ThenBy(p => p.General.Name).ToList();
                    break;
                case SortingCriteria.LastSubsequentUse:
                    if (this.SortingDirection == SortingDirections.Ascending)
                        profiles = List.OrderByDescending(p => p.General.Active).ThenBy(p => p.Status.LastCaughtUpTime).ThenBy(p => p.General.Name).ToList();
                    else
                        profiles = List.OrderByDescending(p => p.General.Active).ThenByDescending(p => p.Status.LastCaughtUpTime).ThenBy(p => p.General.Name).ToList();
                    break;
                case SortingCriteria.MonitoredFolders:
                    if (this.SortingDirection == SortingDirections.Ascending)
                        profiles = List.OrderByDescending(p => p.General.Active).ThenBy(p => p.MonitoredFolders.GetMonitoredFoldersAsString()).ThenBy(p => p.General.Name).ToList();
                    else
                        profiles = List.OrderByDescending(p => p.General.Active).ThenByDescending(p => p.MonitoredFolders.GetMonitoredFoldersAsString()).ThenBy(p => p.General.Name).ToList();
                    break;
                case SortingCriteria.Comment:
                    if (this.SortingDirection == SortingDirections.Ascending)
                        profiles = List.OrderByDescending(p => p.General.Active).ThenBy(p => p.General.Comment).ThenBy(p => p.General.Name).ToList();
                    else
                        profiles = List.OrderByDescending(p => p.General.Active).ThenByDescending(p => p.General.Comment).ThenBy(p => p.General.Name).ToList();
                    break;
                default:
                    profiles = List.OrderByDescending(p => p.General.Active).ThenBy(p => p.General.Name).ToList();
                    break;
            }
            // Only the reference swap is locked. The sorted copy is built from the list as it was
            // read before the lock.
            lock (_thisLock)
            {
                List = profiles;
            }

            if (save)
                Save();

        }

        public static Profiles Load()
        {
            // Detect a version-1 central file first; such a file is ignored and the local profiles file is used.
            CheckCentralFileIsFromVersion1();

            var usesCentral = GetUsesCentrallyManagedProfileFile();
            string currentUsedProfileFile = usesCentral ? CentralProfileFilePath : AppData.GetAppDataPath(Profiles.cFileName);
            Profiles profiles;

            if (usesCentral && Options.Instance.General.AllowEditingOfCentrallyManagedProfileFile)
            {
                // With editing allowed, the central file is loaded directly even when missing,
                // which yields an empty Profiles.
                if (!File.Exists(CentralProfileFilePath))
                {
                    ErrorLog.Instance.Add(new ErrorLogItem(new FileNotFoundException("The centrally managed profiles file doesn't exist."), String.Empty));
                }
            }
            else if (usesCentral && !Options.Instance.General.AllowEditingOfCentrallyManagedProfileFile)
            {
                if (!File.Exists(CentralProfileFilePath))
                {
                    // If neither file exists, currentUsedProfileFile keeps the missing central
                    // path. The load below then fails and an empty Profiles is used.
                    string errorMessage = "The centrally managed profiles file doesn't exist.";
                    // Fall back to the local profiles file if there is one:
                    if (File.Exists(AppData.GetAppDataPath(Profiles.cFileName)))
                    {
                        currentUsedProfileFile = AppData.GetAppDataPath(Profiles.cFileName);
                        errorMessage = "The centrally managed profiles file doesn't exist or isn't accessible!";
                    }
                    ErrorLog.Instance.Add(new ErrorLogItem(new FileNotFoundException(errorMessage), String.Empty));
                }
                else
                {
                    // Copy the centrally managed file into a local copy
                    try
                    {
                        // Export the centrally managed profiles to the LocalCopyOfCentrallyManagedProfiles.json in the appdata folder:
                        string TargetFilePath = AppData.GetAppDataPath(Profiles.cFallbackFileName);
                        File.Copy(CentralProfileFilePath, TargetFilePath, true);

                        // and then check whether the centrally managed profiles file actually contains any profiles:
                        Serializer loadProfSerializer = new Serializer(currentUsedProfileFile);
                        Profiles profilesToCheck;
                        if (loadProfSerializer.Load(out profilesToCheck) && profilesToCheck.List.Any())
                        {
                            // If it does contain profiles, then copy the local copy to AppData/Profiles.json and use that.
                            File.Copy(TargetFilePath, AppData.GetAppDataPath(Profiles.cFileName), true);
                            currentUsedProfileFile = AppData.GetAppDataPath(Profiles.cFileName);
                        }
                    }
                    catch (Exception ex)
                    {
                        //We're still using the centrally managed profiles file at this stage (e.g. if this agent has no write access)
                        ErrorLog.Instance.Add(new ErrorLogItem(ex, String.Empty));
                    }
                }
            }

            Serializer serializer = new Serializer(currentUsedProfileFile);

            if (serializer.Load(out profiles) && profiles != null)
            {
                NoMatchNotificationMigration.RunOnceIfNeeded(profiles.List, null, true);
                foreach (var profile in profiles.List)
                {
                    profile.UpgradeIfNeeded();
                }
                // After loading, the list is ordered active first and then by name, whatever
                // SortingCriterion holds.
                profiles.List = GetInApplicationOrder(profiles.List);
            }
            else
            {
                profiles = new Profiles();
            }
            // This also runs on the empty fallback; with no profiles in the list, every stored
            // status is left unattached.
            profiles.ImportProfileStatuses();
            return profiles;
        }

        /// <summary>
        /// Loads the per-profile statuses from the local-only status file and attaches them to the
        /// profiles with the matching id.
        /// </summary>
        public void ImportProfileStatuses()
        {
            try
            {
                string path = AppData.GetAppDataPath(Profiles.cStatusFileName);
                if (!File.Exists(path))
                    return;
                List<ProfileStatus> statuses;
                if (new Serializer(path).Load(out statuses) && statuses != null)
                {
                    // When ids are duplicated, the first profile in list order gets the status.
                    var byId = new Dictionary<int, Profile>();
                    foreach (var p in List)
                        if (!byId.ContainsKey(p.General.Id))
                            byId.Add(p.General.Id, p);
                    foreach (var s in statuses)
                    {
                        Profile p;
                        // Statuses whose id matches no current profile are dropped.
                        if (byId.TryGetValue(s.ProfileId, out p))
                            p.Status = s;
                    }
                }
            }
            catch (Exception ex)
            {
                ErrorLog.Instance.Add(new ErrorLogItem(ex, String.Empty));
            }
        }

        /// <summary>
        /// Saves the per-profile statuses to the small local-only file. Skips the disk write
        /// when the payload is unchanged.
        /// </summary>
        public static void SaveProfileStatuses(IEnumerable<Profile> profiles)
        {
            if (profiles == null)
                return;
            try
            {
                var statuses = new List<ProfileStatus>();
                foreach (var p in profiles)
                    if (p != null && p.Status != null)
                    {
                        // keep the key aligned with the profile identity
                        p.Status.ProfileId = p.General.Id;
                        statuses.Add(p.Status);
                    }
                string json = JsonConvert.SerializeObject(statuses, Serializer.JsonSettings);
                // The cache is static, so it is shared by all Profiles instances. It is updated
                // only after a successful write, so a failed write is retried on the next call
                // even if nothing has changed.
                if (json == _lastSavedProfileStatusJson)
                    return;
                string err;
                if (new Serializer(AppData.GetAppDataPath(Profiles.cStatusFileName)).TrySave(statuses, out err))
                    _lastSavedProfileStatusJson = json;
            }
            catch (Exception ex)
            {
                ErrorLog.Instance.Add(new ErrorLogItem(ex, String.Empty));
            }
        }

        // The expanded central-file path, derived fresh from Options on each call.
        private static string CentralProfileFilePath
        {
            get
            {
                return Watcher.ExpandPath(Options.Instance.General.CentrallyManagedProfileFile ?? string.Empty);
            }
        }

        // True when a central file is configured AND it is NOT a version-1 central file. Shared by
        // Save() and Load() so both make the same local-vs-central decision.
        public static bool GetUsesCentrallyManagedProfileFile()
        {
            string s = Options.Instance.General.CentrallyManagedProfileFile;
            if (string.IsNullOrWhiteSpace(s))
                return false;
            // The result is false while the configured setting equals the cached version-1
            // setting, ignoring case.
            return !string.Equals(s, _version1CentralFileSetting, StringComparison.OrdinalIgnoreCase);
        }

        // True when a central profile file is configured at all.
        public static bool IsCentralProfileFileConfigured()
        {
            return !string.IsNullOrWhiteSpace(Options.Instance.General.CentrallyManagedProfileFile);
        }

        // Central-file compatibility check. When the configured central file is a version-1 file, the
        // setting is remembered (so the central file is neither read nor written), an ErrorLog entry is
        // added and OnCentralFileFromVersion1Ignored is raised, once per configured setting.
        // Returns true if the central file is ignored.
        private static bool CheckCentralFileIsFromVersion1()
        {
            string configured = Options.Instance.General.CentrallyManagedProfileFile;
            // The cache is cleared whenever the central file is unconfigured or not version 1. A
            // later version-1 detection then logs and notifies again.
            if (string.IsNullOrWhiteSpace(configured) || !CentralProfileFile.CheckCentralFile(CentralProfileFilePath, AppData.GetAppDataPath(Profiles.cFileName)))
            {
                _version1CentralFileSetting = null;
                return false;
            }

            // The setting is compared case-insensitively, so a change in letter case alone does
            // not repeat the warning.
            if (!string.Equals(configured, _version1CentralFileSetting, StringComparison.OrdinalIgnoreCase))
            {
                _version1CentralFileSetting = configured;
                var msg = string.Format(SharedGlobalStrings.FileIsInVersion1ModeIgnored, configured);
                ErrorLog.Instance.Add(new ErrorLogItem(new Exception(msg), String.Empty));
                // Handler exceptions are swallowed so that a failing notification cannot abort
                // Load or Save.
                try { OnCentralFileFromVersion1Ignored?.Invoke(msg); } catch { }
            }
            return true;
        }

        // Read-only hint for the UI. Returns null unless a configured central file was detected as version 1.
        public static string GetCentralFileFromVersion1Hint()
        {
            // The hint is given only when a central file is configured but not in use, which is
            // the version-1 case.
            if (!IsCentralProfileFileConfigured() || GetUsesCentrallyManagedProfileFile())
                return null;
            return string.Format(SharedGlobalStrings.FileIsInVersion1ModeIgnored, Options.Instance.General.CentrallyManagedProfileFile);
        }

        // Test hook: reset the cached version-detection state so unit tests stay isolated.
        public static void ResetCentralFileCheckForTests()
        {
            _version1CentralFileSetting = null;
            CentralProfileFile.ResetForTests();
        }

        public static DateTime GetLastWriteTimeOfCentrallyManagedProfileFile()
        {
            try
            {
                if (File.Exists(CentralProfileFilePath))
                    return File.GetLastWriteTime(CentralProfileFilePath);
            }
            catch (Exception ex)
            {
                ErrorLog.Instance.Add(new ErrorLogItem(ex, String.Empty));
            }
            // This is returned when the file is missing or cannot be read.
            return DateTime.MinValue;
        }

        public void Save()
        {
            foreach (var profile in List)
            {
                profile.Version = 2;
                if (profile.Tasks?.List != null)
                {
                    foreach (var task in profile.Tasks.List)
                        task?.NormalizePathPatterns();
                }
            }

            // Always save the local profiles file.
            string localSaveError;
            // The local file is always written first. Its failure is reported but does not prevent
            // the central write.
            if (!new Serializer(AppData.GetAppDataPath(Profiles.cFileName)).TrySave(this, out localSaveError))
            {
                ErrorLog.Instance.Add(new ErrorLogItem(new Exception(localSaveError), String.Empty));
                NotifySaveFailed(localSaveError);
            }

            // Re-check the version inside Save() as well, so a version-1 central file that appeared
            // in the meantime is never written to.
            CheckCentralFileIsFromVersion1();

            if (GetUsesCentrallyManagedProfileFile() && Options.Instance.General.AllowEditingOfCentrallyManagedProfileFile)
            {
                // Saving an empty list over the central file needs the confirmation, if one is wired.
                var confirmSaveEmpty = ConfirmSaveEmptyCentralProfileFile;
                // A non-empty list always proceeds, and so does an empty one when no confirmation
                // is wired. If the callback declines, the central file is left untouched and no
                // failure is reported.
                bool emptyOk = List.Any() || confirmSaveEmpty == null || confirmSaveEmpty();

                string centralSaveError;
                if (emptyOk && !new Serializer(CentralProfileFilePath).TrySave(this, out centralSaveError))
                {
                    ErrorLog.Instance.Add(new ErrorLogItem(new Exception(centralSaveError), String.Empty));
                    NotifySaveFailed(centralSaveError + " - It can't be saved to the centrally managed profile file at " + CentralProfileFilePath + ", i.e. profiles currently stored on any peer PCs won't receive changes!");
                }
            }

            try
            {
                // OnSaved is raised even when the local or central write failed. Handler
                // exceptions are logged rather than propagated.
                OnSaved?.Invoke();
            }
            catch (Exception ex) { ErrorLog.Instance.Add(new ErrorLogItem(ex, String.Empty)); }
        }

        private static void NotifySaveFailed(string message)
        {
            try { OnSaveFailed?.Invoke(message); } catch { }
        }

        public string GetCopyName(string name)
        {
            // Remove an existing copy suffix from the name:
            Regex regex = new Regex(" " + SharedGlobalStrings.Copy + @" \d+$");
            // Any trailing copy suffix is stripped first, so copying a copy numbers from the same
            // base. A null name becomes the empty base.
            name = regex.Replace(name ?? String.Empty, String.Empty);

            // Determine the highest number already used by a copy of this base name:
            regex = new Regex(Regex.Escape(name) + " " + SharedGlobalStrings.Copy + @" (\d+)$");
            int suffix = 0;
            foreach (Profile p in List)
            {
                string candidate = p.General.Name ?? String.Empty;
                Match match = regex.Match(candidate);
                // The last group is the (\d+) capture. Numbers too large for int fail TryParse and
                // are ignored.
                if (match.Success && int.TryParse(match.Groups[match.Groups.Count - 1].Value, out int substringSuffix))
                    suffix = Math.Max(substringSuffix, suffix);
            }
            // Example, with C standing for the Copy string: names "A C 2" and "A C 5" present →
            // copying "A C 2" gives "A C 6".
            return name + " " + SharedGlobalStrings.Copy + " " + (suffix + 1);
        }

        public Profile AddCopy(Profile profileToCopy)
        {
            Profile new_profile = null;
            try
            {
                // Deep clone via JSON.
                new_profile = JsonConvert.DeserializeObject<Profile>(
                    JsonConvert.SerializeObject(profileToCopy, Serializer.JsonSettings),
                    Serializer.JsonSettings);
                new_profile.General.Name = this.GetCopyName(new_profile.General.Name);
                // a copy is a fresh configuration: reset the Status copied from the source.
                new_profile.Status = new ProfileStatus();
                new_profile.General.Active = false;
                new_profile.General.LastActivationTime = DateTime.MinValue;
                new_profile.General.LastDeactivationTime = DateTime.MinValue;
                // Add assigns a fresh id and creation time, and the result is saved at once.
                this.Add(new_profile);
                this.Save();
            }
            catch (Exception ex) { ErrorLog.Instance.Add(new ErrorLogItem(ex, String.Empty)); }
            // This is null if cloning threw. If a later step threw, it is the partly prepared
            // copy, which may not be in the list.
            return new_profile;
        }

        public List<(Profile profile, bool match)> GetWithFilter(string searchTerm, bool showMatchesOnly, out bool hasFilteredOut)
        {
            hasFilteredOut = false;
            var profilesInOrder = List.Select(p => ((Profile)p, true)).ToList();

            if (!string.IsNullOrWhiteSpace(searchTerm))
            {
                profilesInOrder = profilesInOrder.Select(
                    tuple =>
                    {
                        //search name, comment and folders
                        return (tuple.Item1, new[]
                            {
                                tuple.Item1.General.Name,
                                tuple.Item1.General.Comment,
                                String.Join(Environment.NewLine, tuple.Item1.MonitoredFolders.Folders.Select(folder => folder.Path))
                            }.Any(text => (text ?? String.Empty).IndexOf(searchTerm, StringComparison.CurrentCultureIgnoreCase) > -1));
                    }).ToList();
                // This is set for any non-blank term, even when every profile matched.
                hasFilteredOut = true;
                if (showMatchesOnly)
                    profilesInOrder = profilesInOrder.Where(tuple => tuple.Item2).ToList();
            }

            return profilesInOrder;
        }
    }
}
