/*
 * Decides whether a one-line paragraph looks like a table header, and places loose text lines into
 * table groups as blocks that are inserted back into those groups. Column positions come from
 * per-column left/right extents taken from each group's lines. Groups can also be sorted top to
 * bottom and merged in adjacent pairs. ArrangeBlocks changes the two line sets it receives: it
 * removes lines from them as it assigns them to groups or inserts them.
 */
using PdfParserLibrary.DocumentModel;
using System;
using System.Collections.Generic;
using System.Linq;

internal sealed partial class ColumnDetector2
{
    /// <summary>
    /// Tests run in order, and the first failed test returns false. In the final letter test,
    /// letters and digits are counted only in visible items, while the total counts every item's
    /// label. For example, labels "Qty" and "12.5" give 3 + 3 = 6 letters and digits out of 7
    /// characters; 12 &gt; 7, so the row passes.
    /// </summary>
    private bool IsParagraphLine(Paragraph paragraph, double pageWidth)
    {
        if (paragraph.Lines.Count != 1)
        {
            // It must contain only one row since header contains only one row.
            // In other case there is no possibility to recognize header row.
            return false;
        }

        var headerRow = paragraph.Lines[0].Items;
        var cellCount = headerRow.Count;

        // Header row must contain at least one cell.
        // Also, in the case that we have more than 12 header cells, this is probably not our table.
        if (cellCount is < 1 or > 12)
        {
            return false;
        }

        // The table must be at least 90% of the page width.
        if (pageWidth > 0 && paragraph.Width < pageWidth * 0.9)
        {
            return false;
        }

        // First row must contain at least two characters and at least one letter.
        string firstText = paragraph.Lines[0].JoinedText().Trim();
        if (firstText.Length < 2 || !firstText.Any(char.IsLetter))
        {
            return false;
        }

        // Rejects rows that correspond to bullet lists rather than tabular data.
        if (firstText[0] is '*' or '-' or '–' or '•' or '‣' or '▪')
        {
            return false;
        }
        // Closing quotes and brackets are stripped first, so text ending in a period followed by a
        // quote still counts as ending in punctuation.
        var trimmed = firstText.TrimEnd('\u201c', '\u201d', '"', '\'', '\u2019', '\u2018', ')', ']', '»', '«');
        // A header label does not end like a sentence, so a trailing comma, period, colon,
        // question mark or ellipsis rejects the row.
        if (trimmed.Length == 0 || @",.;:!?».…".Contains(trimmed[trimmed.Length - 1]))
        {
            return false;
        }

        // Non-letter characters must not dominate the header row.
        // It must contain at least 50% of letters
        int letterCount = headerRow.Where(IsItemVisible).Sum(c => c.Label.Count(char.IsLetterOrDigit));
        int totalCharCount = headerRow.Sum(c => c.Label?.Length ?? 0);
        return letterCount * 2 > totalCharCount;

    }


    /// <summary>
    /// Works in three passes. Lines from either set that overlap a group's area join the first such
    /// group in list order. Remaining visited lines may then join a group just above them. Finally,
    /// each group's lines are split into vertical blocks, and the qualifying blocks are inserted.
    /// </summary>
    private static void ArrangeBlocks(List<TextBlockGroup> groups, HashSet<TextLine> visited, HashSet<TextLine> otherLines)
    {
        if (groups.Count == 0)
        {
            return;
        }

        Dictionary<TextBlockGroup, List<TextLine>> linesByGroup = new();

        // Lines that lie within the area of a group belong to that group.
        foreach (HashSet<TextLine> lineSet in new[] { visited, otherLines })
        {
            // The set is copied with ToList so lines can be removed from it while looping.
            foreach (TextLine line in lineSet.ToList())
            {
                TextBlockGroup? owner = groups.FirstOrDefault(g =>
                {
                    Rect groupBounds = UnionAll(g.Lines.Select(l => l.Bounds));
                    return groupBounds.VerticalOverlap(line.Bounds) > 0
                        && line.Bounds.X < groupBounds.Right
                        && line.Bounds.Right > groupBounds.X;
                });
                if (owner is not null)
                {
                    if (!linesByGroup.TryGetValue(owner, out var groupLines))
                    {
                        linesByGroup[owner] = groupLines = new List<TextLine>();
                    }
                    groupLines.Add(line);
                    lineSet.Remove(line);
                }
            }
        }

        // Remaining lines may sit just below a group.
        foreach (TextLine line in visited.ToList())
        {
            // Limits grow with line height. A 10-unit line may start up to 40 below the group and
            // stick out 20 on either side; a 5-unit line gets the floor values 30 and 12.
            double maxGap = Math.Max(line.Bounds.Height * 4, 30);
            double tolerance = Math.Max(line.Bounds.Height * 2, 12);
            TextBlockGroup? groupAbove = groups.FirstOrDefault(g =>
            {
                Rect groupBounds = UnionAll(g.Lines.Select(l => l.Bounds));
                double gap = line.Bounds.Y - groupBounds.Bottom;
                return gap >= 0 && gap <= maxGap
                    && line.Bounds.X >= groupBounds.X - tolerance
                    && line.Bounds.Right <= groupBounds.Right + tolerance;
            });
            // Unlike the first pass, these lines stay in visited here, so only the last loop
            // decides whether they are removed.
            if (groupAbove is not null)
            {
                if (!linesByGroup.TryGetValue(groupAbove, out var groupLines))
                {
                    linesByGroup[groupAbove] = groupLines = new List<TextLine>();
                }
                groupLines.Add(line);
            }
        }

        foreach ((TextBlockGroup group, List<TextLine> groupLines) in linesByGroup)
        {
            // Lines that overlap vertically form one block.
            List<List<TextLine>> blocks = new();
            // Sorted by Y, a line joins the last block when it overlaps that block's first line by
            // at least half its own height.
            foreach (TextLine line in groupLines.OrderBy(l => l.Bounds.Y))
            {
                List<TextLine>? lastBlock = blocks.LastOrDefault();
                if (lastBlock is not null && line.Bounds.VerticalOverlap(lastBlock[0].Bounds) >= line.Bounds.Height * 0.5)
                {
                    lastBlock.Add(line);
                    continue;
                }
                blocks.Add(new List<TextLine> { line });
            }

            for (int i = 1; i < blocks.Count; i++)
            {
                Rect previousBounds = UnionAll(blocks[i - 1].Select(l => l.Bounds));
                Rect currentBounds = UnionAll(blocks[i].Select(l => l.Bounds));
                // Two neighbouring blocks made only of visited lines are merged when the gap
                // between them is at most the lower block's height and together they touch fewer
                // than two columns.
                if (blocks[i].All(l => visited.Contains(l))
                    && blocks[i - 1].All(l => visited.Contains(l))
                    && currentBounds.Y - previousBounds.Bottom <= currentBounds.Height
                    && CountDistinctColumns(group, blocks[i]) < 2)
                {
                    blocks[i - 1].AddRange(blocks[i]);
                    // The i-- makes the loop compare the merged block with the next one.
                    blocks.RemoveAt(i--);
                }
            }

            foreach (List<TextLine> block in blocks)
            {
                // Because && binds tighter than ||, a block is inserted if any of its lines came
                // from otherLines, or if it spans at least two columns and every line fits inside
                // a column. Its lines leave visited first.
                if (!block.All(l => visited.Contains(l)) || CountDistinctColumns(group, block) >= 2 && IsFullyContained(group, block))
                {
                    foreach (TextLine line in block)
                    {
                        visited.Remove(line);
                    }
                    InsertBlock(group, block);
                }
            }
        }
    }

