// Stand-in for TMS FlexCel (FlexCel.Render): the active sheet drawn to PDF with PDFsharp (cells,
// fills, borders, text, merged cells, page header/footer with &P/&N and images) and to HTML.
using System.Net;
using System.Text;
using FlexCel.Core;
using FlexCel.XlsAdapter;
using PdfSharp.Drawing;
using PdfSharp.Pdf;

namespace FlexCel.Render
{
    public sealed class FlexCelPdfExport : IDisposable
    {
        private readonly XlsFile xls;

        public FlexCelPdfExport(XlsFile workbook, bool allowOverwritingFiles) { xls = workbook; }

        public void Export(string fileName)
        {
            var layout = PageLayout.For(xls);
            var sheet = xls.Current;
            var hf = sheet.HeaderAndFooter;
            using var document = new PdfDocument();
            document.Info.Title = xls.SheetName;
            for (var index = 0; index < layout.Pages.Count; index++)
            {
                var page = layout.Pages[index];
                var pdfPage = document.AddPage();
                pdfPage.Width = XUnit.FromPoint(layout.PaperWidth);
                pdfPage.Height = XUnit.FromPoint(layout.PaperHeight);
                using var g = XGraphics.FromPdfPage(pdfPage);
                var first = index == 0 && hf.DiffFirstPage;
                var kind = first ? THeaderAndFooterKind.FirstPage : THeaderAndFooterKind.Default;
                DrawHeaderFooter(g, first ? hf.FirstHeader : hf.DefaultHeader, true, layout, index + 1, layout.Pages.Count, kind);
                DrawHeaderFooter(g, first ? hf.FirstFooter : hf.DefaultFooter, false, layout, index + 1, layout.Pages.Count, kind);

                var state = g.Save();
                g.TranslateTransform(layout.Left, layout.Top);
                g.ScaleTransform(layout.Scale);
                var y = 0d;
                if (page.WithTitles) y = DrawRows(g, layout.TitleFirst, layout.TitleLast, y, layout);
                DrawRows(g, page.FirstRow, page.LastRow, y, layout);
                g.Restore(state);
            }
            document.Save(fileName);
        }

        private double DrawRows(XGraphics g, int first, int last, double top, PageLayout layout)
        {
            var lefts = new double[layout.LastCol + 2];
            for (var c = 1; c <= layout.LastCol + 1; c++) lefts[c] = lefts[c - 1] + (c > 1 ? xls.ColWidthPoints(c - 1) : 0);
            var tops = new Dictionary<int, double>();
            var y = top;
            for (var r = first; r <= last; r++)
            {
                tops[r] = y;
                y += xls.RowHeightPoints(r);
            }
            for (var r = first; r <= last; r++)
                for (var c = 1; c <= layout.LastCol; c++)
                {
                    var merged = xls.MergedAt(r, c);
                    if (merged is { } m && (m.R1 != r && r != first || m.C1 != c)) continue;
                    var r2 = merged is { } mm ? Math.Min(mm.R2, last) : r;
                    var c2 = merged is { } m2 ? m2.C2 : c;
                    var rect = new XRect(lefts[c], tops[r], lefts[Math.Min(c2, layout.LastCol) + 1] - lefts[c], tops[r2] + xls.RowHeightPoints(r2) - tops[r]);
                    DrawCell(g, r, c, rect);
                }
            return y;
        }

        private void DrawCell(XGraphics g, int row, int col, XRect rect)
        {
            var format = xls.GetCellVisibleFormatDef(row, col);
            if (format.FillPattern.Pattern == TFlxPatternStyle.Solid && !format.FillPattern.FgColor.IsAutomatic)
                g.DrawRectangle(new XSolidBrush(Color(format.FillPattern.FgColor)), rect);
            var b = format.Borders;
            Line(g, b.Top, rect.TopLeft, rect.TopRight);
            Line(g, b.Bottom, rect.BottomLeft, rect.BottomRight);
            Line(g, b.Left, rect.TopLeft, rect.BottomLeft);
            Line(g, b.Right, rect.TopRight, rect.BottomRight);

            var text = xls.CellText(row, col);
            if (text.Length == 0) return;
            var font = TextMeasure.Font(format.Font);
            var brush = new XSolidBrush(format.Font.Color.IsAutomatic ? XColors.Black : Color(format.Font.Color));
            var indent = format.Indent * 3 * TextMeasure.CharWidth / 2;
            var inner = new XRect(rect.X + TextMeasure.Padding + indent, rect.Y, Math.Max(1, rect.Width - 2 * TextMeasure.Padding - indent), rect.Height);
            var lines = TextMeasure.Wrap(text, format.Font, format.WrapText ? inner.Width : double.MaxValue);
            var lineHeight = TextMeasure.LineHeight(format.Font);
            var blockHeight = lines.Count * lineHeight;
            var y = format.VAlignment switch
            {
                TVFlxAlignment.top => inner.Y + 1,
                TVFlxAlignment.center => inner.Y + (inner.Height - blockHeight) / 2,
                _ => inner.Bottom - blockHeight - 1,
            };
            var right = format.HAlignment == THFlxAlignment.right
                        || format.HAlignment == THFlxAlignment.general && xls.GetCellValue(row, col) is not string;
            foreach (var line in lines)
            {
                var width = g.MeasureString(line, font).Width;
                var x = format.HAlignment == THFlxAlignment.center ? inner.X + (inner.Width - width) / 2
                    : right ? inner.Right - width : inner.X;
                g.DrawString(line, font, brush, new XPoint(x, y + font.GetHeight() * 0.8));
                y += lineHeight;
            }
        }

