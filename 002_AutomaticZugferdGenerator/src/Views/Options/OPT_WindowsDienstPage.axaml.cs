/*
 * Shows the state of an external processor service on an options page and offers to set it up,
 * start, stop, repair or remove it. While the page is attached to the visual tree, a dispatcher
 * timer calls RefreshStatusAsync every five seconds. That method probes the service and the
 * heartbeat file on a background thread and passes the findings to ServiceStatusEvaluator.
 * ApplyResult then turns the result into status text, a coloured dot, an optional hint, a detail
 * grid and the enabled state of each action button. The action handlers act on the service
 * remembered from the last probe, set a busy flag while their work or dialog runs, and finish with
 * a fresh refresh.
 */
using System;
using System.IO;
using Avalonia;
using Avalonia.Controls;
using Avalonia.Platform;
using Avalonia.Controls.Primitives;
using Avalonia.Interactivity;
using Avalonia.Media;
using Avalonia.Threading;
using PrisaRel;
using AutomaticZugferdGenerator.Localization;
using AutomaticZugferdGenerator.Services;
using AutomaticZugferdGenerator.ViewModels;
using System.Threading.Tasks;

namespace AutomaticZugferdGenerator.Views.Options;

/// <summary>
/// Steuert den Reiter „Windows Dienst" im Optionsdialog: zeigt den Zustand
/// des externen Verarbeiter-Dienstes und bietet Einrichten, Starten, Beenden,
/// Reparieren und Entfernen an. Solange die Seite angezeigt wird, wird der
/// Zustand regelmäßig aufgefrischt.
/// </summary>
public partial class OPT_WindowsDienstPage : UserControl
{
    /// <summary>
    /// Auffrischtakt, solange die Seite angezeigt wird.
    /// </summary>
    private static readonly TimeSpan RefreshInterval = TimeSpan.FromSeconds(5);
    /// <summary>
    /// Created once in the constructor; it is started on attach and stopped on detach, so no
    /// polling happens while the page is not shown.
    /// </summary>
    private readonly DispatcherTimer _timer;
    /// <summary>
    /// Service found by the most recent probe, or the demo service in screenshot mode; start, stop,
    /// repair and remove act on it and do nothing while it is null.
    /// </summary>
    private ServiceInfo? _lastService;
    /// <summary>
    /// Set while an action runs; a refresh that starts or finishes during that time returns without
    /// touching the display, so a probe taken before the action cannot overwrite the view.
    /// </summary>
    private bool _busy;

    /// <summary>Notwendig für Avalonia zur Laufzeit (XAML-Loader).</summary>
    public OPT_WindowsDienstPage() : this(new OptionsViewModel()) { }

    /// <summary>Erzeugt die Seite mit dem steuernden ViewModel.</summary>
    /// <param name="vm">Optionen des geöffneten Dialogs.</param>
    public OPT_WindowsDienstPage(OptionsViewModel vm)
    {
        InitializeComponent();
        // Controls bind against the Options object of the view model, not against the view model
        // itself.
        DataContext = vm.Options;

        _timer = new DispatcherTimer { Interval = RefreshInterval };
        // The returned task is not awaited; the tick only triggers a refresh.
        _timer.Tick += (_, _) => RefreshStatusAsync();

        // The first refresh runs right on attach, so the page shows a state without waiting for
        // the first five-second interval; the timer starts afterwards.
        AttachedToVisualTree += (_, _) =>
        {
            RefreshStatusAsync();
            _timer.Start();
        };
        // Stopping on detach keeps a hidden tab from probing; reattaching runs the refresh and
        // starts the timer again.
        DetachedFromVisualTree += (_, _) => _timer.Stop();
    }

