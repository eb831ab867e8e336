using InvoiceCore;
using InvoiceRecognition;
using PdfParserLibrary.DocumentModel;
using PdfSharp.Drawing;
using PdfSharp.Fonts;
using Xunit;

namespace AZG.Tests.Recognition;

/// <summary>The reader takes number, date, buyer, item lines and totals from a German invoice page.</summary>
public class PdfInvoiceReaderTests
{
    [Fact]
    public void GermanInvoiceYieldsNumberDateBuyerLinesAndTotals()
    {
        var file = Path.Combine(Directory.CreateTempSubdirectory("azg-recog-").FullName, "rechnung.pdf");
        DrawInvoice(file);

        var invoice = new PdfInvoiceReader(GermanRules(new ExtractionRules())).Read(new PdfDocument(ReadWords(file)), file, true);

        Assert.Equal("RE-2024-0815", invoice.InvoiceNo);
        Assert.Equal(new DateTime(2024, 3, 15), invoice.InvoiceDate);
        Assert.Equal("Beispiel AG", invoice.BuyerName);
        Assert.Equal(("10115", "Berlin", "Hauptstraße 5"), (invoice.BuyerPostcode, invoice.BuyerCity, invoice.BuyerStreet));
        Assert.Equal(new[] { ("Beratung", 10m, 95m, 950m), ("Reisekosten", 1m, 50m, 50m) },
            invoice.Lines.Select(line => (line.Name, line.Quantity, line.UnitPrice, line.LineTotal)));
        Assert.Equal((1000m, 190m, 1190m), (invoice.DisplayedNet, invoice.DisplayedVat, invoice.DisplayedGross));
        Assert.Equal(1190m, invoice.Gross);

        // the buyer named on the label row ends at the buyer box, a date may name its month
        DrawInvoice(file, inlineBuyer: true);
        invoice = new PdfInvoiceReader(GermanRules(new ExtractionRules())).Read(new PdfAnalyzer().Analyze(file), file, true);
        Assert.Equal("Beispiel AG", invoice.BuyerName);
        Assert.Equal(new DateTime(2024, 3, 15), PageText.ParseDate("15. März 2024"));
    }

    [Fact]
    public void TableContinuedOnPageTwoAndPreviousPaymentsAreRead()
    {
        var file = Path.Combine(Directory.CreateTempSubdirectory("azg-recog-").FullName, "rechnung.pdf");
        DrawLongInvoice(file, "RE-2024-0816", "16.03.2024", "Beispiel AG", 40, prepaid: true);
        var rules = new ExtractionRules();
        rules.Fields["InvoiceNumber"] = new LabelRule { Labels = ["Rechnungsnr."] };
        rules.Totals.Net = ["Nettobetrag"];
        rules.Totals.VatLabels = ["MwSt"];
        rules.Totals.Gross = ["Rechnungsbetrag"];
        rules.PreviousPayments.HeaderLabels = ["Vorherige Zahlungen"];
        rules.PreviousPayments.SumLabels = ["Summe"];

        var document = new PdfAnalyzer().Analyze(file);
        var invoice = new PdfInvoiceReader(rules).Read(document, file, true);

        Assert.Equal((2, "RE-2024-0816"), (document.PageCount, invoice.InvoiceNo));
        // 28 rows on page 1, 12 more under the repeated header on page 2
        Assert.Equal(Enumerable.Range(1, 40).Select(i => (i.ToString(), "Leistung " + i, 2m, 20m)),
            invoice.Lines.Select(line => (line.Pos, line.Name, line.Quantity, line.LineTotal)));
        Assert.Equal((800m, 152m, 952m), (invoice.DisplayedNet, invoice.DisplayedVat, invoice.DisplayedGross));
        var payment = Assert.Single(invoice.PreviousPayments);
        Assert.Equal(("AR-2024-01", new DateTime(2024, 2, 1), 119m), (payment.InvoiceNo, payment.Date, payment.Gross));
        Assert.Equal((119m, 119m, 833m), (invoice.DisplayedPrepaid, invoice.Prepaid, invoice.Due));
        // the XML settles the previous payment and refers to its invoice
        var descriptor = ZugferdMapper.Build(invoice, new SellerConfig { Name = "Muster GmbH" }, false, null, null);
        Assert.Equal((119m, "AR-2024-01"), (descriptor.TotalPrepaidAmount, descriptor.GetInvoiceReferencedDocuments().Single().ID));
    }

