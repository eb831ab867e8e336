/*
 * Decides whether a profile file holds version 1 profiles by parsing it as JSON and asking
 * V1ProfileConverter. Each verdict is cached per path, ignoring case, until the file's last write
 * time or size changes. CheckCentralFile adds a remembered per-path flag on top, so the central
 * path keeps its last known answer while neither it nor its fallback can be read. One lock guards
 * all shared state.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Text;
using Newtonsoft.Json.Linq;

namespace MelroLia;

/// <summary>
/// Erkennt, ob eine Profildatei Profile im Format der Version 1 enthält.
/// Das Ergebnis wird je Datei anhand von Änderungszeit und Größe zwischengespeichert.
/// </summary>
public static class CentralProfileFile
{
    private static readonly object Sync = new object();
    /// <summary>
    /// Keyed by path ignoring case. An entry is reused only while both the write time and the
    /// length still match the file on disk.
    /// </summary>
    private static readonly Dictionary<string, CacheEntry> cache = new(StringComparer.OrdinalIgnoreCase);
    /// <summary>
    /// Central paths whose last readable check, of the central or the fallback file, found version
    /// 1 profiles.
    /// </summary>
    private static readonly HashSet<string> v1Files = new(StringComparer.OrdinalIgnoreCase);

    public static bool IsVersion1File(string path)
        => TryGetFileInfo(path, out bool isV1) && isV1;

    /// <summary>
    /// true, wenn die zentrale Datei — oder, falls sie nicht lesbar ist, die
    /// Ausweichdatei — Version-1-Profile enthält. Ist keine der beiden lesbar,
    /// gilt das zuletzt für die zentrale Datei ermittelte Ergebnis.
    /// </summary>
    public static bool CheckCentralFile(string centralPath, string fallbackPath)
    {
        if (string.IsNullOrWhiteSpace(centralPath))
            return false;

        var exists = TryGetFileInfo(centralPath, out bool isV1);
        if (!exists)
            exists = TryGetFileInfo(fallbackPath, out isV1);

        lock (Sync)
        {
            // Example: the central file is missing and the fallback holds version 1 profiles, so
            // the central path is recorded. If both files later vanish, true is still returned.
            if (!exists) return v1Files.Contains(centralPath);
            if (isV1) v1Files.Add(centralPath);
            else v1Files.Remove(centralPath);
            return isV1;
        }
    }

    public static void ResetForTests()
    {
        lock (Sync)
        {
            cache.Clear();
            v1Files.Clear();
        }
    }

    private static bool TryGetFileInfo(string file, out bool isVersion1)
    {
        isVersion1 = false;
        if (string.IsNullOrWhiteSpace(file))
            return false;

        try
        {
            var info = new FileInfo(file);
            if (!info.Exists)
                return false;

            var timestamp = info.LastWriteTimeUtc;
            var size = info.Length;
            lock (Sync)
            {
                if (cache.TryGetValue(file, out var cached) &&
                    cached.LastWriteTimeUtc == timestamp &&
                    cached.Size == size)
                {
                    isVersion1 = cached.IsVersion1;
                    return true;
                }
            }

            // The file is read and parsed outside the lock, so concurrent callers may both
            // classify it. The later cache write wins.
            isVersion1 = ClassifyContent(File.ReadAllText(file, Encoding.UTF8));
            lock (Sync)
            {
                cache[file] = new CacheEntry
                {
                    LastWriteTimeUtc = timestamp,
                    Size = size,
                    IsVersion1 = isVersion1
                };
            }
            return true;
        }
        catch
        {
            isVersion1 = false;
            return false;
        }
    }

    /// <summary>
    /// Empty text or invalid JSON gives false, yet the file still counts as readable.
    /// CheckCentralFile then clears its remembered flag.
    /// </summary>
    private static bool ClassifyContent(string content)
    {
        if (string.IsNullOrWhiteSpace(content))
            return false;

        try
        {
            return V1ProfileConverter.ContainsV1Profiles(JToken.Parse(content));
        }
        catch
        {
            return false;
        }
    }

    private sealed class CacheEntry
    {
        public DateTime LastWriteTimeUtc;
        public long Size;
        public bool IsVersion1;
    }
}