    /// <summary>Liest den Dienstzustand im Hintergrund ein und zeigt ihn an.</summary>
    private async Task RefreshStatusAsync()
    {
        // Skips the probe while an action handler owns the page.
        if (_busy) return;

        // A null check state counts as off.
        bool optionOn = ExternalCheck.IsChecked ?? false;

        // Für Bildschirmfotos werden die Dienstdaten fest vorgegeben.
        if (Program.IsScreenshotMode)
        {
            // Screenshot mode forces the external option on and bypasses all real probing.
            ExternalCheck.IsChecked = true;
            optionOn = true;
            var demoService = new ServiceInfo
            {
                ServiceName = "AutomaticZUGFeRDGeneratorProcessor",
                StartMode = ServiceStartMode.Automatic,
                DelayedAutoStart = true,
                ImagePath = ServiceSetupHelper.BuildServiceBinPath(PrisaRel.ProcessorSigning.InternalServiceExePath, AppData.DisplayRoot),
                ConfigState = ServiceConfigState.Ok,
                Account = "AutomaticZUGFeRD-Verarbeiter"
            };
            _lastService = demoService;
            // The demo passes running and heartbeat as true and uses the demo account as the
            // current account, so the evaluator compares the account with itself; the heartbeat
            // time shown is the current moment.
            ApplyResult(
                ServiceStatusEvaluator.Evaluate(true, demoService, true, true,
                    demoService.Account, Environment.MachineName),
                demoService, true, DateTime.UtcNow);
            return;
        }

        // Die Diensterkennung (ein Zugriff auf die Diensteverwaltung) und die
        // Lebenszeichenprüfung (eine Dateiabfrage) laufen auf einem
        // Hintergrund-Thread, damit die Oberfläche nie wartet.
        string? exePath = AppManager.GetProcessorExePath();
        // The tuple carries service, running, heartbeat liveness and the raw heartbeat time, so
        // the UI thread receives every finding at once after the await.
        var probe = await Task.Run(() =>
        {
            // Without a processor path there is nothing to look up, and service stays null.
            ServiceInfo? service = exePath == null ? null : ServiceLocator.Find(exePath);
            // Running is only queried for a service whose configuration is Ok; a missing or
            // misconfigured service counts as not running without asking the service manager.
            bool running = service != null && service.ConfigState == ServiceConfigState.Ok
                           && ServiceLocator.IsRunning(service.ServiceName);
            // Liveness uses a fifteen-second window, which is three times the refresh interval.
            bool heartbeatAlive = ProcessorService.IsAlive(AppData.Root, TimeSpan.FromSeconds(15));

            // DateTime.MinValue serves as the marker for no known heartbeat; ApplyResult shows the
            // no-check text for it.
            DateTime heartbeat = DateTime.MinValue;
            // Any exception while reading the file time is swallowed and leaves the marker in
            // place, so a failing file lookup never breaks the refresh.
            try
            {
                string heartbeatFile = ProcessorService.HeartbeatFile(AppData.Root);
                if (File.Exists(heartbeatFile))
                    heartbeat = File.GetLastWriteTimeUtc(heartbeatFile);
            }
            catch { }

            return (service, running, heartbeatAlive, heartbeat);
        });

        // Second check after the await: if an action began while the probe ran, the probe result
        // is stale and is dropped.
        if (_busy) return;

        // Stored before evaluation so the action buttons target exactly the service that is shown.
        _lastService = probe.service;

        // Die Bewertung kommt aus dem gemeinsamen Kern.
        ServiceStatusResult result = ServiceStatusEvaluator.Evaluate(
            optionOn, probe.service, probe.running, probe.heartbeatAlive,
            ServiceSetupHelper.GetCurrentAccountName(), Environment.MachineName);

        ApplyResult(result, probe.service, probe.running, probe.heartbeat);
    }

