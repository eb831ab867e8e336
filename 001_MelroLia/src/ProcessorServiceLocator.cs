using System;
using Microsoft.Win32;

namespace MelroLia
{
    public static class ProcessorServiceLocator
    {
        // Find returns the service whose configured binary path matches
        // processorExePath, or null if there is none or the lookup fails.
        public static ProcessorServiceInfo Find(string processorExePath)
        {
            if (string.IsNullOrWhiteSpace(processorExePath)) return null;

            try
            {
                return AddRegistryDetails(Match(EnumerateServiceRegistryEntries(), processorExePath));
            }
            catch
            {
                // Never fail the caller's logic because of the lookup itself.
                return null;
            }
        }

        // FindIncludingMisconfigured is Find plus a fallback: a service whose binary
        // lives in the same directory as processorExePath but under a different file
        // name is returned with ConfigState = WrongExecutable.
        public static ProcessorServiceInfo FindIncludingMisconfigured(string processorExePath)
        {
            if (string.IsNullOrWhiteSpace(processorExePath)) return null;

            try
            {
                return AddRegistryDetails(MatchIncludingMisconfigured(EnumerateServiceRegistryEntries(), processorExePath));
            }
            catch
            {
                return null;
            }
        }

        // FindAllForInstallation returns EVERY service that matches target-install
        // criteria. Two matching modes union into one result set:
        //
        //   1) Exact path match (ConfigState = Ok). Service points at exactly
        //      processorExePath.
        //   2) Same-directory + different-filename match (ConfigState = WrongExecutable).
        //      Service points at the same folder as processorExePath, but under a
        //      different file name.
        public static System.Collections.Generic.List<ProcessorServiceInfo> FindAllForInstallation(string processorExePath)
        {
            if (string.IsNullOrWhiteSpace(processorExePath)) return new System.Collections.Generic.List<ProcessorServiceInfo>();

            try
            {
                return MatchAllForInstallation(EnumerateServiceRegistryEntries(), processorExePath);
            }
            catch
            {
                return new System.Collections.Generic.List<ProcessorServiceInfo>();
            }
        }

        // MatchAllForInstallation returns every service that matches target-install
        // criteria. Uses the same directory matching as MatchIncludingMisconfigured
        // but does not stop at the first hit; pushes all hits into the list.
        public static System.Collections.Generic.List<ProcessorServiceInfo> MatchAllForInstallation(System.Collections.Generic.IEnumerable<(string ServiceName, string ImagePath, int StartType)> services, string processorExePath)
        {
            System.Collections.Generic.List<ProcessorServiceInfo> result = new System.Collections.Generic.List<ProcessorServiceInfo>();
            if (services == null) return result;
            if (string.IsNullOrWhiteSpace(processorExePath)) return result;

            string normalizedWant = NormalizePathForCompare(processorExePath);
            string wantDir = ExtractDirectoryOf(processorExePath);
            if (wantDir == null) return result;

            foreach (var entry in services)
            {
                if (string.IsNullOrWhiteSpace(entry.ImagePath)) continue;
                string exePath = NormalizePathForCompare(ExtractExePath(entry.ImagePath));
                if (exePath.Length == 0) continue;
                if (DirectoriesMatch(exePath, wantDir) == false) continue;

                ProcessorServiceConfigState configState = string.Equals(exePath, normalizedWant, StringComparison.OrdinalIgnoreCase)
                    ? ProcessorServiceConfigState.Ok
                    : ProcessorServiceConfigState.WrongExecutable;

                result.Add(new ProcessorServiceInfo
                {
                    ServiceName = entry.ServiceName,
                    StartMode = MapStartMode(entry.StartType),
                    ImagePath = entry.ImagePath,
                    ConfigState = configState
                });
            }
            return result;
        }