        private static void Line(XGraphics g, TFlxOneBorder border, XPoint from, XPoint to)
        {
            if (border.Style == TFlxBorderStyle.None) return;
            var color = border.Color.IsAutomatic ? XColors.Black : Color(border.Color);
            var pen = new XPen(color, border.Style == TFlxBorderStyle.Hair ? 0.25 : 0.5);
            g.DrawLine(pen, from, to);
            if (border.Style == TFlxBorderStyle.Double)
            {
                var dy = from.Y == to.Y ? 1.5 : 0;
                var dx = from.X == to.X ? 1.5 : 0;
                g.DrawLine(pen, from.X + dx, from.Y + dy, to.X + dx, to.Y + dy);
            }
        }

        private static XColor Color(TExcelColor c) => XColor.FromArgb(c.R, c.G, c.B);

        // Header/footer codes: &L &C &R sections, &P page, &N pages, &D date, &T time, &A sheet,
        // &G image, &B bold, &I italic, &"font,style", &nn size, && an ampersand.
        private void DrawHeaderFooter(XGraphics g, string code, bool header, PageLayout layout, int page, int pages, THeaderAndFooterKind kind)
        {
            if (string.IsNullOrEmpty(code)) return;
            var m = xls.GetPrintMargins();
            var sections = new Dictionary<char, StringBuilder> { ['L'] = new(), ['C'] = new(), ['R'] = new() };
            var images = new HashSet<char>();
            var current = 'C';
            var bold = false;
            var size = 220;
            for (var i = 0; i < code.Length; i++)
            {
                if (code[i] != '&' || i + 1 >= code.Length) { sections[current].Append(code[i]); continue; }
                var c = code[++i];
                switch (char.ToUpperInvariant(c))
                {
                    case 'L' or 'C' or 'R': current = char.ToUpperInvariant(c); break;
                    case 'P': sections[current].Append(page); break;
                    case 'N': sections[current].Append(pages); break;
                    case 'D': sections[current].Append(DateTime.Now.ToShortDateString()); break;
                    case 'T': sections[current].Append(DateTime.Now.ToShortTimeString()); break;
                    case 'A': sections[current].Append(xls.SheetName); break;
                    case 'G': images.Add(current); break;
                    case 'B': bold = !bold; break;
                    case '&': sections[current].Append('&'); break;
                    case '"':
                        var end = code.IndexOf('"', i + 1);
                        if (end > i && code[(i + 1)..end].Contains("Bold", StringComparison.OrdinalIgnoreCase)) bold = true;
                        i = end < 0 ? code.Length : end;
                        break;
                    default:
                        if (char.IsDigit(c))
                        {
                            var digits = new string(code.Skip(i).TakeWhile(char.IsDigit).ToArray());
                            size = int.Parse(digits) * 20;
                            i += digits.Length - 1;
                        }
                        break;
                }
            }
            var font = new TFlxFont { Size20 = size, Style = bold ? TFlxFontStyles.Bold : TFlxFontStyles.None };
            var xfont = TextMeasure.Font(font);
            var lineHeight = TextMeasure.LineHeight(font);
            var left = m.Left * 72;
            var right = layout.PaperWidth - m.Right * 72;
            foreach (var (section, text) in sections)
            {
                // Markup in the text (<c>, <span size="11">) is not drawn; entities are decoded.
                var plain = WebUtility.HtmlDecode(System.Text.RegularExpressions.Regex.Replace(text.ToString(), "<[^>]+>", string.Empty));
                var lines = plain.Replace("\r\n", "\n").Split('\n');
                if (lines.All(l => l.Trim().Length == 0) && !images.Contains(section)) continue;
                var y = header ? m.Header * 72 : layout.PaperHeight - m.Footer * 72 - lines.Length * lineHeight;
                var x = left;
                var pos = (header, section) switch
                {
                    (true, 'L') => THeaderAndFooterPos.HeaderLeft, (true, 'C') => THeaderAndFooterPos.HeaderCenter,
                    (true, _) => THeaderAndFooterPos.HeaderRight, (false, 'L') => THeaderAndFooterPos.FooterLeft,
                    (false, 'C') => THeaderAndFooterPos.FooterCenter, _ => THeaderAndFooterPos.FooterRight,
                };
                if (images.Contains(section) && xls.Current.Images.TryGetValue((kind, pos), out var image)
                    || images.Contains(section) && xls.Current.Images.TryGetValue((THeaderAndFooterKind.Default, pos), out image))
                {
                    try
                    {
                        using var stream = new MemoryStream(image);
                        var picture = XImage.FromStream(stream);
                        var h = Math.Min(48, Math.Max(lineHeight * lines.Length, 24));
                        var w = h * picture.PixelWidth / Math.Max(1, picture.PixelHeight);
                        g.DrawImage(picture, x, header ? y : layout.PaperHeight - m.Footer * 72 - h, w, h);
                        x += w + 4;
                    }
                    catch (Exception) { /* an image PDFsharp cannot read is left out */ }
                }
                foreach (var line in lines)
                {
                    var width = g.MeasureString(line, xfont).Width;
                    var lx = section == 'C' ? (layout.PaperWidth - width) / 2 : section == 'R' ? right - width : x;
                    if (line.Length > 0) g.DrawString(line, xfont, XBrushes.Black, new XPoint(lx, y + xfont.GetHeight() * 0.8));
                    y += lineHeight;
                }
            }
        }

