/*
 * Derives extraction rules for one seller from sample PDFs and records each decision in Log. Build
 * starts from the optional base profile and the vocabulary, then picks a number format by counting
 * two groups of keyword matches. It reads the samples once with provisional rules to find the
 * totals page, then tries every vocabulary label for each field on each sample. Next it settles
 * the order reference and the buyer block, and re-reads all samples with the final rules to set
 * the counters. PageText.NumberFormat is static shared state, and Build sets it before any reading
 * so every later parse uses the chosen format.
 */
using System.Text.RegularExpressions;
using PdfParserLibrary.DocumentModel;
using InvoiceCore;

namespace InvoiceRecognition;

/// <summary>Derives extraction rules for a seller's invoice layouts from the text positions in sample PDFs.</summary>
public sealed class RulesBuilder
{
    /// <summary>
    /// Build never clears this list, so a second call appends after the first run's entries.
    /// </summary>
    public List<string> Log { get; } = [];
    /// <summary>
    /// This and the counters below are set only at the end of Build, from the final re-read, and
    /// stay zero until then.
    /// </summary>
    public int SampleCount { get; private set; }
    public int InvoiceNoFound { get; private set; }
    /// <summary>samples in which obligatory BuyerName + BuyerPostcode were found.</summary>
    public int BuyersComplete { get; private set; }

    /// <summary>
    /// The table column tokens are gathered once here; ValueAtLabel uses them to refuse a value
    /// below a label whose row also holds a column label.
    /// </summary>
    static RulesBuilder()
    {
        var t = Vocabulary.Table();
        tableLabelTokens = [.. t.Pos, .. t.Quantity, .. t.Unit, .. t.UnitPrice, .. t.LineTotal];
    }
    private static readonly List<string> tableLabelTokens;

