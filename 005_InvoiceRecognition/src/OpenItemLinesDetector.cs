/*
 * Finds one block of numbered line items in a page's text lines. Rows are grouped into regions,
 * and rows ending in a small trailing number (bare or after a dot leader) become candidates. The
 * candidate span is rejected unless its numbers rise often enough, differ, and the span is not
 * dominated by amounts, summary rows or tightly packed endings. A surviving span is widened upward
 * over short carry-over rows, then walked row by row to build entries. BuildBlocks returns one
 * TaggedEntryGroup plus the uncovered lines, or an empty list and the unchanged input when any
 * check fails.
 */
using System.Text.RegularExpressions;
using PdfParserLibrary.DocumentModel;

internal sealed partial class OpenItemLinesDetector(TuningSettings options, ColumnList columnList)
{
    /// <summary>
    /// Matched case-insensitively against single-word rows. They mark header carry-over rows and
    /// keep such a word from counting as a numeric carry-over label.
    /// </summary>
    private static readonly string[] QuantityHeaderLabels = ["Menge", "Anzahl", "Qty", "Quantity", "Ih", "Ihre", "Anz"];

    /// <summary>
    /// Recognised only as the first label part, and only when an order-number token follows it.
    /// </summary>
    private static readonly string[] DescriptionHeaderLabels = { "Beschreibung", "Description", "Bezeichnung", "Bezeichnug" };

