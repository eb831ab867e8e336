using Decryption.Version4;
using MelroLia;
using Xunit;

namespace AZG.Tests.Licence;

public class LicenceTests
{
    private const string App = "Automatic ZUGFeRD Generator 1";

    private static string NewRoot()
    {
        string root = Path.Combine(Path.GetTempPath(), "azg-licence-" + Guid.NewGuid().ToString("N"));
        Directory.CreateDirectory(root);
        return root;
    }

    [Fact]
    public void DemoRunsThirtyDaysFromTheFirstRecordedUse()
    {
        string root = NewRoot();
        DateTime firstUse = DateTime.Now;
        var manager = new AXPLManager();
        manager.ReadLicenseFiles(root, false);

        Assert.Equal(30, manager.DemoDaysRemaining(App, firstUse));
        Assert.True(manager.IsValidOrInDemoPeriod(App, firstUse.AddDays(29)));
        Assert.False(manager.IsValidOrInDemoPeriod(App, firstUse.AddDays(30)));

        // the recorded first use counts on for the next start in the same data root
        var later = new AXPLManager();
        later.ReadLicenseFiles(root, false);
        Assert.Equal(20, later.DemoDaysRemaining(App, firstUse.AddDays(10)));
    }

    [Fact]
    public void ATypedKeyIsRefusedWithItsReason()
    {
        string root = NewRoot();
        File.WriteAllText(Path.Combine(root, "AutomaticZugferdGenerator.lic"), "AZG1-2345-6789-ABCD");
        var manager = new AXPLManager();
        bool changed = false;
        manager.LicenseChanged += (_, _) => changed = true;

        manager.ReadLicenseFilesAndNotify(root, forceServerRefresh: true);

        Assert.True(changed);
        Assert.False(manager.Valid);
        Assert.False(manager.IsPurchased);
        Assert.Equal(LicenseRejectReason.NoEntitlement, manager.LastRejectReason);
    }
}
