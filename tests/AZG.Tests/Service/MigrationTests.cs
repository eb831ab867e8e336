using MelroLia;
using Xunit;

namespace AZG.Tests.Service;

[Collection("Service")]
public class MigrationTests(ServiceRoot env)
{
    private const string V1Profiles = """
        {"MaxProfileId":3,"List":[{"General":{"Id":3,"Name":"Lieferant A"},
          "Groups":{"Rename":{"XmlSupplierRename":{"Active":"Backup","StorageManager":{"Filename":"{FileName}_neu"}}}}}]}
        """;

    [Fact]
    public void V1Profile_IsConvertedIntoParts_OnMigrationAndImport()
    {
        string v1 = env.Folder("V1");
        File.WriteAllText(Path.Combine(v1, "Profiles.json"), V1Profiles);
        string v2 = env.Folder("V2");

        V1MigrationResult result = V1AppDataMigrator.Migrate(v1, v2, copyRegistry: false);

        Assert.True(result.ProfilesConverted, string.Join("; ", result.Errors));
        Assert.Equal((2, 1), (result.ConvertedProfileCount, result.SplitProfileCount));
        Assert.True(new Serializer(Path.Combine(v2, "Profiles.json")).Load(out Profiles converted));
        Assert.Equal(new[] { (ProcessingMode.PdfExtractedXml, 3), (ProcessingMode.Xml, 4) }, converted.List.Select(p => (p.General.ProcessingMode, p.General.Id)));
        Assert.All(converted.List, p => Assert.Equal("{FileName}_neu", Assert.IsType<TaskSettingsRename>(Assert.Single(p.Tasks.List)).StorageManager.Filename));

        Assert.True(ProfileImportReader.TryRead(Path.Combine(v1, "Profiles.json"), out var groups, out string error), error);
        Assert.Equal(2, Assert.Single(groups).Parts.Count);
        File.WriteAllText(Path.Combine(v1, "leer.json"), "{}");
        Assert.False(ProfileImportReader.TryRead(Path.Combine(v1, "leer.json"), out _, out error));
        Assert.Equal("The machting profile file contains no profiles", error);
    }
}
