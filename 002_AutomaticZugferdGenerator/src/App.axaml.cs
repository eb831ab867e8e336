/*
 * Starts the Avalonia desktop application: it fixes the culture to en-US, loads app data, language
 * and theme, and then takes one of three start paths. A rules-editor screenshot run and a run that
 * screenshots another window named by a command-line flag each open one window, render it to an
 * image file and shut down. The normal path opens the main window. It runs the version and license
 * checks, forces profile creation when none exist, shows the options dialog and only then starts
 * AppManager. The local flag started is shared by the Opened handler and the attention-bar
 * handler, so the window is not pulled forward before processing has begun.
 */
using System;
using System.IO;
using System.Linq;
using Avalonia;
using Avalonia.Controls;
using Avalonia.Controls.ApplicationLifetimes;
using Avalonia.LogicalTree;
using Avalonia.Markup.Xaml;
using Avalonia.Styling;
using Avalonia.VisualTree;
using AutomaticZugferdGenerator.Services;
using AutomaticZugferdGenerator.Localization;
using AutomaticZugferdGenerator.ViewModels;
using AutomaticZugferdGenerator.Views;
using System.Globalization;
using System.Threading.Tasks;
using Avalonia.Threading;
using PrisaRel;

namespace AutomaticZugferdGenerator;

public class App : Application
{
    public override void Initialize() => AvaloniaXamlLoader.Load(this);

