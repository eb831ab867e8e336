/*
 * Heuristic predicates that judge whether a set of rows and candidate value columns behaves like a
 * real table. Each method returns a yes/no verdict from counts over rows, cells or layout regions,
 * compared against thresholds read from `options`. The exclusion check also writes a diagnostic
 * line through `Log`. Small static helpers and two compiled regexes supply the selectors and text
 * patterns the predicates use.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text.RegularExpressions;

internal sealed partial class TableDetector2
{
    private bool IsDominatedByExcludedColumns(List<PageContent> rows, List<ValuePair> candidates, bool[] skipMask, bool[] isExcluded, bool suppressed)
    {
        int total = 0;
        int excluded = 0;
        foreach (PageContent row in rows)
        {
            for (int c = 0; c < candidates.Count; c++)
            {
                // A cell's weight is the summed item count of its runs. This assumes every row has
                // at least `candidates.Count` items.
                int weight = row.Items[c].Runs.Sum(DelegateCache.Instance.CountBlockItems);
                total += weight;
                if (isExcluded[c])
                {
                    excluded += weight;
                }
            }
        }

        // Empty input gives total 0, which is never dominated. Example: 6 excluded out of 10 with
        // a share of 0.5 gives 6 >= 5, so the rows are dominated.
        bool dominated = total > 0 && excluded >= total * options.GetExcludedShare();

        // The null-conditional call builds the message only when a listener is attached. The
        // message ends with up to four words taken from the first two rows.
        Log?.Invoke(
            LogPrefix
            + StringTable.Decode(-430504252) + rows.Count
            + StringTable.Decode(-430500192) + candidates.Count
            + StringTable.Decode(-430485652) + string.Concat(candidates.Select(KindInitial))
            + StringTable.Decode(-430485641)
            + StringTable.Decode(-430485634) + excluded
            + StringTable.Decode(-430496111) + total
            + StringTable.Decode(-430485619) + (total > 0 ? (double)excluded / total : 0d).ToString(StringTable.Decode(-430485611))
            + StringTable.Decode(-430504252)
            + StringTable.Decode(-430485602) + suppressed
            + StringTable.Decode(-430485581) + string.Concat(isExcluded.Select(BoolToDigit))
            + StringTable.Decode(-430485641)
            + StringTable.Decode(-430485567) + string.Concat(skipMask.Select(FlagToDigit))
            + StringTable.Decode(-430485641)
            + StringTable.Decode(-430485553)
            + (dominated && !suppressed
                ? StringTable.Decode(-430485511)
                : dominated ? StringTable.Decode(-430485527) : StringTable.Decode(-430485544))
            + StringTable.Decode(-430500446)
            + string.Join(StringTable.Decode(-430500446), rows.Take(2).SelectMany(GetLineWords).Select(DelegateCache.Instance.GetBlockText).Take(4)));

        // A suppressed result is still logged as dominated but returns false.
        return dominated && !suppressed;
    }

    private static bool AreSplitsMostlyCrossed(List<Region> pages, List<double> positions)
    {
        int crossed = 0;
        int separating = 0;
        foreach (Region page in pages)
        {
            // Only interior positions, indexes 1 to Count-2, are tested. With fewer than three
            // positions nothing is counted and the method returns false.
            for (int i = 1; i < positions.Count - 1; i++)
            {
                var split = new SplitPositionTest { SplitX = positions[i] };
                // A split counts only if the page has content on both sides of it.
                if (page.GetSortedDescendants().Any(split.IsLeftOfSplit) && page.GetSortedDescendants().Any(split.IsRightOfSplit))
                {
                    separating++;
                    if (page.GetChildren().Any(split.CrossesSplit))
                    {
                        crossed++;
                    }
                }
            }
        }
        // A strict majority is needed: 3 crossed of 5 gives 6 > 5, true; 2 of 4 gives 4 > 4,
        // false.
        return crossed * 2 > separating;
    }

    private bool AreAllowedColumnsSparse(List<PageContent> rows, List<ValuePair> candidates, bool[] skipMask)
    {
        var filter = new ColumnFilter { SkipMask = skipMask, Rows = rows, Owner = this };
        // If the mask skips every column, `All` over an empty sequence returns true.
        return Enumerable.Range(0, candidates.Count).Where(filter.IsAllowed).All(filter.IsSparse);
    }

    private bool IsNumberedTwoColumnList(List<PageContent> rows, List<ValuePair> candidates, int markerCount)
    {
        // Only two-column layouts whose first candidate's second part is a number qualify.
        if (candidates.Count != 2 || candidates[0].GetSecondPart() != FieldValueKind.Number)
        {
            return false;
        }

        List<TextBlock> firstWords = rows.Select(DelegateCache.Instance.FirstCell).Where(DelegateCache.Instance.IsNotEmpty).ToList();
        List<int> secondCounts = rows.Select(GetSecondWord).Where(DelegateCache.Instance.IsNotEmpty).Select(DelegateCache.Instance.SumBlockCounts).OrderBy(DelegateCache.Instance.IdentityKey).ToList();

        // `secondCounts` is sorted, so index Count/2 is the median (the upper one for an even
        // count). For example, [1,3,5,8] picks 5.
        if (firstWords.Count == 0 || secondCounts.Count == 0 || secondCounts[secondCounts.Count / 2] < options.GetRatio55())
        {
            return false;
        }
        if (firstWords.All(DelegateCache.Instance.IsTextWord))
        {
            return true;
        }
        // The list-marker fallback applies only when no markers were counted elsewhere.
        if (markerCount == 0)
        {
            return firstWords.All(MatchesListMarker);
        }
        return false;
    }

    /// <summary>
    /// Matches one or two digits, optionally followed by "." or ")", or one to three asterisks.
    /// </summary>
    [GeneratedRegex(@"^(\d{1,2}[.)]?|\*{1,3})$")]
    private static partial Regex NumberingRegex();

    private static bool HasEnoughTypedColumns(List<PageContent> rows, List<ValuePair> candidates, int columnIndex, int markerCount)
    {
        int typed = candidates.Count(DelegateCache.Instance.HasSecondPart);
        // The result is false only when markers are absent or fewer than two candidates are typed,
        // fewer than three are typed, none are numeric-like, and the pair is not columnar. With
        // markerCount 1 and two typed candidates it returns true at once.
        if (markerCount <= 0 || typed < 2)
        {
            if (typed < 3)
            {
                if (!candidates.Any(DelegateCache.Instance.IsNumericLike))
                {
                    return candidates.Count == 2 && IsColumnar(rows, columnIndex);
                }
            }
        }
        return true;
    }

    /// <summary>
    /// Allows optional parentheses, a leading currency symbol, a plus sign or a dash variant,
    /// thousands groups separated by dot, comma or space, a decimal tail, and a trailing currency
    /// or percent sign.
    /// </summary>
    [GeneratedRegex(@"^\(?(€|\$|£|¥)?\s?([+\-–—−]\s?)?\d{1,3}([.,\s]\d{3})*([.,]\d+)?\)?\s*(€|\$|£|%)?$")]
    private static partial Regex MoneyRegex();

    /// <summary>
    /// Takes the first character of the enum value's name.
    /// </summary>
    private static char KindInitial(ValuePair pair) => pair.GetSecondPart().ToString()[0];

    private static char BoolToDigit(bool value) => value ? '1' : '0';

    private static char FlagToDigit(bool flag) => flag ? '1' : '0';

    private static List<TextBlock> GetLineWords(PageContent row) => row.Items;

    /// <summary>
    /// Assumes each row has at least two items.
    /// </summary>
    private static TextBlock GetSecondWord(PageContent row) => row.Items[1];

    /// <summary>A list number or bullet: "1", "2.", "3)", "*".</summary>
    private static bool MatchesListMarker(TextBlock block) => NumberingRegex().IsMatch(block.JoinText().Trim());
}
