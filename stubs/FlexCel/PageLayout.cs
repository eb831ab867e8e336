// Stand-in for TMS FlexCel: how a sheet falls onto printed pages (paper, margins, fit to page
// width, print area, print titles, rows kept together) – used by AutoPageBreaks and the PDF export.
using System.Text.RegularExpressions;
using FlexCel.Core;

namespace FlexCel.XlsAdapter
{
    internal sealed class PageLayout
    {
        internal sealed record Page(int FirstRow, int LastRow, bool WithTitles);

        public double PaperWidth, PaperHeight, Scale = 1, Left, Top, BodyHeight;
        public int LastRow, LastCol, TitleFirst, TitleLast;
        public readonly List<Page> Pages = new();

        public static PageLayout For(XlsFile xls)
        {
            var sheet = xls.Current;
            var layout = new PageLayout();
            (layout.PaperWidth, layout.PaperHeight) = sheet.Landscape ? (842d, 595d) : (595d, 842d);
            var m = sheet.Margins;
            layout.Left = m.Left * 72;
            layout.Top = m.Top * 72;
            var bodyWidth = layout.PaperWidth - (m.Left + m.Right) * 72;
            layout.BodyHeight = layout.PaperHeight - (m.Top + m.Bottom) * 72;

            layout.LastRow = Rows(sheet.Names, TXlsNamedRange.GetInternalName(InternalNameRange.Print_Area), xls.RowCount).Last;
            layout.LastCol = Math.Max(1, xls.ColCount);
            var widths = Enumerable.Range(1, layout.LastCol).Sum(xls.ColWidthPoints);
            if (sheet.HorizontalPages > 0 && widths > bodyWidth * sheet.HorizontalPages)
                layout.Scale = bodyWidth * sheet.HorizontalPages / widths;
            (layout.TitleFirst, layout.TitleLast) = Rows(sheet.Names, TXlsNamedRange.GetInternalName(InternalNameRange.Print_Titles), 0);

            var available = layout.BodyHeight / layout.Scale;
            double Height(int first, int last) => first > last ? 0 : Enumerable.Range(first, last - first + 1).Sum(xls.RowHeightPoints);
            var row = 1;
            while (row <= layout.LastRow)
            {
                var withTitles = layout.Pages.Count > 0 && layout.TitleLast > 0 && layout.TitleLast < row;
                var room = available - (withTitles ? Height(layout.TitleFirst, layout.TitleLast) : 0);
                var used = 0d;
                var last = row - 1;
                while (last < layout.LastRow && (last < row || used + xls.RowHeightPoints(last + 1) <= room))
                    used += xls.RowHeightPoints(++last);
                if (last < layout.LastRow)
                {
                    // Do not break inside a block kept together when the block fits on a page of its own.
                    foreach (var (r1, r2) in sheet.KeepTogether)
                        if (r1 > row && r1 <= last && r2 > last && Height(r1, r2) <= room)
                            last = Math.Min(last, r1 - 1);
                }
                layout.Pages.Add(new Page(row, last, withTitles));
                row = last + 1;
            }
            if (layout.Pages.Count == 0) layout.Pages.Add(new Page(1, 0, false));
            return layout;
        }

        // Row span of a name's formula: "=$a:$b" → a..b, a single row number n → 1..n; $1048576 means "to the end".
        private static (int First, int Last) Rows(List<TXlsNamedRange> names, string name, int whole)
        {
            var range = names.FirstOrDefault(n => n.Name == name);
            if (range == null) return (whole > 0 ? 1 : 0, whole);
            var numbers = Regex.Matches(range.RangeFormula, @"\d+").Select(m => int.Parse(m.Value)).Where(n => n < 1048576).ToList();
            return numbers.Count switch
            {
                0 => (1, whole),
                1 => (1, numbers[0]),
                _ => (Math.Min(numbers[0], numbers[1]), Math.Max(numbers[0], numbers[1])),
            };
        }
    }
}
