using System.Globalization;
using System.Text.RegularExpressions;
using InvoiceCore;
using PdfParserLibrary.DocumentModel;

namespace InvoiceRecognition;

// Members of the reader that its other pieces call and no piece held: the buyer block, the item lines,
// the payment account, and the small selectors the pieces hand to LINQ.
public sealed partial class PdfInvoiceReader
{
    /// <summary>The share of a word's box that must lie in the buyer box for the word to count as the buyer's.</summary>
    private const double MinOverlap = 0.5;

    /// <summary>The number in the unit-price header ("Preis / 100 St."): the price basis quantity of the lines.</summary>
    private decimal? firstColumnNumber;

    private static readonly Regex IbanPattern = new(@"\b[A-Z]{2}\d{2}(?:\s?[A-Z0-9]{4}){3,7}(?:\s?[A-Z0-9]{1,3})?\b", RegexOptions.Compiled);
    private static readonly Regex PostcodeCityParts = new(@"^(?:(?<country>[A-Z]{1,3})-)?(?<postcode>\d{4,6})\s+(?<city>.+)$", RegexOptions.Compiled);
    private static readonly Regex CityPostcodeParts = new(@"^(?<city>[\p{L}][\p{L}.\s'-]{1,30}?)[,\s]+(?:(?<country>[A-Z]{1,3})-)?(?<postcode>\d{4,6})$", RegexOptions.Compiled);
    private static readonly Regex ContactLine = new(@"^(?:z\.\s?H(?:d)?\.?|zu Händen|Attn\.?|Attention|c/o)\b", RegexOptions.IgnoreCase | RegexOptions.Compiled);

    // country names (German and English) and the postcode prefixes of addresses, to ISO 3166 codes
    private static readonly Dictionary<string, string> CountryCodes = new(StringComparer.OrdinalIgnoreCase)
    {
        ["Deutschland"] = "DE", ["Germany"] = "DE", ["Bundesrepublik Deutschland"] = "DE", ["D"] = "DE", ["DE"] = "DE",
        ["Österreich"] = "AT", ["Austria"] = "AT", ["A"] = "AT", ["AT"] = "AT",
        ["Schweiz"] = "CH", ["Switzerland"] = "CH", ["CH"] = "CH",
        ["Niederlande"] = "NL", ["Netherlands"] = "NL", ["NL"] = "NL",
        ["Belgien"] = "BE", ["Belgium"] = "BE", ["B"] = "BE", ["BE"] = "BE",
        ["Luxemburg"] = "LU", ["Luxembourg"] = "LU", ["L"] = "LU", ["LU"] = "LU",
        ["Frankreich"] = "FR", ["France"] = "FR", ["F"] = "FR", ["FR"] = "FR",
        ["Italien"] = "IT", ["Italy"] = "IT", ["I"] = "IT", ["IT"] = "IT",
        ["Spanien"] = "ES", ["Spain"] = "ES", ["E"] = "ES", ["ES"] = "ES",
        ["Polen"] = "PL", ["Poland"] = "PL", ["PL"] = "PL",
        ["Tschechien"] = "CZ", ["Czech Republic"] = "CZ", ["CZ"] = "CZ",
        ["Dänemark"] = "DK", ["Denmark"] = "DK", ["DK"] = "DK",
        ["Schweden"] = "SE", ["Sweden"] = "SE", ["S"] = "SE", ["SE"] = "SE",
        ["Liechtenstein"] = "LI", ["FL"] = "LI", ["LI"] = "LI",
        ["Vereinigtes Königreich"] = "GB", ["Großbritannien"] = "GB", ["United Kingdom"] = "GB", ["GB"] = "GB", ["UK"] = "GB",
        ["USA"] = "US", ["United States"] = "US", ["Vereinigte Staaten"] = "US",
    };

    // a label hit is a field's label when it does not stand inside running text or continue a longer label
    private static bool IsLabelCandidate(LabelRule rule, VisualRow row, int start, int end)
        => !PageText.IsProse(row, start) && !PageText.IsLabelContinuation(row, rule.Labels, start, end);

    // the header-cell key: lower case, without spacing, dots and colons
    private static string NormalizeLabel(string text)
        => Regex.Replace(PageText.Squash(text), @"[.:]", string.Empty);

