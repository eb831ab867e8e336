using System;
using System.Globalization;
using Microsoft.Win32;

namespace MelroLia
{
	/// <summary>
	/// Shared IPC data for interface communication, stored in the registry.
	/// </summary>
	public abstract class IPCData
	{
		/// <summary>
		/// The last time <see cref="ResetLastHeartbeat"/> was called in this process.
		/// Stored in-memory only (never written to the registry).
		/// </summary>
		public static DateTime LastLocalProgressUtc { get; private set; }  = DateTime.MinValue;
		private static DateTime _lastAlivePumpUtc = DateTime.MinValue;

		/// <summary>
		/// When set to <see langword="true"/> the shutdown flag is stored in an in-memory
		/// static field instead of the registry, so <see cref="ShutDownProcesses"/> neither
		/// reads nor writes the <c>ShutDownProcesses</c> registry value.
		/// </summary>
		public static bool UseLocalShutdownFlag { get; set; }  = false;
		private static Boolean _localShutDownFlag = false;
		public enum ExecutionStates
		{
			None                   = 0,
			StartCheck             = 1,
			CheckFinished          = 2,
			StartPostProcessor     = 3,
			PostProcessorFinished  = 4,
			WaitingForLicense      = 5
		}

		public static ExecutionStates ExecutionStatus
		{
			get
			{
				return Enum.TryParse(GetValue("ExecutionStatus"), out ExecutionStates state) ? state : ExecutionStates.None;
			}
			set { 
				SetValue("ExecutionStatus", value.ToString());
			}
		}

		/// <summary>
		/// When true, the UI has requested that the running processor immediately check for new files.
		/// </summary>
		public static Boolean RequestImmediateCheck 
		{
			get              { return Boolean.TryParse(GetValue("RequestImmediateCheck"),  out var result) && result; }
			set              {         SetValue("RequestImmediateCheck" , value.ToString()); }
		}

		/// <summary>
		/// When true, the UI has requested that the running processor run a PostProcessor pass immediately.
		/// </summary>
		public static Boolean RequestPostProcessor
		{
			get              { return Boolean.TryParse(GetValue("RequestPostProcessor"),  out var result) && result; }
			set              {         SetValue("RequestPostProcessor" , value.ToString()); }
		}

		public static Boolean RequestCancelCheck
		{
			get              { return Boolean.TryParse(GetValue("RequestCancelCheck"),  out var result) && result; }
			set              {         SetValue("RequestCancelCheck" , value.ToString()); }
		}

		/// <summary>
		/// Returns <see langword="true"/> when either an immediate check or an
		/// immediate PostProcessor request is pending.
		/// </summary>
		public static Boolean HasAnyPendingUserAction()
		{
			return RequestImmediateCheck || RequestPostProcessor;
		}

		/// <summary>
		/// UTC time the options were last changed.
		/// </summary>
		public static DateTime LastOptionsChanged
		{
			get { return ParseUtc(GetValue("LastOptionsChanged")); }
			set { SetValue("LastOptionsChanged", FormatUtc(value)); }
		}

		/// <summary>
		/// Gets or sets whether the processes have been signaled to shut down.
		/// Uses an in-memory flag instead of the registry while <see cref="UseLocalShutdownFlag"/> is set.
		/// </summary>
		public static Boolean ShutDownProcesses
		{
			get { if (UseLocalShutdownFlag) return _localShutDownFlag;
				return Boolean.TryParse(GetValue("ShutDownProcesses") , out var result) && result; }
			set { if (UseLocalShutdownFlag) _localShutDownFlag = value; else SetValue("ShutDownProcesses" , value.ToString()); }
		}

		/// <summary>
		/// Gets or sets the system-scoped shutdown signal.
		/// Written to both the user-level and the system-level key; read from the
		/// user-level key first, falling back to the system-level key.
		/// </summary>
		public static Boolean ShutDownSignal
		{
			get { return Boolean.TryParse(GetSystemValue("SupervisorShutDownSignal"), out var r) && r; }
			set { SetSystemValue("SupervisorShutDownSignal", value.ToString()); }
		}

		/// <summary>
		/// Gets or sets whether the processor and UI should shut down to allow a self-update.
		/// Read from the user-level key first, falling back to the system-level key.
		/// </summary>
		public static Boolean ShutDownProcessesForUpdate
		{
			get { return Boolean.TryParse(GetSystemValue("ShutDownProcessesForUpdate"), out var result) && result; }
			set { SetSystemValue("ShutDownProcessesForUpdate", value.ToString()); }
		}

		/// <summary>
		/// Resets the <c>ShutDownProcessesForUpdate</c> flag at process startup so a stale
		/// <c>"True"</c> from a previous run is not picked up.
		/// </summary>
		public static void ResetShutDownProcessesForUpdateAtStartup()
		{
			ResetSystemFlagAtStartup("ShutDownProcessesForUpdate");
		}

