// Stand-in for TMS FlexCel: reading and writing .xlsx with ClosedXML.
using ClosedXML.Excel;
using FlexCel.Core;

namespace FlexCel.XlsAdapter
{
    public sealed partial class XlsFile
    {
        public void Save(string fileName, TFileFormats format)
        {
            using var workbook = new XLWorkbook();
            foreach (var sheet in Sheets)
            {
                var ws = workbook.Worksheets.Add(sheet.Name);
                foreach (var ((row, col), cell) in sheet.Cells)
                {
                    var target = ws.Cell(row, col);
                    target.Value = cell.Value switch
                    {
                        null => Blank.Value,
                        string s => s,
                        DateTime d => d,
                        bool b => b,
                        IConvertible n when n is int or long or short or byte or decimal or double or float => Convert.ToDouble(n),
                        var other => other.ToString(),
                    };
                    Style(target.Style, Formats[Math.Clamp(cell.Xf, 0, Formats.Count - 1)]);
                }
                foreach (var (col, width) in sheet.ColWidths) ws.Column(col).Width = width / 256.0;
                foreach (var (row, height) in sheet.RowHeights) ws.Row(row).Height = height / 20.0;
                foreach (var m in sheet.Merged) ws.Range(m.R1, m.C1, m.R2, m.C2).Merge();
                ws.PageSetup.PaperSize = XLPaperSize.A4Paper;
                ws.PageSetup.PageOrientation = sheet.Landscape ? XLPageOrientation.Landscape : XLPageOrientation.Portrait;
            }
            workbook.SaveAs(fileName);
        }

        private static void Style(IXLStyle style, TFlxFormat f)
        {
            style.Font.Bold = f.Font.Style.HasFlag(TFlxFontStyles.Bold);
            style.Font.Italic = f.Font.Style.HasFlag(TFlxFontStyles.Italic);
            style.Font.FontSize = f.Font.Size20 / 20.0;
            if (!f.Font.Color.IsAutomatic) style.Font.FontColor = XLColor.FromArgb(f.Font.Color.R, f.Font.Color.G, f.Font.Color.B);
            if (f.FillPattern.Pattern == TFlxPatternStyle.Solid && !f.FillPattern.FgColor.IsAutomatic)
                style.Fill.BackgroundColor = XLColor.FromArgb(f.FillPattern.FgColor.R, f.FillPattern.FgColor.G, f.FillPattern.FgColor.B);
            style.Alignment.Horizontal = f.HAlignment switch
            {
                THFlxAlignment.left => XLAlignmentHorizontalValues.Left,
                THFlxAlignment.center => XLAlignmentHorizontalValues.Center,
                THFlxAlignment.right => XLAlignmentHorizontalValues.Right,
                _ => XLAlignmentHorizontalValues.General,
            };
            style.Alignment.Vertical = f.VAlignment switch
            {
                TVFlxAlignment.top => XLAlignmentVerticalValues.Top,
                TVFlxAlignment.center => XLAlignmentVerticalValues.Center,
                _ => XLAlignmentVerticalValues.Bottom,
            };
            style.Alignment.WrapText = f.WrapText;
            style.Alignment.Indent = f.Indent;
            if (f.Format.Length > 0) style.NumberFormat.Format = f.Format;
            static XLBorderStyleValues B(TFlxOneBorder b) => b.Style switch
            {
                TFlxBorderStyle.Thin => XLBorderStyleValues.Thin,
                TFlxBorderStyle.Hair => XLBorderStyleValues.Hair,
                TFlxBorderStyle.Double => XLBorderStyleValues.Double,
                _ => XLBorderStyleValues.None,
            };
            style.Border.TopBorder = B(f.Borders.Top);
            style.Border.BottomBorder = B(f.Borders.Bottom);
            style.Border.LeftBorder = B(f.Borders.Left);
            style.Border.RightBorder = B(f.Borders.Right);
        }

        private void Open(string path)
        {
            using var workbook = new XLWorkbook(path);
            foreach (var ws in workbook.Worksheets)
            {
                var sheet = new Sheet { Name = ws.Name };
                Sheets.Add(sheet);
                foreach (var cell in ws.CellsUsed())
                {
                    var v = cell.Value;
                    object? value = v.Type switch
                    {
                        XLDataType.Blank => null,
                        XLDataType.Boolean => v.GetBoolean(),
                        XLDataType.Number => v.GetNumber(),
                        XLDataType.DateTime => v.GetDateTime(),
                        XLDataType.TimeSpan => v.GetTimeSpan(),
                        _ => v.ToString(),
                    };
                    sheet.Cells[(cell.Address.RowNumber, cell.Address.ColumnNumber)] = (value, 0);
                }
            }
            if (Sheets.Count == 0) Sheets.Add(new Sheet());
        }
    }
}
