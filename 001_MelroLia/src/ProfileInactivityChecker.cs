using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;

namespace MelroLia
{
    /// <summary>
    /// Preview of whether profiles are due for an inactivity notification or overdue (highlight-only).
    /// The due state is measured from the more recent of the last activity and the last inactivity notification,
    /// so a sent notification resets the clock until the inactivity has accumulated again.
    /// All time comparisons are done in UTC.
    /// </summary>
    public static class ProfileInactivityChecker
    {
        /// <summary>Default period: 45 days without any matching invoice.</summary>
        public const int DefaultDays = 45;

        public const int MinDays = 1;
        public const int MaxDays = 3650;

        /// <summary>
        /// Per-profile settings after resolving General.InactivityMode, the Notification fields
        /// and the global OptionsProcessing fallback.
        /// </summary>
        public static ProfileInactivityRule Resolve(Profile profile, OptionsProcessing processing)
        {
            var g = profile?.General;
            var n = profile?.Notification;

            // Whitespace-only profile recipients count as unset and fall back to the global list.
            string recipients = !string.IsNullOrWhiteSpace(n?.RecipientsOnInactivity)
                ? n.RecipientsOnInactivity
                : processing?.RecipientsOnProfileInactivity ?? string.Empty;

            // A null Notification gives a null enum, which falls to the default arm and uses the
            // global setting, as any value other than On or Off does.
            bool notifyOn = n?.InactivityNotify switch
            {
                ProfileInactivityNotify.On => true,
                ProfileInactivityNotify.Off => false,
                _ => processing?.NotifyOnProfileInactivity ?? false,
            };

            var mode = g?.InactivityMode ?? ProfileInactivityMode.Default;

            // Off sets Days to 0, and IsDue and IsOverdue return false for days <= 0. Custom takes
            // g.InactivityDays as stored. g is non-null there because the mode could only be
            // Custom if it came from g.
            return mode switch
            {
                ProfileInactivityMode.Off => new ProfileInactivityRule
                {
                    HighlightEnabled = false,
                    NotifyEnabled = false,
                    Days = 0,
                    Recipients = recipients,
                },
                ProfileInactivityMode.Custom => new ProfileInactivityRule
                {
                    HighlightEnabled = true,
                    NotifyEnabled = notifyOn,
                    Days = g.InactivityDays,
                    Recipients = recipients,
                },
                _ => new ProfileInactivityRule
                {
                    HighlightEnabled = processing?.HighlightInactiveProfiles ?? false,
                    NotifyEnabled = notifyOn,
                    Days = processing?.ProfileInactivityDays ?? DefaultDays,
                    Recipients = recipients,
                },
            };
        }

        /// <summary>Last time an invoice matched this profile (direct processing), UTC. Null if never.</summary>
        public static DateTime? GetLastMatchUtc(Profile profile)
        {
            // MinValue is the "never" sentinel and maps to null.
            var last = profile?.Status?.LastApplicationTime ?? DateTime.MinValue;
            return last == DateTime.MinValue ? null : TimeHelper.ToUtc(last);
        }

        /// <summary>Last historical catch-up match, recorded in metadata only — never a run date. UTC. Null if never.</summary>
        public static DateTime? GetLastCatchUpMatchUtc(Profile profile)
        {
            var last = profile?.Status?.LastCatchUpMatchInvoiceDate ?? DateTime.MinValue;
            return last == DateTime.MinValue ? null : TimeHelper.ToUtc(last);
        }

        /// <summary>
        /// The relevant "activity" time in UTC: the most recent evidence the profile handled an
        /// invoice. That is the most recent of a direct match
        /// (<see cref="ProfileStatus.LastApplicationTime"/>)
        /// and a catch-up match (<see cref="ProfileStatus.LastCatchUpMatchInvoiceDate"/>).
        /// Notification send times are not taken into account here.
        /// Falls back to when the profile was created if neither exists; DateTime.MinValue when none
        /// of these exist.
        /// </summary>
        public static DateTime GetLastActivityUtc(Profile profile)
        {
            var lastMatch = GetLastMatchUtc(profile);
            var lastCatchUp = GetLastCatchUpMatchUtc(profile);

            // On a tie the direct match wins (strictly greater). EvidenceIsCatchUp uses the same
            // comparison, so the evidence text stays consistent with SinceUtc; change both
            // together.
            if (lastCatchUp != null && (lastMatch == null || lastCatchUp.Value > lastMatch.Value))
                lastMatch = lastCatchUp;

            if (lastMatch != null)
                return lastMatch.Value;

            // Creation time is used only when there has been neither a direct nor a catch-up
            // match, so a new profile starts its period at creation.
            var created = profile?.General?.CreationTime ?? DateTime.MinValue;
            if (created != DateTime.MinValue)
                return TimeHelper.ToUtc(created);

            return DateTime.MinValue;
        }

