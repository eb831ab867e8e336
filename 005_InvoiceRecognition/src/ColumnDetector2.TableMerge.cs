/*
 * Decides whether two table groups may be combined, builds the combined group, and slots newly
 * found lines into an existing table as a row. CanMergeTables holds the size, content,
 * vertical-gap and horizontal-overlap conditions for combining groups, and MergeTables folds the
 * primary group's lines into a single leading line ahead of the secondary group's remaining lines.
 * InsertBlock relies on AssignColumns to distribute words among the group's columns, then places
 * the row and keeps the group's leading-skip count in step. RectDistance and FlushPending are
 * small geometry and buffering helpers.
 */
using System;
using System.Linq;

internal sealed partial class ColumnDetector2 {
    private static bool CanMergeTables(TextBlockGroup primary, TextBlockGroup secondary) {
        // The primary must have at most six lines and at least two pairs, and the secondary at
        // least two lines.
        if (primary.Lines.Count > 6 || primary.Pairs.Count < 2 || secondary.Lines.Count < 2) {
            return false;
        }
        if (!primary.Pairs.All(DelegateCache.Instance.IsCellFilled)) {
            return false;
        }
        if (!secondary.Pairs.Any(DelegateCache.Instance.IsCellNumericLike)) {
            return false;
        }
        if (Math.Abs(primary.Pairs.Count - secondary.Pairs.Count) > 3) {
            return false;
        }
        var words =
            primary.Lines.SelectMany(DelegateCache.Instance.GetPageBlocks)
                .SelectMany(DelegateCache.Instance.GetBlockLines)
                .SelectMany(DelegateCache.Instance.GetLineHits)
                .ToList();
        // Rejects an empty primary or one where over 30% of words contain a digit: with 10 words,
        // 3 digit words pass (30 is not over 30) but 4 fail (40 > 30).
        if (words.Count == 0 || words.Count(DelegateCache.Instance.HasDigit) * 10 > words.Count * 3) {
            return false;
        }
        if (!primary.Lines.Any(DelegateCache.Instance.IsHeaderRow)) {
            return false;
        }
        var firstLineBounds = secondary.Lines[0].Bounds;
        // The height is floored at 4 so a tiny first line cannot shrink the gap tolerances below
        // to nearly nothing.
        double lineHeight = Math.Max(firstLineBounds.Height, 4);

        var secondaryBounds = secondary.Bounds2;
        var secondaryTop = secondaryBounds.Y;
        var primaryBounds = primary.Bounds2;
        var gap = secondaryTop - primaryBounds.Bottom;
        // With line height 10 the secondary may start up to 30 below the primary's bottom or
        // overlap it by up to 20; a gap of 35 or -25 fails.
        if (gap > lineHeight * 3 || gap < -lineHeight * 2) {
            return false;
        }

        var primaryRightBounds = primary.Bounds2;
        var primaryRight = primaryRightBounds.Right;
        var secondaryRightBounds = secondary.Bounds2;
        var overlapRight = Math.Min(primaryRight, secondaryRightBounds.Right);
        var primaryLeftBounds = primary.Bounds2;
        var primaryLeft = primaryLeftBounds.X;
        var secondaryLeftBounds = secondary.Bounds2;
        var overlapLeft = Math.Max(primaryLeft, secondaryLeftBounds.X);
        var overlap = overlapRight - overlapLeft;
        var primaryWidthBounds = primary.Bounds2;
        var primaryWidth = primaryWidthBounds.Width;
        var secondaryWidthBounds = secondary.Bounds2;
        var secondaryWidth = secondaryWidthBounds.Width;
        // Overlap must cover half the narrower width: for widths 100 and 60 at least 30 is needed,
        // and groups with no horizontal overlap give a negative value and fail.
        return overlap >= Math.Min(primaryWidth, secondaryWidth) * 0.5;
    }
    private static TextBlockGroup MergeTables(TextBlockGroup primary,
        TextBlockGroup secondary) {
        var flattener = new GroupFlattener
        {
            group = secondary
        };

        // The primary's re-columned lines plus the secondary's leading-skip lines are combined
        // into one line, which is why the merged group gets a leading skip of 1.
        var lines = new System.Collections.Generic.List<PageContent>
        {
            TableDetector2.CombineColumns(primary.Lines.Select(flattener.ApplyColumns).Concat(flattener.group.Lines.Take(flattener.group.GetLeadingSkip())).ToList())
        };
        lines.AddRange(flattener.group.Lines.Skip(flattener.group.GetLeadingSkip()));

        // Apart from the unioned bounds and rebuilt lines, pairs and every later setting come from
        // the secondary group.
        var merged = new TextBlockGroup
        {
            Bounds2 = PdfParserLibrary.DocumentModel.Rect.Union(primary.Bounds2, flattener.group.Bounds2),
            Lines = lines,
            Pairs = flattener.group.Pairs
        };
        merged.SetLeadingSkip(1);
        merged.SetColumnCount(flattener.group.GetColumnCount());
        merged.SetTrailingSkip(flattener.group.GetTrailingSkip());
        merged.SetOpacity(flattener.group.GetOpacity());
        merged.SetStyle(flattener.group.GetStyle());
        return merged;
    }
    private static void InsertBlock(TextBlockGroup group,
        System.Collections.Generic.List<TextLine> lines) {
        var comparer = new YOrderComparer();
        var row = AssignColumns(group, lines);
        System.Collections.Generic.List<TextBlock> cells = row.Items;
        comparer.ReferenceBounds = row.Bounds;
        // The row goes before the first existing line for which IsAbove holds against the row's
        // bounds, or at the end when none does.
        int index = group.Lines.FindIndex(comparer.IsAbove);
        if (index < 0) {
            index = group.Lines.Count;
        }
        group.Lines.Insert(index, row);
        // A row placed first in a group with no leading rows becomes its single leading row when
        // at least two of its cells are header cells.
        if (index == 0 && group.GetLeadingSkip() == 0) {
            if (cells.Count(DelegateCache.Instance.IsHeaderCell) >= 2) {
                group.SetLeadingSkip(1);
                return;
            }
        }
        // Inserting inside the leading range grows it, so with a skip of 2 an insert at index 1
        // makes it 3.
        if (index < group.GetLeadingSkip()) {
            group.SetLeadingSkip(group.GetLeadingSkip() + 1);
        }
    }
    private static PageContent AssignColumns(TextBlockGroup group,
        System.Collections.Generic.List<TextLine> lines) {
        var columnCount = group.Pairs.Count;
        var extents = GetColumnExtents(group);

        PdfParserLibrary.DocumentModel.Rect rowBounds = UnionAll(lines.Select(DelegateCache.Instance.GetLineArea));

        var columnWords = new System.Collections.Generic.List<SearchHit>[columnCount];
        for (int i = 0; i < columnCount; i++) {
            columnWords[i] = new System.Collections.Generic.List<SearchHit>();
        }

        foreach (var word in lines
                     .SelectMany(DelegateCache.Instance.GetLineWordItems)
                     .OrderBy(DelegateCache.Instance.GetWordLeft)) {
            int bestColumn = 0;
            double bestScore = double.MinValue;
            for (int column = 0; column < columnCount; column++) {
                // A column whose start exceeds its end is treated as empty and never receives
                // words.
                if (extents[column].Item1 > extents[column].Item2) {
                    continue;
                }
                var wordBounds = word.Area;
                var overlapRight = Math.Min(wordBounds.Right, extents[column].Item2);
                var wordLeftBounds = word.Area;
                var overlapLeft = Math.Max(wordLeftBounds.X, extents[column].Item1);
                var overlap = overlapRight - overlapLeft;
                // Any positive overlap beats every non-overlapping score; otherwise the nearer
                // centre wins, e.g. a word centred at 20 scores -30 against a column spanning 40
                // to 60. Ties keep the earlier column.
                var score = overlap > 0
                    ? overlap
                    : -Math.Abs(
                        word.Area.X + word.Area.Width / 2 -
                        (extents[column].Item1 + extents[column].Item2) / 2
                    );
                if (score > bestScore) {
                    bestScore = score;
                    bestColumn = column;
                }
            }
            columnWords[bestColumn].Add(word);
        }

        var cells = new System.Collections.Generic.List<TextBlock>(columnCount);
        for (int i = 0; i < columnCount; i++) {
            // An empty column still gets a cell spanning its extent across the row's height, or a
            // zero-width cell at the row's left edge when the extent is empty.
            var cellBounds = columnWords[i].Count > 0
                ? UnionAll(columnWords[i].Select(DelegateCache.Instance.GetWordBounds))
                : new PdfParserLibrary.DocumentModel.Rect(extents[i].Item1 <= extents[i].Item2 ? extents[i].Item1 : rowBounds.X,
                    rowBounds.Y,
                    extents[i].Item1 <= extents[i].Item2 ? extents[i].Item2 - extents[i].Item1 : 0,
                    rowBounds.Height);
            cells.Add(new TextBlock
            {
                Bounds = cellBounds,
                Runs = columnWords[i].Count > 0
                    ? [new TextLine { Items = columnWords[i], Bounds = cellBounds }]
                    : new System.Collections.Generic.List<TextLine>()
            });
        }

        return new PageContent
        {
            Bounds = rowBounds,
            Items = cells
        };
    }
    private static PdfParserLibrary.DocumentModel.Rect UnionAll(System.Collections.Generic.IEnumerable<PdfParserLibrary.DocumentModel.Rect> rects) {
        // Aggregate without a seed needs at least one rectangle; an empty sequence throws
        // InvalidOperationException.
        return rects.Aggregate(PdfParserLibrary.DocumentModel.Rect.Union);
    }
    internal static double RectDistance(
        PdfParserLibrary.DocumentModel.Rect first,
        PdfParserLibrary.DocumentModel.Rect second) {
        // Gives the larger of the horizontal and vertical gaps, each clamped at 0, so overlapping
        // rectangles give 0; X spans 0 to 10 and 15 to 30 with vertical overlap give 5.
        return Math.Max(Math.Max(Math.Max(first.X - second.Right, second.X - first.Right), 0), Math.Max(Math.Max(first.Y - second.Bottom, second.Y - first.Bottom), 0));
    }
    private void FlushPending(
        ref GroupedLines state) {
        // Pending runs are turned into one block only when present, and cleared afterwards so they
        // are not emitted twice.
        if (state.LineRuns.Count > 0) {
            state.ColumnBlocks.Add(BuildWordFromGlyphs(state.LineRuns));
            state.LineRuns.Clear();
        }
    }
}
