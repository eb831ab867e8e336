/*
 * Defines equality, cloning and deconstruction for PageLayout, plus small state-holding helpers
 * for ColumnDetector2 whose methods serve as predicates, matchers and lookups over text lines,
 * blocks, placements and runs. Each helper reads only the public fields it holds, so those fields
 * must be assigned before any of its methods is called. The structs at the end only carry lists, a
 * block, bounds, an index or the owning detector.
 */
using System;
using System.Collections.Generic;
using PdfParserLibrary.DocumentModel;

internal sealed partial class ColumnDetector2
{
    internal sealed partial class PageLayout : IEquatable<PageLayout>
    {
        /// <summary>
        /// Equal only when runtime types match and all five members match; the two
        /// List&lt;TextLine&gt; members compare by reference, because List&lt;T&gt; does not
        /// override Equals.
        /// </summary>
        public bool Equals(PageLayout? other)
        {
            return ReferenceEquals(this, other)
                || (other is not null
                    && GetRuntimeType() == other.GetRuntimeType()
                    && EqualityComparer<LayoutNode>.Default.Equals(Style, other.Style)
                    && EqualityComparer<List<TextLine>>.Default.Equals(Blocks, other.Blocks)
                    && EqualityComparer<List<TextLine>>.Default.Equals(ExtraBlocks, other.ExtraBlocks)
                    && EqualityComparer<IReadOnlyList<Chunk>>.Default.Equals(Lines, other.Lines)
                    && EqualityComparer<IReadOnlyList<Placement>>.Default.Equals(Runs, other.Runs));
        }

        public PageLayout Clone()
        {
            return new PageLayout(this);
        }

        /// <summary>
        /// Out order is settings, lines, extra lines, runs, graphics, each filled from its getter.
        /// </summary>
        public void Deconstruct(
            out LayoutNode settings,
            out List<TextLine> lines,
            out List<TextLine> extraLines,
            out IReadOnlyList<Chunk> runs,
            out IReadOnlyList<Placement> graphics)
        {
            settings   = GetSettings();
            lines      = GetLines();
            extraLines = GetExtraLines();
            runs       = GetRuns();
            graphics   = GetGraphics();
        }
    }

    private sealed class RowOrderFilter
    {
        public ElementBase Reference;

        /// <summary>
        /// Ties on Y count as a match; Reference must be set first.
        /// </summary>
        internal bool IsAtOrAboveReference(ElementBase element)
        {
            return element.Bounds2.Y <= Reference.Bounds2.Y;
        }
    }

    private sealed class BlockStackMatcher
    {
        public TextLine Anchor;
        public double MaxGap;
        public double Tolerance;

        /// <summary>
        /// Groups with fewer than two pairs never match. Gap is measured from the anchor's bottom
        /// to the group's top, and an overlap of up to half the anchor's height is allowed: anchor
        /// bottom 100, height 10 and group Y 96 give gap -4, which passes the -5 limit. The anchor
        /// must also lie horizontally within the group, widened by Tolerance on each side.
        /// </summary>
        internal bool MatchesBelowAnchor(TextBlockGroup group)
        {
            if (group.Pairs.Count < 2)
                return false;

            double gap = group.Bounds2.Y - Anchor.Bounds.Bottom;
            return gap >= -Anchor.Bounds.Height * 0.5
                && gap <= MaxGap
                && Anchor.Bounds.X >= group.Bounds2.X - Tolerance
                && Anchor.Bounds.Right <= group.Bounds2.Right + Tolerance;
        }
    }

    private sealed class ColumnFinder
    {
        public (double Start, double End)[] ColumnRanges;

        /// <summary>
        /// Returns -1 when ColumnRanges is empty or every range has Start greater than End.
        /// </summary>
        internal int FindNearestColumn(TextLine line)
        {
            double center = line.Bounds.X + line.Bounds.Width / 2d;
            int nearest = -1;
            double bestDistance = double.MaxValue;

            for (int i = 0; i < ColumnRanges.Length; i++)
            {
                var (start, end) = ColumnRanges[i];
                if (start > end)
                    continue;

                // A center inside a range scores 0; otherwise the distance to the nearer edge.
                // Because the comparison is strict, ties keep the earlier index: ranges (0,100)
                // and (120,200) with center 110 both score 10, so index 0 wins.
                double distance = center >= start && center <= end
                    ? 0d
                    : Math.Min(Math.Abs(center - start), Math.Abs(center - end));
                if (distance < bestDistance)
                {
                    bestDistance = distance;
                    nearest = i;
                }
            }

            return nearest;
        }
    }