        /// <summary>
        /// The reference point used to decide when the next notification is due, in UTC:
        /// the later of the last activity and the last inactivity notification sent.
        /// Returns DateTime.MinValue when the profile has never been active and never notified.
        /// </summary>
        public static DateTime GetReferenceUtc(Profile profile)
        {
            var reference = GetLastActivityUtc(profile);

            var lastNotification = profile?.Status?.LastInactivityNotificationTime ?? DateTime.MinValue;
            if (lastNotification != DateTime.MinValue)
            {
                var notificationUtc = TimeHelper.ToUtc(lastNotification);
                if (notificationUtc > reference)
                    reference = notificationUtc;
            }

            return reference;
        }

        /// <summary>
        /// Whole days since the profile's last activity (<see cref="GetLastActivityUtc"/>).
        /// The reference point used to decide when the next notification is due is
        /// <see cref="GetReferenceUtc"/>, which also takes a reset notification into account.
        /// </summary>
        public static int DaysSinceLastActivity(Profile profile, DateTime nowUtc)
        {
            var reference = GetLastActivityUtc(profile);
            // -1 means there is no activity time at all. BuildRows clamps it to 0.
            if (reference == DateTime.MinValue)
                return -1;
            // Floor counts whole days: 44.9 days gives 44. A reference in the future gives a
            // negative value, for example -0.5 days gives -1.
            return (int)Math.Floor((nowUtc - reference).TotalDays);
        }

        /// <summary>
        /// Overdue (red highlight while the application is running): the profile has been inactive for at
        /// least <paramref name="days"/> days, measured from the last activity (<see cref="GetLastActivityUtc"/>).
        /// A sent notification does not clear the highlight.
        /// </summary>
        public static bool IsOverdue(Profile profile, int days, DateTime nowUtc)
        {
            if (profile?.General == null || !profile.General.Active || days <= 0)
                return false;

            var reference = GetLastActivityUtc(profile);
            // Unlike IsDue, this ignores notification times. With activity 50 days ago, a
            // notification 10 days ago and 45 days, this is true while IsDue is false.
            return reference != DateTime.MinValue && nowUtc - reference >= TimeSpan.FromDays(days);
        }

        public static bool IsDue(Profile profile, int days, DateTime nowUtc)
        {
            if (profile?.General == null || !profile.General.Active || days <= 0)
                return false;

            // This is measured from GetReferenceUtc, so a sent notification restarts the period.
            // Example: activity 100 days ago, notification 30 days ago, 45 days: not due for
            // another 15 days.
            var lastMatch = GetReferenceUtc(profile);
            return lastMatch != DateTime.MinValue && nowUtc - lastMatch >= TimeSpan.FromDays(days);
        }

        /// <summary>
        /// Newly activated profiles cannot be due before this time, even when their creation date is old.
        /// </summary>
        public static readonly TimeSpan ActivationGrace = TimeSpan.FromMinutes(15);

        public static DateTime? GetActivationGraceEndUtc(Profile profile)
        {
            var activated = profile?.General?.LastActivationTime ?? DateTime.MinValue;
            // Grace ends 15 minutes after the last activation. Null means the profile was never
            // activated, and then no grace applies.
            return activated == DateTime.MinValue ? null : TimeHelper.ToUtc(activated) + ActivationGrace;
        }

