/*
 * Launches and supervises a separate processor process for the UI, or adopts one that is already
 * running. Start first classifies any processor that reports a fresh heartbeat. If one exists, or
 * the options ask for an external one, it is only observed, and an orphan is stopped. Otherwise
 * the processor is launched with the data root and this process's id, and its output goes to a
 * size-capped log. A 5-second Watch tick kills a child with a stale heartbeat and relaunches a
 * dead one, at most three times in ten minutes. A separate 1-second timer turns IPC signal flags
 * into events.
 */
using System.Diagnostics;
using System.Text;
using PrisaRel;
using AutomaticZugferdGenerator.Localization;

namespace AutomaticZugferdGenerator.Services;

/// <summary>
/// Used through the shared Instance. System.Timers.Timer raises Elapsed on thread-pool threads, so
/// Watch, CheckSignals and the public methods can touch the same fields from different threads.
/// </summary>
public sealed class AppManager
{
    public static readonly AppManager Instance = new();
    /// <summary>
    /// Both the heartbeat age and the child's running time must exceed this many seconds (5
    /// minutes) before Watch kills the child.
    /// </summary>
    public const int HeartbeatTimeoutSeconds = 300;

    private Process? _process;
    private System.Timers.Timer? _timer;
    /// <summary>
    /// Set by Stop and cleared by Start. While it is true, Watch does nothing, and Start does not
    /// skip a re-start.
    /// </summary>
    private bool _stopping;
    /// <summary>
    /// Used as a 0/1 flag so Interlocked.CompareExchange can set it atomically. It is never reset,
    /// so UpdateShutdownRequested fires at most once per instance.
    /// </summary>
    private int _updateShutdownTriggered;
    /// <summary>
    /// Holds the time of each restart within a sliding 10-minute window. Watch refuses to restart
    /// once it holds three entries.
    /// </summary>
    private readonly Queue<DateTime> _restarts = new();
    /// <summary>
    /// Null until Start sets it. Before that, AppendOutput drops every line.
    /// </summary>
    private string? _outputLog;

    public string? LastError { get; private set; }

    // Externen Prozessor erkennen.
    public bool IsExternal { get; private set; } = false;

    public ExternalProcessorState ExternalState { get; private set; } = ExternalProcessorState.None;

    /// <summary>
    /// Stays 0 when no heartbeat could be read; StopOrphan only kills when it is positive.
    /// </summary>
    public int ExternalPid { get; private set; } = 0;

    public ProcessorService.HeartbeatInfo? ExternalBeat { get; private set; } = null;

    /// <summary>
    /// Both events are raised from CheckSignals on a timer thread, not on the UI thread.
    /// </summary>
    public event Action? UpdateShutdownRequested;
    public event Action? ShowMainWindowRequested;

    /// <summary>
    /// Searches in a fixed order: a native exe next to the app, run without extra arguments; then a
    /// DLL next to the app, run through "dotnet"; then the development tree, Debug before Release.
    /// Returns null when none exists. Unlike GetProcessorExePath, it uses the exe name unchanged on
    /// every OS.
    /// </summary>
    public static (string FileName, string Arguments)? FindProcessor()
    {
        var baseDir = AppContext.BaseDirectory;

        var direct = Path.Combine(baseDir, ProcessorLaunch.ProcessorExeName);
        if (File.Exists(direct)) return (direct, string.Empty);

        var devNeighbor = Path.Combine(baseDir, ProcessorLaunch.ProcessorDllName);
        // The DLL path is quoted so that spaces in it survive argument parsing.
        if (File.Exists(devNeighbor)) return ("dotnet", $"\"{devNeighbor}\"");

        foreach (var cfg in new[] { "Debug", "Release" })
        {
            var devTree = DevTreePath(cfg, ProcessorLaunch.ProcessorDllName);
            if (File.Exists(devTree)) return ("dotnet", $"\"{devTree}\"");
        }

        return null;
    }

