/*
 * Translates drive-letter paths into UNC paths using a process-wide table of drive letter to UNC
 * root, kept in memory and shared through DriveMappings.json in the application data folder.
 * Initialize loads that file and, in interactive processes, queries letters A to Z through
 * WNetGetConnection, then saves the result only when it differs. Resolve and GetMappingsSnapshot
 * first call MaybeReloadIfStale, which compares the file's write time at most every three seconds
 * and reloads on a change, so processes that never query the system still receive tables written
 * by others. The map is replaced as a whole under one lock. TestMode turns off system queries and
 * file access, and the testing hooks supply tables without the WinAPI.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Runtime.InteropServices;
using System.Text;


namespace MelroLia
{
  public sealed class DriveMappingResolver
  {
    /// <summary>
    /// Guards _map, _isInteractive and the check and refresh timestamps; file I/O and the WinAPI
    /// query run outside it.
    /// </summary>
    private readonly object _lock = new object();
    /// <summary>
    /// Replaced as a whole and never changed in place, so copying it under the lock always yields a
    /// consistent table.
    /// </summary>
    private Dictionary<string, string> _map = new Dictionary<string, string>(StringComparer.OrdinalIgnoreCase);
    private bool _isInteractive;
    /// <summary>
    /// The file's write time as last seen by this process; any other value on disk triggers a
    /// reload.
    /// </summary>
    private DateTime _lastKnownFileWriteUtc = DateTime.MinValue;
    /// <summary>
    /// Throttles MaybeReloadIfStale to one file check per three seconds.
    /// </summary>
    private DateTime _lastFileCheckAttemptUtc = DateTime.MinValue;
    /// <summary>
    /// Both RefreshFromSystemAndPersist and RefreshFromSystemIfDue set this, so any refresh
    /// restarts the interval.
    /// </summary>
    private DateTime _lastRefreshAttemptUtc = DateTime.MinValue;

    // When true, no system query and no file access take place.
    public static bool TestMode { get; set; } = false;

    // When set, replaces the system query for drive mappings.
    public static Func<Dictionary<string, string>> SystemQueryOverrideForTesting { get; set; } = null;

    [DllImport("mpr.dll", EntryPoint = "WNetGetConnectionW", CharSet = CharSet.Unicode, SetLastError = true)]
    private static extern int WNetGetConnection(string localName, [Out] StringBuilder remoteName, ref int length);

    /// <summary>
    /// Lazy creates exactly one instance per process, thread-safely, on the first access to
    /// Instance.
    /// </summary>
    private static readonly Lazy<DriveMappingResolver> _instance = new Lazy<DriveMappingResolver>(() => new DriveMappingResolver());

    public static DriveMappingResolver Instance => _instance.Value;

    private DriveMappingResolver() { }

    /// <summary>
    /// Set once per process. Controls whether refreshes may query the system.
    /// </summary>
    public void Initialize(bool isInteractive)
    {
      lock (_lock) _isInteractive = isInteractive;

      if (TestMode) return; // do NOT touch real JSON in tests

      // Loading the file first gives every process the persisted table; the interactive refresh
      // then replaces it with live data.
      LoadFromFile();

      if (isInteractive)
        RefreshFromSystemAndPersist();
    }

    public bool IsInteractive
    {
      get { lock (_lock) return _isInteractive; }
    }

    public Dictionary<string, string> GetMappingsSnapshot()
    {
      MaybeReloadIfStale();

      // A copy is returned so callers can enumerate it while refreshes swap the map.
      lock (_lock)
        return new Dictionary<string, string>(_map, StringComparer.OrdinalIgnoreCase);
    }

    /// <summary>
    /// Returns an UNC-translated path if the root is a mapped drive; otherwise returns original.
    /// Example: I:\Foo\Bar.zap -> \\server\share\Foo\Bar.zap
    /// Only supports drive-letter roots like "X:" (not "\\server\share" roots).
    /// </summary>
    public string Resolve(string path)
    {
      if (string.IsNullOrEmpty(path) || path.Length < 2)
        return path;

      // Must start with a letter followed by a colon. If not, return unchanged.
      if (!char.IsLetter(path[0]) || path[1] != ':')
        return path;

      // Change detection before attempting resolution
      MaybeReloadIfStale();

      string drive = (char.ToUpperInvariant(path[0]) + ":");
      string uncRoot;
      lock (_lock)
      {
        // A letter with no entry, or with an empty value, leaves the path unchanged.
        if (!_map.TryGetValue(drive, out uncRoot) || string.IsNullOrEmpty(uncRoot))
          return path;
      }

      string remainder = path.Substring(2); // strip "X:"

      // Avoid "\\\\server..."
      if (remainder.Length == 0)
        return uncRoot;

      // A drive-relative path such as "I:Foo" gets a backslash inserted and becomes the UNC root
      // plus "\Foo"; a leading forward slash is kept as it is.
      if (remainder[0] != '\\' && remainder[0] != '/')
        remainder = "\\" + remainder;

      return uncRoot + remainder;
    }

    public void RefreshFromSystemAndPersist()
    {
      if (TestMode) return;

      try
      {
        // The query runs before taking the lock, so the lock is not held during the WinAPI calls.
        var fresh = BuildFreshMappingsFromSystem();

        lock (_lock)
        {
          _lastRefreshAttemptUtc = DateTime.UtcNow;
          // Keys and values compare case-insensitively, so a change only in letter case replaces
          // the map but is not saved.
          var changed = !MapsEqual(_map, fresh);
          _map = fresh;

          // Skipping the write for an unchanged table keeps the file's write time stable, so other
          // processes do not reload.
          if (!changed)
            return;
        }

        var data = new DriveMappingsData
        {
          LastRefreshUtc = DateTime.UtcNow
        };

        foreach (var kv in fresh)
          data.Mappings[kv.Key] = kv.Value;

        string path = AppData.GetAppDataPath("DriveMappings.json");
        var ser = new Serializer(path);

        // A failed save is only logged; the in-memory map already holds the new table.
        if (!ser.TrySave(data, out string error))
        {
          ErrorLog.Instance.Add(new ErrorLogItem(
            new Exception("Failed to atomically save DriveMappings.json: " + error),
            string.Empty));
        }

        // Recording this process's own write time stops the next MaybeReloadIfStale from reloading
        // the file it just wrote.
        UpdateLastKnownFileWriteTime(path);
      }
      catch (Exception ex)
      {
        // Exceptions are logged and not rethrown, so a refresh never fails its caller.
        ErrorLog.Instance.Add(new ErrorLogItem(ex, string.Empty));
      }
    }

    public void SetMappingsForTesting(Dictionary<string, string> mappings)
    {
      // Normalize the same way you do in system refresh/load
      var normalized = new Dictionary<string, string>(StringComparer.OrdinalIgnoreCase);
      if (mappings != null)
      {
        foreach (var kv in mappings)
        {
          if (string.IsNullOrEmpty(kv.Key)) continue;
          if (string.IsNullOrEmpty(kv.Value)) continue;

          // Keys and values are normalized the same way as file and system tables; a null argument
          // leaves an empty map.
          normalized[NormalizeKey(kv.Key)] = kv.Value.TrimEnd('\\', '/');
        }
      }

      lock (_lock)
        _map = normalized;
    }

    private void LoadFromFile()
    {
      try
      {
        string path = AppData.GetAppDataPath("DriveMappings.json");

        if (new Serializer(path).Load(out DriveMappingsData data))
        {
          // If Load fails or yields no dictionary, the current map stays as it was.
          if (data?.Mappings != null)
          {
            var newMap = new Dictionary<string, string>(StringComparer.OrdinalIgnoreCase);
            foreach (var kv in data.Mappings)
            {
              if (string.IsNullOrEmpty(kv.Key)) continue;
              if (string.IsNullOrEmpty(kv.Value)) continue;
              // Example: key "c:\" with value "\\host\share\" is stored as "C:" mapped to
              // "\\host\share".
              newMap[NormalizeKey(kv.Key)] = kv.Value.TrimEnd('\\', '/');
            }

            lock (_lock) _map = newMap;
          }
        }

        // This also runs when Load returns false, so an unreadable file is not tried again until
        // its write time changes.
        UpdateLastKnownFileWriteTime(path);
      }
      catch
      {
        // Ignore (cleanServer/worker must continue with empty map)
      }
    }

    private void MaybeReloadIfStale()
    {
      if (TestMode) return;

      DateTime now = DateTime.UtcNow;
      lock (_lock)
      {
        // Checking and stamping under the lock means concurrent callers within three seconds skip
        // the file check.
        if ((now - _lastFileCheckAttemptUtc).TotalSeconds < 3.0)
          return;
        _lastFileCheckAttemptUtc = now;
      }

      string path;
      try
      {
        path = AppData.GetAppDataPath("DriveMappings.json");
        if (!File.Exists(path))
          return;

        DateTime current = File.GetLastWriteTimeUtc(path);
        // Any difference, earlier or later, counts as a change.
        if (current == _lastKnownFileWriteUtc)
          return;

        // LoadFromFile also records the new write time, so the next check sees no change.
        LoadFromFile();
      }
      catch
      {
        // Shared file changes happen concurrently across server and clients.
      }
    }

    private void UpdateLastKnownFileWriteTime(string path)
    {
      try
      {
        // A missing file records MinValue, so when the file appears later its write time differs
        // and it gets loaded.
        _lastKnownFileWriteUtc = File.Exists(path)
          ? File.GetLastWriteTimeUtc(path)
          : DateTime.MinValue;
      }
      catch
      {
        _lastKnownFileWriteUtc = DateTime.MinValue;
      }
    }

    public static bool MapsEqual(Dictionary<string, string> a, Dictionary<string, string> b)
    {
      // Two nulls count as equal; one null against a dictionary counts as different.
      if (a == null || b == null) return ReferenceEquals(a, b);
      if (a.Count != b.Count) return false;

      foreach (var kv in a)
      {
        if (!b.TryGetValue(kv.Key, out var bv)) return false;
        if (!string.Equals(bv, kv.Value, StringComparison.OrdinalIgnoreCase)) return false;
      }
      return true;
    }

    private static Dictionary<string, string> BuildFreshMappingsFromSystem()
    {
      var fresh = new Dictionary<string, string>(StringComparer.OrdinalIgnoreCase);

      // Testing override: if set, do NOT call WinAPI
      var overrideFn = SystemQueryOverrideForTesting;
      if (overrideFn != null)
      {
        // A null result from the override is treated as an empty table.
        var map = overrideFn() ?? new Dictionary<string, string>();
        foreach (var kv in map)
        {
          if (string.IsNullOrEmpty(kv.Key)) continue;
          if (string.IsNullOrEmpty(kv.Value)) continue;

          var key = NormalizeKey(kv.Key);
          fresh[key] = kv.Value.TrimEnd('\\', '/');
        }
        return fresh;
      }

      // Real system query
      for (char c = 'A'; c <= 'Z'; c++)
      {
        string drive = c + ":";

        string unc = TryGetUncRoot(drive);
        if (!string.IsNullOrEmpty(unc))
          fresh[drive] = unc;
      }

      return fresh;
    }

    private static string TryGetUncRoot(string driveLetterAndColon)
    {
      try
      {
        // Starts with a 512-character buffer; on ERROR_MORE_DATA the API puts the needed length in
        // len and the call is retried once with that size.
        var sb = new StringBuilder(512);
        int len = sb.Capacity;

        int rc = WNetGetConnection(driveLetterAndColon, sb, ref len);

        // 234 = ERROR_MORE_DATA
        if (rc == 234)
        {
          sb = new StringBuilder(len);
          rc = WNetGetConnection(driveLetterAndColon, sb, ref len);
        }

        // 0 = NO_ERROR, 1201 = ERROR_CONNECTION_UNAVAIL
        if (rc == 0 || rc == 1201)
        {
          // A disconnected but remembered drive still reports its remote name, so it stays mapped;
          // only names that begin with two backslashes are accepted.
          var uncRoot = sb.ToString();
          if (!string.IsNullOrWhiteSpace(uncRoot) &&
              uncRoot.StartsWith(@"\\", StringComparison.Ordinal))
          {
            return uncRoot.TrimEnd('\\', '/');
          }
        }
      }
      catch
      {
        // Network/provider query failure should not break Resolve()
      }

      return null;
    }

    /// <summary>
    /// Returns the last write time of AppData/DriveMappings.json, or null if config is unresolved or file doesn't exist yet.
    /// </summary>
    public static DateTime? GetStoredTableTime()
    {
      try
      {
        string path = AppData.GetAppDataPath("DriveMappings.json");

        // Unlike the change check, which uses UTC, this returns local time.
        return File.Exists(path) ? (DateTime?)File.GetLastWriteTime(path) : null;
      }
      catch
      {
        return null;
      }
    }

    public static List<VisibleDrive> QueryVisibleDrives()
    {
      // A-Z drive icons visible to current user (mapped + local + others)
      var list = new List<VisibleDrive>();

      // A drive is listed when DriveInfo reports a root directory or the WinAPI reports a UNC
      // root, so disconnected mapped drives appear too.
      for (char c = 'A'; c <= 'Z'; c++)
      {
        DriveType type = DriveType.NoRootDirectory;
        // An error from DriveInfo leaves the type as NoRootDirectory.
        try { type = new DriveInfo(c.ToString()).DriveType; } catch { }

        var letter = c + ":";
        var unc = TryGetUncRoot(letter); // may be null/empty for local drives
        if (type != DriveType.NoRootDirectory || !string.IsNullOrEmpty(unc))
        {
          // Note: type tells you NoRootDirectory/Fixed/Network/Removable etc.
          list.Add(new VisibleDrive
          {
            Letter = letter,
            Type = type,
            UncRoot = unc ?? string.Empty
          });
        }
      }
      return list;
    }

    public bool RefreshFromSystemIfDue(TimeSpan minInterval)
    {
      if (TestMode) return false;

      // Only used in normal app runtime contexts
      lock (_lock)
      {
        // Non-interactive processes never query the system here and depend on the file.
        if (!_isInteractive) return false;
        if ((DateTime.UtcNow - _lastRefreshAttemptUtc) < minInterval) return false;
        // Setting this before the refresh makes concurrent callers within the interval return
        // false instead of refreshing twice.
        _lastRefreshAttemptUtc = DateTime.UtcNow;
      }

      RefreshFromSystemAndPersist();
      // True means a refresh ran, not that the table changed or was saved.
      return true;
    }

    private static string NormalizeKey(string k)
    {
      k = k?.Trim() ?? string.Empty;

      // Normalize "C" or "C:" or "C:\" -> "C:"
      if (k.Length >= 1 && char.IsLetter(k[0]))
        return char.ToUpperInvariant(k[0]) + ":";

      return k;
    }
  }
}
