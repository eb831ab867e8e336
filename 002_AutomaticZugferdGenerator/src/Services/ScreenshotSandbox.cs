/*
 * Makes a throwaway copy of a data folder in the temp directory and later deletes it. Create first
 * removes old sandboxes left by earlier runs. It then copies the source into a folder named after
 * the current process id and remembers that path for Remove. The sandbox path is held in one
 * static field, so a later Create replaces what Remove will delete.
 */
using System;
using System.IO;

namespace AutomaticZugferdGenerator.Services;

public static class ScreenshotSandbox
{
    private const string Prefix = "AZG-Screenshot-Sandbox-";
    private static string? _path;
    /// <summary>
    /// Compared case-insensitively against the names of the source root's direct subdirectories
    /// only. Files, and directories deeper down, are always copied.
    /// </summary>
    private static readonly string[] Skip =
    {
        "settings.json",
        "scripts",
        "storage_profiles.json"
    };

    public static string Create(string sourceRoot)
    {
        try
        {
            RemoveStale();
            // With process id 4242 the folder is "AZG-Screenshot-Sandbox-4242" under the temp
            // path. A leftover folder with that name is wiped first.
            var target = Path.Combine(Path.GetTempPath(), Prefix + Environment.ProcessId);
            if (Directory.Exists(target))
                Directory.Delete(target, true);
            Directory.CreateDirectory(target);
            if (Directory.Exists(sourceRoot))
                Copy(sourceRoot, target, top: true);
            _path = target;
            return target;
        }
        catch
        {
            // On any failure the caller gets the source root itself back, and _path keeps its
            // previous value.
            return sourceRoot;
        }
    }

    public static void Remove()
    {
        try
        {
            // Errors while deleting are swallowed, so Remove never throws.
            if (_path is not null && Directory.Exists(_path))
                Directory.Delete(_path, true);
        }
        catch
        {
        }
    }

    private static void RemoveStale()
    {
        foreach (var directory in Directory.GetDirectories(Path.GetTempPath(), Prefix + "*"))
        {
            try
            {
                // Only sandboxes whose last write time is more than one hour old are deleted. A
                // failure on one folder does not stop the loop.
                if (Directory.GetLastWriteTimeUtc(directory) < DateTime.UtcNow.AddHours(-1))
                    Directory.Delete(directory, true);
            }
            catch
            {
            }
        }
    }

    private static void Copy(string source, string target, bool top)
    {
        foreach (var file in Directory.GetFiles(source))
            File.Copy(file, Path.Combine(target, Path.GetFileName(file)), true);
        foreach (var directory in Directory.GetDirectories(source))
        {
            var name = Path.GetFileName(directory);
            // The top flag is true only for the first level, so Skip is not applied in nested
            // folders.
            if (top && Array.Exists(Skip, item => string.Equals(item, name, StringComparison.OrdinalIgnoreCase)))
                continue;
            var nested = Path.Combine(target, name);
            Directory.CreateDirectory(nested);
            Copy(directory, nested, false);
        }
    }
}
