using InvoiceCore;
using s2industries.ZUGFeRD;
using Xunit;

namespace AZG.Tests.Pdf;

/// <summary>The invoice visualisation lays the XML out on a sheet and exports it to PDF.</summary>
public class VisualReceiptTests
{
    [Fact]
    public void VisualisationPdfShowsPartiesAndLines()
    {
        var invoice = InvoiceDescriptor.CreateInvoice("R-2024-0815", new DateTime(2024, 5, 2), CurrencyCodes.EUR, "");
        invoice.SetSeller("Muster Haustechnik GmbH", "10115", "Berlin", "Hauptstr. 1", CountryCodes.DE);
        invoice.SetBuyer("Kunde AG", "80331", "München", "Marienplatz 2", CountryCodes.DE);
        invoice.AddTradeLineItem("1", "Heizungswartung", 250m, QuantityCodes.H87, null, null, null, 2m, 500m,
            TaxTypes.VAT, TaxCategoryCodes.S, 19m);
        invoice.AddApplicableTradeTax(500m, 19m, 95m, TaxTypes.VAT, TaxCategoryCodes.S);
        invoice.SetTotals(500m, null, null, 500m, 95m, 595m, null, 595m);
        var xml = new MemoryStream();
        invoice.Save(xml, ZUGFeRDVersion.Version23, Profile.EN16931);
        var target = Path.Combine(Path.GetTempPath(), $"azg-visual-{Guid.NewGuid():N}.pdf");
        try
        {
            Assert.True(VisualReceipt.TryCreate(xml.ToArray(), target, "Eingangsstempel", out var error), error);

            using var pdf = UglyToad.PdfPig.PdfDocument.Open(target);
            var text = string.Join(" ", pdf.GetPages().Select(p => string.Join(" ", p.GetWords().Select(w => w.Text))));
            foreach (var expected in new[] { "Muster", "Kunde", "Heizungswartung", "Stück", "250.00 500.00" })
                Assert.True(text.Contains(expected), expected + " not in: " + text);
        }
        finally
        {
            File.Delete(target);
        }
    }
}
