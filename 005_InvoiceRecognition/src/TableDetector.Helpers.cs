/*
 * Supplies small selector and predicate methods for table detection: field accessors for
 * baselines, columns, lines and hits, tests on cells, text previews, and assembly of a text line
 * from search hits. Where a method hands one of these to LINQ, it builds the delegate once, stores
 * it in a static field and reuses it on later calls. The small nested classes hold captured state
 * (a band, a frame, a threshold, a set of used lines) in public fields, which must be assigned
 * before their predicate is called.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using PdfParserLibrary;
using PdfParserLibrary.DocumentModel;

internal sealed partial class TableDetector
{
    private sealed partial class DelegateCache
    {
        /// <summary>
        /// Each accessor maps a named role to one fixed component of the Baseline or Column value,
        /// so any sort or grouping that uses a selector from this group depends on that exact X, Y
        /// or Z choice.
        /// </summary>
        internal double BaselineStart(Baseline baseline)
        {
            return baseline.X;
        }
        internal double BaselineMid(Baseline baseline)
        {
            return baseline.Y;
        }
        internal double BaselineEnd(Baseline baseline)
        {
            return baseline.Z;
        }
        internal Baseline CreateBaseline(double position, double lower, double upper)
        {
            return new Baseline(position, lower, upper);
        }
        internal double ColumnStart(Column column)
        {
            return column.X;
        }
        internal double ColumnMid(Column column)
        {
            return column.Y;
        }
        internal double ColumnEnd(Column column)
        {
            return column.Z;
        }
        internal Column CreateColumn(double target, double lower, double upper)
        {
            return new Column(target, lower, upper);
        }
        internal double LineBottom(TextLine line)
        {
            return line.Bounds.Bottom;
        }
        internal double Identity(double value)
        {
            return value;
        }
        internal double BaselineOrigin(Baseline baseline)
        {
            return baseline.X;
        }
        internal double ColumnOrigin(Column column)
        {
            return column.Y;
        }
        internal double BaselineExtent(Baseline baseline)
        {
            return baseline.X;
        }
        internal double ColumnExtent(Column column)
        {
            return column.Z;
        }
        internal double ColumnLeadingEdge(Column column)
        {
            return column.X;
        }
        /// <summary>
        /// Takes the first element of the five-part detection result, and GetColumns takes the
        /// second, so a result can be split with SelectMany-style calls without naming tuple
        /// fields.
        /// </summary>
        internal IEnumerable<Baseline> GetBaselines((List<Baseline>, List<Column>, double, double, List<double>) result)
        {
            return result.Item1;
        }
        internal IEnumerable<Column> GetColumns((List<Baseline>, List<Column>, double, double, List<double>) result)
        {
            return result.Item2;
        }
        /// <summary>
        /// True only when the pair holds at least two baselines and at least two columns; a pair
        /// with one list at 2 and the other at 1 fails.
        /// </summary>
        internal bool HasEnoughBoth((List<Baseline>, List<Column>) pair)
        {
            return pair.Item1.Count >= 2 && pair.Item2.Count >= 2;
        }
        internal double BaselineFirst(Baseline baseline)
        {
            return baseline.X;
        }
        internal double ColumnFirst(Column column)
        {
            return column.X;
        }
        internal IEnumerable<SearchHit> GetLineFragments(TextLine line)
        {
            return line.Items;
        }
        internal double FragmentWeight(SearchHit hit)
        {
            return hit.Score;
        }
        /// <summary>
        /// Enumerable.All returns true on a page with no items, so an empty page passes this test.
        /// </summary>
        internal bool AllCellsMatch(PageContent content)
        {
            return System.Linq.Enumerable.All<TextBlock>(content.Items, DelegateCache.CountedLeafTest ?? (DelegateCache.CountedLeafTest = new System.Func<TextBlock, bool>(Instance.IsSingleLeaf)));
        }
        /// <summary>
        /// True only for a block that is not a header, spans exactly one column and reports
        /// IsEmpty.
        /// </summary>
        internal bool IsSingleLeaf(TextBlock block)
        {
            return !block.GetIsHeader() && block.GetColumnSpan() == 1 && block.IsEmpty();
        }
        /// <summary>
        /// Unlike IsSingleLeaf, a header passes here whatever its span or contents.
        /// </summary>
        internal bool IsHeadingOrSingleLeaf(TextBlock block)
        {
            return block.GetIsHeader() || (block.GetColumnSpan() == 1 && block.IsEmpty());
        }
        /// <summary>
        /// Caches the IsNonEmptyCell delegate after the first call to HasAtLeastTwoNonEmptyCells.
        /// </summary>
        private static System.Func<TextBlock, bool> NonEmptyCellCountTest;
        internal bool HasAtLeastTwoNonEmptyCells(PageContent content)
        {
            // Counts every item before comparing, so a page with ten non-empty cells is enumerated
            // fully even though two would decide the result.
            return System.Linq.Enumerable.Count<TextBlock>(content.Items, NonEmptyCellCountTest ?? (NonEmptyCellCountTest = new System.Func<TextBlock, bool>(Instance.IsNonEmptyCell))) >= 2;
        }
        internal bool IsNonEmptyCell(TextBlock block)
        {
            return !block.IsEmpty();
        }
        internal int CountNonEmptyCells(PageContent content)
        {
            // Applies the same non-empty test as HasAtLeastTwoNonEmptyCells but returns the raw
            // count, through its own cached delegate.
            return System.Linq.Enumerable.Count<TextBlock>(content.Items, NonEmptyCellTest ?? (NonEmptyCellTest = new System.Func<TextBlock, bool>(Instance.IsNonEmptyCellToCount)));
        }
        internal bool IsNonEmptyCellToCount(TextBlock block)
        {
            return !block.IsEmpty();
        }
        internal string JoinCellPreviews(PageContent content)
        {
            // Joins one preview per item with a decoded separator, in the order of content.Items.
            return string.Join(StringTable.Decode(-430500446), System.Linq.Enumerable.Select<TextBlock, string>(content.Items, CellPreviewSelector ?? (CellPreviewSelector = new System.Func<TextBlock, string>(Instance.CellPreview))));
        }
        internal string CellPreview(TextBlock block)
        {
            if (!block.GetIsHeader())
            {
                if (!block.IsEmpty())
                {
                    // Replacing one character with another keeps the length, so the second
                    // JoinText length still fits the replaced string; a 30-character cell yields
                    // its first 12 characters and a 5-character cell yields all 5.
                    return block.JoinText().Replace('\n', ' ').Substring(0, System.Math.Min(12, block.JoinText().Length));
                }
                // Empty non-header cells and header cells each get their own fixed decoded marker
                // instead of text.
                return StringTable.Decode(-430486617);
            }
            return StringTable.Decode(-430500176);
        }
        internal bool IsNonEmptyCellForExtent(TextBlock block)
        {
            return !block.IsEmpty();
        }
        internal double CellRectLeft(TextBlock block)
        {
            return block.Bounds.X;
        }
        internal double CellRectRight(TextBlock block)
        {
            return block.Bounds.Right;
        }
        internal bool IsNonEmptyCellForAlignment(TextBlock block)
        {
            return !block.IsEmpty();
        }
        internal double FragmentBottom(SearchHit hit)
        {
            return hit.Area.Bottom;
        }
        /// <summary>
        /// Orders the hits left to right by Area.X and sets the line bounds to the union of all hit
        /// areas; Aggregate without a seed throws on an empty list, so the caller must pass at
        /// least one hit.
        /// </summary>
        internal TextLine BuildTextLine(List<SearchHit> hits)
        {
            // The cached delegate sorts by FragmentLeft, so two hits at X 40 and X 10 end up as
            // [10, 40].
            List<SearchHit> sorted = hits.OrderBy<SearchHit, double>(BlockTop ?? (BlockTop = new System.Func<SearchHit, double>(Instance.FragmentLeft))).ToList<SearchHit>();
            // The Rect.Union delegate is stored in RectMerger so every later BuildTextLine call
            // reuses it.
            return new TextLine
            {
                Items = sorted,
                Bounds = System.Linq.Enumerable.Aggregate<PdfParserLibrary.DocumentModel.Rect>(System.Linq.Enumerable.Select<SearchHit, PdfParserLibrary.DocumentModel.Rect>(sorted, BlockBounds ?? (BlockBounds = new System.Func<SearchHit, PdfParserLibrary.DocumentModel.Rect>(Instance.FragmentRect))), TableDetector.RectMerger.MergeRectangles ?? (TableDetector.RectMerger.MergeRectangles = new System.Func<PdfParserLibrary.DocumentModel.Rect, PdfParserLibrary.DocumentModel.Rect, PdfParserLibrary.DocumentModel.Rect>(PdfParserLibrary.DocumentModel.Rect.Union)))
            };
        }
        internal double FragmentLeft(SearchHit hit)
        {
            return hit.Area.X;
        }
        internal PdfParserLibrary.DocumentModel.Rect FragmentRect(SearchHit hit)
        {
            return hit.Area;
        }
        internal double LineTop(TextLine line)
        {
            return line.Bounds.Y;
        }
        internal PdfParserLibrary.DocumentModel.Rect LineBounds(TextLine line)
        {
            return line.Bounds;
        }
        internal double IdentityValue(double value)
        {
            return value;
        }
        internal IEnumerable<TextLine> GetCellChildren(TextBlock block)
        {
            return block.Runs;
        }
        internal IEnumerable<SearchHit> GetLineItems(TextLine line)
        {
            return line.Items;
        }
        internal int FragmentTextLength(SearchHit hit)
        {
            return hit.Label.Length;
        }
        internal int FragmentTextLengthForTotal(SearchHit hit)
        {
            return hit.Label.Length;
        }
    }
    /// <summary>
    /// Matches baselines to one band: Anchor is the expected X, and LowerBound and UpperBound are
    /// the band's span along the other axis.
    /// </summary>
    private sealed class BandMatcher
    {
        public double Anchor;
        public double UpperBound;
        public double LowerBound;
        public DetectionContext Options;
        public BandMatcher() { }
        internal bool MatchesBand(Baseline baseline)
        {
            // Requires X within Options.Tolerance of Anchor and an overlap of at least half the
            // band; for a band of 10 to 20, a baseline spanning 12 to 30 overlaps 8 (at least 5)
            // and matches, while one spanning 17 to 30 overlaps only 3 and fails.
            return System.Math.Abs(baseline.X - Anchor) <= Options.Tolerance && System.Math.Min(baseline.Z, UpperBound) - System.Math.Max(baseline.Y, LowerBound) >= (UpperBound - LowerBound) * 0.5;
        }
    }
    private sealed class BlockerFilter
    {
        public Quad Frame;
        public BlockerFilter() { }
        /// <summary>
        /// Accepts a line only when it lies inside Frame widened by 2 units on every side and also
        /// fills most of it.
        /// </summary>
        internal bool IsInsideFrame(TextLine line)
        {
            // Besides containment, the height must be at least half the frame height; with a frame
            // 100 wide, the width check then needs at least 70.
            if (line.Bounds.X >= Frame.GetX() - 2.0 && line.Bounds.Right <= Frame.GetRight() + 2.0 && line.Bounds.Y >= Frame.GetY() - 2.0 && line.Bounds.Bottom <= Frame.GetBottom() + 2.0 && line.Bounds.Height >= Frame.GetHeight() * 0.5)
            {
                return line.Bounds.Width >= Frame.GetWidth() * 0.7;
            }
            return false;
        }
    }
    private sealed class LimitChecker
    {
        public double Threshold;
        public DetectionContext Limits;
        public LimitChecker() { }
        /// <summary>
        /// Passes the stored Threshold along with the value, so one checker tests many values
        /// against a single threshold.
        /// </summary>
        internal bool WithinLimits(double value)
        {
            return Limits.IsWithinTolerance(value, Threshold);
        }
    }
    private sealed class UsageTracker
    {
        public HashSet<TextLine> UsedLines;
        public UsageTracker() { }
        /// <summary>
        /// UsedLines must be assigned before use; membership follows the HashSet's equality for
        /// TextLine.
        /// </summary>
        internal bool IsUnseen(TextLine line)
        {
            return !UsedLines.Contains(line);
        }
    }

    /// <summary>
    /// Holds the shared rectangle-union delegate, which BuildTextLine fills on first use.
    /// </summary>
    private static class RectMerger
    {
        public static Func<Rect, Rect, Rect> MergeRectangles;
    }
}