        // AddRegistryDetails returns a copy of the found service with the logon
        // account and the delayed-auto-start flag read from its registry key.
        // A failed read leaves those two values at their defaults.
        private static ProcessorServiceInfo AddRegistryDetails(ProcessorServiceInfo info)
        {
            if (info == null) return null;

            string account = null;
            bool delayedAutoStart = false;
            try
            {
                if (!OperatingSystem.IsWindows()) (account, delayedAutoStart) = ServiceManager.ServiceControlManager.Get(info.ServiceName) is { } r ? (r.Account, r.DelayedAutoStart) : (null, false); else
                using (RegistryKey key = Registry.LocalMachine.OpenSubKey(dje_zT4FDWNJ2LGM6Y7KLQ3JSGDZ9W3XUN9667S_ejd.dje_zUDCQ73NU_ejd(1760301258) + info.ServiceName))
                {
                    account = key?.GetValue(dje_zT4FDWNJ2LGM6Y7KLQ3JSGDZ9W3XUN9667S_ejd.dje_zUDCQ73NU_ejd(1760302533)) as string;
                    delayedAutoStart = (key?.GetValue(dje_zT4FDWNJ2LGM6Y7KLQ3JSGDZ9W3XUN9667S_ejd.dje_zUDCQ73NU_ejd(1760302554)) as int?).GetValueOrDefault() == 1;
                }
            }
            catch
            {
            }

            return new ProcessorServiceInfo
            {
                ServiceName = info.ServiceName,
                StartMode = info.StartMode,
                ImagePath = info.ImagePath,
                ConfigState = info.ConfigState,
                Account = account,
                DelayedAutoStart = delayedAutoStart && info.StartMode == ProcessorServiceStartMode.Automatic
            };
        }

        // MatchIncludingMisconfigured runs the exact-path Match first and falls back
        // to the first service in the same directory, flagged WrongExecutable.
        public static ProcessorServiceInfo MatchIncludingMisconfigured(System.Collections.Generic.IEnumerable<(string ServiceName, string ImagePath, int StartType)> services, string processorExePath)
        {
            if (services == null) return null;
            if (string.IsNullOrWhiteSpace(processorExePath)) return null;

            // Snapshot the list locally so the fallback iteration does not
            // enumerate the source a second time.
            var serviceList = new System.Collections.Generic.List<(string ServiceName, string ImagePath, int StartType)>(services);

            ProcessorServiceInfo exact = Match(serviceList, processorExePath);
            if (exact != null) return exact;

            string wantDir = ExtractDirectoryOf(processorExePath);
            if (wantDir == null) return null;

            foreach (var entry in serviceList)
            {
                if (string.IsNullOrWhiteSpace(entry.ImagePath)) continue;
                string exePath = NormalizePathForCompare(ExtractExePath(entry.ImagePath));
                if (exePath.Length == 0) continue;
                if (DirectoriesMatch(exePath, wantDir) == false) continue;
                return new ProcessorServiceInfo
                {
                    ServiceName = entry.ServiceName,
                    StartMode = MapStartMode(entry.StartType),
                    ImagePath = entry.ImagePath,
                    ConfigState = ProcessorServiceConfigState.WrongExecutable
                };
            }
            return null;
        }

        // ExtractDirectoryOf returns the parent directory of the supplied file path
        // with a trailing backslash stripped, or null when the path has no parent.
        private static string ExtractDirectoryOf(string fileOrDirPath)
        {
            try
            {
                string dir = System.IO.Path.GetDirectoryName(System.IO.Path.GetFullPath(fileOrDirPath.Trim()));
                return string.IsNullOrEmpty(dir) ? null : dir.TrimEnd('\\');
            }
            catch
            {
                return null;
            }
        }

        // DirectoriesMatch compares the parent directory of exePath with wantDir
        // case-insensitively. A false return covers both "no parent" inputs and
        // "different parent" inputs.
        private static bool DirectoriesMatch(string exePath, string wantDir)
        {
            string exeDir;
            try { exeDir = System.IO.Path.GetDirectoryName(exePath); } catch { return false; }
            if (string.IsNullOrEmpty(exeDir)) return false;
            return string.Equals(exeDir.TrimEnd('\\'), wantDir, StringComparison.OrdinalIgnoreCase);
        }

        // Match is the pure decision function used by Find.
        // Given an enumerable of (ServiceName, ImagePath, StartType) tuples and a
        // target exe path, returns the first service whose binary path resolves
        // to the same absolute path as the target.
        public static ProcessorServiceInfo Match(System.Collections.Generic.IEnumerable<(string ServiceName, string ImagePath, int StartType)> services, string processorExePath)
        {
            if (services == null) return null;
            if (string.IsNullOrWhiteSpace(processorExePath)) return null;

            string normalizedWant = NormalizePathForCompare(processorExePath);
            if (normalizedWant.Length == 0) return null;

            foreach (var entry in services)
            {
                if (string.IsNullOrWhiteSpace(entry.ImagePath)) continue;
                string exePath = ExtractExePath(entry.ImagePath);
                string normalized = NormalizePathForCompare(exePath);
                if (normalized.Length == 0) continue;
                if (!string.Equals(normalized, normalizedWant, StringComparison.OrdinalIgnoreCase)) continue;

                return new ProcessorServiceInfo
                {
                    ServiceName = entry.ServiceName,
                    StartMode = MapStartMode(entry.StartType),
                    ImagePath = entry.ImagePath,
                    ConfigState = ProcessorServiceConfigState.Ok
                };
            }
            return null;
        }