        private static bool TryGetDueRule(Profile profile, OptionsProcessing processing, DateTime nowUtc, out ProfileInactivityRule rule)
        {
            // rule stays null when the profile is missing or inactive. It is set, but false is
            // returned, when notification is off or has no recipients.
            rule = null;

            if (profile?.General == null || !profile.General.Active)
                return false;

            rule = Resolve(profile, processing);

            if (!rule.NotifyEnabled || string.IsNullOrWhiteSpace(rule.Recipients))
                return false;

            return IsDue(profile, rule.Days, nowUtc);
        }

        /// <summary>
        /// Earliest end of the activation grace among due profiles that are currently inside it
        /// (activation + <see cref="ActivationGrace"/>).
        /// </summary>
        public static DateTime? GetEarliestPendingGraceEndUtc(IEnumerable<Profile> profiles, OptionsProcessing processing, DateTime nowUtc)
        {
            DateTime? earliest = null;

            foreach (var profile in profiles ?? Enumerable.Empty<Profile>())
            {
                // Only profiles that would be due apart from the grace are considered. These are
                // exactly the ones FindDue skips until their grace ends.
                if (!TryGetDueRule(profile, processing, nowUtc, out _))
                    continue;

                var graceEnd = GetActivationGraceEndUtc(profile);
                // nowUtc >= graceEnd is the complement of FindDue's nowUtc < graceEnd check, so at
                // the boundary a profile is either pending here or a hit there, never both or
                // neither.
                if (graceEnd == null || nowUtc >= graceEnd.Value)
                    continue;

                if (earliest == null || graceEnd.Value < earliest.Value)
                    earliest = graceEnd;
            }

            // Null when no due profile is still inside its grace.
            return earliest;
        }

        private static ProfileInactivityHit CreateHit(Profile profile, ProfileInactivityRule rule)
        {
            return new ProfileInactivityHit
            {
                Profile = profile,
                Days = rule.Days,
                Recipients = rule.Recipients,
                LastMatchUtc = GetLastMatchUtc(profile),
                LastCatchUpMatchUtc = GetLastCatchUpMatchUtc(profile),
                SinceUtc = GetLastActivityUtc(profile),
            };
        }

        /// <summary>Active profiles whose notification rule says they are currently due (activation grace excluded).</summary>
        public static List<ProfileInactivityHit> FindDue(IEnumerable<Profile> profiles, OptionsProcessing processing, DateTime nowUtc)
        {
            var hits = new List<ProfileInactivityHit>();
            foreach (var profile in profiles ?? Enumerable.Empty<Profile>())
            {
                if (!TryGetDueRule(profile, processing, nowUtc, out var rule))
                    continue;

                // Profiles still inside their activation grace are skipped.
                var graceEnd = GetActivationGraceEndUtc(profile);
                if (graceEnd != null && nowUtc < graceEnd.Value)
                    continue;

                hits.Add(CreateHit(profile, rule));
            }

            return hits;
        }

        /// <summary>Highlight-only: active profiles whose highlight threshold has elapsed (no notification rule required).</summary>
        public static List<ProfileInactivityHit> FindOverdue(IEnumerable<Profile> profiles, OptionsProcessing processing, DateTime nowUtc)
        {
            var hits = new List<ProfileInactivityHit>();
            foreach (var profile in profiles ?? Enumerable.Empty<Profile>())
            {
                if (profile?.General == null || !profile.General.Active)
                    continue;

                var rule = Resolve(profile, processing);
                // Highlighting needs neither recipients nor notification to be enabled.
                if (!rule.HighlightEnabled || !IsOverdue(profile, rule.Days, nowUtc))
                    continue;

                hits.Add(CreateHit(profile, rule));
            }

            return hits;
        }

        /// <summary>
        /// Builds the inactivity table rows from the given hits.
        /// </summary>
        public static List<ProfileInactivityRow> BuildRows(
            IEnumerable<ProfileInactivityHit> hits,
            DateTime nowUtc,
            System.Globalization.CultureInfo culture = null)
        {
            var rows = new List<ProfileInactivityRow>();
            foreach (var hit in hits ?? Enumerable.Empty<ProfileInactivityHit>())
            {
                var g = hit?.Profile?.General;
                if (g == null)
                    continue;

                // DaysSince is clamped to 0, which covers both the -1 sentinel and references that
                // lie in the future.
                rows.Add(new ProfileInactivityRow
                {
                    ProfileId = g.Id,
                    Name = g.Name ?? string.Empty,
                    DaysSince = Math.Max(0, DaysSinceLastActivity(hit.Profile, nowUtc)),
                    PeriodDays = hit.Days,
                    LastMatchText = FormatLastEvidence(hit, culture),
                });
            }

            return rows;
        }

