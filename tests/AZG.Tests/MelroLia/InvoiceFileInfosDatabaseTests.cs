using MelroLia;
using Xunit;

namespace AZG.Tests.MelroLia;

public class InvoiceFileInfosDatabaseTests
{
    [Fact]
    public void Rows_AreFoundByProcessedTime_SlimmedAndDeleted()
    {
        string dir = Path.Combine(Path.GetTempPath(), "azg-ifi-" + Guid.NewGuid().ToString("N"));
        Directory.CreateDirectory(dir);
        try
        {
            using (var db = new InvoiceFileInfosDatabase(Path.Combine(dir, "InvoiceFileInfos.db")))
            {
                db.AddOrUpdate(1, "{\"Id\":1,\"Validation\":{\"Status\":\"Invalid\",\"Findings\":[{\"Rule\":\"BR-01\"}]}}", "h1", "k1", "2025-01-10 08:00:00.000", "2025-01-10 08:00:00.000", "Invalid");
                db.AddOrUpdate(2, "{\"Id\":2}", "h2", "k2", "2025-03-01 08:00:00.000", "2025-03-01 08:00:00.000");

                Assert.Equal(2, db.GetMaxId());
                Assert.Equal(new[] { 2 }, db.GetProcessedSince("2025-02-01 00:00:00.000").Select(r => r.id));
                Assert.Contains((1, "h1", "k1"), db.GetIndex());

                Assert.Equal(1, db.SlimJson("2025-02-01 00:00:00.000"));
                Assert.Equal("{\"Id\":1,\"Validation\":{\"Status\":\"Invalid\"}}", db.TryGetJson(1));

                db.DeleteWhere(new[] { 1 });
                Assert.Equal(1, db.GetCount());
            }
        }
        finally
        {
            Directory.Delete(dir, true);
        }
    }
}
