/*
 * Wraps text so that it fits a column by measuring candidate strings in a hidden one-sheet FlexCel
 * workbook. Each candidate is written to cell A1, column 1 is autofitted, and the resulting width
 * is compared with 90% of the limit. GetAdjustedText fills lines word by word. A word too wide for
 * a line of its own goes to GetAdjustedLineText, which splits it character by character. All calls
 * on one instance share the workbook, its cell A1 and the format cache.
 */
#nullable enable

using FlexCel.Core;
using FlexCel.XlsAdapter;
using System;
using System.Collections.Generic;
using System.Linq;

namespace MelroLia
{
    public class XMLPrintColumnWidthHelper
    {
        private readonly int BaseCellFormat;
        private XlsFile Sheet = new XlsFile(1, TExcelFileFormat.v2019, true);
        private readonly Dictionary<int, int> _FormatCache = new Dictionary<int, int>();

        public XMLPrintColumnWidthHelper()
        {
            // A4, Portrait
            Sheet.PrintPaperSize = TPaperSize.A4;
            Sheet.PrintLandscape = false;
            Sheet.PrintNumberOfHorizontalPages = 1;
            // Only column 1 is marked for autofit, so each AutofitMarkedRowsAndCols call resizes
            // just the measuring column.
            Sheet.MarkColForAutofit(1, true, 1);

            // 0.6 Zoll seitliche Ränder zum Sicherheitsabstand
            var margins = Sheet.GetPrintMargins();
            margins.Left = 0.6;
            margins.Right = 0.6;
            Sheet.SetPrintMargins(margins);

            // The format of A1 in the fresh sheet; GetCellFormat derives every font-size variant
            // from it.
            BaseCellFormat = Sheet.GetCellVisibleFormat(1, 1);
        }

        // Pro FontSize20 einmalig eine Variante des Formats anlegen, statt fuer
        // jeden Autofit-Versuch ein neues zu registrieren (das waechst die
        // Format-Tabelle unbegrenzt).
        private int GetCellFormat(int fontSize20)
        {
            // Zero or negative keeps the base font size.
            if (fontSize20 <= 0) return BaseCellFormat;
            if (!_FormatCache.TryGetValue(fontSize20, out var cellFormat))
            {
                var format = Sheet.GetFormat(BaseCellFormat);
                format.Font.Size20 = fontSize20;
                cellFormat = Sheet.AddFormat(format);
                _FormatCache[fontSize20] = cellFormat;
            }
            return cellFormat;
        }

        public string GetAdjustedText(int maxColWidth, string text)
        {
            return GetAdjustedText(maxColWidth, text, 0);
        }

        /// Gibt einen umgebrochenen Text zurueck mit dem die Spaltenbreite nicht ueberschritten wird. fontSize20 = FontSize in 1/20tel Punkt (für kleinere Schrift).
        public string GetAdjustedText(int maxColWidth, string text, int fontSize20)
        {
            int cellFormat = GetCellFormat(fontSize20);

            // Splits on single spaces only, so consecutive spaces yield empty words. Text must not
            // be null.
            var words = new Queue<string>(text.Split(' '));
            var lines = new List<string>();

            while (words.Any())
            {
                if (!lines.Any()) lines.Add(string.Empty);

                do
                {
                    // Measures the current line plus the next word. Trim drops the joining space
                    // while the line is still empty.
                    Sheet.SetCellValue(1, 1, (lines.Last() + " " + words.Peek()).Trim(), cellFormat);
                    Sheet.AutofitMarkedRowsAndCols(true, false, 1.1);

                    // The 0.9 factor keeps a 10% reserve: with maxColWidth 5000, a candidate wider
                    // than 4500 is rejected.
                    if (Sheet.GetColWidth(1) > maxColWidth * 0.9)
                    {
                        // A word that overflows an empty line cannot be wrapped at spaces, so it
                        // is split by characters instead.
                        if (string.IsNullOrEmpty(lines.Last()))
                        {
                            // nothing to add to this empty line
                            // check if words[0] fits a linebreaking to be broken up into multiple lines
                            var LongWord = words.Dequeue().Trim();
                            var Replacement = GetAdjustedLineText(maxColWidth, LongWord, fontSize20);
                            // The empty placeholder line is replaced by the split pieces.
                            // Following words continue on the last piece.
                            lines.RemoveAt(lines.Count-1);
                            lines.AddRange(Replacement);
                        }
                        else
                        {
                            // The word stays queued and is measured again against this fresh line.
                            lines.Add(string.Empty);
                        }
                    }
                    else
                    {
                        lines[lines.Count - 1] = (lines.Last() + " " + words.Dequeue()).Trim();
                    }

                } while (words.Any());
            }

            // Lines are joined with CRLF.
            return string.Join("\r\n", lines);
        }

        /// <summary>
        ///  Wenn Werte innerhalb eines Worts gesplittet werden müssen, entstehen andere Rechnungsnummer nach dem Export
        ///  z.B. 2655854448LHNH -> 26558544 48LHNH
        /// </summary>
        public List<string> GetAdjustedLineText(int maxColWidth, string text)
        {
            return GetAdjustedLineText(maxColWidth, text, 0);
        }

        public List<string> GetAdjustedLineText(int maxColWidth, string text, int fontSize20)
        {
            int cellFormat = GetCellFormat(fontSize20);

            // Works per character, for a single word that is too wide on its own.
            var characters = new Queue<char>(text.ToCharArray());
            var lines = new List<string>();

            while (characters.Any())
            {
                // Seeds a line with one character without measuring it, so a line is never left
                // empty even if one character already overflows.
                if (!lines.Any() || string.IsNullOrEmpty(lines.Last())) lines.Add(characters.Dequeue().ToString());

                while (characters.Any())
                {
                    Sheet.SetCellValue(1, 1, lines.Last() + characters.Peek(), cellFormat);
                    Sheet.AutofitMarkedRowsAndCols(true, false, 1.1);

                    // The length check stops an endless run of empty lines. A character that
                    // overflows an empty line is appended anyway.
                    if (Sheet.GetColWidth(1) > maxColWidth * 0.9 && lines.Last().Length > 0)
                    {
                        lines.Add(string.Empty);
                    }
                    else
                    {
                        // Trim strips any leading or trailing whitespace from the growing line.
                        lines[lines.Count - 1] = (lines.Last() + characters.Dequeue()).Trim();
                    }                 
                }
            }

            return lines;
        }
    }
}
