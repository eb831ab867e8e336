using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Text.RegularExpressions;
using System.Threading;

namespace MelroLia
{
    #region Class ErrorLog

    /// <summary>
    /// Error log containing the errors that occured when AXParser for Outlook was running.
    /// </summary>
    public class ErrorLog
    {
        #region Constant

        private const string cFileName = "ErrorLog_{0}.json";
        /// <summary>
        /// How long to throttle the same error for
        /// </summary>
        public const int ThrottleIntervalMinutes = 15;

        private const int ThrottleCacheEvictionHours = 1;

        /// <summary>
        /// Number of days an error log entry is kept.
        /// </summary>
        public const int cRetentionDays = 7;

        private volatile bool _isLoaded = false;
        private readonly object _lock = new();
        private readonly Dictionary<string, DateTime> _lastLoggedErrors = new();

        // Async persistence plumbing. The save is coalesced: a single thread performs
        // the actual write, and concurrent callers merely flip a "pending" flag instead
        // of racing to the disk themselves. If new writes arrive during a write, the
        // flag stays set and the writing thread loops once more. The caller of Add()
        // never waits for another thread's write.
        private int _savePending = 0;            // 0 or 1, InterlockedExchange for atomicity
        private readonly object _saveLock = new();

        // Cross-process clear marker. Every process holds its own in-memory
        // ErrorLog.Instance whose content outlives a Clear() performed by another
        // process. Each Add() therefore re-reads IPCData.ErrorLogClearedUtc under _lock;
        // when it sees a marker change it has not applied yet, it drops the entries that
        // predate the marker from its in-memory state before mutating it.
        private DateTime _lastClearSeenUtc = DateTime.MinValue;
        private bool _clearMarkerInitialized;

        /// <summary>
        /// Disables loading and saving the log file, for tests.
        /// </summary>
        [Newtonsoft.Json.JsonIgnore]
        public bool DisableIOForTests;

        /// <summary>
        /// Clock source for occurrence timestamps; replaceable so tests can control time.
        /// </summary>
        [Newtonsoft.Json.JsonIgnore]
        public Func<DateTime> GetNow = () => DateTime.UtcNow;

        /// <summary>
        /// Last error message that could not be persisted to disk, or empty if the most
        /// recent save succeeded (or no save has been attempted yet).
        /// Not serialized - it is process-local state.
        /// </summary>
        [Newtonsoft.Json.JsonIgnore]
        public string LastSaveError { get; private set; } = string.Empty;

        #endregion 

        #region Constructor

        /// <summary>
        /// ErrorLog constructor.
        /// </summary>
        public ErrorLog()
        {
        }

#endregion 

        #region Static

        /// <summary>
        /// Singleton instance of this error log.
        /// </summary>
        public static readonly ErrorLog Instance = new ErrorLog();

        /// <summary>
        /// Whether or not to actually log errors.
        /// </summary>
        [Newtonsoft.Json.JsonIgnore]
        public static bool LogErrorsEnabled = true;

        #endregion

        #region Properties

        /// <summary>
        /// Log items.
        /// </summary>
        public List<ErrorLogItem> Items { get; set; } = new List<ErrorLogItem>();

        /// <summary>
        /// The application name.
        /// </summary>
        public ApplicationNames ApplicationName { get; set; }

        /// <summary>
        /// Enumeration with the available application names for which an error log file is created.
        /// </summary>
        public enum ApplicationNames
        {
            Main,
            Watcher,
            Processor,
            PostProcessor
        }

        #endregion

        /// <summary>
        /// Resets the in-memory state so the next Add() re-loads from disk.
        /// Unit tests that exercise Instance.Add need a clean slate: Instance is a
        /// process-wide static.
        /// </summary>
        public void ResetForTests()
        {
            lock (_lock)
            {
                Items.Clear();
                _lastLoggedErrors.Clear();
                _isLoaded = false;
            }
        }