    /// <summary>
    /// Maps each line's horizontal centre to the nearest column extent, with distance 0 when the
    /// centre is inside it, and counts the distinct indices. With extents (0,50) and (60,100),
    /// centres 25 and 80 give 2. When the group has no columns, each line maps to -1, giving 1.
    /// </summary>
    private static int CountDistinctColumns(TextBlockGroup group, List<TextLine> lines)
    {
        (double Left, double Right)[] columnRanges = GetColumnExtents(group);
        return lines.Select(line =>
        {
            double center = (line.Bounds.X + line.Bounds.Right) / 2;
            int nearest = -1;
            double nearestDistance = double.MaxValue;
            for (int i = 0; i < columnRanges.Length; i++)
            {
                double distance = center < columnRanges[i].Left ? columnRanges[i].Left - center
                    : center > columnRanges[i].Right ? center - columnRanges[i].Right
                    : 0;
                if (distance < nearestDistance)
                {
                    nearest = i;
                    nearestDistance = distance;
                }
            }
            return nearest;
        }).Distinct().Count();
    }

    private static bool IsFullyContained(TextBlockGroup group, List<TextLine> lines)
    {
        // A column that no line has an item for keeps (MaxValue, MinValue), so Left > Right and it
        // is dropped here.
        List<(double Left, double Right)> columns = GetColumnExtents(group).Where(c => c.Left <= c.Right).ToList();
        return lines.All(line => columns.Any(c => line.Bounds.X >= c.Left && line.Bounds.Right <= c.Right));
    }

    /// <summary>
    /// The column count comes from group.Pairs.Count. Column i spans from the smallest X to the
    /// largest Right of item i across every line that has that many items.
    /// </summary>
    private static (double Left, double Right)[] GetColumnExtents(TextBlockGroup group)
    {
        int columnCount = group.Pairs.Count;
        (double Left, double Right)[] extents = new (double, double)[columnCount];
        for (int column = 0; column < columnCount; column++)
        {
            double left = double.MaxValue;
            double right = double.MinValue;
            foreach (PageContent line in group.Lines)
            {
                if (column < line.Items.Count)
                {
                    left = Math.Min(left, line.Items[column].Bounds.X);
                    right = Math.Max(right, line.Items[column].Bounds.Right);
                }
            }
            extents[column] = (left, right);
        }
        return extents;
    }

    /// <summary>
    /// With fewer than two groups, the input list itself is returned.
    /// </summary>
    private static List<TextBlockGroup> MergeAdjacentPairs(List<TextBlockGroup> groups)
    {
        if (groups.Count < 2)
        {
            return groups;
        }

        // Groups are ordered by the top of the union of their line bounds, so only vertically
        // neighbouring groups are tested.
        List<TextBlockGroup> sortedGroups = groups.OrderBy(g => UnionAll(g.Lines.Select(l => l.Bounds)).Y).ToList();
        List<TextBlockGroup> result = new();
        for (int i = 0; i < sortedGroups.Count; i++)
        {
            if (i + 1 < sortedGroups.Count && CanMergeTables(sortedGroups[i], sortedGroups[i + 1]))
            {
                result.Add(MergeTables(sortedGroups[i], sortedGroups[i + 1]));
                // Skips the partner, so each group is merged at most once per call. With three
                // mergeable groups, the first two are merged and the third is kept on its own.
                i++;
            }
            else
            {
                result.Add(sortedGroups[i]);
            }
        }
        return result;
    }

}