    // an invoice of Muster GmbH with <items> item rows, continued on further pages under a repeated header
    internal static void DrawLongInvoice(string file, string number, string date, string buyer, int items, bool prepaid = false)
    {
        if (GlobalFontSettings.FontResolver == null) GlobalFontSettings.FontResolver = new SansResolver();
        var german = System.Globalization.CultureInfo.GetCultureInfo("de-DE");
        using var document = new PdfSharp.Pdf.PdfDocument();
        var font = new XFont("Sans", 10);
        var gfx = XGraphics.FromPdfPage(document.AddPage());
        void Text(string text, double x, double y) => gfx.DrawString(text, font, XBrushes.Black, x, y);
        void Row(string[] cells, double y)
        {
            double[] columns = [50, 90, 300, 360, 460];
            for (var c = 0; c < columns.Length; c++) Text(cells[c], columns[c], y);
        }
        Text("Muster GmbH · Lindenweg 1 · 20095 Hamburg", 50, 110);
        Text(buyer, 50, 145);
        Text("Hauptstraße 5", 50, 160);
        Text("10115 Berlin", 50, 175);
        Text("Rechnungsnr.: " + number, 340, 145);
        Text("Rechnungsdatum: " + date, 340, 160);
        Text("Leistungszeitraum: 01.03.2024 - 31.03.2024", 300, 190);
        Text("Rechnung", 50, 230);
        string[] header = ["Pos", "Beschreibung", "Menge", "Einzelpreis", "Gesamtpreis"];
        var y = 270d;
        Row(header, y);
        for (var i = 1; i <= items; i++)
        {
            if ((y += 18) > 780)
            {
                gfx.Dispose();
                gfx = XGraphics.FromPdfPage(document.AddPage());
                Row(header, y = 80);
                y += 18;
            }
            Row([i.ToString(), "Leistung " + i, "2", "10,00", "20,00"], y);
        }
        var net = 20m * items;
        (string, decimal)[] totals = [("Nettobetrag", net), ("MwSt 19 %", net * 0.19m), ("Rechnungsbetrag", net * 1.19m)];
        foreach (var (label, amount) in totals)
        {
            Text(label, 340, y += 18);
            Text(amount.ToString("N2", german), 460, y);
        }
        if (prepaid)
        {
            Text("Vorherige Zahlungen", 50, y += 30);
            Text("AR-2024-01", 50, y += 16); Text("Abschlag vom 01.02.2024", 140, y); Text("119,00", 460, y);
            Text("Summe", 50, y += 16); Text("119,00", 460, y);
        }
        gfx.Dispose();
        document.Save(file);
    }

    // the seller's label rules for the invoice DrawInvoice draws
    internal static ExtractionRules GermanRules(ExtractionRules rules)
    {
        rules.Fields["InvoiceNumber"] = new LabelRule { Labels = ["Rechnungsnummer"] };
        rules.Fields["InvoiceDate"] = new LabelRule { Labels = ["Rechnungsdatum"] };
        rules.Totals.Net = ["Nettobetrag"];
        rules.Totals.VatLabels = ["MwSt"];
        rules.Totals.Gross = ["Rechnungsbetrag"];
        rules.Buyer.SectionLabels = ["Rechnungsempfänger"];
        return rules;
    }

    internal static void DrawInvoice(string file, bool inlineBuyer = false)
    {
        if (GlobalFontSettings.FontResolver == null) GlobalFontSettings.FontResolver = new SansResolver();
        using var document = new PdfSharp.Pdf.PdfDocument();
        var page = document.AddPage();
        using var gfx = XGraphics.FromPdfPage(page);
        var font = new XFont("Sans", 10);
        void Text(string text, double x, double y) => gfx.DrawString(text, font, XBrushes.Black, x, y);
        Text("Muster GmbH · Lindenweg 1 · 20095 Hamburg", 50, 110);
        Text(inlineBuyer ? "Rechnungsempfänger: Beispiel AG" : "Rechnungsempfänger", 50, 130);
        Text(inlineBuyer ? "Kundennr. 4711" : "Beispiel AG", inlineBuyer ? 340 : 50, inlineBuyer ? 130 : 145);
        Text("Hauptstraße 5", 50, 160);
        Text("10115 Berlin", 50, 175);
        Text("Rechnungsnummer: RE-2024-0815", 340, 145);
        Text("Rechnungsdatum: 15.03.2024", 340, 160);
        Text("Rechnung", 50, 230);
        double[] columns = [50, 90, 300, 360, 460];
        string[][] rows =
        [
            ["Pos", "Beschreibung", "Menge", "Einzelpreis", "Gesamtpreis"],
            ["1", "Beratung", "10", "95,00", "950,00"],
            ["2", "Reisekosten", "1", "50,00", "50,00"],
        ];
        for (var r = 0; r < rows.Length; r++)
            for (var c = 0; c < columns.Length; c++)
                Text(rows[r][c], columns[c], 270 + 18 * r);
        Text("Nettobetrag", 340, 350); Text("1.000,00", 460, 350);
        Text("MwSt 19 %", 340, 366); Text("190,00", 460, 366);
        Text("Rechnungsbetrag", 340, 382); Text("1.190,00", 460, 382);
        document.Save(file);
    }

    // the words of each page, as the layout analysis hands them on: one paragraph per word, boxes top-down
    private static PageTextData ReadWords(string file)
    {
        var data = new PageTextData();
        using var pdf = UglyToad.PdfPig.PdfDocument.Open(file);
        foreach (var page in pdf.GetPages())
        {
            var node = new LayoutNode { Page = page.Number, Top = 0, Bottom = page.Height, Width = page.Width, Height = page.Height };
            foreach (var word in page.GetWords())
            {
                var box = new Rect(word.BoundingBox.Left, page.Height - word.BoundingBox.Top, word.BoundingBox.Width, word.BoundingBox.Height);
                var hit = new SearchHit { Label = word.Text, Area = box, PageIndex = page.Number, Score = word.Letters[0].PointSize };
                node.GetElements().Add(new Paragraph { Bounds2 = box, Members = [new TextLine { Items = [hit], Bounds = box }] });
            }
            data.Annotations.Add(node);
        }
        return data;
    }

    private sealed class SansResolver : IFontResolver
    {
        public FontResolverInfo ResolveTypeface(string familyName, bool bold, bool italic) => new("DejaVuSans");

        public byte[] GetFont(string faceName) => File.ReadAllBytes("/usr/share/fonts/truetype/dejavu/DejaVuSans.ttf");
    }
}