        // ExtractExePath pulls the executable path out of a Windows service
        // ImagePath value. The ImagePath may be wrapped in quotes, may have args
        // after the closing quote, may have args without quotes, or may be bare.
        public static string ExtractExePath(string imagePath)
        {
            if (string.IsNullOrWhiteSpace(imagePath)) return string.Empty;
            string s = imagePath.Trim();

            // Quoted form: "\"path\" args". Skip past the opening quote, scan to
            // the matching closing quote.
            if (s[0] == '"')
            {
                int end = s.IndexOf('"', 1);
                if (end > 0) return s.Substring(1, end - 1);
                // No closing quote; return everything after the opening quote.
                return s.Substring(1);
            }

            // Bare form: find the extension and return everything up to it,
            // inclusive. The next character is typically a space (start of args)
            // but may be the end of the string.
            int idx = s.IndexOf(dje_zT4FDWNJ2LGM6Y7KLQ3JSGDZ9W3XUN9667S_ejd.dje_zUDCQ73NU_ejd(1760302573), StringComparison.OrdinalIgnoreCase);
            if (idx >= 0) return s.Substring(0, idx + 4);

            // No extension found; fall back to first whitespace.
            int sp = s.IndexOf(' ');
            if (sp > 0) return s.Substring(0, sp);
            return s;
        }

        // MapStartMode translates the Windows service Start DWORD into
        // ProcessorServiceStartMode. Values outside 2/3/4 map to Unknown.
        private static ProcessorServiceStartMode MapStartMode(int startType)
        {
            switch (startType)
            {
                case 2: return ProcessorServiceStartMode.Automatic;
                case 3: return ProcessorServiceStartMode.Manual;
                case 4: return ProcessorServiceStartMode.Disabled;
                default: return ProcessorServiceStartMode.Unknown;
            }
        }

        // NormalizePathForCompare canonicalises a path for case-insensitive
        // compare: resolves relative components and strips trailing backslash.
        private static string NormalizePathForCompare(string path)
        {
            if (string.IsNullOrWhiteSpace(path)) return string.Empty;
            try
            {
                return System.IO.Path.GetFullPath(path.Trim()).TrimEnd('\\');
            }
            catch
            {
                // .NET throws when a path contains invalid chars or is otherwise
                // unparseable. Fall back to a trim-only normalisation rather than
                // skipping the entry entirely.
                return path.Trim().TrimEnd('\\');
            }
        }

        // EnumerateServiceRegistryEntries walks the service registry hive and
        // yields a (ServiceName, ImagePath, Start) tuple for every service key
        // that can be read and has an ImagePath.
        private static System.Collections.Generic.IEnumerable<(string ServiceName, string ImagePath, int StartType)> EnumerateServiceRegistryEntries()
        {
            // Off Windows the service manager's stand-in holds the services.
            if (!OperatingSystem.IsWindows()) { foreach (var service in ServiceManager.ServiceControlManager.Services()) yield return service; yield break; }
            using var root = Registry.LocalMachine.OpenSubKey(dje_zT4FDWNJ2LGM6Y7KLQ3JSGDZ9W3XUN9667S_ejd.dje_zUDCQ73NU_ejd(1760302460));
            if (root == null) yield break;

            string[] names = root.GetSubKeyNames();

            foreach (string name in names)
            {
                string imagePath = null;
                int startVal = -1;
                try
                {
                    using var sub = root.OpenSubKey(name);
                    if (sub == null) continue;
                    if (sub.GetValue(dje_zT4FDWNJ2LGM6Y7KLQ3JSGDZ9W3XUN9667S_ejd.dje_zUDCQ73NU_ejd(1760302500)) is int t && t == 1) continue;
                    imagePath = sub.GetValue(dje_zT4FDWNJ2LGM6Y7KLQ3JSGDZ9W3XUN9667S_ejd.dje_zUDCQ73NU_ejd(1760302517)) as string;
                    if (string.IsNullOrWhiteSpace(imagePath)) continue;
                    startVal = (sub.GetValue(dje_zT4FDWNJ2LGM6Y7KLQ3JSGDZ9W3XUN9667S_ejd.dje_zUDCQ73NU_ejd(1760301299)) as int?) ?? -1;
                }
                catch
                {
                    continue;
                }

                yield return (name, imagePath, startVal);
            }
        }
    }
}
