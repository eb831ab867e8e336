using InvoiceRecognition;
using Xunit;

namespace AZG.Tests.Recognition;

/// <summary>Issue 29: a seller's rule file is written, found in its sample folder and read back; a bad field is refused.</summary>
public class ExtractionRulesTests
{
    [Fact]
    public void RulesFileRoundTripsThroughSampleFolder()
    {
        var folder = Directory.CreateTempSubdirectory("azg-rules-").FullName;
        try
        {
            var rules = new ExtractionRules();
            rules.SetLabels("number", new[] { "Rechnungsnummer:", " Invoice no. " });
            rules.Save(ExtractionRules.PathIn(folder));

            var loaded = ExtractionRules.Load(ExtractionRules.PathIn(folder));

            Assert.Equal(new[] { "Rechnungsnummer:", "Invoice no." }, loaded.LabelsOf("number"));
        }
        finally
        {
            Directory.Delete(folder, true);
        }
    }

    [Fact]
    public void BadFieldAndEmptyFileAreRefusedWithTheirMessages()
    {
        var field = Assert.Throws<ArgumentException>(() => new ExtractionRules().SetLabels("colour", new[] { "Farbe" }));
        Assert.StartsWith("Das Feld colour hat keine Belegtext-Regel", field.Message);

        var empty = Assert.Throws<InvalidDataException>(() => ExtractionRules.FromJson("null", "regeln.json"));
        Assert.Equal("regeln.json enthält keine Extraktionsregeln.", empty.Message);
    }
}
