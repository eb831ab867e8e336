using PdfParserLibrary.DocumentModel;

/// <summary>
/// Detects tables in page text by clustering baselines and columns into a grid.
/// </summary>
internal sealed partial class TableDetector
{
    /// <summary>
    /// Detects a table on the page, trying to find a complete structure with columns and rows.
    /// </summary>
    /// <param name="boxes">Baselines on the page</param>
    /// <param name="points">Column candidates on the page</param>
    /// <param name="lines">Text lines on the page</param>
    /// <param name="usedLines">Lines already taken by a table; lines of a found table are added</param>
    /// <param name="maxArea">Reference area for the maximal table size</param>
    /// <returns>Table or null if table was not found</returns>
    private TextBlockGroup? DetectTable(List<Baseline> boxes, List<Column> points,
        List<TextLine> lines, HashSet<TextLine> usedLines, double maxArea)
    {
        var context = new DetectionContext
        {
            Boxes = boxes,
            Points = points,
            VisitedLines = usedLines,
            Owner = this
        };
        context.YPositions = ClusterValues(context.Boxes.Select(DelegateCache.Instance.BaselineFirst));
        context.XPositions = ClusterValues(context.Points.Select(DelegateCache.Instance.ColumnCenter));
        context.Tolerance = _settings.GetTolerance();

        // Remove sparse edges until nothing changes
        bool changed = true;
        while (changed)
        {
            changed = context.YPositions.RemoveAll(context.HasSparseColumn) > 0;
            changed |= context.XPositions.RemoveAll(context.HasSparseRow) > 0;
        }

        var rowCount = context.YPositions.Count - 1;
        context.PageNumber = context.XPositions.Count - 1;

        if (rowCount < _settings.GetMinRows() || context.PageNumber < _settings.GetMinColumns())
            return null;

        // Explicit table rectangle from actual edge coordinates
        context.Bounds = new Rect(context.XPositions[0], context.YPositions[0],
            context.XPositions[^1] - context.XPositions[0],
            context.YPositions[^1] - context.YPositions[0]);

        if (context.Bounds.Width * context.Bounds.Height > maxArea * _settings.GetMaxAreaRatio())
            return null;

        var candidateLines = lines.Where(context.CanVisitCell).ToList();
        var blocks = candidateLines.SelectMany(DelegateCache.Instance.GetLineFragments).ToList();

        if (blocks.Count < 4)
            return null;

        // Median block weight, at least 1
        context.Scale = Math.Max(blocks
            .OrderBy(DelegateCache.Instance.FragmentWeight)
            .ElementAt(blocks.Count / 2).Score, 1d);

        if (CountGaps(candidateLines, context.Scale * _settings.GetGapRatio()) > rowCount * _settings.GetMaxGapsPerColumn())
            return null;

        // 2D cell grid: cellList[rowIndex, colIndex]
        var cellList = new List<SearchHit>?[rowCount, context.PageNumber];

        // Position blocks on grid
        foreach (var block in blocks)
        {
            var rowIdx = FindBinIndex(context.YPositions, block.Area.Y + block.Area.Height / 2d);
            var colIdx = FindBinIndex(context.XPositions, block.Area.X + block.Area.Width / 2d);

            (cellList[rowIdx, colIdx] ??= []).Add(block);
        }

        // Horizontal spans of each row: columns are joined until a point separates them
        var rowSpans = new List<(int StartCol, int EndCol)>[rowCount];
        for (var rowIdx = 0; rowIdx < rowCount; rowIdx++)
        {
            rowSpans[rowIdx] = [];
            var startCol = 0;
            while (startCol < context.PageNumber)
            {
                var endCol = startCol;
                for (; endCol + 1 < context.PageNumber
                       && !context.HasNearbyPoint(context.XPositions[endCol + 1],
                           context.YPositions[rowIdx], context.YPositions[rowIdx + 1]); endCol++)
                {
                }

                rowSpans[rowIdx].Add((startCol, endCol));
                startCol = endCol + 1;
            }
        }

        // Extend spans downwards while the next row has the same span and no box separates them
        Dictionary<(int RowIdx, int ColIdx), (int SpanRows, int SpanCols)> cellFirstIndexToSpan = new();
        var includedIndexes = new bool[rowCount, context.PageNumber];

        for (var i = 0; i < rowCount; i++)
        {
            foreach (var (colIdx, endColIdx) in rowSpans[i])
            {
                // Skip cells that were already included in a span
                if (includedIndexes[i, colIdx])
                    continue;

                var endRowIdx = i;
                for (; endRowIdx + 1 < rowCount
                       && rowSpans[endRowIdx + 1].Contains((colIdx, endColIdx))
                       && !context.HasNearbyBox(context.YPositions[endRowIdx + 1],
                           context.XPositions[colIdx], context.XPositions[endColIdx + 1]); endRowIdx++)
                {
                }

                cellFirstIndexToSpan[(i, colIdx)] = (endRowIdx - i + 1, endColIdx - colIdx + 1);

                // Mark cells that were included in current span
                for (var rowIdx = i; rowIdx <= endRowIdx; rowIdx++)
                    for (var colIdx2 = colIdx; colIdx2 <= endColIdx; colIdx2++)
                        includedIndexes[rowIdx, colIdx2] = rowIdx != i || colIdx2 != colIdx; // First cell isn't marked
            }
        }

        // Build rows and cells
        context.Characters = [];
        for (var rowIdx = 0; rowIdx < rowCount; rowIdx++)
        {
            var col = new List<TextBlock>();
            for (var colIdx = 0; colIdx < context.PageNumber; colIdx++)
            {
                if (cellFirstIndexToSpan.TryGetValue((rowIdx, colIdx), out var item))
                {
                    var borders = new List<SearchHit>();
                    for (var i = rowIdx; i < rowIdx + item.SpanRows; i++)
                    {
                        for (var k = colIdx; k < colIdx + item.SpanCols; k++)
                        {
                            if (cellList[i, k] != null)
                            {
                                borders.AddRange(cellList[i, k]!);
                            }
                        }
                    }

                    col.Add(BuildBlock(borders.Count > 0 ? borders : null,
                        context.XPositions[colIdx], context.YPositions[rowIdx],
                        context.XPositions[colIdx + item.SpanCols] - context.XPositions[colIdx],
                        context.YPositions[rowIdx + item.SpanRows] - context.YPositions[rowIdx],
                        item.SpanCols, item.SpanRows));
                }
                else
                {
                    var cell = new TextBlock
                    {
                        Bounds = new Rect(context.XPositions[colIdx], context.YPositions[rowIdx],
                            context.XPositions[colIdx + 1] - context.XPositions[colIdx],
                            context.YPositions[rowIdx + 1] - context.YPositions[rowIdx]),
                        Runs = []
                    };
                    cell.SetIsHeader(true);
                    col.Add(cell);
                }
            }

            context.Characters.Add(new PageContent
            {
                Bounds = new Rect(context.Bounds.X, context.YPositions[rowIdx],
                    context.Bounds.Width, context.YPositions[rowIdx + 1] - context.YPositions[rowIdx]),
                Items = col
            });
        }

        context.Characters.RemoveAll(DelegateCache.Instance.AllCellsMatch);

        if (context.Characters.Count > 0 && context.Characters[0].Items.All(DelegateCache.Instance.IsHeadingOrSingleLeaf))
        {
            context.Characters.RemoveAt(0);
        }

        if (context.Characters.Count < _settings.GetMinRows())
            return null;

        var matchingRows = context.Characters.Count(context.HasMatchingCharacter);
        var multiCellRows = context.Characters.Count(DelegateCache.Instance.HasAtLeastTwoNonEmptyCells);
        var nonEmptyCells = context.Characters.Sum(DelegateCache.Instance.CountNonEmptyCells);
        var rejected = matchingRows * 2 > context.Characters.Count && multiCellRows == 0;

        TableDetector2.Log?.Invoke(
            $"{TableDetector2.LogPrefix}{StringTable.Decode(-430487021)}{context.Characters.Count}{StringTable.Decode(-430500192)}{context.PageNumber}{StringTable.Decode(-430487008)}{matchingRows}{StringTable.Decode(-430497087)}{StringTable.Decode(-430486986)}{multiCellRows}{StringTable.Decode(-430486962)}{nonEmptyCells}{StringTable.Decode(-430486943)}{(rejected ? StringTable.Decode(-430486903) : nonEmptyCells <= 2 ? StringTable.Decode(-430486918) : StringTable.Decode(-430486932))}{StringTable.Decode(-430500446)}"
            + string.Join(StringTable.Decode(-430486891),
                context.Characters.Take(4).Select(DelegateCache.Instance.JoinCellPreviews)));

        if (rejected)
            return null;

        if (nonEmptyCells <= 2)
            return null;

        foreach (var line in candidateLines)
        {
            context.VisitedLines.Add(line);
        }

        // Count leading header rows and combine them into one
        var headerRows = 0;
        for (; headerRows < context.Characters.Count - 1
               && HasMultipleColumns(context.Characters[headerRows])
               && !TableDetector2.IsHeadingLine(context.Characters[headerRows]); headerRows++)
        {
        }

        if (headerRows > 1)
        {
            context.Characters.Insert(0, TableDetector2.CombineColumns(context.Characters.Take(headerRows).ToList()));
            context.Characters.RemoveRange(1, headerRows);
            headerRows = 1;
        }

        // Horizontal extent of each column
        context.ColumnCount = context.Characters[0].Items.Count;
        var extents = new (double Start, double End)[context.ColumnCount];
        var cursor = new LoopState();
        for (cursor.Index = 0; cursor.Index < context.ColumnCount; cursor.Index++)
        {
            var cells = context.Characters
                .Select(cursor.GetItem)
                .Where(DelegateCache.Instance.IsNonEmptyCellForExtent)
                .ToList();

            extents[cursor.Index] = cells.Count > 0
                ? (cells.Min(DelegateCache.Instance.CellRectLeft), cells.Max(DelegateCache.Instance.CellRectRight))
                : (context.XPositions[cursor.Index], context.XPositions[cursor.Index + 1]);
        }

        // Column boundaries halfway between neighbouring columns
        context.Breaks = [extents[0].Start - 1d];
        for (var i = 1; i < context.ColumnCount; i++)
        {
            context.Breaks.Add((extents[i - 1].End + extents[i].Start) / 2d);
        }
        context.Breaks.Add(extents[^1].End + 1d);

        if (headerRows == 0 && context.Characters.Count >= 3
            && TableDetector2.HasTextHeader(context.Characters, context.BuildTableRegions(1)))
        {
            headerRows = 1;
        }

        var pairs = context.BuildTableRegions(headerRows);
        var table = new TextBlockGroup
        {
            Bounds2 = context.Bounds,
            Lines = context.Characters,
            Pairs = pairs
        };
        table.SetLeadingSkip(headerRows);
        table.SetColumnCount(TableDetector2.ScoreLeadingNumberColumn(context.Characters, pairs, headerRows));
        table.SetTrailingSkip(0);
        table.SetConfidence(0.9);
        return table;
    }

    /// <summary>Counts the gaps wider than minGap between neighbouring hits of the lines.</summary>
    private static int CountGaps(List<TextLine> lines, double minGap)
    {
        var count = 0;
        foreach (var line in lines)
        {
            var hits = line.Items.OrderBy(hit => hit.Area.X).ToList();
            for (var i = 1; i < hits.Count; i++)
                if (hits[i].Area.X - hits[i - 1].Area.Right > minGap)
                    count++;
        }
        return count;
    }
}