    private bool IsSummaryKeyword(string regionKey)
        => regionKey == StringTable.Decode(-430505205) || regionKey == StringTable.Decode(-430505190) || regionKey == StringTable.Decode(-430505171);

    // the summary line search leaves gross labels that stand in an address row (street or postcode line) alone
    private static bool IsPostcodeRow(VisualRow row, int start, int end) => !PageText.IsPostcodeLine(row.Text);

    // share of the word's box inside the buyer box
    private static double OverlapFraction(PdfWord word, BuyerRules box)
    {
        var width = Math.Min(word.Box.X + word.Box.Width, box.X + box.Width) - Math.Max(word.Box.X, box.X);
        var height = Math.Min(word.Box.Y + word.Box.Height, box.Y + box.Height) - Math.Max(word.Box.Y, box.Y);
        if (width <= 0 || height <= 0) return 0;
        var area = word.Box.Width * word.Box.Height;
        return area <= 0 ? 0 : width * height / area;
    }

    // the sender line printed above the window address ("Muster GmbH · Hauptstr. 1 · 12345 Berlin") or a line naming the seller
    private bool IsSellerLine(string text)
    {
        var name = rules.Seller.Name;
        if (name.Length > 0 && PageText.Squash(text).Contains(PageText.Squash(name), StringComparison.Ordinal)) return true;
        return Regex.IsMatch(text, @"[·•|]|\s[-–]\s") && Regex.IsMatch(text, @"\b\d{4,6}\b") && text.Split([',', '·', '•', '|', '–'], StringSplitOptions.RemoveEmptyEntries).Length >= 2;
    }

    // a buyer address line: trimmed, without a leading section label ("An:", "Rechnungsempfänger:"); none for empty or label-only lines
    private static string? ParseBuyerLine(string text)
    {
        var line = text.Trim();
        if (line.Length == 0 || line.EndsWith(':')) return null;
        var colon = line.IndexOf(':');
        if (colon > 0 && colon < 25 && !line[..colon].Any(char.IsDigit) && line[(colon + 1)..].Trim().Length > 0) line = line[(colon + 1)..].Trim();
        return line.Any(char.IsLetterOrDigit) ? line : null;
    }

    // the ISO code of a line that names a country, or of a postcode with a country prefix ("D-12345 Berlin")
    private static string? ParseCountryCode(string line)
    {
        var text = line.Trim().TrimEnd('.');
        if (text.Length > 2 && CountryCodes.TryGetValue(text, out var code)) return code;
        if (text.Length == 2 && text.All(char.IsUpper) && CountryCodes.TryGetValue(text, out code)) return code;
        var match = PostcodeCityParts.Match(text);
        if (!match.Success) match = CityPostcodeParts.Match(text);
        return match.Success && match.Groups["country"].Success && CountryCodes.TryGetValue(match.Groups["country"].Value, out code) ? code : null;
    }

    // buyer address under a section label ("Rechnungsempfänger", "Bill to"): the rows below the label, in its column
    private void ExtractBuyer(BuyerRules readingBox, int page, List<PdfWord> used)
    {
        var label = pageText.FindLabel(readingBox.SectionLabels, page);
        if (label is not { } hit) { invoice.Infos.Add("Käuferblock: keine der Überschriften [" + string.Join(", ", readingBox.SectionLabels) + "] gefunden."); return; }
        var left = hit.Row.Words[hit.Start].Box.X;
        var maxX = pageText.PageSizes.TryGetValue(page, out var size) ? size.Item1 * readingBox.MaxXFraction : double.MaxValue;
        maxX = Math.Max(maxX, left + 1);
        // the label row's own text after the label is the first line
        var inline = hit.Row.Words.Skip(hit.End + 1).Where(w => w.Box.X < maxX).ToList();
        VisualRow last = hit.Row;
        if (inline.Count > 0 && ParseBuyerLine(hit.Row.TextOf(inline)) is { } first) { invoice.BuyerLines.Add(first); used.AddRange(inline); }
        foreach (var row in pageText.RowsOnPage(page).Where(r => r.Index > hit.Row.Index))
        {
            if (invoice.BuyerLines.Count >= 7) break;
            if (row.CenterY - last.CenterY > 2.2 * Math.Max(8, last.Box.Height)) break;
            if (readingBox.BeforeLabels.Any(row.Text.Contains)) break;
            var words = row.Words.Where(w => w.Box.X >= left - 6 && w.Box.X < (left < maxX ? maxX : left + (maxX - 0))).ToList();
            if (words.Count == 0) continue;
            words = ExtendWordsAcrossGap(row, words);
            var text = row.TextOf(words);
            if (IsSellerLine(text)) continue;
            if (ParseBuyerLine(text) is not { } line) break;
            invoice.BuyerLines.Add(line);
            used.AddRange(words);
            last = row;
            if (ParseCountryCode(line) != null && invoice.BuyerLines.Count > 1) break;
        }
    }