    /// <summary>
    /// Each step reads the rules the earlier steps produced, so the order matters: number format,
    /// page range, labelled fields, order reference, buyer block, then the final re-read.
    /// </summary>
    public ExtractionRules Build(string name, IReadOnlyList<PdfDocument> samples, SellerConfig seller, ExtractionRules? baseProfile)
    {
        var rules = new ExtractionRules
        {
            Name = name,
            Seller = seller,
            Units = baseProfile?.Units ?? new Dictionary<string, string>(),
            DefaultTaxRate = baseProfile?.DefaultTaxRate ?? 19m,
            ZeroRateCategory = baseProfile?.ZeroRateCategory ?? StringTable.Decode(-430505958),
            ZeroRateExemptionReason = baseProfile?.ZeroRateExemptionReason,
            VatFromGrossRounding = baseProfile?.VatFromGrossRounding ?? false,
            Regions = baseProfile?.Regions ?? new Dictionary<string, RegionRule>(),
            Table = Vocabulary.Table(),
            Totals = Vocabulary.Totals(),
            PreviousPayments = Vocabulary.PreviousPayments(),
            Types = Vocabulary.Types(),
            PaymentTerms = new LabelRule { Labels = [.. Vocabulary.PaymentTermsLabels], Where = StringTable.Decode(-430496519) },
            Period = new LabelRule { Labels = [.. Vocabulary.PeriodLabels], Where = "right" },
        };
        // Columns come from the base profile only when one is given; otherwise the vocabulary's
        // table rule keeps its own.
        if (baseProfile != null) rules.Table.Columns = baseProfile.Table.Columns;
        // This rule has no labels and takes the first run of five or more digits on page 0,
        // captured as group 1.
        rules.Fields["SellerAccountNumber"] = new LabelRule { Labels = [], Where = StringTable.Decode(-430505358), Regex = @"\b(\d{5,})\b", Page = 0 };

        // Page text first covers every page, because no page list is passed.
        List<PageText> pages = [.. samples.Select(static d => PageText.FromDocument(d, null))];
        int invLo = pages.Sum(static pt => System.Text.RegularExpressions.Regex.Matches(pt.FullText, @"(?i)Invoice\s*(?:No|Number|#)").Count);
        int invHi = pages.Sum(static pt => System.Text.RegularExpressions.Regex.Matches(pt.FullText, @"(?i)(?:Buyer|Deliver\w*|Bill\w*|Ship\w*)\s+(?:To|Address)").Count);
        // For example, 3 invoice-number matches against 5 address-label matches picks the first
        // format; a tie picks the second.
        rules.NumberFormat = invHi > invLo ? StringTable.Decode(-430504215) : StringTable.Decode(-430505965);
        // This must be set before ReadModels, since the reader's parsing runs through PageText.
        PageText.NumberFormat = rules.NumberFormat;
        Log.Add($"_summary: assumed decimal separator {rules.NumberFormat}, invoice keywords {invLo} (Inv. No … ) vs {invHi} (Buyer/Deliver/Bill/Ship… labels)");
        // The provisional read runs with no labelled fields yet; it is used only for each sample's
        // TotalsPage.
        var provisional = ReadModels(rules, samples);
        List<int> totalsPages = [.. provisional.Select(static r => r.TotalsPage).Distinct()];
        // This applies only when every sample reports the same totals page, that page is at least
        // 1, and some sample is longer. For example, totals all on page 2 and one 3-page sample
        // give InvoicePages [1, 2], and the page text is rebuilt without page 3.
        if (totalsPages.Count == 1 && totalsPages[0] >= 1 && samples.Any(d => d.PageCount > totalsPages[0]))
        {
            rules.InvoicePages = Enumerable.Range(1, totalsPages[0]).ToList();
            pages = [.. samples.Select(d => PageText.FromDocument(d, rules.InvoicePages))];
            Log.Add($"_vm-setting: the invoice is confined to the pages {totalsPages[0]}..1 (own pages of the preceding commercial invoice are not read) — page found in {totalsPages[0]} of the samples");
        }

        foreach (var (fieldKey, labels) in Vocabulary.FieldLabels)
        {
            string? regex = Vocabulary.FieldRegex.GetValueOrDefault(fieldKey);
            // Every field except the two decoded keys is strict, so ValueAtLabel rejects its
            // values when they exceed 40 characters or 4 words.
            bool strict = fieldKey != StringTable.Decode(-430505866) && fieldKey != StringTable.Decode(-430505849);
            List<(string Label, int Hits, int Rank, string SampleValue)> located = [];
            // Each label is tried on its own, so its hit count shows how many samples it alone can
            // read.
            for (int rank = 0; rank < labels.Length; rank++)
            {
                var labelRules = new LabelRule { Labels = [labels[rank]], Where = "below", Regex = regex };
                var values = pages.Select(pt => ReadField(pt, labelRules, strict, fieldKey))
                    .Where(static v => v != null).Select(static v => v!).ToList();
                if (values.Count > 0) located.Add((labels[rank], values.Count, rank, values[0]));
            }
            if (located.Count > 0)
            {
                // The best label has the most hits; ties go to the label earlier in the
                // vocabulary.
                var best = located.OrderByDescending(static x => x.Hits).ThenBy(static x => x.Rank).First();
                // longer labels ending in the best label's wording come first, then the best label itself,
                // then the other located labels by hits and rank.
                string bestNorm = PageText.Squash(best.Label);
                // These longer labels are kept even if they never hit. ReadField goes through
                // labels in this order and returns the first value it finds, so they are tried
                // before the best label.
                List<string> ordered = [..labels.Where(l => l != best.Label && PageText.Squash(l).EndsWith(bestNorm, StringComparison.Ordinal))];
                ordered.Add(best.Label);
                foreach (var other in located.OrderByDescending(static x => x.Hits).ThenBy(static x => x.Rank))
                    if (!ordered.Contains(other.Label)) ordered.Add(other.Label);
                rules.Fields[fieldKey] = new LabelRule { Labels = ordered, Where = "below", Regex = regex };
                Log.Add($"{fieldKey}: '{best.Label}' below (found in {best.Hits} of {pages.Count} samples, e.g. '{best.SampleValue}'" +
                    (ordered.Count > 1 ? "; fallbacks: " + string.Join(", ", ordered.Where(l => l != best.Label).Select(l => $"'{l}'")) : string.Empty) + ")");
                // A located field skips the digit-run fallback below.
                continue;
            }
            // Only the invoice number falls back to an unlabelled search, which takes a run of at
            // least 8 digits with no digit on either side.
            if (fieldKey == "InvoiceNumber")
            {
                // value as a long digit run
                var numFmt = new LabelRule { Labels = [], Where = StringTable.Decode(-430505358), Regex = @"(?<!\d)(\d{8,})(?!\d)" };
                // FindByRegex skips matches whose cluster belongs to another field's label, so a
                // hit here means a free-standing digit run.
                var hits = pages.Select(pt => FindByRegex(pt, numFmt, fieldKey)).Where(static v => v != null).ToList();
                if (hits.Count > 0)
                {
                    rules.Fields[fieldKey] = numFmt;
                    Log.Add($"InvoiceNumber: digit value beside a number-like label ({hits.Count} of {pages.Count} samples, e.g. '{hits[0]}')");
                }
                else Log.Add("InvoiceNumber: no placement found");
                continue;
            }
            // A missing order reference is not logged here because the steps below still assign
            // it.
            if (fieldKey != "OrderReference") Log.Add($"{fieldKey}: no placement found");
        }

        // order reference: read beside the invoice-number labels, or by a digit run where the invoice number itself was found that way.
        if (rules.Fields.TryGetValue("InvoiceNumber", out var numberRule) && numberRule.Labels.Count > 0)
        {
            // The order reference is then looked for to the right of the same labels, as a run of
            // ten or more digits.
            var hit = new LabelRule { Labels = numberRule.Labels, Where = "right", Regex = @"\b\d{10,}\b" };
            int found = pages.Count(pt => ReadField(pt, hit, true, "OrderReference") != null);
            // This counts the samples read by an OrderReference rule already found from its own
            // labels, or 0 if there is none.
            int tier = rules.Fields.TryGetValue("OrderReference", out var fallbackRule)
                ? pages.Count(pt => ReadField(pt, fallbackRule, true, "OrderReference") != null)
                : 0;
            // The new rule replaces that one only if it reads at least as many samples: 4 against
            // 4 replaces it, 3 against 4 keeps the labelled rule.
            if (found > 0 && found >= tier)
            {
                rules.Fields["OrderReference"] = hit;
                Log.Add($"OrderReference: column-text block ({found} of {pages.Count} samples)");
            }
        }
        else if (numberRule != null && numberRule.Where == StringTable.Decode(-430505358))
        {
            // The same digit-run pattern is rewritten with a decoded replacement, then must be
            // followed by only whitespace up to a line break or the end of the text.
            string regex = @"(?<!\d)(\d{8,})(?!\d)".Replace(StringTable.Decode(-430494943), StringTable.Decode(-430494907)) + @"\s*(?:$|\n)";
            var hit = new LabelRule { Labels = [], Where = StringTable.Decode(-430505358), Regex = regex, SkipBuyerBox = false };
            int found = pages.Count(pt => FindByRegex(pt, hit, "OrderReference") != null);
            if (found > 0)
            {
                rules.Fields["OrderReference"] = hit;
                Log.Add($"OrderReference: borders the table ({found} of {pages.Count} samples)");
            }
        }
        // This fallback ensures that OrderReference always has a rule, even when no sample
        // confirmed one.
        if (!rules.Fields.ContainsKey("OrderReference"))
        {
            rules.Fields["OrderReference"] = new LabelRule { Labels = [], Where = StringTable.Decode(-430505358), Regex = @"\b\d{10,}\b", Page = 0 };
            Log.Add("OrderReference: no placement confirmed funds in the samples");
        }

        // The buyer rules must be set before the final re-read so that BuyersComplete reflects
        // them.
        DetectBuyer(rules, pages, seller);
        var finalModels = ReadModels(rules, samples);
        // A sample counts as complete only if both buyer name and postcode are non-empty.
        int complete = finalModels.Count(static r => r.BuyerName.Length > 0 && r.BuyerPostcode.Length > 0);
        Log.Add($"_summary: customer block in {complete} of {finalModels.Count} samples");
        SampleCount = finalModels.Count;
        BuyersComplete = complete;
        InvoiceNoFound = finalModels.Count(static r => r.InvoiceNo.Length > 0);
        int clean = 0;
        foreach (var (model, index) in finalModels.Select(static (r, i) => (r, i)))
        {
            // Only warnings containing one of the four decoded fragments count, and a sample with
            // none of them is counted as clean.
            List<string> warnings = [.. model.Warnings.Where(static w =>
                w.Contains(StringTable.Decode(-430496704)) || w.Contains(StringTable.Decode(-430496686)) ||
                w.Contains(StringTable.Decode(-430496670)) || w.Contains(StringTable.Decode(-430496650)))];
            if (warnings.Count == 0) clean++;
            else Log.Add("page" + Path.GetFileName(samples[index].SourceFilePath ?? (index + 1).ToString()) + StringTable.Decode(-430494415) + string.Join(" ", warnings));
        }
        Log.Add($"{StringTable.Decode(-430494366)}{clean} of {samples.Count}{StringTable.Decode(-430494325)}");
        return rules;
    }

