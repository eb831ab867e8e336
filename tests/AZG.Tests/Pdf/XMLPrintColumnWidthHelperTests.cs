using MelroLia;
using Xunit;

namespace AZG.Tests.Pdf;

/// <summary>The visualisation wraps texts to its column widths by autofitting a sheet.</summary>
public class XMLPrintColumnWidthHelperTests
{
    [Fact]
    public void WrapsLongTextToTheColumnWidthAndKeepsShortText()
    {
        var helper = new XMLPrintColumnWidthHelper();
        const string text = "Wartung der Heizungsanlage im Objekt Hauptstrasse 12 einschliesslich Abgasmessung und Pruefbericht";

        var lines = helper.GetAdjustedText(20 * 256, text).Split("\r\n");

        Assert.True(lines.Length > 2);
        Assert.Equal(text, string.Join(" ", lines));
        Assert.Equal("Kurz", helper.GetAdjustedText(20 * 256, "Kurz"));
    }
}