    public (List<TaggedEntryGroup> professionalLines, List<TextLine> remainingLines)
        BuildBlocks(List<TextLine> textLines)
    {
        // All row indices below refer to this grouped list; each region's children map back to the
        // input lines when building the remainder.
        List<Region> lines = TextLineGrouper.GroupLines(textLines, options);

        List<int> candidateRows = Enumerable.Range(0, lines.Count)
            .Where(rowIndex => HasLineItemArtifact(lines[rowIndex]))
            .ToList();

        if (candidateRows.Count < options.GetCount22())
            return ([], textLines);

        // Drops leading candidates whose number exceeds the next one, so positions 7,1,2,3 lose
        // the 7; the loop never goes below GetCount22 candidates.
        while (candidateRows.Count > options.GetCount22() &&
               GetLinePosition(lines[candidateRows[0]]) > GetLinePosition(lines[candidateRows[1]]))
        {
            candidateRows.RemoveAt(0);
        }

        // Same trim at the tail, so positions 1,2,3,1 lose the final 1.
        while (candidateRows.Count > options.GetCount22() &&
               GetLinePosition(lines[candidateRows[^1]]) < GetLinePosition(lines[candidateRows[^2]]))
        {
            candidateRows.RemoveAt(candidateRows.Count - 1);
        }

        int segmentStart = candidateRows[0];
        int segmentEnd = candidateRows[^1];
        int spannedRows = segmentEnd - segmentStart + 1;
        // Counts every row in the span, not just candidates.
        int labelledAmountRows = Enumerable.Range(segmentStart, spannedRows).Count(rowIndex => HasLabelledAmount(lines[rowIndex]));

        // Rejects when at least 30% of spanned rows carry amounts: 3 of 10 gives 30 >= 30 and
        // fails, 2 of 10 gives 20 and passes.
        if (labelledAmountRows * 10 >= spannedRows * 3)
            return ([], textLines);

        List<int> artifactPositions = candidateRows
            .Select(rowIndex => GetLinePosition(lines[rowIndex]))
            .ToList();

        // Counts adjacent steps whose number does not decrease. For positions 1,2,2,5, all 3 steps
        // count, and they must reach (count - 1) times GetRatio68.
        bool hasEnoughSequentialArtifacts = Enumerable.Range(1, artifactPositions.Count - 1)
            .Count(index => artifactPositions[index] >= artifactPositions[index - 1]) >= (artifactPositions.Count - 1) * options.GetRatio68();

        if (!hasEnoughSequentialArtifacts)
            return ([], textLines);

        // A span where every row ends in the same number, such as all 1, is not a numbered list.
        if (artifactPositions.Distinct().Count() < 2)
            return ([], textLines);

        // Half or more summary-looking candidates rejects the block.
        if (candidateRows.Count(rowIndex => IsSummaryRow(lines[rowIndex])) * 2 >= candidateRows.Count)
            return ([], textLines);

        // Likewise when half or more candidates have their last two words packed closely together.
        if (candidateRows.Count(rowIndex => IsSeparatedFromNext(lines[rowIndex])) * 2 >= candidateRows.Count)
            return ([], textLines);

        int start = candidateRows[0];
        int end = candidateRows[^1];
        // Takes the sorted rank at index (end - start) / 2, so a four-row span uses the
        // second-lowest rank.
        double medianRank = lines.Skip(start).Take(end - start + 1)
            .Select(line => line.GetRank())
            .OrderBy(rank => rank)
            .ElementAt((end - start) / 2);

        // Pulls short label rows and lone quantity headers directly above the first candidate into
        // the block.
        while (start > 0 &&
               (IsNumericCarryOverLabel(lines[start - 1], medianRank) ||
                IsHeaderCarryOverLabel(lines[start - 1])))
        {
            start--;
        }

        List<TaggedEntry> labelCells = [];
        List<string> carryOverHeaderParts = [];
        List<string> detailLines = [];
        // Controls whether a following plain row may be appended to the last entry's name instead
        // of waiting as detail.
        bool previousWasLineItem = false;

        for (int rowIndex = start; rowIndex <= end; rowIndex++)
        {
            Region row = lines[rowIndex];
            List<SearchHit> words = row.GetSortedDescendants();

            if (HasLineItemArtifact(row))
            {
                // Detail text gathered from rows above comes first, then every word but the last,
                // then whatever precedes the trailing number. "Widget.....12" keeps "Widget....."
                // as leading text, while a bare "12" adds nothing.
                List<string> labelParts = detailLines.Concat(words.Take(words.Count - 1).Select(word => word.Label)).ToList();
                string lastText = words[^1].Label;
                int numberLength = GetLastAssignedText(words[^1].Label).Length;
                string leadingText = lastText.Substring(0, lastText.Length - numberLength);
                if (leadingText.Length > 0)
                    labelParts.Add(leadingText);

                (string? label, List<string> inlineDetailTexts) = ExtractLabelAndDetailTexts(labelParts);
                labelCells.Add(new TaggedEntry(1, label, string.Join(' ', inlineDetailTexts).Trim(), GetLinePosition(row)));
                detailLines.Clear();
                previousWasLineItem = true;
            }
            else if (IsHeaderCarryOverLabel(row))
            {
                // Header words go only into the group's Label, never into entries.
                carryOverHeaderParts.Add(words[0].Label);
                previousWasLineItem = false;
            }
            else
            {
                // A short row opening a detail run becomes a standalone entry without position
                // when most of its text lies in marked columns or no line item precedes it.
                if (detailLines.Count == 0 && IsNumericCarryOverLabel(row, medianRank))
                {
                    if (IsLabelDominated(row) || !previousWasLineItem)
                    {
                        labelCells.Add(new TaggedEntry(0, null, string.Join(' ', words.Select(word => word.Label)), null));
                        previousWasLineItem = false;
                        continue;
                    }
                }

                // A row right after a line item that does not start with an order-number label
                // continues that item's name. The entry is cloned and replaced rather than edited
                // in place.
                if (detailLines.Count == 0 && previousWasLineItem && labelCells.Count > 0)
                {
                    if (ExtractLabelAndDetailTexts(words.Select(word => word.Label).ToList()).Label == null)
                    {
                        TaggedEntry lastEntry = labelCells[^1];
                        TaggedEntry updatedEntry = lastEntry.Clone();
                        updatedEntry.SetName((lastEntry.GetName() + ' ' + string.Join(' ', words.Select(word => word.Label))).Trim());
                        labelCells[^1] = updatedEntry;
                        continue;
                    }
                }

                // Otherwise the words wait and prefix the next numbered row's label parts.
                detailLines.AddRange(words.Select(word => word.Label));
                previousWasLineItem = false;
            }
        }

        // Detail text with no numbered row after it becomes its own entry without position.
        if (detailLines.Count > 0)
        {
            labelCells.Add(new TaggedEntry(1, null, string.Join(' ', detailLines), null));
        }

        // Covers every row from start to end, including non-candidate rows absorbed into the
        // block.
        HashSet<TextLine> handledLines = [];
        for (int rowIndex = start; rowIndex <= end; rowIndex++)
        {
            foreach (TextLine line in lines[rowIndex].GetChildren())
            {
                handledLines.Add(line);
            }
        }

        var professionalLine = new TaggedEntryGroup
        {
            Bounds2 = lines.Skip(start).Take(end - start + 1).Select(line => line.GetBounds()).Aggregate(Rect.Union),
            Items = labelCells,
            Label = carryOverHeaderParts.Count > 0 ? string.Join(' ', carryOverHeaderParts) : null
        };

        professionalLine.AdjustVerticalBounds(0.6);

        // Remaining lines keep their input order.
        return ([professionalLine], textLines.Where(line => !handledLines.Contains(line)).ToList());
    }