        /// <summary>
        /// Add a log item.
        /// </summary>
        /// <param name="logItem">Log item.</param>
        public void Add(ErrorLogItem logItem)
        {
            if (!LogErrorsEnabled)
            {
                return;
            }

            if (logItem == null)
            {
                return;
            }

            // Redact sensitive details before anything is written to disk.
            logItem.ExceptionMessage = LogRedactor.Redact(logItem.ExceptionMessage);
            logItem.StackTrace = LogRedactor.Redact(logItem.StackTrace);

            if (string.IsNullOrEmpty(logItem.ApplicationVersion))
            {
                logItem.ApplicationVersion = GetCurrentVersion();
            }

            // The throttle fingerprint groups repeats of the same error.
            var errorKey = logItem.ThrottleSignature ?? string.Empty;

            // First Add(): each process holds its own singleton; load once so the persisted
            // entries are kept. Throttle state is rehydrated from the newest occurrence of
            // each persisted entry.
            if (!_isLoaded && !DisableIOForTests)
            {
                var persisted = Load(ApplicationName);
                lock (_lock)
                {
                    if (!_isLoaded)
                    {
                        Items = persisted.Items;
                        foreach (var existing in Items)
                        {
                            var signature = existing.ThrottleSignature ?? string.Empty;
                            if (!_lastLoggedErrors.TryGetValue(signature, out var t) ||
                                existing.OccurrenceTime > t)
                            {
                                _lastLoggedErrors[signature] = existing.OccurrenceTime;
                            }
                        }
                        _isLoaded = true;
                    }
                }
            }

            bool shouldSave = false;
            lock (_lock)
            {
                // Another process may have cleared the file while this process' in-memory copy
                // still holds those rows. Pick the marker up before this Add() mutates the
                // buffer, or the save below would restore the very rows the user cleared.
                HonorCrossProcessClearLocked();

                var now = GetNow();

                var logThisError = true;

                // Check if this error has been logged recently
                if (_lastLoggedErrors.TryGetValue(errorKey, out var lastLogged))
                {
                    if ((now - lastLogged).TotalMinutes < ThrottleIntervalMinutes)
                    {
                        // Find the most recent matching entry and increment its count
                        logThisError = false;
                        shouldSave = IncrementThrottledCounter(errorKey, now);
                    }
                }

                if (logThisError)
                {
                    // Update the last logged time for this error
                    _lastLoggedErrors[errorKey] = now;

                    // Clean up old entries (older than ThrottleCacheEvictionHours) to prevent memory leaks
                    var keysToRemove = _lastLoggedErrors
                        .Where(kvp => (now - kvp.Value).TotalHours > ThrottleCacheEvictionHours)
                        .Select(kvp => kvp.Key)
                        .ToList();
                    foreach (var key in keysToRemove)
                    {
                        _lastLoggedErrors.Remove(key);
                    }

                    logItem.ApplicationName = ApplicationName;
                    Items.Add(logItem);

                    // Remove the old items
                    Items.RemoveAll(l => (now - l.OccurrenceTime).TotalDays > cRetentionDays);

                    shouldSave = true;
                }
            }

            if (shouldSave && !DisableIOForTests)
            {
                // Write is coalesced; the caller never waits on the disk.
                SaveCoalesced();
            }
        }

        /// <summary>
        /// Debounced persist: multiple Add() calls arriving while a write is already in
        /// progress collapse to one extra follow-up write, and the caller never waits.
        /// </summary>
        private void SaveCoalesced()
        {
            Interlocked.Exchange(ref _savePending, 1);

            // Only one save at a time. If another thread is saving, it will observe the
            // pending flag when its current pass completes and loop once more.
            if (!Monitor.TryEnter(_saveLock))
            {
                return;
            }

            try
            {
                while (Interlocked.Exchange(ref _savePending, 0) == 1)
                {
                    // Take a consistent snapshot of Items/ApplicationName under _lock so
                    // the disk write does not serialize a list that other threads are
                    // concurrently mutating.
                    ErrorLog snapshot;
                    lock (_lock)
                    {
                        snapshot = new ErrorLog
                        {
                            ApplicationName = ApplicationName,
                            Items = new List<ErrorLogItem>(Items),
                        };
                    }

                    if (!snapshot.Save(ApplicationName, out var saveError) &&
                        !string.IsNullOrEmpty(saveError))
                    {
                        LastSaveError = saveError;
                    }
                    else
                    {
                        LastSaveError = string.Empty;
                    }
                }
            }
            finally
            {
                Monitor.Exit(_saveLock);
            }
        }

