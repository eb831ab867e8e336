using InvoiceRecognition;
using System.Linq;
using System;
using System.Collections.Generic;
using PdfParserLibrary.DocumentModel;

internal sealed partial class ColumnDetector2
{
    /// <summary>Glyphs of one text row: their box and the tallest glyph, which sets the row's tolerance.</summary>
    private sealed class GlyphGroup(Glyph first)
    {
        private Rect _bounds = first.GetBounds();
        private Glyph _tallest = first;

        public List<Glyph> Glyphs { get; } = new();

        public Rect GetBounds() => _bounds;

        public Glyph GetTallestGlyph() => _tallest;

        public void Add(Glyph glyph)
        {
            Glyphs.Add(glyph);
            _bounds = Rect.Union(_bounds, glyph.GetBounds());
            if (glyph.GetBounds().Height > _tallest.GetBounds().Height)
                _tallest = glyph;
        }
    }
}

internal sealed partial class ColumnDetector2
{
    private sealed partial class DelegateCache
    {
        internal Rect GetFragmentRect(SearchHit hit) => hit.Area;

        internal IEnumerable<TextLine> GetBlockLineItems(TextBlock block) => block.Runs;

        internal IEnumerable<SearchHit> GetLineFragments(TextLine line) => line.Items;

        internal double GetPrimaryMeasure(SearchHit hit) => hit.Score;

        internal double GetSecondaryMeasure(SearchHit hit) => hit.Score;

        internal int GetFragmentColumn(SearchHit hit) => hit.PageIndex;

        internal int SumTextLengthsByDouble(IGrouping<double, SearchHit> group) => group.Sum(hit => hit.Label.Length);

        internal int SumTextLengthsForYGroup(IGrouping<double, SearchHit> group) => group.Sum(hit => hit.Label.Length);

        internal int SumTextLengthsByInt(IGrouping<int, SearchHit> group) => group.Sum(hit => hit.Label.Length);

        internal double GetGroupKeyValue(IGrouping<double, SearchHit> group) => group.Key;

        internal Rect CreateRectangle(Placement placement)
            => new(placement.GetOrigin().X, placement.GetOrigin().Y, placement.GetOrigin().Width, placement.GetOrigin().Height);

        /// <summary>A filled or stroked path no larger than a few points (a dot, a checkbox tick, a glyph drawn as a path).</summary>
        internal bool IsCompactChunk(Chunk chunk) => Math.Max(chunk.GetBounds().Width, chunk.GetBounds().Height) <= 3;

        internal bool IsSingleCharacterText(SearchHit hit) => hit.Label.Length == 1;

        internal double IdentityCoordinate(double value) => value;

        internal double IdentityOffset(double value) => value;

        internal double GetHitHeight(SearchHit hit) => hit.Area.Height;

        internal Rect GetGlyphRect(Glyph glyph) => glyph.GetBounds();

        internal int GetGlyphRotation(Glyph glyph) => glyph.GetOrder();

        internal int CountGlyphsForIntGroup(IGrouping<int, Glyph> group) => group.Count();

        internal double GetGlyphAdvance(Glyph glyph) => glyph.GetScale();

        internal int CountGlyphsForDoubleGroup(IGrouping<double, Glyph> group) => group.Count();

        internal char GetGlyphChar(Glyph glyph) => glyph.GetCharacter();

        internal char GetGlyphCharacter(Glyph glyph) => glyph.GetCharacter();

        internal bool IsGlyphNotWhiteSpace(Glyph glyph) => !char.IsWhiteSpace(glyph.GetCharacter());

        internal double GetGlyphHeight(Glyph glyph) => glyph.GetBounds().Height;

        internal double SortKey(double value) => value;

        internal (int, List<Glyph>) CreateGroupTuple(KeyValuePair<int, List<Glyph>> entry) => (entry.Key, entry.Value);

        internal bool ContainsLetterOrDigit(TextRun run) => run.GetText().Any(char.IsLetterOrDigit);

        internal bool IsCellFilled(ValuePair pair) => pair.GetSecondPart() != FieldValueKind.Empty;

        internal bool IsCellNumericLike(ValuePair pair) => pair.GetSecondPart() == FieldValueKind.Number;

        internal List<TextBlock> GetPageBlocks(PageContent row) => row.Items;

        internal List<TextLine> GetBlockLines(TextBlock block) => block.Runs;

        internal List<SearchHit> GetLineHits(TextLine line) => line.Items;

        internal bool HasDigit(SearchHit hit) => hit.Label.Any(char.IsDigit);

        internal bool IsHeaderRow(PageContent row) => row.Items.Any(cell => cell.GetIsHeader());

        /// <summary>A header cell holds words but no digits.</summary>
        internal bool IsHeaderCell(TextBlock cell) => !cell.IsEmpty() && !cell.HasDigits();

        internal Rect GetLineArea(TextLine line) => line.Bounds;

        internal List<SearchHit> GetLineWordItems(TextLine line) => line.Items;

        internal double GetWordLeft(SearchHit hit) => hit.Area.X;