    /// <summary>
    /// Gibt den Pfad zur Prozessor-EXE zurueck; wirft nicht, wenn sie fehlt.
    /// </summary>
    public static string GetProcessorExePath()
    {
        var baseDir = AppContext.BaseDirectory;
        // off Windows the program file has no ".exe"
        var exeName = OperatingSystem.IsWindows() ? ProcessorLaunch.ProcessorExeName : Path.GetFileNameWithoutExtension(ProcessorLaunch.ProcessorExeName);

        var direct = Path.Combine(baseDir, exeName);
        if (File.Exists(direct)) return direct;

        foreach (var cfg in new[] { "Debug", "Release" })
        {
            var devTree = DevTreePath(cfg, exeName);
            if (File.Exists(devTree)) return devTree;
        }

        // Falls back to the path beside the app even if that file does not exist.
        return direct; // ggf. nicht vorhanden — Aufrufer muss darauf reagieren.
    }

    // Entwicklungsbaum relativ zum Ausgabeverzeichnis [AutomaticZugferdGenerator]/bin/<Cfg>/net10.0.
    private static string DevTreePath(string cfg, string file)
    {
        // Climbs five directories up from the output folder, then goes down into the processor
        // project's bin/<cfg>/<framework> folder. GetFullPath folds the ".." segments into an
        // absolute path.
        return Path.GetFullPath(Path.Combine(AppContext.BaseDirectory, "..", "..", "..", "..", "..",
            AppShared.AppFolder, AppShared.SrcFolder, ProcessorLaunch.ProcessorProject, "bin", cfg, GeneralData.STR_NET_FOLDER, file));
    }

    /// <summary>
    /// True for an alive child, but also for any processor whose heartbeat is under 15 s old, so an
    /// adopted external processor counts as running.
    /// </summary>
    public bool IsRunning => (_process is { HasExited: false }) || ProcessorService.IsAlive(AppData.Root, TimeSpan.FromSeconds(15));

    public void Start()
    {
        // A repeat call is skipped only while a timer exists, Stop has not run and the child is
        // alive. In external mode _process is null, so a second Start classifies again and
        // replaces both timers.
        if (_timer != null && !_stopping && _process is { HasExited: false })
        {
            DiagnosticsLog.Write("AppManager", $"Start ignoriert: bereits aktiv (PID {SafeId(_process)}).");
            return;
        }

        // Re-Init, falls Stop() und danach erneutes Start() im selben AppManager-Lifetime aufeinander folgen.
        _timer?.Stop();
        _stopping = false;
        _outputLog = Path.Combine(AppData.Root, AppShared.FolderConfiguration, AppShared.OutputLogFile);
        // The folder must exist before the first output line is appended.
        Directory.CreateDirectory(Path.Combine(AppData.Root, AppShared.FolderConfiguration));

        // Einmaliger Start-Check — externer Prozessor laeuft womoeglich schon.
        ExternalState = ClassifyExternal();
        DiagnosticsLog.Write("AppManager", $"Start-Diagnose: {ProcessDiagnostics.DescribeCurrent()}; ExternalProcessor={(AppData.Options.ExternalProcessor ? "ein" : "aus")}; Orphan von dieser Instanz?: {(ExternalBeat != null ? ExternalBeat.Describe() : "nein")}; Klasse: {ExternalState}");

        // Any state other than None means another processor is already reporting. IsExternal then
        // makes Watch observe it instead of launching a child.
        if (AppData.Options.ExternalProcessor || ExternalState != ExternalProcessorState.None)
        {
            IsExternal = true;
            DiagnosticsLog.Write("AppManager", "Externer Prozessor genutzt — UI startet keinen eigenen Prozessor " + (AppData.Options.ExternalProcessor ? "(bewusst extern)" : "(Orphan, " + ExternalState + ")"));
            // A deliberately external processor is never stopped, even when it is classified as an
            // orphan.
            if (ExternalState == ExternalProcessorState.Orphan && !AppData.Options.ExternalProcessor)
            {
                StopOrphan();
            }
        }
        else
        {
            StartProcess();
        }

        // Heartbeat alle 5 s.
        _timer = new System.Timers.Timer(5000) { AutoReset = true };
        _timer.Elapsed += (_, _) => Watch();
        _timer.Start();

        // Signal-Timer separat (für WatchOnly-Modus).
        StartSignalTimer();
    }

    /// <summary>
    /// Startet nur den Signal-Watch-Timer (für ExternalProcessor-Modus).
    /// Der Heartbeat-Timer (Watch) wird nicht gestartet.
    /// Idempotent — kein doppelter Timer.
    /// </summary>
    public void StartSignalWatchOnly()
    {
        StartSignalTimer();
    }

