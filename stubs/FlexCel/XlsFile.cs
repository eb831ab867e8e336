// Stand-in for TMS FlexCel (FlexCel.XlsAdapter.XlsFile): an in-memory workbook – cells, formats,
// column widths, row heights, merged cells, print settings and names – with text measuring for
// autofit (PDFsharp) and xlsx reading/writing (ClosedXML).
using FlexCel.Core;

namespace FlexCel.XlsAdapter
{
    public sealed partial class XlsFile
    {
        internal sealed class Sheet
        {
            public string Name = "Sheet1";
            public readonly Dictionary<(int Row, int Col), (object? Value, int Xf)> Cells = new();
            public readonly Dictionary<int, int> ColWidths = new();
            public readonly Dictionary<int, int> RowHeights = new();
            public readonly List<(int R1, int C1, int R2, int C2)> Merged = new();
            public readonly Dictionary<int, double> AutofitCols = new();
            public readonly List<(int R1, int R2)> KeepTogether = new();
            public readonly List<TXlsNamedRange> Names = new();
            public readonly Dictionary<(THeaderAndFooterKind, THeaderAndFooterPos), byte[]> Images = new();
            public THeaderAndFooter HeaderAndFooter = new();
            public TXlsMargins Margins = new();
            public TPaperSize PaperSize = TPaperSize.A4;
            public bool Landscape;
            public int HorizontalPages;
            public HashSet<int> PageBreaks = new();
        }

        internal readonly List<Sheet> Sheets = new();
        internal readonly List<TFlxFormat> Formats = new() { new TFlxFormat() };

        public XlsFile(int sheetCount, TExcelFileFormat fileFormat, bool throwOnErrors)
        {
            for (var i = 1; i <= Math.Max(1, sheetCount); i++) Sheets.Add(new Sheet { Name = "Sheet" + i });
        }

        public XlsFile(string path, bool throwOnErrors)
        {
            Open(path);
        }

        internal Sheet Current => Sheets[ActiveSheet - 1];

        /// <summary>1-based index of the sheet the calls work on.</summary>
        public int ActiveSheet { get; set; } = 1;

        public int SheetCount => Sheets.Count;

        public string SheetName { get => Current.Name; set => Current.Name = value; }

        public int RowCount => Current.Cells.Keys.Select(k => k.Row).DefaultIfEmpty(0).Max();

        public int ColCount => Current.Cells.Keys.Select(k => k.Col).DefaultIfEmpty(0).Max();

        public object? GetCellValue(int row, int col) => Current.Cells.TryGetValue((row, col), out var c) ? c.Value : null;

        public void SetCellValue(int row, int col, object? value) => SetCellValue(row, col, value, GetCellVisibleFormat(row, col));

        public void SetCellValue(int row, int col, object? value, int xf) => Current.Cells[(row, col)] = (value, xf);

        public void SetCellFormat(int row, int col, int xf) => Current.Cells[(row, col)] = (GetCellValue(row, col), xf);

        public int AddFormat(TFlxFormat format)
        {
            Formats.Add(format.Clone());
            return Formats.Count - 1;
        }

        public TFlxFormat GetFormat(int xf) => Formats[Math.Clamp(xf, 0, Formats.Count - 1)].Clone();

        public int GetCellVisibleFormat(int row, int col) => Current.Cells.TryGetValue((row, col), out var c) ? c.Xf : 0;

        public TFlxFormat GetCellVisibleFormatDef(int row, int col) => GetFormat(GetCellVisibleFormat(row, col));

        public void MergeCells(int r1, int c1, int r2, int c2)
        {
            (r1, r2) = (Math.Min(r1, r2), Math.Max(r1, r2));
            (c1, c2) = (Math.Min(c1, c2), Math.Max(c1, c2));
            Current.Merged.RemoveAll(m => m.R1 <= r2 && r1 <= m.R2 && m.C1 <= c2 && c1 <= m.C2);
            if (r1 != r2 || c1 != c2) Current.Merged.Add((r1, c1, r2, c2));
        }