    /// <summary>Runs the rules over all sample documents.</summary>
    private static List<InvoiceModel> ReadModels(ExtractionRules profile, IReadOnlyList<PdfDocument> samples)
    {
        // A new reader is made per sample, and documents without a source path are named "page"
        // plus their 1-based index.
        return [.. samples.Select((d, i) => new PdfInvoiceReader(profile).Read(d, d.SourceFilePath ?? $"page{i + 1}", true))];
    }

    /// <summary>
    /// Label hits that sit inside prose, or where the label runs on into a longer label, are
    /// skipped. Each label is tried at its first hit, and the first value found is returned.
    /// </summary>
    private static string? ReadField(PageText pt, LabelRule rule, bool strictAddress, string fieldKey)
    {
        List<string> otherLabels = Vocabulary.OtherLabels(fieldKey, rule.Labels);
        foreach (var (row, labelStart, labelEnd) in pt.FirstHitPerLabel(rule.Labels, rule.Page,
            (r, start, end) => !PageText.IsProse(r, start) && !PageText.IsLabelContinuation(r, rule.Labels, start, end)))
        {
            string? value = ValueAtLabel(pt, rule, strictAddress, row, labelStart, labelEnd, otherLabels);
            if (value != null) return value;
        }
        return null;
    }

    private static string? ValueAtLabel(PageText pt, LabelRule rule, bool strictAddress, VisualRow row, int labelStart, int labelEnd, List<string> otherLabels)
    {
        // Item2 is the text that follows the label on its own row.
        string value = PageText.TextAfterLabel(row, rule.Labels, labelStart, labelEnd, otherLabels).Item2;
        // For any placement but "right" (case-insensitive), the rows below are used when the
        // same-row text is empty or fails the regex.
        if (!rule.Where.Equals("right", StringComparison.OrdinalIgnoreCase))
        {
            if (value.Length == 0 || !PageText.MatchesRegex(value, rule.Regex))
            {
                // With nothing beside the label, all words below it are taken. When text beside it
                // fails the regex, only a single regex-matching value below is taken, and none at
                // all if the label row also holds a table column token.
                string below = value.Length == 0
                    ? row.TextOf(pt.WordsBelowLabel(row, labelStart, labelEnd))
                    : PageText.RowHasOtherLabel(row, tableLabelTokens, labelStart, labelEnd)
                        ? string.Empty
                        : row.TextOf(pt.SingleValueBelowLabel(row, labelStart, labelEnd, rule.Regex));
                // An empty result below keeps the same-row text, which a set regex then rejects at
                // the match step.
                if (below.Length > 0) value = below;
            }
        }
        if (value.Length == 0) return null;
        if (!string.IsNullOrEmpty(rule.Regex))
        {
            Match match = Regex.Match(value, rule.Regex);
            if (!match.Success) return null;
            // Capture group 1 is preferred over the whole match, so patterns wrap the wanted part
            // in a group.
            value = match.Groups.Count > 1 ? match.Groups[1].Value : match.Value;
        }
        // Every match of the decoded pattern becomes one space, and the ends are trimmed.
        value = Regex.Replace(value, StringTable.Decode(-430504262), " ").Trim();
        if (value.Length == 0) return null;
        // For example, a 45-character value or "A B C D E" (five space-separated words) is dropped
        // for strict fields.
        if (strictAddress && (value.Length > 40 || value.Split(' ').Length > 4)) return null;
        return value;
    }

