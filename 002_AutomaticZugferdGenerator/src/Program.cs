using System;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Runtime.InteropServices;
using Avalonia;
using AutomaticZugferdGenerator.Services;
using MelroLia;
using PrisaRel;

namespace AutomaticZugferdGenerator;

/// <summary>
/// Entry point. The order is: smoke test, then version/help, then service worker, then session 0
/// refusal, then argument parsing, then sandbox and single-instance setup, then the GUI.
/// </summary>
public static class Program
{
    /// <summary>
    /// Profile root from "--root". In screenshot mode it is replaced by the sandbox path.
    /// </summary>
    public static string? RootOverride { get; private set; }
    // automatic screenshots: render a named screen to PNG at the given scale.
    public static string? ScreenshotPath { get; private set; }
    public static double ScreenshotScale { get; private set; } = 1.0;

    // Render the editor with the named invoice package's files and write a PNG.
    public static string? EditorScreenshotPath { get; private set; }

    public static string? EditorScreenshotField { get; private set; }

    public static string? EditorFolder { get; private set; }

    // Render the Settings screen to PNG.
    public static string? SettingsScreenshotPath { get; private set; }

    // Render the Options screen to PNG.
    public static string? OptionsScreenshotPath { get; private set; }

    // Render the Drafts screen to PNG.
    public static string? DraftsScreenshotPath { get; private set; }

    // Render the Send Mail screen to PNG.
    public static string? SendScreenshotPath { get; private set; }

    // Render the About window to PNG.
    public static string? AboutScreenshotPath { get; private set; }

    // Render the Version/Update window to PNG.
    public static string? VersionsScreenshotPath { get; private set; }

    // Render the Invoice Review window to PNG.
    public static string? ReviewScreenshotPath { get; private set; }

    // Render the Registration (serial number) window to PNG.
    public static string? RegistrationScreenshotPath { get; private set; }

    // Render the Support screen to PNG.
    public static string? SupportScreenshotPath { get; private set; }

    // Render the rejection-help window to PNG.
    public static string? RejectionHelpScreenshotPath { get; private set; }

    // Render the Export/Import Settings window to PNG.
    public static string? ProfilePackageScreenshotPath { get; private set; }

    // Start page of the Options screenshot wizard (--options <path> <page>).
    public static int OptionsScreenshotPage { get; private set; }

    // Which Settings tab to show in the screenshot (--settings <path> <page>).
    public static int SettingsScreenshotPage { get; private set; }

    // Extra wait before a screenshot is taken (--delay <ms>).
    public static int ScreenshotDelayMs { get; private set; }

    // Scroll element name to bring into view before screenshotting
    // (--scroll-to <Name>).
    public static string? ScreenshotScrollTo { get; private set; }

    // Mail exchange sub-page in Global Settings before screenshot.
    public static bool ScreenshotMailExchange { get; private set; }

    /// <summary>
    /// "--editor-field", "--scale", "--delay", "--scroll-to", "--mail-exchange" and "--log-tab" do
    /// not enable screenshot mode on their own.
    /// </summary>
    public static bool IsScreenshotMode =>
        ScreenshotPath != null || EditorScreenshotPath != null ||
        SettingsScreenshotPath != null || OptionsScreenshotPath != null || DraftsScreenshotPath != null ||
        SendScreenshotPath != null || AboutScreenshotPath != null ||
        VersionsScreenshotPath != null || ReviewScreenshotPath != null ||
        RegistrationScreenshotPath != null || SupportScreenshotPath != null ||
        RejectionHelpScreenshotPath != null || ProfilePackageScreenshotPath != null;

    /// <summary>
    /// Set by every screenshot flag and by "--nocache".
    /// </summary>
    public static bool NoProcessor { get; private set; }
    // Initial log tab for screenshot mode (--log-tab <index>).
    public static int? ScreenshotLogTab { get; private set; }

    [DllImport("kernel32.dll", SetLastError = true)] private static extern bool AttachConsole(int dwProcessId);
    [DllImport("kernel32.dll", SetLastError = true)] private static extern bool FreeConsole();
    private const int ATTACH_PARENT_PROCESS = -1;
    /// <summary>
    /// A distinct exit code so a caller can tell a session 0 refusal from a normal exit (0).
    /// </summary>
    private const int ExitCodeSession0 = 3;

