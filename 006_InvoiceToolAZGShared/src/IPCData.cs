using System;
using System.Security.Cryptography;

namespace PrisaRel
{
    public static partial class IPCData
    {
        public static string KeyOverride { get; set; } = null;
        static string GetKeyPath() => KeyOverride ?? ("SOFTWARE\\" + @base64Decode("QVhQQW50aWRvdGVtLi8=") );

        static string GetHFCUKeyPath()
        {
            if (KeyOverride == null) return "SOFTWARE\\" + @base64Decode("QVhQQW50aWRvdGVtLi8=");
            return KeyOverride + "\\" + @base64Decode("SEtFWV9DVV9Vc2Vycw==");
        }

        static readonly string VALUE_SHUTDOWN = @base64Decode("U2h1dERvd25Qcm9jZXNzZXNGb3JVcGRhdGU=");
        public static bool ShutDownProcessesForUpdate
        {
            get { return bool.TryParse(GetPersistedValueOrNullHFCU(VALUE_SHUTDOWN), out var value) && value; }
            set { SetPersistedValueHFCU(VALUE_SHUTDOWN, value.ToString()); }
        }

        public static void ResetShutDownProcessesForUpdateAtStartup()
        {
            if (!OperatingSystem.IsWindows()) return; // no registry here: nothing to reset
            try { Microsoft.Win32.Registry.SetValue(GetHFCUKeyPath(), VALUE_SHUTDOWN, "False", Microsoft.Win32.RegistryValueKind.String);
                  }
            catch (UnauthorizedAccessException) { }
            catch (System.Security.SecurityException) { }

            catch (Exception e) { ErrorLog.Write(@base64Decode("UmVzZXRTaHV0RG93blByb2Nlc3Nlc0ZvclVwZGF0ZUF0U3RhcnR1cA=="), e); }

            DeleteHKCU(VALUE_SHUTDOWN);

            try { var hfcuValue = Microsoft.Win32.Registry.GetValue(GetHFCUKeyPath(), VALUE_SHUTDOWN, null) as string;
                  if (hfcuValue != null && bool.TryParse(hfcuValue, out var seeded) && seeded)
                      Microsoft.Win32.Registry.SetValue(GetKeyPath(), VALUE_SHUTDOWN, "False", Microsoft.Win32.RegistryValueKind.String);  }
            catch (Exception ex) { ErrorLog.Write(@base64Decode("UmVzZXRTaHV0RG93blByb2Nlc3Nlc0ZvclVwZGF0ZUF0U3RhcnR1cCBzZWVkIEhLQ1UgLT4gSktMTQ=="), ex); }
        }

        static readonly string VALUE_MAIN_WINDOW = @base64Decode("U2hvd01haW5XaW5kb3c=");

        public static bool ShowMainWindow
        {
            get { return bool.TryParse(GetMainWindowValueOrNull(VALUE_MAIN_WINDOW), out var value) && value; }
            set { SetMainWindowValue(VALUE_MAIN_WINDOW, value.ToString()); }
        }

        static string GetMainWindowValueOrNull(string name)
        {
            if (!OperatingSystem.IsWindows()) return null;
            try
            {
                return Microsoft.Win32.Registry.GetValue(GetKeyPath(), name, null) as string;
            }
            catch (Exception e) { ErrorLog.Write(@base64Decode("R2V0TWFpbldpbmRvd1ZhbHVlT3JOdWxsIA==") + name, e); }
            return null;
        }

        static void SetMainWindowValue(string name, string value)
        {
            if (!OperatingSystem.IsWindows()) return;
            try
            {
                Microsoft.Win32.Registry.SetValue(GetKeyPath(), name, value, Microsoft.Win32.RegistryValueKind.String);
            }
            catch (Exception e) { ErrorLog.Write(@base64Decode("U2V0TWFpbldpbmRvd1ZhbHVlIA==") + name, e); }
        }

        static string GetPersistedValueOrNullHFCU(string name)
        {
            if (!OperatingSystem.IsWindows()) return null;
            try
            {
                string resultFromJKLM = Microsoft.Win32.Registry.GetValue(GetKeyPath(), name, null) as string;
                if (resultFromJKLM != null && resultFromJKLM.Length > 0)
                    return resultFromJKLM;
                return Microsoft.Win32.Registry.GetValue(GetHFCUKeyPath(), name, null) as string;
            }
            catch (Exception e) { ErrorLog.Write(@base64Decode("R2V0UGVyc2lzdGVkVmFsdWVPck51bGwgSEtDVSA+IEpLTE0g") + name, e); }
            return null;
        }

        static void SetPersistedValueHFCU(string name, string value)
        {
            if (!OperatingSystem.IsWindows()) return;
            SetMainWindowValue(name, value);
            try
            {
                Microsoft.Win32.Registry.SetValue(GetHFCUKeyPath(), name, value, Microsoft.Win32.RegistryValueKind.String);
            }
            catch (UnauthorizedAccessException) { }
            catch (System.Security.SecurityException) { }
            catch (Exception e) { ErrorLog.Write(@base64Decode("U2V0UGVyc2lzdGVkVmFsdWUgSEtDVSArIEpLTE0g") + name, e); }
        }

        static void DeleteHKCU(string name)
        {
            try
            {
                var p = GetKeyPath();
                if (!p.StartsWith(@base64Decode("SEtFWV9DVVxcU09GVFdBUkVcXA=="), StringComparison.OrdinalIgnoreCase))
                    return;
                using (var k = Microsoft.Win32.Registry.CurrentUser.OpenSubKey(p.Substring(18), true))
                    k?.DeleteValue(name, false);
            }
            catch (Exception e) { ErrorLog.Write(@base64Decode("RGVsZXRlIEhLQ1UgK0pLTE0gIA==") + name, e); }
        }
    }
}