    /// <summary>
    /// Stops any earlier signal timer before creating a new one, so repeated calls leave only one
    /// timer ticking.
    /// </summary>
    private void StartSignalTimer()
    {
        _signalTimer?.Stop();
        _signalTimer = new System.Timers.Timer(1000) { AutoReset = true };
        _signalTimer.Elapsed += (_, _) => CheckSignals();
        _signalTimer.Start();
    }

    private System.Timers.Timer? _signalTimer;

    /// <summary>
    /// The processor gets the data root and this UI's PID. Trim drops the leading space when the
    /// launch arguments are empty, as for a direct exe.
    /// </summary>
    private void StartProcess()
    {
        var launch = FindProcessor();
        // A failed search only sets LastError. Watch then sees no live child on later ticks and
        // retries, so after three failures within 10 minutes it gives up.
        if (launch == null) { LastError = UIStrings.Get("Error.ProcessorNotFound"); return; }

        try
        {
            // Output redirection requires UseShellExecute to be false.
            var psi = new ProcessStartInfo(launch.Value.Item1,
                $"{launch.Value.Item2} {ProcessorLaunch.AppDataRootArg} \"{AppData.Root}\" {ProcessorLaunch.PidArg} {Environment.ProcessId}".Trim())
            {
                UseShellExecute = false,
                CreateNoWindow = true,
                RedirectStandardOutput = true,
                RedirectStandardError = true,
                StandardOutputEncoding = Encoding.UTF8,
                StandardErrorEncoding = Encoding.UTF8,
                WorkingDirectory = AppContext.BaseDirectory
            };
            _process = Process.Start(psi);
            if (_process == null) { LastError = UIStrings.Get("Error.ProcessorStart"); DiagnosticsLog.Write("AppManager", $"Prozess-Start fehlgeschlagen: {launch.Value.Item1}"); return; }
            DiagnosticsLog.Write("AppManager", $"Member-Prozess gestartet: PID {_process.Id}, {launch.Value.Item1}");
            // The handlers are attached before BeginOutputReadLine so that no early line is lost.
            _process.OutputDataReceived += (_, e) => AppendOutput(e.Data);
            _process.ErrorDataReceived += (_, e) => AppendOutput(e.Data);
            _process.BeginOutputReadLine();
            _process.BeginErrorReadLine();
            // LastError is cleared only after a successful launch.
            LastError = null;
        }
        catch (Exception ex) { LastError = ex.Message; DiagnosticsLog.Write("AppManager", $"Prozess-Start fehlgeschlagen: {ex.Message}"); }
    }

    /// <summary>
    /// A null line marks the end of a stream and is ignored. When the log exceeds 2,000,000 bytes
    /// it is deleted and starts again from empty. Write errors are swallowed so the output handlers
    /// never throw.
    /// </summary>
    private void AppendOutput(string? line)
    {
        if (line == null || _outputLog == null) return;
        try
        {
            if (File.Exists(_outputLog) && new FileInfo(_outputLog).Length > 2000000)
                File.Delete(_outputLog);
            // UTF8Encoding(false) writes no byte-order mark, so appends do not scatter BOMs
            // through the file.
            File.AppendAllText(_outputLog, line + Environment.NewLine, new UTF8Encoding(false));
        }
        catch { }
    }