    /// <summary>Zeigt das Ergebnis der Bewertung an.</summary>
    private void ApplyResult(ServiceStatusResult result, ServiceInfo? service, bool running, DateTime lastHeartbeatUtc)
    {
        (string text, Color color) = result.State switch
        {
            ServiceOverallState.OptionOff => (UIStrings.Get(LocKey.ServiceInternal), Colors.Gray),
            ServiceOverallState.Healthy => (UIStrings.Get(LocKey.ServiceWorking), Color.Parse("#548235")),
            ServiceOverallState.RunningNoHeartbeat => (UIStrings.Get(LocKey.ServiceOkNoBeat), Color.Parse("#C55A11")),
            ServiceOverallState.RunningOptionOff => (UIStrings.Get(LocKey.ServiceUntrusted), Color.Parse("#548235")),
            ServiceOverallState.Stopped => (UIStrings.Get(LocKey.ServiceOffline), Color.Parse("#C0392B")),
            ServiceOverallState.NoServiceNoProcessing or ServiceOverallState.ExternalWithoutService => (UIStrings.Get(LocKey.ServiceNoAccess), Color.Parse("#C0392B")),
            ServiceOverallState.Misconfigured => (UIStrings.Get(LocKey.ServiceMisconfigured), Color.Parse("#C0392B")),
            _ => (UIStrings.Get(LocKey.ServiceBroken), Color.Parse("#C55A11")),
        };

        // A new brush is created on each refresh.
        StateDot.Fill = new SolidColorBrush(color);
        StateText.Text = text;

        // Höchstens ein Hinweis, in dieser Rangfolge: Systemkonto, abweichendes
        // Konto, Autostart.
        string? hint = null;

        // The else-if chain allows at most one hint; for example, with both the local system
        // warning and the autostart hint set, only the admin account hint appears.
        if (result.ShowLocalSystemWarning)
            hint = UIStrings.Get(LocKey.ServiceHintAdminAccount);
        else if (result.ShowAccountMismatchHint)
            hint = UIStrings.Format(LocKey.ServiceHintAccount, service?.Account ?? "");
        else if (result.ShowAutostartHint)
            hint = UIStrings.Get(LocKey.ServiceHintAutostart);

        HintText.Text = hint;
        // A null hint hides the text block.
        HintText.IsVisible = hint is not null;

        // Das Konto-, Pfad- und Prüfungs-Detail nur bei einem gefundenen Dienst.
        // Die Prüfungszeit wird hier als Text geformt.
        DetailGrid.IsVisible = service is not null;
        // Without a service, the previous name, account and path texts stay in the hidden grid and
        // are replaced the next time a service is found.
        if (service is not null)
        {
            NameValue.Text = service.ServiceName;

            var status = running ? UIStrings.Get(LocKey.ServiceStatusRunning) : UIStrings.Get(LocKey.ServiceStatusStopped);
            // Automatic start is split by DelayedAutoStart; any start mode not listed yields the
            // unknown text.
            string start = service.StartMode switch
            {
                ServiceStartMode.Automatic => UIStrings.Get(service.DelayedAutoStart ? LocKey.ServiceStartDelayed : LocKey.ServiceStartImmediate),
                ServiceStartMode.Manual => UIStrings.Get(LocKey.ServiceStartManual),
                ServiceStartMode.Disabled => UIStrings.Get(LocKey.ServiceStartDisabled),
                _ => UIStrings.Get(LocKey.ServiceStartUnknown),
            };
            StatusValue.Text = UIStrings.Format(LocKey.ServiceStatusLine, status, start);

            KontoValue.Text = service.Account;
            // The path is followed by a separator and a configuration verdict; only
            // WrongExecutable shows the mismatch label, and every other configuration state shows
            // the ok label.
            PfadValue.Text = service.ImagePath + "  ·  " + UIStrings.Get(
                service.ConfigState == ServiceConfigState.WrongExecutable ? LocKey.ServiceConfigMismatch : LocKey.ServiceConfigOk);
            // The UTC file time is converted to local time for display; MinValue shows the
            // no-check text instead.
            PruefungValue.Text = lastHeartbeatUtc == DateTime.MinValue
                ? UIStrings.Get(LocKey.ServiceLastNone)
                : lastHeartbeatUtc.ToLocalTime().ToString("dd.MM.yyyy HH:mm:ss");
        }

        // The diagnosis file name is shown whether or not a service was found.
        DiagnoseValue.Text = ProcessorService.DiagnoseFileName;
        // The evaluator alone decides which actions are offered; the handlers themselves check
        // only for a remembered service and an owner window.
        SetupButton.IsEnabled = result.CanSetup;
        StartButton.IsEnabled = result.CanStart;
        StopButton.IsEnabled = result.CanStop;
        RepairButton.IsEnabled = result.CanRepair;
        RemoveButton.IsEnabled = result.CanRemove;
    }

    /// <summary>Frischt den Zustand nach dem Umschalten des Verarbeitungsmodus auf.</summary>
    private void OnExternalModeChanged(object? sender, RoutedEventArgs e)
    {
        RefreshStatusAsync();
    }

    /// <summary>Auffrischung durch Klicken des Knopfes.</summary>
    private void OnRefreshClick(object? sender, RoutedEventArgs e)
    {
        RefreshStatusAsync();
    }

    /// <summary>Online-Hilfekapitel zur Dienst-Einrichtung öffnen.</summary>
    private void OnGuideLinkClick(object? sender, RoutedEventArgs e)
    {
        OnlineHelp.OpenGuide(OnlineHelp.SetupServiceFile, LocKey.OpGuideSetupService);
    }

