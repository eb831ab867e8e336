using InvoiceCore;
using PdfSharp.Drawing;
using Xunit;

namespace AZG.Tests.Pdf;

/// <summary>Pages are rendered (PDFium) to compare a converted PDF with its source.</summary>
public class PdfPageImagesTests
{
    private static byte[] PageWithBox(double x)
    {
        using var document = new PdfSharp.Pdf.PdfDocument();
        using (var g = XGraphics.FromPdfPage(document.AddPage()))
            g.DrawRectangle(XBrushes.Black, x, 100, 120, 60);
        var output = new MemoryStream();
        document.Save(output, false);
        return output.ToArray();
    }

    [Fact]
    public void RenderedPagesShowAMovedBoxButNotAnUnchangedCopy()
    {
        Patagames.Pdf.Net.PdfCommon.Initialize(null, null, null);
        var original = PageWithBox(72);

        Assert.Null(PdfPageImages.Difference(original, original.ToArray()));
        Assert.Equal("Auf Seite 1 weicht die Darstellung ab.", PdfPageImages.Difference(original, PageWithBox(300)));
    }
}
