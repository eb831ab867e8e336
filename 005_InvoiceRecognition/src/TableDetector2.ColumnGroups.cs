/*
 * Turns text regions into a row-by-column grid and tests which candidate columns look like table
 * columns. BuildColumnGroups gives each region one cell for each gap between neighbouring column
 * positions. ResolveColumnCount then merges several leading header rows into one row, changing the
 * list in place. FindAlignedColumns and HasDetectableColumns judge the candidate columns across
 * the rows.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using PdfParserLibrary.DocumentModel;

sealed partial class TableDetector2
{
    static List<PageContent> BuildColumnGroups(
        List<Region> regions,
        List<double> positions)
    {
        var columns = new ColumnAssignment2 { Positions = positions };
        var rows = new List<PageContent>();
        bool majorityTagged = IsMajorityTagged(regions);
        foreach (var region in regions)
        {
            // When IsMajorityTagged holds, a single-line region whose parts fall in more than one
            // column is not split, and all of its hits go into the first cell.
            bool singleCell = majorityTagged && IsSingleLineBlock(region)
                && region.GetSortedDescendants().Select(columns.FindColumn).Distinct().Count() > 1;
            var cells = new List<TextBlock>();
            // There is one pass per gap, so 4 positions give 3 cells per row, and fewer than 2
            // positions give rows with no cells.
            for (var test = new ColumnMembershipTest { Assignment = columns, Index = 0 }; test.Index < columns.Positions.Count - 1; test.Index++)
            {
                List<SearchHit> hits = singleCell
                    ? test.Index == 0 ? region.GetSortedDescendants() : new List<SearchHit>()
                    : region.GetSortedDescendants().Where(test.IsInColumn).ToList();
                Rect bounds;
                if (hits.Count > 0)
                    bounds = hits.Select(DelegateCache.Instance.GetChunkRect).Aggregate(Rect.Union);
                else
                {
                    // An empty cell gets a zero-width rectangle at the column's left edge that
                    // spans the region's height, so every row keeps the same cell count.
                    double left = columns.Positions[test.Index];
                    var rect2 = region.GetBounds();
                    double top = rect2.Y;
                    double width = 0;
                    var rect3 = region.GetBounds();
                    bounds = new Rect(left, top, width, rect3.Height);
                }
                cells.Add(new TextBlock
                {
                    Bounds = bounds,
                    Runs = hits.Count > 0 ? new List<TextLine> { new TextLine { Items = hits, Bounds = bounds } } : new List<TextLine>()
                });
            }
            rows.Add(new PageContent
            {
                Bounds = region.GetBounds(),
                Items = cells
            });
        }
        return rows;
    }

    int ResolveColumnCount(
        List<PageContent> rows,
        int requestedCount, double tolerance, List<double> positions, out int leadingCount)
    {
        leadingCount = CountLeadingLines(rows);
        // If no leading lines were found and none were requested, a text header in the first row
        // of a table with at least three rows counts as one header line.
        if (leadingCount == 0 && requestedCount == 0 && rows.Count >= 3
            && HasTextHeader(rows, SplitIntoSections(rows, 1, tolerance, positions)))
            leadingCount = 1;
        // The cap keeps at least one body row. For example, 3 leading lines, 0 requested and 3
        // rows give 2.
        int headerCount = Math.Min(Math.Max(leadingCount, requestedCount), rows.Count - 1);
        if (headerCount > 1)
        {
            // The combined row is inserted first, then indices 1 to headerCount drop the
            // originals. The caller's list changes, and one header row is reported.
            rows.Insert(0, CombineColumns(rows.Take(headerCount).ToList()));
            rows.RemoveRange(1, headerCount);
            headerCount = 1;
        }
        return headerCount;
    }

    (bool[], bool[]) FindAlignedColumns(
        List<PageContent> rows,
        List<ValuePair> candidates, double tolerance)
    {
        var context = new ClusterContext { owner = this, threshold = tolerance };
        var aligned = new bool[candidates.Count];
        var marked = new bool[candidates.Count];
        for (var selector = new ColumnCellSelector { Context = context, ColumnIndex = 0 }; selector.ColumnIndex < candidates.Count; selector.ColumnIndex++)
        {
            var edgeTest = new EdgeAlignmentTest { Scale = selector };
            var cells = rows
                .Select(selector.GetCell).Where(context.PassesSumThreshold).ToList();
            // A column with fewer than five qualifying cells is skipped and stays false in both
            // arrays.
            if (cells.Count < 5) continue;
            var widths = cells.Select(DelegateCache.Instance.GetWordRight).OrderBy(w => w).ToList();
            // The edge is the 80th-percentile value. With 10 cells it is sorted index 8, and with
            // 5 cells it is index 4, the last one.
            edgeTest.Edge = widths[Math.Min(widths.Count - 1, (int)(widths.Count * 0.8))];
            // Both ratio thresholds from options must hold before the column is flagged in both
            // arrays.
            if (cells.Count(edgeTest.IsNearEdge) * 10 >= cells.Count * options.GetRatio56() * 10.0
                && cells.Count(DelegateCache.Instance.StartsLowercase) >= cells.Count * options.GetRatio58())
            {
                aligned[selector.ColumnIndex] = true;
                marked[selector.ColumnIndex] = true;
            }
        }
        return (aligned, marked);
    }

    bool HasDetectableColumns(
        List<PageContent> rows, List<ValuePair> candidates, bool[] excluded)
    {
        var state = new ClusterState
        {
            IsExcluded = excluded,
            Rows = rows,
            Candidates = candidates,
            Owner = this
        };
        // Returns true at the first candidate index that IsTableColumn accepts, and the excluded
        // flags travel through the state object.
        return Enumerable.Range(0, state.Candidates.Count).Any(state.IsTableColumn);
    }
}
