using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using InvoiceRecognition;
using InvoiceCore;
using System.Diagnostics;
using System.Security.Principal;
using System.Text.Json;
using System.Text.Json.Serialization;
using System.Text.Encodings.Web;
using System.Text.RegularExpressions;

namespace PrisaRel
{
    /// Describes the running processes of the suite (UI and Processor) and checks whether a partner instance is still alive.
    public static class ProcessDiagnostics
    {
        /// Describes the current process context: PID, session, user, elevation and a note when running as SYSTEM.
        public static string DescribeCurrent()
        {
            var parts = new List<string> { "PID " + Environment.ProcessId };
            try { using var current = Process.GetCurrentProcess(); parts.Add("Session " + current.SessionId); } catch { }
            try { parts.Add("User " + Environment.UserDomainName + "\\" + Environment.UserName); } catch { }
            parts.Add("Elevated: " + (IsElevated() ? "Yes" : "No"));
            if (IsLocalSystem())
                parts.Add("SYSTEM/service context — MainWindowTitle/Process.Name are not readable; PID + WMI + HasExited are the only channel");
            return string.Join(" · ", parts);
        }
        /// True when the current token is in the Administrators role.
        public static bool IsElevated()
        {
            try { using var identity = WindowsIdentity.GetCurrent(); return new WindowsPrincipal(identity).IsInRole(WindowsBuiltInRole.Administrator); } catch { return false; }
        }
        public static bool IsLocalSystem()
        {
            try { using var identity = WindowsIdentity.GetCurrent(); return identity.IsSystem; } catch { return false; }
        }
        /// Liveness of exactly this UI partner instance.
        public static bool IsUiProcessAlive(int pid) => IsAlive(pid, "AutomaticZugferdGenerator", false);
        /// Liveness of the Processor behind exactly this instance.
        public static bool IsProcessorAlive(int pid) => IsAlive(pid, "AZGProcessor", true) || IsAlive(pid, "AutomaticZugferdGenerator", false);
        private static bool IsAlive(int pid, string namePrefix, bool assumeAliveWhenUnreadable)
        {
            if (pid <= 0) return false;
            try
            {
                using var process = Process.GetProcessById(pid);
                if (process.HasExited) return false;
                return process.ProcessName.StartsWith(namePrefix, StringComparison.OrdinalIgnoreCase);
            }
            catch (ArgumentException) { return false; }            // kein laufender Prozess mit dieser Kennung
            catch { return assumeAliveWhenUnreadable; }
        }
        /// Every running instance of the suite, looked up per executable name via `GetProcessesByName`.
        /// Each entry: name and PID, session, start time, path.
        public static List<string> DescribeProgramProcesses()
        {
            var lines = new List<string>();
            foreach (var name in new[] { "AutomaticZugferdGenerator", "AZGProcessor" })
            {
                Process[] processes;
                try { processes = Process.GetProcessesByName(name); } catch { continue; }
                foreach (var process in processes)
                    using (process)
                    {
                        var parts = new List<string> { $"{name}  PID {process.Id}" };
                        try { parts.Add("Session " + process.SessionId); } catch { }
                        try { parts.Add("Started " + process.StartTime.ToString("yyyy-MM-dd HH:mm:ss", System.Globalization.CultureInfo.InvariantCulture)); } catch { parts.Add("Started unreadable"); }
                        try { parts.Add(process.MainModule?.FileName ?? "Path unknown"); } catch { parts.Add("Path unreadable (other session / elevated as UI)"); }
                        if (process.Id == Environment.ProcessId)
                            parts.Add("← this is me");
                        lines.Add(string.Join(" · ", parts));
                    }
            }
            return lines;
        }
    }

