using InvoiceCore;
using s2industries.ZUGFeRD;
using Xunit;

namespace AZG.Tests.Zugferd;

// The XRechnung that InvoiceCore writes for a recognised invoice is read back as an incoming
// e-invoice (regression check): the comparison of written and read invoice finds every field equal.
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

        var read = InvoiceDescriptor.Load(new MemoryStream(ZugferdMapper.ToXml(written, Profile.XRechnung)));

        Assert.All(InvoiceComparer.Compare(written, read), f => Assert.True(f.Ok, $"{f.Field}: {f.Expected} / {f.Actual}"));
        Assert.Equal("DE123456789", read.SellerTaxRegistration.Single().No);
        Assert.Equal(model.LeitwegId, read.ReferenceOrderNo);
        Assert.Equal(model.Due, read.DuePayableAmount);
        Assert.Equal(new DateTime(2025, 4, 13), read.GetTradePaymentTerms().Single().DueDate);
    }
}
