/*
 * Builds a one-sheet A4 workbook from the current invoice data and exports it as a PDF into a new
 * temporary folder. TryCreatePrintableXMLFile locks the shared invoice reader, and
 * TryCreatePrintableXMLFileInternal then sets the column widths and calls the row-writing Setup
 * methods from top to bottom. Each of those methods writes its block from a given row and returns
 * how many rows it used, so the next block starts below it. The seller and buyer blocks share the
 * rows from row 1 side by side, and the later blocks use all eight columns. The page header,
 * footer, print area and repeated title rows are set after the content, so the page breaks can be
 * checked against the item rows. The static helpers format amounts, percentages, item texts,
 * reference notes and the continuation-page header, and they never touch the workbook.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using FlexCel.Core;
using FlexCel.Render;
using FlexCel.XlsAdapter;
using Newtonsoft.Json;

namespace MelroLia
{
    public class XMLPrintHelper
    {
        /// <summary>
        /// Texts that GetIsLeadingIntroNote searches for in a note line. The line is lower-cased
        /// before the search and these entries are not, so a marker can only match if its own text
        /// is lower case. When the first header note matches, that line is moved above the document
        /// title and left out of the closing notes area.
        /// </summary>
        private static readonly string[] cInvoiceNoteHeaderMarkers =
        {
            dje_zT4FDWNJ2LGM6Y7KLQ3JSGDZ9W3XUN9667S_ejd.dje_zUDCQ73NU_ejd(1760412152),
            dje_zT4FDWNJ2LGM6Y7KLQ3JSGDZ9W3XUN9667S_ejd.dje_zUDCQ73NU_ejd(1760411662),
            dje_zT4FDWNJ2LGM6Y7KLQ3JSGDZ9W3XUN9667S_ejd.dje_zUDCQ73NU_ejd(1760411682),
            dje_zT4FDWNJ2LGM6Y7KLQ3JSGDZ9W3XUN9667S_ejd.dje_zUDCQ73NU_ejd(1760411697),
            dje_zT4FDWNJ2LGM6Y7KLQ3JSGDZ9W3XUN9667S_ejd.dje_zUDCQ73NU_ejd(1760411718),
            dje_zT4FDWNJ2LGM6Y7KLQ3JSGDZ9W3XUN9667S_ejd.dje_zUDCQ73NU_ejd(1760411736),
            dje_zT4FDWNJ2LGM6Y7KLQ3JSGDZ9W3XUN9667S_ejd.dje_zUDCQ73NU_ejd(1760411752),
            dje_zT4FDWNJ2LGM6Y7KLQ3JSGDZ9W3XUN9667S_ejd.dje_zUDCQ73NU_ejd(1760411770)
        };

        /// <summary>
        /// Subfolder under AppData.GetTempDirectory() that holds one randomly named folder per
        /// exported PDF.
        /// </summary>
        public const string cVisualizationTempFolderName = "ELRENEXVisualization";
        
        /// <summary>
        /// Reader singleton captured for each build. The public entry point holds
        /// InvoicePropertyReader.SyncRoot while it is read.
        /// </summary>
        private InvoicePropertyReader mInvoiceReader;
        /// <summary>
        /// User page header texts. This is never null during a build, because a null argument is
        /// replaced by a default instance.
        /// </summary>
        private TaskSettingsPrint.AdditionalXMLPrintSettings mAdditionalXMLSettings;
        
        /// <summary>
        /// Cached sums of column widths, set once per build from the widths list before any block
        /// is written. The text wrapping in the Setup methods measures against these values, so
        /// each one must match the columns its block merges.
        /// </summary>
        private int mDescriptionColumnWidth;
        private int mQuantityColumnWidth;
        private int mTaxColumnWidth;
        private int mPositionColumnWidth;
        private int mNameDescriptionColumnWidth;
        private int mTotalPrintableWidth;
        /// <summary>
        /// One workbook per helper instance. Every Setup method and the PDF export work on this
        /// single sheet.
        /// </summary>
        private XlsFile mXls = new XlsFile(1, TExcelFileFormat.v2021, true);
        /// <summary>
        /// Wraps a text to a given width. Every caller splits the result on
        /// InvoiceOptions.Separator and writes one piece per row.
        /// </summary>
        private readonly XMLPrintColumnWidthHelper mColumnWidthHelper = new XMLPrintColumnWidthHelper();
        /// <summary>
        /// Layout switches read during the build. RepeatFullHeader chooses between repeating the
        /// heading rows and a separate continuation-page header; the item code also reads the
        /// wide-text and small-font choices.
        /// </summary>
        private VisualizationLayout mVisualizationLayout = new VisualizationLayout();

        public XMLPrintHelper()
        {
        }

        /// <summary>
        /// Used for the item price and total columns and for the per-rate lines in the summary
        /// block.
        /// </summary>
        public static string FormatCurrency(decimal value)
        {
            // Format to two decimals and strip trailing fractional zeros only.
            // Integer amounts keep their two zero decimals (e.g. 100.00 stays as-is).
            string text = value.ToString("0.00");
            // Counts the digits after the last non-digit, scanning from the end. With the fixed
            // two-decimal format, 1234.5 becomes 1234.50 and the count is 2. The format uses the
            // current culture, so the separator may be a comma, which is also a non-digit.
            int fractionDigits = 0;
            foreach (var ch in text.Reverse())
            {
                if (!char.IsDigit(ch)) break;
                fractionDigits++;
            }

            // Removes only zeros and never goes below two fraction digits, so a text such as 12.50
            // keeps its zero.
            while (fractionDigits > 2 && text.EndsWith("0"))
            {
                text = text.Substring(0, text.Length - 1);
                fractionDigits--;
            }
            return text;
        }

        /// <summary>
        /// Returns a tax percentage with trailing zero decimals removed (e.g. 19.00 becomes 19)
        /// </summary>
        public static string FormatTaxPercent(decimal taxPercent)
        {
            // Uses the current-culture format with at most two optional decimals: 19.5 gives 19.5%
            // and 7.25 gives 7.25%. A third decimal is rounded away.
            return taxPercent.ToString("0.##") + "%";
        }

        /// <summary>
        /// Decides whether the first header note line is an introduction. SetupInvoiceNotesArea
        /// prints such a line above the title, and SetupPaymentAndNotesArea then leaves it out.
        /// Null or blank lines never qualify.
        /// </summary>
        public static bool GetIsLeadingIntroNote(string noteLine)
        {
            if (string.IsNullOrWhiteSpace(noteLine))
                return false;

            // A marker counts anywhere in the line, not only at its start.
            string normalizedLine = noteLine.ToLowerInvariant();
            return cInvoiceNoteHeaderMarkers.Any(marker => normalizedLine.Contains(marker));
        }

        /// <summary>
        /// Passes a null layout, which the overload below replaces with
        /// VisualizationLayout.FromOptions().
        /// </summary>
        public bool TryCreatePrintableXMLFile(TaskSettingsPrint.AdditionalXMLPrintSettings additionalXMLSettings, out string pathToPDFFile, out string errorMsg)
        {
            return TryCreatePrintableXMLFile(additionalXMLSettings, null, out pathToPDFFile, out errorMsg);
        }

        public bool TryCreatePrintableXMLFile(TaskSettingsPrint.AdditionalXMLPrintSettings additionalXMLSettings,
            VisualizationLayout layout, out string pathToPDFFile, out string errorMsg)
        {
            // The whole build holds InvoicePropertyReader.SyncRoot. Any other code that locks the
            // same object therefore waits until every property read and the export are done.
            lock (InvoicePropertyReader.SyncRoot)
            {
                return TryCreatePrintableXMLFileInternal(additionalXMLSettings, layout ?? VisualizationLayout.FromOptions(), out pathToPDFFile, out errorMsg);
            }
        }

        /// <summary>
        /// Builds the sheet from top to bottom and exports it. It returns true only after the PDF
        /// export finishes; on any exception it returns false with errorMsg set.
        /// </summary>
        private bool TryCreatePrintableXMLFileInternal(TaskSettingsPrint.AdditionalXMLPrintSettings additionalXMLSettings,
            VisualizationLayout layout, out string pathToPDFFile, out string errorMsg)
        {
            // The Setup methods read these three fields, so they must be assigned before any of
            // them runs.
            mInvoiceReader = InvoicePropertyReader.Instance;
            mAdditionalXMLSettings = additionalXMLSettings ?? new TaskSettingsPrint.AdditionalXMLPrintSettings();
            mVisualizationLayout = layout ?? new VisualizationLayout();

            // The outputs start empty. A failure before the export path is chosen therefore leaves
            // an empty path.
            pathToPDFFile = string.Empty;
            errorMsg = string.Empty;

            bool success = false;
            try
            {
                // A4 portrait, scaled to one page wide and any number of pages tall. The left and
                // right margins are 0.6 inch.
                mXls.PrintPaperSize = TPaperSize.A4;
                mXls.PrintLandscape = false;
                mXls.PrintNumberOfHorizontalPages = 1;
                var margins = mXls.GetPrintMargins();
                margins.Left = 0.6;
                margins.Right = 0.6;
                mXls.SetPrintMargins(margins);

                // Supplies one width per sheet column, with index 0 for column 1. At least three
                // entries are needed for the read at index 2 below; a shorter list throws and ends
                // in the catch block.
                var helper = new XMLPrintPositionsHelper();
                helper.TryCreatePrintableXMLFile(mInvoiceReader, out var columnWidths);

                for (int i = 1; i <= columnWidths.Count; i++)
                {
                    mXls.SetColWidth(i, columnWidths[i - 1]);
                }

                // Derived widths. For eight columns of 1000 each: position (column 3) = 1000, name
                // (columns 3–8) = 6000, quantity (columns 2–8) = 7000, tax (columns 1–3) = 3000,
                // description (columns 4–8) = 5000, total = 8000. The left header side merges
                // columns 1–3 and the right side merges columns 4–8, which matches the tax and
                // description widths.
                mPositionColumnWidth = columnWidths[2];
                mNameDescriptionColumnWidth = columnWidths.Skip(2).Sum();
                mQuantityColumnWidth = columnWidths.Skip(1).Sum();
                mTaxColumnWidth = columnWidths.Take(3).Sum();
                mDescriptionColumnWidth = columnWidths.Skip(3).Sum();
                mTotalPrintableWidth = columnWidths.Sum();

                // The seller block (columns 4–8) and the buyer block (columns 1–3) both start at
                // row 1 and share rows, so the taller block decides where the next block begins.
                int sellerRows = SetupHeaderInformation();
                int buyerRows = SetupBuyerHeaderInformation();
                int row = Math.Max(sellerRows, buyerRows);
                // Both counts include rows 1 and 2, so the last used row equals the count. Adding
                // 3 leaves two blank rows. Example: 9 seller rows and 7 buyer rows put the
                // reference block at row 12.
                row += 3;
                // The reference block's count leaves out its closing border row, so row now points
                // at that border row. SetupInvoiceNotesArea starts one row later and counts the
                // border row as its first row.
                row += SetupInvoiceReferenceInformation(row);
                row += SetupInvoiceNotesArea(row);
                
                // The single heading row returns 1. The value is kept in totalRow so the heading
                // row can be found again when the print titles are set.
                int totalRow = SetupLineItemHeader(row);
                row += totalRow;

                // Both copies hold the first item row; the heading row is the one above it.
                int printableLineItemsRow = row;
                int positionallyRelevanItemsStartRow = row;
                int postionallyRelevanItemsCount = SetupPositionallyRelevantLineItems(row);
                row += postionallyRelevanItemsCount;

                row += SetupPrintedSummaries(row);
                // Leaves four rows of gap between the totals block and the payment and notes
                // block.
                row += 4;
                row += SetupPaymentAndNotesArea(row);

                // These must run before SetupRowsToRepeatAtTopOfEachPage, because that method
                // copies the current default header and footer into the first-page ones.
                SetupPageHeader();
                SetupPageFooter();

                // Without a full repeated header, continuation pages get a compact page header of
                // their own.
                if (!mVisualizationLayout.RepeatFullHeader)
                {
                    SetupRowsToRepeatAtTopOfEachPage();
                }

                // The print area covers whole rows from 1 to the last used row. Math.Max keeps a
                // valid "$1:$1" range for an empty sheet.
                mXls.SetNamedRange(new TXlsNamedRange(TXlsNamedRange.GetInternalName(InternalNameRange.Print_Area), 1, 0, "$1:$" + Math.Max(1, mXls.RowCount)));

                // Equals the heading row, because exactly one heading row was written. For
                // example, items starting at row 21 give 20.
                var relevantRowsStart = positionallyRelevanItemsStartRow - totalRow;
                if (!mVisualizationLayout.RepeatFullHeader)
                {
                    // Provisional print titles, set before the page breaks are computed. Both row
                    // numbers joined here equal the heading row.
                    SetRepetitionIfNeeded(relevantRowsStart + dje_zT4FDWNJ2LGM6Y7KLQ3JSGDZ9W3XUN9667S_ejd.dje_zUDCQ73NU_ejd(1760332175) + (printableLineItemsRow - 1));
                }
                else
                {
                    // Full-header mode uses "$" plus the heading row, for example "$20".
                    SetRepetitionIfNeeded("$" + (printableLineItemsRow - 1));
                }
                // Page breaks are computed with the provisional titles in place. The scan below
                // then looks for a break between item rows.
                mXls.AutoPageBreaks();
                
                // Check if we have horizontal page breaks in our positionally relevant lines.
                // If we have horizontal page breaks in our repeated information, we don't want to repeat more.
                bool horizontalPageBreakFound = false;
                for (int line = positionallyRelevanItemsStartRow; line < positionallyRelevanItemsStartRow + postionallyRelevanItemsCount && !horizontalPageBreakFound; line++)
                {
                    horizontalPageBreakFound = mXls.HasHPageBreak(line);
                }
                
                // The titles are replaced only when all items fit without a break. Full-header
                // mode moves the start to the row above the heading (heading 20 gives "$19"), and
                // the other mode passes null, which removes Print_Titles. When a break exists, the
                // provisional titles stay.
                if (!horizontalPageBreakFound)
                {
                    string repetitionString = mVisualizationLayout.RepeatFullHeader
                        ? "$" + (printableLineItemsRow - 1 - totalRow)
                        : null;
                    SetRepetitionIfNeeded(repetitionString);
                }

                var rep = new FlexCelPdfExport(mXls, true);
                try
                {
                    string invoiceYear = mInvoiceReader.GetPropertyValue(InvoiceProperties.InvoiceYear);
                    string invoiceMonth = mInvoiceReader.GetPropertyValue(InvoiceProperties.InvoiceMonth);
                    string invoiceDay = mInvoiceReader.GetPropertyValue(InvoiceProperties.InvoiceDay);
                    string sellerName = mInvoiceReader.GetPropertyValue(InvoiceProperties.SellerName);
                    // Builds the file name from the invoice year, month, day and seller name as
                    // returned. Empty values leave bare hyphens and spaces.
                    string name = $"{invoiceYear}-{invoiceMonth}-{invoiceDay} - {sellerName} - Visualisierung.pdf";
                    // Replaces each character that is not allowed in file names with a hyphen, so
                    // a seller "A/B" gives "A-B".
                    foreach (char invalidChar in Path.GetInvalidFileNameChars())
                    {
                        name = name.Replace(invalidChar, '-');
                    }

                    // Uses the first 8 hex characters of a new GUID (the "N" format has no
                    // hyphens). Each export gets its own folder, so equal file names from separate
                    // calls do not overwrite each other.
                    string pdfDirectory = Path.Combine(AppData.GetTempDirectory(), cVisualizationTempFolderName, Guid.NewGuid().ToString("N").Substring(0, 8));
                    Directory.CreateDirectory(pdfDirectory);
                    // The path is assigned before Export. If Export throws, the catch still leaves
                    // this path in the output, so callers must rely on the return value.
                    pathToPDFFile = Path.Combine(pdfDirectory, name);

                    rep.Export(pathToPDFFile);
                }
                finally
                {
                    // Disposing in finally releases the exporter even when Export throws; the
                    // exception still reaches the catch below.
                    rep.Dispose();
                }

                success = true;
            }
            catch (Exception ex)
            {
                // Every exception from layout or export ends here. The message is returned, the
                // full exception is logged through ErrorLog.Instance, and the method returns
                // false.
                errorMsg = ex.Message;
                ErrorLog.Instance.Add(new ErrorLogItem(ex, string.Empty));
            }

            return success;
        }

        /// <summary>
        /// Sets or removes the sheet's Print_Titles name on sheet 1. A non-null range becomes "=" +
        /// range + ":$1048576", so "$20" gives "=$20:$1048576". Null removes the name.
        /// </summary>
        private void SetRepetitionIfNeeded(string aRange)
        {
            var name = TXlsNamedRange.GetInternalName(InternalNameRange.Print_Titles);
            if (aRange != null)
            {
                mXls.SetNamedRange(new TXlsNamedRange(name, 1, 0, "="+aRange+":$1048576"));
            }
            else
            {
                // Deletes from the highest index down, so removing an entry does not shift the
                // indices still to be visited.
                for (int i = mXls.NamedRangeCount; i >= 1; i--)
                {
                    if (mXls.GetNamedRange(i).Name == name)
                        mXls.DeleteNamedRange(i);
                }
            }
        }

        /// <summary>
        /// Joins two alternative text parts without repeating duplicated spaces
        /// and without leaving a dangling separator when one part is empty.
        /// </summary>
        private static string CombineTextParts(string aFirstPart, string aFirstHelperText, string aSecondHelperText)
        {
            // Example: ("DE", "12345", "Berlin") gives "DE 12345 Berlin", ("", "12345", "") gives
            // "12345", and ("DE", "", "") gives "DE". Whitespace-only first parts count as empty.
            var secondPart = (aFirstHelperText + " " + aSecondHelperText).Trim();
            if (string.IsNullOrWhiteSpace(aFirstPart))
                return secondPart;
            if (string.IsNullOrWhiteSpace(secondPart))
                return aFirstPart.Trim();
            return aFirstPart.Trim() + " " + secondPart;
        }

        /// <summary>
        /// Writes the seller block in columns 4–8 from row 1. It returns the number of rows the
        /// block spans, including the heading row and the spacer row.
        /// </summary>
        private int SetupHeaderInformation()
        {
            int result = 0;

            // Starts from the visible format of cell A1, so the font and size match the sheet
            // default. Only alignment, style, colour and borders change.
            var invoiceIDFormat = mXls.GetCellVisibleFormatDef(1, 1);
            invoiceIDFormat.HAlignment = THFlxAlignment.right;
            invoiceIDFormat.VAlignment = TVFlxAlignment.top;
            invoiceIDFormat.Font.Style = TFlxFontStyles.Bold;
            invoiceIDFormat.Font.Color = TExcelColor.FromArgb(89, 89, 89);
            invoiceIDFormat.Borders = new TFlxBorders();
            invoiceIDFormat.Borders.Top = new TFlxOneBorder(TFlxBorderStyle.Hair, TExcelColor.Automatic);
            int invoiceIDFormatIndex = mXls.AddFormat(invoiceIDFormat);
            int rowIndex = 1;
            mXls.MergeCells(rowIndex, 8, rowIndex, 8);
            mXls.SetCellValue(rowIndex, 8, SharedGlobalStrings.dje_z8TD299VDQHDK4RQUHKYHX_ejd(), invoiceIDFormatIndex);

            // Columns 4–7 get the same format but no text, so the hair top border runs across
            // columns 4–8 while the heading sits in column 8.
            for (int columnIndex = 4; columnIndex < 8; columnIndex++)
            {
                mXls.SetCellValue(rowIndex, columnIndex, string.Empty, invoiceIDFormatIndex);
            }

            // Row 2 is a thin spacer. Its height of 40 twentieths of a point gives 2 pt.
            mXls.SetRowHeight(rowIndex + 1, 40);
            rowIndex += 2;
            result += 2;

            // Reuses the same format object without bold, colour or border and adds it as a new
            // format. The earlier index keeps its look for row 1.
            invoiceIDFormat.Font.Style = TFlxFontStyles.None;
            invoiceIDFormat.Font.Color = TExcelColor.Automatic;
            invoiceIDFormat.Borders = new TFlxBorders();
            invoiceIDFormatIndex = mXls.AddFormat(invoiceIDFormat);

            // The seller name row is always attempted. An empty name wraps to no pieces and adds
            // no row.
            result += SetupRightSideHeaderText(ref rowIndex, mInvoiceReader.GetPropertyValue(InvoiceProperties.SellerName), invoiceIDFormatIndex);

            var sellerStreet = mInvoiceReader.GetPropertyValue(InvoiceProperties.SellerStreet);
            if (!string.IsNullOrWhiteSpace(sellerStreet))
            {
                result += SetupRightSideHeaderText(ref rowIndex, sellerStreet, invoiceIDFormatIndex);
            }

            /* countryID + postCode + " " + city */
            var sellerLocationLine = CombineTextParts(
                mInvoiceReader.GetPropertyValue(InvoiceProperties.SellerCountryID),
                mInvoiceReader.GetPropertyValue(InvoiceProperties.SellerPostcode),
                mInvoiceReader.GetPropertyValue(InvoiceProperties.SellerCity));

            if (!string.IsNullOrWhiteSpace(sellerLocationLine))
            {
                result += SetupRightSideHeaderText(ref rowIndex, sellerLocationLine, invoiceIDFormatIndex);
            }

            // Tracks, across the local function calls, whether the blank row before the first ID
            // or contact field has been inserted. Fields with empty values insert nothing, so when
            // none are set no gap appears.
            bool headerHeadlineWritten = false;
            AddHeaderField(SharedGlobalStrings.dje_zESJC38C4W6MJQKA_ejd(), InvoiceProperties.SellerVATaxRegistration);
            AddHeaderField(SharedGlobalStrings.dje_zHRDRSDMZJGGEKQZX99F4DEYEBZ6A_ejd(), InvoiceProperties.SellerFCTaxRegistration);
            AddHeaderField(SharedGlobalStrings.dje_zXUECE6PBAKTPPGYL6YNQZH95G2J88X78X3_ejd(), InvoiceProperties.SellerId);

            AddHeaderField(SharedGlobalStrings.dje_zW8UVEQVT4CSJE4VY9296F_ejd(), InvoiceProperties.SellerContactName);
            AddHeaderField(SharedGlobalStrings.dje_z6M48GBFFTM3E5WZ_ejd(), InvoiceProperties.SellerContactEmailAddress);
            AddHeaderField(SharedGlobalStrings.dje_zWWB5KUXPVPSRKR2_ejd(), InvoiceProperties.SellerContactTelephone);

            return result;

            // Adds a label and value row. Example: name, street and location fill rows 3–5 (result
            // 5); then a VAT id and an email add one blank row and two text rows, for a result of
            // 8.
            void AddHeaderField(string labelText, InvoiceProperties property)
            {
                var propertyValue = mInvoiceReader.GetPropertyValue(property);
                if (string.IsNullOrWhiteSpace(propertyValue))
                    return;

                if (!headerHeadlineWritten)
                {
                    rowIndex++;
                    result++;
                    headerHeadlineWritten = true;
                }

                // The joined text may wrap, so one field can add several rows.
                result += SetupRightSideHeaderText(ref rowIndex, labelText + dje_zT4FDWNJ2LGM6Y7KLQ3JSGDZ9W3XUN9667S_ejd.dje_zUDCQ73NU_ejd(1760345804) + propertyValue, invoiceIDFormatIndex);
            }
        }

        /// <summary>
        /// Mirrors the seller block for the buyer in columns 1–3, with the heading merged across
        /// those columns. It returns the rows spanned, counted the same way.
        /// </summary>
        private int SetupBuyerHeaderInformation()
        {
            int result = 0;

            var buyerFormat = mXls.GetCellVisibleFormatDef(1, 1);
            buyerFormat.HAlignment = THFlxAlignment.left;
            buyerFormat.VAlignment = TVFlxAlignment.top;
            buyerFormat.Font.Style = TFlxFontStyles.Bold;
            buyerFormat.Font.Color = TExcelColor.FromArgb(89, 89, 89);
            buyerFormat.Borders = new TFlxBorders();
            buyerFormat.Borders.Top = new TFlxOneBorder(TFlxBorderStyle.Hair, TExcelColor.Automatic);
            int buyerFormatIndex = mXls.AddFormat(buyerFormat);
            int rowIndex = 1;
            mXls.MergeCells(rowIndex, 1, rowIndex, 3);
            mXls.SetCellValue(rowIndex, 1, SharedGlobalStrings.dje_qTHSCR2LREXCF9DCGJQE4G5Q2ND56XTG282QTXKPPM3JUL6FLKAPQ_ejd(), buyerFormatIndex);

            // Columns 2–3 get the heading format without text, so the hair top border spans the
            // whole left side.
            for (int columnIndex = 2; columnIndex <= 3; columnIndex++)
            {
                mXls.SetCellValue(rowIndex, columnIndex, string.Empty, buyerFormatIndex);
            }

            // Row 2 gets the same 2 pt spacer height that the seller block sets.
            mXls.SetRowHeight(rowIndex + 1, 40);
            rowIndex += 2;
            result += 2;

            buyerFormat.Font.Style = TFlxFontStyles.None;
            buyerFormat.Font.Color = TExcelColor.Automatic;
            buyerFormat.Borders = new TFlxBorders();
            buyerFormatIndex = mXls.AddFormat(buyerFormat);

            result += SetupLeftSideHeaderText(ref rowIndex, mInvoiceReader.GetPropertyValue(InvoiceProperties.BuyerName), buyerFormatIndex);

            var buyerStreet = mInvoiceReader.GetPropertyValue(InvoiceProperties.BuyerStreet);
            if (!string.IsNullOrWhiteSpace(buyerStreet))
            {
                result += SetupLeftSideHeaderText(ref rowIndex, buyerStreet, buyerFormatIndex);
            }

            var buyerLocationLine = CombineTextParts(
                mInvoiceReader.GetPropertyValue(InvoiceProperties.BuyerCountryID),
                mInvoiceReader.GetPropertyValue(InvoiceProperties.BuyerPostcode),
                mInvoiceReader.GetPropertyValue(InvoiceProperties.BuyerCity));

            if (!string.IsNullOrWhiteSpace(buyerLocationLine))
            {
                result += SetupLeftSideHeaderText(ref rowIndex, buyerLocationLine, buyerFormatIndex);
            }

            bool headerHeadlineWritten = false;
            AddHeaderField(SharedGlobalStrings.dje_zESJC38C4W6MJQKA_ejd(), InvoiceProperties.BuyerVATaxRegistration);
            AddHeaderField(SharedGlobalStrings.dje_zGVJY8KM57W7SRV2WAGESKZ2Z47LQ_ejd(), InvoiceProperties.BuyerId);
            AddHeaderField(SharedGlobalStrings.dje_z3TWU23EEJMUG8ZGSQNBPH2TTN59Q_ejd(), InvoiceProperties.BuyerContactName);
            AddHeaderField(SharedGlobalStrings.dje_z6M48GBFFTM3E5WZ_ejd(), InvoiceProperties.BuyerContactEmailAddress);
            AddHeaderField(SharedGlobalStrings.dje_zWWB5KUXPVPSRKR2_ejd(), InvoiceProperties.BuyerContactTelephone);
            AddHeaderField(SharedGlobalStrings.dje_zDMVD927HWRM8B4P5YS7TV2CQANMQ_ejd(), InvoiceProperties.AccountingAccount);
            // The buyer reference label is built from two labels joined by a fixed text.
            AddHeaderField(SharedGlobalStrings.dje_zUZTG8R52VCS5UZ5BRKW3Q_ejd() + dje_zT4FDWNJ2LGM6Y7KLQ3JSGDZ9W3XUN9667S_ejd.dje_zUDCQ73NU_ejd(1760343866) + SharedGlobalStrings.dje_zN374GJ4G7QRDBN87CWQLQ_ejd(), InvoiceProperties.BuyerReference);

            return result;

            void AddHeaderField(string labelText, InvoiceProperties property)
            {
                var propertyValue = mInvoiceReader.GetPropertyValue(property);
                if (string.IsNullOrWhiteSpace(propertyValue))
                    return;

                if (!headerHeadlineWritten)
                {
                    rowIndex++;
                    result++;
                    headerHeadlineWritten = true;
                }

                result += SetupLeftSideHeaderText(ref rowIndex, labelText + dje_zT4FDWNJ2LGM6Y7KLQ3JSGDZ9W3XUN9667S_ejd.dje_zUDCQ73NU_ejd(1760345804) + propertyValue, buyerFormatIndex);
            }
        }

        /// <summary>
        /// Writes the invoice references on the left and the invoice dates on the right,
        /// closed by a separator line below the longer of both columns.
        /// </summary>
        private int SetupInvoiceReferenceInformation(int startingRow)
        {
            // The left and right columns count their own rows, and the block height is the larger
            // count.
            int leftRows = 0;
            int rightRows = 0;
            string separator = dje_zT4FDWNJ2LGM6Y7KLQ3JSGDZ9W3XUN9667S_ejd.dje_zUDCQ73NU_ejd(1760345804);

            var referenceFormat = mXls.GetCellVisibleFormatDef(1, 1);
            referenceFormat.HAlignment = THFlxAlignment.left;
            referenceFormat.VAlignment = TVFlxAlignment.top;
            referenceFormat.Font.Style = TFlxFontStyles.None;
            referenceFormat.Borders = new TFlxBorders();
            int referenceFormatIndex = mXls.AddFormat(referenceFormat);
            int rowIndex = startingRow;

            leftRows += SetupLeftSideHeaderText(ref rowIndex, SharedGlobalStrings.dje_z66F2DTCGMU4JUYHGA93GWSYWBM25PT79PX_ejd() + separator + mInvoiceReader.GetPropertyValue(InvoiceProperties.InvoiceId), referenceFormatIndex);

            var orderReference = mInvoiceReader.GetPropertyValue(InvoiceProperties.BuyerOrderReferenceId);
            if (!string.IsNullOrWhiteSpace(orderReference))
            {
                leftRows += SetupLeftSideHeaderText(ref rowIndex, SharedGlobalStrings.dje_zRGXTDXE9Y3MFWD5GTU9DM4LBNATQ_ejd() + separator + orderReference, referenceFormatIndex);
            }

            var contractReference = mInvoiceReader.GetPropertyValue(InvoiceProperties.ContractReferenceId);
            if (!string.IsNullOrWhiteSpace(contractReference))
            {
                leftRows += SetupLeftSideHeaderText(ref rowIndex, SharedGlobalStrings.dje_z6SWXX2AUXC4FE5Z9QA7HAW69VMUUKLLRQ2_ejd() + separator + contractReference, referenceFormatIndex);
            }

            // FormatPrecedingInvoices returns an empty string when there are no preceding
            // invoices, so the Length test skips the row. Several references go into one text that
            // may wrap.
            var precedingInvoices = FormatPrecedingInvoices(mInvoiceReader.GetPrecedingInvoices());
            if (precedingInvoices.Length > 0)
            {
                leftRows += SetupLeftSideHeaderText(ref rowIndex, precedingInvoices, referenceFormatIndex);
            }

            // Only the first non-blank value among id-and-name, name and id is printed, so there
            // is at most one project row.
            var projectIdAndName = mInvoiceReader.GetPropertyValue(InvoiceProperties.SpecifiedProcuringProjectIdAndOrName);
            var projectName = mInvoiceReader.GetPropertyValue(InvoiceProperties.SpecifiedProcuringProjectName);
            var projectId = mInvoiceReader.GetPropertyValue(InvoiceProperties.SpecifiedProcuringProjectId);
            if (!string.IsNullOrWhiteSpace(projectIdAndName))
            {
                leftRows += SetupLeftSideHeaderText(ref rowIndex, SharedGlobalStrings.dje_zY8KFQMDFQJH5FGFLAUS95EFTQ9LU8F7TCVV2X97P_ejd() + separator + projectIdAndName, referenceFormatIndex);
            }
            else if (!string.IsNullOrWhiteSpace(projectName))
            {
                leftRows += SetupLeftSideHeaderText(ref rowIndex, SharedGlobalStrings.dje_zRMU8BG9W28Q8XA6DYGXTJLL4WZAQ_ejd() + separator + projectName, referenceFormatIndex);
            }
            else if (!string.IsNullOrWhiteSpace(projectId))
            {
                leftRows += SetupLeftSideHeaderText(ref rowIndex, SharedGlobalStrings.dje_zX4DU6PGMD3TN8KL7HD6KADM3A5BA_ejd() + separator + projectId, referenceFormatIndex);
            }

            // Printed only when it differs from the billing address by an exact, case-sensitive
            // string comparison.
            var shipToAddress = mInvoiceReader.GetPropertyValue(InvoiceProperties.ShipToAddress);
            if (!string.IsNullOrWhiteSpace(shipToAddress) && shipToAddress != mInvoiceReader.GetPropertyValue(InvoiceProperties.BillingAddress))
            {
                leftRows += SetupLeftSideHeaderText(ref rowIndex, SharedGlobalStrings.dje_zZM6LEWG8QHKRM5MUH7BBJ9L3P3ZA_ejd() + separator + shipToAddress, referenceFormatIndex);
            }

            var shipToPartyName = mInvoiceReader.GetPropertyValue(InvoiceProperties.ShipToPartyName);
            if (!string.IsNullOrWhiteSpace(shipToPartyName))
            {
                leftRows += SetupLeftSideHeaderText(ref rowIndex, SharedGlobalStrings.dje_q6A8PKEDFEQL7FFXV7BYAYRDAXQJ9F2PCK8VKF7HK8P8MJZNKSX5A_ejd() + separator + shipToPartyName, referenceFormatIndex);
            }

            // The same format object, now right-aligned, is added as a new format. The right
            // column restarts at startingRow, so both columns fill the same rows side by side.
            referenceFormat.HAlignment = THFlxAlignment.right;
            referenceFormatIndex = mXls.AddFormat(referenceFormat);
            rowIndex = startingRow;

            // The invoice date row is always written, even when the date is empty.
            rightRows += SetupRightSideHeaderText(ref rowIndex, SharedGlobalStrings.dje_zW544V9JWFQ49G7ZBCGLBKKXMLDGDEAAY7S_ejd() + separator + mInvoiceReader.GetPropertyValue(InvoiceProperties.InvoiceDate), referenceFormatIndex);

            var deliveryDate = mInvoiceReader.GetPropertyValue(InvoiceProperties.ActualDeliveryDate);
            if (!string.IsNullOrEmpty(deliveryDate))
            {
                rightRows += SetupRightSideHeaderText(ref rowIndex, SharedGlobalStrings.dje_zXJ7G5H9GMRM638L93P2TXEXSQQZA_ejd() + separator + deliveryDate, referenceFormatIndex);
            }

            var billingPeriodStart = mInvoiceReader.GetPropertyValue(InvoiceProperties.BillingSpecifiedPeriodStartDate);
            if (!string.IsNullOrEmpty(billingPeriodStart))
            {
                // When a start date exists, the end date is appended after a hyphen even if it is
                // empty, which leaves the start followed by a bare hyphen.
                var billingPeriodEnd = mInvoiceReader.GetPropertyValue(InvoiceProperties.BillingSpecifiedPeriodEndDate);
                rightRows += SetupRightSideHeaderText(ref rowIndex, SharedGlobalStrings.dje_zA6ML57BUZEKXQKNQXJCHY4STSWC242BYWW_ejd() + separator + billingPeriodStart + "-" + billingPeriodEnd, referenceFormatIndex);
            }

            var dueDate = mInvoiceReader.GetPropertyValue(InvoiceProperties.DueDate);
            if (!string.IsNullOrEmpty(dueDate))
            {
                rightRows += SetupRightSideHeaderText(ref rowIndex, SharedGlobalStrings.dje_qXKGNDFVT8VBGWVF2HFNH75UAZF3GMS9ETJCPQZLWW29D3T3JJ7GQ_ejd() + separator + dueDate, referenceFormatIndex);
            }

            // Adds a hair top border to the right-aligned format for the closing line of empty
            // cells.
            referenceFormat.Borders.Top = new TFlxOneBorder(TFlxBorderStyle.Hair, TExcelColor.Automatic);
            referenceFormatIndex = mXls.AddFormat(referenceFormat);

            // The border row sits just below the longer column and is not in the returned count.
            // Example: 4 left rows and 2 right rows starting at row 12 put the border on row 16
            // and return 4.
            int rowCount = Math.Max(leftRows, rightRows);
            for (int columnIndex = 1; columnIndex <= 8; columnIndex++)
            {
                mXls.SetCellValue(startingRow + rowCount, columnIndex, string.Empty, referenceFormatIndex);
            }

            return rowCount;
        }

        /// <summary>
        /// Writes one heading row at startingRow, one label per column 1–8, and returns 1.
        /// </summary>
        private int SetupLineItemHeader(int startingRow)
        {
            var currency = mInvoiceReader.GetPropertyValue(InvoiceProperties.InvoiceCurrency);

            var headingStyle = mXls.GetCellVisibleFormatDef(1, 1);
            headingStyle.HAlignment = THFlxAlignment.left;
            headingStyle.VAlignment = TVFlxAlignment.center;
            headingStyle.Font.Style = TFlxFontStyles.Bold;
            headingStyle.Borders = new TFlxBorders();
            headingStyle.Borders.Top = new TFlxOneBorder(TFlxBorderStyle.Thin, TExcelColor.Automatic);
            headingStyle.Borders.Bottom = new TFlxOneBorder(TFlxBorderStyle.Thin, TExcelColor.Automatic);
            headingStyle.FillPattern = new TFlxFillPattern
            {
                Pattern = TFlxPatternStyle.Solid,
                FgColor = TExcelColor.FromArgb(242, 242, 242)
            };
            int headingStyleIndex = mXls.AddFormat(headingStyle);

            // Same as headingStyle except for right alignment; it is used for the numeric columns
            // 6–8.
            var rightHeadingStyle = mXls.GetCellVisibleFormatDef(1, 1);
            rightHeadingStyle.HAlignment = THFlxAlignment.right;
            rightHeadingStyle.VAlignment = TVFlxAlignment.center;
            rightHeadingStyle.Font.Style = TFlxFontStyles.Bold;
            rightHeadingStyle.Borders = new TFlxBorders();
            rightHeadingStyle.Borders.Top = new TFlxOneBorder(TFlxBorderStyle.Thin, TExcelColor.Automatic);
            rightHeadingStyle.Borders.Bottom = new TFlxOneBorder(TFlxBorderStyle.Thin, TExcelColor.Automatic);
            rightHeadingStyle.FillPattern = new TFlxFillPattern
            {
                Pattern = TFlxPatternStyle.Solid,
                FgColor = TExcelColor.FromArgb(242, 242, 242)
            };
            int rightHeadingStyleIndex = mXls.AddFormat(rightHeadingStyle);

            int currentRow = startingRow;
            int column = 1;

            // Row height 300 twentieths of a point, which is 15 pt.
            mXls.SetRowHeight(currentRow, 300);
            mXls.SetCellValue(currentRow, column++, SharedGlobalStrings.dje_zP7RG68ZWMTYMTJQ_ejd(), headingStyleIndex);
            mXls.SetCellValue(currentRow, column++, SharedGlobalStrings.dje_zDMH3MLETW2YR3R2_ejd(), headingStyleIndex);
            mXls.SetCellValue(currentRow, column++, SharedGlobalStrings.dje_zRHLSNF7G2YVMURDGLEZA96W49WUA_ejd(), headingStyleIndex);
            mXls.SetCellValue(currentRow, column++, SharedGlobalStrings.dje_zDTWYY53KWMUDANP4M4XRV_ejd(), headingStyleIndex);
            mXls.SetCellValue(currentRow, column++, SharedGlobalStrings.dje_zXGPJ5V6E3ZXM43NWL6M52_ejd(), headingStyleIndex);
            mXls.SetCellValue(currentRow, column++, SharedGlobalStrings.dje_zL2VWE9QAVHNMCQA_ejd(), rightHeadingStyleIndex);
            // The price and total headings put the invoice currency between two fixed texts. An
            // empty currency still leaves those texts.
            mXls.SetCellValue(currentRow, column++, SharedGlobalStrings.dje_zLTRMP5CG96FEDX26RT4ESL58JZ9Q_ejd() + dje_zT4FDWNJ2LGM6Y7KLQ3JSGDZ9W3XUN9667S_ejd.dje_zUDCQ73NU_ejd(1760345840)
                + currency + dje_zT4FDWNJ2LGM6Y7KLQ3JSGDZ9W3XUN9667S_ejd.dje_zUDCQ73NU_ejd(1760345849), rightHeadingStyleIndex);
            mXls.SetCellValue(currentRow, column++, SharedGlobalStrings.dje_zZVZ42VEZ4WUWTCFFP84DPYYQH6UA_ejd() + dje_zT4FDWNJ2LGM6Y7KLQ3JSGDZ9W3XUN9667S_ejd.dje_zUDCQ73NU_ejd(1760345840)
                + currency + dje_zT4FDWNJ2LGM6Y7KLQ3JSGDZ9W3XUN9667S_ejd.dje_zUDCQ73NU_ejd(1760345849), rightHeadingStyleIndex);

            return 1;
        }

        /// <summary>
        /// Writes the optional introduction line and the document title. It returns the rows used,
        /// counting the row at startingRow, which holds the reference block's border.
        /// </summary>
        private int SetupInvoiceNotesArea(int startingRow)
        {
            int contentRowCount = 0;
            var centeredNoteTextStyle = mXls.GetCellVisibleFormatDef(1, 1);
            centeredNoteTextStyle.HAlignment = THFlxAlignment.left;
            centeredNoteTextStyle.VAlignment = TVFlxAlignment.top;
            centeredNoteTextStyle.Font.Style = TFlxFontStyles.None;
            centeredNoteTextStyle.Borders = new TFlxBorders();

            int centeredTextStyleIndex = mXls.AddFormat(centeredNoteTextStyle);
            // Content starts one row below startingRow. The row skipped is the border row from
            // SetupInvoiceReferenceInformation, and it is counted here.
            int currentRow = startingRow + 1;
            contentRowCount++;

            bool requiresSpacingAfterIntro = false;
            var invoiceNotes = mInvoiceReader.GetPropertyValue(InvoiceProperties.HeaderNotes);

            if (!string.IsNullOrWhiteSpace(invoiceNotes))
            {
                // Splits the notes on InvoiceOptions.Separator and drops empty pieces.
                var noteLines = invoiceNotes.Split(new[] { InvoiceOptions.Separator }, StringSplitOptions.RemoveEmptyEntries).ToList();

                // Only the first note line is checked and printed here. The matching skip in
                // SetupPaymentAndNotesArea keeps it from appearing twice.
                if (GetIsLeadingIntroNote(noteLines.First()))
                {
                    contentRowCount += SetupSpecifiedCenteredLineText(ref currentRow, noteLines.First(), centeredTextStyleIndex);
                    requiresSpacingAfterIntro = true;
                }
            }

            // A blank row separates the introduction from the title. Without an introduction, the
            // title follows directly after the border row.
            if (requiresSpacingAfterIntro)
            {
                currentRow++;
                contentRowCount++;
            }

            // The title uses size 400 twentieths, which is 20 pt, centred both ways.
            centeredNoteTextStyle.Font.Size20 = 400;
            centeredNoteTextStyle.HAlignment = THFlxAlignment.center;
            centeredNoteTextStyle.VAlignment = TVFlxAlignment.center;
            centeredTextStyleIndex = mXls.AddFormat(centeredNoteTextStyle);

            // The title is merged across all eight columns on a 35 pt row and upper-cased with the
            // current culture.
            mXls.MergeCells(currentRow, 1, currentRow, 8);
            mXls.SetRowHeight(currentRow, 700);
            mXls.SetCellValue(currentRow++, 1, mInvoiceReader.GetLocalizedInvoiceTypeDescription().ToUpper(), centeredTextStyleIndex);

            contentRowCount++;

            return contentRowCount;
        }

        /// <summary>
        /// Writes the VAT exemption, payment information, line item notes and
        /// the remaining invoice notes over the full page width.
        /// </summary>
        private int SetupPaymentAndNotesArea(int startingRow)
        {
            // Each section adds rows only when its value is present. hasDisplayedInformation
            // decides whether the closing header notes need a blank row in front of them.
            int contentRowCount = 0;
            string separator = dje_zT4FDWNJ2LGM6Y7KLQ3JSGDZ9W3XUN9667S_ejd.dje_zUDCQ73NU_ejd(1760345804);

            var noteTextStyle = mXls.GetCellVisibleFormatDef(1, 1);
            noteTextStyle.HAlignment = THFlxAlignment.left;
            noteTextStyle.VAlignment = TVFlxAlignment.top;
            noteTextStyle.Font.Style = TFlxFontStyles.None;
            noteTextStyle.Borders = new TFlxBorders();
            int noteTextStyleIndex = mXls.AddFormat(noteTextStyle);

            int currentRow = startingRow;
            // Spacer row of 5 pt at startingRow.
            mXls.SetRowHeight(currentRow++, 100);
            bool hasDisplayedInformation = false;

            var vatExemptionReason = mInvoiceReader.GetPropertyValue(InvoiceProperties.VATExemptionReason);
            if (!string.IsNullOrWhiteSpace(vatExemptionReason))
            {
                contentRowCount += SetupSpecifiedCenteredLineText(ref currentRow, vatExemptionReason, noteTextStyleIndex);
                hasDisplayedInformation = true;
            }

            var paymentType = mInvoiceReader.GetPropertyValue(InvoiceProperties.PaymentType);
            if (!string.IsNullOrWhiteSpace(paymentType))
            {
                var paymentTypeInformation = mInvoiceReader.GetPropertyValue(InvoiceProperties.PaymentTypeInformation);
                var paymentTypeText = SharedGlobalStrings.dje_zHWP6HJXGQSTRM8UTALHPQ98ETW8Q_ejd() + separator + paymentType;
                // Extra payment information goes in a suffix between two fixed texts, but only
                // when it differs from the type, ignoring case and outer spaces. Equal texts print
                // the type once.
                if (!string.IsNullOrWhiteSpace(paymentTypeInformation) && !string.Equals(paymentTypeInformation.Trim(), paymentType.Trim(), StringComparison.OrdinalIgnoreCase))
                {
                    paymentTypeText += dje_zT4FDWNJ2LGM6Y7KLQ3JSGDZ9W3XUN9667S_ejd.dje_zUDCQ73NU_ejd(1760345840) + paymentTypeInformation.Trim() + dje_zT4FDWNJ2LGM6Y7KLQ3JSGDZ9W3XUN9667S_ejd.dje_zUDCQ73NU_ejd(1760345849);
                }

                contentRowCount += SetupSpecifiedCenteredLineText(ref currentRow, paymentTypeText, noteTextStyleIndex);
                hasDisplayedInformation = true;
            }

            var paymentTerms = mInvoiceReader.GetPropertyValue(InvoiceProperties.PaymentTermsDescription);
            if (!string.IsNullOrWhiteSpace(paymentTerms))
            {
                contentRowCount += SetupSpecifiedCenteredLineText(ref currentRow, SharedGlobalStrings.dje_zXSGN5NERM7NNMXM8XWQV6EHL6KP8TBZ2V852PQSE_ejd() + separator + paymentTerms, noteTextStyleIndex);
                hasDisplayedInformation = true;
            }

            var paymentReference = mInvoiceReader.GetPropertyValue(InvoiceProperties.PaymentReference);
            if (!string.IsNullOrWhiteSpace(paymentReference))
            {
                contentRowCount += SetupSpecifiedCenteredLineText(ref currentRow, SharedGlobalStrings.dje_zZPHZ7UWBKHBLC4SYKRLBJA82BJJ9JZC2U2_ejd() + separator + paymentReference, noteTextStyleIndex);
                hasDisplayedInformation = true;
            }

            // Discount terms are skipped when the payment terms text already contains the discount
            // label, which avoids printing them twice. Each remaining term gets the label prefix
            // unless it already contains the label.
            var discountLabel = SharedGlobalStrings.dje_z235G65UVFJZ2GM4W37LDE_ejd();
            if (!(paymentTerms ?? string.Empty).Contains(discountLabel))
            {
                var discountTerms = mInvoiceReader.GetPropertyValue(InvoiceProperties.DiscountPaymentTermsPrintable)
                    .Split(new[] { InvoiceOptions.Separator }, StringSplitOptions.RemoveEmptyEntries).ToList();
                if (discountTerms.Any())
                {
                    foreach (var discountTerm in discountTerms)
                    {
                        var discountText = discountTerm.Contains(discountLabel) ? discountTerm : discountLabel + separator + discountTerm;
                        contentRowCount += SetupSpecifiedCenteredLineText(ref currentRow, discountText, noteTextStyleIndex);
                    }

                    hasDisplayedInformation = true;
                }
            }

            // Penalty terms follow the same rule as the discount terms, using their own label.
            var penaltyLabel = SharedGlobalStrings.dje_zNZ99E7YMSRNXJGNPUB59S_ejd();
            if (!(paymentTerms ?? string.Empty).Contains(penaltyLabel))
            {
                var penaltyTerms = mInvoiceReader.GetPropertyValue(InvoiceProperties.PenaltyPaymentTermsPrintable)
                    .Split(new[] { InvoiceOptions.Separator }, StringSplitOptions.RemoveEmptyEntries).ToList();
                if (penaltyTerms.Any())
                {
                    foreach (var penaltyTerm in penaltyTerms)
                    {
                        var penaltyText = penaltyTerm.Contains(penaltyLabel) ? penaltyTerm : penaltyLabel + separator + penaltyTerm;
                        contentRowCount += SetupSpecifiedCenteredLineText(ref currentRow, penaltyText, noteTextStyleIndex);
                    }

                    hasDisplayedInformation = true;
                }
            }

            // Line item notes arrive as a JSON array of LineItemNote and are parsed with Json.NET.
            // A JSON null gives a null list, which is checked below.
            var lineItemNotesJson = mInvoiceReader.GetPropertyValue(InvoiceProperties.LineItemNotes);
            if (!string.IsNullOrEmpty(lineItemNotesJson))
            {
                var lineItemNotes = JsonConvert.DeserializeObject<List<LineItemNote>>(lineItemNotesJson);
                if (lineItemNotes != null && lineItemNotes.Any())
                {
                    hasDisplayedInformation = true;
                    int noteNumber = 1;
                    foreach (var lineItemNote in lineItemNotes)
                    {
                        // Each note is preceded by a blank row.
                        currentRow++;
                        contentRowCount++;

                        // Notes without a LineId are numbered by a counter that counts only such
                        // notes. Ids "", "7", "" print as 1, 7, 2.
                        var lineId = string.IsNullOrWhiteSpace(lineItemNote.LineId) ? (noteNumber++).ToString() : lineItemNote.LineId;
                        var noteHeading = SharedGlobalStrings.dje_zRKFNKRVLMT6H469W772BT7R6LDDHN6UZFS_ejd() + " " + lineId + separator;
                        var noteLines = lineItemNote.Note.Split(new[] { InvoiceOptions.Separator }, StringSplitOptions.RemoveEmptyEntries).ToList();
                        // A single-line note shares its row with the heading. Longer notes put the
                        // heading on its own row, then one row per line.
                        if (noteLines.Count == 1)
                        {
                            contentRowCount += SetupSpecifiedCenteredLineText(ref currentRow, noteHeading + lineItemNote.Note, noteTextStyleIndex);
                        }
                        else
                        {
                            int firstNoteRow = currentRow;
                            contentRowCount += SetupSpecifiedCenteredLineText(ref currentRow, noteHeading, noteTextStyleIndex);
                            foreach (var noteLine in noteLines)
                            {
                                contentRowCount += SetupSpecifiedCenteredLineText(ref currentRow, noteLine, noteTextStyleIndex);
                            }

                            // Asks the page layout not to split this note across pages.
                            mXls.KeepRowsTogether(firstNoteRow, currentRow, 1, false);
                        }

                        hasDisplayedInformation = true;
                    }
                }
            }

            // The remaining header notes come last. There is a blank row before them only if some
            // earlier section printed something.
            var headerNotes = mInvoiceReader.GetPropertyValue(InvoiceProperties.HeaderNotes);
            if (!string.IsNullOrWhiteSpace(headerNotes))
            {
                if (hasDisplayedInformation)
                {
                    currentRow++;
                    contentRowCount++;
                }
                else
                {
                    hasDisplayedInformation = true;
                }

                var headerNoteLines = headerNotes.Split(new[] { InvoiceOptions.Separator }, StringSplitOptions.RemoveEmptyEntries).ToList();
                // Drops the introduction line, which SetupInvoiceNotesArea already printed above
                // the title.
                if (GetIsLeadingIntroNote(headerNoteLines.First()))
                {
                    headerNoteLines = headerNoteLines.Skip(1).ToList();
                }

                // A single line is written on its own. Several lines are kept together on one
                // page.
                if (headerNoteLines.Count == 1)
                {
                    contentRowCount += SetupSpecifiedCenteredLineText(ref currentRow, headerNoteLines.First(), noteTextStyleIndex);
                }
                else
                {
                    int firstUserNoteRow = currentRow;
                    foreach (var headerNoteLine in headerNoteLines)
                    {
                        contentRowCount += SetupSpecifiedCenteredLineText(ref currentRow, headerNoteLine, noteTextStyleIndex);
                    }

                    mXls.KeepRowsTogether(firstUserNoteRow, currentRow - 1, 1, false);
                }
            }

            return contentRowCount;
        }

        /// <summary>
        /// Builds the first-page header from the three user texts, joined by three fixed section
        /// texts. When all three are blank, the header is left unchanged.
        /// </summary>
        private void SetupPageHeader()
        {
            var userTexts = new[]
            {
                mAdditionalXMLSettings.LeftColumnText,
                mAdditionalXMLSettings.CenterColumnText,
                mAdditionalXMLSettings.RightColumnText
            };
            if (userTexts.All(string.IsNullOrWhiteSpace))
                return;

            // Newlines become InvoiceOptions.Separator, and null becomes empty.
            var left = (mAdditionalXMLSettings.LeftColumnText ?? string.Empty).Replace(Environment.NewLine, InvoiceOptions.Separator);
            var center = (mAdditionalXMLSettings.CenterColumnText ?? string.Empty).Replace(Environment.NewLine, InvoiceOptions.Separator);
            var right = (mAdditionalXMLSettings.RightColumnText ?? string.Empty).Replace(Environment.NewLine, InvoiceOptions.Separator);

            mXls.PageHeader = dje_zT4FDWNJ2LGM6Y7KLQ3JSGDZ9W3XUN9667S_ejd.dje_zUDCQ73NU_ejd(1760411849) + left
                              + dje_zT4FDWNJ2LGM6Y7KLQ3JSGDZ9W3XUN9667S_ejd.dje_zUDCQ73NU_ejd(1760411866) + center
                              + dje_zT4FDWNJ2LGM6Y7KLQ3JSGDZ9W3XUN9667S_ejd.dje_zUDCQ73NU_ejd(1760411879) + right;
        }

        /// <summary>
        /// Builds the page footer from an optional image and either the label used in
        /// pageCounterText alone or the payee bank details plus that label. It must run before
        /// SetupRowsToRepeatAtTopOfEachPage, which copies the default footer to the first page.
        /// </summary>
        private void SetupPageFooter()
        {
            var footerImageCode = string.Empty;

            // The image is read from the application base directory, and only if the file exists.
            // Otherwise footerImageCode stays empty.
            var qrCodeImagePath = Path.Combine(AppContext.BaseDirectory, "qrcode.png");
            if (File.Exists(qrCodeImagePath))
            {
                byte[] imageBytes = File.ReadAllBytes(qrCodeImagePath);

                THeaderOrFooterImageProperties imgProperties = new THeaderOrFooterImageProperties
                {
                    LockAspectRatio = false,
                    PreferRelativeSize = true,
                    Anchor = new THeaderOrFooterAnchor(679, 1)
                };

                mXls.SetHeaderOrFooterImage(
                    THeaderAndFooterKind.Default,
                    THeaderAndFooterPos.FooterLeft,
                    imageBytes,
                    TXlsImgType.Png,
                    imgProperties
                );

                // When continuation pages get their own header, the first page uses a separate
                // header and footer, so the image is also set for the first-page footer.
                if (!mVisualizationLayout.RepeatFullHeader)
                {
                    mXls.SetHeaderOrFooterImage(
                        THeaderAndFooterKind.FirstPage,
                        THeaderAndFooterPos.FooterLeft,
                        imageBytes,
                        TXlsImgType.Png,
                        imgProperties
                    );
                }

                // This fixed text is added to the footer only when an image was set.
                footerImageCode = dje_zT4FDWNJ2LGM6Y7KLQ3JSGDZ9W3XUN9667S_ejd.dje_zUDCQ73NU_ejd(1760412419);
            }

            // Without a payee IBAN, the footer holds only the image text and the label, and all
            // bank details are skipped.
            var payee = mInvoiceReader.GetPropertyValue(InvoiceProperties.PayeeIBAN);
            if (string.IsNullOrEmpty(payee))
            {
                mXls.PageFooter = dje_zT4FDWNJ2LGM6Y7KLQ3JSGDZ9W3XUN9667S_ejd.dje_zUDCQ73NU_ejd(1760412425) + footerImageCode
                                  + dje_zT4FDWNJ2LGM6Y7KLQ3JSGDZ9W3XUN9667S_ejd.dje_zUDCQ73NU_ejd(1760412436) + SharedGlobalStrings.dje_zACT3QRQG49CGYFA_ejd()
                                  + dje_zT4FDWNJ2LGM6Y7KLQ3JSGDZ9W3XUN9667S_ejd.dje_zUDCQ73NU_ejd(1760412455);

                return;
            }

            var payeeAccountHolderName = mInvoiceReader.GetPropertyValue(InvoiceProperties.PayeeAccountName);
            var sellerName = mInvoiceReader.GetPropertyValue(InvoiceProperties.SellerName);
            // The account holder is shown only when it is set and differs from the seller name,
            // ignoring case and outer spaces. A holder equal to the seller prints nothing.
            var accountHolderInfo = string.IsNullOrWhiteSpace(payeeAccountHolderName) || string.Equals(payeeAccountHolderName.Trim(),
                (sellerName ?? string.Empty).Trim(),
                StringComparison.OrdinalIgnoreCase)
                ? string.Empty
                : SharedGlobalStrings.dje_zDZG3ZRGSX6B57BRX29PMJPAUGBJA_ejd() + dje_zT4FDWNJ2LGM6Y7KLQ3JSGDZ9W3XUN9667S_ejd.dje_zUDCQ73NU_ejd(1760345804)
                + payeeAccountHolderName.Trim()
                + dje_zT4FDWNJ2LGM6Y7KLQ3JSGDZ9W3XUN9667S_ejd.dje_zUDCQ73NU_ejd(1760333257);

            // Each bank detail is a label, a fixed text and the value, followed by a fixed
            // trailing text. An empty value contributes nothing.
            var bankNameInfo = string.IsNullOrEmpty(mInvoiceReader.GetPropertyValue(InvoiceProperties.PayeeBankName))
                ? string.Empty
                : SharedGlobalStrings.dje_zAFS6C5HAPZG9BZRM2TACS_ejd() + dje_zT4FDWNJ2LGM6Y7KLQ3JSGDZ9W3XUN9667S_ejd.dje_zUDCQ73NU_ejd(1760345804)
                  + mInvoiceReader.GetPropertyValue(InvoiceProperties.PayeeBankName) + dje_zT4FDWNJ2LGM6Y7KLQ3JSGDZ9W3XUN9667S_ejd.dje_zUDCQ73NU_ejd(1760333257);
            var ibanInfo = string.IsNullOrEmpty(mInvoiceReader.GetPropertyValue(InvoiceProperties.PayeeIBAN))
                ? string.Empty
                : SharedGlobalStrings.dje_z5SL2JMRE987D5JQ_ejd() + dje_zT4FDWNJ2LGM6Y7KLQ3JSGDZ9W3XUN9667S_ejd.dje_zUDCQ73NU_ejd(1760345804)
                  + mInvoiceReader.GetPropertyValue(InvoiceProperties.PayeeIBAN) + dje_zT4FDWNJ2LGM6Y7KLQ3JSGDZ9W3XUN9667S_ejd.dje_zUDCQ73NU_ejd(1760333257);
            // Unlike the other parts, an empty BIC still contributes the fixed trailing text, and
            // a present BIC gets none.
            var bicInfo = string.IsNullOrEmpty(mInvoiceReader.GetPropertyValue(InvoiceProperties.PayeeBIC))
                ? dje_zT4FDWNJ2LGM6Y7KLQ3JSGDZ9W3XUN9667S_ejd.dje_zUDCQ73NU_ejd(1760333257)
                : SharedGlobalStrings.dje_z8WAH7U8B8YE8MK2_ejd() + dje_zT4FDWNJ2LGM6Y7KLQ3JSGDZ9W3XUN9667S_ejd.dje_zUDCQ73NU_ejd(1760345804)
                + mInvoiceReader.GetPropertyValue(InvoiceProperties.PayeeBIC);

            // The footer text is built in this order: image, bank label, holder, bank, IBAN, BIC,
            // then the label used in pageCounterText.
            mXls.PageFooter = dje_zT4FDWNJ2LGM6Y7KLQ3JSGDZ9W3XUN9667S_ejd.dje_zUDCQ73NU_ejd(1760412425) + footerImageCode
                              + dje_zT4FDWNJ2LGM6Y7KLQ3JSGDZ9W3XUN9667S_ejd.dje_zUDCQ73NU_ejd(1760412464) + SharedGlobalStrings.dje_zNWMWA8JP3GDC52DAUZCP6MUSGQKX99AGAX_ejd()
                              + dje_zT4FDWNJ2LGM6Y7KLQ3JSGDZ9W3XUN9667S_ejd.dje_zUDCQ73NU_ejd(1760412473) + accountHolderInfo + bankNameInfo
                              + ibanInfo + bicInfo + dje_zT4FDWNJ2LGM6Y7KLQ3JSGDZ9W3XUN9667S_ejd.dje_zUDCQ73NU_ejd(1760412495)
                              + SharedGlobalStrings.dje_zACT3QRQG49CGYFA_ejd() + dje_zT4FDWNJ2LGM6Y7KLQ3JSGDZ9W3XUN9667S_ejd.dje_zUDCQ73NU_ejd(1760412506);
        }

        /// <summary>
        /// Gives the first page the header and footer built so far and all later pages a compact
        /// header from GetFollowingPagesHeader. The default footer is copied to the first page, so
        /// every page shows the same footer.
        /// </summary>
        private void SetupRowsToRepeatAtTopOfEachPage()
        {
            var headerAndFooter = mXls.GetPageHeaderAndFooter();
            headerAndFooter.DiffFirstPage = true;
            headerAndFooter.FirstHeader = headerAndFooter.DefaultHeader;
            headerAndFooter.FirstFooter = headerAndFooter.DefaultFooter;
            headerAndFooter.DefaultHeader = GetFollowingPagesHeader(
                mAdditionalXMLSettings,
                mInvoiceReader.GetLocalizedInvoiceTypeDescription(),
                mInvoiceReader.GetPropertyValue(InvoiceProperties.InvoiceId),
                mInvoiceReader.GetPropertyValue(InvoiceProperties.InvoiceDate),
                mInvoiceReader.GetPropertyValue(InvoiceProperties.SellerName));
            mXls.SetPageHeaderAndFooter(headerAndFooter);

            // Reserve room below the header margin: 11pt per user header line plus the invoice identification lines.
            var margins = mXls.GetPrintMargins();
            // The division by 72 turns points into inches. Example: 2 user lines and a header
            // margin of 0.3 give 0.3 + (22 + 12 + 14) / 72 ≈ 0.967. The top margin is only raised,
            // never lowered.
            double minimumTopMargin = margins.Header + (GetUserHeaderLineCount(mAdditionalXMLSettings) * 11 + 12 + 14) / 72.0;
            if (minimumTopMargin > margins.Top)
            {
                margins.Top = minimumTopMargin;
                mXls.SetPrintMargins(margins);
            }
        }

        /// <summary>
        /// Unifies line endings: "\r\n" and a lone "\r" become "\n", and null becomes empty.
        /// </summary>
        private static string NormalizeUserHeaderText(string text)
        {
            return (text ?? string.Empty).Replace("\r\n", "\n").Replace('\r', '\n');
        }

        /// <summary>
        /// Returns the maximum number of explicitly entered lines in any header column.
        /// </summary>
        public static int GetUserHeaderLineCount(TaskSettingsPrint.AdditionalXMLPrintSettings userTexts)
        {
            var userTextParts = new[]
            {
                NormalizeUserHeaderText(userTexts?.LeftColumnText),
                NormalizeUserHeaderText(userTexts?.CenterColumnText),
                NormalizeUserHeaderText(userTexts?.RightColumnText)
            };

            // Example: left "a\nb", center empty and right "c\nd\ne" give 3. A blank column counts
            // as one line, and a trailing newline adds a line, so "a\n" counts 2.
            return userTextParts.All(string.IsNullOrWhiteSpace)
                ? 0
                : userTextParts.Max(v => v.Split('\n').Length);
        }

        /// <summary>
        /// Creates the continuation-page header text. When a custom three-column header
        /// is configured, the left and right user texts are padded to the same line count
        /// and the invoice identifying lines follow the left column text.
        /// </summary>
        public static string GetFollowingPagesHeader(TaskSettingsPrint.AdditionalXMLPrintSettings userTexts,
            string invoiceType, string invoiceId, string invoiceDate, string sellerName)
        {
            var left = NormalizeUserHeaderText(userTexts?.LeftColumnText);
            var center = NormalizeUserHeaderText(userTexts?.CenterColumnText);
            var right = NormalizeUserHeaderText(userTexts?.RightColumnText);
            int userHeaderLineCount = GetUserHeaderLineCount(userTexts);
            bool hasUserHeaderLines = userHeaderLineCount > 0;

            // Non-breaking spaces and newlines become spaces. A name longer than 50 characters
            // keeps its first 47 (fewer after TrimEnd) plus "...". For example, a 60-character
            // name prints as at most 50.
            var trimmedSellerName = (sellerName ?? string.Empty).Replace("\u00A0", " ").Replace('\n', ' ').Trim();
            if (trimmedSellerName.Length > 50)
            {
                trimmedSellerName = trimmedSellerName.Substring(0, 47).TrimEnd() + "...";
            }

            // The type and id are each flattened to one line and escaped. If both are empty, the
            // text is empty.
            var invoiceIdentityText = (CenteredHeaderText(invoiceType) + " " + CenteredHeaderText(invoiceId)).Trim();
            var rightText = "<c><span size=\"11\">" + invoiceIdentityText + "</span>";
            // The date is added with its label only when it is non-empty after flattening.
            if (CenteredHeaderText(invoiceDate).Length > 0)
            {
                rightText += " " + SharedGlobalStrings.dje_z9NNNLYSBD5JSXGUY4NF33EW5CAZQM7JXN3K6A6RM_ejd() + " " + CenteredHeaderText(invoiceDate);
            }

            if (trimmedSellerName.Length > 0)
            {
                rightText += " - " + InvoiceVisualization.EscapeHeaderText(trimmedSellerName);
            }

            // Counter part, built from the same label as the page footer between two fixed texts.
            var pageCounterText = dje_zT4FDWNJ2LGM6Y7KLQ3JSGDZ9W3XUN9667S_ejd.dje_zUDCQ73NU_ejd(1760412529) + SharedGlobalStrings.dje_zACT3QRQG49CGYFA_ejd()
                + dje_zT4FDWNJ2LGM6Y7KLQ3JSGDZ9W3XUN9667S_ejd.dje_zUDCQ73NU_ejd(1760412455);

            // Without user header texts, the header is just the identity text and the counter,
            // joined by two fixed texts.
            if (!hasUserHeaderLines)
            {
                return dje_zT4FDWNJ2LGM6Y7KLQ3JSGDZ9W3XUN9667S_ejd.dje_zUDCQ73NU_ejd(1760412543) + rightText
                       + dje_zT4FDWNJ2LGM6Y7KLQ3JSGDZ9W3XUN9667S_ejd.dje_zUDCQ73NU_ejd(1760412548) + pageCounterText;
            }

            // With user texts, the identity text follows the padded left column and the counter
            // follows the padded right column. The same three section texts as in SetupPageHeader
            // are used.
            return dje_zT4FDWNJ2LGM6Y7KLQ3JSGDZ9W3XUN9667S_ejd.dje_zUDCQ73NU_ejd(1760411849) + PadHeaderSegment(left) + rightText
                   + dje_zT4FDWNJ2LGM6Y7KLQ3JSGDZ9W3XUN9667S_ejd.dje_zUDCQ73NU_ejd(1760411866) + center
                   + dje_zT4FDWNJ2LGM6Y7KLQ3JSGDZ9W3XUN9667S_ejd.dje_zUDCQ73NU_ejd(1760411879) + PadHeaderSegment(right) + pageCounterText;

            string PadHeaderSegment(string text)
            {
                if (!hasUserHeaderLines)
                    return string.Empty;

                return text + new string('\n', userHeaderLineCount - text.Split('\n').Length + 1);
            }
        }

        /// <summary>
        /// Writes a text over the full page width; continuation lines get a prefix.
        /// </summary>
        private int SetupSpecifiedCenteredLineText(ref int rowIndex, string specifiedText, int style)
        {
            mXls.MergeCells(rowIndex, 1, rowIndex, 8);
            // Wraps against the full printable width. Columns 1–8 of the starting row are merged,
            // and rowIndex advances by the returned count.
            var adjustedText = mColumnWidthHelper.GetAdjustedText(mTotalPrintableWidth, specifiedText)
                .Split(new[] { InvoiceOptions.Separator }, StringSplitOptions.RemoveEmptyEntries).ToList();

            for (int i = 0; i < adjustedText.Count; i++)
            {
                // Continuation pieces get the same fixed prefix that SetupLeftSideHeaderText uses.
                mXls.SetCellValue(rowIndex++, 1, i == 0 ? adjustedText[i] : dje_zT4FDWNJ2LGM6Y7KLQ3JSGDZ9W3XUN9667S_ejd.dje_zUDCQ73NU_ejd(1760340667) + adjustedText[i], style);
            }

            return adjustedText.Count;
        }

        /// <summary>
        /// Returns empty for null or no entries. One entry gets the single label; several get a
        /// shared-strings label and are joined with a fixed text.
        /// </summary>
        public static string FormatPrecedingInvoices(IList<KeyValuePair<string, DateTime?>> preceding)
        {
            if (preceding == null || preceding.Count == 0)
            {
                return string.Empty;
            }

            if (preceding.Count == 1)
            {
                return SharedGlobalStrings.dje_zUNXDQ36X6CU9KBCE64MU5KMV2DVD8QEPKH7SQBWPFK5D5CZ_ejd() + dje_zT4FDWNJ2LGM6Y7KLQ3JSGDZ9W3XUN9667S_ejd.dje_zUDCQ73NU_ejd(1760345804)
                    + PrecedingInvoiceToText(preceding[0]);
            }

            return SharedStrings.Get(dje_zT4FDWNJ2LGM6Y7KLQ3JSGDZ9W3XUN9667S_ejd.dje_zUDCQ73NU_ejd(1760412557))
                   + dje_zT4FDWNJ2LGM6Y7KLQ3JSGDZ9W3XUN9667S_ejd.dje_zUDCQ73NU_ejd(1760412589)
                   + string.Join(dje_zT4FDWNJ2LGM6Y7KLQ3JSGDZ9W3XUN9667S_ejd.dje_zUDCQ73NU_ejd(1760333257), preceding.Select(PrecedingInvoiceToText));
        }

        /// <summary>
        /// Puts a header field on a single line and escapes it for the page header.
        /// </summary>
        internal static string CenteredHeaderText(string value)
        {
            // Non-breaking spaces and newlines become spaces before escaping, and null becomes an
            // escaped empty string.
            return InvoiceVisualization.EscapeHeaderText(
                (value ?? string.Empty).Replace("\u00A0", " ").Replace('\n', ' ').Trim());
        }

        /// <summary>
        /// Renders one preceding invoice reference on a single line. The invoice
        /// identifier leads; a missing issue date is omitted.
        /// </summary>
        internal static string PrecedingInvoiceToText(KeyValuePair<string, DateTime?> preceding)
        {
            // Without a date, only the key is returned.
            if (!preceding.Value.HasValue)
            {
                return preceding.Key;
            }

            // With a date, the key is followed by the date in a fixed format between two fixed
            // texts.
            return preceding.Key + dje_zT4FDWNJ2LGM6Y7KLQ3JSGDZ9W3XUN9667S_ejd.dje_zUDCQ73NU_ejd(1760345840) + preceding.Value.Value.ToString(dje_zT4FDWNJ2LGM6Y7KLQ3JSGDZ9W3XUN9667S_ejd.dje_zUDCQ73NU_ejd(1760345813)) + dje_zT4FDWNJ2LGM6Y7KLQ3JSGDZ9W3XUN9667S_ejd.dje_zUDCQ73NU_ejd(1760345849);
        }

        /// <summary>
        /// Writes into columns 1–3, wrapped to mTaxColumnWidth, the sum of those three widths. It
        /// returns the rows written, which is zero when the wrapped text has no non-empty piece.
        /// </summary>
        private int SetupLeftSideHeaderText(ref int rowIndex, string text, int style)
        {
            int resultRows = 0;

            List<string> adjustedText = mColumnWidthHelper.GetAdjustedText(mTaxColumnWidth, text).Split(new[] { InvoiceOptions.Separator }, StringSplitOptions.RemoveEmptyEntries).ToList();
            for (int iAdjustedText = 0; iAdjustedText < adjustedText.Count; iAdjustedText++)
            {
                mXls.MergeCells(rowIndex, 1, rowIndex, 3);
                // Every row is merged across columns 1–3. Continuation rows get a fixed prefix.
                mXls.SetCellValue(rowIndex++, 1, iAdjustedText == 0 ? adjustedText[iAdjustedText] : dje_zT4FDWNJ2LGM6Y7KLQ3JSGDZ9W3XUN9667S_ejd.dje_zUDCQ73NU_ejd(1760340667) + adjustedText[iAdjustedText], style);
                resultRows++;
            }

            return resultRows;
        }

        /// <summary>
        /// Writes into columns 4–8, wrapped to mDescriptionColumnWidth, the sum of the widths from
        /// column 4 on. Rows have no prefix, and the method returns the rows written.
        /// </summary>
        private int SetupRightSideHeaderText(ref int rowIndex, string text, int style)
        {
            int resultRows = 0;

            List<string> adjustedText = mColumnWidthHelper.GetAdjustedText(mDescriptionColumnWidth, text).Split(new[] { InvoiceOptions.Separator }, StringSplitOptions.RemoveEmptyEntries).ToList();
            for (int iAdjustedText = 0; iAdjustedText < adjustedText.Count; iAdjustedText++)
            {
                mXls.MergeCells(rowIndex, 4, rowIndex, 8);
                mXls.SetCellValue(rowIndex++, 4, adjustedText[iAdjustedText], style);
                resultRows++;
            }

            return resultRows;
        }

        /// <summary>
        /// Writes the item rows from aStartRow. It starts with any references that all items share,
        /// then for each item one first row with the numbers and further text rows. When there are
        /// no items, it writes tax-rate or total rows instead. It returns the item and total rows
        /// written.
        /// </summary>
        private int SetupPositionallyRelevantLineItems(int aStartRow)
        {
            int result = 0;

            var descriptionFormat = mXls.GetCellVisibleFormatDef(1, 1);
            descriptionFormat.HAlignment = THFlxAlignment.left;
            descriptionFormat.VAlignment = TVFlxAlignment.top;
            descriptionFormat.Font.Style = TFlxFontStyles.None;
            descriptionFormat.Borders = new TFlxBorders();
            int descriptionFormatIndex = mXls.AddFormat(descriptionFormat);

            var numberFormat = mXls.GetCellVisibleFormatDef(1, 1);
            numberFormat.HAlignment = THFlxAlignment.right;
            numberFormat.VAlignment = TVFlxAlignment.top;
            numberFormat.Font.Style = TFlxFontStyles.None;
            numberFormat.Borders = new TFlxBorders();
            int numberFormatIndex = mXls.AddFormat(numberFormat);

            // Light grey hair top border used on the first row of every item after the first, so
            // items are visually separated.
            var separatorBorders = new TFlxBorders();
            separatorBorders.Top = new TFlxOneBorder(TFlxBorderStyle.Hair, TExcelColor.FromArgb(191, 191, 191));

            var separatedDescriptionFormat = mXls.GetCellVisibleFormatDef(1, 1);
            separatedDescriptionFormat.HAlignment = THFlxAlignment.left;
            separatedDescriptionFormat.VAlignment = TVFlxAlignment.top;
            separatedDescriptionFormat.Font.Style = TFlxFontStyles.None;
            separatedDescriptionFormat.Borders = separatorBorders;
            int separatedDescriptionFormatIndex = mXls.AddFormat(separatedDescriptionFormat);

            var separatedNumberFormat = mXls.GetCellVisibleFormatDef(1, 1);
            separatedNumberFormat.HAlignment = THFlxAlignment.right;
            separatedNumberFormat.VAlignment = TVFlxAlignment.top;
            separatedNumberFormat.Font.Style = TFlxFontStyles.None;
            separatedNumberFormat.Borders = separatorBorders;
            int separatedNumberFormatIndex = mXls.AddFormat(separatedNumberFormat);

            int defaultFontSize20 = descriptionFormat.Font.Size20;
            // The small font is one point smaller, but never below 6 pt. Example: 220 (11 pt)
            // gives 200, and 130 gives 120.
            int smallFontSize20 = Math.Max(120, defaultFontSize20 - 20);
            var smallDescriptionFormat = mXls.GetFormat(descriptionFormatIndex);
            smallDescriptionFormat.Font.Size20 = smallFontSize20;
            int smallDescriptionFormatIndex = mXls.AddFormat(smallDescriptionFormat);
            // Scales the default row height by the font ratio. Example: 300 × 200 / 220 rounds to
            // 273. The Math.Max calls keep the result at least 1 and avoid division by zero.
            int smallRowHeight = Math.Max(1, (int)Math.Round((double)mXls.DefaultRowHeight * smallFontSize20 / Math.Max(1, defaultFontSize20)));
            // Caches one added format per base style and indent level, so repeated items do not
            // add duplicate formats.
            var indentedFormats = new Dictionary<(int baseStyle, int level), int>();

            int currentLine = aStartRow;

            var printableLineItems = mInvoiceReader.GetPrintableLineItems();
            // References shared by all items are printed once above the items, and the same list
            // later keeps them out of each item's own lines.
            var multilineNotes = BuildMultilineItemNoteTexts(printableLineItems);
            List<string> allPrintableNoteLines = multilineNotes.Where(t => !string.IsNullOrWhiteSpace(t)).ToList();
            if (allPrintableNoteLines.Any())
            {
                foreach (var multilineNote in allPrintableNoteLines)
                {
                    // Shared references go into column 3, wrapped at the position column width,
                    // with an empty row after them.
                    List<string> multilineNoteLines = mColumnWidthHelper.GetAdjustedText(mPositionColumnWidth, multilineNote).Split(new[] { InvoiceOptions.Separator }, StringSplitOptions.RemoveEmptyEntries).ToList();
                    for (int iMultilineNote = 0; iMultilineNote < multilineNoteLines.Count; iMultilineNote++)
                    {
                        mXls.SetCellValue(currentLine++, 3, multilineNoteLines[iMultilineNote], descriptionFormatIndex);
                    }
                }

                // Add an empty line after the positions
                mXls.SetCellValue(currentLine++, 3, "", descriptionFormatIndex);
            }

            // Fallback rate for items without their own tax rate.
            var globalVATPercent = mInvoiceReader.GetGlobalVATTaxPercent();
            int positionNumber = 1;
            int itemsFormatted = 0;

            foreach (var item in printableLineItems)
            {
                var itemParagraphs = GetItemTextParagraphs(item.Name, item.Description);
                var contentLines = new List<string>();

                // The billing period line is added only when both dates are present.
                if (item.BillingPeriodStart.HasValue && item.BillingPeriodEnd.HasValue)
                {
                    contentLines.Add(SharedGlobalStrings.dje_zSDTXGMZYJ8CV3ZWNVNQZ2_ejd() + dje_zT4FDWNJ2LGM6Y7KLQ3JSGDZ9W3XUN9667S_ejd.dje_zUDCQ73NU_ejd(1760345804)
                        + item.BillingPeriodStart.Value.ToString(dje_zT4FDWNJ2LGM6Y7KLQ3JSGDZ9W3XUN9667S_ejd.dje_zUDCQ73NU_ejd(1760345813)) + dje_zT4FDWNJ2LGM6Y7KLQ3JSGDZ9W3XUN9667S_ejd.dje_zUDCQ73NU_ejd(1760359839)
                        + item.BillingPeriodEnd.Value.ToString(dje_zT4FDWNJ2LGM6Y7KLQ3JSGDZ9W3XUN9667S_ejd.dje_zUDCQ73NU_ejd(1760345813)));
                }

                // Each product characteristic becomes its name, a fixed text and its value.
                contentLines.AddRange(item.ProductCharacteristics.Select(c => c.Item1 + dje_zT4FDWNJ2LGM6Y7KLQ3JSGDZ9W3XUN9667S_ejd.dje_zUDCQ73NU_ejd(1760345804) + c.Item2));
                // References already printed above the items are left out.
                contentLines.AddRange(GetAdditionalReferenceDocumentText(multilineNotes, item));
                contentLines.RemoveAll(string.IsNullOrEmpty);

                var contixtLineStyles = new List<(string text, int mergedColumnIndex)>();

                // In wide mode, text rows after the first merge from column 2; otherwise they stay
                // in column 3.
                bool itemUsesWideText = mVisualizationLayout.IsWideItemText(itemParagraphs);
                if (itemUsesWideText)
                {
                    // The first paragraph stays in column 3 only if it fits the position column
                    // without wrapping. Otherwise the first row is left empty and every paragraph
                    // goes to the wide merged rows.
                    var firstParagraphFitsPositionColumn = !mColumnWidthHelper.GetAdjustedText(mPositionColumnWidth, itemParagraphs[0]).Contains(InvoiceOptions.Separator);
                    contixtLineStyles.Add((firstParagraphFitsPositionColumn ? itemParagraphs[0] : string.Empty, 0));
                    foreach (var text in itemParagraphs.Skip(firstParagraphFitsPositionColumn ? 1 : 0))
                    {
                        AddLayoutText(text, 2, item, contixtLineStyles);
                    }
                }
                else
                {
                    foreach (var text in itemParagraphs)
                    {
                        AddLayoutText(text, 0, item, contixtLineStyles);
                    }
                }

                foreach (var contentLine in contentLines)
                {
                    // Extra content lines use the wide columns from 2 in wide mode and columns 3–8
                    // otherwise. If nothing was added yet, they go to column 3.
                    AddLayoutText(contentLine, contixtLineStyles.Count == 0 ? 0 : itemUsesWideText ? 2 : 3, item, contixtLineStyles);
                }

                // Makes sure every item gets at least its first row with the numbers.
                if (contixtLineStyles.Count == 0)
                {
                    contixtLineStyles.Add((string.Empty, 0));
                }

                for (int paragraphIndex = 0; paragraphIndex < contixtLineStyles.Count; paragraphIndex++)
                {
                    // The first row of every item except the first uses the bordered formats.
                    bool repeatRowBoundary = paragraphIndex == 0 && itemsFormatted > 0;
                    int positionLayoutStyle = repeatRowBoundary ? separatedDescriptionFormatIndex : descriptionFormatIndex;
                    int paragraphStyle = repeatRowBoundary ? separatedNumberFormatIndex : numberFormatIndex;

                    if (paragraphIndex == 0)
                    {
                        // Uses the item's LineID when set, otherwise its position in the list.
                        mXls.SetCellValue(currentLine, 1, !string.IsNullOrEmpty(item.LineID) ? item.LineID : positionNumber.ToString(), positionLayoutStyle);
                        mXls.SetCellValue(currentLine, 2, item.SellerAssignedID, positionLayoutStyle);
                    }

                    // The first row always writes its text into column 3, whatever index it was
                    // laid out with.
                    int mergedColumnIndex = paragraphIndex > 0 ? contixtLineStyles[paragraphIndex].mergedColumnIndex : 0;
                    if (mergedColumnIndex == 0)
                    {
                        mXls.SetCellValue(currentLine, 3, contixtLineStyles[paragraphIndex].text, GetLayoutTextFormatIndex(positionLayoutStyle, item.Level));
                    }
                    else
                    {
                        // Only wide rows use the small font, and then the row height shrinks to
                        // match.
                        bool useSmallContent = mergedColumnIndex == 2 && mVisualizationLayout.SmallFontInSeparateLines;
                        mXls.MergeCells(currentLine, mergedColumnIndex, currentLine, 8);
                        mXls.SetCellValue(currentLine, mergedColumnIndex, contixtLineStyles[paragraphIndex].text, GetLayoutTextFormatIndex(useSmallContent ? smallDescriptionFormatIndex : positionLayoutStyle, item.Level));

                        if (useSmallContent)
                        {
                            mXls.SetRowHeight(currentLine, smallRowHeight);
                        }
                    }

                    // Make sure to add values only for the very first line.
                    if (paragraphIndex == 0)
                    {
                        mXls.SetCellValue(currentLine, 4, item.BilledQuantity, positionLayoutStyle);
                        mXls.SetCellValue(currentLine, 5, item.UnitCode, positionLayoutStyle);
                        // Uses the item's own rate if it is above zero or marked explicit.
                        // Otherwise, items that are relevant for totals show the global rate; for
                        // example, an implicit 0 with a global 19 shows 19%. Other items show
                        // nothing.
                        if (item.TaxPercent > 0 || item.TaxRateIsExplicit)
                            mXls.SetCellValue(currentLine, 6, FormatTaxPercent(item.TaxPercent), paragraphStyle);
                        else if (item.IsRelevantForTotals)
                            mXls.SetCellValue(currentLine, 6, FormatTaxPercent(globalVATPercent), paragraphStyle);
                        else
                            mXls.SetCellValue(currentLine, 6, string.Empty, paragraphStyle);
                        mXls.SetCellValue(currentLine, 7, FormatCurrency(item.NetUnitPrice), paragraphStyle);
                        // A missing line total prints as 0.00 in the current culture.
                        mXls.SetCellValue(currentLine, 8, FormatCurrency(item.LineTotalAmount ?? 0m), paragraphStyle);
                    }

                    currentLine++;
                    result++;
                }

                // The counter advances for every item, so an item without an id after "A1" prints
                // 2.
                positionNumber++;
                itemsFormatted++;
            }

            // Without items, one row is written per tax rate with its percentage and basis amount.
            // If there are no rates either, a single row shows the tax basis total as returned.
            if (printableLineItems.Count == 0)
            {
                // No line items in the document, but we still want to add a line reporting the totals.
                var applicableTrades = mInvoiceReader.GetApplicableTradeTaxSummary();
                if (applicableTrades.Count > 0)
                {
                    int idx = 1;
                    foreach (var trade in applicableTrades)
                    {
                        mXls.SetCellValue(currentLine, 1, idx.ToString(), descriptionFormatIndex);
                        mXls.SetCellValue(currentLine, 3, SharedGlobalStrings.dje_zSBTDFV6FPUCEJ6VQP9RBX_ejd(), descriptionFormatIndex);
                        mXls.SetCellValue(currentLine, 6, FormatTaxPercent(trade.Item2), numberFormatIndex);
                        mXls.SetCellValue(currentLine, 8, FormatCurrency(trade.Item1), numberFormatIndex);
                        currentLine++;
                        result++;
                        idx++;
                    }
                }
                else
                {
                    mXls.SetCellValue(currentLine, 1, dje_zT4FDWNJ2LGM6Y7KLQ3JSGDZ9W3XUN9667S_ejd.dje_zUDCQ73NU_ejd(1760333214), descriptionFormatIndex);
                    mXls.SetCellValue(currentLine, 3, SharedGlobalStrings.dje_zSBTDFV6FPUCEJ6VQP9RBX_ejd(), descriptionFormatIndex);
                    var taxBasisTotal = mInvoiceReader.GetPropertyValue(InvoiceProperties.TaxBasisTotalAmount);
                    if (!string.IsNullOrEmpty(taxBasisTotal))
                        mXls.SetCellValue(currentLine, 8, taxBasisTotal, numberFormatIndex);
                    currentLine++;
                    result++;
                }
            }

            return result;

            void AddLayoutText(string text, int mergedColumnIndex, PrintableLineItem lineItem, List<(string text, int mergedColumnIndex)> layoutLines)
            {
                // Width for wrapping. Column 3 alone for index 0; otherwise the wide or the name
                // span minus 3×256 per indent level, never below the position width. Example:
                // level 2 and a name span of 12000 give 10464.
                int availableWidth = mergedColumnIndex == 0
                    ? mPositionColumnWidth
                    : Math.Max(mPositionColumnWidth, (mergedColumnIndex == 2 ? mQuantityColumnWidth : mNameDescriptionColumnWidth) - Math.Max(0, lineItem.Level) * 3 * 256);
                // A size of 0 is passed for normal text; only wide rows in small-font mode pass
                // the small size.
                int fontSize20 = mergedColumnIndex == 2 && mVisualizationLayout.SmallFontInSeparateLines ? smallFontSize20 : 0;

                foreach (var line in mColumnWidthHelper.GetAdjustedText(availableWidth, text, fontSize20).Split(new[] { InvoiceOptions.Separator }, StringSplitOptions.RemoveEmptyEntries))
                {
                    layoutLines.Add((line, mergedColumnIndex));
                }
            }

            // Level 0 or below keeps the base format. Higher levels get a copy with an indent of
            // at most 15, created once per style and level.
            int GetLayoutTextFormatIndex(int baseStyle, int level)
            {
                if (level <= 0)
                    return baseStyle;

                if (indentedFormats.TryGetValue((baseStyle, level), out var existingIndex))
                    return existingIndex;

                var indentedFormat = mXls.GetFormat(baseStyle);
                indentedFormat.Indent = (byte)Math.Min(level, 15);
                int indentedFormatIndex = mXls.AddFormat(indentedFormat);
                indentedFormats[(baseStyle, level)] = indentedFormatIndex;
                return indentedFormatIndex;
            }
        }

        /// <summary>
        /// Turns name and description into printable paragraphs without repeating text. Examples:
        /// "Widget" and "Widget blue" give only the description; "Widgets" and "Widget" give both,
        /// because the description's end falls inside a word.
        /// </summary>
        public static List<string> GetItemTextParagraphs(string name, string description)
        {
            var n = NormalizeLineItemText(name);
            var d = NormalizeLineItemText(description);
            var normalizedName = NormalizeForPrefixCheck(n);
            var normalizedDescription = NormalizeForPrefixCheck(d);
            var itemParagraphs = new List<string>();

            if (normalizedDescription.Length == 0 || string.Equals(normalizedName, normalizedDescription, StringComparison.OrdinalIgnoreCase))
            {
                itemParagraphs.Add(n);
            }
            else if (normalizedName.Length == 0 || IsPrefix(normalizedDescription, normalizedName))
            {
                itemParagraphs.Add(d);
            }
            else if (IsPrefix(normalizedName, normalizedDescription))
            {
                itemParagraphs.Add(n);
            }
            else
            {
                itemParagraphs.Add(n);
                itemParagraphs.Add(d);
            }

            // Splits every kept text into lines, trims them and drops empty ones. Both inputs
            // empty give an empty list.
            return itemParagraphs
                .SelectMany(t => t.Split('\n'))
                .Select(t => t.Trim())
                .Where(t => t.Length > 0)
                .ToList();
        }

        /// <summary>
        /// Null becomes empty, "\r\n" becomes InvoiceOptions.Separator, and a lone "\r" becomes
        /// "\n".
        /// </summary>
        private static string NormalizeLineItemText(string text)
        {
            return (text ?? string.Empty)
                .Replace("\r\n", InvoiceOptions.Separator)
                .Replace('\r', '\n');
        }

        /// <summary>
        /// Collapses any whitespace run to one space and trims the ends: " a  b\n c " gives "a b
        /// c".
        /// </summary>
        private static string NormalizeForPrefixCheck(string text)
        {
            return string.Join(" ", text.Split((char[])null, StringSplitOptions.RemoveEmptyEntries));
        }

        private static bool IsPrefix(string value, string prefix)
        {
            // A case-insensitive prefix that must end at the end of the value or before a
            // non-letter, non-digit character. "Widget blue" starts with "Widget"; "Widgets" does
            // not.
            return value.StartsWith(prefix, StringComparison.OrdinalIgnoreCase)
                && (value.Length == prefix.Length || !char.IsLetterOrDigit(value[prefix.Length]));
        }

        private static List<string> BuildMultilineItemNoteTexts(List<PrintableLineItem> allLineItems)
        {
            var allNoteTexts = new List<string>();
            // The additional reference is shared only when every item has one and all their
            // type-and-id pairs, compared as JSON, are identical. An empty item list gives zero
            // distinct pairs and adds nothing.
            if (allLineItems.All(p => p.AdditionalReferencedDocuments?.FirstOrDefault() != null))
            {
                if (allLineItems.SelectMany(p => p.AdditionalReferencedDocuments.Select(d => new { d.ReferenceTypeCode, d.ID }))
                        .Select(r => JsonConvert.SerializeObject(r))
                        .ToHashSet().Count == 1)
                {
                    allNoteTexts.Add(GetDocumentID(allLineItems.First().AdditionalReferencedDocuments.First()));
                }
            }
            // The delivery note is treated the same way: every item needs one, with equal id and
            // issue date.
            if (allLineItems.All(p => p.DeliveryNoteReferencedDocument != null))
            {
                if (allLineItems.Select(p => new { p.DeliveryNoteReferencedDocument.ID, p.DeliveryNoteReferencedDocument.IssueDateTime })
                        .Select(r => JsonConvert.SerializeObject(r))
                        .ToHashSet().Count == 1)
                {
                    allNoteTexts.Add(CreateReferenceDocumentNote(allLineItems.First().DeliveryNoteReferencedDocument));
                }
            }

            return allNoteTexts;
        }

        /// <summary>
        /// Returns an item's first additional reference and its delivery note as text, leaving out
        /// any text already printed as a shared reference.
        /// </summary>
        private static List<string> GetAdditionalReferenceDocumentText(List<string> multilineNotes, PrintableLineItem item)
        {
            List<string> result = new List<string>();

            if (item.AdditionalReferencedDocuments?.FirstOrDefault() != null)
            {
                var addtionalReference = GetDocumentID(item.AdditionalReferencedDocuments.First());
                if (!multilineNotes.Contains(addtionalReference))
                {
                    result.Add(addtionalReference);
                }
            }
            if (item.DeliveryNoteReferencedDocument != null)
            {
                var deliveryNoteReference = CreateReferenceDocumentNote(item.DeliveryNoteReferencedDocument);
                if (!multilineNotes.Contains(deliveryNoteReference))
                {
                    result.Add(deliveryNoteReference);
                }
            }

            return result;
        }

        /// <summary>
        /// Returns the type code, plus a fixed text and the id when the id is set. A null code
        /// counts as empty.
        /// </summary>
        private static string GetDocumentID(PrintableReferencedDocument item)
        {
            var noteText = item.ReferenceTypeCode ?? string.Empty;
            if (!string.IsNullOrEmpty(item.ID))
            {
                noteText += dje_zT4FDWNJ2LGM6Y7KLQ3JSGDZ9W3XUN9667S_ejd.dje_zUDCQ73NU_ejd(1760345804) + item.ID;
            }

            return noteText;
        }

        private static string CreateReferenceDocumentNote(PrintableDeliveryNote item)
        {
            var noteText = string.Empty;
            // Returns empty when the note has neither an id nor a date. Otherwise it gives the
            // label, the optional id and the optional date with its label.
            if (item.IssueDateTime != null || !string.IsNullOrEmpty(item.ID))
            {
                noteText = SharedGlobalStrings.dje_z8CUJZQMPLXLGL2QNYTWCLWYLT97A_ejd();
                if (!string.IsNullOrEmpty(item.ID))
                {
                    noteText += dje_zT4FDWNJ2LGM6Y7KLQ3JSGDZ9W3XUN9667S_ejd.dje_zUDCQ73NU_ejd(1760345804) + item.ID;
                }

                if (item.IssueDateTime != null)
                {
                    noteText += dje_zT4FDWNJ2LGM6Y7KLQ3JSGDZ9W3XUN9667S_ejd.dje_zUDCQ73NU_ejd(1760336735) + SharedGlobalStrings.dje_z9NNNLYSBD5JSXGUY4NF33EW5CAZQM7JXN3K6A6RM_ejd() + dje_zT4FDWNJ2LGM6Y7KLQ3JSGDZ9W3XUN9667S_ejd.dje_zUDCQ73NU_ejd(1760336735) + item.IssueDateTime.Value.ToString(dje_zT4FDWNJ2LGM6Y7KLQ3JSGDZ9W3XUN9667S_ejd.dje_zUDCQ73NU_ejd(1760345813));
                }
            }

            return noteText;
        }

        /// <summary>
        /// Writes the totals block from startingRow. It returns the number of label rows added, not
        /// counting the spacer and border rows.
        /// </summary>
        private int SetupPrintedSummaries(int startingRow)
        {
            int contentRowsCreated = 0;

            var summaryStyle = mXls.GetCellVisibleFormatDef(1, 1);
            summaryStyle.HAlignment = THFlxAlignment.right;
            summaryStyle.VAlignment = TVFlxAlignment.top;
            summaryStyle.Font.Style = TFlxFontStyles.None;
            summaryStyle.Borders = new TFlxBorders();
            int summaryStyleIndex = mXls.AddFormat(summaryStyle);

            var topLineStyle = mXls.GetCellVisibleFormatDef(1, 1);
            topLineStyle.HAlignment = THFlxAlignment.right;
            topLineStyle.VAlignment = TVFlxAlignment.top;
            topLineStyle.Font.Style = TFlxFontStyles.None;
            topLineStyle.Borders = new TFlxBorders();
            topLineStyle.Borders.Top = new TFlxOneBorder(TFlxBorderStyle.Thin, TExcelColor.Automatic);
            int topLineStyleIndex = mXls.AddFormat(topLineStyle);

            var altSummaryStyle = mXls.GetCellVisibleFormatDef(1, 1);
            altSummaryStyle.HAlignment = THFlxAlignment.right;
            altSummaryStyle.VAlignment = TVFlxAlignment.top;
            altSummaryStyle.Font.Style = TFlxFontStyles.Bold;
            altSummaryStyle.Borders = new TFlxBorders();
            altSummaryStyle.Borders.Top = new TFlxOneBorder(TFlxBorderStyle.Thin, TExcelColor.Automatic);
            int altSummaryStyleIndex = mXls.AddFormat(altSummaryStyle);

            var taxDetailStyle = mXls.GetCellVisibleFormatDef(1, 1);
            taxDetailStyle.HAlignment = THFlxAlignment.right;
            taxDetailStyle.VAlignment = TVFlxAlignment.top;
            taxDetailStyle.Font.Style = TFlxFontStyles.None;
            taxDetailStyle.Font.Color = TExcelColor.FromArgb(89, 89, 89);
            taxDetailStyle.Borders = new TFlxBorders();
            int taxDetailStyleIndex = mXls.AddFormat(taxDetailStyle);

            var currency = mInvoiceReader.GetPropertyValue(InvoiceProperties.InvoiceCurrency);
            var applicableTrades = mInvoiceReader.GetApplicableTradeTaxSummary();

            int rowIndex = startingRow;
            // Spacer row of 5 pt before the first total.
            mXls.SetRowHeight(rowIndex++, 100);

            // The line total and the due amount are bordered rows; the other totals are plain.
            AddSummaryLine(SharedGlobalStrings.dje_zEAJBNMHPXQJECW4MFTT4U3SGMJLERLEU6V4WMQ28594E7JM6SXBQKVGW2TRQ_ejd(), InvoiceProperties.LineTotalAmount, topLineStyleIndex, true);
            AddSummaryLine(SharedGlobalStrings.dje_qFSZ7G9GNEFT63ZW63VDFELNPCAXRK2XK24N9GY94ERGKKZH42R9A_ejd(), InvoiceProperties.AllowanceTotalAmount, summaryStyleIndex, false);
            AddSummaryLine(SharedGlobalStrings.dje_q6WHE54QJR3DX2NG9UQTU9YDYZRGP9G2DB9CMY42LRG8DCQXZV59A_ejd(), InvoiceProperties.ChargeTotalAmount, summaryStyleIndex, false);
            AddSummaryLine(SharedGlobalStrings.dje_zGLALE2WBLF82KNEBYX8PYE7KMNLZAX2XD2_ejd(), InvoiceProperties.TaxBasisTotalAmount, summaryStyleIndex, false);

            // With exactly one tax rate, that rate is appended to the tax total label.
            var taxTotalAmountLabel = SharedGlobalStrings.dje_zEH22WLCU8K7MGJ77Y6VMNB2UNMP8JXDWE3U4Q7CT_ejd();
            if (applicableTrades.Count == 1)
            {
                taxTotalAmountLabel += dje_zT4FDWNJ2LGM6Y7KLQ3JSGDZ9W3XUN9667S_ejd.dje_zUDCQ73NU_ejd(1760345840) + SharedGlobalStrings.dje_zL2VWE9QAVHNMCQA_ejd() + dje_zT4FDWNJ2LGM6Y7KLQ3JSGDZ9W3XUN9667S_ejd.dje_zUDCQ73NU_ejd(1760336735) + FormatTaxPercent(applicableTrades[0].Item2) + dje_zT4FDWNJ2LGM6Y7KLQ3JSGDZ9W3XUN9667S_ejd.dje_zUDCQ73NU_ejd(1760345849);
            }

            AddSummaryLine(taxTotalAmountLabel, InvoiceProperties.TaxTotalAmount, summaryStyleIndex, false);
            // With several rates, a grey detail line follows for each one, showing the rate and
            // basis amount in the label and the tax amount as the value.
            if (applicableTrades.Count > 1)
            {
                foreach (var trade in applicableTrades)
                {
                    AddSummarLine(string.Format(SharedGlobalStrings.dje_zRESGQFQ43KK7PJWTQ69KSJRVTJVA_ejd(), SharedGlobalStrings.dje_zL2VWE9QAVHNMCQA_ejd() + dje_zT4FDWNJ2LGM6Y7KLQ3JSGDZ9W3XUN9667S_ejd.dje_zUDCQ73NU_ejd(1760336735) + FormatTaxPercent(trade.Item2), FormatCurrency(trade.Item1) + dje_zT4FDWNJ2LGM6Y7KLQ3JSGDZ9W3XUN9667S_ejd.dje_zUDCQ73NU_ejd(1760336735) + currency), FormatCurrency(trade.Item3) + dje_zT4FDWNJ2LGM6Y7KLQ3JSGDZ9W3XUN9667S_ejd.dje_zUDCQ73NU_ejd(1760336735) + currency, taxDetailStyleIndex, false);
                }
            }

            AddSummaryLine(SharedGlobalStrings.dje_z4LYRB4BQPRH4S6ARGRDHB5GX59P9VY2F3QDCA9H8_ejd(), InvoiceProperties.GrandTotalAmount, summaryStyleIndex, false);
            AddSummaryLine(SharedGlobalStrings.dje_zEXVD36U6MDUDEG5YH53Y4QMT3LBWU2PEMHZN94P548HRBE2_ejd(), InvoiceProperties.TotalPrepaidAmount, summaryStyleIndex, false);
            AddSummaryLine(SharedGlobalStrings.dje_z9NLWRAGKFE9ZFXCVJUNB46FD4PSDM3KE6A_ejd(), InvoiceProperties.RoundingAmount, summaryStyleIndex, false);

            // Spacer row of 5 pt before the amount due.
            mXls.SetRowHeight(rowIndex++, 100);
            AddSummaryLine(SharedGlobalStrings.dje_q2BDZ8BBNFR7HHYP3X9S4RYHWUQJF3TVS44U5J9ZH3SXFM3XBL3AQ_ejd(), InvoiceProperties.DuePayableAmount, altSummaryStyleIndex, true);

            // Closing row of empty cells with a double top border across all eight columns.
            var emptyRowStyle = mXls.GetCellVisibleFormatDef(1, 1);
            emptyRowStyle.Borders = new TFlxBorders();
            emptyRowStyle.Borders.Top = new TFlxOneBorder(TFlxBorderStyle.Double, TExcelColor.Automatic);
            var emptyRowStyleIndex = mXls.AddFormat(emptyRowStyle);

            mXls.SetRowHeight(rowIndex++, 100);
            for (var i = 1; i <= 8; i++)
            {
                mXls.SetCellValue(rowIndex, i, string.Empty, emptyRowStyleIndex);
            }

            // Keeps the whole totals block on one page.
            mXls.KeepRowsTogether(startingRow, rowIndex, 1, false);

            return contentRowsCreated;

            void AddSummaryLine(string labelText, InvoiceProperties propertyToSetValueFrom, int style,
                bool rowShallBeIndependent)
            {
                var propertyValueText = mInvoiceReader.GetPropertyValue(propertyToSetValueFrom);
                if (string.IsNullOrEmpty(propertyValueText)) return;
                // Skips values whose digits are all zero, such as "0.00". A value with no digits
                // at all is skipped too.
                if (!propertyValueText.Where(char.IsDigit).All(c => c == '0'))
                {
                    AddSummarLine(labelText, propertyValueText + dje_zT4FDWNJ2LGM6Y7KLQ3JSGDZ9W3XUN9667S_ejd.dje_zUDCQ73NU_ejd(1760336735) + currency, style, rowShallBeIndependent);
                }
            }

            // Writes the label, merged over columns 1–7, and the value in column 8, then advances
            // rowIndex and the count.
            void AddSummarLine(string lableText, string appendText, int style, bool rowShallBeIndependent)
            {
                mXls.MergeCells(rowIndex, 1, rowIndex, 7);
                if (rowShallBeIndependent)
                {
                    // Bordered rows also format the empty cells in columns 2–7, so the border
                    // spans the merged label area.
                    for (int i = 2; i < 8; i++)
                    {
                        mXls.SetCellValue(rowIndex, i, string.Empty, style);
                    }
                }

                mXls.SetCellValue(rowIndex, 1, lableText + dje_zT4FDWNJ2LGM6Y7KLQ3JSGDZ9W3XUN9667S_ejd.dje_zUDCQ73NU_ejd(1760332175), style);
                mXls.SetCellValue(rowIndex++, 8, appendText, style);

                contentRowsCreated++;
            }
        }
    }
}