		/// <summary>
		/// Resets the shutdown signal at process startup so a stale <c>"True"</c>
		/// from a previous session is not picked up.
		/// </summary>
		public static void ResetShutDownSignalAtStartup()
		{
			ResetSystemFlagAtStartup("SupervisorShutDownSignal");
		}

		/// <summary>
		/// Set to true to request that the running UI and processor exit.
		/// </summary>
		public static Boolean WorkerStopRequested
		{
			get { return Boolean.TryParse(GetValue("WorkerStopRequested"), out var result) && result; }
			set { SetValue("WorkerStopRequested", value.ToString()); }
		}

		public static bool IsProcessing
		{
			get { return Boolean.TryParse(GetValue("IsProcessing"), out var result) && result; }
			set { SetValue("IsProcessing", value.ToString()); }
		}

		/// <summary>
		/// Gets or sets the last heartbeat (UTC) in the registry.
		/// </summary>
		/// <value>
		/// The last heartbeat.
		/// </value>
		public static DateTime LastHeartbeat
		{
			get { return ParseUtc(GetValue("LastHeartbeat")); }
			set { SetValue("LastHeartbeat", FormatUtc(value)); }
		}

		/// <summary>
		/// Last alive timestamp (UTC).
		/// </summary>
		public static DateTime LastAlive
		{
			get { return ParseUtc(GetValue("LastAlive")); }
			set { SetValue("LastAlive", FormatUtc(value)); }
		}

		/// <summary>
		/// Liveness timestamp (UTC) of the Supervisor.
		/// </summary>
		public static DateTime SupervisorLastAlive
		{
			get { return ParseUtc(GetValue("SupervisorLastAlive")); }
			set { SetValue("SupervisorLastAlive", FormatUtc(value)); }
		}

		/// <summary>
		/// Last alive timestamp (UTC) of the UI.
		/// </summary>
		public static DateTime UILastAlive
		{
			get { return ParseUtc(GetValue("UILastAlive")); }
			set { SetValue("UILastAlive", FormatUtc(value)); }
		}

		/// <summary>
		/// Gets or sets the time (UTC) of the last check.
		/// </summary>
		/// <value>
		/// The last check time.
		/// </value>
		public static DateTime LastCheck
		{
			get { return ParseUtc(GetValue("LastCheck")); }
			set { SetValue("LastCheck", FormatUtc(value)); }
		}

		/// <summary>
		/// UTC time of the last successful run.
		/// </summary>
		public static DateTime LastSuccessfulRunUtc
		{
			get { return ParseUtc(GetValue("LastSuccessfulRunUtc")); }
			set { SetValue("LastSuccessfulRunUtc", FormatUtc(value)); }
		}

		/// <summary>
		/// Last processing time (UTC). If unset, the current time is returned.
		/// </summary>
		public static DateTime LastProcessing
		{
			get
			{
				var v = ParseUtc(GetValue("LastProcessing"));
				return v == DateTime.MinValue ? DateTime.UtcNow : v;
			}
			set { SetValue("LastProcessing", FormatUtc(value)); }
		}

		/// <summary>
		/// Updates <see cref="LastAlive"/> and <see cref="LastHeartbeat"/>,
		/// at most once per second.
		/// </summary>
		public static void PumpAliveThrottled()
		{
			if ((DateTime.UtcNow - _lastAlivePumpUtc).TotalSeconds < 1)
				return;
			_lastAlivePumpUtc = DateTime.UtcNow;
			ResetLastAlive();
			ResetLastHeartbeat();
		}

		public static Int32 ProcessorCurrentCount
		{
			get { return Int32.TryParse(GetValue("ProcessorCurrentCount"), out var result) ? result : 0; }
			set { SetValue("ProcessorCurrentCount", value.ToString()); }
		}

		public static Int32 ProcessorTotalCount
		{
			get { return Int32.TryParse(GetValue("ProcessorTotalCount"), out var result) ? result : 0; }
			set { SetValue("ProcessorTotalCount", value.ToString()); }
		}

		public static Int32 PauseDuration
		{
			get { return Int32.TryParse(GetValue("PauseDuration"), out var result) ? result : 0; }
			set { SetValue("PauseDuration", value.ToString()); }
		}

		public static DateTime PauseAfterSendingEmailStarted
		{
			get { return ParseUtc(GetValue("PauseAfterSendingEmailStarted")); }
			set { SetValue("PauseAfterSendingEmailStarted", FormatUtc(value)); }
		}