    private static string? FindByRegex(PageText pt, LabelRule rule, string fieldKey)
    {
        // rule.Regex must be non-null here, because a Regex is built from it on every call.
        var regex = new Regex(rule.Regex);
        // This field's own vocabulary labels are added so they never count as another field
        // claiming the value.
        IEnumerable<string> ownLabels = rule.Labels.Concat(Vocabulary.FieldLabels.GetValueOrDefault(fieldKey) ?? Array.Empty<string>());
        List<string> otherLabels = Vocabulary.OtherLabels(fieldKey, rule.Labels);
        // Rows are scanned in order and, within each row, clusters of words; the first unclaimed
        // match wins.
        foreach (VisualRow row in pt.RowsOnPage(rule.Page))
        {
            foreach (List<PdfWord> cluster in PageText.Clusters(row))
            {
                Match match = regex.Match(row.TextOf(cluster));
                if (!match.Success) continue;
                string value = match.Groups.Count > 1 ? match.Groups[1].Value : match.Value;
                if (!PageText.ClaimedByOtherLabel(row, cluster, PageText.NarrowToValue(cluster, value), ownLabels, otherLabels))
                    return value;
            }
        }
        return null;
    }

    /// <summary>Buyer block: by the address headers found on most samples, or else by the postcode → city block
    /// in the left half of the upper page (below 8 % and above 50 % of the page height).</summary>
    private void DetectBuyer(ExtractionRules profile, List<PageText> pages, SellerConfig seller)
    {
        // This is the largest x-fraction allowed for buyer sections found through address headers.
        const double cap = 0.7;
        // Finds the postcode-and-city row in the upper-left area of the first page and returns the
        // box of words around it, or null if there is none.
        Rect? Conventional(PageText pt)
        {
            int top = pt.Pages[0];
            var (pageWidth, pageHeight) = pt.PageSizes[top];
            string street = PageText.Squash(seller.Street);
            string postcodeCity = PageText.Squash(seller.Postcode + seller.City);
            string companyName = PageText.Squash(seller.Name);
            List<(VisualRow Row, List<PdfWord> Conventional, string Text)> groups = [];
            foreach (var row in pt.RowsOnPage(top))
            {
                // Only rows whose centre lies between 8% and 50% of the page height are
                // considered.
                if (row.CenterY < 0.08 * pageHeight || row.CenterY > 0.5 * pageHeight) continue;
                List<PdfWord> left = [.. row.Words.Where(w => w.CenterX < 0.5 * pageWidth)];
                if (left.Count == 0) continue;
                List<PdfWord> conventional = [left[0]];
                for (int i = 1; i < left.Count; i++)
                {
                    // A gap wider than three times the larger of 6 and the font size ends the run
                    // of words: font 10 allows 30 points, font 4 allows 18.
                    if (left[i].Box.X - conventional[^1].Box.Right > 3 * Math.Max(6.0, left[i].FontSize)) break;
                    conventional.Add(left[i]);
                }
                string conventionalText = string.Join(' ', conventional.Select(static w => w.Text));
                string squashed = PageText.Squash(conventionalText);
                // Rows with a colon, bullet or bar, seller address or name, or a bare address
                // header are skipped. The seller checks apply only to squashed values longer than
                // 4 or 6 characters.
                if (conventionalText.Contains(':') || conventionalText.Contains('●') || conventionalText.Contains("■") || conventionalText.Contains('|') || conventionalText.Contains('•')) continue;
                if (street.Length > 4 && squashed.Contains(street)) continue;
                if (postcodeCity.Length > 6 && squashed.Contains(postcodeCity)) continue;
                if (companyName.Length > 6 && squashed.Contains(companyName)) continue;
                if (Vocabulary.AddressHeaders.Any(h => squashed == PageText.Squash(h).TrimEnd(':'))) continue;
                groups.Add((row, conventional, conventionalText));
            }
            // The block is anchored on the first remaining row that matches the postcode-city
            // pattern.
            int postcodeIndex = groups.FindIndex(static g => PageText.PostcodeCityRx.IsMatch(g.Text));
            if (postcodeIndex < 0) return null;
            // The row height is at least 10, so small rows still get usable distance limits.
            double height = Math.Max(10, groups[postcodeIndex].Row.Box.Height);
            int start = postcodeIndex, end = postcodeIndex;
            double startRight = groups[postcodeIndex].Conventional.Max(static w => w.FontSize);
            while (start > 0 && groups[start].Row.CenterY - groups[start - 1].Row.CenterY <= 4 * height && postcodeIndex - start < 5 && groups[start - 1].Conventional.Max(static w => w.FontSize) >= 0.8 * startRight) start--;
            // At most one row below is added, if it lies within 1.8× height and is not itself a
            // postcode-city line.
            if (end + 1 < groups.Count && groups[end + 1].Row.CenterY - groups[end].Row.CenterY <= 1.8 * height && !PageText.PostcodeCityRx.IsMatch(groups[end + 1].Text)) end++;
            // The result is the union of the chosen words' boxes.
            double left2 = double.MaxValue, top2 = double.MaxValue, right = 0, bottom = 0;
            for (int i = start; i <= end; i++)
                foreach (var word in groups[i].Conventional)
                {
                    left2 = Math.Min(left2, word.Box.X);
                    top2 = Math.Min(top2, word.Box.Y);
                    right = Math.Max(right, word.Box.Right);
                    bottom = Math.Max(bottom, word.Box.Bottom);
                }
            return new Rect(left2, top2, right - left2, bottom - top2);
        }

        List<string> addressHeaders = [.. Vocabulary.AddressHeaders.Where(h =>
            pages.Count(pt => pt.FindLabel(new[] { h }, pt.Pages[0], 0, false, int.MaxValue, null).HasValue) * 2 >= pages.Count)];

        void ApplySectionBuyer()
        {
            // Both callers run only when addressHeaders is non-empty, so index 0 is always
            // present.
            profile.Buyer = new BuyerRules { SectionLabels = addressHeaders, MaxXFraction = cap };
            Log.Add(StringTable.Decode(-430496609) + addressHeaders[0] + StringTable.Decode(-430496576));
        }

        // The headers count as delivery-only when every kept header is a delivery-address header.
        bool deliveryOnly = addressHeaders.Count > 0 && addressHeaders.All(static h => Vocabulary.DeliveryAddressHeaders.Contains(h, StringComparer.OrdinalIgnoreCase));
        // Any non-delivery header decides the buyer section straight away.
        if (addressHeaders.Count > 0 && !deliveryOnly)
        {
            ApplySectionBuyer();
            return;
        }

        // The boxes from all samples are merged into one bounding rectangle.
        double? minX = null, minY = null, maxRight = null, maxBottom = null;
        int found = 0;
        foreach (var pt in pages)
        {
            Rect? box = Conventional(pt);
            if (!box.HasValue) continue;
            found++;
            minX = Math.Min(minX ?? box.Value.X, box.Value.X);
            minY = Math.Min(minY ?? box.Value.Y, box.Value.Y);
            maxRight = Math.Max(maxRight ?? box.Value.Right, box.Value.Right);
            maxBottom = Math.Max(maxBottom ?? box.Value.Bottom, box.Value.Bottom);
        }
        // Delivery-only headers are used only when the postcode block was found in fewer than half
        // the samples.
        if (deliveryOnly && found * 2 < pages.Count)
        {
            ApplySectionBuyer();
            return;
        }
        // If no sample produced a box, profile.Buyer is left unchanged and only a log line is
        // added.
        if (!minX.HasValue || !minY.HasValue || !maxRight.HasValue || !maxBottom.HasValue)
        {
            Log.Add(StringTable.Decode(-430494305));
            return;
        }
        // Margins are then added: for example, minX 40 and maxRight 200 give X 36 and Width 210,
        // so the right edge lands at 246. X and Y are clamped at 0.
        profile.Buyer = new BuyerRules
        {
            X = Math.Max(0d, minX.Value - 4d),
            Y = Math.Max(0d, minY.Value - 2d),
            Width = maxRight.Value - minX.Value + 50d,
            Height = maxBottom.Value - minY.Value + 4d,
        };
        // Every number in this log line uses the same decoded format string.
        string format = StringTable.Decode(-430494720);
        Log.Add($"{StringTable.Decode(-430494234)}{profile.Buyer.X.ToString(format)}{StringTable.Decode(-430494712)}{profile.Buyer.Y.ToString(format)}" +
            $"{StringTable.Decode(-430494702)}{profile.Buyer.Width.ToString(format)}{StringTable.Decode(-430494692)}{profile.Buyer.Height.ToString(format)}" +
            $"{StringTable.Decode(-430494682)}{found} of {pages.Count}{StringTable.Decode(-430494647)}" +
            (deliveryOnly ? StringTable.Decode(-430494627) + addressHeaders[0] + StringTable.Decode(-430494606) : string.Empty));
    }
}
