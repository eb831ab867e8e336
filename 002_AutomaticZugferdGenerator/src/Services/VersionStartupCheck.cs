/*
 * Warns at startup when a newer app version has been recorded and a backup is advised. If the user
 * agrees, it creates a backup and reports the result.
 */
using System;
using System.Threading.Tasks;
using AutomaticZugferdGenerator.Localization;
using AutomaticZugferdGenerator.Views;
using PrisaRel;

namespace AutomaticZugferdGenerator.Services;

public static class VersionStartupCheck
{
    public static async Task RunAsync(MainWindow owner)
    {
        try
        {
            var history = VersionHistory.Load(AppData.Root);
            var newer = history.NewerThan(AppData.Version);
            // The dialog appears only when a newer version exists and IsBackupAdvised agrees,
            // given the last automatic backup time.
            if (newer is not null &&
                history.IsBackupAdvised(AppData.Version, BackupState.Load(AppData.Root).LastAutoBackupUtc))
            {
                var message = UIStrings.Format(
                    "Version.Newer.Backup",
                    newer.Version,
                    newer.LastSeenUtc.ToLocalTime().ToString("u"),
                    AppData.Version);
                if (await MessageDialog.ShowConfirmAsync(owner, UIStrings.Get("Version.Newer.Title"), message, UIStrings.Get("Version.Backup.Now")))
                {
                    var ok = BackupService.Instance.CreateBackupNow(out var path);
                    // The same dialog reports success or failure. The path from CreateBackupNow is
                    // passed in both cases.
                    await MessageDialog.ShowInfoAsync(owner, UIStrings.Get("Version.Newer.Title"), UIStrings.Format(ok ? "Version.Backup.Done" : "Version.Backup.Failed", path));
                }
            }
        }
        catch (Exception exception)
        {
            // Any exception is logged instead of thrown, so a failed check cannot stop the
            // startup.
            ErrorLog.Write("Startup version check", exception);
        }
    }
}