    public override void OnFrameworkInitializationCompleted()
    {
        // Setting both the default thread culture and the current culture makes number and date
        // formatting use en-US rules on this thread and on threads created later, whatever the
        // machine locale.
        var ci = System.Globalization.CultureInfo.GetCultureInfo("en-US");
        System.Globalization.CultureInfo.DefaultThreadCurrentCulture = ci;
        System.Globalization.CultureInfo.CurrentCulture = ci;

        // This must run before anything below, because every later step reads AppData.Options,
        // AppData.Store or AppData.Root.
        AppData.Initialize(Program.RootOverride);
        IPCData.ResetShutDownProcessesForUpdateAtStartup();

        // Screenshot runs leave the version history untouched.
        if (!Program.IsScreenshotMode)
            VersionHistory.Record(AppData.Root, AppData.Version);

        new LocalizationService().SetLanguage(AppData.Options.Language);
        ThemeService.Apply(AppData.Options.Theme);

        // Marking the exception handled keeps the UI thread running after the error is logged to
        // stderr.
        Dispatcher.UIThread.UnhandledException += (_, e) =>
        {
            Console.Error.WriteLine("[AppManager] Dispatcher exception: " + e.Exception);
            e.Handled = true;
        };

        // Without a classic desktop lifetime there is no window to create, so only the base
        // initialisation runs.
        if (ApplicationLifetime is not IClassicDesktopStyleApplicationLifetime desktop)
        {
            base.OnFrameworkInitializationCompleted();
            return;
        }

        if (Program.EditorScreenshotPath is not null)
        {
            var editorVm = new RulesEditorViewModel();
            var editor   = new RulesEditorWindow { DataContext = editorVm };
            desktop.MainWindow = editor;

            editor.Opened += async (_, _) =>
            {
                await editorVm.LoadFolderAsync(Program.EditorFolder);
                // When no field key is given, this key is selected by default.
                var targetKey = Program.EditorScreenshotField ?? "TPO.TaxPoint.DateTimeString";
                editorVm.SelectFieldByKey(targetKey);

                // Validate and fall back if the key does not exist in the current standard.
                if (editorVm.SelectedField?.Key != targetKey)
                    editorVm.SelectedField = editorVm.Fields.FirstOrDefault();

                // Allow the Avalonia renderer to fully paint the window.
                await SaveScreenshotAsync(editor, Program.EditorScreenshotPath);

                // The editor run ends as soon as the image is written.
                desktop.Shutdown();
            };

            base.OnFrameworkInitializationCompleted();
            return;
        }

        // ── Screenshots of the other screens ──────────────────────────────
        if (ScreenshotScreen() is { } shot)
        {
            desktop.MainWindow = shot.Window;
            shot.Window.Opened += async (_, _) =>
            {
                // Prepare selects the page or fills the form before any scrolling, so the capture
                // shows that state.
                shot.Prepare?.Invoke();
                if (Program.ScreenshotScrollTo is { } name)
                    await ScrollToAsync(shot.Window, name);
                await SaveScreenshotAsync(shot.Window, shot.Path);
                desktop.Shutdown();
            };

            base.OnFrameworkInitializationCompleted();
            return;
        }

        // ── MainWindow ────────────────────────────────────────────────────
        var vm         = new MainWindowViewModel();
        var mainWindow = new MainWindow { DataContext = vm };
        desktop.MainWindow = mainWindow;

        // This becomes true only after AppManager.Instance.Start has run, and it is never set on
        // the restart or exit paths.
        bool started = false;
        mainWindow.Opened += async (_, _) =>
        {
            // Main-window screenshots skip every startup check and capture the view scrolled to
            // the control named DefaultProjectDash.
            if (Program.IsScreenshotMode)
            {
                await ScrollToAsync(mainWindow, "DefaultProjectDash");
                await SaveScreenshotAsync(mainWindow, Program.ScreenshotPath!);
                desktop.Shutdown();
                return;
            }

            // Both checks are awaited in turn, so the profile check below runs only after they
            // finish.
            await VersionStartupCheck.RunAsync(mainWindow);
            await LicenseStartupCheck.RunIfPendingAsync(mainWindow);

            // With no stored profiles the user must create one. The count is checked again after
            // RefreshDashboard, because a Create result alone does not prove a profile was saved.
            if (vm.Profiles.Count == 0)
            {
                var v = new ProfileSettingsWindow(new ProfileSettingsViewModel(), AppData.Store.Save);
                await v.ShowDialog(mainWindow);
                if (v.GetResult()?.Create != true) Environment.Exit(0); //exits without shutdown

                mainWindow.RefreshDashboard();
                if (vm.Profiles.Count == 0) Environment.Exit(0); //exits without shutdown
            }

            // Posting lets the Opened handler return before the modal options dialog opens. The
            // dialog always appears on start, and AppManager starts only after it closes.
            Dispatcher.UIThread.Post(async () =>
            {
                var v = new OptionsWindow { DataContext = new OptionsViewModel() };
                await v.ShowDialog(mainWindow);
                // A requested restart stops processing, ends this instance and launches a new
                // process, so AppManager is never started here.
                if (v.GetResult()?.RestartNow == true)
                {
                    AppManager.Instance.Stop();
                    desktop.Shutdown();
                    AppData.ExecutableStartAndForget(ignoreParentProcesses: true);
                    return;
                }

                AppManager.Instance.Start();
                started = true;
            });
        };

        // The request is posted to the UI thread because desktop.Shutdown and the window must be
        // touched there.
        AppManager.Instance.UpdateShutdownRequested += () =>
            Dispatcher.UIThread.Post(() =>
            {
                AppManager.Instance.Stop();
                desktop.Shutdown();
            });

        AppManager.Instance.ShowMainWindowRequested += () =>
            Dispatcher.UIThread.Post(mainWindow.RestoreFromTray);

        // The pending backup is flushed before AppManager stops. Temporary view files are kept in
        // screenshot mode.
        desktop.Exit += (_, _) =>
        {
            BackupService.Instance.FlushPendingBackup();
            AppManager.Instance.Stop();
            if (!Program.IsScreenshotMode)
                ViewTemp.Clean();
        };

        // With NoProcessor set, no tray icon is created.
        if (!Program.NoProcessor)
            SetupTrayIcon(desktop, mainWindow, vm);

        // Bring the window to front when the attention bar appears
        vm.AttentionBarAppeared += () =>
            Dispatcher.UIThread.Post(() =>
            {
                // Attention events that arrive before processing has started, or during a
                // screenshot run, are ignored.
                if (Program.IsScreenshotMode || !started)
                    return;

                if (TrayBehaviorPolicy.ShouldBringToFront(mainWindow.IsVisible, mainWindow.WindowState == Avalonia.Controls.WindowState.Minimized))
                    mainWindow.ShowWithoutFocus();
            });

        base.OnFrameworkInitializationCompleted();
    }