		/// <summary>
		/// UTC time the error log was last cleared.
		/// </summary>
		public static DateTime ErrorLogClearedUtc
		{
			get { return ParseUtc(GetValue("ErrorLogClearedUtc")); }
			set { SetValue("ErrorLogClearedUtc", FormatUtc(value)); }
		}

		public static String ProcessorCurrentFile
		{
			get { var v = GetValue("ProcessorCurrentFile"); return v != "ReadError" ? v : String.Empty; }
			set { SetValue("ProcessorCurrentFile", value ?? String.Empty); }
		}

		public static String ProcessorCurrentProfileName
		{
			get { var v = GetValue("ProcessorCurrentProfileName"); return v != "ReadError" ? v : String.Empty; }
			set { SetValue("ProcessorCurrentProfileName", value ?? String.Empty); }
		}

		public static Int32 PostProcessTotalCount
		{
			get { return Int32.TryParse(GetValue("PostProcessTotalCount"), out var result) ? result : 0; }
			set { SetValue("PostProcessTotalCount", value.ToString()); }
		}

		public static Int32 PostProcessCurrentCount
		{
			get { return Int32.TryParse(GetValue("PostProcessCurrentCount"), out var result) ? result : 0; }
			set { SetValue("PostProcessCurrentCount", value.ToString()); }
		}

		public static Int32 PostProcessSuccessCount
		{
			get { return Int32.TryParse(GetValue("PostProcessSuccessCount"), out var result) ? result : 0; }
			set { SetValue("PostProcessSuccessCount", value.ToString()); }
		}

		public static Int32 PostProcessNoMatchCount
		{
			get { return Int32.TryParse(GetValue("PostProcessNoMatchCount"), out var result) ? result : 0; }
			set { SetValue("PostProcessNoMatchCount", value.ToString()); }
		}

		public static Int32 PostProcessNotOverwrittenCount
		{
			get { return Int32.TryParse(GetValue("PostProcessNotOverwrittenCount"), out var result) ? result : 0; }
			set { SetValue("PostProcessNotOverwrittenCount", value.ToString()); }
		}

		public static Int32 PostProcessErrorCount
		{
			get { return Int32.TryParse(GetValue("PostProcessErrorCount"), out var result) ? result : 0; }
			set { SetValue("PostProcessErrorCount", value.ToString()); }
		}

		public static bool PostProcessingFinished
		{
			get { return Boolean.TryParse(GetValue("PostProcessingFinished"), out var result) && result; }
			set { SetValue("PostProcessingFinished", value.ToString()); }
		}

		public static bool CancelPostProcessing
		{
			get { return Boolean.TryParse(GetValue("CancelPostProcessing"), out var result) && result; }
			set { SetValue("CancelPostProcessing", value.ToString()); }
		}

		/// <summary>
		/// Short status text reporting the current activity.
		/// </summary>
		public static String StatusText
		{
			get { var v = GetValue("StatusText"); return v != "ReadError" ? v : String.Empty; }
			set { SetValue("StatusText", value ?? String.Empty); }
		}

		/// <summary>
		/// Type of the last processing run. Empty = no run recorded.
		/// </summary>
		public static String LastRunType
		{
			get { var v = GetValue("LastRunType"); return v != "ReadError" ? v : String.Empty; }
			set { SetValue("LastRunType", value ?? String.Empty); }
		}

		/// <summary>
		/// Set to <see langword="true"/> when the main window must be shown and
		/// <see langword="false"/> when it must be hidden.
		/// </summary>
		public static Boolean ShowMainWindow
		{
			get { return Boolean.TryParse(GetValue("ShowMainWindow"), out var result) && result; }
			set { SetValue("ShowMainWindow", value.ToString()); }
		}

		/// <summary>
		/// Reset the LastHeartbeat per the current date and time.
		/// </summary>
		public static void ResetLastHeartbeat()
		{
			LastLocalProgressUtc = DateTime.UtcNow;
			LastHeartbeat = DateTime.UtcNow;
		}

		/// <summary>
		/// Reset the LastAlive to now (UTC).
		/// </summary>
		public static void ResetLastAlive()
		{
			LastAlive = DateTime.UtcNow;
		}

		public static void ResetLastProcessingDate()
		{
			LastProcessing = DateTime.UtcNow;
		}

		private static string SystemRegistryKeyName => AppData.SystemRegistryKeyName;

		private static DateTime ParseUtc(string s)
		{
			if (string.IsNullOrEmpty(s) || s == "ReadError") return DateTime.MinValue;
			return DateTime.TryParse(s, CultureInfo.InvariantCulture, DateTimeStyles.AssumeUniversal | DateTimeStyles.AdjustToUniversal, out var dt) ? dt : DateTime.MinValue;
		}

