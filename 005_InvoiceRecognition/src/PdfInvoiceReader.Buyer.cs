/*
 * Reads label values and the buyer address from PDF text grouped into visual rows. ReadBuyer picks
 * one strategy from the buyer rules: a reading rectangle (a configured region or the rules' own
 * box), section labels handed to ExtractBuyer, or the rows that follow an anchor line. Each
 * strategy fills invoice.BuyerLines and collects the words it used; those words then drive a
 * truncation warning and the recorded value source. ReadLabelValue finds a value by its position
 * relative to the label, then narrows it with the rule regex and whitespace normalization.
 * Document types are classified by marker strings in a fixed order of precedence.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text.RegularExpressions;
using InvoiceCore;
using s2industries.ZUGFeRD;

namespace InvoiceRecognition;

public sealed partial class PdfInvoiceReader
{
    /// <summary>
    /// Resolves one label rule on one visual row: the words clustered around the label, the text right after
    /// the label, or the words below it, depending on the rule's "where". Only then is the rule regex applied
    /// to pull just the value out.
    /// </summary>
    private string ReadLabelValue(LabelRule r, VisualRow line, int p, int c, List<string> otherLabels, out IEnumerable<PdfWord> used)
    {
        // A null v means no value was found; it stays null through the regex step, and
        // NormalizeValue passes null on.
        string v = null;
        used = Array.Empty<PdfWord>();
        string where = r.Where.ToLowerInvariant();
        if (where == VocabularyMatch.WhereBelowLabel)
        {
            List<PdfWord> below = PageText.ClusterAround(line, p, c);
            v = line.TextOf(below); used = below;
        }
        else
        {
            var (inline, after) = PageText.TextAfterLabel(line, r.Labels, p, c, otherLabels);
            if (where == VocabularyMatch.WhereBelow || where == VocabularyMatch.WhereRectangle)
            {
                // For "below", any text after the label is accepted, while "rectangle" also
                // requires a regex match; otherwise v stays null and the block further down may
                // still fill it.
                if (after.Length > 0 && (where == VocabularyMatch.WhereBelow || PageText.MatchesRegex(after, r.Regex)))
                {
                    // The value's words start at the label word c when that word already carries
                    // inline text, otherwise at the next word, and they end before the next other
                    // label; e.g. c=2, no inline text, end=5 takes words 3 and 4, and an earlier
                    // end gives none.
                    int first = inline.Length > 0 ? c : c + 1;
                    int end = PageText.FirstLabelAt(line, otherLabels, c + 1);
                    used = line.Words.Skip(first).Take(Math.Max(0, end - first));
                    v = after;
                }
            }
            // Rectangle rules reach this block only when the inline pass left v null.
            if ((where == VocabularyMatch.WhereRightOfLabel || where == VocabularyMatch.WhereRectangle)
                && v == null)
            {
                // For a rectangle with text after the label, a row that also holds table column
                // headers yields nothing; otherwise a single regex-matching value is taken.
                // Right-of-label rules, and rectangles with nothing after the label, use
                // WordsBelowLabel.
                var beside = where == VocabularyMatch.WhereRectangle && after.Length > 0
                    ? (RowHasOtherTableLabel(line, p, c) ? new List<PdfWord>() : pageText.SingleValueBelowLabel(line, p, c, r.Regex))
                    : pageText.WordsBelowLabel(line, p, c);
                if (beside.Count > 0) { v = line.TextOf(beside); used = beside; }
            }
        }
        if (v != null && !string.IsNullOrEmpty(r.Regex))
        {
            Match vm = Regex.Match(v, r.Regex);
            // The first capture group wins when the regex has one, and a failed match drops the
            // value; e.g. "Nr\.\s*(\d+)" on "Nr. 123" gives "123".
            v = vm.Success ? (vm.Groups.Count > 1 ? vm.Groups[1].Value : vm.Value) : null;
        }
        return NormalizeValue(v);
    }

    /// <summary>
    /// The other labels a rule's value might sit next to — the labels of every other rule (cached: the list
    /// is the same for every rule of a document).
    /// </summary>
    private List<string> GetOtherLabels(string field, IEnumerable<string> extraStop)
    {
        // The list is cached per field, so extraStop only takes effect on the first call for that
        // field.
        if (!extraLabels.TryGetValue(field, out var found))
            extraLabels[field] = found = Vocabulary.OtherLabels(field, extraStop);
        return found;
    }

    /// <summary>True when the visual row carries one of the invoice table's own column headers.</summary>
    private bool RowHasOtherTableLabel(VisualRow line, int p, int c) => PageText.RowHasOtherLabel(line,
        rules.Table.Pos.Concat(rules.Table.Quantity).Concat(rules.Table.Unit)
            .Concat(rules.Table.UnitPrice).Concat(rules.Table.LineTotal), p, c);

    /// <summary>Word runs that make up a value.</summary>
    private static List<PdfWord> NarrowToValue(IEnumerable<PdfWord> words, string covers) => PageText.NarrowToValue(words, covers);

    private static string NormalizeValue(string s)
    {
        if (s == null) return null;
        // Whitespace runs collapse to one space, and an all-blank result becomes null, so callers
        // see a single form of "no value".
        s = Regex.Replace(s, @"\s+", " ").Trim();
        return s.Length == 0 ? null : s;
    }

    private BuyerRules GetBuyerRules()
    {
        if (!rules.Regions.TryGetValue(VocabularyMatch.WhereBuyerAddress, out RegionRule region))
            return rules.Buyer;
        // Only the box geometry is taken from the region; no other buyer setting is copied.
        return new BuyerRules { X = region.X, Y = region.Y, Width = region.Width, Height = region.Height };
    }

    private bool HasWordsInBuyerBox(VisualRow line)
    {
        BuyerRules buyerRules = GetBuyerRules();
        // Any positive overlap counts here, unlike the MinOverlap threshold used when reading.
        return buyerRules.HasBox && line.Words.Any(w => OverlapFraction(w, buyerRules) > 0);
    }

    private string GetFirstPageText() =>
        string.Join("\n", pageText.RowsOnPage(pageText.Pages.Count > 0 ? pageText.Pages[0] : 0).Select(r => r.Text));

    private bool IsProforma(string documentText)
    {
        string norm = PageText.Norm(documentText);
        // The text and each marker are both passed through PageText.Norm before the ordinal
        // comparison.
        return rules.Types.Proforma.Any(marker => norm.Contains(PageText.Norm(marker), StringComparison.Ordinal));
    }

    private InvoiceType ClassifyDocumentType(string documentText)
    {
        string norm = PageText.Norm(documentText);
        // The order sets precedence: text that holds both credit-note and correction markers is
        // classified as CreditNote.
        if (rules.Types.CreditNote.Any(marker => norm.Contains(PageText.Norm(marker), StringComparison.Ordinal))) return InvoiceType.CreditNote;
        if (rules.Types.Correction.Any(marker => norm.Contains(PageText.Norm(marker), StringComparison.Ordinal))) return InvoiceType.Correction;
        if (rules.Types.PartialInvoice.Any(marker => norm.Contains(PageText.Norm(marker), StringComparison.Ordinal))) return InvoiceType.PartialInvoice;
        return InvoiceType.Invoice;
    }

    private void ReadBuyer()
    {
        RegionRule region = rules.Regions.GetValueOrDefault(VocabularyMatch.WhereBuyerAddress);
        BuyerRules readingBox = GetBuyerRules();
        // Without a region, the first listed page is read, or page 1 when none is listed.
        int page = region != null ? ResolvePage(region) :
            (pageText.Pages.Count > 0 ? pageText.Pages[0] : 1);
        var used = new List<PdfWord>();
        if (readingBox.HasBox)
        {
            VisualRow anchorRow = null;
            double anchorX = 0;
            foreach (VisualRow row in pageText.RowsOnPage(page))
            {
                List<PdfWord> words = row.Words.Where(w => OverlapFraction(w, readingBox) >= MinOverlap).ToList();
                if (words.Count == 0) continue;
                // Without a configured region, the run is extended rightwards across small gaps,
                // so a box that clips a line still takes the whole run.
                if (region == null) words = ExtendWordsAcrossGap(row, words);
                string text = row.TextOf(words);
                // Seller lines and unparseable lines are skipped, and reading continues with the
                // next row.
                if (IsSellerLine(text)) continue;
                string buyer = ParseBuyerLine(text);
                if (buyer == null) continue;
                invoice.BuyerLines.Add(buyer);
                used.AddRange(words);
                // The last accepted row and the X of its first word anchor the downward extension.
                anchorRow = row; anchorX = words[0].Box.X;
            }
            if (region == null && anchorRow != null)
                ExtendBuyerBlock(readingBox, page, anchorRow, anchorX, used);
        }
        else if (readingBox.SectionLabels.Count > 0)
        {
            ExtractBuyer(readingBox, page, used);
        }
        else if (!string.IsNullOrEmpty(readingBox.AfterLineContaining))
        {
            double maxX = pageText.PageSizes[page].Item1 * readingBox.MaxXFraction;
            string anchor = PageText.Squash(readingBox.AfterLineContaining);
            bool found = false;
            foreach (VisualRow row in pageText.RowsOnPage(page))
            {
                if (!found)
                {
                    // Both sides are squashed before the comparison; rows up to and including the
                    // anchor row are skipped.
                    if (PageText.Squash(row.Text).Contains(anchor, StringComparison.Ordinal)) found = true;
                    continue;
                }
                // Reading stops at the first row whose plain text contains a stop label.
                if (readingBox.BeforeLabels.Any(row.Text.Contains)) break;
                // Words starting right of maxX are dropped; e.g. a width of 595 with a fraction of
                // 0.5 gives 297.5.
                List<PdfWord> words = row.Words.Where(w => w.Box.X <= maxX).ToList();
                if (words.Count == 0) continue;
                string t = row.TextOf(words).Trim();
                if (t.EndsWith(':')) continue;   // a row of another labelled block
                invoice.BuyerLines.Add(t);
                used.AddRange(words);
            }
            // When the anchor is never seen, only an info note is added and BuyerLines stays
            // unchanged.
            if (!found) invoice.Infos.Add("Ankerzeile [" + readingBox.AfterLineContaining + "] nicht gefunden.");
        }

        AddSplitWordWarnings(used);

        // With a region, the value is recorded against that region; otherwise it is recorded
        // against the used words, when there are any.
        if (region != null && invoice.BuyerLines.Count > 0)
            AddRegionValue(VocabularyMatch.WhereBuyerAddress, region,
                string.Join(" ", invoice.BuyerLines));
        else if (used.Count > 0)
            AddValueSource(VocabularyMatch.WhereBuyerAddress, page, used,
                string.Join(" ", invoice.BuyerLines), null);
        ApproximateBuyerBlockBoundaries();
    }

    private void AddSplitWordWarnings(List<PdfWord> words)
    {
        if (words.Count == 0) return;
        // Only rows holding used words are checked, and the first truncation found ends the
        // search.
        foreach (VisualRow row in pageText.Rows.Where(r => r.Words.Any(words.Contains)))
        {
            int last = -1;
            for (int i = 0; i < row.Words.Count; i++)
            {
                if (words.Contains(row.Words[i])) last = i;
            }
            if (last >= 0 && last + 1 < row.Words.Count)
            {
                PdfWord next = row.Words[last + 1];
                // The gap limit is 3 × max(6, font size), e.g. 30 units at font size 10; a closer
                // next word suggests the address continues past the box.
                if (!(next.Box.X - row.Words[last].Box.Right > 3 * Math.Max(6, next.FontSize)))
                {
                    invoice.Warnings.Add($"Käuferadresse möglicherweise abgeschnitten: \"{Shorten(row.TextOf(row.Words.Take(last + 1)))}\" wird fortgesetzt mit \"{Shorten(row.TextFrom(last + 1))}\" (Leserechteck prüfen).");
                    return;
                }
            }
        }
    }

    private void ExtendBuyerBlock(BuyerRules readingBox, int page, VisualRow anchorRow, double anchorX, List<PdfWord> used)
    {
        // A postcode only counts after the first line; when the last line is already a country,
        // the block is complete.
        bool hasPostcode = invoice.BuyerLines.Skip(1).Any(PageText.IsPostcodeLine);
        if (invoice.BuyerLines.Count > 1 && ParseCountryCode(invoice.BuyerLines[^1]) != null) return;
        foreach (VisualRow below in pageText.RowsOnPage(page).Where(r => r.CenterY > anchorRow.CenterY))
        {
            // The block is capped at seven lines.
            if (invoice.BuyerLines.Count >= 7) return;
            // Each row must lie within 1.6 × max(8, anchor row height) of the last accepted row,
            // e.g. 16 units for a height of 10.
            if (below.CenterY - anchorRow.CenterY > 1.6 * Math.Max(8, anchorRow.Box.Height)) return;
            List<PdfWord> words = below.Words
                .Where(w => w.Box.X >= readingBox.X && w.Box.X < readingBox.X + readingBox.Width).ToList();
            // The first word must start within 6 units of the anchor X, so only left-aligned lines
            // continue the block.
            if (words.Count == 0 || Math.Abs(words[0].Box.X - anchorX) > 6) return;
            words = ExtendWordsAcrossGap(below, words);
            string text = below.TextOf(words);
            if (IsSellerLine(text)) return;
            string line = ParseBuyerLine(text);
            if (line == null) return;
            // After a postcode line, only a country line may follow.
            if (hasPostcode && ParseCountryCode(line) == null) return;
            invoice.BuyerLines.Add(line);
            used.AddRange(words);
            // Adding a country line, or the line after a postcode, ends the block; otherwise the
            // anchor moves down, so spacing is always measured from the last accepted row.
            if (hasPostcode || ParseCountryCode(line) != null) return;
            hasPostcode = PageText.IsPostcodeLine(line);
            anchorRow = below;
        }
    }

    private static List<PdfWord> ExtendWordsAcrossGap(VisualRow row, List<PdfWord> words)
    {
        var result = new List<PdfWord>(words);
        // Scanning starts right after the last given word, which must be in the row; words must
        // not be empty.
        for (int i = row.Words.IndexOf(words[^1]) + 1; i < row.Words.Count; i++)
        {
            PdfWord next = row.Words[i];
            // The gap is measured from the last word taken so far, using the same limit as the
            // truncation warning.
            if (next.Box.X - result[^1].Box.Right > 3 * Math.Max(6, next.FontSize)) break;
            result.Add(next);
        }
        return result;
    }
}
