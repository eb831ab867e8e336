/*
 * Lays out an invoice's line-item table on an A4 portrait sheet in a FlexCel workbook and measures
 * the column widths the table needs. TryCreatePrintableXMLFile runs three writing stages in a
 * fixed order: header labels, then line items (or tax rows when there are none), then
 * document-level totals. It autofits after each stage and keeps the widest width seen per column.
 * The line-item stage stores its last row in a field that the totals stage reads to place itself,
 * so the stages must run in this order.
 */
using System.Diagnostics; // für z.B. Debug
using FlexCel.Core;
using FlexCel.XlsAdapter;
using System.Linq;
using Patagames.Pdf.Net;
using Patagames.Pdf.Enums;

namespace MelroLia
{
    public class XMLPrintPositionsHelper
    {
        /// <summary>
        /// Set at the start of each TryCreatePrintableXMLFile call; every formatting method reads
        /// from it, so none of them may run before that assignment.
        /// </summary>
        InvoicePropertyReader invoicePropertyReader;
        /// <summary>
        /// Last row written by FormatLineItems; FormatAllowChargeRows starts two rows below it.
        /// </summary>
        private int rowWithMergedCellsForTotals;
        /// <summary>
        /// One-sheet workbook created once per helper instance; every stage writes into it and
        /// reads widths back from it, and repeated calls reuse the same sheet.
        /// </summary>
        private XlsFile xlsFile = new XlsFile(1, TExcelFileFormat.v2021, true);

        public XMLPrintPositionsHelper()
        {
            // Constructeur par défaut
        }

        /// <summary>
        /// Fills colWidths with one width per column, 1 to 8, in column order, and returns true
        /// whenever it completes.
        /// </summary>
        public bool TryCreatePrintableXMLFile(
            InvoicePropertyReader invoicePropertyReader,
            out List<int> colWidths)
        {
            this.invoicePropertyReader = invoicePropertyReader;
            colWidths = new List<int>();

            // Page setup: A4 portrait, scaled to one page wide, with left and right margins of
            // 0.6.
            xlsFile.PrintPaperSize = TPaperSize.A4;
            xlsFile.PrintLandscape = false;
            xlsFile.PrintNumberOfHorizontalPages = 1;

            var margins = xlsFile.GetPrintMargins();
            margins.Left = 0.6;
            margins.Right = 0.6;
            xlsFile.SetPrintMargins(margins);

            // Column 3 is left out of autofit because it later gets whatever width remains after
            // the other columns are measured.
            var autofitColList = new List<int> { 1, 2, 4, 5, 6, 7, 8 };

            FormatHeaders();

            autofitColList.ForEach(AutoFitAndMarkCols);

            // Autofit after the headers only; these widths are the starting values, and the later
            // stages can only widen them.
            xlsFile.AutofitMarkedRowsAndCols(true, false, 1.1);

            // Erstelle die Spaltenbreiten
            colWidths = autofitColList.Select(ColWidth).ToList();

            FormatLineItems();

            xlsFile.AutofitMarkedRowsAndCols(true, false, 1);

            var colWidthsLine = autofitColList.Select(ColWidth).ToList();

            // Takes the per-column maximum of the header and line-item widths, matched by list
            // index, so both lists must follow autofitColList's order.
            for (int i = 0; i < colWidths.Count; i++)
            {
                colWidths[i] = Math.Max(colWidths[i], colWidthsLine[i]);
            }

            FormatAllowChargeRows();

            xlsFile.AutofitMarkedRowsAndCols(true, false, 1);

            var colWidthsAllowCharge = autofitColList.Select(ColWidth).ToList();

            // Same maximum against the totals stage, so each column keeps the widest of its three
            // measurements.
            for (int i = 0; i < colWidths.Count; i++)
            {
                colWidths[i] = Math.Max(colWidths[i], colWidthsAllowCharge[i]);
            }

            // Column 3 takes what is left of a total of 23500; if the seven measured widths add up
            // to 15000, it gets 8500.
            double sumBig = 23500 - colWidths.Sum();

            // Inserting at index 2 places this width between columns 2 and 4, so the list now
            // holds eight widths in column order.
            colWidths.Insert(2, Convert.ToInt32(sumBig));

            xlsFile.MarkColForAutofit(3, true, 1);

            xlsFile.AutofitMarkedRowsAndCols(true, false, 1);

            return true;
        }

