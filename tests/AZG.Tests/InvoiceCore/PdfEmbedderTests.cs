using InvoiceCore;
using s2industries.ZUGFeRD;
using Xunit;

namespace AZG.Tests.InvoiceCore;

/// <summary>The invoice XML goes into a PDF/A-3b and its seller is read back (also from a bare XML).</summary>
public class PdfEmbedderTests
{
    [Fact]
    public void EmbeddedInvoiceGivesBackItsSeller()
    {
        Patagames.Pdf.Net.PdfCommon.Initialize(null, null, null);
        var folder = Directory.CreateTempSubdirectory("azg-embed-").FullName;
        try
        {
            var source = Path.Combine(folder, "rechnung.pdf");
            using (var pdf = new PdfSharp.Pdf.PdfDocument())
            {
                pdf.AddPage();
                pdf.Save(source);
            }
            var model = new InvoiceModel { InvoiceNo = "RE-1", InvoiceDate = new DateTime(2026, 12, 1), BuyerName = "Kunde AG", BuyerPostcode = "80331", BuyerCity = "München" };
            model.Lines.Add(new InvoiceLine { Pos = "1", Name = "Beratung", UnitPrice = 100m, LineTotal = 100m, TaxRate = 19m });
            model.Compute();
            var seller = new SellerConfig { Name = "Muster GmbH", Postcode = "10115", City = "Berlin", VatId = "DE123456789", Iban = "DE02120300000000202051" };

            var descriptor = ZugferdMapper.Build(model, seller, false, null, null);
            var result = PdfEmbedder.Embed(source, descriptor, Profile.EN16931, Path.Combine(folder, "zugferd.pdf"));

            Assert.True(result.PdfA, result.Failure);
            var read = PdfEmbedder.SellerFromFile(result.TargetPdf);
            Assert.Equal(("Muster GmbH", "DE123456789", "DE02120300000000202051"), (read?.Name, read?.VatId, read?.Iban));
            Assert.Null(PdfEmbedder.TryLoadEmbedded(Path.Combine(folder, "fehlt.pdf"), out var error));
            Assert.False(string.IsNullOrEmpty(error));
            // the master-data page also takes the seller from a bare invoice XML; an unreadable one gives none
            var xml = Path.Combine(folder, "rechnung.xml");
            File.WriteAllBytes(xml, ZugferdMapper.ToXml(descriptor, Profile.EN16931));
            var fromXml = PdfEmbedder.SellerFromFile(xml);
            Assert.Equal(("Muster GmbH", "10115", "DE123456789"), (fromXml?.Name, fromXml?.Postcode, fromXml?.VatId));
            File.WriteAllText(xml, "<kein-xml");
            Assert.Null(PdfEmbedder.SellerFromFile(xml));
        }
        finally
        {
            Directory.Delete(folder, true);
        }
    }

}