    /// <summary>Heartbeat überwachen und ggf. neu starten (max 3× / 10 min).</summary>
    private void Watch()
    {
        if (_stopping) return;

        // Externen Prozessor erkennen.
        if (IsExternal)
        {
            // Externen Status überwachen — alle 5 s.
            var prevState = ExternalState;
            // Reclassifies on every tick, which also refreshes ExternalPid and ExternalBeat.
            ExternalState = ClassifyExternal();

            if (ExternalState != prevState)
            {
                DiagnosticsLog.Write("AppManager", $"Externer Prozessor Statuswechsel: {prevState} → {ExternalState}" + (ExternalBeat != null ? " (PID " + ExternalBeat.Describe() + ")" : string.Empty));
            }

            // A deliberately external processor is only observed: no launch and no stop.
            if (AppData.Options.ExternalProcessor)
            {
                return;
            }
            switch (ExternalState)
            {
                // The external processor is gone, so the UI takes over with its own child.
                // Resetting the orphan timestamp lets a later orphan get a fresh stop request.
                // States other than None and Orphan change nothing.
                case ExternalProcessorState.None:
                    IsExternal = false;
                    _orphanStopRequestedUtc = DateTime.MinValue;
                    StartProcess();
                    break;
                case ExternalProcessorState.Orphan:
                    StopOrphan();
                    break;
            }
            return;
        }

        if (_process is { HasExited: false })
        {
            // Hängt der laufende Prozessor (kein Heartbeat seit 5 min)? → beenden und neu starten.
            try
            {
                var beat = ProcessorService.LastHeartbeatUtc(AppData.Root);
                // MinValue means no heartbeat was read. The child's own age is also checked so
                // that a stale beat left by a previous processor does not kill a fresh child.
                // Example: a beat 400 s old with a child started 120 s ago causes no kill.
                if (beat != DateTime.MinValue
                    && (DateTime.UtcNow - beat).TotalSeconds > HeartbeatTimeoutSeconds
                    && (DateTime.UtcNow - _process.StartTime.ToUniversalTime()).TotalSeconds > HeartbeatTimeoutSeconds)
                {
                    ErrorLog.Write($"Prozessor antwortet seit {(int)(DateTime.UtcNow - beat).TotalSeconds} s nicht mehr — wird beendet und neu gestartet.");
                    // The next tick finds the child exited and takes the counted restart path
                    // below.
                    _process.Kill(entireProcessTree: true);
                }
            }
            catch { }
            return;
        }

        var now = DateTime.UtcNow;
        while (_restarts.Count > 0 && now - _restarts.Peek() > TimeSpan.FromMinutes(10)) _restarts.Dequeue();
        // Example: restarts at 0, 2 and 4 minutes block any restart at 6 minutes. At 10:05 the
        // first entry expires, the count drops to 2, and another restart is allowed.
        if (_restarts.Count >= 3)
        {
            // Den „Start fehlgeschlagen“-Eintrag nur einmal pro Auslöser loggen — sonst flutet
            // die Diagnose-Ansicht (alle 5 s ein Watch-Tick). Der Zustand ist sonst identisch.
            if (LastError != UIStrings.Get("Error.RestartFailedStatus"))
            {
                DiagnosticsLog.Write("AppManager", "Prozessor wurde mehrfach neu gestartet und läuft dennoch nicht — Abbruch.");
            }
            LastError = UIStrings.Get("Error.RestartFailedStatus");
            return;
        }
        if (_process != null)
        {
            string exitCode = "<unbekannt>";
            // ExitCode can throw, so a placeholder is kept for the log line.
            try { exitCode = _process.ExitCode.ToString(); } catch { }
            DiagnosticsLog.Write("AppManager", $"Prozessor PID {SafeId(_process)} nicht mehr am Leben (Exit {exitCode}) — Neustart geplant.");
        }
        // The restart is recorded before launching, so a launch that fails also counts toward the
        // limit.
        _restarts.Enqueue(now);
        StartProcess();
    }

    /// <summary>
    /// Signaldateien prüfen: Update-Shutdown einmalig melden, Hauptfenster-Anforderung zurücksetzen und melden.
    /// </summary>
    private void CheckSignals()
    {
        try
        {
            // Nur einmal auslösen; Interlocked verhindert Doppelfeuer.
            if (IPCData.ShutDownProcessesForUpdate && Interlocked.CompareExchange(ref _updateShutdownTriggered, 1, 0) == 0)
            {
                DiagnosticsLog.Write("AppManager", "Update signalisiert — UI bereitet Prozessbeendigung vor.");
                UpdateShutdownRequested?.Invoke();
            }

            // The flag is cleared before the event is raised, so each request is handled once.
            if (IPCData.ShowMainWindow)
            {
                IPCData.ShowMainWindow = false;
                ShowMainWindowRequested?.Invoke();
            }
        }
        catch (Exception ex)
        {
            ErrorLog.Write("Signal-Check fehlgeschlagen", ex);
        }
    }

    /// <summary>
    /// The heartbeat is read only when it is under 15 s old; otherwise ExternalPid becomes 0 and
    /// ExternalBeat null. Both properties are updated as a side effect and are used by logging and
    /// StopOrphan.
    /// </summary>
    private ExternalProcessorState ClassifyExternal()
    {
        var alive = ProcessorService.IsAlive(AppData.Root, TimeSpan.FromSeconds(15));
        var beat = alive ? ProcessorService.ReadHeartbeat(AppData.Root) : null;
        ExternalPid = beat?.Pid ?? 0;
        ExternalBeat = beat;
        return ExternalProcessorPolicy.Classify(beat, alive, Environment.ProcessId, ProcessDiagnostics.IsUiProcessAlive, ProcessDiagnostics.IsProcessorAlive, Environment.MachineName);
    }