    /// <summary>The screen a screenshot flag names, with what selects its page; null for the main window.</summary>
    private static (Window Window, string Path, Action? Prepare)? ScreenshotScreen()
    {
        // The first stored profile, or null when none exist, seeds the settings, rejection-help
        // and package screenshots.
        var profile = AppData.Store.Load().FirstOrDefault();
        // Flags are tested in this fixed order, and the first one set decides the window.
        if (Program.SettingsScreenshotPath is { } settings)
        {
            var w = new ProfileSettingsWindow(new ProfileSettingsViewModel(profile ?? new ProcessingProfile(), profile == null), _ => { });
            return (w, settings, () => w.SelectCategory(Program.SettingsScreenshotPage));
        }
        if (Program.OptionsScreenshotPath is { } options)
        {
            var w = new OptionsWindow();
            return (w, options, () => w.SelectCategory(Program.OptionsScreenshotPage));
        }
        if (Program.DraftsScreenshotPath is { } drafts) return (new DraftsWindow(), drafts, null);
        if (Program.SendScreenshotPath is { } send) return (new DraftSendWindow(), send, null);
        if (Program.AboutScreenshotPath is { } about) return (new AboutWindow(), about, null);
        if (Program.VersionsScreenshotPath is { } versions) return (new VersionHistoryWindow(), versions, null);
        if (Program.ReviewScreenshotPath is { } review) return (new ReviewWindow(), review, null);
        if (Program.RegistrationScreenshotPath is { } registration)
            return (new RegistrationWindow { DataContext = new RegistrationViewModel() }, registration, null);
        if (Program.SupportScreenshotPath is { } support)
        {
            var w = new SupportRequestWindow();
            return (w, support, w.FillForScreenshot);
        }
        if (Program.RejectionHelpScreenshotPath is { } help)
        {
            // the latest record that offers help, else a record of an unrecognised invoice
            var entry = AppData.Log.Read(500).Select(e => new LogEntryViewModel(e, null!)).LastOrDefault(e => e.CanShowHelp)
                ?? new LogEntryViewModel(new LogEntry { Profile = profile?.Name ?? string.Empty, File = "Rechnung.pdf", Outcome = FileOutcome.Rejected }, null!);
            // Owner stays null when no stored profile has the entry's profile name, as happens for
            // the fallback entry when no profile exists.
            var owner = AppData.Store.Load().FirstOrDefault(p => p.Name == entry.ProfileName);
            return (new RejectionHelpWindow(entry, owner, null, recheck: false), help, null);
        }
        if (Program.ProfilePackageScreenshotPath is { } package)
        {
            var p = profile ?? new ProcessingProfile { Name = UIStrings.Get("Main.NewProfileName") };
            // The manifest counts are sample values that only fill the window for the capture.
            var w = new ProfilePackageImportWindow(new ProfilePackageManifest { ProfileName = p.Name, SampleCount = 3, ConfirmedCount = 3 }, p);
            var docs = Path.Combine(AppData.DisplayRoot, "Rechnungen");
            return (w, package, () => w.FillForScreenshot(Path.Combine(docs, "Eingang"), Path.Combine(docs, "Ausgabe"), Path.Combine(docs, "Beispiele")));
        }
        return null;
    }