        /// <summary>
        /// Picks up a cross-process ErrorLog.Clear() that this process has not applied
        /// yet: any entries stamped at or before the marker are dropped and the
        /// throttle state is reset, so the caller's next Save() cannot undo the clear.
        /// Must be called while holding _lock.
        /// </summary>
        private void HonorCrossProcessClearLocked()
        {
            try
            {
                var clearedUtc = IPCData.ErrorLogClearedUtc;

                if (!_clearMarkerInitialized)
                {
                    // First Add() in this process: adopt the current marker as a baseline
                    // without touching the freshly loaded buffer.
                    _clearMarkerInitialized = true;
                    _lastClearSeenUtc = clearedUtc;
                    return;
                }

                if (clearedUtc <= _lastClearSeenUtc)
                {
                    return;
                }

                _lastClearSeenUtc = clearedUtc;
                Items.RemoveAll(l => l.OccurrenceTime <= clearedUtc);
                _lastLoggedErrors.Clear();
            }
            catch
            {
                // Marker reads are best-effort; never let bookkeeping break the Add() path.
            }
        }

        /// <summary>
        /// Fingerprint for error throttling: the topmost AXP call-stack frame
        /// (method-qualified) plus a normalised exception message.
        /// Transient details (file paths, GUIDs, quoted values, numbers) no longer
        /// split one logical failure into a growing series of distinct entries.
        /// </summary>
        public static string BuildThrottleSignature(string exceptionMessage, string stackTrace)
        {
            return GetTopStackFrame(stackTrace) + "|" + NormalizeVolatileTokens(exceptionMessage ?? string.Empty);
        }

        private static readonly string[] _ownCodeRoots =
        [
            CryptoConstants.AxpNamespaceRoot + ".",
            CryptoConstants.ParserNamespaceRoot + ".",
            CryptoConstants.ZugferdNamespaceRoot + ".",
        ];

        private static readonly Regex _reGuid = new Regex(@"\b[0-9a-fA-F]{8}-[0-9a-fA-F]{4}-[0-9a-fA-F]{4}-[0-9a-fA-F]{4}-[0-9a-fA-F]{12}\b", RegexOptions.Compiled);
        private static readonly Regex _rePath = new Regex(@"(?:[A-Za-z]:\\|\\\\|/)[^\s'""]+", RegexOptions.Compiled);
        private static readonly Regex _reQuotedSingle = new Regex(@"'[^']*'", RegexOptions.Compiled);
        private static readonly Regex _reQuotedDouble = new Regex(@"""[^""]*""", RegexOptions.Compiled);
        private static readonly Regex _reNumber = new Regex(@"\d+", RegexOptions.Compiled);

        private static string GetTopStackFrame(string stackTrace)
        {
            if (string.IsNullOrEmpty(stackTrace))
            {
                return string.Empty;
            }

            // Prefer the first AXP-owned frame; fall back to the very first frame when
            // the trace carries no AXP-owned code.
            var fallback = string.Empty;
            foreach (var rawLine in stackTrace.Split('\n'))
            {
                var line = rawLine.Trim();
                var prefixLength = line.StartsWith("at ") ? 3 : line.StartsWith("   at ") ? 4 : -1;
                if (prefixLength < 0)
                {
                    continue;
                }

                var method = line[prefixLength..];
                var parenthesis = method.IndexOf('(');
                if (parenthesis >= 0)
                {
                    method = method[..parenthesis];
                }
                method = method.Trim();

                if (method.Length == 0)
                {
                    continue;
                }
                if (fallback.Length == 0)
                {
                    fallback = method;
                }
                if (_ownCodeRoots.Any(r => method.StartsWith(r, StringComparison.Ordinal)))
                {
                    return method;
                }
            }

            return fallback;
        }

        private static string NormalizeVolatileTokens(string s)
        {
            s = _reGuid.Replace(s, "{guid}");
            s = _reQuotedSingle.Replace(s, "'{value}'");
            s = _reQuotedDouble.Replace(s, "\"{value}\"");
            s = _rePath.Replace(s, "{path}");
            s = _reNumber.Replace(s, "{n}");
            return s;
        }

