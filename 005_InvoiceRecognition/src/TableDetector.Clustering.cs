/*
 * Groups search hits into line-based text blocks, collapses sorted coordinates into averaged
 * clusters, maps values to bins, tests inclusive point containment, judges whether column-marked
 * pages hold more than half of the text, and merges overlapping intervals into candidates.
 * BuildBlock uses BottomAlignmentCheck to pick the line for each hit. MergeIntervals reads its
 * items, selectors, tolerance and factory from a ClusterState, appends candidates, then empties
 * the items.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using PdfRect = PdfParserLibrary.DocumentModel.Rect;

internal sealed partial class TableDetector
{
    private TextBlock BuildBlock(
            List<SearchHit> hits,
            double x,
            double y,
            double width,
            double height,
            int rowSpan,
            int columnSpan)
    {
        //fallback: blok bez tokenov — prázdny blok so zadanými súradnicami
        if (hits == null || hits.Count == 0)
        {
            // Without hits the caller's rectangle is kept as is, and the spans are still applied
            // so both paths give the same shape of block.
            var emptyBlock = new TextBlock
            {
                Bounds = new PdfRect(x, y, width, height),
                Runs = new List<TextLine>(),
            };
            emptyBlock.SetRowSpan(rowSpan);
            emptyBlock.SetColumnSpan(columnSpan);
            return emptyBlock;
        }

        //krok 1: tokeny do riadkov
        var lines = new List<List<SearchHit>>();

        // Hits are visited by their left edge, so each line's last hit is the rightmost one added
        // so far.
        foreach (var hit in hits.OrderBy(DelegateCache.Instance.GetBlockLeft))
        {
            // Scores below 1 are raised to 1, so a hit with Score 0.4 gets exactly the base ratio
            // as its tolerance, while Score 3 triples it.
            var check = new BottomAlignmentCheck
            {
                Anchor = hit,
                Tolerance = Math.Max(hit.Score, 1) * _settings.GetBaselineToleranceRatio()
            };

            // Only each line's last hit is compared, and the earliest matching line wins, so a
            // slowly drifting baseline can keep extending one line.
            var line = lines.FirstOrDefault(check.IsBottomAligned);

            if (line == null)
            {
                lines.Add(line = new List<SearchHit>());
            }

            line.Add(check.Anchor);
        }

        //krok 2: textové riadky zoradené podľa horného okraja
        var textLines = lines
            .Select(DelegateCache.Instance.BuildTextLine)
            .OrderBy(DelegateCache.Instance.LineTop)
            .ToList();

        //krok 3: celkový obdĺžnik = únia obdĺžnikov riadkov
        var block = new TextBlock
        {
            Bounds = textLines.Select(DelegateCache.Instance.GetLineBounds)
                .Aggregate(PdfRect.Union),
            Runs = textLines
        };
        block.SetRowSpan(rowSpan);
        block.SetColumnSpan(columnSpan);
        return block;
    }

    /// <summary>
    /// A new cluster starts when the gap to the previous sorted value, not to the cluster's first
    /// value, exceeds the threshold; with threshold 5, values 1, 2, 10 give [1.5, 10], and empty
    /// input gives an empty list.
    /// </summary>
    private List<double> ClusterValues(IEnumerable<double> values)
    {
        var sorted = values.OrderBy(v => v).ToList();
        var clusters = new List<double>();
        var current = new List<double>();

        foreach (var value in sorted)
        {
            if (current.Count > 0 && value - current[^1] > _settings.GetRatio64())
            {
                clusters.Add(current.Average());
                current.Clear();
            }
            current.Add(value);
        }

        if (current.Count > 0) clusters.Add(current.Average());
        return clusters;
    }

    /// <summary>
    /// Only the inner boundaries are tested, so values below the first one fall into bin 0 and
    /// values past the last one fall into bin Count-2; for [0, 10, 20, 30], 15 gives 1, 35 gives 2,
    /// and 10 gives 1 because a boundary value belongs to the upper bin.
    /// </summary>
    private static int FindBinIndex(List<double> boundaries, double value)
    {
        for (int index = 1; index < boundaries.Count - 1; index++)
        {
            if (value < boundaries[index]) return index - 1;
        }
        return boundaries.Count - 2;
    }

    private static bool ContainsPoint(PdfRect rect, double x, double y)
        =>
            x >= rect.X && x <= rect.Right &&
            y >= rect.Y && y <= rect.Bottom;

    /// <summary>
    /// The text length on column-marked pages is doubled and compared with a separately measured
    /// total, so it must be strictly more than half of that total.
    /// </summary>
    private bool HasMultipleColumns(PageContent content)
    {
        var hits = content.Items
            .SelectMany(DelegateCache.Instance.GetCellChildren)
            .SelectMany(DelegateCache.Instance.GetLineItems)
            .ToList();
        if (hits.Count == 0) return false;
        return hits.Where(IsOnColumnPage).Sum(DelegateCache.Instance.FragmentTextLength) * 2
            > hits.Sum(DelegateCache.Instance.FragmentTextLengthForTotal);
    }

    /// <summary>
    /// Items sorted by RightSelector as start, with TopSelector as end, merge while a start is
    /// within Tolerance of the running end; with tolerance 2, (0,5), (6,9), (20,25) yield (0,9) and
    /// (20,25), each built with the LeftSelector average of all items.
    /// </summary>
    private static void MergeIntervals<TSeg>(ref TableDetector.ClusterState<TSeg> state)
    {
        if (state.Items.Count == 0) return;

        var average = state.Items.Average(state.LeftSelector);
        var start = 0.0;
        // double.MinValue marks that no interval is open yet.
        var end = double.MinValue;

        foreach (var item in state.Items.OrderBy(state.RightSelector))
        {
            if (end != double.MinValue && state.RightSelector(item) <= end + state.Tolerance)
            {
                end = Math.Max(end, state.TopSelector(item));
            }
            else
            {
                if (end != double.MinValue) state.Candidates.Add(state.Factory(average, start, end));
                var itemStart = state.RightSelector(item);
                end = state.TopSelector(item);
                start = itemStart;
            }
        }

        state.Candidates.Add(state.Factory(average, start, end));
        state.Items.Clear();
    }

    private bool IsOnColumnPage(SearchHit hit)
        => _columns[hit.PageIndex].HasMarker;

    /// <summary>Finds the line whose last hit sits on the anchor's bottom edge.</summary>
    private sealed class BottomAlignmentCheck
    {
        public SearchHit Anchor;
        public double Tolerance;

        internal bool IsBottomAligned(List<SearchHit> line) => Math.Abs(line[^1].Area.Bottom - Anchor.Area.Bottom) <= Tolerance;
    }

    private sealed class LineBandFilter
    {
        public double center;
        public double upper;
        public double lower;
        public DetectionContext context;

        /// <summary>
        /// Passes when X is within tolerance of center and the column's [Y, Z] overlaps [lower,
        /// upper] by at least half the band; for band 0 to 10, a column from 4 to 20 overlaps by 6
        /// and passes.
        /// </summary>
        internal bool IsInBand(Column column) =>
            Math.Abs(column.X - center) <= context.Tolerance
            && Math.Min(column.Z, upper) - Math.Max(column.Y, lower) >= (upper - lower) * 0.5;
    }

    private sealed class ValueTester
    {
        public double reference;
        public DetectionContext options;

        internal bool Matches(double value) =>
            options.IsWithinTolerance(reference, value);
    }

    private sealed partial class ClusterContext
    {
        public TableDetector Detector;
        public double tolerance;
        public List<(List<Baseline>, List<Column>, double, double, List<double>)> ColumnGroups;
        public int[] indexes;
    }
}
