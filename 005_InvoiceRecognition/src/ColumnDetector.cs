/*
 * Finds column boundaries in a block of text lines and sorts the lines into the columns between
 * them. FindColumnSplits sweeps the lines' left and right edges to find x-ranges that few lines
 * cover. It proposes the midpoint of each wide enough range as a split. It keeps a split only when
 * IsValidSplit finds balanced text, enough spread and wide row bands on both sides.
 * SplitIntoColumns takes a split list like the one returned and groups lines by where their
 * centers fall.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using PdfParserLibrary.DocumentModel;

/// <summary>
/// Detects table columns as vertical gaps in the horizontal coverage of text lines,
/// then groups the lines into the columns between those gaps.
/// </summary>
internal static class ColumnDetector
{
    /// <summary>
    /// Returns the x-coordinates of the detected column splits, in ascending order.
    /// </summary>
    public static List<double> FindColumnSplits(List<TextLine> lines, TuningSettings settings)
    {
        // With fewer lines than GetCount03 there is too little to judge gaps, so an empty list is
        // returned rather than null.
        if (lines.Count < settings.GetCount03())
        {
            return new List<double>();
        }

        var items = lines
            .SelectMany(line => line.Items)
            .ToList();

        if (items.Count == 0)
        {
            return new List<double>();
        }

        // The median item measure scales the tolerances.
        double typicalSize = Math.Max(items.Select(item => item.Score).OrderBy(value => value).ElementAt(items.Count / 2), 1.0);
        // A coverage dip must be at least this wide, measured from where depth fell to the
        // threshold to where it rose again, before it can yield a split.
        double minGapWidth = typicalSize * settings.GetRatio10();

        double left = lines.Min(line => line.Bounds.X);
        double right = lines.Max(line => line.Bounds.Right);
        var splits = new List<double>();

        // Each line opens coverage at its left edge and closes it at its right edge.
        var events = lines
            .SelectMany(line => new[]
            {
                (Position: line.Bounds.X, Delta: 1),
                (Position: line.Bounds.Right, Delta: -1)
            })
            .OrderBy(edge => edge.Position)
            .ToList();

        int depth = 0;
        double gapStart = left;
        // Depth is how many lines cover the current x. The threshold is truncated toward zero, so
        // with 10 lines and a ratio of 0.15 it is 1, and x-ranges covered by at most one line
        // count as gaps.
        int threshold = (int)(lines.Count * settings.GetRatio11());

        // Events are sorted only by position and OrderBy is stable, so at equal x a close and an
        // open keep the lines' input order, which decides whether a zero-width dip is seen.
        foreach (var (position, delta) in events)
        {
            int previousDepth = depth;
            depth += delta;
            // A falling crossing starts a gap and the next rising crossing ends it. gapStart
            // begins at left, which the gapStart > left test rejects, so the margin before the
            // first line never splits. Example: lines spanning 0–100 and 150–300 with threshold 0
            // give a gap from 100 to 150 and, if wide enough, a split at 125.
            if (previousDepth > threshold && depth <= threshold)
            {
                gapStart = position;
            }
            else if (previousDepth <= threshold && depth > threshold &&
                     position - gapStart >= minGapWidth &&
                     gapStart > left &&
                     position < right)
            {
                double splitX = (gapStart + position) / 2.0;
                if (IsValidSplit(lines, splitX, typicalSize, settings))
                {
                    splits.Add(splitX);
                }
            }
        }

        return splits;
    }

    /// <summary>
    /// Accepts a split only when enough text lies on both sides of it and both sides
    /// look like real columns, so stray gaps in free text are not treated as table columns.
    /// </summary>
    private static bool IsValidSplit(List<TextLine> lines, double splitX,
        double rowHeight, TuningSettings settings)
    {
        var leftLines = new List<TextLine>();
        var rightLines = new List<TextLine>();

        foreach (var line in lines)
        {
            var bounds = line.Bounds;
            // Lines reaching more than rowHeight past the split on both sides join neither side. A
            // line overhanging by less is assigned by its center.
            if (bounds.X < splitX - rowHeight &&
                bounds.Right > splitX + rowHeight)
            {
                continue;
            }

            var target = bounds.X + bounds.Width / 2.0 < splitX
                ? leftLines
                : rightLines;
            target.Add(line);
        }

        long leftChars = leftLines.Sum(line =>
            (long)line.Items.Sum(item => item.Label.Length));
        long rightChars = rightLines.Sum(line =>
            (long)line.Items.Sum(item => item.Label.Length));
        long totalChars = leftChars + rightChars;
        // Each side must hold at least the GetRatio12 share of all label characters on the
        // assigned lines, and no text at all rejects the split.
        if (totalChars == 0
            || leftChars < totalChars * settings.GetRatio12()
            || rightChars < totalChars * settings.GetRatio12())
        {
            return false;
        }

        double bandTolerance = rowHeight * 0.6;
        // CountAlignedWith counts lines with no line on the other side whose bottom is within
        // bandTolerance. The split is rejected when these lines fall below the GetRatio13 share of
        // all assigned lines.
        if (CountAlignedWith(leftLines, rightLines) +
            CountAlignedWith(rightLines, leftLines) < (leftLines.Count + rightLines.Count) * settings.GetRatio13())
        {
            return false;
        }

        double top = Math.Min(leftLines.Min(line => line.Bounds.Y), rightLines.Min(line => line.Bounds.Y));
        // Floored at 1.0 so a flat block still gives a positive reference height.
        double combinedHeight = Math.Max(
            Math.Max(leftLines.Max(line => line.Bounds.Bottom), rightLines.Max(line => line.Bounds.Bottom)) -
            top, 1.0);

        if (GetVerticalExtent(leftLines) < combinedHeight * settings.GetRatio14() ||
            GetVerticalExtent(rightLines) < combinedHeight * settings.GetRatio14())
        {
            return false;
        }

        // Width spans all lines, including those skipped as straddling, so each side is compared
        // with the whole block.
        double totalWidth = Math.Max(
            lines.Max(line => line.Bounds.Right) - lines.Min(line => line.Bounds.X),
            1.0);
        if (GetHorizontalExtent(leftLines) < totalWidth * settings.GetRatio15() ||
            GetHorizontalExtent(rightLines) < totalWidth * settings.GetRatio15() ||
            MedianBandWidthRatio(leftLines) < settings.GetRatio16() ||
            MedianBandWidthRatio(rightLines) < settings.GetRatio16())
        {
            return false;
        }

        return CountWideBands(leftLines) >= settings.GetCount04() &&
               CountWideBands(rightLines) >= settings.GetCount04();

        int CountAlignedWith(List<TextLine> column, List<TextLine> others)
        {
            return column.Count(line =>
                !others.Any(other => Math.Abs(other.Bounds.Bottom - line.Bounds.Bottom) <= bandTolerance));
        }

        double MedianBandWidthRatio(List<TextLine> column)
        {
            // Each band's width is divided by the column's horizontal extent. Index Count/2 takes
            // the upper median for an even count, for example the third of four.
            var ratios = BuildBands(column)
                .Select(band => (band.Right - band.Left) / Math.Max(GetHorizontalExtent(column), 1.0))
                .OrderBy(ratio => ratio)
                .ToList();
            return ratios.Count != 0 ? ratios[ratios.Count / 2] : 0.0;
        }

        int CountWideBands(List<TextLine> column)
        {
            // This is the column's full horizontal extent, floored at 1.0. A band counts when it
            // holds at least 5 items and spans at least 60% of it.
            double averageWidth = Math.Max(GetHorizontalExtent(column), 1.0);
            return BuildBands(column)
                .Count(band => band.Count >= 5 && (band.Right - band.Left) / averageWidth >= 0.6);
        }

        List<(double Bottom, double Left, double Right, int Count)> BuildBands(List<TextLine> column)
        {
            var bands = new List<(double Bottom, double Left, double Right, int Count)>();
            // A line joins the last band when within bandTolerance of that band's Bottom, which
            // stays the first member's bottom, so a chain of near lines cannot drift a band
            // downward. Count adds item counts, not lines.
            foreach (var line in column.OrderBy(line => line.Bounds.Bottom))
            {
                if (bands.Count > 0 && Math.Abs(bands[^1].Bottom - line.Bounds.Bottom) <= bandTolerance)
                {
                    var last = bands[^1];
                    bands[^1] = (last.Bottom,
                        Math.Min(last.Left, line.Bounds.X),
                        Math.Max(last.Right, line.Bounds.Right),
                        last.Count + line.Items.Count);
                    continue;
                }

                bands.Add((line.Bounds.Bottom, line.Bounds.X, line.Bounds.Right, line.Items.Count));
            }

            return bands;
        }
    }

    /// <summary>
    /// Assigns each line to the column its center falls in; lines crossing a split
    /// are collected in an extra trailing group. Empty groups are dropped.
    /// </summary>
    public static List<List<TextLine>> SplitIntoColumns(List<TextLine> lines, List<double> splits)
    {
        var columns = new List<List<TextLine>>();
        // One group per interval, so n splits give n+1 groups.
        for (int i = 0; i <= splits.Count; i++)
        {
            columns.Add(new List<TextLine>());
        }

        var straddling = new List<TextLine>();
        foreach (var line in lines)
        {
            double centerX = line.Bounds.X + line.Bounds.Width / 2.0;
            // Counts splits left of the center. With splits at 100 and 200, a center at 150 lands
            // in group 1.
            int index = splits.Count(split => centerX > split);
            // Any line strictly crossing any split goes to straddling, however slightly. For
            // example, a line from 90 to 130 crosses a split at 100.
            var target = splits.Any(split => line.Bounds.X < split && line.Bounds.Right > split)
                ? straddling
                : columns[index];
            target.Add(line);
        }

        if (straddling.Count > 0)
        {
            columns.Add(straddling);
        }

        // Once empty groups are dropped, a group's position no longer maps to a fixed split
        // interval.
        return columns.Where(column => column.Count > 0).ToList();
    }

    internal static double GetVerticalExtent(List<TextLine> column)
    {
        // Height from the topmost Y to the lowest Bottom. An empty list makes Enumerable.Max
        // throw.
        return column.Max(line => line.Bounds.Bottom) - column.Min(line => line.Bounds.Y);
    }

    internal static double GetHorizontalExtent(List<TextLine> column)
    {
        // Width from the leftmost X to the rightmost Right. An empty list makes Enumerable.Max
        // throw.
        return column.Max(line => line.Bounds.Right) - column.Min(line => line.Bounds.X);
    }
}
