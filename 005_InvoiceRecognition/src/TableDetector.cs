/*
 * Finds table grids on a page from drawn graphics and turns them into table cells. PlanSegments
 * drives the flow: ExtractSegments turns thin rules and boxed shapes into horizontal Baseline and
 * vertical Column segments, and MergeSegments clusters near-identical segments by position. The
 * merged segments are then grouped and handed to DetectTable one group at a time. The text lines
 * passed in are returned alongside the cells, filtered through a UsageTracker whose UsedLines set
 * is shared by every DetectTable call.
 */
using System;
using System.Collections.Generic;
using System.Linq;

internal sealed partial class TableDetector
{
    private readonly TuningSettings _settings;
    private readonly ColumnList _columns;

    public TableDetector(TuningSettings settings, ColumnList columns)
    {
        _settings = settings;
        _columns = columns;
    }

    /// <summary>
    /// Returns no cells and the original lines unchanged when the merged segments cannot form a
    /// grid. That happens with fewer than three baselines or columns, with no text lines, or with
    /// more segments in total than the configured count.
    /// </summary>
    public (List<TextBlockGroup> cells, List<TextLine> bBoxes) PlanSegments(
        IReadOnlyList<Chunk> chunks,
        List<TextLine> lines,
        double scale,
        double factor)
    {
        var tracker = new UsageTracker();
        var (baselines, columns) = ExtractSegments(chunks, lines, scale, factor);
        baselines = MergeSegments(baselines, DelegateCache.Instance.BaselineStart, DelegateCache.Instance.BaselineMid, DelegateCache.Instance.BaselineEnd, DelegateCache.Instance.CreateBaseline);
        columns = MergeSegments(columns, DelegateCache.Instance.ColumnStart, DelegateCache.Instance.ColumnMid, DelegateCache.Instance.ColumnEnd, DelegateCache.Instance.CreateColumn);
        if (baselines.Count < 3 || columns.Count < 3 || lines.Count == 0)
        {
            return (new List<TextBlockGroup>(), lines);
        }
        if (baselines.Count + columns.Count > _settings.GetCount21())
        {
            return (new List<TextBlockGroup>(), lines);
        }
        var cells = new List<TextBlockGroup>();
        // One set serves every group, so whatever one DetectTable call records in it is visible to
        // later groups and to the final IsUnseen filter.
        tracker.UsedLines = new HashSet<TextLine>();
        foreach (var group in GroupConnected(GroupLinked(baselines, columns)))
        {
            var horizontal = group.Item1;
            var vertical = group.Item2;
            var cell = DetectTable(horizontal, vertical, lines, tracker.UsedLines, scale * factor);
            if (cell is not null)
            {
                cells.Add(cell);
            }
        }
        return (cells, lines.Where(tracker.IsUnseen).ToList());
    }

    private (List<Baseline> horizontal, List<Column> vertical) ExtractSegments(
        IReadOnlyList<Chunk> chunks,
        List<TextLine> lines,
        double scale,
        double factor)
    {
        var horizontal = new List<Baseline>();
        var vertical = new List<Column>();
        var pageArea = scale * factor;

        foreach (var token in chunks)
        {
            // Text chunks and strokes wider than 5 units are never treated as rules.
            if (token.IsText() || token.GetLineWidth() > 5)
            {
                continue;
            }

            var bbox = token.GetBounds();
            if (bbox.GetWidth() * bbox.GetHeight() > pageArea * _settings.GetRatio66())
            {
                continue;
            }

            // The thin-horizontal test runs first, so a box that passes both tests becomes a
            // Baseline. The segment sits on the box's midline; for example, y = 100 and height = 2
            // give a Baseline at 101.
            var isThin = bbox.GetHeight() <= _settings.GetRatio61() && bbox.GetWidth() >= _settings.GetRatio65();
            var isThick = bbox.GetWidth() <= _settings.GetRatio61() && bbox.GetHeight() >= _settings.GetRatio65();

            if (isThin)
            {
                horizontal.Add(new Baseline(bbox.GetY() + bbox.GetHeight() / 2d, bbox.GetX(), bbox.GetRight()));
            }
            else if (isThick)
            {
                vertical.Add(new Column(bbox.GetX() + bbox.GetWidth() / 2d, bbox.GetY(), bbox.GetBottom()));
            }
            else if (token.IsFilled() || token.IsStroked())
            {
                // A filled or stroked shape large enough in both directions adds its four edges as
                // segments. It is skipped when it is a filled background behind text.
                if (bbox.GetWidth() >= _settings.GetRatio65()
                    && bbox.GetHeight() >= _settings.GetRatio65()
                    && !IsTextBackground(token, bbox, lines))
                {
                    horizontal.Add(new Baseline(bbox.GetY(), bbox.GetX(), bbox.GetRight()));
                    horizontal.Add(new Baseline(bbox.GetBottom(), bbox.GetX(), bbox.GetRight()));
                    vertical.Add(new Column(bbox.GetX(), bbox.GetY(), bbox.GetBottom()));
                    vertical.Add(new Column(bbox.GetRight(), bbox.GetY(), bbox.GetBottom()));
                }
            }
        }

        return (horizontal, vertical);
    }

    private static bool IsTextBackground(Chunk token, Quad bbox, List<TextLine> lines)
    {
        var filter = new BlockerFilter
        {
            Frame = bbox
        };
        // Stroked-only outlines never count as text backgrounds. Only filled shapes framing at
        // least one line do.
        return token.IsFilled() && lines.Any(filter.IsInsideFrame);
    }

    private List<TSeg> MergeSegments<TSeg>(
        List<TSeg> segments,
        Func<TSeg, double> keySelector,
        Func<TSeg, double> startSelector,
        Func<TSeg, double> endSelector,
        Func<double, double, double, TSeg> factory)
    {
        var state = new ClusterState<TSeg>
        {
            LeftSelector = keySelector,
            RightSelector = startSelector,
            TopSelector = endSelector,
            Factory = factory,
            Tolerance = _settings.GetRatio64(),
            Candidates = new List<TSeg>(),
            Items = new List<TSeg>()
        };
        double clusterStart = 0;
        // Sorting by key lets each cluster hold the items whose key lies within Tolerance of the
        // cluster's first key, not the previous one. With tolerance 2 and keys 10, 11.5 and 12.5,
        // the third item is 2.5 from 10, so it starts a new cluster.
        foreach (var item in segments.OrderBy(state.LeftSelector))
        {
            if (state.Items.Count > 0 && state.LeftSelector(item) - clusterStart > state.Tolerance)
            {
                MergeIntervals<TSeg>(ref state);
            }

            // The cluster start resets whenever Items is empty, as it is at the first item.
            if (state.Items.Count == 0)
            {
                clusterStart = state.LeftSelector(item);
            }

            state.Items.Add(item);
        }

        // Flushes the last cluster, which the loop never closes itself.
        MergeIntervals<TSeg>(ref state);
        return state.Candidates;
    }

    private static int CountRows(List<TextLine> lines, double gap)
    {
        var rows = 0;
        var prev = double.MinValue;
        foreach (var bottom in lines.Select(DelegateCache.Instance.LineBottom).OrderBy(v => v))
        {
            // Starting prev at double.MinValue makes the first bottom always open a row. Because
            // prev moves only when a row opens, each gap is measured from the row's first bottom.
            // With bottoms 10, 12 and 30 and gap 5, the result is 2 rows.
            if (bottom - prev > gap)
            {
                rows++;
                prev = bottom;
            }
        }
        return rows;
    }
}
