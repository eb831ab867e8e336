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

        string damaged = Path.Combine(env.Folder("Backups"), "damaged.zip");
        File.WriteAllText(damaged, "no zip");
        Assert.False(BackupManager.Restore(damaged, out error));
        Assert.StartsWith("Restore of the selected backup failed. The previous configuration was restored automatically", error);
    }
}
