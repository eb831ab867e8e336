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
}