    private static async Task ScrollToAsync(Avalonia.Controls.Window window, string name)
    {
        // The delay gives layout time to run, so the controls have positions before the lookup.
        await Task.Delay(300);

        // The lookup searches by Name through the logical tree. A missing control or scroll
        // container makes the method return without scrolling.
        var target = window.GetLogicalDescendants()
                           .OfType<Avalonia.Controls.Control>()
                           .FirstOrDefault(c => c.Name == name);
        if (target is null) return;

        var scrollViewer = target.FindAncestorOfType<Avalonia.Controls.ScrollViewer>();
        if (scrollViewer?.Content is not Avalonia.Visual content) return;

        // Translate to content's own coordinate space
        var point = target.TranslatePoint(new Avalonia.Point(0, 0), content);
        if (point is { } p)
            scrollViewer.Offset = new Avalonia.Vector(0, Math.Max(0, p.Y - 8));

        await Task.Delay(200); // let scroll render
    }

    private static async Task SaveScreenshotAsync(Window window, string path)
    {
        // The fixed 800 ms wait plus the configured extra delay lets the window finish opening and
        // drawing.
        await Task.Delay(800 + Program.ScreenshotDelayMs);
        // An empty invoke at Background priority completes only after queued work of higher
        // priority, such as layout and rendering, has been processed.
        await Dispatcher.UIThread.InvokeAsync(() => { }, Avalonia.Threading.DispatcherPriority.Background);

        double scale = Program.ScreenshotScale;

        // Pixel size is the logical bounds times the scale, rounded and at least 1, and the DPI is
        // scaled to match. An 800 by 600 window at scale 1.5 gives a 1200 by 900 bitmap at 144
        // DPI.
        using var rtb = new Avalonia.Media.Imaging.RenderTargetBitmap(
            new PixelSize(
                Math.Max(1, (int)Math.Round(window.Bounds.Width  * scale)),
                Math.Max(1, (int)Math.Round(window.Bounds.Height * scale))),
            new Vector(96 * scale, 96 * scale));

        rtb.Render(window);

        // The target folder is created first, so a path into a new directory does not fail on
        // save.
        Directory.CreateDirectory(Path.GetDirectoryName(Path.GetFullPath(path))!);
        rtb.Save(path);
    }

    private void SetupTrayIcon(
        IClassicDesktopStyleApplicationLifetime desktop,
        MainWindow mainWindow,
        MainWindowViewModel vm)
    {
        try
        {
            // The tray icon reuses the main window's icon, and its tooltip shows the app name with
            // the version.
            var trayIcon = new TrayIcon
            {
                Icon = mainWindow.Icon,
                ToolTipText = AppData.AppNamePlusVersion,
                IsVisible = true,
            };

            // Click
            trayIcon.Clicked += (_, _) => mainWindow.RestoreFromTray();

            // Right-click menu
            var menu = new NativeMenu();

            var showItem = new NativeMenuItem(UIStrings.Get("Show"));
            showItem.Click += (_, _) => mainWindow.RestoreFromTray();
            menu.Add(showItem);

            var dashItem = new NativeMenuItem(UIStrings.Get("Version"));
            // The Version entry runs the same command as the status bar action, with a null
            // parameter.
            dashItem.Click += (_, _) => vm.StatusBarActionCommand.Execute(null);
            menu.Add(dashItem);

            menu.Add(new NativeMenuItemSeparator());

            var quitItem = new NativeMenuItem(UIStrings.Get("Exit"));
            // Exit hides and disposes the tray icon before stopping processing and shutting down.
            // A tray-only session then ends completely even if the main window is hidden.
            quitItem.Click += (_, _) =>
            {
                trayIcon.IsVisible = false;
                trayIcon.Dispose();
                AppManager.Instance.Stop();
                desktop.Shutdown();
            };
            menu.Add(quitItem);

            trayIcon.Menu = menu;

            // Registering through SetIcons attaches the icon to this Application instance, which
            // is what makes it visible in the tray.
            TrayIcon.SetIcons(this, new TrayIcons { trayIcon });
        }
        catch
        {
            // Tray icon not supported on this platform - silently ignored
        }
    }
}
