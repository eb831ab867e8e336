/*
 * Decides whether a page's text regions form an upper and a lower table and splits them, alongside
 * helpers that classify text lines. splitDocumentInTables merges the vertical spans of all
 * descendants into bands with MergeOverlapping and takes the midpoint of the widest inner gap as
 * the split. A ColumnGrouper then checks that enough regions lie wholly on one side before
 * grouping both halves. Any failed check returns a pair of nulls. ExpandIntervalsToWords folds
 * bands of only currency signs into a neighbour, and CountLeadingLines relies on IsHeadingLine.
 */
using PdfParserLibrary.DocumentModel;
using System;
using System.Collections.Generic;
using System.Linq;

internal sealed partial class TableDetector2
{
    // separate an upper and a lower table on a page
    private ValueTuple<List<Region>, List<Region>> splitDocumentInTables(List<Region> pages)
    {
        // The median region height (element Count/2 of the sorted heights), floored at 1, scales
        // both the merge gap and the minimum split gap; an empty list throws here.
        double verticalDistanceAsSeperator = Math.Max(pages
            .Select(x => x.Height)
            .OrderBy(x => x)
            .ElementAt(pages.Count / 2), 1d);

        List<ValueTuple<double, double>> result =
        MergeOverlapping(pages.SelectMany(X => X.GetSortedDescendants()).Select(x => x.Area), verticalDistanceAsSeperator * options.GetRatio51());
        // A split needs at least two bands on each side, so fewer than four bands can never
        // qualify.
        if (result.Count < 4)
        {
            return new ValueTuple<List<Region>, List<Region>>(null, null);
        }
        double rightTableMinimumSpaceHeight = 0;
        double splitPosition = 0;
        // Candidate gaps keep bands 0..index above and at least two bands after it. With 5 bands,
        // only the gaps after band 1 and after band 2 are tried, and the strictly widest one wins.
        for (int index = 1; index < result.Count - 1; index++)
        {
            double rightDistance = result[index + 1].Item1 - result[index].Item2;
            if (index >= 1
                && result.Count - (index + 1) >= 2
                && rightDistance > rightTableMinimumSpaceHeight)
            {
                rightTableMinimumSpaceHeight = rightDistance;
                splitPosition = (result[index].Item2 + result[index + 1].Item1) / 2;
            }
        }
        // The widest gap must reach the median height times ratio08, or the bands are taken as one
        // table.
        if (rightTableMinimumSpaceHeight < verticalDistanceAsSeperator * options.GetRatio08())
        {
            return new ValueTuple<List<Region>, List<Region>>(null, null);
        }
        var grouper = new ColumnGrouper { Extractor = this, Threshold = splitPosition, Lines = pages };
        int upperTable = 0, lowerTable = 0;
        foreach (Region word in pages)
        {
            List<SearchHit> charLines = word.GetSortedDescendants();
            if (charLines.Count is 0) 
            {
              continue;  
            }
            // A region is only judged when at most half its hits pass IsBlockInGroup: with 4 hits,
            // 2 passing qualifies and 3 does not.
            if (charLines.Count(grouper.IsBlockInGroup) * 2 <= charLines.Count)
            {
                List<double> yValues = charLines.Select(DelegateCache.Instance.SelectCenterX).ToList();
                if (yValues.Select(y => y).All(grouper.IsAbove))
                {
                    upperTable++;
                }
                else
                {
                    if (yValues.All(grouper.IsBelow))
                    {
                        lowerTable++;
                    }
                }
            }
        }
        // Regions whose values are neither all above nor all below count for neither side. Both
        // sides need at least one region, and together they must cover pages.Count times the
        // coverage ratio.
        if (upperTable is 0 || lowerTable is 0 || upperTable + lowerTable < pages.Count * options.GetMinCoverageRatio())
        {
            return new ValueTuple<List<Region>, List<Region>>(null, null);
        }

        List<Region> upperRegions = grouper.GroupColumns(true);
        List<Region> lowerRegions = grouper.GroupColumns(false);
        // Each half must still hold the minimum line count after grouping.
        if (upperRegions.Count < options.GetMinTableLineCount() || lowerRegions.Count < options.GetMinTableLineCount())
        {
            return new ValueTuple<List<Region>, List<Region>>(null, null);
        }
        return new ValueTuple<List<Region>, List<Region>>(upperRegions, lowerRegions);
    }

