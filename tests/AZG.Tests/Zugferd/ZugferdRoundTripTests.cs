using InvoiceCore;
using MelroLia;
using s2industries.ZUGFeRD;
using Xunit;

namespace AZG.Tests.Zugferd;

// The XRechnung that InvoiceCore writes for a recognised invoice is read back as an incoming e-invoice:
// by the regression comparison and by MelroLia's property reader (placeholders, filters, extracts);
// an incoming UBL XRechnung is read by the same reader.
public class ZugferdRoundTripTests
{
    [Fact]
    public void XRechnungFromModel_ReadsBackWithTheSameData()
    {
        var model = new InvoiceModel
        {
            InvoiceNo = "RE-4711", InvoiceDate = new DateTime(2025, 3, 14), LeitwegId = "04011000-1234512345-06",
            BuyerName = "Kunde AG", BuyerStreet = "Marienplatz 2", BuyerPostcode = "80331", BuyerCity = "München",
            BuyerCountryCode = "DE",
        };
        model.Lines.Add(new InvoiceLine { Pos = "1", Name = "Beratung", Quantity = 8, Unit = QuantityCodes.HUR, UnitPrice = 95m, LineTotal = 760m });
        model.Lines.Add(new InvoiceLine { Pos = "2", Name = "Fahrt", Quantity = 1, Unit = QuantityCodes.LS, UnitPrice = 40m, LineTotal = 40m, TaxRate = 7m });
        model.Compute();
        var seller = new SellerConfig
        {
            Name = "Muster GmbH", Street = "Hauptstr. 1", Postcode = "10115", City = "Berlin", VatId = "DE123456789",
            ContactName = "Max Muster", ContactEmail = "max@muster.de", ContactPhone = "030 123",
            ElectronicAddress = "rechnung@muster.de", Iban = "DE02120300000000202051", Bic = "BYLADEM1001",
        };
        var written = ZugferdMapper.Build(model, seller, true, null, null);
        byte[] xml = ZugferdMapper.ToXml(written, s2industries.ZUGFeRD.Profile.XRechnung);

        var read = InvoiceDescriptor.Load(new MemoryStream(xml));
        Assert.All(InvoiceComparer.Compare(written, read), f => Assert.True(f.Ok, $"{f.Field}: {f.Expected} / {f.Actual}"));

        lock (InvoicePropertyReader.SyncRoot)
        {
            var reader = InvoicePropertyReader.Instance;
            Assert.True(reader.TrySetCurrentInvoice(xml, out string error), error);
            Assert.Equal("RE-4711", reader.GetPropertyValue(InvoiceProperties.InvoiceId));
            Assert.Equal("14.03.2025", reader.GetPropertyValue(InvoiceProperties.InvoiceDate));
            Assert.Equal("13.04.2025", reader.GetPropertyValue(InvoiceProperties.DueDate));
            Assert.Equal("Muster GmbH", reader.GetPropertyValue(InvoiceProperties.SellerName));
            Assert.Equal("DE123456789", reader.GetPropertyValue(InvoiceProperties.SellerVATaxRegistration));
            Assert.Equal("Kunde AG", reader.GetPropertyValue(InvoiceProperties.BuyerName));
            Assert.Equal("München", reader.GetPropertyValue(InvoiceProperties.BuyerCity));
            Assert.Equal(model.LeitwegId, reader.GetPropertyValue(InvoiceProperties.BuyerReference));
            Assert.Equal("XRechnung", reader.GetPropertyValue(InvoiceProperties.InvoiceProfile));
            Assert.Equal(2, reader.GetNumberOfLineItems());
            Assert.Equal("Fahrt", reader.GetLineItemPropertyValue(InvoiceProperties.Item, 2));
            Assert.Equal(model.Net.ToString("0.00"), reader.GetPropertyValue(InvoiceProperties.TaxBasisTotalAmount));
            Assert.Equal(model.Vat.ToString("0.00"), reader.GetPropertyValue(InvoiceProperties.TaxTotalAmount));
            Assert.Equal(model.Due.ToString("0.00"), reader.GetPropertyValue(InvoiceProperties.DuePayableAmount));
        }
    }

