using System.Collections.Generic;
using System.Linq;
using InvoiceCore;
using PdfParserLibrary.DocumentModel;

internal sealed partial class TableDetector2
{
    /// <summary>
    /// Removes up to four trailing lines whose only non-empty word holds no digits.
    /// </summary>
    /// <param name="group">The block group.</param>
    /// <param name="regions">The regions, shortened together with the lines.</param>
    /// <returns>The block group.</returns>
    private TextBlockGroup RemoveTrailingColumns(TextBlockGroup group, ref List<Region> regions)
    {
        if (group.Pairs.Count < 3)
            return group;

        var cnt = 0;
        while (cnt < 4
               && group.Lines.Count > options.DataPositionsCount() + 1
               && regions.Count == group.Lines.Count)
        {
            var lastRow = group
                .Lines[^1]
                .Items
                .Where(DelegateCache.Instance.IsWordNonEmpty).ToList();
            if (lastRow.Count != 1)
                break;
            if (lastRow[0].JoinText().Any(char.IsDigit))
                break;
            if (lastRow[0].Runs.Sum(DelegateCache.Instance.CountBlockItems) > 3)
                break;
            group.Lines.RemoveAt(group.Lines.Count - 1);
            regions = [.. regions.Take(regions.Count - 1)];
            cnt++;
        }

        if (cnt == 0)
            return group;

        var update = new TextBlockGroup
        {
            Bounds2 = group.Lines.Select(DelegateCache.Instance.GetLineBounds).Aggregate(Rect.Union),
            Lines = group.Lines,
            Pairs = group.Pairs
        };
        update.SetLeadingSkip(group.GetLeadingSkip());
        update.SetColumnCount(group.GetColumnCount());
        update.SetTrailingSkip(group.GetTrailingSkip());
        update.SetOpacity(group.GetOpacity());
        return update;
    }

    /// <summary>
    /// Checks whether at most 30% of the regions' entries contain digits.
    /// </summary>
    /// <param name="regions">The regions.</param>
    /// <returns>True if there are entries and no more than 30% of them contain digits.</returns>
    private static bool IsMostlyNumeric(IEnumerable<Region> regions)
    {
        var count = 0;
        var numberCount = 0;

        foreach (var column in regions.SelectMany(DelegateCache.Instance.GetRegionHits))
        {
            count++;
            if (column.Label.Any(char.IsDigit))
            {
                numberCount++;
            }
        }

        // avoids division by 0 and checks if number of columns with digits are not greater than 30%
        return count > 0 && !(numberCount * 10 > count * 3);
    }


    /// <summary>
    /// Checks if the block group has a column that holds numbers, dates or mostly text.
    /// </summary>
    /// <param name="group">The block group.</param>
    /// <returns>True if such a column is found.</returns>
    private static bool HasNumericColumn(TextBlockGroup group)
    {
        if (group.Lines.Count < 3)
            return false;

        for (var i = 0; i < group.Pairs.Count; i++)
        {
            var invoiceColumns = group.Lines
                .Select(j => j.Items[i])
                .Where(DelegateCache.Instance.IsWordPresent).ToList();
            if (invoiceColumns.Count * 3 >= group.Lines.Count)
            {
                var valueKind = group.Pairs[i].GetSecondPart();
                if (valueKind == FieldValueKind.Number
                    || valueKind == FieldValueKind.Date
                    || invoiceColumns.Count(DelegateCache.Instance.IsTextWord) * 2 >= invoiceColumns.Count)
                {
                    return true;
                }
            }
        }

        return false;
    }


    /// <summary>
    /// Determines whether the word is a single short item that matches the split pattern.
    /// </summary>
    /// <param name="word">The word.</param>
    /// <returns><c>true</c> if it is a short matching item; otherwise, <c>false</c>.</returns>
    private static bool IsShortNumericWord(TextBlock word)
    {
        if (word.Runs.Count != 1 || word.Runs[0].Items.Count != 1)
            return false;
        var text = word.JoinText().Trim();
        return text.Length <= 16 && SplitPattern.IsMatch(text);
    }

    /// <summary>
    /// Splits the regions into new regions built from the lines that pass the boundary filter.
    /// </summary>
    /// <param name="pages">The regions.</param>
    /// <param name="boundaries">The boundaries.</param>
    /// <returns>The list of new regions.</returns>
    private List<Region> SplitRowsIntoColumns(List<Region> pages, List<(double, double)> boundaries)
    {
        var rangeChecker = new CenterRangeChecker();
        rangeChecker.Ranges = boundaries;

        var splitRegions = new List<Region>();

        foreach (var page in pages)
        {
            var filter = new ExclusionFilter();
            filter.centerChecker = rangeChecker;
            var matchingLines = page.GetChildren().Where(filter.centerChecker.HasCenterInRange).ToList();
            filter.hasMatcher = matchingLines.Count == 1
                                && matchingLines[0].Items.Count >= options.GetRatio55()
                                && !(matchingLines[0].Items.Count(DelegateCache.Instance.IsSelectedHit) * 3
                                     > matchingLines[0].Items.Count);

            var lines = page.GetChildren().Where(filter.Allows).ToList();
            if (lines.Count != 0)
            {
                var region = new Region();
                region.SetRank(page.GetRank());
                region.SetBounds(lines[0].Bounds);

                foreach (var line in lines)
                {
                    region.GetChildren().Add(line);
                    region.SetBounds(Rect.Union(region.GetBounds(), line.Bounds));
                }

                splitRegions.Add(region);
            }
        }

        return splitRegions;
    }
}