		private static string FormatUtc(DateTime dt)
		{
			if (dt == DateTime.MinValue) return string.Empty;
			return (dt.Kind == DateTimeKind.Utc ? dt : dt.ToUniversalTime()).ToString("o", CultureInfo.InvariantCulture);
		}

		private static string GetValue(string valueName)
		{
			try
			{
				return (string)RegistryValues.GetValue(AppData.RegistryKeyName , valueName , "ReadError") ?? "ReadError";
			}
			catch (Exception ex)
			{
				ErrorLog.Instance.Add(new ErrorLogItem(ex));
				return "ReadError";
			}
		}

		private static void SetValue(string valueName , string value)
		{
			try
			{
				RegistryValues.SetValue(AppData.RegistryKeyName , valueName , value, RegistryValueKind.String);
			}
			catch (Exception ex)
			{
				ErrorLog.Instance.Add(new ErrorLogItem(ex));
			}
		}

		/// <summary>
		/// Reads a system-scoped IPC flag. The user-level key wins if it holds a
		/// non-empty value; otherwise the system-level key is read.
		/// </summary>
		private static string GetSystemValue(string valueName)
		{
			try
			{
				string hkcu = RegistryValues.GetValue(AppData.RegistryKeyName, valueName, null) as string;
				if (!string.IsNullOrEmpty(hkcu))
					return hkcu;
				string hklm = RegistryValues.GetValue(SystemRegistryKeyName, valueName, null) as string;
				return hklm ?? "ReadError";
			}
			catch (Exception ex)
			{
				ErrorLog.Instance.Add(new ErrorLogItem(ex));
				return "ReadError";
			}
		}

		/// <summary>
		/// Writes a system-scoped IPC flag to both the user-level key and the
		/// system-level key. Failures on the user-level key are logged; missing
		/// access to the system-level key is ignored.
		/// </summary>
		private static void SetSystemValue(string valueName, string value)
		{
			// Always write to the user-level key.
			try
			{
				RegistryValues.SetValue(AppData.RegistryKeyName, valueName, value, RegistryValueKind.String);
			}
			catch (Exception ex)
			{
				ErrorLog.Instance.Add(new ErrorLogItem(ex));
			}

			// Also write to the system-level key.
			try
			{
				RegistryValues.SetValue(SystemRegistryKeyName, valueName, value, RegistryValueKind.String);
			}
			catch (System.UnauthorizedAccessException) { } // HKCU-only deployment — expected.
			catch (System.Security.SecurityException) { }  // same
		}

		/// <summary>
		/// Sets a boolean IPC flag to "False" at process startup so a stale "True"
		/// from a previous session is not picked up in the current run.
		/// </summary>
		private static void ResetSystemFlagAtStartup(string valueName)
		{
			// Write "False" into the system-level key; missing access is ignored.
			try
			{
				RegistryValues.SetValue(SystemRegistryKeyName, valueName, "False", RegistryValueKind.String);
			}
			catch (UnauthorizedAccessException) { }
			catch (System.Security.SecurityException) { }
			catch (Exception ex)
			{
				ErrorLog.Instance.Add(new ErrorLogItem(ex));
			}

			// Remove the user-level value so the system-level value applies again.
			TryDeleteCurrentUserValue(valueName);

			// If the system-level key still reads "True" (e.g. it could not be written above),
			// write "False" to the user-level key, which takes priority when read.
			try
			{
				string systemValue = RegistryValues.GetValue(SystemRegistryKeyName, valueName, null) as string;
				if (Boolean.TryParse(systemValue, out var stale) && stale)
					RegistryValues.SetValue(AppData.RegistryKeyName, valueName, "False", RegistryValueKind.String);
			}
			catch (Exception ex)
			{
				ErrorLog.Instance.Add(new ErrorLogItem(ex));
			}
		}

		/// <summary>
		/// Deletes <paramref name="valueName"/> from the current user's hive, using the
		/// subkey path derived from <c>AppData.RegistryKeyName</c>.
		/// </summary>
		private static void TryDeleteCurrentUserValue(string valueName)
		{
			try
			{
				// Derive the subkey path from AppData.RegistryKeyName by stripping the
				// "HKEY_CURRENT_USER\" (18-char) prefix.
				string fullKey = AppData.RegistryKeyName; // "HKEY_CURRENT_USER\Software\…"
				if (!fullKey.StartsWith(@"HKEY_CURRENT_USER\", StringComparison.OrdinalIgnoreCase))
					return;
				string userSubKey = fullKey.Substring(18); // strip "HKEY_CURRENT_USER\"
				RegistryValues.DeleteValue(fullKey, valueName);
			}
			catch (Exception ex)
			{
				ErrorLog.Instance.Add(new ErrorLogItem(ex));
			}
		}

	}
}
