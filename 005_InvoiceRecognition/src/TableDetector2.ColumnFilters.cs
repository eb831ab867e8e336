/*
 * Runs column-level tests while tables are detected in clustered page content. IsTableColumn
 * judges, from one column's cells across all rows, whether it behaves like a table column, using
 * the owner's fill, sparse and median-length options. The small nested classes hold captured
 * values, such as a column index, ranges, band limits or a skip mask, for predicates handed to
 * queries. CharFilters caches delegates so each is built once.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Runtime.InteropServices;
using PdfParserLibrary.DocumentModel;

internal sealed partial class TableDetector2
{
    private sealed partial class ClusterState
    {
        /// <summary>
        /// Checks run in a fixed order and the first one that decides returns. Excluded columns are
        /// rejected. Number or date columns get their own rule. Next come a mostly-short-numeric
        /// acceptance, then sparse or letter, median-length and run-shape rejections.
        /// </summary>
        internal bool IsTableColumn(int index)
        {
            var selector = new ChunkSelector();
            selector.Index = index;
            if (IsExcluded[selector.Index])
            {
                return false;
            }

            // Only cells that pass the cached HasContent predicate count toward the fill ratios
            // below. The run scan later uses IsEmpty on every row instead.
            List<TextBlock> cells = Rows
                .Select(new Func<PageContent, TextBlock>(selector.SelectChunk))
                .Where(DelegateCache.IsCellHidden ??= new Func<TextBlock, bool>(DelegateCache.Instance.HasContent))
                .ToList();

            FieldValueKind kind = Candidates[selector.Index].GetSecondPart();
            if (kind == FieldValueKind.Number || kind == FieldValueKind.Date)
            {
                // A number or date column is rejected when every kept cell passes
                // MatchesTrimmedText. Otherwise it qualifies on fill alone: with 20 rows and a
                // minimum fill ratio of 0.5, it needs at least 10 kept cells.
                if (cells.All(DelegateCache.IsCellLocked ??= new Func<TextBlock, bool>(DelegateCache.Instance.MatchesTrimmedText)))
                {
                    return false;
                }

                return cells.Count >= Rows.Count * Owner.options.GetMinFillRatio();
            }

            // This is an integer form of an 80% share: with 10 kept cells, 8 passing
            // IsShortNumericWord gives 40 >= 40, and the column is accepted.
            if (cells.Count >= Rows.Count * Owner.options.GetMinFillRatio()
                && cells.Count(CharFilters.CellIsFilled ??= new Func<TextBlock, bool>(IsShortNumericWord)) * 5 >= cells.Count * 4)
            {
                return true;
            }

            // The column is rejected when its kept cells are at or below the sparse ratio, or when
            // cells with a letter cover fewer than half the rows. For example, 4 such cells over
            // 10 rows gives 8 < 10.
            if (cells.Count <= Rows.Count * Owner.options.GetSparseRatio()
                || cells.Count(DelegateCache.IsCellReadOnly ??= new Func<TextBlock, bool>(DelegateCache.Instance.HasLetter)) * 2 < Rows.Count)
            {
                return false;
            }

            List<int> lengths = cells
                .Select(DelegateCache.CellIndex ??= new Func<TextBlock, int>(DelegateCache.Instance.SumBlockCounts))
                .OrderBy(DelegateCache.OffsetInt ??= new Func<int, int>(DelegateCache.Instance.IdentityKey))
                .ToList();
            // lengths[Count/2] is the middle value, or the upper of the two middle values for an
            // even count. A median at or above the configured maximum rejects the column.
            if (lengths[lengths.Count / 2] >= Owner.options.GetMaxMedianLength())
            {
                return false;
            }

            int runs = 0;
            int longRuns = 0;
            int runLength = 0;
            // Going one step past the last row acts as a sentinel that closes a run ending at the
            // final row.
            for (int row = 0; row <= Rows.Count; row++)
            {
                if (row < Rows.Count && !Rows[row].Items[selector.Index].IsEmpty())
                {
                    runLength++;
                }
                else
                {
                    if (runLength > 0)
                    {
                        runs++;
                        if (runLength >= 3)
                        {
                            longRuns++;
                        }
                    }

                    runLength = 0;
                }
            }

            // The column is accepted only when fewer than half the runs of consecutive non-empty
            // cells reach three rows. Runs of 1, 1 and 4 give 1*2 < 3, which is true, while runs
            // of 4 and 5 give 4 < 2, which is false.
            return longRuns * 2 < runs;
        }
    }

    private sealed class ColumnFilter
    {
        /// <summary>
        /// Indexed by column: a true entry makes IsAllowed report that column as not allowed.
        /// </summary>
        public bool[] SkipMask;
        public List<PageContent> Rows;
        public TableDetector2 Owner;

        internal bool IsAllowed(int index)
        {
            return !SkipMask[index];
        }

        internal bool IsSparse(int index)
        {
            var test = new NonEmptyCellTest();
            test.Index = index;
            // This uses the same sparse threshold as IsTableColumn, but it counts rows through
            // NonEmptyCellTest rather than the kept-cell list.
            return Rows.Count(test.IsFilled) <= Rows.Count * Owner.options.GetSparseRatio();
        }
    }

    private sealed class ColumnRangeMatcher
    {
        public List<(double, double)> Ranges;
        public int RangeIndex;
        public Func<SearchHit, bool> Predicate;

        internal bool IsCenterInRange(SearchHit hit)
        {
            Rect area = hit.Area;
            // Takes the horizontal center of the hit and compares it inclusively with the range at
            // RangeIndex. An area at X 10 with width 20 has center 20 and matches the range (20,
            // 30).
            double center = area.X + area.Width / 2d;
            return center >= Ranges[RangeIndex].Item1 && center <= Ranges[RangeIndex].Item2;
        }
    }

    private sealed class CandidateFilter
    {
        public bool Inverted;

        internal bool Matches(Region region)
        {
            // When not inverted, every region passes; when inverted, only regions for which
            // IsSingleLineBlock is false pass.
            return !Inverted || !IsSingleLineBlock(region);
        }
    }

    private sealed class CenterRangeChecker
    {
        public List<(double, double)> Ranges;

        internal bool HasCenterInRange(TextLine line)
        {
            var context = new CenterContext();
            context.Position = line.Bounds.X + line.Bounds.Width / 2d;
            // True if the line's horizontal midpoint satisfies CenterContext.IsInRange for at
            // least one range.
            return Ranges.Any(context.IsInRange);
        }
    }

    private sealed class BandOverlapFilter
    {
        public double BandTop;
        public double BandBottom;
        public BandMetrics Metrics;

        internal bool OverlapsBand(Region region)
        {
            // Both limits are widened by twice the threshold. With BandTop 100 and Threshold 3, a
            // region starting at X 93 counts, while one at 94 counts only if its right edge passes
            // BandBottom + 6.
            if (region.GetBounds().X < BandTop - Metrics.Threshold * 2d)
            {
                return true;
            }

            return region.GetBounds().Right > BandBottom + Metrics.Threshold * 2d;
        }
    }

    private sealed class ColumnCellSelector
    {
        public int ColumnIndex;
        public ClusterContext Context;

        internal TextBlock GetCell(PageContent row)
        {
            return row.Items[ColumnIndex];
        }
    }

    private static class CharFilters
    {
        /// <summary>
        /// Each field starts null and is set by a ??= at its first use, so later calls reuse the
        /// same delegate instance.
        /// </summary>
        public static Func<char, bool> CharPredicate;
        public static Func<Rect, Rect, Rect> RectCombiner;
        public static Func<TextBlock, bool> CellIsFilled;
        public static Func<char, bool> CharIsSeparator;
        public static Func<Region, bool> ItemMatches;
    }

    [StructLayout(LayoutKind.Auto)]
    private struct RowBuffer
    {
        public List<PageContent> Rows;
    }
}