    // splits the buyer lines into name, contact, street, postcode, city and country
    private void ApproximateBuyerBlockBoundaries()
    {
        var lines = invoice.BuyerLines.Where(l => l.Trim().Length > 0).Select(l => l.Trim()).ToList();
        if (lines.Count == 0) return;
        invoice.BuyerName = lines[0];
        var last = lines.Count - 1;
        if (last > 0 && ParseCountryCode(lines[last]) is { } country && !PageText.IsPostcodeLine(lines[last]))
        {
            invoice.BuyerCountryCode = country;
            last--;
        }

        var postcodeLine = -1;
        for (var i = last; i >= 1; i--)
            if (PageText.IsPostcodeLine(lines[i])) { postcodeLine = i; break; }
        if (postcodeLine < 0)
        {
            if (last >= 1) invoice.BuyerStreet = lines[last];
            invoice.Infos.Add("Käuferadresse: keine Zeile mit Postleitzahl und Ort erkannt.");
            return;
        }

        var match = PostcodeCityParts.Match(lines[postcodeLine]);
        if (!match.Success) match = CityPostcodeParts.Match(lines[postcodeLine]);
        invoice.BuyerPostcode = match.Groups["postcode"].Value;
        invoice.BuyerCity = match.Groups["city"].Value.Trim();
        if (invoice.BuyerCountryCode.Length == 0 && ParseCountryCode(lines[postcodeLine]) is { } prefixCountry) invoice.BuyerCountryCode = prefixCountry;
        if (postcodeLine >= 2) invoice.BuyerStreet = lines[postcodeLine - 1];
        for (var i = 1; i < postcodeLine - 1; i++)
        {
            if (ContactLine.IsMatch(lines[i])) invoice.BuyerContactName = ContactLine.Replace(lines[i], string.Empty).Trim();
            else invoice.BuyerStreet2 = invoice.BuyerStreet2 == null ? lines[i] : invoice.BuyerStreet2 + ", " + lines[i];
        }
    }

    // the account the invoice names for payment; recorded where it was read (the seller's account itself comes from the settings)
    private void ExtractPaymentMeans()
    {
        foreach (var row in pageText.Rows)
        {
            var match = IbanPattern.Match(row.Text);
            if (!match.Success) continue;
            var iban = Regex.Replace(match.Value, @"\s", string.Empty);
            AddValueSource("PaymentMeans", row, null);
            if (rules.Seller.Iban.Length > 0 && !string.Equals(Regex.Replace(rules.Seller.Iban, @"\s", string.Empty), iban, StringComparison.OrdinalIgnoreCase))
                invoice.Infos.Add("Bankverbindung im Beleg (" + iban + ") weicht von der IBAN der Einstellungen ab.");
            return;
        }
    }

