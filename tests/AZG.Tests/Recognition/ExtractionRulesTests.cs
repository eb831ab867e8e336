using InvoiceRecognition;
using Xunit;

namespace AZG.Tests.Recognition;

/// <summary>A seller's rule file is written, found in its sample folder and read back; a bad field is refused.</summary>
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
            // a rule file without rules is named by its path
            File.WriteAllText(ExtractionRules.PathIn(folder), "null");
            var empty = Assert.Throws<InvalidDataException>(() => ExtractionRules.Load(ExtractionRules.PathIn(folder)));
            Assert.Equal(ExtractionRules.PathIn(folder) + " enthält keine Extraktionsregeln.", empty.Message);
        }
        finally
        {
            Directory.Delete(folder, true);
        }
    }

    [Fact]
    public void BadFieldIsRefusedWithItsMessage()
    {
        var field = Assert.Throws<ArgumentException>(() => new ExtractionRules().SetLabels("colour", new[] { "Farbe" }));
        Assert.StartsWith("Das Feld colour hat keine Belegtext-Regel", field.Message);
    }
}
