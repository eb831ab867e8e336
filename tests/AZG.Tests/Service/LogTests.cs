using MelroLia;
using Newtonsoft.Json;
using Xunit;

namespace AZG.Tests.Service;

[Collection("Service")]
public class LogTests(ServiceRoot env)
{
    private sealed record Row(string Seller, string Status) : ILogSearchRecord
    {
        public string GetSearchText(LogSearchField field) => field switch
        {
            LogSearchField.Seller => Seller,
            LogSearchField.Status => Status,
            _ => Seller + " " + Status,
        };
    }

    [Fact]
    public void LogSearch_Hits_SecretsAreRedacted_AndOldEntriesGo()
    {
        var rows = new[] { new Row("Muster GmbH", "Erfolgreich"), new Row("Muster AG", "Fehler"), new Row("Beispiel KG", "Erfolgreich") };
        var query = LogSearchQuery.Parse("lieferant:Muster und nicht status:Fehler", false);
        Assert.Equal(new[] { rows[0] }, rows.Where(query.Matches));
        Assert.Equal(1, LogTabAutoSelect.PickSingleHitTab(true, 0, 1));
        Assert.NotNull(LogSearchQuery.Parse("Muster(", true).RegexError);

        string redacted = LogRedactor.Redact("Anmeldung anna@example.org password=geheim fehlgeschlagen");
        Assert.DoesNotContain("geheim", redacted);
        Assert.DoesNotContain("anna", redacted);

        using var db = new InvoiceFileInfosDatabase(Path.Combine(env.Folder("Diagnose"), "InvoiceFileInfos.db"));
        foreach (var (id, day) in new[] { (1, 1), (2, 28) })
        {
            var info = new InvoiceFileInfo { ProcessedItems = { new ProcessedItem { TimeStamp = new DateTime(2026, 2, day) } } };
            db.AddOrUpdate(id, JsonConvert.SerializeObject(info, Serializer.JsonSettings), "h" + id, "k" + id, "", "");
        }
        Assert.Equal(1, LogRetention.Prune(db, new DateTime(2026, 2, 15)));
        Assert.Equal(2, Assert.Single(db.GetAll()).id);
    }
}