    [Fact]
    public void ZugferdPdfEngine_EmbedsTheInvoiceThatIsReadBack()
    {
        var model = new InvoiceModel { InvoiceNo = "RE-815", InvoiceDate = new DateTime(2025, 5, 2), BuyerName = "Kunde AG", BuyerCity = "Kiel", BuyerCountryCode = "DE" };
        model.Lines.Add(new InvoiceLine { Pos = "1", Name = "Wartung", Quantity = 1, UnitPrice = 100m, LineTotal = 100m });
        model.Compute();
        var seller = new SellerConfig { Name = "Muster GmbH", City = "Berlin", VatId = "DE123456789", Iban = "DE02120300000000202051" };
        string dir = Directory.CreateTempSubdirectory("azg-zugferd-").FullName;
        string source = Path.Combine(dir, "source.pdf"), target = Path.Combine(dir, "out", "invoice.pdf");
        using (var plain = new PdfSharp.Pdf.PdfDocument())
        {
            plain.AddPage();
            plain.Save(source);
        }

        var result = PdfEmbedder.Embed(source, ZugferdMapper.Build(model, seller, false, null, null),
            s2industries.ZUGFeRD.Profile.Basic, target, EmbedEngine.ZugferdPdf);

        Assert.Null(result.Failure);
        Assert.Equal("RE-815", PdfEmbedder.TryLoadEmbedded(target, out string? error)?.InvoiceNo);
        Assert.Null(error);
        var read = PdfEmbedder.SellerFromFile(target);
        Assert.Equal("Muster GmbH", read?.Name);
        Assert.Equal("DE02120300000000202051", read?.Iban);
        Directory.Delete(dir, true);
    }

    [Fact]
    public void UblInvoice_IsReadByThePropertyReader()
    {
        const string ubl = """
            <Invoice xmlns="urn:oasis:names:specification:ubl:schema:xsd:Invoice-2" xmlns:cac="urn:oasis:names:specification:ubl:schema:xsd:CommonAggregateComponents-2" xmlns:cbc="urn:oasis:names:specification:ubl:schema:xsd:CommonBasicComponents-2">
              <cbc:CustomizationID>urn:cen.eu:en16931:2017#compliant#urn:xeinkauf.de:kosit:xrechnung_3.0</cbc:CustomizationID>
              <cbc:ID>UBL-42</cbc:ID>
              <cbc:IssueDate>2024-06-01</cbc:IssueDate>
              <cbc:DueDate>2024-06-15</cbc:DueDate>
              <cbc:InvoiceTypeCode>380</cbc:InvoiceTypeCode>
              <cbc:DocumentCurrencyCode>EUR</cbc:DocumentCurrencyCode>
              <cac:AccountingSupplierParty><cac:Party><cac:PostalAddress><cbc:CityName>Hamburg</cbc:CityName><cac:Country><cbc:IdentificationCode>DE</cbc:IdentificationCode></cac:Country></cac:PostalAddress><cac:PartyLegalEntity><cbc:RegistrationName>Lieferant UG</cbc:RegistrationName></cac:PartyLegalEntity></cac:Party></cac:AccountingSupplierParty>
              <cac:AccountingCustomerParty><cac:Party><cac:PartyName><cbc:Name>Stadt Kiel</cbc:Name></cac:PartyName></cac:Party></cac:AccountingCustomerParty>
              <cac:LegalMonetaryTotal><cbc:LineExtensionAmount currencyID="EUR">100.00</cbc:LineExtensionAmount><cbc:PayableAmount currencyID="EUR">119.00</cbc:PayableAmount></cac:LegalMonetaryTotal>
              <cac:InvoiceLine><cbc:ID>1</cbc:ID><cbc:InvoicedQuantity unitCode="C62">2</cbc:InvoicedQuantity><cbc:LineExtensionAmount currencyID="EUR">100.00</cbc:LineExtensionAmount><cac:Item><cbc:Name>Stuhl</cbc:Name></cac:Item><cac:Price><cbc:PriceAmount currencyID="EUR">50.00</cbc:PriceAmount></cac:Price></cac:InvoiceLine>
            </Invoice>
            """;
        lock (InvoicePropertyReader.SyncRoot)
        {
            var reader = InvoicePropertyReader.Instance;
            Assert.True(reader.TrySetCurrentInvoice(System.Text.Encoding.UTF8.GetBytes(ubl), out string error), error);
            Assert.Equal("UBL", reader.GetPropertyValue(InvoiceProperties.InvoiceFormat));
            Assert.Equal("UBL-42", reader.GetPropertyValue(InvoiceProperties.InvoiceId));
            Assert.Equal("Lieferant UG", reader.GetPropertyValue(InvoiceProperties.SellerName));
            Assert.Equal("Stadt Kiel", reader.GetPropertyValue(InvoiceProperties.BuyerName));
            Assert.Equal("15.06.2024", reader.GetPropertyValue(InvoiceProperties.DueDate));
            Assert.Equal("Stuhl", reader.GetLineItemPropertyValue(InvoiceProperties.Item, 1));
            Assert.Equal(119m.ToString("0.00"), reader.GetPropertyValue(InvoiceProperties.DuePayableAmount));
        }
    }
}
