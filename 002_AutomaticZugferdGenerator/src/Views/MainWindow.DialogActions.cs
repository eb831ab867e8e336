/*
 * Runs the main window's dialog-driven actions: restoring a backup, opening the support request
 * and rejection help windows, picking the log record the log help button acts on, and exporting
 * the log as CSV or XLSX. Profiles are read through AppData.Store.Load() when each dialog is
 * opened. The rejection help gets a RejectionHelpHost whose callbacks lead back into this window's
 * profile, support and reprocess actions. Log help only applies when SelectedLogTabIndex is 2
 * (rejected grid) or 3 (other grid).
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text;
using System.Threading.Tasks;
using Avalonia;
using Avalonia.Controls;
using Avalonia.Input;
using Avalonia.Controls.ApplicationLifetimes;
using Avalonia.Interactivity;
using Avalonia.Platform.Storage;
using Avalonia.VisualTree;
using AutomaticZugferdGenerator;
using AutomaticZugferdGenerator.Localization;
using AutomaticZugferdGenerator.Services;
using AutomaticZugferdGenerator.ViewModels;
using PrisaRel;
using CommunityToolkit.Mvvm.Input;

namespace AutomaticZugferdGenerator.Views;

public partial class MainWindow : Window
{
    /// <summary>Replaces the application data with a backup the user picks, then shuts the application down.</summary>
    private async Task RestoreBackupAsync()
    {
        // The picker accepts both .azgbackup and .zip files. The localized title has any trailing
        // ellipsis characters trimmed off.
        var files = await StorageProvider.OpenFilePickerAsync(new Avalonia.Platform.Storage.FilePickerOpenOptions
        {
            Title = UIStrings.Get("ui.backup.restore.pick.title").TrimEnd('…'),
            AllowMultiple = false,
            FileTypeFilter = new[] { new Avalonia.Platform.Storage.FilePickerFileType(ZipType.Name) { Patterns = new[] { "*.azgbackup", "*.zip" } } }
        });
        // A cancelled picker gives an empty list, and TryGetLocalPath can return null for an item
        // without a local path. Both cases end the method at the next line.
        var zipPath = files.Count > 0 ? files[0].TryGetLocalPath() : null;
        if (string.IsNullOrEmpty(zipPath)) return;

        if (!await MessageDialog.ShowConfirmAsync(this,
                UIStrings.Get("ui.backup.restore.confirm.title"),
                UIStrings.Get("ui.backup.restore.confirm.text"),
                UIStrings.Get("ui.backup.restore.confirm.ok")))
            return;

        // The whole window is disabled while the restore runs, so no other action can start on the
        // data being replaced. The finally block re-enables it even if Restore throws.
        IsEnabled = false;
        bool success;
        string message;
        try
        {
            // keep the UI thread responsive during the restore
            (success, message) = await Task.Run(() =>
                (BackupService.Instance.Restore(zipPath, out var m), m));
        }
        finally
        {
            IsEnabled = true;
        }
        // On failure, the message from Restore is shown and the application keeps running.
        if (!success)
        {
            await MessageDialog.ShowInfoAsync(this,
                UIStrings.Get("ui.backup.restore.confirm.title"),
                UIStrings.Format("ui.backup.restore.failed", message));
            return;
        }

        await MessageDialog.ShowInfoAsync(this,
            UIStrings.Get("ui.backup.restore.confirm.title"),
            UIStrings.Get("ui.backup.restore.done"));
        // Shutdown only happens after a successful restore, and only under a classic desktop
        // lifetime; otherwise the window simply stays open.
        if (Avalonia.Application.Current?.ApplicationLifetime is IClassicDesktopStyleApplicationLifetime app)
            app.Shutdown();
    }

    /// <summary>Opens the support request form, prefilled with the log record's invoice and profile.</summary>
    private async Task ShowSupportRequestAsync(SupportConcern concern, LogEntryViewModel? entry, Window owner)
    {
        var selected = new List<SupportInvoice>();
        if (entry != null)
        {
            // InvoiceFromLog may return null, in which case the form opens with no invoice
            // preselected.
            var selectedInvoice = SupportPackage.InvoiceFromLog(entry.Entry);
            if (selectedInvoice != null) selected.Add(selectedInvoice);
        }

        // all processing profiles, the log record's profile preselected, otherwise the one currently selected
        var profileNames = AppData.Store.Load().Select(p => p.Name)
            .OrderBy(n => n, StringComparer.CurrentCultureIgnoreCase).ToList();
        // The log record's profile wins. Without a record, an Other concern gets no suggestion and
        // every other concern gets the currently selected profile. For example, concern Other with
        // entry null gives null.
        var suggestedProfile = entry?.ProfileName
            ?? (concern == SupportConcern.Other ? null : Vm?.SelectedProfile?.Name);

        // Root, processor path and title are captured into locals, so the diagnostics delegate
        // passed below uses these values whenever the support window calls it.
        var root = AppData.Root;
        var processorExe = AppManager.GetProcessorExePath();
        var title = Title ?? string.Empty;
        var win = new SupportRequestWindow(concern, profileNames, suggestedProfile, selected, root,
            () => SupportDiagnostics.Describe(root, processorExe, title));
        await win.ShowDialog(owner);
    }

    /// <summary>Opens the rejection help for a log record.</summary>
    private async Task RejectionHelpAsync(LogEntryViewModel entry)
    {
        // the log record's processing profile
        var profile = AppData.Store.Load().FirstOrDefault(p => p.Name == entry.ProfileName);
        // When no saved profile has the record's name, the rules editor and profile page callbacks
        // return a completed task and do nothing.
        var helpHost = new RejectionHelpHost
        {
            OpenRulesEditor = (owner, key) => profile == null
                ? Task.CompletedTask : OpenRulesEditorForEntryAsync(owner, entry, profile, key),
            OpenProfilePage = (owner, page) => profile == null
                ? Task.CompletedTask : OpenProfilePageAsync(owner, profile, page),
            Reprocess = async () =>
            {
                // Reprocessing goes through the view model's command and is skipped when there is
                // no view model.
                if (Vm != null) await Vm.ReprocessLogFileCommand.ExecuteAsync(entry);
            },
            PrepareSupport = owner => ShowSupportRequestAsync(SupportConcern.Problem, entry, owner)
        };
        var win = new RejectionHelpWindow(entry, profile, helpHost, recheck: true);
        await win.ShowDialog(this);
    }

    /// <summary>Opens a profile page from the rejection help's "open settings" button,
    /// always on the current saved profile state.</summary>
    private static async Task OpenProfilePageAsync(Window owner, ProcessingProfile profile, int page)
    {
        // Reloads the profile by Id so changes saved since the help window opened are shown. It
        // falls back to the passed object when no saved profile has that Id.
        var current = AppData.Store.Load().FirstOrDefault(p => p.Id == profile.Id) ?? profile;
        var dialog = new Views.ProfileSettingsWindow(new ProfileSettingsViewModel(current, false),
            p =>
            {
                // Every confirmed edit from the settings dialog is written straight back to the
                // store.
                AppData.Store.Save(p);
            });
        // The requested category is selected in the Opened handler, so the dialog shows that page
        // once it appears.
        dialog.Opened += (_, _) => dialog.SelectCategory(page);
        await dialog.ShowDialog(owner);
    }

    /// <summary>The log record to act on: every sheet keeps its selection, so the active tab decides.</summary>
    private LogEntryViewModel? LogHelpTarget()
    {
        var vm = Vm;
        // Any tab other than rejected (2) or other (3) has no help target.
        if (vm is null or not ({ SelectedLogTabIndex: 2 or 3 })) return null;
        var grid = vm.SelectedLogTabIndex == 2 ? LogGridRejected : LogGridOther;
        // A selected record that can show help is preferred. Otherwise the first helpable record
        // of the active tab's list is used, so the button also works with nothing selected.
        if (grid.SelectedItem is LogEntryViewModel { CanShowHelp: true } selected) return selected;
        var entries = vm.SelectedLogTabIndex == 2 ? vm.RejectedEntries : vm.OtherEntries;
        return entries.FirstOrDefault(e => e.CanShowHelp);
    }

    /// <summary>The log toolbar button is visible on the rejected and other tabs
    /// and is enabled when a record there can show help.</summary>
    private void UpdateLogHelpButton()
    {
        var show = Vm?.SelectedLogTabIndex is 2 or 3;
        LogHelpSeparator.IsVisible = show;
        LogHelpButton.IsVisible = show;
        // LogHelpTarget applies the same tab and record rules that OnLogHelpClick uses, so the
        // button is only enabled when a click would find a record.
        LogHelpButton.IsEnabled = LogHelpTarget() != null;
    }

    /// <summary>Opens the rejection help for the record of the active log tab.</summary>
    private void OnLogHelpClick(object? sender, RoutedEventArgs e)
    {
        var entry = LogHelpTarget();
        if (entry is null || Vm is not { } vm) return;
        var grid = vm.SelectedLogTabIndex == 2 ? LogGridRejected : LogGridOther;
        // The grid selection is moved to the fallback record so the highlighted row matches the
        // help being shown. It is left untouched when it already matches.
        if (!ReferenceEquals(grid.SelectedItem, entry)) grid.SelectedItem = entry;
        vm.ShowRejectionHelpCommand.Execute(entry);
    }

    /// <summary>Double-click opens the rejection help for the selected record.</summary>
    private void OnRejectedLogDoubleTapped(object? sender, TappedEventArgs e)
    {
        // only clicks on a record open the help
        if ((e.Source as Visual)?.FindAncestorOfType<DataGridRow>(true) == null) return;
        // Relies on the tap having already selected the row, since the grid's SelectedItem is used
        // rather than the tapped element.
        if (sender is DataGrid grid && grid.SelectedItem is LogEntryViewModel entry && Vm is { } vm)
            vm.ShowRejectionHelpCommand.Execute(entry);
    }

    /// <summary>
    /// Exports every log record from all four lists, merged in time order, as CSV or XLSX, then
    /// opens the written file.
    /// </summary>
    private async Task ExportLogAsync(MainWindowViewModel vm, bool csv)
    {
        var files = await StorageProvider.SaveFilePickerAsync(new FilePickerSaveOptions
        {
            Title = UIStrings.Get(csv ? "wiz.export.csv" : "wiz.export.xlsx"),
            SuggestedFileName = "LogExport-" + DateTime.Now.ToString("yyyy-MM-dd"),
            DefaultExtension = csv ? "csv" : "xlsx",
            FileTypeChoices = new[]
            {
                csv
                    ? new FilePickerFileType(UIStrings.Get("wiz.export.type.csv")) { Patterns = new[] { "*.csv" } }
                    : new FilePickerFileType(UIStrings.Get("wiz.export.type.xlsx")) { Patterns = new[] { "*.xlsx" } }
            }
        });
        // A cancelled save picker, or a file without a local path, ends the export.
        var file = files?.TryGetLocalPath();
        if (file == null) return;

        // Sorting by TimeStampRaw interleaves the four tabs into one chronological list.
        var rows = vm.DeliveredEntries.Concat(vm.ReviewEntries).Concat(vm.RejectedEntries)
            .Concat(vm.OtherEntries).OrderBy(e => e.TimeStampRaw).ToList();
        var header = new[]
        {
            UIStrings.Get("wiz.log.options"), UIStrings.Get("wiz.log.profile"), UIStrings.Get("wiz.log.file"),
            UIStrings.Get("wiz.log.outcome"),
            UIStrings.Get("wiz.log.invoiceNo"),
            UIStrings.Get("wiz.log.gross"), UIStrings.Get("wiz.log.output"), UIStrings.Get("wiz.log.movedTo"),
            UIStrings.Get("wiz.log.jobMove")
        };
        try
        {
            if (csv)
            {
                var sb = new System.Text.StringBuilder();
                sb.AppendLine(string.Join(";", header));
                // Each row's clipboard text is split on tabs into fields. A field containing a
                // semicolon or a quote is wrapped in quotes with inner quotes doubled, so Müller
                // "GmbH" becomes "Müller ""GmbH""".
                foreach (var e in rows)
                    sb.AppendLine(string.Join(";", e.ToClipboardText().Split('\t')
                        .Select(f => f.Contains(';') || f.Contains('"') ? "\"" + f.Replace("\"", "\"\"") + "\"" : f)));
                // UTF8Encoding(true) writes a byte-order mark, which lets spreadsheet programs
                // such as Excel recognise the file as UTF-8.
                File.WriteAllText(file, sb.ToString(), new System.Text.UTF8Encoding(true));
            }
            else
            {
                // The XLSX report receives localized labels. OutcomeText builds a throwaway view
                // model around an entry holding only the outcome, so the report reuses the log
                // view's outcome wording.
                LogReport.Save(rows.Select(e => e.Entry), file, new LogReportLabels
                {
                    Overview = UIStrings.Get("header.overview"),
                    OverviewTitle = UIStrings.Get("wiz.log.overviewTitle"),
                    Period = UIStrings.Get("wiz.log.period"),
                    FilesWithStatus = UIStrings.Get("wiz.log.filesWithStatus"),
                    SheetDelivered = UIStrings.Get("wiz.log.sheet.delivered"),
                    SheetReview = UIStrings.Get("wiz.log.sheet.review"),
                    SheetRejected = UIStrings.Get("wiz.log.sheet.rejected"),
                    SheetOther = UIStrings.Get("wiz.log.sheet.other"),
                    Profile = UIStrings.Get("wiz.log.profile"),
                    Processed = UIStrings.Get("wiz.log.processed"),
                    File = UIStrings.Get("wiz.log.file"),
                    Outcome = UIStrings.Get("wiz.log.outcome"),
                    InvoiceNo = UIStrings.Get("wiz.log.invoiceNo"),
                    Gross = UIStrings.Get("wiz.log.gross"),
                    Output = UIStrings.Get("wiz.log.output"),
                    MovedTo = UIStrings.Get("wiz.log.movedTo"),
                    Tasks = UIStrings.Get("wiz.log.tasks"),
                    Messages = UIStrings.Get("wiz.log.messages"),
                    Renamed = UIStrings.Get("wiz.log.renamed"),
                    Copied = UIStrings.Get("wiz.log.copied"),
                    Moved = UIStrings.Get("wiz.log.moved"),
                    Sent = UIStrings.Get("wiz.log.sent"),
                    Drafts = UIStrings.Get("wiz.log.drafts"),
                    TasksNotExecuted = UIStrings.Get("wiz.log.tasksNotExecuted"),
                    OutcomeText = o => new LogEntryViewModel(
                        new LogEntry { Outcome = o }, profileColor: null).OutcomeText
                }, null);
            }
            // Opening the file is inside the try, so a failure to open it is reported like a write
            // failure.
            AppData.OpenPath(file);
        }
        catch (Exception ex)
        {
            // Any exception from writing or opening is shown with its message, and nothing else is
            // undone.
            await MessageDialog.ShowInfoAsync(this, UIStrings.Get("wiz.export.failed"), ex.Message);
        }
    }
}