        public void Dispose() { }
    }

    /// <summary>The active sheet as an HTML table.</summary>
    public sealed class FlexCelHtmlExport
    {
        private readonly XlsFile xls;

        public FlexCelHtmlExport(XlsFile workbook, bool allowOverwritingFiles) { xls = workbook; }

        public void Export(string htmlPath, string imagesPath)
        {
            var html = new StringBuilder("<!DOCTYPE html>\n<html><head><meta charset=\"utf-8\"><title>")
                .Append(WebUtility.HtmlEncode(xls.SheetName))
                .Append("</title></head><body>\n<table style=\"border-collapse:collapse;font-family:sans-serif;font-size:11pt\">\n");
            var covered = new HashSet<(int, int)>();
            for (var r = 1; r <= xls.RowCount; r++)
            {
                html.Append("<tr>");
                for (var c = 1; c <= xls.ColCount; c++)
                {
                    if (covered.Contains((r, c))) continue;
                    var span = "";
                    if (xls.MergedAt(r, c) is { } m)
                    {
                        for (var rr = m.R1; rr <= m.R2; rr++)
                            for (var cc = m.C1; cc <= m.C2; cc++) covered.Add((rr, cc));
                        span = $" colspan=\"{m.C2 - m.C1 + 1}\" rowspan=\"{m.R2 - m.R1 + 1}\"";
                    }
                    var f = xls.GetCellVisibleFormatDef(r, c);
                    var style = new StringBuilder("padding:2px 4px;vertical-align:top;");
                    if (f.Font.Style.HasFlag(TFlxFontStyles.Bold)) style.Append("font-weight:bold;");
                    if (!f.Font.Color.IsAutomatic) style.Append($"color:#{f.Font.Color.R:X2}{f.Font.Color.G:X2}{f.Font.Color.B:X2};");
                    if (f.FillPattern.Pattern == TFlxPatternStyle.Solid && !f.FillPattern.FgColor.IsAutomatic)
                        style.Append($"background:#{f.FillPattern.FgColor.R:X2}{f.FillPattern.FgColor.G:X2}{f.FillPattern.FgColor.B:X2};");
                    if (f.HAlignment != THFlxAlignment.general) style.Append($"text-align:{f.HAlignment};");
                    if (f.Borders.Bottom.Style != TFlxBorderStyle.None) style.Append("border-bottom:1px solid #999;");
                    html.Append($"<td{span} style=\"{style}\">")
                        .Append(WebUtility.HtmlEncode(xls.CellText(r, c)).Replace("\n", "<br>")).Append("</td>");
                }
                html.Append("</tr>\n");
            }
            html.Append("</table>\n</body></html>\n");
            File.WriteAllText(htmlPath, html.ToString());
        }
    }
}