    // the item lines of the table read into the invoice's lines
    private void ExtractLines(List<InvoiceFields> lines)
    {
        foreach (var fields in lines)
        {
            if (!IsValidTotalRow(fields))
            {
                invoice.Infos.Add(fields.Description + ": keine Position [" + Shorten(fields.Reference) + "]");
                continue;
            }

            var line = new InvoiceLine
            {
                Pos = fields.GetNumber() ?? string.Empty,
                Name = fields.GetDate() ?? string.Empty,
                LineTotal = PageText.ParseAmount(fields.GetCustomer())!.Value,
                UnitText = fields.GetCurrency() ?? string.Empty,
                Unit = ParseUnitCode(fields.GetCurrency()),
                Origin = fields.Description,
            };
            if (PageText.ParseAmount(fields.GetDueDate() ?? string.Empty) is { } quantity) line.Quantity = quantity;
            if (PageText.ParseAmount(fields.GetVendor() ?? string.Empty) is { } price) { line.UnitPrice = price; line.UnitPriceFromSource = true; }
            else line.UnitPrice = line.Quantity != 0 ? InvoiceModel.Round2(line.LineTotal / line.Quantity) : line.LineTotal;
            if ((ExtractFirstNumber(fields.GetSource()) ?? firstColumnNumber) is > 1 and var basis) line.PriceBasisQuantity = basis;
            if (fields.GetTotal() is { Length: > 0 } vat)
                line.TaxRate = PageText.ParsePercent(vat) ?? (PageText.ParseAmount(vat) is { } rate and >= 0 and <= 30 ? rate : null);
            if (fields.GetLabel() is { Length: > 0 } allowance) ApplyLineAllowance(line, allowance, fields.Description);
            invoice.Lines.Add(line);
            AddValueSource("line " + invoice.Lines.Count, fields.GetPage(), fields.GetBounds(), fields.Reference, null);
        }
    }

    // a later page's repetition of the table header
    private bool IsLabelRow(VisualRow row, List<(string role, double cx, double right)> columns)
        => PageText.RightmostAmount(row, 0) == null && row.Words.Count(IsTableHeaderWord) >= Math.Min(2, columns.Count);

    // the second line of a two-line table header ("Menge / Einheit" under "Einzelpreis")
    private bool IsColumnHeaderRow(VisualRow row)
        => !row.Text.Any(char.IsDigit) && row.Words.Any(IsTableHeaderWord);

    private bool IsTableHeaderWord(PdfWord word)
        => rules.Table.RoleOf(word.Text) != null
           || new[] { rules.Table.Pos, rules.Table.Name, rules.Table.Quantity, rules.Table.Unit, rules.Table.UnitPrice, rules.Table.LineTotal, rules.Table.VatLabels }
               .Any(labels => labels.Any(label => IsHeaderMatch(word.Text, label)));

    // whether an item line follows before the table's end: a row that begins in the first two columns
    // and has an amount in the line-total column (a totals row begins further right)
    private bool HasItemsBelow(int rowIndex, int endIndex, double[] bounds, int totalColumn)
    {
        foreach (var row in pageText.Rows.Where(r => r.Index > rowIndex && r.Index < endIndex))
        {
            if (row.Words.Count == 0 || row.Words[0].CenterX > bounds[Math.Min(2, bounds.Length - 1)]) continue;
            foreach (var word in row.Words)
            {
                if (PageText.ParseAmount(word.Text) == null) continue;
                if (totalColumn < 0 || (word.CenterX > bounds[totalColumn] && word.CenterX <= bounds[totalColumn + 1])) return true;
            }
        }
        return false;
    }

    // running text across the table: a row without amounts whose words cross three or more column borders
    private static bool LeavesColumns(VisualRow row, double[] bounds)
    {
        if (PageText.RightmostAmount(row, 0) != null || bounds.Length < 4) return false;
        var crossed = bounds.Skip(1).Take(bounds.Length - 2).Count(border => row.Words.Any(w => w.Box.X < border && w.Box.Right > border));
        return crossed >= 3;
    }

    // a unit abbreviation ("Stk", "h", "m²", "kg")
    private static bool IsShortCode(string text) => Regex.IsMatch(text.Trim(), @"^[\p{L}.²³/]{1,6}$");

    /// <summary>The cursor over the table rows, with the label tests the row loop hands to LINQ.</summary>
    private sealed class RowCursor
    {
        public VisualRow Row = null!;

        internal bool MatchesLabel(string label) => PageText.TryMatchLabel(Row, label, out _, out _);

        internal bool StartsWithOrMatchesLabel(string label) => PageText.StartsWithLabel(Row.Text, label) || PageText.TryMatchLabel(Row, label, out _, out _);

        internal bool MatchesSkipPattern(string pattern) => Row.Text.Contains(pattern, StringComparison.OrdinalIgnoreCase);
    }

    /// <summary>The amount of a table cell.</summary>
    private static class AmountCells
    {
        public static decimal? Amount(PdfWord word) => PageText.ParseAmount(word.Text);
    }

