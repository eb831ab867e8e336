/*
 * Nested helpers of TableDetector2 that carry captured values into predicates and selectors used
 * during table detection. These include tests for which side of a threshold or split a line's
 * horizontal center falls on, index-based picks from a row's items, and a half-open range check.
 * ClusterBuilder holds the main logic: it recursively splits a list of regions into tables. It
 * adds each accepted TextBlockGroup to Blocks and records the covered lines in UsedLines, which
 * IsUnused later reads. FlushPending hands the pending candidates to SplitRecursive and then
 * resets the tracker.
 */
using System;
using System.Runtime.InteropServices;
using System.Collections.Generic;
using System.Linq;

internal sealed partial class TableDetector2
{
    private sealed class ColumnSplitPredicate {
        public bool IsLeftSide;
        public ColumnGrouper Grouper;
        public System.Func<TextLine, bool> Predicate;
        internal bool IsLeftOfColumn(TextLine line)
        {
            // `<` binds tighter than `==`, so the center-versus-Threshold result is compared with
            // IsLeftSide: the test is true when the line's center lies on the requested side.
            return line.Bounds.X + line.Bounds.Width / 2d < Grouper.Threshold == IsLeftSide;
        }
    }
    /// <summary>
    /// Returns the item at Index without bounds checking, so every row passed in must have more
    /// than Index items.
    /// </summary>
    private sealed class RowSelector {
        public int Index;
        internal TextBlock SelectRow(PageContent row)
        {
            return row.Items[Index];
        }
    }
    private sealed class CenterContext {
        public double Position;
        internal bool IsInRange((double, double) range)
        {
            // The range is half-open: for (10, 20), a Position of 10 is inside and 20 is not.
            return Position >= range.Item1 && Position < range.Item2;
        }
    }
    private sealed class ClusterBuilder {
        public TableDetector2 Owner;
        public System.Collections.Generic.List<TextBlockGroup> Blocks;
        public System.Collections.Generic.HashSet<TextLine> UsedLines;
        public TableDetector2.CandidateTracker Pending;
        public System.Func<System.Collections.Generic.List<Region>, bool> CanSplit;
        internal void SplitRecursive(System.Collections.Generic.List<Region> regions, int count, System.Collections.Generic.List<Region> bestRun)
        {
            // When the document splits into two halves, each half is processed on its own with a
            // zero count and no best run, and this call does nothing more.
            var (left, right) = Owner.splitDocumentInTables(regions);
            if (left != null && right != null) {
                SplitRecursive(left, 0, null);
                SplitRecursive(right, 0, null);
                return;
            }
            // If FindSplit yields a table, only the lines of the regions it reports as remaining
            // are marked as used.
            TextBlockGroup table = Owner.FindSplit(regions, out var rejected, out var remaining, count, bestRun);
            if (table != null) {
                Blocks.Add(table);
                foreach (var part in remaining) {
                    foreach (var line in part.GetChildren()) {
                        UsedLines.Add(line);
                    }
                }
                return;
            }
            // Further splitting needs at least twice the minimum row count; with a minimum of 3,
            // fewer than 6 remaining regions ends the search.
            if (rejected || remaining.Count < Owner.options.MinimumRowCount() * 2) {
                return;
            }
            // This is a reference comparison: narrowed is true whenever FindSplit returned a
            // different list object, even one with the same contents.
            bool narrowed = !(remaining == regions);
            regions = remaining;
            // The tolerance is the median group-left value, floored at 1, times GapFactor; for
            // lefts 5, 20 and 40, index 3/2 = 1 picks 20.
            double tolerance = Math.Max(regions.Select(DelegateCache.Instance.GetGroupLeft).OrderBy(x => x).ElementAt(regions.Count / 2), 1d) * Owner.options.GapFactor();
            var bands = new List<List<Region>>();
            List<Region>? current = null;
            int currentCount = 0;
            foreach (var region in regions) {
                if (current != null) {
                    int merged = TableDetector2.MergeOverlapping(current.SelectMany(DelegateCache.Instance.ListGroupParts).Concat(region.GetSortedDescendants()).Select(DelegateCache.Instance.GetItemOuterBounds), tolerance).Count;
                    // A region joins the current band only when the merged column count reaches
                    // MinimumBandCount and does not fall below the band's count so far. Otherwise
                    // it starts a new band.
                    if (merged >= Math.Max(Owner.options.MinimumBandCount(), currentCount)) {
                        current.Add(region);
                        currentCount = merged;
                        continue;
                    }
                }
                current = [region];
                bands.Add(current);
                // A new band's baseline count merges inner bounds, while the join test above
                // merges outer bounds.
                currentCount = TableDetector2.MergeOverlapping(region.GetSortedDescendants().Select(DelegateCache.Instance.GetItemInnerBounds), tolerance).Count;
            }
            // With a single band no split is possible. When the regions were narrowed, the table
            // is still kept if detection finds one with a numeric column.
            if (bands.Count == 1) {
                if (narrowed) {
                    TextBlockGroup? detected = Owner.DetectTable(regions, out _, out List<(double, double)> _, 0, null);
                    if (detected != null && TableDetector2.HasNumericColumn(detected)) {
                        Blocks.Add(detected);
                        foreach (var part in regions) {
                            foreach (var line in part.GetChildren()) {
                                UsedLines.Add(line);
                            }
                        }
                    }
                }
                return;
            }
            // CanSplit defaults to HasEnoughRows on first use and keeps that value for later
            // calls.
            foreach (var band in bands.Where(CanSplit ?? (CanSplit = HasEnoughRows)))
            {
                TextBlockGroup? group = Owner.FindSplit(band, out _, out var parts, 0, null);
                // `&` binds tighter than `&&`, so HasNumericColumn is called only when a group
                // exists and the regions were narrowed.
                if (group != null & narrowed && !TableDetector2.HasNumericColumn(group)) {
                    group = null;
                }
                if (group != null) {
                    Blocks.Add(group);
                    foreach (var part in parts) {
                        foreach (var line in part.GetChildren()) {
                            UsedLines.Add(line);
                        }
                    }
                }
            }
        }
        internal bool HasEnoughRows(System.Collections.Generic.List<Region> group)
        {
            return group.Count >= Owner.options.MinimumRowCount();
        }
        internal void FlushPending()
        {
            if (Pending.Candidates != null && Pending.Candidates.Count >= Owner.options.MinimumRowCount()) {
                // The best run is passed only when BestLength exceeds BestStart; Reset runs
                // whether or not a split was attempted.
                SplitRecursive(Pending.Candidates, Pending.BestCount, Pending.BestLength > Pending.BestStart ? Pending.BestRun : null);
            }
            Pending.Reset();
        }
        internal bool IsUnused(TextLine line)
        {
            return !UsedLines.Contains(line);
        }
    }
    private sealed class CellSelector {
        public int Index;
        internal TextBlock SelectCell(PageContent row)
        {
            return row.Items[Index];
        }
    }
    private sealed class SplitPositionTest {
        public double SplitX;
        internal bool IsLeftOfSplit(SearchHit hit)
        {
            // This test and IsRightOfSplit are complementary (`<` versus `>=`), so every hit falls
            // on exactly one side.
            return hit.Area.X + hit.Area.Width / 2d < SplitX;
        }
        internal bool IsRightOfSplit(SearchHit hit)
        {
            return hit.Area.X + hit.Area.Width / 2d >= SplitX;
        }
        internal bool CrossesSplit(TextLine line)
        {
            // A line crosses when it starts strictly left of SplitX and ends strictly right: X 50,
            // Right 70 crosses at 60 but not at 50.
            if (line.Bounds.X < SplitX) {
                return SplitX < line.Bounds.Right;
            }
            return false;
        }
    }
    private sealed class BandMetrics {
        public double Threshold;
    }
    private sealed class ChunkSelector {
        public int Index;
        internal TextBlock SelectChunk(PageContent row)
        {
            return row.Items[Index];
        }
    }
    private sealed class ColumnMembershipTest {
        public int Index;
        public TableDetector2.ColumnAssignment2 Assignment;
        internal bool IsInColumn(SearchHit hit)
        {
            // True when the assignment places the hit in the column numbered Index.
            return Assignment.FindColumn(hit) == Index;
        }
    }
    private sealed partial class ClusterState {
        public bool[] IsExcluded;
        public System.Collections.Generic.List<PageContent> Rows;
        public System.Collections.Generic.List<ValuePair> Candidates;
        public TableDetector2 Owner;
    }
}