    /// <summary>
    /// Reading Id can throw, so a placeholder keeps log lines from failing.
    /// </summary>
    private static string SafeId(Process p) { try { return p.Id.ToString(); } catch { return "<kein Id>"; } }

    // Orphan: Stop-Befehl an laufenden Prozessor senden und nach 20 s direkt beenden.
    private void StopOrphan()
    {
        // Works in stages across Watch ticks. The first call records the time and sends an IPC
        // stop. Calls within 20 s do nothing. After that the process is killed if it still runs.
        // Example: a stop sent at t=0, with ticks every 5 s, leads to a kill at t=25.
        try
        {
            if (_orphanStopRequestedUtc == DateTime.MinValue)
            {
                _orphanStopRequestedUtc = DateTime.UtcNow;
                ErrorLog.Write($"Orphan-Prozessor PID {ExternalPid} — Stop-Befehl gesendet.");
                DiagnosticsLog.Write("AppManager", $"Orphan-Prozessor PID {ExternalPid} erkannt — Stop-Befehl per IPC gesendet.");
                ProcessorService.RequestStop(AppData.Root);
                return;
            }

            if (DateTime.UtcNow - _orphanStopRequestedUtc <= TimeSpan.FromSeconds(20))
                return;

            // 20 s Grenze erreicht — direkter Kill (sofern noch da).
            if (ExternalPid > 0)
            {
                // Resetting the time first spaces further kill attempts at least 20 s apart.
                _orphanStopRequestedUtc = DateTime.UtcNow;
                // If the PID no longer exists this throws, and the catch below logs it and
                // restarts the 20 s wait.
                using var orphan = Process.GetProcessById(ExternalPid);
                // The name check keeps the kill from hitting an unrelated process that has reused
                // the PID.
                if (orphan is { HasExited: false } && orphan.ProcessName.StartsWith(ProcessorLaunch.ProcessorProcessName, StringComparison.OrdinalIgnoreCase))
                {
                    ErrorLog.Write($"Orphan-Prozessor PID {ExternalPid} nach 20 s noch aktiv — wird beendet.");
                    DiagnosticsLog.Write("AppManager", $"Orphan-Prozessor PID {ExternalPid} nach 20 s nicht beendet — direkter Kill.");
                    orphan.Kill(entireProcessTree: true);
                }
            }
        }
        catch (Exception ex)
        {
            ErrorLog.Write("Orphan-Stop fehlgeschlagen.", ex);
            _orphanStopRequestedUtc = DateTime.UtcNow;
        }
    }

    /// <summary>
    /// Sets _stopping before touching the timers, so a Watch tick already running returns early.
    /// Only the UI's own child is stopped: first through the IPC stop request, then killed after 8
    /// s. An external processor is left alone.
    /// </summary>
    public void Stop()
    {
        _stopping = true;
        _timer?.Stop();
        _signalTimer?.Stop();
        if (_process == null) return;
        try
        {
            if (!_process.HasExited)
            {
                // Erst geordnet beenden, dann erzwingen.
                ProcessorService.RequestStop(AppData.Root);
                if (!_process.WaitForExit(8000))
                {
                    DiagnosticsLog.Write("AppManager", $"Prozessor PID {SafeId(_process)} reagiert nicht — Kill.");
                    _process.Kill(entireProcessTree: true);
                }
            }
        }
        catch { }
    }

    /// <summary>
    /// Clearing IsExternal, the orphan timestamp and _process lets Start classify from scratch
    /// without hitting its early-return guard. _restarts is not cleared, so earlier restarts still
    /// count toward the limit.
    /// </summary>
    public void Restart()
    {
        Stop();
        IsExternal = false;
        _orphanStopRequestedUtc = DateTime.MinValue;
        _process = null;
        Start();
    }

    /// <summary>
    /// MinValue means no orphan stop request is pending.
    /// </summary>
    private DateTime _orphanStopRequestedUtc = DateTime.MinValue;
}
