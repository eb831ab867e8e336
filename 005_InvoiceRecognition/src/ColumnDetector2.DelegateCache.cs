/*
 * Turns buffered glyph runs into positioned text lines and tests block geometry for column
 * detection. Glyph runs collect in a BlockBuffer. FlushBuffer turns them into one word in
 * ColumnBlocks, and EmitBlocks merges and orders those words into a TextLine on the ColumnState,
 * so one EmitBlocks call closes a whole line. The helper classes carry the values their predicate
 * or projection needs, and DelegateCache keeps one delegate per lookup so repeated LINQ calls
 * reuse it.
 */
using PdfParserLibrary.DocumentModel;
using System;
using System.Collections.Generic;
using System.Linq;

internal sealed partial class ColumnDetector2
{

    private static void MergeBlockInto(TextLine line, ref BlockListHolder holder, ref IndexHolder indexHolder, ref BlockHolder blockHolder)
    {
        // The replacement is written before the removal, so a removal at a lower position cannot
        // shift the slot being written. If line is not in Blocks, IndexOf returns -1 and the
        // indexer throws ArgumentOutOfRangeException.
        int index = holder.Blocks.IndexOf(line);
        // A new TextLine replaces the old one with the same Items and bounds grown to also enclose
        // the absorbed block.
        holder.Blocks[index] = new TextLine
        {
            Items = line.Items,
            Bounds = Rect.Union(line.Bounds, blockHolder.Block.Bounds)
        };
        holder.Blocks.RemoveAt(indexHolder.Index);
    }

    private void FlushBuffer(ref ColumnState state, ref BlockBuffer buffer)
    {
        // An empty buffer adds nothing, so calling this twice in a row does not create an empty
        // word.
        if (buffer.LineRuns.Count > 0)
        {
            // The runs are sorted before they are joined, so the word's glyph order does not
            // depend on the order they were buffered in.
            SortGlyphRun(buffer.LineRuns);
            buffer.ColumnBlocks.Add(BuildWordFromGlyphs(buffer.LineRuns));
            // Clearing after the add lets the next glyphs start a new word.
            buffer.LineRuns.Clear();
        }
    }

    private void EmitBlocks(ref ColumnState state, ref BlockBuffer buffer)
    {
        // Flushing first makes sure glyphs still in LineRuns become a word before the line is
        // built; otherwise the last word of the line would be left out.
        FlushBuffer(ref state, ref buffer);
        if (buffer.ColumnBlocks.Count > 0)
        {
            // Fragments are merged before they are ordered, so the order is applied to whole words
            // rather than to pieces.
            List<SearchHit> items = OrderFragments(MergeWordFragments(buffer.ColumnBlocks));
            // The line's bounds are the union of its fragments' rectangles, built through a
            // delegate that is created once and then reused from DelegateCache.
            state.Blocks.Add(new TextLine
            {
                Items = items,
                Bounds = UnionAll(items.Select(DelegateCache.FragmentRect ??= new Func<SearchHit, Rect>(DelegateCache.Instance.GetFragmentRect)))
            });
            // With no words, no line is added, so state.Blocks never gets an empty TextLine.
            buffer.ColumnBlocks.Clear();
        }
    }

    private static bool HasNearbyBlock(Rect firstRect, Rect secondRect, double padding, ref ExclusionContext context)
    {
        // The filter object holds the padding and both rectangles, so a single instance method can
        // serve as the Any predicate.
        var filter = new SpanProximityFilter();
        filter.Padding = padding;
        filter.FirstRect = firstRect;
        filter.SecondRect = secondRect;
        // Any stops at the first bound that IsBlockedHorizontally accepts, and it returns false
        // when context.Bounds is empty.
        return context.Bounds.Any(new Func<Rect, bool>(filter.IsBlockedHorizontally));
    }

    private bool IsItemVisible(SearchHit hit)
    {
        // The result comes from the hit's page entry in Context, looked up by PageIndex, and not
        // from the hit itself.
        return Context[hit.PageIndex].HasMarker;
    }

