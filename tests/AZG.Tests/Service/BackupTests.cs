using MelroLia;
using Xunit;

namespace AZG.Tests.Service;

[Collection("Service")]
public class BackupTests(ServiceRoot env)
{
    [Fact]
    public void Backup_IsRestored_AndADamagedZipRollsBack()
    {
        File.WriteAllText(Path.Combine(env.AppData, "Users.json"), "{\"Name\":\"Anna\"}");
        Directory.CreateDirectory(Path.Combine(env.AppData, "Profiles"));
        File.WriteAllText(Path.Combine(env.AppData, "Profiles", "Eingang.json"), "{\"Active\":true}");
        File.WriteAllText(Path.Combine(env.AppData, "JobState.json"), "{}");
        var options = new OptionsBackup { BackupDirectory = env.Folder("Backups") };

        Assert.True(BackupManager.CreateBackup(options, true, out string zip), zip);
        File.WriteAllText(Path.Combine(env.AppData, "Users.json"), "{\"Name\":\"Bernd\"}");
        File.Delete(Path.Combine(env.AppData, "Profiles", "Eingang.json"));

        Assert.True(BackupManager.Restore(zip, out string error), error);
        Assert.Equal("{\"Name\":\"Anna\"}", File.ReadAllText(Path.Combine(env.AppData, "Users.json")));
        Assert.True(File.Exists(Path.Combine(env.AppData, "Profiles", "Eingang.json")));
        Assert.False(File.Exists(Path.Combine(env.AppData, "JobState.json")));
        Assert.NotEqual(DateTime.MinValue, BackupState.Load().LastAutoBackupUtc);
        // the snapshot taken before the restore brings the data back that it holds
        Assert.True(BackupManager.Restore(BackupManager.GetPreRestoreZipPath(Options.Instance.Backup), out error), error);
        Assert.Equal("{\"Name\":\"Bernd\"}", File.ReadAllText(Path.Combine(env.AppData, "Users.json")));

        string damaged = Path.Combine(env.Folder("Backups"), "damaged.zip");
        File.WriteAllText(damaged, "no zip");
        Assert.False(BackupManager.Restore(damaged, out error));
        Assert.StartsWith("Restore of the selected backup failed. The previous configuration was restored automatically", error);
    }

    [Fact]
    public void TheSafetyCopyOfARestoreCanBeRestored()
    {
        string root = Directory.CreateTempSubdirectory("azg-bk-").FullName;
        var options = new PrisaRel.BackupOptions { Folder = root + "-backups" };
        File.WriteAllText(Path.Combine(root, "a.txt"), "old");
        Assert.True(PrisaRel.BackupManager.CreateBackup(root, options, false, out string zip), zip);
        File.WriteAllText(Path.Combine(root, "a.txt"), "new");
        Assert.True(PrisaRel.BackupManager.Restore(root, options, zip, out string error), error);
        Assert.True(PrisaRel.BackupManager.Restore(root, options, PrisaRel.BackupManager.PreRestoreZipPath(root, options), out error), error);
        Assert.Equal("new", File.ReadAllText(Path.Combine(root, "a.txt")));
    }
}
