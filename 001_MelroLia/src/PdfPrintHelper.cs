/*
 * Prints an existing PDF file through DevExpress's PdfDocumentProcessor. It first turns a
 * PagePrintSettings object into System.Drawing PrinterSettings, then into PdfPrinterSettings. The
 * file and printer are checked before anything else, and output can be sent to a file instead of
 * the printer. After loading the document, the code resolves the page range and scale mode and may
 * attach two per-page handlers before calling Print. The orientation handler runs on
 * QueryPageSettings and the centering handler on PrintPage; both work out each page's displayed
 * size from its crop box and rotation.
 */
using DevExpress.Pdf;
using System.Drawing.Printing;
using System.Linq;

namespace MelroLia
{
  public static class PdfPrintHelper
  {
    /// <summary>
    /// Returns false, with errorMsg set, only for a missing file or, on Windows, a printer that is
    /// not valid. Every other path returns true, including an unresolvable page range where nothing
    /// prints. Exceptions from loading or printing propagate.
    /// </summary>
    public static bool Print(string pdfPath, PagePrintSettings ps, string printerName, string printToFilePath, out string errorMsg)
    {
      errorMsg = string.Empty;
      if (!System.IO.File.Exists(pdfPath))
      {
        errorMsg = SharedGlobalStrings.FileDoesNotExist();
        return false;
      }
      // A copy count of zero or less falls back to one copy.
      PrinterSettings printerSettings = new PrinterSettings()
      {
        PrinterName = printerName,
        Copies = ps.Copies > 0 ? ps.Copies : (short)1,
        Collate = ps.Collate
      };
      // The printer settings of System.Drawing reach the Windows print spooler; elsewhere the printer host stand-in takes the job.
      if (OperatingSystem.IsWindows() && !printerSettings.IsValid)
      {
        errorMsg = string.Format(SharedGlobalStrings.PrinterNotFoundX, printerName);
        return false;
      }
      // Duplex is overridden only when a specific mode is requested; otherwise the printer keeps
      // its own setting.
      if (ps.Duplex != Duplex.Default)
        printerSettings.Duplex = ps.Duplex;
      if (!ps.UsePrintersDefaultPrintSettings && OperatingSystem.IsWindows())
      {
        printerSettings.DefaultPageSettings.Color = ps.Color;
        printerSettings.DefaultPageSettings.Landscape = ps.Landscape;
      }
      if (!string.IsNullOrEmpty(printToFilePath))
      {
        printerSettings.PrintToFile = true;
        printerSettings.PrintFileName = printToFilePath;
        // A bare file name yields no directory part, so a folder is created only when the path
        // names one.
        string directoryName = System.IO.Path.GetDirectoryName(printToFilePath);
        if (!string.IsNullOrEmpty(directoryName))
          System.IO.Directory.CreateDirectory(directoryName);
      }
      using (PdfDocumentProcessor pdfProcessor = new PdfDocumentProcessor())
      {
        pdfProcessor.LoadDocument(pdfPath);
        PdfPrinterSettings pdfPrinterSettings = new PdfPrinterSettings(printerSettings);
        // GetPageRange needs the page count, so this must follow LoadDocument. For a start of 3
        // and an end of 5, Range(3, 3) gives pages 3, 4 and 5.
        if (ps.PageRange != null && ps.PageRange.Range == PageRange.Ranges.SomePages && ps.PageRange.GetPageRange(pdfProcessor.Document.Pages.Count, out int startPageNumber, out int endPageNumber))
          pdfPrinterSettings.PageNumbers = Enumerable.Range(startPageNumber, endPageNumber - startPageNumber + 1).ToArray();
        else if (ps.PageRange != null && ps.PageRange.Range == PageRange.Ranges.SomePages)
          return true;
        pdfPrinterSettings.ScaleMode = ps.PrintSizeModeOption switch
        {
          PagePrintSettings.PrintSizeModeOptions.ActualSize => PdfPrintScaleMode.ActualSize,
          PagePrintSettings.PrintSizeModeOptions.CustomScale => PdfPrintScaleMode.CustomScale,
          _ => PdfPrintScaleMode.Fit,
        };
        if (ps.PrintSizeModeOption == PagePrintSettings.PrintSizeModeOptions.CustomScale)
          pdfPrinterSettings.Scale = ps.ScalingInPercent;
        if (ps.AutoRotateOption == PagePrintSettings.AutoRotateOptions.OnPage)
        {
          pdfProcessor.QueryPageSettings += (_, e) =>
          {
            // PageNumber is 1-based; a number outside the document leaves the page settings
            // untouched.
            int i = e.PageNumber - 1;
            if (i < 0 || i >= pdfProcessor.Document.Pages.Count) return;
            PdfPage page = pdfProcessor.Document.Pages[i];
            PdfRectangle cropBox = page.CropBox;
            int rotate = page.Rotate;
            // A rotation of 90 or 270 swaps width and height, so the code compares the page as it
            // is displayed.
            bool swapped = rotate == 90 || rotate == 270;
            float pdfW = swapped ? (float)cropBox.Height : (float)cropBox.Width;
            float pdfH = swapped ? (float)cropBox.Width : (float)cropBox.Height;
            bool pagePortrait = pdfW <= pdfH;
            if (ps.PrintSizeModeOption == PagePrintSettings.PrintSizeModeOptions.ActualSize)
            {
              e.PageSettings.Landscape = !pagePortrait;
            }
            else
            {
              var printable = e.PageSettings.PrintableArea;
              float scale = System.Math.Min(printable.Width / pdfW, printable.Height / pdfH);
              float landscapeToo = System.Math.Min(printable.Height / pdfW, printable.Width / pdfH);
              // The orientation flips only when turning the sheet gains over 20% in fit scale. For
              // a printable area of 800x1100 and a 792x612 page, scale is 1.01 and landscapeToo is
              // 1.31, which is above 1.21, so it flips.
              bool rotateToExploitSheet = landscapeToo > (scale * 1.2f);
              if (rotateToExploitSheet)
              {
                e.PageSettings.Landscape = !e.PageSettings.Landscape;
              }
            }
          };
        }
        if (ps.AutoCenterOption == PagePrintSettings.AutoCenterOptions.OnPage)
        {
          pdfProcessor.PrintPage += (_, e) =>
          {
            int i = e.PageNumber - 1;
            if (i < 0 || i >= pdfProcessor.Document.Pages.Count) return;
            PdfPage page = pdfProcessor.Document.Pages[i];
            PdfRectangle cropBox = page.CropBox;
            int rotate = page.Rotate;
            bool swapped = rotate == 90 || rotate == 270;
            float pdfW = swapped ? (float)cropBox.Height : (float)cropBox.Width;
            float pdfH = swapped ? (float)cropBox.Width : (float)cropBox.Height;
            var printable = e.PageSettings.PrintableArea;
            // Points become hundredths of an inch to match PrintableArea; for example, 612 pt
            // gives 850.
            float DX = pdfW / 72.0f * 100.0f;
            float DY = pdfH / 72.0f * 100.0f;
            float PrintScaleFactor = 1.0f;
            if (pdfPrinterSettings.ScaleMode == PdfPrintScaleMode.Fit)
            {
              PrintScaleFactor = System.Math.Min(printable.Width / DX, printable.Height / DY);
              // Fit shrinks pages that are too large but never enlarges small ones.
              if (PrintScaleFactor > 1.0f)
                PrintScaleFactor = 1.0f;
            }
            else if (pdfPrinterSettings.ScaleMode == PdfPrintScaleMode.CustomScale)
            {
              PrintScaleFactor = pdfPrinterSettings.Scale / 100.0f;
            }
            // Offsets are half the free space on each axis. A 500 pt page at actual size is 694.4
            // wide, so an 800-wide area gives 52.8. Negative offsets are clamped to zero, so
            // oversized pages are never shifted up or left.
            float offsetX = (printable.Width - DX * PrintScaleFactor) / 2.0f;
            float offsetY = (printable.Height - DY * PrintScaleFactor) / 2.0f;
            if (offsetX > 0.0f || offsetY > 0.0f)
              e.Graphics.TranslateTransform(System.Math.Max(0.0f, offsetX), System.Math.Max(0.0f, offsetY));
          };
        }
        pdfProcessor.Print(pdfPrinterSettings);
      }
      return true;
    }
  }
}
