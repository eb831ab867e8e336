using InvoiceRecognition;
using Xunit;

namespace AZG.Tests.Recognition;

/// <summary>PdfAnalyzer reads a drawn invoice page into its text lines, words with boxes, and tables.</summary>
public class PdfAnalyzerTests
{
    [Fact]
    public void DrawnInvoiceComesBackAsLinesWordsBoxesAndTables()
    {
        var file = Path.Combine(Directory.CreateTempSubdirectory("azg-analyze-").FullName, "rechnung.pdf");
        PdfInvoiceReaderTests.DrawInvoice(file);

        var document = new PdfAnalyzer().Analyze(file);

        Assert.Equal((file, 1), (document.SourceFilePath, document.PageCount));
        var page = document.GetDocument().Annotations[0];
        Assert.Equal((595d, 842d), (page.Width, page.Height));
        var lines = page.GetElements().OfType<Paragraph>().SelectMany(paragraph => paragraph.Members).ToList();
        Assert.Equal(new[] { "Muster GmbH · Lindenweg 1 · 20095 Hamburg", "Rechnungsempfänger", "Beispiel AG", "Hauptstraße 5", "10115 Berlin",
                "Rechnungsnummer: RE-2024-0815", "Rechnungsdatum: 15.03.2024", "Rechnung" },
            lines.Select(line => line.JoinedText()));
        // a word's box: drawn at x 50 on the baseline y 145 (10 pt), top-down coordinates
        var word = lines[2].Items[0];
        Assert.Equal("Beispiel", word.Label);
        Assert.InRange(word.Area.X, 50, 52);
        Assert.InRange(word.Area.Y, 136, 139);
        Assert.InRange(word.Area.Bottom, 144, 148);

        var tables = page.GetElements().OfType<TextBlockGroup>().ToList();
        Assert.Equal(2, tables.Count);
        Assert.Equal(new[]
            {
                "Pos|Beschreibung|Menge|Einzelpreis|Gesamtpreis",
                "1|Beratung|10|95,00|950,00",
                "2|Reisekosten|1|50,00|50,00",
            },
            tables[0].Lines.Select(row => string.Join("|", row.Items.Select(cell => cell.GetText()))));
        Assert.Equal(new double[] { 50, 90, 300, 360, 460 }, tables[0].Lines[1].Items.Select(cell => Math.Round(cell.Bounds.X / 10) * 10));
        Assert.Equal(new[] { "Nettobetrag|1.000,00", "MwSt 19 %|190,00", "Rechnungsbetrag|1.190,00" },
            tables[1].Lines.Select(row => string.Join("|", row.Items.Select(cell => cell.GetText()))));
    }
}