    /// <summary>
    /// Öffnet die Diagnosedatei. Liegt noch keine vor, wird ihr Ordner geöffnet.
    /// </summary>
    private void OnOpenDiagnosticsClick(object? sender, RoutedEventArgs e)
    {
        var diagnoseFilePath = Path.Combine(AppData.Root, ProcessorService.DiagnoseDirName, ProcessorService.DiagnoseFileName);
        if (File.Exists(diagnoseFilePath))
            AppData.OpenPath(diagnoseFilePath);
        else
            AppData.OpenPath(Path.Combine(AppData.Root, ProcessorService.DiagnoseDirName));
    }

    /// <summary>
    /// Öffnet das Einrichtungsfenster für den Dienst.
    /// </summary>
    private async void OnSetupClick(object? sender, RoutedEventArgs e)
    {
        // The dialog needs an owner window; if the page is not inside a Window, the click is
        // ignored.
        if (VisualRoot is not Window owner) return;

        // Busy stays set for the whole modal dialog, so timer ticks during setup do not redraw the
        // page.
        _busy = true;
        try
        {
            // Das Einrichtungsfenster übernimmt Erkennung und Auswahl selbst -
            // es wird direkt geöffnet (der geladene Zustand dient nur der Anzeige).
            await new ServiceSetupWindow().ShowDialog<bool>(owner);
        }
        finally
        {
            _busy = false;
        }

        // The dialog result is ignored; the page always re-probes after the dialog closes.
        await RefreshStatusAsync();
    }

    /// <summary>
    /// Startet den zugeordneten Dienst. Lehnt Windows die hinterlegten
    /// Anmeldedaten ab, wird angeboten, sie neu einzugeben.
    /// </summary>
    private async void OnStartClick(object? sender, RoutedEventArgs e)
    {
        // Without a service remembered from the last probe, the click does nothing.
        if (_lastService is not { } service) return;
        if (VisualRoot is not Window owner) return;
        string title = UIStrings.Get(LocKey.ServiceTitle);

        ServiceSetupOutcome serviceResult;
        _busy = true;
        try
        {
            // Starting runs on a thread-pool thread so the UI stays responsive; the detail out
            // value is discarded.
            serviceResult = await Task.Run(() =>
                ServiceSetupHelper.StartService(service.ServiceName, out _));
        }
        finally
        {
            // Busy is cleared before any message box, so timer refreshes can run while the result
            // message is open.
            _busy = false;
        }

        switch (serviceResult)
        {
            case ServiceSetupOutcome.Success:
                await MessageDialog.ShowInfoAsync(owner, title,
                    UIStrings.Get(LocKey.ServiceStarted));
                break;
            // Only this outcome offers to re-enter credentials; the setup window opens with the
            // service name and its current account.
            case ServiceSetupOutcome.CredentialsRejected:
                // Die hinterlegten Anmeldedaten wurden abgelehnt: Angebot, sie
                // erneut einzugeben.
                if (!await MessageDialog.ShowConfirmAsync(
                        owner, title,
                        UIStrings.Get(LocKey.ServiceStartRejected),
                        UIStrings.Get(LocKey.ServiceBtnLoginEnter)))
                    break;

                _busy = true;
                try
                {
                    await ServiceSetupWindow.ForCredentialsUpdate(service.ServiceName, service.Account)
                        .ShowDialog<bool>(owner);
                }
                finally
                {
                    _busy = false;
                }
                break;
            // Cancellation shows no message, but the refresh below still runs.
            case ServiceSetupOutcome.Cancelled:
                break;
            // Any other outcome, including values not listed here, gets the generic failure
            // message.
            default:
                await MessageDialog.ShowInfoAsync(owner, title,
                    UIStrings.Get(LocKey.ServiceOperationFailed));
                break;
        }

        // Every path ends here, including a declined credential prompt, so the display reflects
        // the new service state.
        await RefreshStatusAsync();
    }

