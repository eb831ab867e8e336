/*
 * Keeps the per-process profile state (root folder, options, profile store, processing log) and
 * derives product links and display paths from it. It also starts outside processes for restarts,
 * URLs and folders. Initialize must run first: it fixes Root, loads the state objects from it, and
 * points the error log, license folder and shared runtime data at that same folder. A restart
 * hands Program.RootOverride on as --root, so the new process uses the same profile.
 */
using System;
using System.Diagnostics;
using AutomaticZugferdGenerator.Services;
using System.IO;
using PrisaRel;
using InvoiceCore;

namespace AutomaticZugferdGenerator.Services;

public static class AppData
{
    public const string AppName = "Automatic ZUGFeRD Generator";

    // Product page.
    private const string DeBase = "https://www.example-vendor.example/produkte/automatic-zugferd-generator";
    private const string EnBase = "https://www.example-vendor.example/products/automatic-zugferd-generator";

    /// <summary>
    /// Starts at the default root and changes only when Initialize gets a non-blank root, which is
    /// then made absolute.
    /// </summary>
    public static string Root { get; private set; } = ProfileStore.DefaultRoot;
    public static AppOptions Options { get; private set; } = new();
    /// <summary>
    /// Stays null until Initialize runs, as does Log.
    /// </summary>
    public static ProfileStore Store { get; private set; } = null!;
    public static ProcessingLog Log { get; private set; } = null!;

    public static string Version => PrisaRel.AppInfo.Version;
    public static string AppNamePlusVersion => PrisaRel.AppInfo.AppNamePlusVersion;
    public static string ProductName => AppName;

    /// <summary>
    /// An empty Language option falls back to the system language, and only an exact "de" counts as
    /// German.
    /// </summary>
    public static bool IsGerman =>
        (string.IsNullOrEmpty(Options.Language) ? AppOptions.GetSystemLanguage() : Options.Language) == "de";

    // One product site for all languages.
    public static bool GermanProductSite => IsGerman || true;

    public static string ProductUrl =>
        GermanProductSite ? DeBase : EnBase;

    public static string HelpUrl =>
        GermanProductSite ? $"{DeBase}/hilfe/" : $"{EnBase}/help/";

    public static string GuidesUrl =>
        GermanProductSite ? $"{DeBase}/{Uri.EscapeDataString("Anleitungen")}/" : $"{EnBase}/guides/";

    /// <summary>
    /// The escaped word is plain ASCII, so on the German site this gives DeBase +
    /// "/Herunterladen/".
    /// </summary>
    public static string DownloadUrl =>
        (GermanProductSite ? $"{DeBase}/{Uri.EscapeDataString("Herunterladen")}" : $"{EnBase}/download") + "/";

    public static string SupportUrl =>
        IsGerman
            ? "mailto:support@example-vendor.example"
            : "mailto:support@example-vendor.example";

    public static string OtherProductsUrl =>
        IsGerman ? "https://www.example-vendor.example/produkte/" : "https://www.example-vendor.example/products/";

    public static string OrderUrl => LicenseDisplay.GetOrderUrl(GermanProductSite);

    // Runtime data lives in the Work subfolder of the profile root.
    public static string WorkRoot => Path.Combine(Root, "Work");

    // Root shown in screenshot mode instead of the real profile path.
    public static readonly string ScreenshotDisplayRoot = Path.Combine("Screenshot",
        @"Vorführungsdaten\Status-Versand\Aussteller");

    /// <summary>
    /// In screenshot mode a fixed relative path is shown instead of the sandbox folder.
    /// </summary>
    public static string DisplayRoot =>
        Program.IsScreenshotMode ? ScreenshotDisplayRoot : Root;

    public static string LicenseFolder => Root;

    // Null for the default profile root; otherwise the root the Service should use.
    public static string? RootOverrideForService =>
        string.Equals(Path.GetFullPath(Root).TrimEnd('\\'), Path.GetFullPath(ProfileStore.DefaultRoot).TrimEnd('\\'),
            StringComparison.OrdinalIgnoreCase)
            ? null
            : Root;

    /// <summary>
    /// Root must be settled before the lines below, because each of them reads it. Loading options
    /// or the store earlier would target the default root.
    /// </summary>
    public static void Initialize(string? root)
    {
        if (!string.IsNullOrWhiteSpace(root))
            Root = Path.GetFullPath(root);

        // Creates the folder before anything is loaded or written, and does nothing if it already
        // exists.
        Directory.CreateDirectory(Root);
        Options = AppOptions.Load(Root);
        Store = new ProfileStore(Root);
        Log = new ProcessingLog(Root);
        ErrorLog.Root = Root;
        PrisaRel.AZGLManager.LicenseFolder = Root;

        // Keep shared runtime state per profile.
        MelroLiaGate.IsolateAppData(Path.Combine(Root, "Runtime"));
    }

    public static void SaveOptions() => Options.Save(Root);

    /// <summary>Starts this program again (restart after a language change) and does not wait for it.</summary>
    public static void ExecutableStartAndForget(bool ignoreParentProcesses)
    {
        // If the executable path is unknown, no restart happens and nothing is reported.
        var exe = Environment.ProcessPath;
        if (exe == null) return;
        var psi = new ProcessStartInfo(exe) { UseShellExecute = false };
        // started by "dotnet app.dll": hand on the assembly
        if (Path.GetFileNameWithoutExtension(exe) == "dotnet" && typeof(AppData).Assembly.Location is { Length: > 0 } dll)
            psi.ArgumentList.Add(dll);
        // Without --root the new process would open the default profile instead of this one.
        if (Program.RootOverride != null)
        {
            psi.ArgumentList.Add("--root");
            psi.ArgumentList.Add(Program.RootOverride);
        }
        // A failed start is logged rather than thrown, so the caller carries on.
        try { Process.Start(psi); } catch (Exception ex) { ErrorLog.Write("Restart", ex); }
    }

    public static void OpenUrl(string url)
    {
        // Shell execution lets the OS choose the handler for http or mailto links. Any failure is
        // ignored.
        try { Process.Start(new ProcessStartInfo(url) { UseShellExecute = true }); } catch { }
    }

    public static void OpenPath(string path)
    {
        try { Process.Start(new ProcessStartInfo(path) { UseShellExecute = true }); } catch { }
    }

    /// <summary>Opens the folder with the file preselected (Windows Explorer).</summary>
    public static void ShowInExplorer(string path)
    {
        try
        {
            // Files are opened with /select so Explorer highlights them, and the quotes keep paths
            // with spaces whole. A path that is neither a file nor a folder does nothing.
            if (File.Exists(path))
                Process.Start("explorer.exe", "/select,\"" + path + "\"");
            else if (Directory.Exists(path))
                Process.Start("explorer.exe", "\"" + path + "\"");
        }
        catch { }
    }
}
