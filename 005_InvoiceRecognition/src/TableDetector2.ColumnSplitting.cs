/*
 * Splits recognised text lines into table-like blocks. The input is optionally cut into columns at
 * the given x positions, then each column is grouped into lines and then into runs separated by
 * vertical gaps. Consecutive runs are merged into one pending block while the number of distinct
 * horizontal spans holds up. A ClusterBuilder carries the state of one pass: finished blocks, used
 * lines and a CandidateTracker holding the pending run, which FlushPending turns into output.
 * Lines no block claims are returned as leftovers.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text.RegularExpressions;

internal sealed partial class TableDetector2
{
    // Matches a lone dash, minus or dot, or a one- or two-digit number followed by ')'.
    [GeneratedRegex(@"^[-–—−.]$|^\d{1,2}\)$")]
    private static partial Regex   BulletPattern();
    /// <summary>
    /// Matches a parenthesised one- or two-digit number with an optional lowercase letter, such as
    /// "(3a)".
    /// </summary>
    [GeneratedRegex(@"^\(\d{1,2}[a-z]?\)$")]
    private static partial Regex   ParenthesizedNumberPattern();
    /// <summary>
    /// Matches day.month.year dates with a two- or four-digit year, or ISO yyyy-mm-dd.
    /// </summary>
    [GeneratedRegex(@"^\d{1,2}\.\d{1,2}\.(\d{2}|\d{4})$|^\d{4}-\d{2}-\d{2}$")]
    private static partial Regex   DatePattern();
    /// <summary>
    /// Matches a single sign or currency character.
    /// </summary>
    [GeneratedRegex(@"^[+\-–−±$€£¥]$")]
    private static partial Regex   CurrencySignPattern();
    /// <summary>
    /// Matches four-digit years from 1800 to 2099.
    /// </summary>
    [GeneratedRegex(@"^(1[89]|20)\d{2}$")]
    private static partial Regex   YearPattern();
    public (List<TextBlockGroup> Blocks, List<TextLine> Leftovers) SplitIntoColumns(List<TextLine> textLines, List<double> splits)
    {
        // With no split positions the whole input is handled as one column.
        if (splits.Count == 0)
        {
            return SplitBlock(textLines);
        }

        var  lines = new List<TextBlockGroup>();
        var  leftovers = new List<TextLine>();

        // Columns are processed independently and their results concatenated in column order, so
        // no block spans two columns.
        foreach (var group in ColumnDetector.SplitIntoColumns(textLines, splits))
        {
            var (groupBlocks, groupLeftovers) = SplitBlock(group);
            lines.AddRange(groupBlocks);
            leftovers.AddRange(groupLeftovers);
        }
        return (lines, leftovers);
    }


    private (List<TextBlockGroup> Blocks, List<TextLine> Leftovers) SplitBlock(List<TextLine> textLines)
    {
        var  lines = TextLineGrouper.GroupLines(textLines, options);
        var  lineGroups = GroupByVerticalGap(lines);

        var  blockState = new ClusterBuilder();
        blockState.Owner = this;
        blockState.Blocks = new List<TextBlockGroup>();
        blockState.UsedLines = new HashSet<TextLine>();
        blockState.Pending = new CandidateTracker();

        foreach (var currentLines in lineGroups)
        {
            // Median scale: the sorted values are indexed at Count/2, so 8, 10, 12, 30 gives 12,
            // and one tall outlier does not inflate it.
            var  currentHeight = currentLines.Select(DelegateCache.Instance.GetGroupWidth).OrderBy(height => height).ElementAt(currentLines.Count / 2);
            // The floor of 1 keeps every derived threshold positive when heights are zero.
            var  currentMinHeight = Math.Max(currentHeight, 1.0);
            var  currentMinLength = currentMinHeight * options.GetRatio51();

            // Counts the horizontal spans left after merging fragment boxes that lie closer than
            // currentMinLength, a rough column count for this run.
            var  positionArea = MergeOverlapping(currentLines.SelectMany(DelegateCache.Instance.ListGroupFragments).Select(DelegateCache.Instance.GetChunkBox), currentMinLength).Count;

            // When most lines are tagged, numeric-set lines are left out of the column estimate.
            var  currentLines3 = IsMajorityTagged(currentLines) ? currentLines.Where(DelegateCache.Instance.IsNotNumericSet).ToList() : currentLines;

            // Falls back to positionArea if that filtering removed every line.
            var  currentDateArea = currentLines3.Count == 0 ? positionArea : MergeOverlapping(currentLines3.SelectMany(DelegateCache.Instance.ListTaggedFragments).Select(DelegateCache.Instance.GetChunkArea), currentMinLength).Count;

            List<Region>  prevAllLines;
            if ((prevAllLines = blockState.Pending.Candidates) is not null)
            {
                var  prevBucket = blockState.Pending.CurrentRun;
                // The gap is measured from the last deferred line if any are parked, otherwise
                // from the last candidate line.
                var  verticalGap = currentLines[0].GetBounds().Y - (prevBucket.Count > 0 ? prevBucket[^1] : prevAllLines[^1]).GetBounds().Bottom;

                if (verticalGap <= currentMinHeight * options.GetRatio52())
                {
                    var  prevPositions = IsMajorityTagged(prevAllLines);
                    var  currentNoPositions = currentLines.All(IsSingleLineBlock);

                    // A run of single-line blocks under a tagged candidate of at least three lines
                    // is parked in CurrentRun and joins the block only when a later run is
                    // accepted.
                    if (prevPositions & currentNoPositions && prevAllLines.Count >= 3)
                    {
                        prevBucket.AddRange(currentLines);
                        continue;
                    }

                    var  catCurrentLines = new CandidateFilter();
                    catCurrentLines.Inverted = (prevPositions && !currentNoPositions);

                    var  catIncreaseArea = MergeOverlapping(prevAllLines.Concat(prevBucket).Concat(currentLines)
                                                    .Where(catCurrentLines.Matches)
                                                    .SelectMany(DelegateCache.Instance.ListGroupSegments).Select(DelegateCache.Instance.GetChunkSpan), currentMinLength).Count;

                    // The merged run is accepted only if its span count does not fall below the
                    // best so far and reaches the minimum.
                    if (catIncreaseArea >= blockState.Pending.BestStart && catIncreaseArea >= options.GetCount18())
                    {
                        if (blockState.Pending.BestCount == 0 && currentDateArea > catIncreaseArea)
                            blockState.Pending.BestCount = prevAllLines.Count;
                        blockState.Pending.Offer(currentLines3, currentDateArea, options.GetCount02());

                        prevAllLines.AddRange(prevBucket);
                        prevBucket.Clear();
                        prevAllLines.AddRange(currentLines);
                        blockState.Pending.BestStart = catIncreaseArea;
                        continue;
                    }
                }
                // A large gap or a drop in span count closes the pending block; the current run
                // may then start a new one.
                blockState.FlushPending();
            }


            if (positionArea >= options.GetCount18())
            {
                blockState.Pending.Candidates = currentLines.ToList();
                blockState.Pending.BestStart = currentDateArea;
                blockState.Pending.Offer(currentLines3, currentDateArea, options.GetCount02());
            }
        }

        // Flushes the last pending block, which the loop never closes.
        blockState.FlushPending();

        // Leftovers keep input order and are drawn from the original lines, not the grouped ones.
        return (blockState.Blocks, textLines.Where(blockState.IsUnused).ToList());
    }


    private List<List<Region>> GroupByVerticalGap(List<Region> lines)
    {
        var  lineGroups = new List<List<Region>>();
        List<Region>  currentGroup = null;
        Region  prevLine = null;

        foreach (var line in lines)
        {
            // Lines are expected top to bottom; an overlapping line gives negative spacing and
            // stays in the group.
            var  verticalSpacing = prevLine != null ? line.GetBounds().Y - prevLine.GetBounds().Bottom : double.MaxValue;
            var  lineHeight = prevLine == null ? line.GetRank() : Math.Min(prevLine.GetRank(), line.GetRank());

            // With ranks 10 and 12 and a ratio of 1.5 the limit is 15, so a spacing of 18 starts a
            // new group.
            if (currentGroup == null || verticalSpacing > lineHeight * options.GetRatio50())
            {
                lineGroups.Add(currentGroup = new List<Region>());
            }

            currentGroup.Add(line);
            prevLine = line;
        }

        return lineGroups;
    }

}
