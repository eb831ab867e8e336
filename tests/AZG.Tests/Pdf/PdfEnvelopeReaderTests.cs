using System.Text;
using DevExpress.Pdf;
using MelroLia;
using Xunit;
using PgDocument = Patagames.Pdf.Net.PdfDocument;

namespace AZG.Tests.Pdf;

/// <summary>Issue 5: a PDF made PDF/A-3b with the invoice XML attached is read back by the envelope reader.</summary>
public class PdfEnvelopeReaderTests
{
    [Fact]
    public void ReadsAttachedInvoiceXmlAndPdfAEnvelope()
    {
        var source = new MemoryStream();
        using (var plain = new PdfSharp.Pdf.PdfDocument())
        {
            plain.AddPage();
            plain.Save(source, false);
        }
        var converted = new MemoryStream();
        using (var converter = new PdfDocumentConverter(new MemoryStream(source.ToArray()), null, true))
        {
            converter.Convert(PdfCompatibility.PdfA3b);
            converter.SaveDocument(converted);
        }
        var hybrid = new MemoryStream();
        using (var processor = new PdfDocumentProcessor())
        {
            processor.LoadDocument(new MemoryStream(converted.ToArray()), true);
            processor.Document.AttachZugferdInvoice(Encoding.UTF8.GetBytes("<rsm:CrossIndustryInvoice/>"),
                PdfZugferdVersion.Version23, PdfZugferdConformanceLevel.EN16931);
            processor.SaveDocument(hybrid);
        }

        using var document = PgDocument.Load(hybrid.ToArray());
        var facts = PdfEnvelopeReader.Read(document);

        Assert.Empty(facts.ReadErrors);
        Assert.Equal(17, facts.PdfVersion);
        Assert.Equal(1, facts.OutputIntentCount);
        Assert.Contains("<pdfaid:part>3</pdfaid:part>", facts.Xmp);
        Assert.Contains("<fx:DocumentFileName>factur-x.xml</fx:DocumentFileName>", facts.Xmp);
        var file = Assert.Single(facts.EmbeddedFiles);
        Assert.Equal("factur-x.xml", file.FileName);
        Assert.Equal("Alternative", file.Relationship);
        Assert.Equal("text/xml", file.MimeType);
        Assert.True(file.InCatalogAf);
    }
}
