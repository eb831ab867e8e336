/*
 * Resolves where the application keeps its data, temporary files and registry settings, and finds,
 * counts or ends other copies of the same program. Setting the app-data override environment
 * variable moves the data directory and swaps both registry key names for ones derived from the
 * override value, so separate instances keep separate settings. The temp directory is recreated on
 * every lookup and cleaned by CleanUpTempDirectory. The process helpers match candidates by name,
 * session and main-module directory through IsSameApp and dispose every Process they obtain.
 */
using System.Diagnostics;
using Microsoft.Win32;
using System.Runtime.InteropServices;
using System.Security.Cryptography;
using System.Security.Principal;
using System.Text;
namespace MelroLia;
public static class AppData
{
    #region Internal NonReadonly Attributes
    /// <summary>
    /// Captured when AppData is first initialised, so it keeps the culture in effect before any
    /// later change to CurrentCulture; OriginalCulture reads and writes this same value.
    /// </summary>
    public static System.Globalization.CultureInfo OriginalCultureInfo { get; set; } = System.Globalization.CultureInfo.CurrentCulture;
    public static System.Globalization.CultureInfo OriginalCulture { get => OriginalCultureInfo; set => OriginalCultureInfo = value; }
    public const string cAppName = "Automatic X-Invoice Processor";
    public const int cVersion = 2;
    /// <summary>
    /// Gives "Automatic X-Invoice Processor2", used as the folder name under roaming and local
    /// application data and as the name prefix for temp cleanup.
    /// </summary>
    private static readonly string appNamePlusVersion = $"{cAppName}{cVersion}";
    // the build's value is hidden behind an obfuscator id ("{1760336720}", not a Guid) and is not decoded: placeholder
    public static readonly Guid ApplicationGuid = Guid.Empty;
    public static string AppNamePlusVersion => appNamePlusVersion;
    /// <summary>
    /// Static initialisers run in textual order, so this must stay above SystemRegistryKeyName,
    /// whose override branch reads it.
    /// </summary>
    public static readonly string RegistryKeyName = ComputeRegistryKeyName();
    public static readonly string SystemRegistryKeyName = GetSystemRegistryKeyName();
    public const string AppDataOverrideEnvVar    = "AXP2_APPDATA_OVERRIDE";
    public const string cAppDataDirOverrideEnvVar = AppDataOverrideEnvVar;
    public const string StandardFileFormatDate = "yyyy-MM-dd HH:mm";
    public static readonly string cPath_Profiles = "Profiles" + Path.DirectorySeparatorChar;
    public const string TokenCacheOverrideEnvVar = "AXP2_TOKENCACHE_OVERRIDE";

    /// <summary>
    /// Without an override this is the machine-wide HKEY_LOCAL_MACHINE key; with one it becomes the
    /// instance's per-user key plus "System\", so isolated instances never share the machine key.
    /// </summary>
    private static string GetSystemRegistryKeyName()
        => string.IsNullOrEmpty(Environment.GetEnvironmentVariable(AppDataOverrideEnvVar)) ? $@"HKEY_LOCAL_MACHINE\Software\AlreZa\Automatic X-Invoice Processor\{cVersion}" : RegistryKeyName + @"System\";

