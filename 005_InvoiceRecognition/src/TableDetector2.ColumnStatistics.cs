/*
 * Classifies a column's text as empty, number, date, mixed or text, takes a median per-cell entry
 * count for a column, and measures the spread of values for table detection. The small nested
 * classes hold state in fields, such as a threshold, bounds or a column index, so their methods
 * can be passed as LINQ predicates and projections.
 */
using System;
using System.Collections.Generic;
using System.Linq;

internal sealed partial class TableDetector2
{
    internal static FieldValueKind InferColumnType(List<TextBlock> blocks)
    {
        if (blocks.Count == 0) return FieldValueKind.Empty;
        var values = blocks.Select(DelegateCache.Instance.GetBlockText)
                          .Where(DelegateCache.Instance.IsNotBlank).ToList();
        if (values.Count == 0) return FieldValueKind.Empty;

        // Blank-only input was already reported as Empty, so non-blank values that are all
        // filtered out here count as Text.
        values = values.Where(DelegateCache.Instance.IsMeaningful).ToList();
        if (values.Count == 0) return FieldValueKind.Text;

        if (values.All(DelegateCache.Instance.IsNumberText))
            return FieldValueKind.Number;

        // Number is checked first, so values that pass both tests are typed Number.
        if (values.All(DelegateCache.Instance.IsDateText))
            return FieldValueKind.Date;

        if (values.Any(DelegateCache.Instance.HasMixedContent))
            return FieldValueKind.Mixed;

        return FieldValueKind.Text;
    }

    private static int MedianCellEntryCount(int index, ref RowBuffer buffer)
    {
        var checker = new IndexedCellChecker();
        checker.Index = index;
        // Sorts the per-cell entry sums and picks the middle one; for example, sums 5, 1 and 3
        // from three non-empty rows sort to 1, 3, 5, and position 3/2 = 1 gives 3. DefaultIfEmpty
        // supplies 0 when no cell is valid.
        return buffer.Rows
            .Select(checker.GetAt)
            .Where(DelegateCache.Instance.IsValidCell)
            .Select(DelegateCache.Instance.SumBlockEntries)
            .DefaultIfEmpty(0)
            .OrderBy(DelegateCache.Instance.PassThroughCount)
            .ElementAt(Math.Max(0, buffer.Rows.Count(checker.IsNotEmptyAt) / 2));
    }

    private bool IsHitInValidColumn(SearchHit hit)
    {
        return columns[hit.PageIndex].HasMarker;
    }

    internal static double ComputeSpread(IEnumerable<double> values)
    {
        var list = values.ToList();
        // Max and Min throw on an empty sequence; for example, {2, 7, 4} gives 5.
        return list.Max() - list.Min();
    }

    private sealed class ClusterContext
    {
        public TableDetector2 owner;
        public double threshold;
        public Func<TextBlock, bool> predicate;

        internal bool PassesSumThreshold(TextBlock block)
        {
            if (!block.IsEmpty())
            {
                // Compares the summed entry counts of all runs against the configured minimum.
                return block.Runs.Sum(DelegateCache.Instance.CountBlockEntries) >= owner.options.GetMinimumEntryCount();
            }
            return false;
        }
    }

    private sealed class OverlapChecker
    {
        public double left;
        public double margin;
        public double right;

        internal bool IsOutsideBounds(Region region)
        {
            // The margin is doubled on each side; for example, with left 100 and margin 5, any X
            // below 90 is outside.
            return region.GetBounds().X < left - margin * 2d
                || region.GetBounds().Right > right + margin * 2d;
        }
    }

    private sealed class ExclusionFilter
    {
        public bool hasMatcher;
        public CenterRangeChecker centerChecker;

        internal bool Allows(TextLine line)
        {
            // Without a matcher every line passes.
            return !hasMatcher || !centerChecker.HasCenterInRange(line);
        }
    }

    private sealed class ColumnProjector
    {
        public int columnIndex;

        internal IEnumerable<TextLine> GetColumnValues(PageContent row)
        {
            return row.Items[columnIndex].Runs;
        }
    }
}