    /// <summary>
    /// Avalonia on Windows needs an STA UI thread for COM-based features such as the clipboard and
    /// drag-and-drop.
    /// </summary>
    [STAThread]
    public static int Main(string[] args)
    {
        // --serialization-smoke-test: no GUI; runs the serialization smoke test
        // and returns its exit code.
        if (args.Any(a => a.Equals("--serialization-smoke-test", StringComparison.OrdinalIgnoreCase)))
        {
            AttachConsoleSafe();
            try { return PrisaRel.SerializationSmokeTest.RunAll(Console.WriteLine); }
            finally { FreeConsoleSafe(); }
        }

        // --version / --help before anything else (GUI suppressed)
        if (args.Any(a => a is "--version" or "-v" or "--help" or "-h"))
        {
            AttachConsoleSafe();
            try
            {
                Console.WriteLine();
                Console.WriteLine(AppInfo.AppNamePlusVersion);
                Console.WriteLine("Copyright \u00A9 2025-2026 Example Vendor");
                Console.WriteLine("https://www.example-vendor.example");
                Console.WriteLine("https://www.example-vendor.example/produkte/automatic-zugferd-generator");
                Console.WriteLine();
            }
            finally { FreeConsoleSafe(); }
            return 0;
        }

        // Headless processing worker started by the Service.
        if (PrisaRel.ServiceSetupHelper.IsWorkerInvocation(args))
            return PrisaRel.ServiceSetupHelper.RunWorker(args, Services.AppManager.GetProcessorExePath() ?? string.Empty);

        // Refuse to run in session 0 (no logged-in user).
        if (IsRunningInSession0())
        {
            PrisaRel.ErrorLog.Write("Automatic ZUGFeRD Generator kann aus Session 0 nicht gestartet werden.");
            return ExitCodeSession0;
        }
        // Flags are matched case-insensitively, but their values are taken as given. Unknown
        // arguments are ignored. A flag whose value is missing or fails to parse matches no case
        // and is skipped. Its unconsumed value is then read as the next flag.
        for (var i = 0; i < args.Length; i++)
        {
            var a = args[i].ToLowerInvariant();
            switch (a)
            {
                case "--root" when i + 1 < args.Length: RootOverride = args[++i]; break;
                case "--screenshot" when i + 1 < args.Length:
                    ScreenshotPath = args[++i];
                    NoProcessor = true;
                    break;
                case "--drafts" when i + 1 < args.Length:
                    DraftsScreenshotPath = args[++i];
                    NoProcessor = true;
                    break;
                case "--send" when i + 1 < args.Length:
                    SendScreenshotPath = args[++i];
                    NoProcessor = true;
                    break;
                case "--about" when i + 1 < args.Length:
                    AboutScreenshotPath = args[++i];
                    NoProcessor = true;
                    break;
                case "--versions" when i + 1 < args.Length:
                    VersionsScreenshotPath = args[++i];
                    NoProcessor = true;
                    break;
                case "--review" when i + 1 < args.Length:
                    ReviewScreenshotPath = args[++i];
                    NoProcessor = true;
                    break;
                case "--registration" when i + 1 < args.Length:
                    RegistrationScreenshotPath = args[++i];
                    NoProcessor = true;
                    break;
                case "--support" when i + 1 < args.Length:
                    SupportScreenshotPath = args[++i];
                    NoProcessor = true;
                    break;
                case "--rejection-help" when i + 1 < args.Length:
                    RejectionHelpScreenshotPath = args[++i];
                    NoProcessor = true;
                    break;
                case "--profile-package" when i + 1 < args.Length:
                    ProfilePackageScreenshotPath = args[++i];
                    NoProcessor = true;
                    break;
                // Only positive numbers are accepted, parsed with the invariant culture, so "1.5"
                // works under any locale. Zero, negatives or junk leave the scale at 1.0.
                case "--scale" when i + 1 < args.Length && double.TryParse(args[i + 1], System.Globalization.NumberStyles.Float, System.Globalization.CultureInfo.InvariantCulture, out var s) && s > 0:
                    ScreenshotScale = s;
                    i++;
                    break;
                case "--settings" when i + 1 < args.Length:
                    SettingsScreenshotPath = args[++i];
                    NoProcessor = true;
                    // The page number is optional and consumed only if it parses as an int. For
                    // example, "--settings a.png 2" gives page 2, while "--settings a.png --delay
                    // 500" leaves the page at 0.
                    if (i + 1 < args.Length && int.TryParse(args[i + 1], out var sp))
                    {
                        SettingsScreenshotPage = sp;
                        i++;
                    }
                    break;
                case "--options" when i + 1 < args.Length:
                    OptionsScreenshotPath = args[++i];
                    NoProcessor = true;
                    if (i + 1 < args.Length && int.TryParse(args[i + 1], out var o))
                    {
                        OptionsScreenshotPage = o;
                        i++;
                    }
                    break;
                // Needs two values, the PNG path and then the folder, so the guard checks i + 2.
                case "--editor" when i + 2 < args.Length:
                    EditorScreenshotPath = args[++i];
                    EditorFolder = args[++i];
                    NoProcessor = true;
                    break;
                case "--editor-field" when i + 1 < args.Length:
                    EditorScreenshotField = args[++i];
                    break;
                case "--delay" when i + 1 < args.Length && int.TryParse(args[i + 1], out var d):
                    ScreenshotDelayMs = d;
                    i++;
                    break;
                case "--scroll-to" when i + 1 < args.Length:
                    ScreenshotScrollTo = args[++i];
                    break;
                case "--mail-exchange":
                    ScreenshotMailExchange = true;
                    break;
                case "--log-tab" when i + 1 < args.Length && int.TryParse(args[i + 1], out var lt):
                    ScreenshotLogTab = lt;
                    i++;
                    break;
                // Disables the processor without entering screenshot mode.
                case "--nocache":
                    NoProcessor = true;
                    break;
            }
        }
        // Screenshots always run against a sandboxed profile so the
        // real user's settings are never touched.
        if (IsScreenshotMode)
            RootOverride = ScreenshotSandbox.Create(string.IsNullOrWhiteSpace(RootOverride) ? ProfileStore.DefaultRoot : RootOverride);

        // Single instance for the GUI only; screenshot runs don't take the mutex.
        GuiSingleInstance? guard = null;
        // Screenshot runs skip the mutex so they can run while a normal GUI instance is open. Only
        // AlreadyRunning stops startup; any other outcome continues, possibly with a null guard.
        if (!IsScreenshotMode && GuiSingleInstance.TryAcquire("AutomaticZugferdGenerator", out guard) == GuiSingleInstance.Outcome.AlreadyRunning)
        {
            // Another instance is running - ask it to bring itself to the front.
            try { PrisaRel.IPCData.ShowMainWindow = true; } catch { }
            return 0;
        }

        try
        {
            BuildAvaloniaApp().StartWithClassicDesktopLifetime(args);
            return 0;
        }
        finally
        {
            guard?.Dispose();
            if (IsScreenshotMode) ScreenshotSandbox.Remove();
        }
    }

