/*
 * Holds small helper methods and state objects for TableDetector2's row, cell and column logic.
 * DelegateCache is a single shared instance whose one-line selectors and predicates read bounds,
 * text, labels and value kinds, or test text against the detector's patterns. The other nested
 * classes each carry a field or two, such as a cell index, an edge, column positions or a
 * threshold, that their predicate or selector reads on every call. CandidateTracker keeps the
 * longest run seen so far. ColumnGrouper rebuilds line regions from only the child lines its split
 * predicate keeps.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using PdfParserLibrary.DocumentModel;

internal sealed partial class TableDetector2
{
    private sealed partial class DelegateCache
    {
        /// <summary>
        /// Shared by all callers; the class has no fields of its own, so sharing one instance
        /// carries no per-call state.
        /// </summary>
        public static readonly DelegateCache Instance = new();

        /// <summary>
        /// Reads index 0, so the row must hold at least one item.
        /// </summary>
        internal TextBlock FirstCell(PageContent row) { return row.Items[0]; }

        internal bool IsNotEmpty(TextBlock block) { return !block.IsEmpty(); }

        /// <summary>
        /// On first use this stores char.IsLetter in the CharFilters.CharIsSeparator field and
        /// reuses whatever that field holds afterward; the result is true if any character of the
        /// joined text passes it.
        /// </summary>
        internal bool HasLetter(TextBlock block) { return Enumerable.Any(block.JoinText(), TableDetector2.CharFilters.CharIsSeparator ?? (TableDetector2.CharFilters.CharIsSeparator = char.IsLetter)); }

        internal bool HasSecondPart(ValuePair pair) { return !(pair.GetSecondPart() == FieldValueKind.Empty); }

        /// <summary>
        /// True when the second part's kind is Number, Date or Mixed; Empty and any other kind give
        /// false.
        /// </summary>
        internal bool IsNumericLike(ValuePair pair) { FieldValueKind kind = pair.GetSecondPart(); return !(kind != FieldValueKind.Number && kind != FieldValueKind.Date && !(kind == FieldValueKind.Mixed)); }

        /// <summary>
        /// Narrower than IsNumericLike: true only for Number or Date, so Mixed values are rejected.
        /// </summary>
        internal bool IsNumberOrDate(ValuePair pair) { FieldValueKind kind = pair.GetSecondPart(); return !(kind != FieldValueKind.Number && !(kind == FieldValueKind.Date)); }

        internal double SelectRank(Region region) { return region.GetRank(); }

        internal double IdentityDouble(double value) { return value; }

        internal IEnumerable<SearchHit> SelectHits(Region region) { return region.GetSortedDescendants(); }

        internal Rect SelectArea(SearchHit hit) { return hit.Area; }

        /// <summary>
        /// Horizontal midpoint, e.g. X = 10 and Width = 20 give 20.
        /// </summary>
        internal double SelectCenterX(SearchHit hit) { return hit.Area.X + hit.Area.Width / 2d; }

        /// <summary>
        /// Turns a rectangle into its horizontal extent (left, right), dropping the vertical
        /// extent.
        /// </summary>
        internal (double, double) ToSpan(Rect rect) { return (rect.X, rect.Right); }

        internal double SelectSpanStart((double, double) span) { return span.Item1; }

        internal IEnumerable<SearchHit> SelectHits2(Region region) { return region.GetSortedDescendants(); }

        internal bool IsCurrencySign(SearchHit hit) { return TableDetector2.CurrencySignPattern().IsMatch(hit.Label); }

        internal TextBlock FirstCell2(PageContent row) { return row.Items[0]; }

        internal bool IsNotEmpty2(TextBlock block) { return !block.IsEmpty(); }

        internal string TrimmedText(TextBlock block) { return block.JoinText().Trim(); }

        /// <summary>
        /// Checks only the last character, so text with trailing spaces should be trimmed first, as
        /// TrimmedText does, or the colon is missed.
        /// </summary>
        internal bool EndsWithColon(string text) { return text.EndsWith(':'); }

        /// <summary>
        /// Keeps cells that have content and are not marked as headers.
        /// </summary>
        internal bool IsContentCell(TextBlock block) { return !block.IsEmpty() && !block.GetIsHeader(); }

        internal string TrimmedText2(TextBlock block) { return block.JoinText().Trim(); }

        internal IEnumerable<SearchHit> SelectLineHits(TextLine line) { return line.Items; }

        internal Rect SelectArea2(SearchHit hit) { return hit.Area; }

        internal Rect SelectRowBounds(PageContent row) { return row.Bounds; }

        internal IEnumerable<TextLine> SelectRuns(TextBlock block) { return block.Runs; }

        internal IEnumerable<SearchHit> SelectLineHits2(TextLine line) { return line.Items; }

        internal int LabelLength(SearchHit hit) { return hit.Label.Length; }

        internal int LabelLength2(SearchHit hit) { return hit.Label.Length; }

        internal bool IsNotEmpty3(TextBlock cell) { return !cell.IsEmpty(); }

        internal double SelectLeft(TextBlock block) { return block.Bounds.X; }

        internal double SelectRight(TextBlock block) { return block.Bounds.Right; }

        internal double SelectCenter(TextBlock block) { return block.Bounds.X + block.Bounds.Width / 2d; }

        internal double SelectLeft2(TextBlock block) { return block.Bounds.X; }

        internal double SelectRight2(TextBlock block) { return block.Bounds.Right; }

        internal string TrimmedText3(TextBlock block) { return block.JoinText().Trim(); }

        internal bool IsNotEmptyText(string text) { return text.Length > 0; }

        internal bool IsNotBullet(string text) { return !TableDetector2.BulletPattern().IsMatch(text); }

        internal bool IsNumber(string text) { return TableDetector2.NumberPattern().IsMatch(text); }

        internal bool IsDate(string text) { return TableDetector2.DatePattern().IsMatch(text); }

        internal bool IsNumberOrDateText(string text) { return TableDetector2.NumberPattern().IsMatch(text) || TableDetector2.DatePattern().IsMatch(text); }
    }

    private sealed class NonEmptyCellTest
    {
        public int Index;

        /// <summary>
        /// Index must be set before use and must be a valid position in every row tested.
        /// </summary>
        internal bool IsFilled(PageContent row) { return !row.Items[Index].IsEmpty(); }
    }

    /// <summary>
    /// Tracks the longest run of regions found so far while scanning candidates.
    /// </summary>
    private sealed class CandidateTracker
    {
        public List<Region>? Candidates;
        public int BestStart;
        public int BestCount;
        public readonly List<Region> CurrentRun = new List<Region>();
        public List<Region>? BestRun;
        public int BestLength;

        /// <summary>
        /// A strictly longer length is needed to replace the best run, so on equal lengths the
        /// earlier run stays. Runs with fewer than minCount regions are ignored. The list reference
        /// is stored, not copied, so later changes to the passed list also change BestRun.
        /// </summary>
        public void Offer(List<Region> run, int length, int minCount)
        {
            if (length > BestLength && run.Count >= minCount)
            {
                BestRun = run;
                BestLength = length;
            }
        }

        /// <summary>
        /// Restores every field to its starting value so one tracker can be reused for another
        /// scan.
        /// </summary>
        public void Reset()
        {
            Candidates = null;
            BestStart = 0;
            BestCount = 0;
            CurrentRun.Clear();
            BestRun = null;
            BestLength = 0;
        }
    }

    private sealed class IndexedCellSelector
    {
        public int Index;

        internal TextBlock SelectAt(PageContent row) { return row.Items[Index]; }
    }

    private sealed class IndexedCellChecker
    {
        public int Index;

        internal TextBlock GetAt(PageContent row) { return row.Items[Index]; }

        internal bool IsNotEmptyAt(PageContent row) { return !row.Items[Index].IsEmpty(); }
    }

    private sealed class EdgeAlignmentTest
    {
        public double Edge;
        public TableDetector2.ColumnCellSelector Scale;

        /// <summary>
        /// A cell counts as aligned when its right edge is within twice the context threshold of
        /// Edge, e.g. a threshold of 3 allows a distance of up to 6.
        /// </summary>
        internal bool IsNearEdge(TextBlock cell) { return Math.Abs(cell.Bounds.Right - Edge) <= Scale.Context.threshold * 2d; }
    }

    private sealed class ColumnBoundaries
    {
        public bool[] IsBoundary;
        public List<double> Positions;

        internal bool IsBoundaryAt(int index) { return IsBoundary[index]; }

        /// <summary>
        /// Returns the span between boundary index and index + 1, so index must be below
        /// Positions.Count - 1.
        /// </summary>
        internal (double, double) GetSpanAt(int index) { return (Positions[index], Positions[index + 1]); }
    }

    private sealed class ColumnGrouper
    {
        public TableDetector2 Extractor;
        public double Threshold;
        public List<Region> Lines;
        public Func<SearchHit, bool>? BlockPredicate;
        public Func<double, bool>? IsBelowThreshold;
        public Func<double, bool>? IsAboveThreshold;

        internal bool IsBlockInGroup(SearchHit hit) { return Extractor.columns[hit.PageIndex].HasMarker; }

        internal bool IsBelow(double value) { return value < Threshold; }

        internal bool IsAbove(double value) { return value > Threshold; }

        /// <summary>
        /// Builds one new region per line region that keeps at least one child line. The new region
        /// copies the rank, and its bounds are the union of the kept lines' bounds. Regions with no
        /// kept lines are dropped, so the result can be shorter than Lines.
        /// </summary>
        internal List<Region> GroupColumns(bool isLeftSide)
        {
            TableDetector2.ColumnSplitPredicate split = new TableDetector2.ColumnSplitPredicate();
            split.Grouper = this;
            split.IsLeftSide = isLeftSide;
            List<Region> list = new List<Region>();
            foreach (Region item in Lines)
            {
                // The split predicate delegate is created once and cached on the split object for
                // every region in the loop.
                List<TextLine> list2 = Enumerable.ToList(Enumerable.Where(item.GetChildren(), split.Predicate ?? (split.Predicate = new Func<TextLine, bool>(split.IsLeftOfColumn))));
                if (list2.Count == 0) continue;
                Region sec = new Region();
                sec.SetRank(item.GetRank());
                // Bounds start from the first kept line, so the union below never includes space
                // outside the kept lines.
                sec.SetBounds(list2[0].Bounds);
                foreach (TextLine row in list2)
                {
                    sec.GetChildren().Add(row);
                    sec.SetBounds(Rect.Union(sec.GetBounds(), row.Bounds));
                }
                list.Add(sec);
            }
            return list;
        }
    }

    private sealed class ColumnAssignment2
    {
        public List<double> Positions;

        /// <summary>
        /// Intervals include their left end and exclude their right end. With Positions [0, 50,
        /// 100], a center of 50 gives column 1, while 100 or anything outside the range gives -1.
        /// Fewer than two positions always give -1.
        /// </summary>
        internal int FindColumn(SearchHit hit)
        {
            double center = hit.Area.X + hit.Area.Width / 2d;
            for (int i = 0; i < Positions.Count - 1; i++)
            {
                if (center >= Positions[i] && center < Positions[i + 1])
                {
                    return i;
                }
            }

            return -1;
        }
    }

    private sealed class WidthFilter
    {
        public double Tolerance;
        public TableDetector2 Extractor;

        /// <summary>
        /// The limit scales with the base width from options, e.g. a Tolerance of 0.5 and a base
        /// width of 40 allow widths up to 20.
        /// </summary>
        internal bool IsNarrow(SearchHit hit) { return hit.Area.Width <= Tolerance * Extractor.options.GetBaseWidth(); }
    }
}