    private sealed class GroupFlattener
    {
        /// <summary>
        /// The group is set before ApplyColumns runs, and it is passed unchanged to AssignColumns.
        /// </summary>
        public TextBlockGroup group;

        internal PageContent ApplyColumns(PageContent page)
        {
            // Lines from every block on the page are flattened into one list, so AssignColumns
            // sees lines rather than blocks.
            return AssignColumns(group, page.Items
                .SelectMany(DelegateCache.LineSegmentBlocksB ??= new Func<TextBlock, IEnumerable<TextLine>>(DelegateCache.Instance.GetBlockLineItems))
                .ToList());
        }
    }

    private sealed class ColumnSpanMatcher
    {
        public TextLine block;

        internal bool CoversMostOfWidth((double, double) span)
        {
            // Overlap is the smaller right edge minus the larger left edge, and it must reach 70%
            // of the block's width. For a block at X=100 with width 50 and span (110, 200), the
            // overlap is 150-110=40 against 35, which gives true; span (120, 200) gives 30, which
            // gives false. A span that misses the block gives a negative overlap, which gives
            // false.
            return Math.Min(block.Bounds.Right, span.Item2) - Math.Max(block.Bounds.X, span.Item1) >= block.Bounds.Width * 0.7;
        }
    }

    [Serializable]
    private sealed partial class DelegateCache
    {
        /// <summary>
        /// The single instance whose methods the cached delegates point to.
        /// </summary>
        public static readonly DelegateCache Instance = new();