        /// <summary>
        /// Bumps the counter on the most recent entry with the same signature and refreshes
        /// its LastOccurrenceTime. Returns false when no such entry exists.
        /// </summary>
        private bool IncrementThrottledCounter(string errorKey, DateTime now)
        {
            for (var i = Items.Count - 1; i >= 0; i--)
            {
                if (string.Equals(Items[i].ThrottleSignature, errorKey, StringComparison.Ordinal))
                {
                    Items[i].OccurrenceCount++;
                    Items[i].LastOccurrenceTime = now;
                    return true;
                }
            }
            return false;
        }

        /// <summary>
        /// Applies the 7-day retention policy to every persisted application log and
        /// refreshes the backups/ copies afterwards.
        /// </summary>
        /// <param name="nowUtc">Clock used to decide which entries have expired.</param>
        /// <returns>The total number of entries removed across all logs.</returns>
        public static int ApplyRetention(DateTime nowUtc)
        {
            var total = 0;

            foreach (ApplicationNames name in Enum.GetValues(typeof(ApplicationNames)))
            {
                try
                {
                    var path = GetFullPath(name);
                    if (!File.Exists(path))
                    {
                        continue;
                    }

                    var serializer = new Serializer(path);
                    if (!serializer.Load<ErrorLog>(out var log) || log == null)
                    {
                        continue;
                    }

                    var before = log.Items.Count;
                    log.Items.RemoveAll(l => (nowUtc - TimeHelper.ToUtc(l.OccurrenceTime)).TotalDays > cRetentionDays);

                    if (log.Items.Count < before)
                    {
                        log.ApplicationName = name;
                        if (!log.Save(name, out _))
                        {
                            continue;
                        }

                        total += before - log.Items.Count;
                    }

                    RefreshBackupCopy(name);
                }
                catch
                {
                    // Retention is best-effort housekeeping; a log that cannot be read or
                    // written right now is simply handled again on the next call.
                }
            }

            return total;
        }

        /// <summary>
        /// Re-copies an application error log to backups/ when a backup copy exists,
        /// so an out-of-band cleanup does not leave a stale backup behind.
        /// </summary>
        private static void RefreshBackupCopy(ApplicationNames applicationName)
        {
            try
            {
                var path = GetFullPath(applicationName);
                var backupPath = Path.Combine(Path.GetDirectoryName(path) ?? string.Empty, "backups", Path.GetFileName(path));

                if (File.Exists(path) && File.Exists(backupPath))
                {
                    File.Copy(path, backupPath, true);
                }
            }
            catch
            {
                // Best-effort.
            }
        }

        /// <summary>
        /// Removes details of all existing errors.
        /// </summary>
        public static bool Clear()
        {
            var message = string.Empty;

            // Multiple Processors could access the same error log file at the same time.
            // If the file is locked, try again a few times.
            for (var tries = 0; tries < 10; tries++)
            {
                try
                {
                    foreach (ApplicationNames applicationName in Enum.GetValues(typeof(ApplicationNames)))
                    {
                        var errorLog = Load(applicationName);
                        errorLog.ApplicationName = applicationName;
                        errorLog.Items.Clear();

                        // Save and use backup
                        if (!errorLog.Save(applicationName, out var saveError) && !string.IsNullOrEmpty(saveError))
                        {
                            message += $"{saveError} ";
                        }
                        else
                        {
                            // Force the backup copy so it matches the freshly emptied log.
                            RefreshBackupCopy(applicationName);
                        }
                    }

                    // Publish a cross-process "cleared" marker *before* dropping the
                    // in-memory state, so any Add() that sneaks in between observes the
                    // marker and cannot write back the rows that were just removed.
                    // The marker is best-effort: the on-disk clear above already happened.
                    var clearedUtc = DateTime.UtcNow;
                    try
                    {
                        IPCData.ErrorLogClearedUtc = clearedUtc;
                    }
                    catch
                    {
                        // Publishing the marker is not required for the clear itself.
                    }

                    lock (Instance._lock)
                    {
                        Instance.Items.Clear();
                        Instance._isLoaded = false;
                        Instance._lastLoggedErrors.Clear();
                        Instance._lastClearSeenUtc = clearedUtc;
                        Instance._clearMarkerInitialized = true;
                        Instance.LastSaveError = message.TrimEnd(' ', ';');
                    }

                    return string.IsNullOrEmpty(message);
                }
                catch
                {
                    // File is locked, wait a moment and try again.
                    System.Threading.Thread.Sleep(100);
                    continue;
                }
            }

            return false;

        }