    private sealed class SpanProximityFilter
    {
        public double Padding;
        public Rect FirstRect;
        public Rect SecondRect;

        internal bool IsBlockedHorizontally(Rect rect)
        {
            // Grows the rect by 1.5 × Padding above and below; with Padding 4, Y drops by 6 and
            // height rises by 12.
            var expanded = new Rect(rect.X, rect.Y - Padding * 1.5, rect.Width, rect.Height + Padding * 3d);
            if (FirstRect.VerticalOverlap(expanded) <= 0d && SecondRect.VerticalOverlap(expanded) <= 0d)
                return false;

            // Both rects must sit on the same side of rect, with a 2-unit slack at the edge; rects
            // on opposite sides do not block.
            bool bothLeft  = FirstRect.Right <= rect.X + 2d && SecondRect.Right <= rect.X + 2d;
            bool bothRight = FirstRect.X >= rect.Right - 2d && SecondRect.X >= rect.Right - 2d;
            return bothLeft || bothRight;
        }
    }

    private sealed class BlockExclusionFilter
    {
        public HashSet<TextLine> ExcludedBlocks;
        public HashSet<TextLine> ConsumedBlocks;
        public ColumnDetector2 Layout;
        public BlockMerger Resolver;

        /// <summary>
        /// A line counts as included only if it is in neither set.
        /// </summary>
        internal bool IsIncluded(TextLine line)
        {
            return !ExcludedBlocks.Contains(line) && !ConsumedBlocks.Contains(line);
        }

        internal bool IsOffPage(Placement placement)
        {
            // Placements smaller than 30 in either dimension are never reported off page. Larger
            // ones are off page when their row is zero or negative, or when their row or column
            // exceeds the maximum grid size.
            if (placement.GetOrigin().GetWidth() >= 30d && placement.GetOrigin().GetHeight() >= 30d)
            {
                return placement.GetRow() <= 0
                    || placement.GetRow() > Layout.options.GetMaxGridSize()
                    || placement.GetColumn() > Layout.options.GetMaxGridSize();
            }
            return false;
        }

        internal ElementBase ResolveElement(Paragraph paragraph)
        {
            return Resolver.Merge(paragraph);
        }
    }

    private sealed class ColumnRunMatcher
    {
        public int ColumnIndex;
        public IInvoicePage Region;
        public ColumnDetector2 Layout;

        internal Quad CreateRun(TextRun run)
        {
            return RotateBox(run.GetBounds(), ColumnIndex, Region);
        }

        internal bool MatchesColumn(TextRun run)
        {
            // For column 0 the run's turned flag decides; otherwise a run matches when its
            // rotation differs from ColumnIndex.
            if (ColumnIndex != 0)
                return run.GetRotation() != ColumnIndex;
            return run.IsTurned();
        }

        internal int CompareRunOrder(TextRun run)
        {
            // Returns whatever the context's Register gives for the run's font name and
            // recoded-font flag.
            return Layout.Context.Register(run.GetFontName(), run.IsRecodedFont());
        }
    }

    private struct BlockListHolder
    {
        public List<TextLine> Blocks;
    }

    private struct BlockHolder
    {
        public TextLine Block;
    }

    private static class CharPredicates
    {
        /// <summary>
        /// These delegates stay null until assigned and must be set before they are invoked.
        /// </summary>
        public static Func<char, bool> IsLetterChar;
        public static Func<char, bool> IsDigitChar;
        public static Func<char, bool> IsSeparatorChar;
        public static Func<Rect, Rect, Rect> MergeRects;
    }

    private struct BlockBuffer
    {
        public List<Glyph> LineRuns;
        public List<SearchHit> ColumnBlocks;
    }

    private struct GroupedLines
    {
        public List<Glyph> LineRuns;
        public List<SearchHit> ColumnBlocks;
        public ColumnDetector2 Layout;
    }

    private struct ExclusionContext
    {
        public IReadOnlyList<Rect> Bounds;
    }

    private struct ColumnState
    {
        public ColumnDetector2 Layout;
        public List<TextLine> Blocks;
    }

    private struct IndexHolder
    {
        public int Index;
    }
}
