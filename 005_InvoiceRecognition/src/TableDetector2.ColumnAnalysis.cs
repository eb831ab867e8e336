using System.Collections.Generic;
using System.Linq;
using PdfParserLibrary.DocumentModel;

internal sealed partial class TableDetector2
{
    /// <summary>
    /// Combines the cells of all columns row by row and computes the bounding box of the whole table.
    /// </summary>
    /// <param name="columns">Columns of items.</param>
    /// <returns>Block containing one entry per row and the union bbox.</returns>
    internal static PageContent CombineColumns(List<PageContent> columns)
    {
        List<TextBlock> blocks = [];
        for (int rowIndex = 0; rowIndex < columns[0].Items.Count; rowIndex++)
        {
            var hits = columns.SelectMany(column => column.Items[rowIndex].Runs)
                .SelectMany(line => line.Items)
                .ToList();
            if (hits.Count == 0)
            {
                blocks.Add(new TextBlock
                {
                    Bounds = columns[0].Items[rowIndex].Bounds,
                    Runs = [],
                });
                continue;
            }

            var bounds = hits.Select(hit => hit.Area)
                .Aggregate(Rect.Union);
            blocks.Add(new TextBlock
            {
                Bounds = bounds,
                Runs = [
                    new TextLine
                    {
                        Items = hits,
                        Bounds = bounds,
                    },
                ],
            });
        }

        var tableBounds = columns.Select(column => column.Bounds)
            .Aggregate(Rect.Union);
        return new PageContent
        {
            Bounds = tableBounds,
            Items = blocks,
        };
    }

    /// <summary>
    /// Decides whether the selected hits of a block outweigh half of all its hits.
    /// </summary>
    /// <param name="block">Block to evaluate.</param>
    /// <returns>False for a block without hits.</returns>
    private bool IsSparseColumn(PageContent block)
    {
        var hits = block.Items.SelectMany(item => item.Runs).SelectMany(line => line.Items).ToList();
        if (hits.Count == 0)
        {
            return false;
        }

        var countedSize = hits.Where(IsHitInValidColumn).Sum(GetCountedSize);
        var totalSize = hits.Sum(GetHitSize);
        return countedSize * 2 > totalSize;
    }

    /// <summary>
    /// Produces the alignment and value type of each column, ignoring the leading rows.
    /// </summary>
    /// <param name="rows">Table rows, each holding one cell per column.</param>
    /// <param name="skipCount">Number of leading rows to ignore.</param>
    /// <param name="threshold">Base tolerance, scaled by the configured ratio.</param>
    /// <param name="positions">Column boundaries; column i spans positions[i] to positions[i + 1].</param>
    /// <returns>One entry per column, from left to right.</returns>
    private static bool IsFilledCell(TextBlock cell) => !cell.IsEmpty();

    private List<ValuePair> SplitIntoSections(List<PageContent> rows, int skipCount, double threshold, List<double> positions)
    {
        double tolerance = threshold * options.GetRatio53();
        List<ValuePair> result = [];
        int columnCount = rows[0].Items.Count;
        for (int columnIndex = 0; columnIndex < columnCount; columnIndex++)
        {
            var cells = rows.Skip(skipCount).Select(row => row.Items[columnIndex])
                .Where(IsFilledCell)
                .ToList();
            result.Add(new ValuePair(ClassifyAlignment(cells, tolerance, positions[columnIndex], positions[columnIndex + 1]), InferColumnType(cells)));
        }

        return result;
    }

    /// <summary>
    /// Estimates the left/center/right alignment of a column from cell positions;
    /// returns Mixed when there are no cells or no edge lines up within the tolerance.
    /// </summary>
    /// <param name="cells">Column cells.</param>
    /// <param name="tolerance">Largest allowed spread of the compared positions.</param>
    /// <param name="left">Column left edge.</param>
    /// <param name="right">Column right edge.</param>
    /// <returns>Inferred alignment.</returns>
    internal static ColumnAlignment ClassifyAlignment(List<TextBlock> cells, double tolerance, double left, double right)
    {
        if (cells.Count == 0)
        {
            return ColumnAlignment.Mixed;
        }

        var leftAligned = Spread(cells.Select(cell => cell.Bounds.X)) <= tolerance;
        var rightAligned = Spread(cells.Select(cell => cell.Bounds.Right)) <= tolerance;
        var centerAligned = Spread(cells.Select(cell => (cell.Bounds.X + cell.Bounds.Right) / 2)) <= tolerance;
        if (leftAligned && rightAligned)
        {
            double leftGap = cells.Average(cell => cell.Bounds.X) - left;
            double rightGap = right - cells.Average(cell => cell.Bounds.Right);
            return rightGap < leftGap ? ColumnAlignment.Right : ColumnAlignment.Left;
        }

        if (leftAligned)
        {
            return ColumnAlignment.Left;
        }

        if (rightAligned)
        {
            return ColumnAlignment.Right;
        }

        return centerAligned ? ColumnAlignment.Center : ColumnAlignment.Mixed;
    }
}