    private sealed partial class DelegateCache
    {
        internal string NormalizeCell(string? cell) => cell == null ? null! : Regex.Replace(cell, @"\s+", " ").Trim();

        internal string TextOrEmpty(string? text) => text ?? string.Empty;

        internal string TextOrEmptyCopy(string? text) => text ?? string.Empty;

        internal string TextOrEmptyFallback(string? text) => text ?? string.Empty;

        internal string BlockTextNormalized(TextBlock block) => Regex.Replace(block.GetText(), @"\s+", " ").Trim();

        internal bool HasContent(string text) => text.Length > 0;

        internal bool TextsEquivalent((string First, string Second) pair) => PageText.Norm(pair.First ?? string.Empty) == PageText.Norm(pair.Second ?? string.Empty);

        internal IEnumerable<TextLine> GetBlockLines(TextBlock block) => block.Runs;

        internal IEnumerable<SearchHit> GetLineTokens(TextLine line) => line.Items;

        internal PdfWord ToPdfWord(SearchHit hit) => new() { Text = hit.Label, Box = hit.Area, Page = hit.PageIndex, FontSize = hit.Score };

        internal int RowIndexOf(VisualRow row) => row.Index;

        internal bool IsNumericWord(PdfWord word) => PageText.ParseAmount(word.Text) != null;

        internal ColumnLabel ToColumnSpan(PdfWord word) => new(word.Text, word.Box.X, word.Box.Right);

        internal double WordFontSizeOf(PdfWord word) => word.FontSize;

        internal int CompareColumnSpans(ColumnLabel left, ColumnLabel right) => left.GetX().CompareTo(right.GetX());

        internal (string role, double cx, double right) ToColumnEntry(KeyValuePair<string, (double, double)> column) => (column.Key, column.Value.Item1, column.Value.Item2);

        internal double ColumnEntryStartOf((string role, double cx, double right) column) => column.cx;

        internal bool IsRegularColumnLabel((string role, double cx, double right) column) => column.role == "Name";

        internal double ColumnEntryEndOf((string role, double cx, double right) column) => column.right;

        // the columns in reading order, left edge first
        internal double ColumnEntryWidthOf((string role, double cx, double right) column) => column.cx;

        internal string HeaderCellLabelWithRole(TableHeaderCell cell) => cell.Role.Length > 0 ? cell.Text + "=" + cell.Role : cell.Text;

        internal string ColumnEntryNameOf((string role, double cx, double right) column) => column.role;

        internal string ColumnEntryNameOnly((string role, double cx, double right) column) => column.role;

        internal bool IsLineTotalEntry((string role, double cx, double right) column) => column.role == "LineTotal";

        internal bool IsNotSpecialEntry((string role, double cx, double right) column) => column.role == "UnitPrice";

        internal bool IsTotalEntry((string role, double cx, double right) column) => column.role == "Quantity";

        // the columns whose cells hold amounts, quantities or units
        internal bool IsSpecialLabel(string role) => role is "Quantity" or "Unit" or "UnitPrice" or "LineTotal";

        internal bool IsIntPresent(int? index) => index.HasValue;

        internal int IntValueOf(int? index) => index!.Value;

        // a rule line of dashes, underscores or dots between the table rows
        internal bool WordMatchesPattern(PdfWord word) => Regex.IsMatch(word.Text, @"^[-_=.·…]+$");

        internal double WordSizeOf(PdfWord word) => word.Box.Height;

        internal double WordFontHeight(PdfWord word) => word.Box.Height;

        internal double WordFontScale(PdfWord word) => word.FontSize;

        internal double WordMeasuredSize(PdfWord word) => word.FontSize;

        internal bool WordIsAmount(PdfWord word) => PageText.ParseAmount(word.Text) != null;

        internal List<PdfWord> WrapWordInList(PdfWord word) => [word];

        internal string WordTextOf(PdfWord word) => word.Text;

        internal bool IsNeitherAmountNorPercent(string value) => PageText.ParseAmount(value) == null && PageText.ParsePercent(value) == null;

        internal bool IsAmountOrPercent(string value) => !IsNeitherAmountNorPercent(value);

        internal bool TextMatchesPattern(string text) => Regex.IsMatch(text, StringTable.Decode(-430503872));

        internal bool LooksLikePercent(string text) => PageText.ParsePercent(text) != null;
    }
}
