/*
 * Backs the backup options page, binding its controls to the backup section of the view model's
 * options and showing the default folder and the time of the last automatic backup. The user can
 * pick a target folder, run a backup at once, or restore from an archive. A restore runs on a
 * worker thread while the window is disabled. After a successful restore the desktop app shuts
 * down.
 */
using System;
using System.Threading.Tasks;
using Avalonia.Controls;
using Avalonia.Controls.ApplicationLifetimes;
using Avalonia.Interactivity;
using Avalonia.Platform.Storage;
using AutomaticZugferdGenerator.Services;
using AutomaticZugferdGenerator.ViewModels;

namespace AutomaticZugferdGenerator.Views.Options;

public partial class OPT_BackupPage : UserControl
{
    /// <summary>
    /// Same object as vm.Options.Backup, so binding edits land in the view model's copy, not in
    /// AppData.Options.
    /// </summary>
    private readonly PrisaRel.BackupOptions _model;

    /// <summary>
    /// Builds a fresh OptionsViewModel so the page can be created without one.
    /// </summary>
    public OPT_BackupPage() : this(new OptionsViewModel()) { }

    public OPT_BackupPage(OptionsViewModel vm)
    {
        InitializeComponent();
        _model = vm.Options.Backup;
        DataContext = _model;
        DefaultDirText.Text = Localization.UIStrings.Format("Backups.DefaultHint", PrisaRel.BackupManager.DefaultFolder(AppData.DisplayRoot));
        UpdateLastBackupText();
        // Reloads the state each time the page is shown again, so a backup made since construction
        // is reflected.
        AttachedToVisualTree += (_, _) => UpdateLastBackupText();
    }

    private void UpdateLastBackupText()
    {
        var st = PrisaRel.BackupState.Load(AppData.Root);
        // DateTime.MinValue means no automatic backup is recorded; otherwise the UTC time is shown
        // in local time with the full date and short time pattern.
        LastBackupText.Text = st.LastAutoBackupUtc == DateTime.MinValue
            ? Localization.UIStrings.Get("Backups.LastNever")
            : st.LastAutoBackupUtc.ToLocalTime().ToString("f");
    }

    private async void OnBrowseDir(object? sender, RoutedEventArgs e)
    {
        var win = TopLevel.GetTopLevel(this) as Window; if (win is null) return;
        var dirs = await win.StorageProvider.OpenFolderPickerAsync(new FolderPickerOpenOptions
        {
            Title = Localization.UIStrings.Get("Backups.BackupDirTitle"),
            AllowMultiple = false,
        });
        // A cancelled picker gives an empty list and a folder without a local path gives null;
        // both leave the folder unchanged.
        var path = dirs.Count > 0 ? dirs[0].TryGetLocalPath() : null;
        if (string.IsNullOrEmpty(path)) return;
        _model.Folder = path;
        BackupDirBox.Text = path;
    }

    private async void OnBackupNow(object? sender, RoutedEventArgs e)
    {
        var win = TopLevel.GetTopLevel(this) as Window; if (win is null) return;
        // Apply the current UI values so a manual backup honours them.
        AppData.Options.Backup.Folder = _model.Folder;
        AppData.Options.Backup.MaxCount = _model.MaxCount;
        // target is passed to both the success and failure messages.
        bool ok = BackupService.Instance.CreateBackupNow(out var target);
        UpdateLastBackupText();
        await MessageDialog.ShowInfoAsync(win, Localization.UIStrings.Get("Common.Information"),
            Localization.UIStrings.Format(ok ? "Backups.BackupDone" : "Backups.BackupFailed", target));
    }

    private async void OnRestore(object? sender, RoutedEventArgs e)
    {
        if (TopLevel.GetTopLevel(this) is not Window owner) return;
        var files = await owner.StorageProvider.OpenFilePickerAsync(new FilePickerOpenOptions
        {
            Title = Localization.UIStrings.Get("Backups.RestoreTitle").TrimEnd('…'),
            AllowMultiple = false,
            FileTypeFilter = new[]
            {
                new FilePickerFileType(Localization.UIStrings.Get("Backups.ZipFilter"))
                    { Patterns = new[] { "*.azgbackup", "*.zip" } },
            },
        });
        var zipPath = files.Count > 0 ? files[0].TryGetLocalPath() : null;
        if (string.IsNullOrEmpty(zipPath)) return;

        // Declining the confirmation returns before any file is touched.
        if (!await MessageDialog.ShowConfirmAsync(owner,
                Localization.UIStrings.Get("Common.Information"),
                Localization.UIStrings.Get("Backups.RestoreConfirm"),
                Localization.UIStrings.Get("Backups.RestoreConfirmYes")))
            return;

        // The finally block re-enables the window even if Restore throws.
        owner.IsEnabled = false;
        bool ok; string msg;
        try
        {
            (ok, msg) = await Task.Run(() =>
            {
                // An out value cannot leave the lambda directly, so it is returned in a tuple.
                bool good = BackupService.Instance.Restore(zipPath, out var m); return (good, m);
            });
        }
        finally { owner.IsEnabled = true; }

        if (!ok)
        {
            // msg holds the failure text from Restore.
            await MessageDialog.ShowInfoAsync(owner, Localization.UIStrings.Get("Common.Information"),
                Localization.UIStrings.Format("Backups.RestoreFailed", msg));
            return;
        }
        await MessageDialog.ShowInfoAsync(owner, Localization.UIStrings.Get("Common.Information"),
            Localization.UIStrings.Get("Backups.RestoreDone"));
        // All config and data is restored via files while the app runs — shut down so
        // every subsystem reloads the restored files cleanly on the next start.
        if (Avalonia.Application.Current?.ApplicationLifetime is IClassicDesktopStyleApplicationLifetime desk)
            desk.Shutdown();
    }
}
