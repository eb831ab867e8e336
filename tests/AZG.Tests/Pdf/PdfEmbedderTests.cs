using InvoiceCore;
using MelroLia;
using PdfSharp.Drawing;
using s2industries.ZUGFeRD;
using Xunit;
using PgDocument = Patagames.Pdf.Net.PdfDocument;

namespace AZG.Tests.Pdf;

/// <summary>An ordinary PDF goes through InvoiceCore's PDF/A-3b conversion and embedding.</summary>
public class PdfEmbedderTests
{
    [Fact]
    public void EmbedsTheInvoiceXmlIntoAPdfA3b()
    {
        var folder = Directory.CreateTempSubdirectory("azg-pdf-").FullName;
        try
        {
            var source = Path.Combine(folder, "invoice.pdf");
            using (var plain = new PdfSharp.Pdf.PdfDocument())
            {
                using var g = XGraphics.FromPdfPage(plain.AddPage());
                g.DrawRectangle(XBrushes.DarkBlue, 72, 72, 200, 40);
                g.Dispose();
                plain.Save(source);
            }
            var descriptor = InvoiceDescriptor.CreateInvoice("R-2024-17", new DateTime(2024, 5, 2), CurrencyCodes.EUR, "");
            descriptor.SetSeller("Muster GmbH", "10115", "Berlin", "Hauptstr. 1", CountryCodes.DE);
            descriptor.SetBuyer("Kunde AG", "80331", "München", "Marienplatz 2", CountryCodes.DE);
            descriptor.SetTotals(100m, null, null, 100m, 19m, 119m, null, 119m);
            var target = Path.Combine(folder, "invoice-zugferd.pdf");

            var result = PdfEmbedder.Embed(source, descriptor, s2industries.ZUGFeRD.Profile.XRechnung, target);

            Assert.True(result.PdfA, result.Failure);
            Assert.Equal("R-2024-17", PdfEmbedder.TryLoadEmbedded(target, out var error)?.InvoiceNo);
            Assert.Null(error);
            using var document = PgDocument.Load(File.ReadAllBytes(target));
            var facts = PdfEnvelopeReader.Read(document);
            Assert.Contains("<pdfaid:conformance>B</pdfaid:conformance>", facts.Xmp);
            Assert.Equal(1, facts.OutputIntentCount);
            var file = Assert.Single(facts.EmbeddedFiles);
            Assert.Equal(("xrechnung.xml", "Source"), (file.FileName, file.Relationship));
            var xmp = PdfEnvelopeCheck.ParseXmp(facts.Xmp);
            Assert.Equal((true, PdfEnvelopeCheck.FxNamespaceUri), (xmp.SchemaDeclared, xmp.SchemaUri));
        }
        finally
        {
            Directory.Delete(folder, true);
        }
    }
}
