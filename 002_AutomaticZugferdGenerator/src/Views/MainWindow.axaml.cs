using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Threading.Tasks;
using Avalonia;
using Avalonia.Controls;
using Avalonia.Controls.ApplicationLifetimes;
using Avalonia.Input;
using Avalonia.Platform.Storage;
using Avalonia.VisualTree;
using AutomaticZugferdGenerator.Localization;
using AutomaticZugferdGenerator.Services;
using AutomaticZugferdGenerator.ViewModels;
using PrisaRel;

namespace AutomaticZugferdGenerator.Views;

/// <summary>
/// The main window: joins the view-model's dialog hooks to their windows,
/// starts the view-model when the window opens and handles the tray.
/// </summary>
public partial class MainWindow
{
    private static readonly FilePickerFileType ZipType = new(UIStrings.Get("Backups.ZipFilter")) { Patterns = new[] { "*.zip" } };
    private static readonly FilePickerFileType JsonType = new("JSON") { Patterns = new[] { "*.json" } };
    private static readonly FilePickerFileType InvoiceType = new("PDF / XML") { Patterns = new[] { "*.pdf", "*.xml" } };

    private MainWindowViewModel? _wired;
    private bool _exitRequested;

    internal MainWindowViewModel? Vm => DataContext as MainWindowViewModel;

    protected override void OnDataContextChanged(EventArgs e)
    {
        base.OnDataContextChanged(e);
        if (Vm is { } vm && !ReferenceEquals(vm, _wired))
        {
            _wired = vm;
            WireDialogs(vm);
            vm.PropertyChanged += (_, a) =>
            {
                if (a.PropertyName == nameof(MainWindowViewModel.SelectedLogTabIndex)) UpdateLogHelpButton();
            };
        }
    }

    protected override void OnOpened(EventArgs e)
    {
        // the profiles are loaded before App's Opened handler looks at them
        if (Vm is { } vm)
        {
            vm.Start();
            if (Program.ScreenshotLogTab is { } tab) vm.SelectedLogTabIndex = tab;
            if (!Program.IsScreenshotMode) vm.TriggerUpdateCheck();
        }
        foreach (var grid in new[] { LogGridDelivered, LogGridReview, LogGridRejected, LogGridOther })
            grid.ContextMenu = BuildLogMenu(grid);
        base.OnOpened(e);
    }

    protected override void OnClosing(WindowClosingEventArgs e)
    {
        // closing hides to the tray while the processing runs in the background
        if (!_exitRequested && !Program.IsScreenshotMode && !Program.NoProcessor && AppData.Options.CloseToTray
            && e.CloseReason == WindowCloseReason.WindowClosing)
        {
            e.Cancel = true;
            Hide();
            return;
        }
        Vm?.Stop();
        base.OnClosing(e);
    }

    /// <summary>Reloads profiles and log at once (after the first profile was created).</summary>
    public void RefreshDashboard() => Vm?.Reload(force: true);

    /// <summary>Shows the window again from the tray and brings it to the front.</summary>
    public void RestoreFromTray()
    {
        Show();
        if (WindowState == WindowState.Minimized) WindowState = WindowState.Normal;
        Activate();
    }

    /// <summary>Shows the window without taking the focus (attention bar).</summary>
    public void ShowWithoutFocus()
    {
        ShowActivated = false;
        Show();
        if (WindowState == WindowState.Minimized) WindowState = WindowState.Normal;
        ShowActivated = true;
    }

    private void OnLogSelectionChanged(object? sender, SelectionChangedEventArgs e) => UpdateLogHelpButton();

    private void OnProfilesDoubleTapped(object? sender, TappedEventArgs e)
    {
        if ((e.Source as Visual)?.FindAncestorOfType<DataGridRow>(true) == null) return;
        Vm?.EditProfileCommand.Execute(null);
    }

    /// <summary>Opens the rules editor on the profile's sample folder with the field of the advice selected.</summary>
    private async Task OpenRulesEditorForEntryAsync(Window owner, LogEntryViewModel entry, ProcessingProfile profile, string fieldKey)
    {
        var editorVm = new RulesEditorViewModel();
        var editor = new RulesEditorWindow { DataContext = editorVm };
        editor.Opened += async (_, _) =>
        {
            await editorVm.LoadFolderAsync(profile.SampleFolder, profile.Name);
            editorVm.SelectFieldByKey(fieldKey);
        };
        await editor.ShowDialog(owner);
        Vm?.Reload(force: true);
    }

