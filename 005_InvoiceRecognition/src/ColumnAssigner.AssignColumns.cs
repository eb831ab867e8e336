/*
 * Assigns heading levels to a page's heading blocks and measures the horizontal extent of a column
 * of text. AssignColumns gathers every Heading among the children of the page annotations and
 * ranks their sampled values from largest to smallest, merging values that fall within a
 * tolerance. It then groups the headings by rank and visibility flag and turns those groups into
 * levels 1 to 6. Finally it swaps in a rebuilt Heading wherever a block's level changes. Shared
 * grouping data lives on a ClusterState.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using PdfParserLibrary.DocumentModel;

internal sealed partial class ColumnAssigner {
    private void AssignColumns(PageTextData page) {
        ClusterState state = new ClusterState();
        state.Owner = this;
        List<Heading> blocks = page.Annotations
            .SelectMany(DelegateCache.Instance.GetChildBlocks)
            .OfType<Heading>()
            .ToList();
        if (blocks.Count == 0) {
            return;
        }
        state.RankByValue = new Dictionary<double, int>();
        // Starting at double.MaxValue lets the first, largest value open rank 0.
        double previous = double.MaxValue;
        int rank = -1;
        foreach (double value in blocks.Select(DelegateCache.Instance.GetSampleValue).Distinct().OrderByDescending(DelegateCache.Instance.GetSortValue)) {
            // With a tolerance of 0.1, the values 20, 19 and 17 become ranks 0, 0 and 1, since
            // only 17 drops below 20 × 0.9 = 18.
            if (value < previous * (1d - options.GetHeadingSizeTolerance())) {
                rank++;
                previous = value;
            }
            state.RankByValue[value] = rank;
        }
        state.CountByKey = blocks
            .GroupBy(state.GetSampleKey)
            .ToDictionary(DelegateCache.Instance.GetGroupKeyPair, DelegateCache.Instance.GetGroupSampleCount);
        List<(int, bool)> keys = state.CountByKey.Keys
            .OrderBy(DelegateCache.Instance.GetFirstKeyPart)
            .ThenBy(DelegateCache.Instance.GetSecondKeyPart)
            .ToList();
        HashSet<(int, bool)> significant = keys.Where(state.IsSignificantKey).ToHashSet();
        // When fewer than two groups pass IsSignificantKey, every group counts, so the levels
        // still separate.
        if (significant.Count < 2) {
            HashSet<(int, bool)> all = new HashSet<(int, bool)>();
            foreach ((int, bool) key in keys) {
                all.Add(key);
            }
            significant = all;
        }
        Dictionary<(int, bool), int> levels = new Dictionary<(int, bool), int>();
        int level = 0;
        foreach ((int, bool) key in keys) {
            // With keys A, B and C where only A and C are significant, the levels are 1, 2 and 2.
            // Every level is capped at 6.
            levels[key] = Math.Min(level + 1, 6);
            if (significant.Contains(key)) {
                level++;
            }
        }
        foreach (LayoutNode node in page.Annotations) {
            for (int i = 0; i < node.GetChildren().Count; i++) {
                Heading block = (object)node.GetChildren()[i] as Heading;
                if (block == null) {
                    continue;
                }
                int newLevel = levels[(state.RankByValue[block.FontSize], block.GetVisible())];
                if (newLevel == block.Level) {
                    continue;
                }
                List<ElementBase> children = node.GetChildren();
                int position = i;
                // The replacement copies every listed property of the old block and takes the same
                // index in the child list.
                Heading replacement = new Heading { Bounds2 = block.Bounds2 };
                replacement.SetOpacity(block.GetOpacity());
                replacement.SetStyle(block.GetStyle());
                replacement.SetLayer(block.GetLayer());
                replacement.Runs = block.Runs;
                replacement.Spans = block.Spans;
                replacement.FontSize = block.FontSize;
                replacement.Level = newLevel;
                replacement.SetVisible(block.GetVisible());
                children[position] = replacement;
            }
        }
    }

    internal static (double, double)? GetColumnExtent(TextBlockGroup group, int index) {
        BlockLookup lookup = new BlockLookup();
        lookup.index = index;
        List<Rect> bounds = group.Lines
            .Select(lookup.SelectBlock)
            .Where(DelegateCache.Instance.IsUnflaggedWord)
            .Select(DelegateCache.Instance.GetWordBounds)
            .ToList();
        // The extent runs from the leftmost left edge to the rightmost right edge of the selected
        // unflagged words, and is null when there are none.
        if (bounds.Count != 0) {
            return (bounds.Min(DelegateCache.Instance.GetRectLeft), bounds.Max(DelegateCache.Instance.GetRectRight));
        }
        return null;
    }
}