    /// <summary>
    /// Spans are sorted by start. A span is merged when it starts before the last end plus the
    /// separator. With separator 5, (0,10) and (12,20) become (0,20), while a following (30,40)
    /// starts a new band.
    /// </summary>
    private static List<ValueTuple<double, double>> MergeOverlapping(IEnumerable<Rect> textLines, double lineSeparatorSize)
    {
        // this method finds and merges YLines and, return coordinates for the found lines
        List<ValueTuple<double, double>> YLines = textLines.Select(DelegateCache.Instance.ToSpan).OrderBy(DelegateCache.Instance.SelectSpanStart).ToList();
        List<ValueTuple<double, double>> result = new List<ValueTuple<double, double>>();
        foreach (var YLine in YLines)
        {
            double Ytop = YLine.Item1;
            double Ybottom = YLine.Item2;
            if (result.Count > 0 && (Ytop < result[result.Count - 1].Item2 + lineSeparatorSize))
            {
                result[result.Count - 1] = new ValueTuple<double, double>(result[result.Count - 1].Item1, Math.Max(result[result.Count - 1].Item2, Ybottom));
            }
            else
            {
                result.Add(new ValueTuple<double, double>(Ytop, Ybottom));
            }
        }
        return result;
    }

    /// <summary>
    /// The caller's intervals list is changed in place. Because the matcher holds the same list,
    /// the widened next interval is what the following step tests.
    /// </summary>
    private static List<ValueTuple<double, double>> ExpandIntervalsToWords(List<ValueTuple<double, double>> intervals, List<Region> pages)
    {
        // this method finds and merges adjacent consequetive linesto a found Yline 
        List<SearchHit> list = pages.SelectMany(X => X.GetSortedDescendants()).ToList();
        List<ValueTuple<double, double>> result = new List<ValueTuple<double, double>>();
        for (int index = 0; index < intervals.Count; index++)
        {
            var matcher = new ColumnRangeMatcher { Ranges = intervals, RangeIndex = index };
            List<SearchHit> boundedToYlines = list.Where(matcher.IsCenterInRange).ToList();
            bool allMarked = boundedToYlines.Count > 0 && boundedToYlines.All(DelegateCache.Instance.IsCurrencySign);
            // A band whose hits are all currency signs passes its start to the next band. As the
            // last band, it instead extends the previous result. With no previous result, it is
            // added unchanged.
            if (allMarked && index + 1 < intervals.Count)
            {
                intervals[index + 1] = new ValueTuple<double, double>(intervals[index].Item1, intervals[index + 1].Item2);
            }
            else
            {
                if (allMarked && result.Count > 0)
                {
                    result[result.Count - 1] = new ValueTuple<double, double>(result[result.Count - 1].Item1, intervals[index].Item2);
                }
                else
                {
                    result.Add(intervals[index]);
                }
            }
        }
        return result;
    }

    internal static bool IsColumnar(List<PageContent> lineCharacters, int fieldNameStartIndex)
    {
        var fieldNameChars = lineCharacters
            .Skip(fieldNameStartIndex)
            .Select(x => x.Items.FirstOrDefault())
            .Where(x => x != null)
            .Select(x => x.JoinText()).ToList();

        if (fieldNameChars.Count >= 2)
        {
            // At least 60% of the first items must contain a digit: 3 of 5 gives 30 >= 30, true.
            return fieldNameChars.Count(X => X.Any(char.IsDigit)) * 10 >= fieldNameChars.Count * 6;
        }
        return false;
    }

    private int CountLeadingLines(List<PageContent> lineCharacters)
    {
        int i = 0;
        // Stops before the last line, so the count is at most Count - 1, and 0 for an empty list.
        while (i < lineCharacters.Count() - 1 && IsSparseColumn(lineCharacters[i]) is true && IsHeadingLine(lineCharacters[i]) is false)
        {
            i++;
        }
        return i;
    }

    internal static bool IsHeadingLine(PageContent line)
    {
        var words = line.Items.Where(DelegateCache.Instance.IsNotEmpty2)
            .ToList();
        if (words.Count > 0)
        {
            string candidate = string.Join(' ', words.Select(z => z.JoinText()));
            // Trailing whitespace is trimmed first, so "Total :  " counts as a heading.
            return candidate.TrimEnd().EndsWith(':');
        }

        return false;
    }
}
