using InvoiceCore;
using InvoiceRecognition;
using PrisaRel;
using s2industries.ZUGFeRD;
using Xunit;

namespace AZG.Tests.Recognition;

/// <summary>The learning phase (AutoRules, as the rules editor derives them) learns a seller's rules from its sample PDFs.</summary>
public class AutoRulesTests
{
    [Fact]
    public void RulesLearntFromThreeSamplesReadEachOfThem()
    {
        var folder = Directory.CreateTempSubdirectory("azg-learn-").FullName;
        try
        {
            string[] numbers = ["RE-2024-10", "RE-2024-11", "RE-2024-12"], buyers = ["Beispiel AG", "Kunde KG", "Muster OHG"];
            var files = numbers.Select(number => Path.Combine(folder, number + ".pdf")).ToList();
            for (var i = 0; i < 3; i++)
                PdfInvoiceReaderTests.DrawLongInvoice(files[i], numbers[i], $"1{i}.03.2024", buyers[i], i == 2 ? 40 : 2 + i);
            // the second sample carries its invoice XML: the editor takes the seller from it
            var model = new InvoiceModel { InvoiceNo = numbers[1], InvoiceDate = new DateTime(2024, 3, 11), BuyerName = buyers[1], BuyerPostcode = "10115", BuyerCity = "Berlin" };
            model.Lines.Add(new InvoiceLine { Pos = "1", Name = "Leistung 1", Quantity = 2, UnitPrice = 10m, LineTotal = 20m, TaxRate = 19m });
            model.Compute();
            var drawn = new SellerConfig { Name = "Muster GmbH", Street = "Lindenweg 1", Postcode = "20095", City = "Hamburg", VatId = "DE123456789", Iban = "DE02120300000000202051" };
            File.Move(files[1], files[1] + ".plain");
            Assert.Null(PdfEmbedder.Embed(files[1] + ".plain", ZugferdMapper.Build(model, drawn, false, null, null), Profile.EN16931, files[1], EmbedEngine.ZugferdPdf).Failure);

            var seller = AutoRules.SellerFromEmbeddedXml(files);
            var result = AutoRules.Build("Muster", AutoRules.SelectSamples(files, 6), seller!, null);

            Assert.Equal(("Muster GmbH", "Lindenweg 1", "DE02120300000000202051"), (seller!.Name, seller.Street, seller.Iban));
            Assert.Equal((3, 3, 3, false), (result.SampleCount, result.InvoiceNoFound, result.BuyersComplete, result.SamplesInconsistent));
            Assert.Equal("Rechnungsnr.", result.Rules.Fields["InvoiceNumber"].Labels[0]);
            Assert.True(result.Rules.Buyer.HasBox);
            var read = result.Samples.Select(sample => new PdfInvoiceReader(result.Rules).Read(sample, sample.SourceFilePath!, true)).ToList();
            Assert.Equal(numbers, read.Select(invoice => invoice.InvoiceNo));
            Assert.Equal(new DateTime?[] { new(2024, 3, 10), new(2024, 3, 11), new(2024, 3, 12) }, read.Select(invoice => invoice.InvoiceDate));
            Assert.Equal(buyers, read.Select(invoice => invoice.BuyerName));
            Assert.All(read, invoice => Assert.Equal((new DateTime(2024, 3, 1), new DateTime(2024, 3, 31)), (invoice.PeriodStart, invoice.PeriodEnd)));
            Assert.Equal(new[] { 2, 3, 40 }, read.Select(invoice => invoice.Lines.Count));
            Assert.Equal(new decimal?[] { 47.6m, 71.4m, 952m }, read.Select(invoice => invoice.DisplayedGross));
        }
        finally
        {
            Directory.Delete(folder, true);
        }
    }
}
