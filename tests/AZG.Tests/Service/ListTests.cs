using MelroLia;
using Xunit;

namespace AZG.Tests.Service;

[Collection("Service")]
public class ListTests(ServiceRoot env)
{
    [Fact]
    public void QueryList_GivesSearchValueAndResultPairs_AndAMissingFileIsNamed()
    {
        string path = Path.Combine(env.Folder("Listen"), "kunden.csv");
        File.WriteAllText(path, "Kundennr;E-Mail\r\n10001;anna@example.org\r\n10002;bernd@example.org\r\n");
        var list = new DynamicQueryList { Name = "Kunden", Path = path, ListSeparator = ";", HasHeader = true };

        Assert.Equal(new[] { ("10001", "anna@example.org"), ("10002", "bernd@example.org") }, ListReader.GetListEntriesForQuery(list));
        Assert.Equal(new[] { "anna@example.org", "bernd@example.org" }, ListReader.GetListEntriesWithResultFieldOnly(list));

        list.Path = Path.Combine(env.Root, "fehlt.csv");
        var error = Assert.Throws<FileNotFoundException>(() => ListReader.GetListEntriesForQuery(list));
        Assert.StartsWith("Die Liste >Kunden< ist nicht versorgt.", error.Message);
    }

    [Fact]
    public void PlaceholderImport_CollectsStoragePathsOfAllProfiles_AndFindsThem()
    {
        Profile WithMoves(string name, params string[] folders)
        {
            var profile = new Profile { General = { Name = name } };
            foreach (string folder in folders)
                profile.Tasks.List.Add(new TaskSettingsMove { StorageManager = { FixedPath = folder } });
            return profile;
        }

        var sources = PlaceholderImport.CollectSources([WithMoves("Lieferanten", "/archiv/lief", "/archiv/alt"), WithMoves("Eingang", "/eingang/ok")], PlaceholderImportField.Folder, null);

        Assert.Equal(new[] { "Eingang: Move /eingang/ok", "Lieferanten: Move #1 /archiv/lief", "Lieferanten: Move #2 /archiv/alt" },
            sources.Select(s => $"{s.ProfileName}: {s.TaskLabel} {s.Value}"));
        Assert.Equal(2, PlaceholderImport.Filter(sources, "lieferanten archiv").Count);
    }

    [Fact]
    public void DriveTable_ResolvesMappedPaths_InTheErrorReportToo_AndATableThatCannotBeSavedIsLogged()
    {
        string table = Path.Combine(env.AppData, "DriveMappings.json");
        File.WriteAllText(table, """{"Mappings":{"i":"\\\\srv\\rechnungen\\"}}""");
        DriveMappingResolver.Instance.Initialize(isInteractive: false);

        Assert.Equal(@"\\srv\rechnungen\Archiv\RE-4711.pdf", DriveMappingResolver.Instance.Resolve(@"i:\Archiv\RE-4711.pdf"));
        Assert.True(AppData.IsNetworkPath(@"I:\Archiv"));
        Assert.Contains(@"I: = \\srv\rechnungen", File.ReadAllText(ErrorLog.WriteErrorReport(null, null, env.Folder("Reports"))));

        File.Delete(table);
        Directory.CreateDirectory(table);
        DriveMappingResolver.Instance.RefreshFromSystemAndPersist();
        Directory.Delete(table);
        Assert.Contains(ErrorLog.Instance.Items, item => item.ExceptionMessage.StartsWith("Failed to atomically save DriveMappings.json: "));
    }
}
