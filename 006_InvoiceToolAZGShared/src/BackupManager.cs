#nullable enable
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Text.Json;

namespace PrisaRel;

// Operations over the local data folder: write a new ZIP backup, restore one
// into the data folder, and build a support/diagnostics backup. All file I/O
// and folder selection lives here; the packing of one ZIP is BackupArchiver.
//
//   backups folder = configured Folder, otherwise default <root>\Backups
//   new file       = Backup yyyy-MM-dd HH-mm-ss (MaxCount newest are kept)
//   before restore = the current folder contents as a PreRestore safety copy
//                    in the same folder

public static class BackupManager
{
    /// <summary>Wildcard for the backup ZIPs in the configured folder.</summary>
    public static string FilePattern => "Backup *.azgbackup";

    public static string DefaultFolder(string root) => Path.Combine(root, "Backups");

    /// <summary>Configured folder, falling back to the default one.</summary>
    public static string ResolveFolder(string root, BackupOptions o) =>
        string.IsNullOrWhiteSpace(o.Folder) ? DefaultFolder(root) : o.Folder;

    public static string FileNameFor(DateTime now) => "Backup " + now.ToString(BackupRetention.DateFormat, CultureInfo.InvariantCulture) + ".azgbackup";

    /// <summary>Where a pre-restore safety copy of the current data goes.</summary>
    public static string PreRestoreZipPath(string root, BackupOptions o) => Path.Combine(ResolveFolder(root, o), "PreRestore.azgbackup");

    /// <summary>Automatic / manual backup into the configured folder.
    /// updateStamp also stores the time of this backup as the last automatic
    /// one. MaxCount newest are kept; older .azgbackup files are removed.</summary>
    public static bool CreateBackup(string root, BackupOptions o, bool updateStamp, out string result)
    {
        try
        {
            var folder = ResolveFolder(root, o);
            var zipPath = Path.Combine(folder, FileNameFor(DateTime.Now));
            var skipped = new List<string>();
            BackupArchiver.Create(root, new ProfileStore(root).Load(), zipPath, support: false, skipped: skipped);
            if (skipped.Count > 0)
            {
                // A set that is missing a core file cannot be restored. Fail
                // instead of reporting a "success", and delete the unusable set:
                // only the newest N sets are kept, so leaving a broken one
                // behind would push working older sets out.
                if (BackupArchiver.ContainsCoreFile(skipped))
                {
                    try { File.Delete(zipPath); } catch { }
                    result = Texts.BackupIncomplete + string.Join(", ", skipped);
                    ErrorLog.Write(Texts.BackupIncompleteRemoved + result);
                    return false;
                }
                ErrorLog.Write(Texts.BackupFilesMissing + string.Join(", ", skipped));
            }
            BackupRetention.RemoveOutdated(folder, o.MaxCount);
            if (updateStamp)
            {
                // Re-read before saving so the stored change stamp is kept.
                var state = BackupState.Load(root);
                state.LastAutoBackupUtc = DateTime.UtcNow;
                state.Save(root);
            }
            result = zipPath;
            return true;
        }
        catch (Exception ex)
        {
            ErrorLog.Write(Texts.CouldNotCreateBackup, ex);
            result = (ex.InnerException ?? ex).Message;
            return false;
        }
    }

    /// <summary>Support package: one ZIP with the data and (optionally) the
    /// diagnostics of the installed program.</summary>
    public static bool CreateSupportBackup(string root, string zipPath, out string error, string? diagnostics = null)
    {
        error = string.Empty;
        try
        {
            BackupArchiver.Create(root, new ProfileStore(root).Load(), zipPath, support: true, diagnostics: diagnostics);
            return true;
        }
        catch (Exception ex)
        {
            ErrorLog.Write(Texts.CouldNotCreateSupportBackup, ex);
            error = (ex.InnerException ?? ex).Message;
            return false;
        }
    }

    /// <summary>After the manifest check the current contents of the folder are
    /// kept as a safety copy in the backup folder, then the backup replaces
    /// them. On failure the safety copy is restored.</summary>
    public static bool Restore(string root, BackupOptions o, string zipPath, out string error)
    {
        error = string.Empty;
        string? copy = null;
        try
        {
            var manifest = BackupArchiver.ReadManifest(zipPath);
            if (manifest is null)
            {
                error = Texts.NotValidBackupManifest;
                return false;
            }
            if (!string.Equals(manifest.Product, ProfileIO.AppName, StringComparison.Ordinal))
            {
                error = string.Format(Texts.BackupNotForProductFmt, manifest.Product, ProfileIO.AppName);
                return false;
            }
            if (manifest.Support)
            {
                error = Texts.SupportBackupNotRestorable;
                return false;
            }
            var safetyZip = PreRestoreZipPath(root, o);
            // Restoring the safety copy itself: read it from a copy, since the
            // new safety copy is written to the same path.
            if (string.Equals(Path.GetFullPath(zipPath), Path.GetFullPath(safetyZip), StringComparison.OrdinalIgnoreCase))
            {
                copy = Path.Combine(Path.GetTempPath(), Path.GetRandomFileName());
                File.Copy(zipPath, copy);
                zipPath = copy;
            }
            BackupManifest safety;
            try
            {
                var skipped = new List<string>();
                safety = BackupArchiver.Create(root, new ProfileStore(root).Load(), safetyZip, support: false, skipped: skipped);
                // A safety copy missing a core file cannot replace the current
                // data — abort instead of going on with a safety copy that
                // would be useless for going back.
                if (BackupArchiver.ContainsCoreFile(skipped))
                {
                    error = Texts.SafetyBackupIncomplete + string.Join(", ", skipped) + Texts.SafetyBackupIncompleteSuffix;
                    ErrorLog.Write(Texts.RestoreCanceledNoSafety + error);
                    return false;
                }
            }
            catch (Exception ex)
            {
                // No safety copy -> no restore: the backup would overwrite the
                // current data with nothing to go back to.
                ErrorLog.Write(Texts.RestoreCanceledNoSafetyCopy, ex);
                error = Texts.NoSafetyCopy + (ex.InnerException ?? ex).Message;
                return false;
            }
            try
            {
                BackupArchiver.Restore(zipPath, root, manifest);
            }
            catch (Exception ex)
            {
                ErrorLog.Write(Texts.RestoreFailedSafetyRestore, ex);
                try
                {
                    BackupArchiver.Restore(safetyZip, root, safety);
                    error = Texts.RestoreFailedBackKept + (ex.InnerException ?? ex).Message;
                }
                catch (Exception rev)
                {
                    ErrorLog.Write(Texts.SafetyRestoreFailed, rev);
                    error = Texts.RestoreFailedSafetyFailed + safetyZip + Texts.RestoreFailedSafetyFailedMid + (ex.InnerException ?? ex).Message;
                }
                return false;
            }
            return true;
        }
        catch (Exception ex)
        {
            ErrorLog.Write(Texts.RestoreFailedSafetyRestore, ex);
            error = (ex.InnerException ?? ex).Message;
            return false;
        }
        finally
        {
            if (copy != null) try { File.Delete(copy); } catch { }
        }
    }
}