    /// <summary>
    /// Needs at least two words; the last word's trailing number must be 1 to 4 digits without a
    /// leading zero, and no more than GetCount23.
    /// </summary>
    private bool HasLineItemArtifact(Region item)
    {
        List<SearchHit> tokens = item.GetSortedDescendants();
        if (tokens.Count < 2)
            return false;

        string lastText = GetLastAssignedText(tokens[^1].Label);
        return NumericArtifactRegex().IsMatch(lastText) &&
               int.Parse(lastText) <= options.GetCount23();
    }

    /// <summary>
    /// Callers use this only on rows that passed HasLineItemArtifact, since int.Parse needs the
    /// digits found there.
    /// </summary>
    private static int GetLinePosition(Region item)
    {
        List<SearchHit> tokens = item.GetSortedDescendants();
        return int.Parse(GetLastAssignedText(tokens[^1].Label));
    }

    /// <summary>
    /// "Total.....12" or "Total……12" yields "12"; text without a dot leader and final number comes
    /// back whole.
    /// </summary>
    private static string GetLastAssignedText(string text)
    {
        Match match = TrailingDotLeaderNumberRegex().Match(text);
        if (!match.Success)
            return text;

        return match.Groups[1].Value;
    }

    [GeneratedRegex(@"[.…]{2,}([1-9]\d{0,3})$")]
    private static partial Regex TrailingDotLeaderNumberRegex();

    /// <summary>
    /// The first word counts only when it contains a colon; any counted word ending like "9,99" or
    /// holding € or $ marks the row.
    /// </summary>
    private static bool HasLabelledAmount(Region row) =>
        row.GetSortedDescendants()
            .Where((word, index) => index > 0 || word.Label.Contains(':'))
            .Any(word => CurrencyAmountRegex().IsMatch(word.Label) || word.Label.Contains('€') || word.Label.Contains('$'));

    /// <summary>
    /// Needs three words. Either the second-last word looks like a quantity such as "3", "1..n" or
    /// "2;", or at least three middle words look numeric.
    /// </summary>
    private static bool IsSummaryRow(Region row)
    {
        List<SearchHit> words = row.GetSortedDescendants();
        if (words.Count < 3)
            return false;

        if (QuantityRegex().IsMatch(words[^2].Label))
            return true;

        return words.Skip(1).Take(words.Count - 2).Count(word => BodyAmountRegex().IsMatch(word.Label)) >= 3;
    }