        internal Rect GetWordBounds(SearchHit hit) => hit.Area;
    }
}

internal sealed partial class ColumnDetector2
{
    /// <summary>Elements of a page and the paragraph index of each while AssignClusters orders the paragraphs left to right.</summary>
    private sealed class LeftmostFinder
    {
        public List<ElementBase> elements;
        public int[] indexes;

        /// <summary>The left edge of the leftmost element of paragraph <paramref name="paragraph"/>.</summary>
        internal double FindLeftmostX(int paragraph)
        {
            var test = new LeftmostSearchState { Finder = this, ExpectedValue = paragraph };
            return Enumerable.Range(0, elements.Count).Where(test.Matches).Select(index => elements[index].Bounds2.X).DefaultIfEmpty(double.MaxValue).Min();
        }
    }

    private sealed partial class LeftmostSearchState
    {
        public LeftmostFinder Finder;
        public int ExpectedValue;
    }
}

internal sealed partial class ColumnDetector2
{
    /// <summary>Column starts of a page and its elements ordered left to right while SplitByWeights sorts them into columns.</summary>
    private sealed class ColumnIndexer
    {
        public List<double> columnStarts;
        public List<ElementBase> elements;
        public Dictionary<ElementBase, int> indexByElement;

        internal bool IsColumnElement(ElementBase element) => element is not CaptureState;

        /// <summary>The number of column starts left of the element, i.e. its column.</summary>
        internal int CountColumnsBefore(ElementBase element) => columnStarts.Count(start => start <= element.Bounds2.X + 0.5);

        /// <summary>The column of a column element; the other elements come after all columns.</summary>
        internal int GetColumnSlot(ElementBase element)
            => indexByElement.ContainsKey(element) ? CountColumnsBefore(element) : columnStarts.Count + 1;
    }
}

internal sealed partial class ColumnDetector2
{
    /// <summary>Whitespace glyphs taller than the page's usual glyph height (leftovers of drawn boxes) are dropped.</summary>
    private sealed class TallWhitespaceFilter
    {
        public double minHeight;

        internal bool IsTallWhitespace(Glyph glyph) => char.IsWhiteSpace(glyph.GetCharacter()) && glyph.GetBounds().Height > minHeight;
    }
}

internal sealed partial class ColumnDetector2
{
    /// <summary>A character of a number written in digit groups (1.234,56 or 1'234.56).</summary>
    private static bool IsGroupedNumberCharacter(char character) => char.IsDigit(character) || character is '.' or ',' or '\'';

    /// <summary>Glyphs of one run in reading order.</summary>
    private static void SortGlyphRun(List<Glyph> glyphs)
        => glyphs.Sort((first, second) => first.GetBounds().X.CompareTo(second.GetBounds().X));

    /// <summary>Words of one line in reading order.</summary>
    private static List<SearchHit> OrderFragments(List<SearchHit> hits) => hits.OrderBy(hit => hit.Area.X).ToList();
}

internal sealed partial class ColumnDetector2
{
    /// <summary>Lines the checkbox search used up; the others stay free.</summary>
    private sealed class MergeResult
    {
        public HashSet<TextLine> visited = new();

        internal bool IsUnvisited(TextLine line) => !visited.Contains(line);
    }

    /// <summary>A drawn box of the page and the test whether a line's centre lies inside it.</summary>
    private sealed class CenterInside
    {
        public Placement region;

        internal bool IsCenterInside(TextLine line)
        {
            var box = region.GetOrigin();
            double centerX = line.Bounds.X + line.Bounds.Width / 2, centerY = line.Bounds.Y + line.Bounds.Height / 2;
            return centerX >= box.X && centerX <= box.X + box.Width && centerY >= box.Y && centerY <= box.Y + box.Height;
        }
    }
}

internal sealed partial class ColumnDetector2
{
    private static bool HasNearbyBlock(Rect firstRect, Rect secondRect, double padding, IReadOnlyList<Rect> bounds)
    {
        var context = new ExclusionContext { Bounds = bounds };
        return HasNearbyBlock(firstRect, secondRect, padding, ref context);
    }
}

internal sealed partial class ColumnDetector2
{
    /// <summary>Turns the page's paths and images into the detected text rotation, as ColumnRunMatcher does for the text runs.</summary>
    private sealed class GridCellMapper
    {
        public IInvoicePage extent;
        public ColumnDetector2 owner;
        public int columnIndex;

        internal Chunk MapChunk(Chunk chunk)
            => new(RotateBox(chunk.GetBounds(), columnIndex, extent), chunk.IsFilled(), chunk.IsStroked(), chunk.GetLineWidth(),
                chunk.IsText(), chunk.GetSegmentCount(), chunk.IsCurved());

        /// <summary>Images of more than a single sample row and column (no spacer pixels).</summary>
        internal bool IsAboveThreshold(Placement image) => image.GetRow() > 1 && image.GetColumn() > 1;

        internal Placement MoveToCell(Placement image) => new(RotateBox(image.GetOrigin(), columnIndex, extent), image.GetRow(), image.GetColumn());
    }
}