        private static string GetFullPath(ApplicationNames applicationName)
        {
            return AppData.GetAppDataPath(string.Format(cFileName, applicationName));
        }

        /// <summary>
        /// Load the error log.
        /// </summary>
        /// <param name="applicationName">The application for Which to load the error log.</param>
        public static ErrorLog Load(ApplicationNames applicationName)
        {
            var errorLog = new ErrorLog();

            try
            {
                var serializer = new Serializer(GetFullPath(applicationName));

                if (serializer.Load<ErrorLog>(out errorLog))
                {
                    errorLog.Items.RemoveAll(l => (DateTime.UtcNow - l.OccurrenceTime).TotalDays > cRetentionDays);
                }
            }
            catch (Exception exc)
            {
                errorLog = new ErrorLog();
                var loadErrorItem = new ErrorLogItem(exc, string.Empty)
                {
                    ApplicationName = applicationName
                };
                loadErrorItem.ExceptionMessage = LogRedactor.Redact(loadErrorItem.ExceptionMessage);
                loadErrorItem.StackTrace = LogRedactor.Redact(loadErrorItem.StackTrace);
                errorLog.Items.Add(loadErrorItem);
            }

            return errorLog ?? new ErrorLog();
        }

        /// <summary>
        /// Save the error log.
        /// </summary>
        /// <param name="applicationName">The application for Which to save the error log.</param>
        public void Save(ApplicationNames applicationName)
        {
            _ = Save(applicationName, out _);
        }

        /// <summary>
        /// Save the error log and report whether the write actually succeeded.
        /// On failure, <paramref name="errorMessage"/> describes why.
        /// </summary>
        /// <param name="applicationName">The application whose error log to save.</param>
        /// <param name="errorMessage">Non-empty on failure, empty on success.</param>
        /// <returns>True when the write succeeded; false when it failed.</returns>
        public bool Save(ApplicationNames applicationName, out string errorMessage)
        {
            var serializer = new Serializer(GetFullPath(applicationName));

            return serializer.TrySave(this, out errorMessage);
        }

        /// <summary>
        /// Get version as string from current assembly.
        /// </summary>
        public static string GetCurrentVersion()
        {
            var version = typeof(ErrorLog).Assembly.GetName().Version;

            return version != null ?
                   $"{version.Major}.{version.Minor}.{version.Build}" :
                   2.ToString();
        }

        /// <summary>
        /// Returns the name of the error report file, with a filesystem-safe timestamp.
        /// </summary>
        /// <returns>A file name (no directory).</returns>
        public static string GetErrorReportFileName()
        {
            return GetErrorReportFileName(false);
        }

        public static string GetErrorReportFileName(bool includeMachineName)
        {
            string machinePart = string.Empty;
            if (includeMachineName)
            {
                try
                {
                    machinePart = "-" + System.Environment.MachineName;
                }
                catch
                {
                    // Omit the component rather than failing report generation outright.
                }
            }

            return $"{SharedGlobalStrings.ErrorReportFileName}-{GetCurrentVersion()}-{SharedGlobalStrings.GetCurrentDateStringFilesystemPath()}{machinePart}.txt";
        }

        /// <summary>
        /// Write a text file to the Desktop containing combined information of the error logs.
        /// </summary>
        /// <param name="exception">The last error to show.</param>
        /// <param name="profiles">Loaded profiles — when supplied, effective config-version summaries and gate reasons are embedded.</param>
        public static void WriteErrorReport(Exception exception = null, IReadOnlyList<Profile> profiles = null)
        {
            WriteErrorReport(exception, profiles, null);
        }

        /// <summary>The newest occurrence timestamp (UTC) across all four application logs, or DateTime.MinValue when all are empty or unreadable.</summary>
        public static DateTime GetNewestEntryUtc()
        {
            var newest = DateTime.MinValue;
            foreach (ApplicationNames name in Enum.GetValues(typeof(ApplicationNames)))
            {
                try
                {
                    var errorLog = Load(name);
                    foreach (var item in errorLog.Items)
                    {
                        var occurrenceUtc = GetLatestOccurrenceUtc(item);
                        if (occurrenceUtc > newest)
                        {
                            newest = occurrenceUtc;
                        }
                    }
                }
                catch
                {
                    // Best-effort: an unreadable log simply does not contribute to the newest-entry stamp.
                }
            }
            return newest;
        }

