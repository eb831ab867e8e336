/*
 * Detects a table in a list of text regions by deriving column intervals from text chunk bounds,
 * turning them into edge positions and grouping lines into columns. DetectTable then runs a chain
 * of rejection checks and builds a result group only if all of them pass. The median group offset
 * is computed once and passed on as the threshold for the interval and column steps. A null result
 * either simply rejects the regions or, when retryWithSplit is set, tells the caller to try again
 * with splitting, optionally limited to the returned ranges.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using PdfParserLibrary.DocumentModel;

/// <summary>
/// 表格检测逻辑
/// </summary>
internal sealed partial class TableDetector2
{
    /// <summary>
    /// 检测表格（核心方法）
    /// 基于列边界构建结构化表格数据
    /// </summary>
    private TextBlockGroup DetectTable(
        List<Region> regions,
        out bool retryWithSplit,
        out List<(double, double)> splitRanges,
        int skipCount,
        List<Region> columnRegions)
    {
        // Holds the edge positions and the per-column overlap flags that IsBoundaryAt and
        // GetSpanAt read further down.
        var boundaries = new ColumnBoundaries();
        retryWithSplit = false;
        splitRanges = null;

        // 取中位数
        double medianValue = regions
            .Select(DelegateCache.Instance.GetGroupOffset)
            .OrderBy(value => value)
            .ElementAt(regions.Count / 2);

        List<Region> sampleRegions;
        if (columnRegions != null)
        {
            // 使用预选的列边界行
            sampleRegions = columnRegions;
        }
        else
        {
            // 使用所有行或跳过前N行
            sampleRegions = skipCount > 0
                ? regions.Skip(skipCount).ToList()
                : regions;
        }

        // 计算列区间
        List<(double, double)> intervals = FindColumnIntervals(sampleRegions, medianValue);
        // Both out values were reset above, so rejecting here asks for no retry.
        if (intervals == null) return null;

        // 计算列边界
        boundaries.Positions = BuildEdges(intervals, regions);

        List<PageContent> lines = BuildColumnGroups(regions, boundaries.Positions);

        int footerIndex;
        // Returns the row where table content starts and reports the footer row through
        // footerIndex, and both later checks depend on these values.
        int startIndex = ResolveColumnCount(
            lines,
            skipCount,
            medianValue,
            boundaries.Positions,
            out footerIndex);

        List<ValuePair> columns = SplitIntoSections(
            lines,
            startIndex,
            medianValue,
            boundaries.Positions);

        var (numericFlags, overlapFlags) = FindAlignedColumns(
            lines,
            columns,
            medianValue);
        boundaries.IsBoundary = overlapFlags;

        int numericCount = numericFlags.Count(flag => flag);
        bool hasColumns = HasDetectableColumns(lines, columns, boundaries.IsBoundary);

        // 检查是否有重叠标记
        if (boundaries.IsBoundary.Any(DelegateCache.Instance.PassFlag) &&
            IsDominatedByExcludedColumns(lines, columns, numericFlags, boundaries.IsBoundary, hasColumns))
        {
            // Overlap-flagged columns dominate, so the caller gets one span per flagged column
            // index to split on.
            retryWithSplit = true;
            splitRanges = Enumerable.Range(0, columns.Count)
                .Where(boundaries.IsBoundaryAt)
                .Select(boundaries.GetSpanAt)
                .ToList();
            return null;
        }

        if (!columns.Any(DelegateCache.Instance.IsNumberOrDate))
        {
            // The checks in this block apply only when no column holds numbers or dates. Mostly
            // crossed split positions reject the regions outright, with no retry.
            if (AreSplitsMostlyCrossed(regions, boundaries.Positions))
            {
                return null;
            }

            if (numericCount >= 2)
            {
                // Two or more numeric flags ask for a retry with splitRanges left null, meaning
                // there are no specific spans to split on.
                retryWithSplit = true;
                return null;
            }
            else if (numericCount == 1 &&
                     AreAllowedColumnsSparse(lines, columns, numericFlags))
            {
                return null;
            }
        }

        if (IsNumberedTwoColumnList(lines, columns, footerIndex))
        {
            return null;
        }

        if (!HasEnoughTypedColumns(lines, columns, startIndex, footerIndex))
        {
            return null;
        }

        // The bounds are the union of every region's bounds. Regions cannot be empty here, since
        // taking the median would already have thrown on an empty list.
        var result = new TextBlockGroup
        {
            Bounds2 = regions.Select(DelegateCache.Instance.GetGroupBounds)
                .Aggregate(Rect.Union),
            Lines = lines,
            Pairs = columns
        };
        result.SetLeadingSkip(startIndex);
        result.SetColumnCount(ScoreLeadingNumberColumn(lines, columns, startIndex));
        result.SetTrailingSkip(0);
        // The trailing skip is fixed at zero and the confidence at a constant 0.7 for every
        // accepted table.
        result.SetConfidence(0.7);

        return result;
    }

    /// <summary>
    /// 根据行中的文字区段生成列区间
    /// </summary>
    private List<(double, double)> FindColumnIntervals(List<Region> regions, double threshold)
    {
        var widthFilter = new WidthFilter();
        widthFilter.Tolerance = threshold;
        widthFilter.Extractor = this;

        // Chunks closer together than the median threshold times the configured ratio are merged
        // into one interval.
        double mergeDistance = widthFilter.Tolerance * options.GetRatio51();

        // 选择用于列边界估算的行
        var selectedRegions = IsMajorityTagged(regions)
            ? regions.Where(DelegateCache.Instance.IsNotNumericGroup).ToList()
            : regions;

        // 如果没有选中的行，使用所有行
        if (selectedRegions.Count == 0)
        {
            // Filtering out numeric groups can leave nothing, so every row is used instead.
            selectedRegions = regions;
        }

        var chunks = selectedRegions
            .SelectMany(DelegateCache.Instance.ListGroupChunks)
            .ToList();

        // Narrow chunks replace all chunks only when they are at least half of them and enough
        // rows were selected. For example, 5 narrow chunks out of 10 qualify, since 5 * 2 >= 10.
        var narrowChunks = chunks
            .Where(widthFilter.IsNarrow)
            .ToList();

        // 获取表的列区间
        var intervals = MergeOverlapping(
            (narrowChunks.Count * 2 >= chunks.Count && selectedRegions.Count >= options.GetCount20() ? narrowChunks : chunks)
                .Select(DelegateCache.Instance.GetChunkBounds),
            mergeDistance);

        intervals = ExpandIntervalsToWords(intervals, selectedRegions);

        // Too few intervals cannot form a table.
        if (intervals.Count < options.GetCount18())
        {
            return null;
        }

        // 防止列数过多
        if (intervals.Count > Math.Max(options.GetCount18(), regions.Count * options.GetCount19()))
        {
            // The upper limit grows with the row count but never drops below the minimum count.
            return null;
        }

        return intervals;
    }

    /// <summary>
    /// 根据列区间计算列边界位置
    /// </summary>
    private static List<double> BuildEdges(List<(double, double)> intervals, List<Region> regions)
    {
        // 计算出所有列边界，额外在两端加入行首与行尾的边界
        var edges = new List<double> { intervals[0].Item1 - 1 };
        // Each inner edge is the midpoint of the gap between neighbouring intervals. For example,
        // (10,40) and (60,90) give the edges 9, 50 and 91.
        for (int index = 1; index < intervals.Count; index++)
        {
            edges.Add((intervals[index - 1].Item2 + intervals[index].Item1) / 2);
        }
        // The outer edges are later widened to one unit left of the leftmost row chunk and one
        // unit right of the largest item midpoint.
        edges.Add(intervals[intervals.Count - 1].Item2 + 1);

        // 确定第一列和最后一列的开始和结束位置
        edges[0] = Math.Min(edges[0], regions.SelectMany(DelegateCache.Instance.ListRowChunks).Min(DelegateCache.Instance.GetChunkLeft) - 1);
        edges[edges.Count - 1] = Math.Max(edges[edges.Count - 1], regions.SelectMany(DelegateCache.Instance.ListGroupItems).Max(DelegateCache.Instance.GetChunkMidpoint) + 1);

        return edges;
    }

    internal static bool IsSingleLineBlock(Region region)
    {
        // Returns true only for exactly one child holding at most six items, none of which
        // contains a digit.
        if (region.GetChildren().Count == 1 && region.GetChildren()[0].Items.Count <= 6)
        {
            return !region.GetChildren()[0].Items.Any(DelegateCache.Instance.ChunkContainsDigit);
        }

        return false;
    }

    internal static bool IsMajorityTagged(IReadOnlyCollection<Region> regions)
    {
        // Requires a strict majority, so 3 tagged regions out of 6 give false.
        return regions.Count(DelegateCache.Instance.IsTaggedRegion) * 2 > regions.Count;
    }
}