    /// Log of finished documents, one JSON line per entry in one file per month.
    public sealed class ProcessingLog
    {
        readonly string folder;
        readonly object sync = new();
        public ProcessingLog(string root)
        {
            folder = Path.Combine(root, "Logs");
            Directory.CreateDirectory(Folder);
        }
        static readonly JsonSerializerOptions JsonOptions = new() { Converters = { new JsonStringEnumConverter() }, Encoder = JavaScriptEncoder.UnsafeRelaxedJsonEscaping };
        static readonly Regex MonthFilePattern = new(@"^\d{4}-\d{2}\.jsonl$");
        public string Folder => folder;
        /// Raised after <see cref="Add"/> has appended an entry to the file; subscribers on foreign threads must marshal themselves.
        public event Action<LogEntry>? EntryAdded;
        /// The current month's file.
        public string CurrentFile => Path.Combine(Folder, DateTime.Now.ToString("yyyy-MM") + ".jsonl");
        /// All monthly log files, ordered by name.
        public List<string> MonthFiles()
        {
            if (!Directory.Exists(Folder))
                return [];
            return Directory.GetFiles(Folder, "*.jsonl").Where(file => MonthFilePattern.IsMatch(Path.GetFileName(file)))
                .OrderBy(file => file).ToList();
        }
        /// Deletes the monthly log files whose entire month lies before today − retention days (at least 30 days).
        public int Prune(int retentionDays, DateTime? today = null)
        {
            var cutoff = (today ?? DateTime.Today).AddDays(-Math.Max(30, retentionDays));
            var deleted = 0;
            lock (sync)
                foreach (var file in MonthFiles())
                    if (DateTime.TryParseExact(Path.GetFileNameWithoutExtension(file), "yyyy-MM", System.Globalization.CultureInfo.InvariantCulture, System.Globalization.DateTimeStyles.None, out var month)
                        && month.AddMonths(1) <= cutoff)
                    {
                        try { File.Delete(file); deleted++; } catch { }
                    }
            return deleted;
        }
        /// Clears the entire log by deleting all monthly log files.
        public void Clear()
        {
            lock (sync)
                foreach (var file in MonthFiles())
                {
                    try { File.Delete(file); } catch { }
                }
        }
        /// Adds an entry to the current month's file.
        public void Add(LogEntry entry)
        {
            lock (sync)
                File.AppendAllText(CurrentFile, JsonSerializer.Serialize(entry, JsonOptions) + Environment.NewLine, new System.Text.UTF8Encoding(false));
            EntryAdded?.Invoke(entry);
        }
        /// Finds the newest exported entry of the profile with the same invoice number, or null.
        /// Invoice numbers are compared with only letters and digits kept, case-insensitive.
        public LogEntry? FindDelivered(string profile, string invoiceNo)
        {
            var wanted = NormalizeInvoiceNo(invoiceNo);
            if (wanted.Length == 0) return null;
            var entries = Read(int.MaxValue);
            for (var index = entries.Count - 1; index >= 0; index--)
            {
                var entry = entries[index];
                if (entry.Outcome == FileOutcome.Delivered && entry.Profile == profile && NormalizeInvoiceNo(entry.InvoiceNo) == wanted)
                    return entry;
            }
            return null;
        }
        static string NormalizeInvoiceNo(string invoiceNo)
            => Regex.Replace(invoiceNo ?? string.Empty, @"[\W_]", string.Empty).ToUpperInvariant();
        /// Reads the log — all monthly files in order; lines that do not parse are skipped.
        public List<LogEntry> Read(int maxEntries = 5000)
        {
            var entries = new List<LogEntry>();
            lock (sync)
            foreach (var file in MonthFiles())
                foreach (var line in File.ReadLines(file))
                {
                    if (line.Trim().Length == 0) continue;
                    try { var entry = JsonSerializer.Deserialize<LogEntry>(line, JsonOptions); if (entry is not null) entries.Add(entry); } catch { }
                }
            return entries.Count > maxEntries ? entries.Skip(entries.Count - maxEntries).ToList() : entries;
        }
    }
}