        /// <summary>Disables inactivity handling (mode Off) for the given profiles.</summary>
        public static int DisableWarning(IEnumerable<Profile> profiles, IReadOnlyCollection<int> profileIds)
        {
            if (profiles == null || profileIds == null || profileIds.Count == 0)
                return 0;

            var count = 0;
            foreach (var profile in profiles)
            {
                if (profile?.General == null || !profileIds.Contains(profile.General.Id))
                    continue;
                // Profiles already Off are not counted, so the return value is the number actually
                // changed.
                if (profile.General.InactivityMode == ProfileInactivityMode.Off)
                    continue;

                profile.General.InactivityMode = ProfileInactivityMode.Off;
                count++;
            }

            return count;
        }

        /// <summary>
        /// Records catch-up history without counting it as application activity.
        /// Only a newer invoice date than the one already recorded is stored.
        /// Returns true when the status was changed and the profile must be saved.
        /// </summary>
        public static bool RecordCatchUpMatch(ProfileStatus status, DateTime invoiceDate, DateTime processedUtc)
        {
            if (status == null || invoiceDate == DateTime.MinValue)
                return false;

            // The invoice date (date-only), read as local midnight — but never after processing time.
            var invoiceUtc = new DateTime(invoiceDate.Year, invoiceDate.Month, invoiceDate.Day, 0, 0, 0, DateTimeKind.Local).ToUniversalTime();

            // MinValue stands for "no processing time given", so the current time is used as the
            // upper bound instead.
            var processed = processedUtc == DateTime.MinValue ? DateTime.UtcNow : TimeHelper.ToUtc(processedUtc);
            // Clamping keeps a catch-up date from landing in the future. Otherwise
            // DaysSinceLastActivity would go negative and the profile would look active until that
            // date. For example, an invoice dated tomorrow that is processed today is stored as
            // the processing time.
            if (invoiceUtc > processed)
                invoiceUtc = processed;

            var last = status.LastCatchUpMatchInvoiceDate;
            // An equal or older date returns false, so a replayed or out-of-order catch-up never
            // moves the stored date backwards and never asks for a needless save.
            if (last != DateTime.MinValue && invoiceUtc <= TimeHelper.ToUtc(last))
                return false;

            status.LastCatchUpMatchInvoiceDate = invoiceUtc;
            return true;
        }

        /// <summary>Text of the last known evidence for the inactivity table.</summary>
        public static string FormatLastEvidence(ProfileInactivityHit hit, System.Globalization.CultureInfo culture = null)
        {
            if (hit?.Profile?.General == null)
                return string.Empty;

            culture ??= AppData.OriginalCultureInfo;

            if (hit.EvidenceIsCatchUp)
            {
                var baseText = SharedGlobalStrings.Last_catch_up_match_format;
                // EvidenceIsCatchUp being true guarantees LastCatchUpMatchUtc has a value.
                return string.Format(baseText, hit.LastCatchUpMatchUtc!.Value.ToLocalTime().ToString(AppData.StandardFileFormatDate, culture));
            }

            if (hit.LastMatchUtc.HasValue)
                return hit.LastMatchUtc.Value.ToLocalTime().ToString(AppData.StandardFileFormatDate, culture);

            var created = hit.Profile.General.CreationTime;
            var createdStr = created != DateTime.MinValue ? TimeHelper.ToLocal(created).ToString(AppData.StandardFileFormatDate, culture) : Globals.Invariant.Resources.N_A;
            return string.Format(SharedGlobalStrings.Profile_creation_time_format, createdStr);
        }