        private void FormatHeaders()
        {
            // Headers go in row 1, one label per column from 1 to 8 as col advances.
            int row = 1, col = 1;

            //Define the default table header style
            TFlxFormat hdrFormat = xlsFile.GetCellVisibleFormatDef(1, 1);
            hdrFormat.HAlignment = THFlxAlignment.left;
            hdrFormat.VAlignment = TVFlxAlignment.top;
            hdrFormat.Font.Style = TFlxFontStyles.Bold;
            hdrFormat.Borders = new TFlxBorders();
            int highlightHdrFormatIdx = xlsFile.AddFormat(hdrFormat);

            // Differs from the left style by a thin border on every side; it is used for the tax
            // and price headers in columns 6 to 8.
            TFlxFormat alignRightFormat = xlsFile.GetCellVisibleFormatDef(1, 1);
            alignRightFormat.HAlignment = THFlxAlignment.right;
            alignRightFormat.VAlignment = TVFlxAlignment.top;
            alignRightFormat.Font.Style = TFlxFontStyles.Bold;
            alignRightFormat.Borders = new TFlxBorders();
            alignRightFormat.Borders.SetAllBorders(TFlxBorderStyle.Thin, TExcelColor.Automatic);
            int alignRightFormatIdx = xlsFile.AddFormat(alignRightFormat);

            // The currency is embedded in both price header labels.
            var currency = invoicePropertyReader.GetPropertyValue(InvoiceProperties.InvoiceCurrency);

            xlsFile.SetCellValue(row, col++, SharedGlobalStrings.dje_LineId(), highlightHdrFormatIdx);
            xlsFile.SetCellValue(row, col++, SharedGlobalStrings.dje_Articlenumber(), highlightHdrFormatIdx);
            xlsFile.SetCellValue(row, col++, SharedGlobalStrings.dje_Description(), highlightHdrFormatIdx);
            xlsFile.SetCellValue(row, col++, SharedGlobalStrings.dje_Quantity(), highlightHdrFormatIdx);
            xlsFile.SetCellValue(row, col++, SharedGlobalStrings.dje_UNECECode(), highlightHdrFormatIdx);
            xlsFile.SetCellValue(row, col++, SharedGlobalStrings.dje_TaxPercent(), alignRightFormatIdx);

            // Unit price label puts the currency between the two label parts, with no separator
            // added.
            string pricePerUnit = $"{SharedGlobalStrings.dje_SellingPricePerUnitExcluding()}" +
                $"{currency}" +
                $"{SharedGlobalStrings.dje_SellingPricePerUnitExcluding2()}";

            xlsFile.SetCellValue(row, col++, pricePerUnit, alignRightFormatIdx);

            xlsFile.SetCellValue(row, col++, SharedGlobalStrings.dje_SellingPricePerLineExcluding() +
                 SharedGlobalStrings.dje_SellingPricePerLineExcluding2() + currency + " " +
                 SharedGlobalStrings.dje_SellingPricePerLineExcluding2()
                , alignRightFormatIdx);
        }