    private ContextMenu BuildLogMenu(DataGrid grid)
    {
        MenuItem Item(string key, Func<MainWindowViewModel, System.Windows.Input.ICommand> command) =>
            new() { Header = UIStrings.Get(key), Tag = command };
        var menu = new ContextMenu();
        foreach (var item in new object[]
                 {
                     Item("Main.Log.OpenFile", v => v.OpenLogFileCommand),
                     Item("Main.Log.ShowInFolder", v => v.ShowLogFileInExplorerCommand),
                     Item("Main.Log.Visualize", v => v.ShowLogVisualizationCommand),
                     Item("Main.Log.ValidationReport", v => v.ShowValidationReportCommand),
                     new Separator(),
                     Item("Main.Log.Reprocess", v => v.ReprocessLogFileCommand),
                     Item("Main.Log.AddToSamples", v => v.AddLogFileToSamplesCommand),
                     Item("Main.Log.OpenProfile", v => v.OpenLogEntryProfileCommand),
                     Item("Hilfe zur Ablehnung", v => v.ShowRejectionHelpCommand),
                     Item("Main.Log.SendToSupport", v => v.SupportArchiveForLogEntryCommand),
                     new Separator(),
                     Item("Main.Log.Copy", v => v.CopyLogEntryCommand),
                 })
            menu.Items.Add(item);
        menu.Opening += (_, _) =>
        {
            var entry = grid.SelectedItem as LogEntryViewModel;
            foreach (var mi in menu.Items.OfType<MenuItem>())
            {
                if (Vm is { } vm && mi.Tag is Func<MainWindowViewModel, System.Windows.Input.ICommand> f)
                {
                    mi.Command = f(vm);
                    mi.CommandParameter = entry;
                }
                mi.IsEnabled = entry != null;
            }
        };
        return menu;
    }