        public static DateTime GetLatestOccurrenceUtc(ErrorLogItem item)
        {
            if (item == null)
            {
                return DateTime.MinValue;
            }

            var occurrence = TimeHelper.ToUtc(item.OccurrenceTime);
            if (item.LastOccurrenceTime == DateTime.MinValue)
            {
                return occurrence;
            }

            var lastOccurrence = TimeHelper.ToUtc(item.LastOccurrenceTime);
            return lastOccurrence > occurrence ? lastOccurrence : occurrence;
        }

        /// <summary>
        /// Resolve a target path to a concrete file path. Empty -> Desktop default; an existing
        /// directory, a trailing separator or a path without extension -> joined with the
        /// timestamped name; anything else -> a file path, with the containing directory
        /// created on demand.
        /// </summary>
        public static string ResolveErrorReportPath(string targetPath)
        {
            if (string.IsNullOrWhiteSpace(targetPath))
            {
                return Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.Desktop), GetErrorReportFileName());
            }

            targetPath = targetPath.Trim();

            bool targetIsDirectory = targetPath.EndsWith(Path.DirectorySeparatorChar) ||
                                     targetPath.EndsWith(Path.AltDirectorySeparatorChar) ||
                                     Directory.Exists(targetPath) ||
                                     !Path.HasExtension(targetPath);
            if (targetIsDirectory)
            {
                Directory.CreateDirectory(targetPath);
                return Path.Combine(targetPath, GetErrorReportFileName(true));
            }