        internal (int R1, int C1, int R2, int C2)? MergedAt(int row, int col)
        {
            foreach (var m in Current.Merged)
                if (row >= m.R1 && row <= m.R2 && col >= m.C1 && col <= m.C2) return m;
            return null;
        }

        // ---- sizes ---------------------------------------------------------------------------

        public const int DefaultColWidthUnits = 2340;

        /// <summary>Row height in twips (1/20 point) of a row without its own height.</summary>
        public int DefaultRowHeight => 300;

        public int GetColWidth(int col) => Current.ColWidths.TryGetValue(col, out var w) ? w : DefaultColWidthUnits;

        public void SetColWidth(int col, int width) => Current.ColWidths[col] = width;

        public int GetRowHeight(int row) => Current.RowHeights.TryGetValue(row, out var h) ? h : DefaultRowHeight;

        public void SetRowHeight(int row, int height) => Current.RowHeights[row] = height;

        internal double ColWidthPoints(int col) => Math.Max(0, GetColWidth(col)) / 256.0 * TextMeasure.CharWidth;

        internal double RowHeightPoints(int row) => Math.Max(0, GetRowHeight(row)) / 20.0;

        /// <summary>Sets the column to the width of its widest text (merged cells are left out).</summary>
        public void AutofitCol(int col, bool ignoreStrings, double adjustment)
        {
            double widest = 0;
            foreach (var ((row, c), cell) in Current.Cells)
            {
                if (c != col || MergedAt(row, c) != null) continue;
                var text = CellText(row, c);
                if (text.Length == 0) continue;
                var format = Formats[cell.Xf];
                var width = text.Split('\n').Max(line => TextMeasure.Width(line, format.Font)) + format.Indent * 3 * TextMeasure.CharWidth / 2;
                widest = Math.Max(widest, width + 2 * TextMeasure.Padding);
            }
            if (widest > 0)
                SetColWidth(col, (int)Math.Round(widest * adjustment / TextMeasure.CharWidth * 256));
        }

        /// <summary>Sets each row to the height of its tallest text, wrapped where the format says so.</summary>
        public void AutofitRow(int row1, int row2, bool autofitNotAutofittingRows, bool keepHeightAutomatic, double adjustment)
        {
            for (var row = row1; row <= row2; row++)
            {
                double tallest = 0;
                foreach (var ((r, c), cell) in Current.Cells)
                {
                    if (r != row) continue;
                    var merged = MergedAt(r, c);
                    if (merged is { } m && (m.R1 != m.R2 || m.C1 != c)) continue;
                    var text = CellText(r, c);
                    if (text.Length == 0) continue;
                    var format = Formats[cell.Xf];
                    var width = Enumerable.Range(c, merged is { } mm ? mm.C2 - mm.C1 + 1 : 1).Sum(ColWidthPoints) - 2 * TextMeasure.Padding;
                    var lines = TextMeasure.Wrap(text, format.Font, format.WrapText ? width : double.MaxValue).Count;
                    tallest = Math.Max(tallest, lines * TextMeasure.LineHeight(format.Font));
                }
                if (tallest > 0)
                    SetRowHeight(row, Math.Max(DefaultRowHeight, (int)Math.Round(tallest * adjustment * 20)));
            }
        }

        public void MarkColForAutofit(int col, bool autofit, double adjustment)
        {
            if (autofit) Current.AutofitCols[col] = adjustment;
            else Current.AutofitCols.Remove(col);
        }

        public void AutofitMarkedRowsAndCols(bool keepSizesAutomatic, bool ignoreStrings, double adjustment)
        {
            foreach (var (col, own) in Current.AutofitCols) AutofitCol(col, ignoreStrings, own * adjustment);
        }

