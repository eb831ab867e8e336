using System.Xml.Linq;
using InvoiceCore;
using s2industries.ZUGFeRD;
using Xunit;

namespace AZG.Tests.InvoiceCore;

/// <summary>The CII mapping and the invoice comparison of InvoiceCore.</summary>
public class InvoiceCoreTests
{
    [Fact]
    public void MapperWritesModelAsCiiAndComparerFindsChangedTotal()
    {
        var xml = XDocument.Load(new MemoryStream(ZugferdMapper.ToXml(Build(100m), Profile.EN16931)));
        XNamespace ram = "urn:un:unece:uncefact:data:standard:ReusableAggregateBusinessInformationEntity:100";
        XNamespace rsm = "urn:un:unece:uncefact:data:standard:CrossIndustryInvoice:100";
        Assert.Equal("RE-2026-7", xml.Descendants(rsm + "ExchangedDocument").Single().Element(ram + "ID")!.Value);
        Assert.Equal(119m, decimal.Parse(xml.Descendants(ram + "GrandTotalAmount").Single().Value, System.Globalization.CultureInfo.InvariantCulture));

        var differences = InvoiceComparer.Compare(Build(100m), Build(90m)).Where(field => !field.Ok).Select(field => field.Field).ToList();
        Assert.Contains("Rechnungsbetrag", differences);
        Assert.DoesNotContain("Rechnungsnummer", differences);
    }

    [Fact]
    public void TextCheckNamesTheValueMissingOnThePage()
    {
        var model = new InvoiceModel { InvoiceNo = "RE-2026-7", InvoiceDate = new DateTime(2026, 12, 1) };
        model.Lines.Add(new InvoiceLine { Pos = "1", Name = "Beratung", UnitPrice = 1000m, LineTotal = 1000m, TaxRate = 19m });
        model.Compute();
        var page = TextCheck.Normalize("Rechnung RE-2026-7 vom 01.12.2026\u00A0 Netto 1.000,00 EUR");

        Assert.Equal(new[] { "Bruttobetrag: fehlt im gerenderten Text, sollte 1.190,00 sein" }, TextCheck.Check(model, page));
        Assert.True(TextCheck.ValueOnText("1.000,00; 2026-12-01", page));
    }

    [Fact]
    public void TextCheckFindsASlashDateUnderTheGermanCulture()
    {
        var culture = System.Globalization.CultureInfo.CurrentCulture;
        System.Globalization.CultureInfo.CurrentCulture = System.Globalization.CultureInfo.GetCultureInfo("de-DE");
        try
        {
            var model = new InvoiceModel { InvoiceNo = "RE-2026-7", InvoiceDate = new DateTime(2026, 12, 8) };
            Assert.DoesNotContain(TextCheck.Check(model, TextCheck.Normalize("Invoice RE-2026-7 Date 08/12/2026")), issue => issue.StartsWith("Rechnungsdatum"));
        }
        finally { System.Globalization.CultureInfo.CurrentCulture = culture; }
    }

    [Fact]
    public void SignedAndProtectedPdfsAreRecognised()
    {
        var file = Path.GetTempFileName();
        try
        {
            File.WriteAllText(file, "%PDF-1.7\n1 0 obj << /Type /Sig /ByteRange [0 10 20 30] >> endobj\ntrailer << /Encrypt 2 0 R >>");
            Assert.Equal((true, true), PdfFileMarkers.Read(file));
            Assert.Equal((false, false), PdfFileMarkers.Read(file + ".fehlt"));
            // a password-protected PDF as PDFsharp writes it: the note the pipeline adds to its PDF/A output
            using (var pdf = new PdfSharp.Pdf.PdfDocument())
            {
                pdf.AddPage();
                pdf.SecuritySettings.UserPassword = "geheim";
                pdf.Save(file);
            }
            Assert.Equal((false, true), PdfFileMarkers.Read(file));
            Assert.Equal(new[] { "Ein Kennwortschutz der Eingabe bleibt in der Ausgabe nicht erhalten." }, PdfFileMarkers.NotesForEmbeddedOutput(file));
        }
        finally
        {
            File.Delete(file);
        }
    }

    [Fact]
    public void TypeCodesAreNumeric()
    {
        Assert.Equal("326 (PartialInvoice)", InvoiceTypeCodes.Describe(InvoiceType.PartialInvoice));
    }

    private static InvoiceDescriptor Build(decimal amount)
    {
        var model = new InvoiceModel
        {
            InvoiceNo = "RE-2026-7",
            InvoiceDate = new DateTime(2026, 12, 1),
            BuyerName = "Kunde AG",
            BuyerStreet = "Marienplatz 2",
            BuyerPostcode = "80331",
            BuyerCity = "München",
            BuyerCountryCode = "DE",
            PaymentTermsText = "2 % Skonto bei Zahlung innerhalb 10 Tagen, 30 Tage netto"
        };
        model.Lines.Add(new InvoiceLine { Pos = "1", Name = "Beratung", Quantity = 1, UnitPrice = amount, LineTotal = amount, TaxRate = 19m });
        model.Compute();
        var seller = new SellerConfig { Name = "Muster GmbH", Street = "Hauptstr. 1", Postcode = "10115", City = "Berlin", VatId = "DE123456789", Iban = "DE02120300000000202051" };
        return ZugferdMapper.Build(model, seller, false, null, null);
    }
}
