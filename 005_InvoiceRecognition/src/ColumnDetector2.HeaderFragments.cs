/*
 * Merges one-item fragment blocks into the nearest block beside them on the same line, fills
 * capture elements with text from nearby paragraphs, and turns a set of blocks into scaled
 * elements. MergeHeaderFragments walks the block list from the end and hands the list, the
 * position and the current block by reference to MergeBlockInto after each merge.
 * AssignCaptureValues shares one used-paragraph set across two passes, so a paragraph feeds at
 * most one capture.
 */
using InvoiceRecognition.Services.Intelligence;
using PdfParserLibrary.DocumentModel;

internal sealed partial class ColumnDetector2
{
    /// <summary>
    /// Joins single-item blocks with one of the known fragment texts to the block beside them
    /// on the same line: appended to the block on the left, or else, for low fragments,
    /// prepended to the block on the right.
    /// </summary>
    private static void MergeHeaderFragments(
        List<TextLine> blocks)
    {
        var blockList = new BlockListHolder { Blocks = blocks };
        // Iteration runs from the last block down to index 0.
        var position = new IndexHolder { Index = blockList.Blocks.Count - 1 };
        var current = new BlockHolder();
        for (; position.Index >= 0; position.Index--)
        {
            current.Block = blockList.Blocks[position.Index];
            var block = current.Block;
            // Only blocks holding exactly one item can be fragments.
            if (block.Items.Count != 1) continue;

            var text = block.Items[0].Label;
            if (text != StringTable.Decode(-430504244) && text != StringTable.Decode(-430486021) &&
                text != StringTable.Decode(-430486526) && text != StringTable.Decode(-430486515)) continue;

            var bounds = block.Bounds;
            // The vertical center is used to test line alignment; for Y 10 and Height 2 it is 11.
            var centerY = bounds.Y + bounds.Height / 2;

            // Allowed horizontal gap to the block on the left.
            double
                maxGap = bounds.Height < 2.5
                    ? 4.0
                    : 1.5;

            // A gap limit of 4.0 applies to fragments lower than 2.5 and 1.5 to taller ones.
            TextLine leftBlock = null;
            double leftGap = double.MaxValue;
            foreach (var candidate in blockList.Blocks)
            {
                if (candidate == block) continue;

                var gap = block.Bounds.X - candidate.Bounds.Right;
                // A gap down to -1 tolerates slight overlap; with the fragment at X 50 and a
                // candidate ending at 48, the gap of 2 passes only for a low fragment.
                if (gap < -1.0 || gap > maxGap) continue;

                // The fragment's vertical center must lie within the candidate's height
                if (centerY < candidate.Bounds.Y - 1) continue;
                if (centerY > candidate.Bounds.Bottom + 1) continue;

                // The nearest left candidate wins, and on equal gaps the earlier block in the list
                // is kept.
                if (gap < leftGap)
                {
                    leftGap = gap;
                    leftBlock = candidate;
                }
            }

            if (leftBlock != null)
            {
                var last = leftBlock.Items[leftBlock.Items.Count - 1];
                // The left block's last item is replaced by one whose label is the two texts
                // joined with no separator and whose area is the union; page and score come from
                // the left item.
                leftBlock.Items[leftBlock.Items.Count - 1] = new SearchHit
                {
                    Label = last.Label + block.Items[0].Label,
                    Area = Rect.Union(last.Area, block.Bounds),
                    PageIndex = last.PageIndex,
                    Score = last.Score,
                };
                MergeBlockInto(leftBlock, ref blockList, ref position, ref current);
                // A left merge skips the right-side search for this fragment.
                continue;
            }

            var blockBounds = block.Bounds;
            // Only low fragments, under 2.5 high, may attach to a block on their right.
            if (blockBounds.Height >= 2.5) continue;

            TextLine rightBlock = null;
            double rightGap = double.MaxValue;

            foreach (var candidate in blockList.Blocks)
            {
                if (candidate == block) continue;
                var gap = candidate.Bounds.X - block.Bounds.Right;
                // The right side allows a wider gap, up to 8.
                if (gap < -1 || gap > 8) continue;
                if (centerY < candidate.Bounds.Y - 1) continue;
                if (centerY > candidate.Bounds.Bottom + 1) continue;
                if (gap < rightGap)
                {
                    rightGap = gap;
                    rightBlock = candidate;
                }
            }

            if (rightBlock == null) continue;

            var first = rightBlock.Items[0];
            // The fragment becomes the first item of the right block, keeping its own bounds but
            // taking page and score from that block's first item.
            rightBlock.Items.Insert(0, new SearchHit
            {
                Label = block.Items[0].Label,
                Area = block.Bounds,
                PageIndex = first.PageIndex,
                Score = first.Score,
            });
            MergeBlockInto(rightBlock, ref blockList, ref position, ref current);
        }
    }

    private void AssignCaptureValues(LayoutNode layout)
    {
        // Paragraphs already given to a capture are excluded from later searches.
        var used = new HashSet<Paragraph>();
        var captures = layout.GetElements().OfType<CaptureState>()
            .ToList();
        foreach (var capture in captures)
        {
            var below = FindValueParagraph(layout, capture, true, used);
            if (below is null) continue;
            capture.SetText(below.JoinedText());
            used.Add(below);
        }

        // The second pass looks above only for captures that found nothing below, so a value below
        // is preferred.
        foreach (var capture in captures)
        {
            if (capture.GetText() is not null) continue;

            var above = FindValueParagraph(layout, capture, false, used);
            if (above is null) continue;
            capture.SetText(above.JoinedText());
            used.Add(above);
        }
    }

    private Paragraph? FindValueParagraph(LayoutNode layout,
        CaptureState capture, bool searchBelow,
        HashSet<Paragraph> used)
    {
        Paragraph? best = null;
        var bestDistance = double.MaxValue;
        foreach (var element in layout.GetElements())
        {
            if (element is not ElementGroup and not EmptyNode
                ) continue;
            var paragraph = (Paragraph)element;
            // Paragraphs with more than five lines are not taken as values.
            if (used.Contains(paragraph) || paragraph.Lines.Count > 5) continue;

            var distance = searchBelow
                ? paragraph.Bounds2.Y - capture.Bounds2.Bottom
                : capture.Bounds2.Y - paragraph.Bounds2.Bottom;
            // Flagged captures accept a paragraph overlapping them vertically by up to 25, others
            // by up to 2.
            double minDistance = capture.IsFlagged() ? -25 : -2;
            if (distance < minDistance || distance > options.GetRatio20()) continue;
            // Overlap must reach half the narrower width; for widths 40 and 100 it must be at
            // least 20.
            if (capture.Bounds2.HorizontalOverlap(paragraph.Bounds2) <
                0.5 * Math.Min(capture.Bounds2.Width, paragraph.Bounds2.Width))
                continue;
            if (!textPattern.IsMatch(paragraph.JoinedText())) continue;
            // A strict comparison keeps the earlier paragraph when distances tie.
            if (distance >= bestDistance) continue;
            bestDistance = distance;
            best = paragraph;
        }

        return best;
    }

    private List<ElementBase> CreateElements(HashSet<TextLine> blocks,
        bool preserve)
    {
        var factory = new BlockFactory();
        factory.Preserve = preserve;
        // An empty set returns an empty list without calling BuildColumns.
        return blocks.Count == 0
            ? []
            : BuildColumns(blocks.ToList(), null).Select(factory.CreateScaled)
                .ToList();
    }
}
