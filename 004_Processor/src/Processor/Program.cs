/*
 * Parses command-line switches, applies one culture to the process, and then does one of three
 * things: runs a self-test, does a single processing pass, or hosts a repeating loop over a
 * ProcessorService rooted at a profile folder. The profile store's root is handed to the error
 * log, the state isolation, the license folder and the version history before any processing
 * starts. Service messages and processing-log entries both flow through one diag delegate. That
 * delegate writes to the console and, in service mode, also to a size-capped service log. The
 * hosted service wraps the loop and stops the host when the loop returns without being cancelled.
 */
using System;
using System.IO;
using System.Linq;
using System.Threading;
using PrisaRel;
using Decryption.Version4;
using Microsoft.Extensions.DependencyInjection;
using Microsoft.Extensions.Hosting;

public static class StartupRunner
{
    /// <summary>AZGProcessor läuft als Windows-Dienst oder als Konsole.</summary>
    public static int Main(string[] args)
    {
        // Set before any output so that non-ASCII text in the German messages is encoded the same
        // way throughout.
        Console.OutputEncoding = System.Text.Encoding.UTF8;
        // Setting both the thread defaults and the current thread's values makes date and number
        // formatting match on this thread and on threads without a culture of their own.
        var culture = System.Globalization.CultureInfo.GetCultureInfo(AppIdentity.OemCulture);
        System.Globalization.CultureInfo.DefaultThreadCurrentCulture = culture;
        System.Globalization.CultureInfo.DefaultThreadCurrentUICulture = culture;
        System.Globalization.CultureInfo.CurrentCulture = culture;
        System.Globalization.CultureInfo.CurrentUICulture = culture;
        int interval = 0;
        bool once = false;
        string profileArg = null;
        int parent = 0;
        string serviceLogPath = null;
        bool asService = false;
        bool core = false;
        // Switches are matched case-insensitively and unknown arguments are ignored. Options that
        // take a value consume the next argument only if one exists, so a trailing "-profile"
        // leaves profileArg null.
        for (int i = 0; i < args.Length; i++)
        {
            switch (args[i].ToLowerInvariant())
            {
                case "-once":
                    once = true;
                    break;
                case "-servicelog":
                    asService = true;
                    break;
                case "-core":
                    core = true;
                    break;
                case "-profile":
                    if (i + 1 < args.Length) profileArg = args[++i];
                    break;
                case "-servicelogpath":
                    if (i + 1 < args.Length) serviceLogPath = args[++i];
                    break;
                case "-verifypdfa":
                    // Returns at once and passes every remaining argument along, so switches
                    // written after -verifypdfa are not parsed as switches.
                    return SerializationSmokeTest.VerifyPdfA(args.Skip(i + 1).ToList(), Console.WriteLine);
                case "-interval":
                    // The value is taken only when it parses and is positive; otherwise it is not
                    // consumed and is read as a switch itself. For example, "-interval 0 -once"
                    // leaves interval at 0 and still sets once.
                    if (i + 1 < args.Length && int.TryParse(args[i + 1], out int iv) && iv > 0)
                    {
                        interval = iv;
                        i++;
                    }
                    break;
                case "-parent":
                    // Any parseable integer is accepted; only values above zero appear as a PID in
                    // the diagnostics line.
                    if (i + 1 < args.Length && int.TryParse(args[i + 1], out int pv)) { parent = pv; i++; }
                    break;
                case "--help":
                case "-?":
                case "/?":
                    Console.WriteLine(AppInfo.AppNamePlusVersion + " - file processing/conversion service (runs a signed profile's task list on a schedule)");
                    return 0;
            }
        }

        // Selbstprüfung: Serialisierungslogik (Optionen, Aufgaben-Dateiendungen, Profil-Store). Keine Freischaltung nötig.

        if (core)
        {
            // Checked before the profile store is built, so the self-test needs neither a profile
            // nor a license, and any -once or -profile is ignored.
            return SerializationSmokeTest.RunAll(Console.WriteLine);
        }

        try
        {
            var store = new ProfileStore(profileArg);
            ErrorLog.Root = store.Root;
            InvoiceCore.MelroLiaGate.IsolateAppData(System.IO.Path.Combine(store.Root, ".axp-state"));
            PrisaRel.AZGLManager.LicenseFolder = store.Root;

            VersionHistory.Record(store.Root, AppInfo.Version);

            // Dienst-Diagnose + Prozess-/Rechteinfo (Datei <profil>\service.log + Diagnostics.log)
            bool isService = asService || Microsoft.Extensions.Hosting.WindowsServices.WindowsServiceHelpers.IsWindowsService();
            // An explicit -servicelogpath wins; otherwise the log lives under the profile's state
            // folder. Outside service mode serviceLog is null and diag writes to the console only.
            // -servicelog forces service mode even when the process is not hosted by the service
            // manager.
            string serviceLog = isService ? serviceLogPath ?? System.IO.Path.Combine(store.Root, ".axp-state", "Logs", "service.log") : null;
            Action<string> diag = line =>
            {
                Console.WriteLine(line);
                if (serviceLog != null) { AppendLogLine(serviceLog, line); }
            };
            diag(AppInfo.AppNamePlusVersion + " gestartet - IsService=" + isService + " - Root=" + store.Root + " - Benutzer=" + Environment.UserDomainName + "\\" + Environment.UserName);
            if (!once)
            {
                DiagnosticsLog.Write(store.Root, "Processor", ProcessDiagnostics.DescribeCurrent() + " - IsService=" + (isService ? "ja" : "nein") + " - Parent-PID=" + (parent > 0 ? parent.ToString() : "keine") + " - BaseDir=" + AppContext.BaseDirectory);
            }
            // This is only reported; startup continues without a profile.
            if (isService && profileArg == null)
            {
                // Als Dienst ist -profile Pflicht (es gibt kein Kiosk, das das Profil setzen könnte): ohne Profil würde der
                // Dienst sonst ohne Log still am ProgramData-Verzeichnis weiterlaufen.
                diag("Dienstbetrieb ohne Profil (-profile <Ordner>), Voraussetzung - es läuft kein Task.");
            }

            // Verwaiste Dateien von per Taskmanager (oder bei Bugs, o.ä.) beendeten Transferprozessen zurücksetzen
            PrisaRel.IPCData.ResetShutDownProcessesForUpdateAtStartup();

            PdfEngine.Initialize();

            // A positive -interval overrides the stored option, and the option is clamped to at
            // least one second, so a stored 0 or -5 becomes 1.
            if (interval <= 0) interval = Math.Max(1, PrisaRel.AppOptions.Load(store.Root).CheckIntervalSeconds);

            var runLog = new ProcessingLog(store.Root);
            var service = new ProcessorService(store, runLog, System.IO.Path.Combine(store.Root, "Work")) { IsService = isService, ParentProcessId = parent };
            service.Message += line =>
            {
                diag(DateTime.Now.ToString("dd.MM.yyyy HH:mm:ss") + " " + line);
            };
            runLog.EntryAdded += entry => diag(entry.ToString());
            // A new manager reads the license files on every call, so changes on disk are picked
            // up. A read failure is logged and the validity check still runs.
            service.LicenseCheck = () =>
            {
                var lm = new AZGLManager();
                try { lm.ReadLicenseFiles(store.Root, false); } catch (Exception ex) { PrisaRel.ErrorLog.Write("Program.License", ex); }
                return lm.IsValidOrInDemoPeriod(DateTime.Now);
            };

            if (once)
            {
                // Ein Einzellauf unterliegt derselben Lizenzprüfung wie die Laufschleife.
                if (!service.LicenseCheck())
                {
                    diag("Keine gültige Lizenz - es wird nichts verarbeitet.");
                    // Exit codes: 2 means no valid license, 1 means an exception, 0 means success.
                    return 2;
                }
                int n = service.RunOnce();
                Console.WriteLine(n + " Datei(en) bearbeitet.");
                return 0;
            }

            // Als Konsole: STRG+C stoppt sauber. Als Dienst: vom SCM (Service Control Manager)
            ProcessorHostedService.CreateHost(args, service, TimeSpan.FromSeconds(interval)).Run();
            diag("AZGProcessor Dienst regulär beendet.");
            DiagnosticsLog.Write(store.Root, "Processor", "Prozess regulär beendet.");
            return 0;
        }
        catch (Exception ex)
        {
            Console.Error.WriteLine("Fehler: " + ex);
            PrisaRel.ErrorLog.Write("Program", ex);
            return 1;
        }
    }