            string containingDir = Path.GetDirectoryName(targetPath);
            if (!string.IsNullOrEmpty(containingDir))
            {
                Directory.CreateDirectory(containingDir);
            }
            return targetPath;
        }

        /// <summary>
        /// Write a text file to the Desktop — or to <paramref name="targetPath"/> when given —
        /// containing combined information of the error logs.
        /// </summary>
        /// <param name="exception">The last error to show.</param>
        /// <param name="profiles">Loaded profiles — when supplied, effective config-version summaries and gate reasons are embedded.</param>
        /// <param name="targetPath">Optional output override (file path or directory); null/empty/whitespace keeps the Desktop default.</param>
        /// <returns>The full path of the written file.</returns>
        public static string WriteErrorReport(Exception exception, IReadOnlyList<Profile> profiles, string targetPath)
        {
            if (exception != null)
            {
                Instance.Add(new ErrorLogItem(exception, string.Empty));
            }

            string fullPath = ResolveErrorReportPath(targetPath);

            var info = $"{SharedGlobalStrings.AppVersion}: {GetCurrentVersion()}{Environment.NewLine}" +
                       BuildVersionHistorySection() + Environment.NewLine;

            string configOverview;
            try
            {
                configOverview = SupportConfigSummary.BuildConfigOverview(profiles);
            }
            catch (Exception configEx)
            {
                configOverview = $"Config versions + gate reasons: unavailable ({configEx.Message}){Environment.NewLine}";
            }
            configOverview = "===== CONFIG VERSIONS / GATE REASONS =====" + Environment.NewLine +
                             configOverview +
                             "=====" + Environment.NewLine + Environment.NewLine;

            var mainErrorLog = GetLogItemsSerialized(ApplicationNames.Main);
            var watcherErrorLog = GetLogItemsSerialized(ApplicationNames.Watcher);
            var processorErrorLog = GetLogItemsSerialized(ApplicationNames.Processor);
            var postProcessorErrorLog = GetLogItemsSerialized(ApplicationNames.PostProcessor);
            var diagnosticsExcerpt = BuildDiagnosticsExcerptSection();

            // Flushed to disk so the report survives a sudden power loss.
            FileHelper.WriteAllTextFlushed(fullPath,
                info + configOverview + mainErrorLog + watcherErrorLog + processorErrorLog + postProcessorErrorLog + diagnosticsExcerpt);
            return fullPath;
        }

        /// <summary>Labelled version-history section for the support report.</summary>
        public static string BuildVersionHistorySection(string historyPath = null)
        {
            try
            {
                var history = ProgramVersionHistory.Load(historyPath);
                if (history.Entries.Count == 0)
                {
                    return string.Empty;
                }

                var text = history.ToText(GetCurrentVersion(), "current",
                    time => TimeHelper.ToLocal(time).ToString("", CultureInfo.InvariantCulture), 3);
                return "===== VERSION HISTORY =====" + Environment.NewLine + text + Environment.NewLine;
            }
            catch (Exception ex)
            {
                return $"Version history: unavailable ({ex.Message}){Environment.NewLine}";
            }
        }

        private static string BuildDiagnosticsExcerptSection()
        {
            try
            {
                return DiagnosticsLogExcerpt.BuildReportSections(AppData.GetAppDataDirectory(), DateTime.Now, TimeSpan.FromHours(48), 3000);
            }
            catch (Exception exc)
            {
                return $"Diagnostics log excerpt: unavailable ({exc.Message}){Environment.NewLine}";
            }
        }

        private static string GetLogItemsSerialized(ApplicationNames applicationName)
        {
            var output = $"===== {applicationName} ERROR LOG =====" +
                Environment.NewLine +
                Newtonsoft.Json.JsonConvert.SerializeObject(CondenseForReport(Load(applicationName).Items), Newtonsoft.Json.Formatting.Indented).
                    Replace(@"\r\n", Environment.NewLine.PadRight(23, ' ')) + Environment.NewLine +
                $"===== END {applicationName} ERROR LOG =====" +
                Environment.NewLine +
                Environment.NewLine;

            return output;
        }

        /// <summary>
        /// Collapses items that are really one problem for support-report purposes, reusing
        /// <see cref="BuildThrottleSignature"/> on the exception message. Copies only; on-disk
        /// error logs are untouched. Occurrence counts are summed, first/last-seen times are
        /// widened, the newest version is kept and the longest stack trace is kept as the
        /// representative.
        /// </summary>
        public static List<ErrorLogItem> CondenseForReport(IEnumerable<ErrorLogItem> items)
        {
            var condensed = new List<ErrorLogItem>();
            if (items == null)
            {
                return condensed;
            }

            var byKey = new Dictionary<string, ErrorLogItem>(StringComparer.Ordinal);
            foreach (var item in items)
            {
                if (item == null)
                {
                    continue;
                }

                string key;
                try
                {
                    key = BuildThrottleSignature(item.ExceptionMessage ?? string.Empty, string.Empty);
                }
                catch
                {
                    // A bad signature must never drop an entry — each ungroupable item is
                    // its own representative.
                    key = Guid.NewGuid().ToString();
                }

                var itemLast = item.LastOccurrenceTime == DateTime.MinValue
                    ? item.OccurrenceTime
                    : item.LastOccurrenceTime;

                if (!byKey.TryGetValue(key, out var representative))
                {
                    representative = new ErrorLogItem
                    {
                        ApplicationName = item.ApplicationName,
                        OccurrenceTime = item.OccurrenceTime,
                        ExceptionMessage = item.ExceptionMessage,
                        StackTrace = item.StackTrace,
                        ApplicationVersion = item.ApplicationVersion,
                        OccurrenceCount = item.OccurrenceCount,
                        LastOccurrenceTime = item.LastOccurrenceTime,
                    };
                    byKey[key] = representative;
                    condensed.Add(representative);
                }
                else
                {
                    representative.OccurrenceCount += item.OccurrenceCount;

                    if (item.OccurrenceTime < representative.OccurrenceTime)
                    {
                        representative.OccurrenceTime = item.OccurrenceTime;
                    }

                    var representativeLast = representative.LastOccurrenceTime == DateTime.MinValue
                        ? representative.OccurrenceTime
                        : representative.LastOccurrenceTime;
                    if (itemLast > representativeLast)
                    {
                        representative.LastOccurrenceTime = itemLast;
                    }

                    // Keep the most useful fingerprint: the newest version that produced
                    // this entry, and the longest (most diagnostic) stack trace seen.
                    if (ProgramVersionHistory.CompareVersions(item.ApplicationVersion, representative.ApplicationVersion) > 0)
                    {
                        representative.ApplicationVersion = item.ApplicationVersion;
                    }
                    if ((item.StackTrace?.Length ?? 0) > (representative.StackTrace?.Length ?? 0))
                    {
                        representative.StackTrace = item.StackTrace;
                    }
                }
            }

            return condensed;
        }
    }

    #endregion
}
