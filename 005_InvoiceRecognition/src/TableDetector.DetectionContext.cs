/*
 * Holds the shared state of one table-detection pass and answers its geometric questions. These
 * include whether a horizontal and a vertical segment meet at a point, whether a cell's centre
 * lies inside the table bounds, and which grid group a segment belongs to. It also builds
 * per-column alignment and type results. The small helper classes carry captured values into LINQ
 * predicates, so each query reads the context's Tolerance and lists at the moment it runs.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using PdfParserLibrary.DocumentModel;

internal sealed partial class TableDetector
{
    /// <summary>
    /// Mutable bag of inputs and results for detection. Boxes are used as horizontal segments (X is
    /// the y coordinate, Y..Z the x span), and Points as vertical segments (X is the x coordinate,
    /// Y..Z the y span).
    /// </summary>
    private sealed class DetectionContext
    {
        public List<Baseline> Boxes;
        public double Tolerance;
        public List<Column> Points;
        public List<double> XPositions;
        public List<double> YPositions;
        public HashSet<TextLine> VisitedLines;
        public Rect Bounds;
        public int PageNumber;
        public List<PageContent> Characters;
        public double Scale;
        public TableDetector Owner;
        public List<double> Breaks;
        public int ColumnCount;
        public Func<TextBlock, bool> HiddenFilter;

        /// <summary>
        /// Inclusive on both ends: with Tolerance 2, reference 10 matches values from 8 through 12.
        /// </summary>
        internal bool IsWithinTolerance(double reference, double value) => Math.Abs(reference - value) <= Tolerance;

        private static bool IsInside(Rect frame, double x, double y)
            => x >= frame.X && x <= frame.Right && y >= frame.Y && y <= frame.Bottom;

        /// <summary>
        /// True only when some horizontal segment and some vertical segment both pass within
        /// Tolerance of the point, that is, at a grid intersection.
        /// </summary>
        internal bool HasBoxAndSegmentAt(double centerX, double centerY)
        {
            var context = new RegionMatchContext();
            context.Parent = this;
            context.CenterX = centerX;
            context.CenterY = centerY;
            return Boxes.Any(context.ContainsPoint) && Points.Any(context.ContainsSegment);
        }

        /// <summary>
        /// A column counts as sparse when fewer than two XPositions entries pass the tester for
        /// centerX, so zero or one match returns true.
        /// </summary>
        internal bool HasSparseColumn(double centerX)
        {
            var tester = new ValueTester();
            tester.options = this;
            tester.reference = centerX;
            return XPositions.Count(tester.Matches) < 2;
        }

        internal bool HasSparseRow(double centerY)
        {
            var checker = new LimitChecker();
            checker.Limits = this;
            checker.Threshold = centerY;
            return YPositions.Count(checker.WithinLimits) < 2;
        }

        /// <summary>
        /// A line is visitable once: already-visited lines are rejected before the geometry check.
        /// Otherwise its centre must lie inside Bounds, edges included.
        /// </summary>
        internal bool CanVisitCell(TextLine line)
        {
            if (!VisitedLines.Contains(line))
            {
                return IsInside(Bounds, line.Bounds.X + line.Bounds.Width / 2d, line.Bounds.Y + line.Bounds.Height / 2d);
            }
            return false;
        }

        internal bool HasNearbyPoint(double center, double lower, double upper)
        {
            var filter = new LineBandFilter();
            filter.context = this;
            filter.center = center;
            filter.upper = upper;
            filter.lower = lower;
            return Points.Any(filter.IsInBand);
        }

        internal bool HasNearbyBox(double anchor, double lowerBound, double upperBound)
        {
            var matcher = new BandMatcher();
            matcher.Options = this;
            matcher.Anchor = anchor;
            matcher.UpperBound = upperBound;
            matcher.LowerBound = lowerBound;
            return Boxes.Any(matcher.MatchesBand);
        }

        /// <summary>
        /// The first call stores IsCellInRow in HiddenFilter unless a filter was already assigned,
        /// so later calls reuse that delegate.
        /// </summary>
        internal bool HasMatchingCharacter(PageContent content)
        {
            return content.Items.Any(HiddenFilter ?? (HiddenFilter = IsCellInRow));
        }

        internal bool IsCellInRow(TextBlock cell)
        {
            return !cell.GetIsHeader() && cell.GetRowSpan() == PageNumber;
        }

        /// <summary>
        /// Returns one alignment/type pair per column. Breaks must hold ColumnCount + 1 entries,
        /// and every row after skip needs at least ColumnCount items.
        /// </summary>
        internal List<ValuePair> BuildTableRegions(int skip)
        {
            var result = new List<ValuePair>();
            var state = new LoopState();
            state.Index = 0;
            while (state.Index < ColumnCount)
            {
                // ToList materialises the query while state.Index still names this column. The
                // lazy GetItem would otherwise read the index after it has advanced.
                List<TextBlock> cells = Characters
                    .Skip(skip)
                    .Select(state.GetItem)
                    .Where(DelegateCache.NonEmptyRegionCellTest ?? (DelegateCache.NonEmptyRegionCellTest = DelegateCache.Instance.IsNonEmptyCellForAlignment))
                    .ToList();
                // Column i spans Breaks[i] to Breaks[i+1]; with ColumnCount 3, column 2 uses
                // Breaks[2] and Breaks[3].
                result.Add(new ValuePair(
                    TableDetector2.ClassifyAlignment(cells, Scale * Owner._settings.GetUnitScale(), Breaks[state.Index], Breaks[state.Index + 1]),
                    TableDetector2.InferColumnType(cells)));
                state.Index++;
            }
            return result;
        }
    }

    /// <summary>
    /// Vertical segment: X is its x coordinate, and Y and Z bound its y range.
    /// </summary>
    private sealed record Column(double X, double Y, double Z);

    /// <summary>Tests whether a line of the grid crosses the point (CenterX, CenterY).</summary>
    private sealed class RegionMatchContext
    {
        public DetectionContext Parent;
        public double CenterX;
        public double CenterY;

        /// <summary>
        /// The segment's X is compared with CenterY because Baseline entries act as horizontal
        /// lines.
        /// </summary>
        internal bool ContainsPoint(Baseline line)
            => Math.Abs(line.X - CenterY) <= Parent.Tolerance
               && CenterX >= line.Y - Parent.Tolerance && CenterX <= line.Z + Parent.Tolerance;

        internal bool ContainsSegment(Column column)
            => Math.Abs(column.X - CenterX) <= Parent.Tolerance
               && CenterY >= column.Y - Parent.Tolerance && CenterY <= column.Z + Parent.Tolerance;
    }

    /// <summary>Selects the lines of one linked group: boxes first, then points, in the selector's indices.</summary>
    private sealed class IndexMatchPredicates
    {
        public CellSelector Parent;
        public int ExpectedValue;

        internal bool MatchesAt(Baseline line, int index) => Parent.Indices[index] == ExpectedValue;

        /// <summary>
        /// Point indices are offset by Boxes.Count, so Indices must cover all boxes followed by all
        /// points.
        /// </summary>
        internal bool MatchesAtOffset(Column column, int index) => Parent.Indices[Parent.Boxes.Count + index] == ExpectedValue;
    }

    private sealed class CellSelector
    {
        public double Tolerance;
        public List<Baseline> Boxes;
        public int[] Indices;
        public List<Column> Points;

        /// <summary>
        /// True when the two segments cross within Tolerance: the vertical x falls in the
        /// horizontal span, and the horizontal y falls in the vertical span.
        /// </summary>
        internal bool IsPointInsideBox(Baseline lineData, Column frame)
        {
            return frame.X >= lineData.Y - Tolerance
                && frame.X <= lineData.Z + Tolerance
                && lineData.X >= frame.Y - Tolerance
                && lineData.X <= frame.Z + Tolerance;
        }

        /// <summary>
        /// Returns the boxes and points whose Indices entry equals value, each list keeping its
        /// original order.
        /// </summary>
        internal (List<Baseline>, List<Column>) SelectGroup(int value)
        {
            var predicates = new IndexMatchPredicates();
            predicates.Parent = this;
            predicates.ExpectedValue = value;
            return (Boxes.Where(predicates.MatchesAt).ToList(), Points.Where(predicates.MatchesAtOffset).ToList());
        }
    }

    private sealed partial class LoopState
    {
        public int Index;

        /// <summary>
        /// Reads the current column's cell from a row, using whatever Index holds when the query is
        /// enumerated.
        /// </summary>
        internal TextBlock GetItem(PageContent row) => row.Items[Index];
    }
}