    /// <summary>
    /// Deletes the file once it exceeds 2,000,000 bytes, so the log starts over instead of growing
    /// without limit. It writes UTF-8 without a BOM and ignores any exception so that a logging
    /// failure does not end the run.
    /// </summary>
    private static void AppendLogLine(string path, string text)
    {
        try
        {
            Directory.CreateDirectory(Path.GetDirectoryName(path));
            if (File.Exists(path) && new FileInfo(path).Length > 2_000_000) File.Delete(path);
            File.AppendAllText(path, DateTime.Now.ToString("dd.MM.yyyy HH:mm:ss") + " " + text + Environment.NewLine, new System.Text.UTF8Encoding(false));
        }
        catch { }
    }
}

/// <summary>Dauer-Task als Windows-Dienst; beendet die Anwendung, wenn die Verarbeitungsschleife von selbst endet.</summary>
public sealed class ProcessorHostedService(ProcessorService service, TimeSpan interval, IHostApplicationLifetime lifetime) : Microsoft.Extensions.Hosting.BackgroundService
{
    /// <summary>
    /// When the process is not running under the service manager, UseWindowsService leaves console
    /// hosting in place. The service and interval are captured, while the lifetime comes from the
    /// container.
    /// </summary>
    public static IHost CreateHost(string[] args, ProcessorService service, TimeSpan interval) => Host.CreateDefaultBuilder(args)
        .UseWindowsService(o => o.ServiceName = AppIdentity.ProcessorScheduledTaskName)
        .ConfigureServices(s => s.AddHostedService(sp => new ProcessorHostedService(service, interval, sp.GetRequiredService<IHostApplicationLifetime>()))).Build();

    /// <summary>
    /// If the loop ends on its own with the token still uncancelled, StopApplication makes Run
    /// return so Main can log a regular end; on cancellation the host is already shutting down.
    /// </summary>
    protected override async System.Threading.Tasks.Task ExecuteAsync(CancellationToken ct)
    {
        await service.RunLoopAsync(interval, ct).ConfigureAwait(false);
        if (!ct.IsCancellationRequested)
        {
            lifetime.StopApplication();
        }
    }
}