    public static AppBuilder BuildAvaloniaApp() =>
        AppBuilder.Configure<App>()
            .UsePlatformDetect()
            .WithInterFont()
            .LogToTrace();

    /// <summary>True when the process is running in session 0 (no logged-in user).</summary>
    private static bool IsRunningInSession0()
    {
        // If the session cannot be determined, the app is allowed to start.
        try
        {
            using var process = Process.GetCurrentProcess();
            return process.SessionId == 0;
        }
        catch { return false; }
    }

    /// <summary>
    /// A WinExe app has no console. Attach to the parent's so --version / --help
    /// still print there (parent = PowerShell or cmd).
    /// </summary>
    private static void AttachConsoleSafe()
    {
        try
        {
            // This fails when the parent has no console, for example when started from Explorer.
            // The text is then written nowhere.
            if (AttachConsole(ATTACH_PARENT_PROCESS))
            {
                // Rebind the standard output to the attached console.
                Console.SetOut(new StreamWriter(Console.OpenStandardOutput()) { AutoFlush = true });
                Console.WriteLine();
            }
        }
        catch { }
    }

    /// <summary>
    /// Detaches from the parent's console. Errors are ignored so exit codes are unaffected.
    /// </summary>
    private static void FreeConsoleSafe()
    {
        try { FreeConsole(); } catch { }
    }
}
