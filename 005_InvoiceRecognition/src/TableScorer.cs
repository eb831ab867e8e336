/*
 * Checks the layout of a detected table from its rows and per-column value kinds. HasTextHeader
 * decides whether the first row is a text header over numeric or date columns.
 * ScoreLeadingNumberColumn returns 1 or 0 for whether data rows start with a short number column.
 * MaxCellLength supplies the column widths it compares in the two-column case.
 */
using System;
using System.Collections.Generic;
using System.Linq;

internal sealed partial class TableDetector2
{
    internal static bool HasTextHeader(List<PageContent> lines, List<ValuePair> columnKinds)
    {
        // A header and at least two data rows are required.
        if (lines.Count < 3 || IsHeadingLine(lines[0]))
            return false;

        var positions = 0;
        for (var i = 0; i < columnKinds.Count && i < lines[0].Items.Count; i++)
        {
            var row = lines.Skip(1).Select(r => r.Items[i]).Where(c => !c.IsEmpty()).ToList();
            // Columns filled in under a third of data rows are ignored: with 9 data rows, 2 filled
            // cells skip the column and 3 keep it.
            if (row.Count * 3 < lines.Count - 1)
                continue;
            var type = columnKinds[i].GetSecondPart();
            // A Mixed column qualifies only when at least 60% of its filled cells contain digits.
            if (!(type is FieldValueKind.Number or FieldValueKind.Date ||
                columnKinds[i].GetSecondPart() == FieldValueKind.Mixed
                && row.Count(c => c.HasDigits()) * 10 >= row.Count * 6))
                continue;
            var header = lines[0].Items[i];
            if (header.IsEmpty())
                continue;
            var text = header.JoinText().Trim();
            var letters = text.Any(char.IsLetter);
            var digits = text.Any(char.IsDigit);
            var idLike = YearPattern().IsMatch(text) &&
                         row.Count(c => c.MatchesWordPattern()) * 5 < row.Count;
            // One qualifying header that is neither letters-only nor a year-pattern match over
            // under 20% word-pattern cells rejects the row, and true needs at least one accepted
            // column.
            if (!(letters && !digits) && !idLike)
                return false;
            positions++;
        }

        return positions > 0;
    }

    internal static int ScoreLeadingNumberColumn(List<PageContent> lines, List<ValuePair> columnKinds, int firstDataRow)
    {
        if (columnKinds.Count < 2 || columnKinds[0].GetSecondPart() != FieldValueKind.Number)
            return 0;
        var rows = lines.Skip(firstDataRow).ToList();
        if (rows.Count == 0 || rows.Count(c => c.StartsWithWord()) * 2 < rows.Count)
            return 0;
        if (columnKinds.Count == 2 && IsColumnar(lines, firstDataRow))
            return 1;
        if (columnKinds.Count == 2 && columnKinds[1].GetSecondPart() == FieldValueKind.Number)
        {
            var firstLength = MaxCellLength(0, rows);
            var secondLength = MaxCellLength(1, rows);
            var column = rows.Select(c => c.LastCell()).Where(c => !c.IsEmpty()).ToList();
            var numericCount = column.Count(c => c.IsNumber());
            // Example: a first column 2 characters wide needs a second column at least 3 wide,
            // plus at least 80% of filled last cells numeric.
            return numericCount * 5 >= column.Count * 4 && firstLength is >= 1 and <= 3 && secondLength >= Math.Max(2, firstLength + 1) ?
                1 : 0;
        }
        var baseline = columnKinds.Skip(1).Where(DelegateCache.Instance.HasSecondPart).ToList();
        return baseline.Count > 0 &&
               baseline.All(DelegateCache.Instance.IsNumericLike) &&
               baseline.Any(DelegateCache.Instance.IsNumberOrDate)
            ? 1
            : 0;
    }

    private static int MaxCellLength(int column, List<PageContent> rows)
    {
        // Rows too short for the column are skipped, and with none left the result is 0.
        return rows.Where(r => column < r.Items.Count)
            .Select(r => r.Items[column].JoinText().Trim().Length)
            .DefaultIfEmpty(0)
            .Max();
    }
}
