using System;
using System.Collections.Generic;
using System.Linq;

namespace MelroLia;

/// <summary>
/// Folds the per profile "No Processing Rules match" notification settings into the option based
/// ones in the processing options.
/// </summary>
public static class NoMatchNotificationMigration
{
    /// <summary>
    /// Folds all per profile no match notification settings into the option based ones, combining the
    /// recipients of all profiles. The profile settings are cleared so the merge runs only once.
    /// Does nothing when no profile has the no match notification enabled.
    /// </summary>
    public static int FoldIntoOptions(IEnumerable<Profile> profiles, OptionsProcessing processing)
    {
        // With no profiles or no processing options, nothing is changed and zero is returned.
        if (profiles == null || processing == null)
        {
            return 0;
        }

        int count = 0;
        foreach (var profile in profiles)
        {
            var notification = profile?.Notification;
            if (notification == null || !notification.NotifyOnNoMatch)
            {
                continue;
            }

            // Only enabled profiles count. The recipients of disabled profiles are neither merged
            // nor cleared.
            count++;
            processing.NotifyOnNoMatch = true;
            processing.RecipientsOnNoMatch = MergeRecipients(processing.RecipientsOnNoMatch, notification.RecipientsOnNoMatch);
            // This clears the setting only on the profile objects in memory. Persisting the
            // profiles is not done here.
            ClearLegacyFields(notification);
        }

        return count;
    }

    /// <summary>
    /// Clears the per profile settings so the merge into the option based ones runs only once.
    /// </summary>
    public static void ClearLegacyFields(Notification notification)
    {
        if (notification == null)
        {
            return;
        }

        notification.NotifyOnNoMatch = false;
        notification.RecipientsOnNoMatch = string.Empty;
    }

    /// <summary>
    /// Combines two recipient lists, keeping the entries of the first one in their order and appending
    /// the new entries which are not there yet, ignoring case and doubles.
    /// </summary>
    public static string MergeRecipients(string existing, string additional)
    {
        var result = new List<string>();
        var knownRecipients = new HashSet<string>(StringComparer.OrdinalIgnoreCase);

        foreach (var text in new[] { existing, additional })
        {
            if (string.IsNullOrWhiteSpace(text))
            {
                continue;
            }

            // Both ';' and ',' split the list. For example, "a@x; b@x" and "B@x,c@x" give a@x, b@x
            // and c@x joined with Separator.
            foreach (var raw in text.Split(new[] { ';', ',' }, StringSplitOptions.RemoveEmptyEntries))
            {
                var recipient = raw.Trim();
                if (recipient.Length == 0)
                {
                    continue;
                }

                if (knownRecipients.Add(recipient))
                {
                    result.Add(recipient);
                }
            }
        }

        return string.Join(MelroLia.Options.Separator, result);
    }

    /// <summary>
    /// Runs the migration once for an options instance and saves the changed options. Safe to call as
    /// often as needed, as the flag which marks the migration as done prevents a second merge. Any
    /// failure is caught and logged, a broken import must never block loading the options.
    /// </summary>
    /// <returns>The number of no match notification profiles which were folded, zero when nothing happened.</returns>
    public static int RunOnceIfNeeded(IEnumerable<Profile> profiles, Options options = null, bool save = true)
    {
        try
        {
            options ??= Options.Instance;
            var processing = options?.Processing;
            // Once the flag is set, later calls return zero without looking at the profiles.
            if (processing == null || processing.NoMatchNotificationMigrated)
            {
                return 0;
            }

            var moved = FoldIntoOptions(profiles, processing);
            // When no profile had the notification enabled, the flag stays unset, so a later run
            // can still fold such a profile.
            if (moved == 0)
            {
                return 0;
            }

            // The flag is set before saving. With save false, the caller must persist the options.
            processing.NoMatchNotificationMigrated = true;
            if (save)
            {
                options.Save();
            }

            return moved;
        }
        catch (Exception ex)
        {
            // A failure still returns zero, even though some changes made in memory before it may
            // remain.
            ErrorLog.Instance.Add(new ErrorLogItem(ex, string.Empty));
            return 0;
        }
    }
}
