/*
 * Adds or removes the app's entry under the current user's Windows Run key so it starts at logon,
 * unless the policy check says registry syncing is off.
 */
using Microsoft.Win32;
using PrisaRel;

namespace AutomaticZugferdGenerator.Services
{
    public static class AutostartService
    {
        private const string RunKey = "Software\\Microsoft\\Windows\\CurrentVersion\\Run";

        public static void UpdateRegistry(bool startWithWindows)
        {
            if (!AutostartPolicy.ShouldSyncRegistry(Program.IsScreenshotMode, AppData.RootOverrideForService)) return;
            try
            {
                using RegistryKey? key = Registry.CurrentUser.OpenSubKey(RunKey, writable: true);
                if (key is null) return;
                string exe = Environment.ProcessPath ?? string.Empty;
                // With no known process path, even an enabled start falls through and removes any
                // existing entry.
                if (startWithWindows && exe.Length > 0)
                    key.SetValue(AppInfo.AppName, "\"" + exe + "\"");
                else if (key.GetValue(AppInfo.AppName) is not null)
                    key.DeleteValue(AppInfo.AppName, throwOnMissingValue: false);
            }
            catch (Exception ex)
            {
                // Errors are logged and swallowed, so callers never see registry failures.
                ErrorLog.Write("AutostartService.UpdateRegistry", ex);
            }
        }
    }
}