    /// <summary>Stoppt den zugeordneten Dienst.</summary>
    private async void OnStopClick(object? sender, RoutedEventArgs e)
    {
        if (_lastService is not { } service) return;
        if (VisualRoot is not Window owner) return;
        string title = UIStrings.Get(LocKey.ServiceTitle);

        ServiceSetupOutcome result;
        _busy = true;
        try
        {
            // Stopping follows the same busy and background pattern as starting, but without a
            // credential path.
            result = await Task.Run(() =>
                ServiceSetupHelper.StopService(service.ServiceName, out _));
        }
        finally
        {
            _busy = false;
        }

        // Success and failure each get a message; cancellation stays silent.
        if (result == ServiceSetupOutcome.Success)
            await MessageDialog.ShowInfoAsync(owner, title,
                UIStrings.Get(LocKey.ServiceStopped));
        else if (result != ServiceSetupOutcome.Cancelled)
            await MessageDialog.ShowInfoAsync(owner, title,
                UIStrings.Get(LocKey.ServiceOperationFailed));

        await RefreshStatusAsync();
    }

    /// <summary>Stellt die Dienst-Konfiguration mit der aktuellen EXE wieder her.</summary>
    private async void OnRepairClick(object? sender, RoutedEventArgs e)
    {
        if (_lastService is not { } service) return;
        if (VisualRoot is not Window owner) return;
        string title = UIStrings.Get(LocKey.ServiceTitle);

        string? exePath = AppManager.GetProcessorExePath();
        // The processor executable is checked before any repair; if the check fails, the user gets
        // the no-setup-exe message and no refresh follows.
        if (!ServiceSetupHelper.IsProcessorExeRunnable(exePath))
        {
            await MessageDialog.ShowInfoAsync(owner, title,
                UIStrings.Get(LocKey.ServiceNoSetupExe));
            return;
        }

        ServiceSetupOutcome result;
        _busy = true;
        try
        {
            // exePath is passed with the null-forgiving operator on the basis of the runnable
            // check above, together with the application data root.
            result = await Task.Run(() =>
                ServiceSetupHelper.RepairService(service.ServiceName, exePath!, AppData.Root, out _));
        }
        finally
        {
            _busy = false;
        }

        if (result == ServiceSetupOutcome.Success)
            await MessageDialog.ShowInfoAsync(owner, title,
                UIStrings.Get(LocKey.ServiceRepaired));
        else if (result != ServiceSetupOutcome.Cancelled)
            await MessageDialog.ShowInfoAsync(owner, title,
                UIStrings.Get(LocKey.ServiceOperationFailed));

        await RefreshStatusAsync();
    }

    /// <summary>Entfernt den zugeordneten Dienst – mit Rückfrage.</summary>
    private async void OnRemoveClick(object? sender, RoutedEventArgs e)
    {
        if (_lastService is not { } service) return;
        if (VisualRoot is not Window owner) return;
        string title = UIStrings.Get(LocKey.ServiceTitle);

        // Removal needs an explicit confirmation that names the service; declining returns without
        // a refresh.
        if (!await MessageDialog.ShowConfirmAsync(
                owner, title,
                UIStrings.Format(LocKey.ServiceConfirmRemove, service.ServiceName),
                UIStrings.Get(LocKey.ServiceBtnRemove)))
            return;

        ServiceSetupOutcome result;
        _busy = true;
        try
        {
            result = await Task.Run(() =>
                ServiceSetupHelper.RemoveService(service.ServiceName, out _));
        }
        finally
        {
            _busy = false;
        }

        switch (result)
        {
            // After a successful removal with the external option still checked, the user is
            // offered internal processing; the option is unchecked only if the user confirms.
            case ServiceSetupOutcome.Success:
                await MessageDialog.ShowInfoAsync(owner, title,
                    UIStrings.Format(LocKey.ServiceRemoved, service.ServiceName));
                // Ist der externe Verarbeiter noch eingeschaltet, die interne
                // Verarbeitung anbieten.
                if (ExternalCheck.IsChecked == true
                    && await MessageDialog.ShowConfirmAsync(owner, title,
                        UIStrings.Get(LocKey.ServiceAskInternal),
                        UIStrings.Get(LocKey.ServiceBtnInternal)))
                {
                    ExternalCheck.IsChecked = false;
                }
                break;
            case ServiceSetupOutcome.Cancelled:
                break;
            default:
                await MessageDialog.ShowInfoAsync(owner, title,
                    UIStrings.Get(LocKey.ServiceOperationFailed));
                break;
        }

        // The refresh runs after the message boxes, so it already sees the option state the user
        // chose.
        await RefreshStatusAsync();
    }
}
