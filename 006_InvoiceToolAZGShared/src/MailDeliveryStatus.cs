/*
 * Keeps a running record of outgoing-mail failures as a JSON file in the root's DATA.Folder.
 * Failed loads the record or starts a new one, updates it and rewrites it, Clear deletes it, and
 * Read loads it. Failed and Clear share a lock, Read does not, and all three swallow exceptions.
 */
using System;
using System.IO;
using System.Text.Json;

namespace PrisaRel;

/// <summary>
/// Reads and writes the outgoing-mail failure state.
/// </summary>
public static class MailDeliveryStatus
{
    /// <summary>
    /// This lock serializes Failed and Clear only among threads of this process.
    /// </summary>
    private static readonly Object _gate = new Object();

    private static readonly JsonSerializerOptions _json = new JsonSerializerOptions { WriteIndented = true };

    public static String FilePath(String root)
    {
        return Path.Combine(root, DATA.Folder, "Mail.state.json");
    }

    public static void Failed(String root, String error, DateTime? nowUtc = null)
    {
        try
        {
            lock (_gate)
            {
                DateTime now = nowUtc ?? DateTime.UtcNow;
                // A missing or unreadable file starts a new record; e.g. three calls without Clear
                // give Failures 3 with the first call's time kept.
                MailDeliveryState state = Read(root) ??
                    new MailDeliveryState { FirstFailureUtc = now };
                state.LastFailureUtc = now;
                state.Failures++;
                state.LastError = error ?? String.Empty;
                String target = FilePath(root);
                Directory.CreateDirectory(Path.GetDirectoryName(target));
                // The full text goes to a .tmp sibling first and replaces the target only once
                // written; UTF8Encoding(false) omits a byte-order mark.
                File.WriteAllText(target + ".tmp", JsonSerializer.Serialize(state, _json),
                    new System.Text.UTF8Encoding(false));
                File.Move(target + ".tmp", target, true);
            }
        }
        catch
        {
            // Monitoring must never take down the caller.
        }
    }

    public static void Clear(String root)
    {
        try
        {
            lock (_gate)
            {
                String target = FilePath(root);

                if (File.Exists(target))
                    File.Delete(target);
            }
        }
        catch
        {
            // Monitoring may be stale, but the caller is never broken by it.
        }
    }

    public static MailDeliveryState Read(String root)
    {
        try
        {
            String target = FilePath(root);

            return File.Exists(target)
                ? JsonSerializer.Deserialize<MailDeliveryState>(File.ReadAllText(target), _json)
                : null;
        }
        catch
        {
            // Parse and I/O failures look like no file, so the next Failed restarts the count.
            return null;
        }
    }
}
