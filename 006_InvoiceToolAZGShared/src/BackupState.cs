#nullable enable
using System;
using System.IO;
using System.Text;
using System.Text.Json;

namespace PrisaRel;

// BackupState.json in the data folder: when the last automatic backup ran and
// when the invoice profiles were last changed. Saved via a temporary file that
// then replaces the old one.

public sealed class BackupState
{
    public const string FileName = "BackupState.json";

    public DateTime LastAutoBackupUtc { get; set; } = DateTime.MinValue;
    public DateTime LastProfileChangeUtc { get; set; } = DateTime.MinValue;

    public static string PathIn(string root) => Path.Combine(root, FileName);

    public static BackupState Load(string root)
    {
        // A missing, unreadable or malformed file gives a fresh state with MinValue times, read as
        // never backed up.
        try
        {
            var path = PathIn(root);
            if (File.Exists(path))
                return JsonSerializer.Deserialize<BackupState>(File.ReadAllText(path)) ?? new BackupState();
        }
        catch { }
        return new BackupState();
    }

    public void Save(string root)
    {
        Directory.CreateDirectory(root);
        var path = PathIn(root);
        var tmp = path + ".tmp";
        // Written without a BOM.
        File.WriteAllText(tmp, JsonSerializer.Serialize(this, new JsonSerializerOptions { WriteIndented = true }), new UTF8Encoding(false));
        // Moving the finished .tmp over the old file means a crash mid-write leaves the previous
        // BackupState.json in place.
        File.Move(tmp, path, overwrite: true);
    }
}