        /// <summary>
        /// Each field starts null and is filled with ??= on first use, as at FragmentRect in
        /// EmitBlocks, so later calls reuse the same delegate instead of allocating a new one.
        /// </summary>
        public static Func<char, bool> CharFilterOne;
        public static Func<(int, List<Glyph>), int> CountGlyphsByRow;
        public static Func<Glyph, Rect> GlyphBounds;
        public static Func<Glyph, double> GlyphMeasure;
        public static Func<TextLine, bool> BlockPredicate;
        public static Func<TextLine, TextLine> BlockIdentity;
        public static Func<Glyph, bool> GlyphPredicate;
        public static Func<double, double> DoubleTransformA;
        public static Func<SearchHit, Rect> ItemBounds;
        public static Func<TextLine, IEnumerable<SearchHit>> BlockItemsA;
        public static Func<SearchHit, double> ItemMeasureA;
        public static Func<SearchHit, int> ItemIntKeyA;
        public static Func<IGrouping<double, SearchHit>, int> GroupCountByKey;
        public static Func<IGrouping<double, SearchHit>, double> GroupKeyValue;
        public static Func<Placement, Rect> LineGroupBounds;
        public static Func<SearchHit, int> ItemIntKeyB;
        public static Func<SearchHit, int> ItemIntKeyC;
        public static Func<IGrouping<int, SearchHit>, int> IntGroupCount;
        public static Func<SearchHit, double> ItemMeasureB;
        public static Func<SearchHit, int> ItemIntKeyD;
        public static Func<IGrouping<double, SearchHit>, int> DoubleGroupCountB;
        public static Func<Chunk, bool> RowEntryPredicate;
        public static Func<TableCandidate, bool> CandidatePredicate;
        public static Func<Glyph, bool> GlyphPredicateB;
        public static Func<Glyph, double> GlyphMeasureB;
        public static Func<double, double> DoubleTransformB;
        public static Func<KeyValuePair<int, List<Glyph>>, (int, List<Glyph>)> RowEntryToTuple;
        public static Func<Glyph, char> GlyphChar;
        public static Func<Glyph, double> GlyphMeasureC;
        public static Func<Glyph, double> GlyphMeasureD;
        public static Func<GlyphGroup, List<Glyph>> RowGroupGlyphs;
        public static Func<Glyph, double> GlyphMeasureE;
        public static Func<SearchHit, Rect> FragmentRect;
        public static Func<char, bool> CharFilterTwo;
        public static Func<SearchHit, bool> ItemPredicate;
        public static Func<double, double> DoubleTransformC;
        public static Func<SearchHit, double> ItemMeasureF;
        public static Func<double, double> DoubleTransformD;
        public static Func<Glyph, Rect> GlyphBoundsB;
        public static Func<Glyph, int> GlyphIntKey;
        public static Func<IGrouping<int, Glyph>, int> GlyphGroupCount;
        public static Func<Glyph, double> GlyphMeasureF;
        public static Func<IGrouping<double, Glyph>, int> GlyphDoubleGroupCount;
        public static Func<Glyph, char> GlyphCharSelector;
        public static Func<TextLine, double> BlockMeasureA;
        public static Func<TextLine, double> BlockMeasureB;
        public static Func<SearchHit, double> ItemMeasureC;
        public static Func<SearchHit, double> ItemMeasureD;
        public static Func<TextLine, IEnumerable<SearchHit>> BlockItemsB;
        public static Func<SearchHit, int> ItemIntKeyE;
        public static Func<SearchHit, int> ItemIntKeyF;
        public static Func<IGrouping<int, SearchHit>, int> IntGroupCountB;
        public static Func<SearchHit, double> ItemMeasureE;
        public static Func<SearchHit, int> ItemIntKeyG;
        public static Func<IGrouping<double, SearchHit>, int> DoubleGroupCountC;
        public static Func<TextLine, Rect> BlockBoundsA;
        public static Func<SearchHit, double> ItemMeasureG;
        public static Func<ElementBase, double> RowItemMeasure;
        public static Func<int, int, (int, int)> PairIntCombiner;
        public static Func<(int, int), int> PairIntKeyA;
        public static Func<(int, int), int> PairIntKeyB;
        public static Func<ElementBase, int> RowItemIntKey;
        public static Func<ElementBase, double> RowItemMeasureA;
        public static Func<ElementBase, double> RowItemMeasureB;
        public static Func<ElementBase, int, (ElementBase, int)> RowItemWithIndex;
        public static Func<(ElementBase, int), ElementBase> RowItemFromIndexed;
        public static Func<(ElementBase, int), int> RowItemIndexOf;
        public static Func<ElementBase, int> RowItemIntKeyB;
        public static Func<ElementBase, double> RowItemMeasureC;
        public static Func<ElementBase, double> RowItemMeasureD;
        public static Func<SearchHit, int> ItemIntKeyH;
        public static Func<SearchHit, int> ItemIntKeyI;
        public static Func<TextLine, double> BlockMeasureC;
        public static Func<TextLine, Rect> BlockBoundsB;
        public static Func<TextLine, Rect> BlockBoundsC;
        public static Func<(double, double), bool> SpanPredicate;
        public static Func<TextBlockGroup, double> GroupMeasure;
        public static Func<ValuePair, bool> PairPredicateA;
        public static Func<ValuePair, bool> PairPredicateB;
        public static Func<PageContent, IEnumerable<TextBlock>> LineGroupSegments;
        public static Func<TextBlock, IEnumerable<TextLine>> LineSegmentBlocks;
        public static Func<TextLine, IEnumerable<SearchHit>> BlockItemsC;
        public static Func<SearchHit, bool> ItemPredicateB;
        public static Func<TextBlock, bool> ElementFilter;
        public static Func<PageContent, bool> LineGroupPredicate;
        public static Func<TextBlock, IEnumerable<TextLine>> LineSegmentBlocksB;
        public static Func<TextBlock, bool> LineSegmentPredicateB;
        public static Func<TextLine, Rect> BlockBoundsD;
        public static Func<TextLine, IEnumerable<SearchHit>> BlockItemsD;
        public static Func<SearchHit, double> ItemMeasureH;
        public static Func<SearchHit, Rect> ItemRectSelectorB;
    }
}