    /// <summary>
    /// The override value is trimmed, loses a trailing separator and is lower-cased before hashing,
    /// so "C:\Data\" and "c:\data" yield the same key.
    /// </summary>
    private static string ComputeRegistryKeyName()
    {
        string? overrideDir = Environment.GetEnvironmentVariable(AppDataOverrideEnvVar);
        if (string.IsNullOrEmpty(overrideDir))
            return $@"HKEY_CURRENT_USER\Software\AlreZa\{cAppName}\{cVersion}";

        // 8 hex characters derived from a SHA256 of the normalised override value.
        byte[] bytes = SHA256.HashData(Encoding.UTF8.GetBytes(Path.TrimEndingDirectorySeparator(overrideDir.Trim()).ToLowerInvariant()));
        // ToHexString over the first 4 hash bytes yields 8 uppercase hex characters, appended
        // after "_" to the default per-user key path.
        return $@"HKEY_CURRENT_USER\Software\AlreZa\{cAppName}\{cVersion}_" + Convert.ToHexString(bytes, 0, 4);
    }
    #endregion
    #region GetDirectory
    /// <summary>
    /// An override is returned exactly as given, without normalising it; neither branch creates the
    /// directory.
    /// </summary>
    public static string GetAppDataDirectory()
    {
        string? overrideDir = Environment.GetEnvironmentVariable(AppDataOverrideEnvVar);
        if (!string.IsNullOrEmpty(overrideDir))
            return overrideDir;
        return Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.ApplicationData), AppNamePlusVersion);
    }

    public static string GetAppDataPath(string fileName)
        => Path.Combine(GetAppDataDirectory(), fileName);

    /// <summary>
    /// A path counts as network when it starts with "\\" or when the drive resolver maps it to such
    /// a UNC path; a null result or any resolver exception gives false.
    /// </summary>
    public static bool IsNetworkPath(string path)
    {
        if (string.IsNullOrEmpty(path)) return false;
        if (path.StartsWith(@"\\", StringComparison.Ordinal)) return true;
        try
        {
            string resolved = DriveMappingResolver.Instance.Resolve(path);
            return resolved != null && resolved.StartsWith(@"\\", StringComparison.Ordinal);
        }
        catch { return false; }
    }

    public const string cDraftsFolderName = "Drafts";

    public const string cDraftSentNotificationsFolderName = "DraftSentNotifications";
    public const string cErrorReportTempFolderPrefix = "Fehlerbericht-";
    public static string GetDraftsDirectory()
        => Path.Combine(GetAppDataDirectory(), cDraftsFolderName);
    public static string GetDraftSentNotificationsDirectory()
        => Path.Combine(GetAppDataDirectory(), cDraftSentNotificationsFolderName);
    /// <summary>
    /// Uses its own environment variable and local, not roaming, application data, so the app-data
    /// override does not move the token cache.
    /// </summary>
    public static string GetTokenCacheDirectory()
    {
        string? overrideDir = Environment.GetEnvironmentVariable(TokenCacheOverrideEnvVar);
        if (!string.IsNullOrEmpty(overrideDir))
            return overrideDir;
        return Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData), AppNamePlusVersion);
    }

    private static string ComputeTempDirectory()
    {
        return Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData), "Temp", "XIT5");
    }

    /// <summary>
    /// Together these throttle error logging: a directory-creation failure is logged once, and the
    /// flag resets only once more than a minute has passed since the last reset.
    /// </summary>
    private static DateTime LastCreateDirCheck = DateTime.MinValue;
    private static bool ErrorLogCreateDirItemSent = false;
    public static string GetTempDirectory()
    {
        string pathName = ComputeTempDirectory();

        // MinValue makes the first call reset; e.g. a reset at 10:00:00 means failures until about
        // 10:01:00 log nothing further.
        if ((DateTime.Now - LastCreateDirCheck).TotalMinutes > 1)
        {
            LastCreateDirCheck = DateTime.Now;
            ErrorLogCreateDirItemSent = false;
        }
        try
        {
            // Runs on every call and does nothing when the folder exists; on failure the path is
            // still returned, so callers may get a missing directory.
            Directory.CreateDirectory(pathName);
        }
        catch (Exception exc)
        {
            if (!ErrorLogCreateDirItemSent)
            {
                ErrorLog.Instance.Add(new ErrorLogItem(exc, string.Empty));
                ErrorLogCreateDirItemSent = true;
            }
        }
        return pathName;
    }
    /// <summary>
    /// An exception ends the first try early, but the stale error-report cleanup in the second try
    /// still runs.
    /// </summary>
    public static void CleanUpTempDirectory()
    {
        try
        {
            //Altlasten bereinigen
            string[] CreatedFiles = Directory.GetFiles(GetTempDirectory(), AppNamePlusVersion + "*");
            // Deletes only top-level files and folders whose names start with AppNamePlusVersion.
            foreach (string filename in CreatedFiles)
                FileHelper.DeleteFile(filename);

            string[] CreatedDirs = Directory.GetDirectories(GetTempDirectory(), AppNamePlusVersion + "*");
            foreach (string Dir in CreatedDirs)
                Directory.Delete(Dir, true);

            // Altlasten aus einer frühern Version bereinigen
            string Path = GetTempPath(AppNamePlusVersion + "1-");
            if (Directory.Exists(Path))
                Directory.Delete(Path, true);
            Path = GetTempPath(AppNamePlusVersion + "2-");
            if (Directory.Exists(Path))
                Directory.Delete(Path, true);
        }
        catch { }

        try
        {
            DeleteStaleErrorReportTempFolders(GetTempDirectory(), DateTime.UtcNow);
        }
        catch { }
    }

    /// <summary>
    /// Deletes top-level folders with the error-report prefix whose creation time is at least one
    /// hour before nowUtc and returns how many were removed; a folder that cannot be read or
    /// deleted is skipped. E.g. with nowUtc 11:15 a folder created at 10:30 is kept (45 minutes),
    /// and at 11:31 it is deleted.
    /// </summary>
    public static int DeleteStaleErrorReportTempFolders(string tempRoot, DateTime nowUtc)
    {
        int deleted = 0;
        if (string.IsNullOrEmpty(tempRoot) || !Directory.Exists(tempRoot))
            return 0;
        foreach (string dir in Directory.GetDirectories(tempRoot, cErrorReportTempFolderPrefix + "*", SearchOption.TopDirectoryOnly))
        {
            try
            {
                DateTime created = Directory.GetCreationTimeUtc(dir);
                if (nowUtc - created < TimeSpan.FromHours(1))
                    continue;
                Directory.Delete(dir, true);
                deleted++;
            }
            catch { }
        }
        return deleted;
    }

    public static string GetTempPath(string fileName)
        => Path.Combine(GetTempDirectory(), fileName);

    public static string GetAlternativeTempPath(string fileName)
    => Path.Combine(GetTempDirectory(), fileName);

    /// <summary>
    /// Only builds a unique name; the file itself is not created.
    /// </summary>
    public static string GetTempFileName()
    {
        return Path.Combine(GetTempDirectory(), Guid.NewGuid().ToString() + @".tmp");
    }

    public static string GetDefaultBackupDirectory()
    {
        return Path.Combine(GetAppDataDirectory(), "backup");
    }

    #endregion
    #region Kill Process
    public static string GetChannelName()
        => "Channel" + GetUserName();

    /// <summary>
    /// Keeps only letters and digits, e.g. "DOMAIN\some.user" becomes "DOMAINsomeuser". On Windows
    /// the identity name, including the domain, is used. The fallback is reached only while the
    /// result is still empty and may itself return an empty string.
    /// </summary>
    public static string GetUserName()
    {
        string userName = string.Empty;
        try
        {
            string un = Environment.UserName;
            if (RuntimeInformation.IsOSPlatform(OSPlatform.Windows))
            {
                try { un = WindowsIdentity.GetCurrent().Name; }
                catch { un = Environment.UserName; }
            }

            foreach (char c in un)
                if (char.IsLetter(c) || char.IsDigit(c)) userName = userName + c;

            if (!string.IsNullOrEmpty(userName))
                return userName;
        }
        catch (Exception e) { ErrorLog.Instance.Add(new ErrorLogItem(e, string.Empty)); }

        // Fallback
        try
        {
            string un = Environment.UserName;

            foreach (char c in un)
                if (char.IsLetter(c) || char.IsDigit(c)) userName = userName + c;

            if (!string.IsNullOrEmpty(userName))
                return userName;
        }
        catch (Exception e) { ErrorLog.Instance.Add(new ErrorLogItem(e, string.Empty)); }


        return userName;
    }
    /// <summary>
    /// requireDirMatch is true here, so processes whose directory cannot be read are counted. The
    /// current process is itself among the candidates when its name matches, and then counts.
    /// </summary>
    public static int GetProcessCount(string applicationName, string? alsoAcceptDirectory = null)
    {
        // Returns the number of processes that identify as our application:
        //   1. Same process NAME — caller passes this.
        //   2. Same session as ours.
        //   3. Same installation directory as ours.
        //
        // alsoAcceptDirectory (optional): additional directory whose processes also count as
        // "ours".
        Process currentProcess = Process.GetCurrentProcess();
        try
        {
            string? ourDir = GetProcessDirectory(currentProcess);
            Process[] processes = Process.GetProcessesByName(applicationName);
            try
            {
                return processes.Count(p => IsSameApp(p, currentProcess, ourDir, requireDirMatch: true, alsoAcceptDirectory));
            }
            finally
            {
                foreach (Process p in processes) p.Dispose();
            }
        }
        finally
        {
            currentProcess.Dispose();
        }
    }

    /// <summary>
    /// Each match is killed and waited for up to two seconds, then counted. Any exception ends the
    /// loop, is logged, and the count reached so far is returned.
    /// </summary>
    public static int KillProcess(string applicationName, string? alsoAcceptDirectory = null)
    {
        int count = 0;
        try
        {
            Process currentProcess = Process.GetCurrentProcess();
            try
            {
                string? ourDir = GetProcessDirectory(currentProcess);
                Process[] processes = Process.GetProcessesByName(applicationName);
                try
                {
                    foreach (Process p in processes.Where(p => IsSameApp(p, currentProcess, ourDir, requireDirMatch: false, alsoAcceptDirectory)))
                    {
                        p.Kill();
                        try { p.WaitForExit(2000); } catch { /* process may have exited fast, or kill failed */ }
                        p.Refresh();
                        count++;
                    }
                }
                finally
                {
                    foreach (Process p in processes) p.Dispose();
                }
            }
            finally
            {
                currentProcess.Dispose();
            }
        }
        catch (Exception e) { ErrorLog.Instance.Add(new ErrorLogItem(e, string.Empty)); }
        return count;
    }
    public static List<int> GetProcessIds(string applicationName)
    {
        Process currentProcess = Process.GetCurrentProcess();
        try
        {
            string? ourDir = GetProcessDirectory(currentProcess);
            Process[] processes = Process.GetProcessesByName(applicationName);
            try
            {
                // ToList gathers the ids before the finally block disposes the Process objects.
                return processes.Where(p => IsSameApp(p, currentProcess, ourDir, requireDirMatch: false, null)).Select(p => p.Id).ToList();
            }
            finally
            {
                foreach (Process p in processes) p.Dispose();
            }
        }
        finally
        {
            currentProcess.Dispose();
        }
    }

    // Same session as ours and running from our directory or from alsoAcceptDirectory.
    // A process whose directory cannot be read counts only when requireDirMatch is set.
    private static bool IsSameApp(Process candidate, Process current, string? ourDir, bool requireDirMatch, string? alsoAcceptDirectory)
    {
        try
        {
            // A different session rules the candidate out before any directory is read.
            if (candidate.SessionId != current.SessionId) return false;
            string? otherDir = GetProcessDirectory(candidate);
            // A case-insensitive match on alsoAcceptDirectory is accepted before our own directory
            // is checked.
            if (!string.IsNullOrEmpty(alsoAcceptDirectory) && !string.IsNullOrEmpty(otherDir) &&
                string.Equals(otherDir, alsoAcceptDirectory, StringComparison.OrdinalIgnoreCase))
                return true;
            // When our own directory is unknown, every process in the same session is accepted.
            if (string.IsNullOrEmpty(ourDir)) return true;
            if (string.IsNullOrEmpty(otherDir)) return requireDirMatch;
            return string.Equals(otherDir, ourDir, StringComparison.OrdinalIgnoreCase);
        }
        catch
        {
            return false;
        }
    }

    // Returns the directory containing the process's main module, or null when
    // MainModule cannot be read.
    private static string? GetProcessDirectory(Process process)
    {
        try
        {
            // Reading MainModule can throw for processes we may not inspect; the catch turns that
            // into null.
            string? filename = process.MainModule?.FileName;
            return string.IsNullOrEmpty(filename) ? null : Path.GetDirectoryName(filename);
        }
        catch
        {
            return null;
        }
    }
    #endregion
}

/// <summary>Name of the application as shown to users (error reports).</summary>
public static class Application
{
    public const string ApplicationName = AppData.cAppName;
}
