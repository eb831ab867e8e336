using System.Runtime.Versioning;
using Microsoft.Win32;

namespace MelroLia
{
    /// <summary>
    /// Stand-in for the registry values IPCData keeps (full key names such as HKEY_CURRENT_USER\Software\…):
    /// on Windows the registry itself; elsewhere one small file per value in the data folder
    /// (folder "registry", a subfolder per key), written whole so that another process never reads half a value.
    /// </summary>
    public static class RegistryValues
    {
        public static object GetValue(string keyName, string valueName, object defaultValue)
        {
            if (OperatingSystem.IsWindows()) return Registry.GetValue(keyName, valueName, defaultValue);

            string path = GetPath(keyName, valueName);
            return File.Exists(path) ? File.ReadAllText(path) : defaultValue;
        }

        public static void SetValue(string keyName, string valueName, object value, RegistryValueKind valueKind)
        {
            if (OperatingSystem.IsWindows()) { Registry.SetValue(keyName, valueName, value, valueKind); return; }

            string path = GetPath(keyName, valueName);
            Directory.CreateDirectory(Path.GetDirectoryName(path));
            string temp = path + "." + Environment.ProcessId + ".tmp";
            File.WriteAllText(temp, Convert.ToString(value, System.Globalization.CultureInfo.InvariantCulture));
            File.Move(temp, path, true);
        }

        public static void DeleteValue(string keyName, string valueName)
        {
            if (OperatingSystem.IsWindows()) { DeleteRegistryValue(keyName, valueName); return; }

            File.Delete(GetPath(keyName, valueName));
        }

        [SupportedOSPlatform("windows")]
        private static void DeleteRegistryValue(string keyName, string valueName)
        {
            string[] parts = keyName.Split('\\', 2);
            RegistryKey root = parts[0].ToUpperInvariant() switch
            {
                "HKEY_LOCAL_MACHINE" => Registry.LocalMachine,
                "HKEY_CURRENT_USER" => Registry.CurrentUser,
                _ => throw new ArgumentException(keyName)
            };
            using RegistryKey key = root.OpenSubKey(parts.Length > 1 ? parts[1] : string.Empty, writable: true);
            key?.DeleteValue(valueName, throwOnMissingValue: false);
        }

        private static string GetPath(string keyName, string valueName)
        {
            string key = string.Concat(keyName.Select(c => Path.GetInvalidFileNameChars().Contains(c) || c == '\\' ? '_' : c));
            return Path.Combine(AppData.GetAppDataDirectory(), "registry", key, valueName);
        }
    }
}