    /// <summary>
    /// Rows whose second-last word holds a dot leader or is all dashes never count. Otherwise the
    /// row counts when the gap before the last word is under max(rank, 1) times GetGapRatio.
    /// </summary>
    private bool IsSeparatedFromNext(Region row)
    {
        List<SearchHit> words = row.GetSortedDescendants();
        if (words.Count < 2 ||
            words[^2].Label.Count(IsPeriod) >= 2 ||
            words[^1].Label.Contains(StringTable.Decode(-430485238)) ||
            words[^2].Label.All(IsDash))
        {
            return false;
        }

        return words[^1].Area.X - words[^2].Area.Right < Math.Max(row.GetRank(), 1d) * options.GetGapRatio();
    }

    /// <summary>
    /// One to three words, not itself a line item, rank at most 1.25 times the span median, and not
    /// a lone quantity header.
    /// </summary>
    private bool IsNumericCarryOverLabel(Region item, double medianRank)
    {
        List<SearchHit> tokens = item.GetSortedDescendants();
        int tokenCount = tokens.Count;
        return tokenCount is >= 1 and <= 3 &&
               !HasLineItemArtifact(item) &&
               item.GetRank() <= medianRank * 1.25 &&
               (tokens.Count != 1 || !QuantityHeaderLabels.Contains(tokens[0].Label, StringComparer.OrdinalIgnoreCase));
    }

    private static bool IsHeaderCarryOverLabel(Region itemEnhanced) =>
        itemEnhanced.GetSortedDescendants().Count == 1 &&
        QuantityHeaderLabels.Contains(itemEnhanced.GetSortedDescendants()[0].Label, StringComparer.OrdinalIgnoreCase);

    /// <summary>
    /// True when words in marked columns hold more than half of the row's characters.
    /// </summary>
    private bool IsLabelDominated(Region itemEnhanced)
    {
        List<SearchHit> tokens = itemEnhanced.GetSortedDescendants();
        return tokens.Where(IsInLabelColumn).Sum(token => token.Label.Length) * 2 > tokens.Sum(token => token.Label.Length);
    }

    private bool IsInLabelColumn(SearchHit token) => columnList[token.PageIndex].HasMarker;

    private static bool IsPeriod(char token) => token is '.' or '…';
    private static bool IsDash(char token) => token is '-' or '–' or '—';

    /// <summary>
    /// ["Beschreibung","1.2)","Text"] gives label "Beschreibung 1.2)" with details ["Text"].
    /// ["3.","Bolt","M8"] gives label "3." with the rest as details. Anything else keeps every part
    /// as detail under a null label.
    /// </summary>
    private static (string? Label, List<string> DetailTexts) ExtractLabelAndDetailTexts(List<string> labelParts)
    {
        if (labelParts.Count >= 3 &&
            DescriptionHeaderLabels.Contains(labelParts[0], StringComparer.OrdinalIgnoreCase) &&
            OrderNumberLabelRegex().IsMatch(labelParts[1]))
        {
            return (labelParts[0] + ' ' + labelParts[1], labelParts.Skip(2).ToList());
        }

        if (labelParts.Count >= 2 && OrderNumberLabelRegex().IsMatch(labelParts[0]))
        {
            return (labelParts[0], labelParts.Skip(1).ToList());
        }

        return (null, labelParts);
    }

    [GeneratedRegex(@"^[1-9]\d{0,3}$")]
    private static partial Regex NumericArtifactRegex();
    /// <summary>
    /// Accepts order numbers like "3.", "A1)" or "2.3)".
    /// </summary>
    [GeneratedRegex(@"^[\dA-Za-z]{1,4}(\.\d+)*[.)]$")]
    private static partial Regex OrderNumberLabelRegex();
    [GeneratedRegex(@"\d[.,]\d{2}$")]
    private static partial Regex CurrencyAmountRegex();

    [GeneratedRegex(@"^\d{1,4}(\.\.(\d{1,4}|n))?[,.;]?$")]
    private static partial Regex QuantityRegex();
    [GeneratedRegex(@"^[-+–(]?\d[\d.,\s]*[%)\]|!}:]?$")]
    private static partial Regex BodyAmountRegex();
}