        /// <summary>The cell's text as shown: numbers and dates through the format's number format.</summary>
        internal string CellText(int row, int col)
        {
            if (!Current.Cells.TryGetValue((row, col), out var cell) || cell.Value == null) return string.Empty;
            var format = Formats[cell.Xf].Format;
            return cell.Value switch
            {
                string s => s,
                DateTime d => d.ToString(NetFormat(format, "d"), System.Globalization.CultureInfo.CurrentCulture),
                IFormattable f when format.Length > 0 && !format.Equals("General", StringComparison.OrdinalIgnoreCase)
                    => f.ToString(NetFormat(format, "G"), System.Globalization.CultureInfo.CurrentCulture),
                _ => Convert.ToString(cell.Value, System.Globalization.CultureInfo.CurrentCulture) ?? string.Empty,
            };
        }

        // Excel date formats write months as m/mm where .NET wants M/MM (minutes stay after h or before s).
        private static string NetFormat(string excel, string fallback)
        {
            if (excel.Length == 0) return fallback;
            var text = System.Text.RegularExpressions.Regex.Replace(excel, @"(?<![hH]:?)m+(?!:?s)", m => m.Value.ToUpperInvariant());
            return text.Replace("AM/PM", "tt");
        }

        // ---- print settings ------------------------------------------------------------------

        public TPaperSize PrintPaperSize { get => Current.PaperSize; set => Current.PaperSize = value; }

        public bool PrintLandscape { get => Current.Landscape; set => Current.Landscape = value; }

        /// <summary>Pages the sheet is fitted to across (0: no fitting).</summary>
        public int PrintNumberOfHorizontalPages { get => Current.HorizontalPages; set => Current.HorizontalPages = value; }

        public TXlsMargins GetPrintMargins() => Current.Margins.Clone();

        public void SetPrintMargins(TXlsMargins margins) => Current.Margins = margins.Clone();

        public string PageHeader { get => Current.HeaderAndFooter.DefaultHeader; set => Current.HeaderAndFooter.DefaultHeader = value ?? string.Empty; }

        public string PageFooter { get => Current.HeaderAndFooter.DefaultFooter; set => Current.HeaderAndFooter.DefaultFooter = value ?? string.Empty; }

        public THeaderAndFooter GetPageHeaderAndFooter() => Current.HeaderAndFooter.Clone();

        public void SetPageHeaderAndFooter(THeaderAndFooter headerAndFooter) => Current.HeaderAndFooter = headerAndFooter.Clone();

        /// <summary>An image drawn where the header or footer section holds the code &amp;G.</summary>
        public void SetHeaderOrFooterImage(THeaderAndFooterKind kind, THeaderAndFooterPos pos, byte[] image, TXlsImgType type,
            THeaderOrFooterImageProperties properties)
            => Current.Images[(kind, pos)] = image;

        public void SetNamedRange(TXlsNamedRange range)
        {
            Current.Names.RemoveAll(n => n.Name == range.Name);
            Current.Names.Add(range);
        }

        public int NamedRangeCount => Current.Names.Count;

        public TXlsNamedRange GetNamedRange(int index) => Current.Names[index - 1];

        public void DeleteNamedRange(int index) => Current.Names.RemoveAt(index - 1);

        /// <summary>Rows [r1, r2] are kept on one page where they fit on one.</summary>
        public void KeepRowsTogether(int row1, int row2, int level, bool replaceLowerLevels)
            => Current.KeepTogether.Add((Math.Min(row1, row2), Math.Max(row1, row2)));

        /// <summary>Computes the page breaks from the page size, margins, fitting and rows kept together.</summary>
        public void AutoPageBreaks() => Current.PageBreaks = new HashSet<int>(PageLayout.For(this).Pages.Skip(1).Select(p => p.FirstRow));

        /// <summary>True when a page starts at the row.</summary>
        public bool HasHPageBreak(int row) => Current.PageBreaks.Contains(row);
    }
}