        /// <summary>
        /// Counts recent log items in the profile's watched folders that ended NoMatch / NoInvoiceData.
        /// </summary>
        public static void CountUnprocessedFiles(
            Profile profile,
            IEnumerable<InvoiceFileInfo> logEntries,
            DateTime sinceUtc,
            out int noMatch,
            out int noInvoiceData,
            Func<string, string> expandPath = null)
        {
            noMatch = 0;
            noInvoiceData = 0;

            if (profile?.MonitoredFolders?.Folders == null || profile.General == null || logEntries == null)
                return;

            // The expander can be supplied by the caller; otherwise Watcher.ExpandPath is used.
            expandPath ??= Watcher.ExpandPath;

            // Roots that are empty after normalisation are dropped, for example a path made only
            // of separators.
            var watchRoots = profile.MonitoredFolders.Folders
                .Where(f => f != null && !string.IsNullOrWhiteSpace(f.Path))
                .Select(f => (Root: NormalizeFolderPath(expandPath(f.Path)), Recurse: f.IncludeSubfolders))
                .Where(x => x.Root.Length > 0)
                .ToList();

            if (watchRoots.Count == 0)
                return;

            var acceptedExt = ProcessingModeHelper.GetAcceptedExtension(profile.General.ProcessingMode);

            foreach (var item in logEntries)
            {
                if (item?.ProcessedItems == null || item.ProcessedItems.Count == 0)
                    continue;

                // An entry counts when its latest processed timestamp is at or after sinceUtc,
                // even if earlier steps are older.
                if (item.ProcessedItems.Max(p => TimeHelper.ToUtc(p.TimeStamp)) < sinceUtc)
                    continue;

                var status = ReportGenerator.GetOverallStatus(item.ProcessedItems);
                if (status != ProcessedItem.ResultStatus.NoMatch && status != ProcessedItem.ResultStatus.NoInvoiceData)
                    continue;

                if (item.OriginalPath == null || !item.OriginalPath.TryGetValue(item.OriginalFileType, out var part) || part == null)
                    continue;

                if (!string.Equals(Path.GetExtension(part.FileName ?? string.Empty), acceptedExt, StringComparison.OrdinalIgnoreCase))
                    continue;

                var folderPath = NormalizeFolderPath(part.FolderPath);
                if (!IsUnderWatchedRoots(folderPath, watchRoots))
                    continue;

                if (status == ProcessedItem.ResultStatus.NoMatch)
                    noMatch++;
                else
                    noInvoiceData++;
            }
        }

        private static bool IsUnderWatchedRoots(string folderPath, List<(string Root, bool Recurse)> roots)
        {
            if (folderPath.Length == 0)
                return false;

            foreach (var (root, recurse) in roots)
            {
                if (string.Equals(folderPath, root, StringComparison.OrdinalIgnoreCase))
                    return true;

                // The separator is appended so that a root "In" does not match a sibling "Inbox".
                // Without recursion only the exact folder matches.
                if (recurse && folderPath.StartsWith(root + Path.DirectorySeparatorChar, StringComparison.OrdinalIgnoreCase))
                    return true;
            }

            return false;
        }

        private static string NormalizeFolderPath(string path)
        {
            // Trims, unifies separators and drops trailing ones. On Windows " C:/Data/In/ "
            // becomes "C:\Data\In", so both paths compare in the same form.
            return (path ?? string.Empty).Trim().Replace(Path.AltDirectorySeparatorChar, Path.DirectorySeparatorChar).TrimEnd(Path.DirectorySeparatorChar);
        }
    }

    public sealed class ProfileInactivityHit
    {
        public Profile Profile { get; init; }

        /// <summary>The effective period in days with which the due state was evaluated.</summary>
        public int Days { get; init; }

        public string Recipients { get; init; } = string.Empty;

        public DateTime? LastMatchUtc { get; init; }

        /// <summary>Last historical catch-up match (invoice date), evidence only — never a run date. UTC.</summary>
        public DateTime? LastCatchUpMatchUtc { get; init; }

        /// <summary>True when the last known evidence is the catch-up invoice date rather than a regular match time.</summary>
        public bool EvidenceIsCatchUp =>
            LastCatchUpMatchUtc != null && (LastMatchUtc == null || LastCatchUpMatchUtc.Value > LastMatchUtc.Value);

        /// <summary>
        /// The activity time without notifications, so it can be earlier than the point IsDue
        /// measured from.
        /// </summary>
        public DateTime SinceUtc { get; init; }
    }
}