        private void FormatLineItems()
        {
            // Plain left-aligned style with cleared borders for the text columns.
            TFlxFormat hdrFormat = xlsFile.GetCellVisibleFormatDef(1, 1);
            hdrFormat.HAlignment = THFlxAlignment.left;
            hdrFormat.VAlignment = TVFlxAlignment.top;
            hdrFormat.Font.Style = TFlxFontStyles.None;
            hdrFormat.Borders = new TFlxBorders();
            int defaultFormatIdx = xlsFile.AddFormat(hdrFormat);

            // Right-aligned style for the tax and amount columns 6 to 8.
            TFlxFormat alignRightFormat = xlsFile.GetCellVisibleFormatDef(1, 1);
            alignRightFormat.HAlignment = THFlxAlignment.right;
            alignRightFormat.VAlignment = TVFlxAlignment.top;
            alignRightFormat.Font.Style = TFlxFontStyles.None;
            alignRightFormat.Borders = new TFlxBorders();
            int alignRightFormatIdx = xlsFile.AddFormat(alignRightFormat);

            // Items are written from row 1 onward, one row per item.
            int row = 1, col = 1;

            var lineItems = invoicePropertyReader.GetPrintableLineItems();

            foreach (var line in lineItems)
            {
                col = 1;
                xlsFile.SetRowHeight(row, 100);
                // The row number stands in when LineID is null or empty; for example, the third
                // item without an id shows 3.
                xlsFile.SetCellValue(
                            row,
                            col++,
                            !string.IsNullOrEmpty(line.LineID) ? line.LineID : row.ToString(),
                            defaultFormatIdx);

                xlsFile.SetCellValue(row, col++, line.SellerAssignedID, defaultFormatIdx);
                xlsFile.SetCellValue(row, col++, line.Description, defaultFormatIdx);
                xlsFile.SetCellValue(row, col++, line.BilledQuantity, defaultFormatIdx);
                xlsFile.SetCellValue(row, col++, line.UnitCode, defaultFormatIdx);
                xlsFile.SetCellValue(row, col++, XMLPrintHelper.FormatTaxPercent(line.TaxPercent), alignRightFormatIdx);
                xlsFile.SetCellValue(row, col++, XMLPrintHelper.FormatCurrency(line.NetUnitPrice), alignRightFormatIdx);
                // A missing line total is written as 0.
                xlsFile.SetCellValue(row, col++, XMLPrintHelper.FormatCurrency(line.LineTotalAmount ?? 0), alignRightFormatIdx);
                row++;
            }

            // Without line items the table still gets rows: one per tax summary entry, or else a
            // single fallback row.
            if (lineItems.Count == 0)
            {
                var taxSummaries = invoicePropertyReader.GetApplicableTradeTaxSummary();
                if (taxSummaries.Count > 0)
                {
                    // Rows are numbered from 1 by i; Item2 is written as the rate in column 6 and
                    // Item1 as the amount in column 8.
                    int i = 1;
                    foreach (var taxAmount in taxSummaries)
                    {
                        xlsFile.SetCellValue(row, 1, i.ToString(), defaultFormatIdx);
                        xlsFile.SetCellValue(row, 3, SharedGlobalStrings.dje_Taxes(), defaultFormatIdx);
                        xlsFile.SetCellValue(row, 6, XMLPrintHelper.FormatTaxPercent(taxAmount.Item2), alignRightFormatIdx);
                        xlsFile.SetCellValue(row, 8, XMLPrintHelper.FormatCurrency(taxAmount.Item1), alignRightFormatIdx);
                        row++;
                        i++;
                    }

                }
                else
                {
                    // Fallback row numbered 1; the tax basis total goes in column 8 only when it
                    // is non-empty.
                    xlsFile.SetCellValue(row, 1, "1", defaultFormatIdx);
                    xlsFile.SetCellValue(row, 3, SharedGlobalStrings.dje_Taxes(), defaultFormatIdx);

                    var taxAmount = invoicePropertyReader.GetPropertyValue(InvoiceProperties.TaxBasisTotalAmount);
                    if (!string.IsNullOrEmpty(taxAmount))
                        xlsFile.SetCellValue(row, 8, taxAmount, alignRightFormatIdx);
                    row++;
                }
            }

            // save the row number where the merged cells will be located
            this.rowWithMergedCellsForTotals = row - 1;
        }