    private void WireDialogs(MainWindowViewModel vm)
    {
        vm.EditProfileDialog = async (profile, isNew) =>
        {
            var dialog = new ProfileSettingsWindow(new ProfileSettingsViewModel(profile, isNew), p =>
            {
                if (isNew) p.CreationTime = DateTime.Now;
                AppData.Store.Save(p);
            });
            await dialog.ShowDialog(this);
            return dialog.Saved;
        };
        vm.ConfirmDialog = (title, message) => MessageDialog.ShowConfirmAsync(this, title, message);
        vm.InfoDialog = (title, message) => MessageDialog.ShowInfoAsync(this, title, message);
        vm.ShowVisualReceiptDialog = (path, text) => VisualReceiptViewer.ShowFileAsync(this, path, text);
        vm.OpenOptionsDialog = async () =>
        {
            await new OptionsWindow().ShowDialog(this);
            vm.Reload(force: true);
        };
        vm.OpenAboutDialog = () => new AboutWindow().ShowDialog(this);
        vm.OpenVersionHistoryDialog = () => new VersionHistoryWindow().ShowDialog(this);
        vm.OpenReviewDialog = async () =>
        {
            await new ReviewWindow().ShowDialog(this);
            vm.Reload(force: true);
        };
        vm.OpenDraftsDialog = async () =>
        {
            await new DraftsWindow().ShowDialog(this);
            vm.Reload(force: true);
        };
        vm.ValidateInvoiceDialog = async () =>
        {
            // no window of its own: the invoice file the user picks is shown as visual receipt with its check
            var files = await StorageProvider.OpenFilePickerAsync(new FilePickerOpenOptions
            {
                Title = UIStrings.Get("Main.Menu.ValidateInvoice"),
                AllowMultiple = false,
                FileTypeFilter = new[] { InvoiceType }
            });
            var path = files.Count > 0 ? files[0].TryGetLocalPath() : null;
            if (path != null) await VisualReceiptViewer.ShowFileAsync(this, path, Path.GetFileName(path));
        };
        vm.OpenLogFilterDialog = async () =>
        {
            await new LogFilterWindow(vm).ShowDialog(this);
            vm.ApplyLogFilter();
        };
        vm.ExportCsvDialog = () => ExportLogAsync(vm, csv: true);
        vm.CreateExcelDialog = () => ExportLogAsync(vm, csv: false);
        vm.CopyToClipboard = async text =>
        {
            if (Clipboard != null) await Clipboard.SetTextAsync(text);
        };
        vm.ExitApp = () =>
        {
            _exitRequested = true;
            if (Application.Current?.ApplicationLifetime is IClassicDesktopStyleApplicationLifetime app)
                app.Shutdown();
            else
                Close();
        };
        vm.OpenRegistrationDialog = async () =>
        {
            await new RegistrationWindow { DataContext = new RegistrationViewModel() }.ShowDialog<bool>(this);
            vm.Reload(force: true);
        };
        vm.BackupNowDialog = async () =>
        {
            var ok = BackupService.Instance.CreateBackupNow(out var result);
            await MessageDialog.ShowInfoAsync(this, UIStrings.Get("Backups.ManualTitle"),
                UIStrings.Format(ok ? "Backups.BackupDone" : "Backups.BackupFailed", result));
        };
        vm.RestoreBackupDialog = RestoreBackupAsync;
        vm.SupportBackupDialog = () => ShowSupportRequestAsync(SupportConcern.Problem, null, this);
        vm.SupportRequestDialog = (concern, entry) => ShowSupportRequestAsync(concern, entry, this);
        vm.RejectionHelpDialog = RejectionHelpAsync;
        vm.ImportProfilePackageDialog = async () =>
        {
            var files = await StorageProvider.OpenFilePickerAsync(new FilePickerOpenOptions
            {
                Title = UIStrings.Get("WindowProfilePackageTitle"),
                AllowMultiple = false,
                FileTypeFilter = new[] { ZipType }
            });
            var zip = files.Count > 0 ? files[0].TryGetLocalPath() : null;
            if (zip == null) return;
            ProfilePackageFile package;
            try { package = ProfilePackageFile.Read(zip); }
            catch (Exception ex)
            {
                await MessageDialog.ShowInfoAsync(this, UIStrings.Get("WindowProfilePackageTitle"), ex.Message);
                return;
            }
            if (!await vm.CheckDemoProfileLimitAsync(AppData.Store.Load().Count)) return;
            var dialog = new ProfilePackageImportWindow(package.Manifest, package.Profile);
            if (await dialog.ShowDialog<bool>(this) && dialog.Result is { } install)
            {
                var profile = package.Install(install);
                AppData.Store.Save(profile);
                vm.Reload(force: true);
            }
        };
        vm.ExportProfilePackageDialog = async profile =>
        {
            var file = await StorageProvider.SaveFilePickerAsync(new FilePickerSaveOptions
            {
                Title = UIStrings.Get("Main.Menu.ExportProfilePackage"),
                SuggestedFileName = Placeholders.SanitizeFileName(profile.Name) + ".zip",
                DefaultExtension = "zip",
                FileTypeChoices = new[] { ZipType }
            });
            var path = file?.TryGetLocalPath();
            if (path == null) return;
            try { ProfilePackageFile.Write(profile, path); }
            catch (Exception ex) { await MessageDialog.ShowInfoAsync(this, UIStrings.Get("Main.Menu.ExportProfilePackage"), ex.Message); }
        };
        vm.ImportProfilesDialog = async () =>
        {
            var files = await StorageProvider.OpenFilePickerAsync(new FilePickerOpenOptions
            {
                Title = UIStrings.Get("Main.Menu.ImportProfiles"),
                AllowMultiple = false,
                FileTypeFilter = new[] { JsonType }
            });
            var path = files.Count > 0 ? files[0].TryGetLocalPath() : null;
            if (path == null) return;
            var dialog = new JsonImportWindow();
            if (await dialog.ShowDialog<bool>(this))
                await vm.ImportProfilesFromFileAsync(path, dialog.SelectedMode);
        };
        vm.ExportProfilesDialog = async profiles =>
        {
            var file = await StorageProvider.SaveFilePickerAsync(new FilePickerSaveOptions
            {
                Title = UIStrings.Get("Main.Menu.ExportProfiles"),
                SuggestedFileName = "Profile-" + DateTime.Now.ToString("yyyy-MM-dd") + ".json",
                DefaultExtension = "json",
                FileTypeChoices = new[] { JsonType }
            });
            var path = file?.TryGetLocalPath();
            if (path != null) vm.ExportProfilesToFile(path, profiles);
        };
    }
}