        private void FormatAllowChargeRows()
        {
            // With three line items the field is 3, so row starts at 5; that row becomes a spacer,
            // and the first total lands in row 6.
            int row = rowWithMergedCellsForTotals + 2;

            // Right-aligned style without borders for ordinary totals.
            TFlxFormat hdrFormat = xlsFile.GetCellVisibleFormatDef(1, 1);
            hdrFormat.HAlignment = THFlxAlignment.right;
            hdrFormat.VAlignment = TVFlxAlignment.top;
            hdrFormat.Font.Style = TFlxFontStyles.None;
            hdrFormat.Borders = new TFlxBorders();
            int defaultFormatIdx = xlsFile.AddFormat(hdrFormat);

            // Same alignment with a thin top border, used for the first subtotal and for the
            // amount due.
            TFlxFormat textFormat = xlsFile.GetCellVisibleFormatDef(1, 1);
            textFormat.HAlignment = THFlxAlignment.right;
            textFormat.VAlignment = TVFlxAlignment.top;
            textFormat.Font.Style = TFlxFontStyles.None;
            textFormat.Borders = new TFlxBorders();
            textFormat.Borders.Top = new TFlxOneBorder(TFlxBorderStyle.Thin, TExcelColor.Automatic);
            int highlightFormatIdx = xlsFile.AddFormat(textFormat);

            xlsFile.SetRowHeight(row++, 100);

            // display a row if these exists
            AddMergedCell(SharedGlobalStrings.dje_SumWithoutAllowChargeAndTaxes(), InvoiceProperties.LineTotalAmount,
                highlightFormatIdx);

            // Each call writes at most one row; a missing or zero total is skipped without leaving
            // a gap, because row only advances when a value is written.
            AddMergedCell(SharedGlobalStrings.dje_SumAllowancesAtDocumentLevel(), InvoiceProperties.AllowanceTotalAmount,
                defaultFormatIdx);

            AddMergedCell(SharedGlobalStrings.dje_SumChargesAtDocumentLevel(), InvoiceProperties.ChargeTotalAmount,
                defaultFormatIdx);

            AddMergedCell(SharedGlobalStrings.dje_SumWithoutAllowChargeAndTaxes_2(), InvoiceProperties.TaxBasisTotalAmount,
                defaultFormatIdx);

            AddMergedCell(SharedGlobalStrings.dje_SumWithoutAllowChargeAndTaxes_3(), InvoiceProperties.TaxTotalAmount,
                defaultFormatIdx);

            AddMergedCell(SharedGlobalStrings.dje_SumInvoiceAllowChargeIncludingTaxes(), InvoiceProperties.GrandTotalAmount,
                defaultFormatIdx);

            AddMergedCell(SharedGlobalStrings.dje_ChargesAtDocumentLevel(), InvoiceProperties.TotalPrepaidAmount,
                defaultFormatIdx);

            AddMergedCell(SharedGlobalStrings.dje_Rounding(), InvoiceProperties.RoundingAmount,
                defaultFormatIdx);

            // Sets the height of the current row and skips it, leaving one short row between the
            // totals above and the amount due.
            xlsFile.SetRowHeight(row++, 100);
            AddMergedCell(SharedGlobalStrings.dje_DueDateRequiredPaymentAmount(), InvoiceProperties.DuePayableAmount, highlightFormatIdx);

            // Final style keeps A1's format but has only a double top border.
            TFlxFormat topBorderOnlyFormat = xlsFile.GetCellVisibleFormatDef(1, 1);
            topBorderOnlyFormat.Borders = new TFlxBorders();
            topBorderOnlyFormat.Borders.Top = new TFlxOneBorder(TFlxBorderStyle.Double, TExcelColor.Automatic);
            int highlightFormatIdx_final = xlsFile.AddFormat(topBorderOnlyFormat);

            // Skips one more short row, so the double-bordered line sits one row below the amount
            // due.
            xlsFile.SetRowHeight(row++, 100);
            // Empty cells in all eight columns carry the border across the full table width.
            for (int col = 1; col <= 8; col++)
            {
                xlsFile.SetCellValue(row, col, string.Empty, highlightFormatIdx_final);
            }

            // Local function that shares row with the enclosing method; it writes the value with
            // the currency appended in column 8 and advances row itself.
            void AddMergedCell(string label, InvoiceProperties property, int formatIdx)
            {
                var value = invoicePropertyReader.GetPropertyValue(property);

                if (value != null && !string.IsNullOrEmpty(value))
                {
                    // Skips values whose digits are all zero, such as 0.00; a value with no digits
                    // at all is skipped too, because All is true on an empty sequence.
                    if (!value.Where(char.IsDigit).All(c => c == '0'))
                    {
                        var currency = invoicePropertyReader.GetPropertyValue(InvoiceProperties.InvoiceCurrency);

                        // With value 12.50 and currency EUR, the cell reads "12.50 EUR".
                        xlsFile.SetCellValue(row++, 8, (value + " " + currency), formatIdx);
                    }
                }
            }
        }

        /// <summary>
        /// Method-group target for ForEach over the list of autofit columns.
        /// </summary>
        private void AutoFitAndMarkCols(int i)
        {
            xlsFile.MarkColForAutofit(i, true, 1);
        }

        /// <summary>
        /// Reads a column's current width, used after each autofit pass.
        /// </summary>
        private int ColWidth(int i)
        {
            return xlsFile.GetColWidth(i);
        }
    }
}
