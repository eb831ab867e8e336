/*
 * Prints an image file on a named printer or to a file path. On non-Windows hosts it either copies
 * the file to the target path or hands its bytes and copy count to the printer host. On Windows it
 * builds a PrintDocument with zero margins and loads the image once from an in-memory copy of the
 * file, and its event handlers share that image with PrintPageImage. QueryPageSettings picks the
 * orientation before each page, and PrintPageImage sizes and places the image. A multi-frame image
 * is printed as one job per frame, with each frame selected before its job starts.
 */
using DevExpress.Pdf;
using System;
using System.Drawing;
using System.Drawing.Imaging;
using System.Drawing.Printing;
using System.IO;


namespace MelroLia
{
    /// <summary>
    /// Handles printing of images (TIFF, PNG, JPG, GIF, BMP) without external dependencies.
    /// Uses System.Drawing.Printing.PrintDocument for direct printer output and print-to-file.
    /// </summary>
    public static class ImagePrintHelper
    {
        /// <summary>
        /// Returns false with errorMsg set only when the printer name fails validation; other
        /// failures, such as a missing file, surface as exceptions.
        /// </summary>
        public static bool Print(string filePath, PagePrintSettings settings, string printerName, string printToFilePath, out string errorMsg)
        {
            errorMsg = string.Empty;

            // The print document of System.Drawing reaches the Windows print spooler; elsewhere the printer host stand-in takes the job.
            if (!OperatingSystem.IsWindows())
            {
                if (!string.IsNullOrEmpty(printToFilePath))
                {
                    // GetFullPath makes a bare file name resolve against the current directory, so
                    // CreateDirectory always gets a directory; the copy overwrites an existing
                    // file at the target.
                    Directory.CreateDirectory(Path.GetDirectoryName(Path.GetFullPath(printToFilePath)));
                    File.Copy(filePath, printToFilePath, true);
                }
                else if (!PrinterHelper.IsValidPrinter(printerName))
                {
                    errorMsg = string.Format(SharedGlobalStrings.PrinterNotFound, printerName);
                    return false;
                }
                else
                {
                    // Only the extension, raw bytes and copy count are passed on, so the other
                    // page settings do not apply on this path.
                    PrinterHost.PrintFile(printerName, Path.GetExtension(filePath), File.ReadAllBytes(filePath), settings.Copies);
                }
                return true;
            }

            using (var printDoc = new PrintDocument())
            {
                var printerSettings = new PrinterSettings
                {
                    PrinterName = printerName
                };

                // An unknown printer is rejected before the file is read, even when output goes to
                // a file.
                if (!printerSettings.IsValid)
                {
                    errorMsg = string.Format(SharedGlobalStrings.PrinterNotFound, printerName);
                    return false;
                }

                // Configure for print-to-file output if needed
                if (!string.IsNullOrEmpty(printToFilePath))
                {
                    printerSettings.PrintToFile = true;
                    printerSettings.PrintFileName = printToFilePath;

                    // A bare file name has an empty directory part, so CreateDirectory is skipped
                    // and the file is written relative to the working directory.
                    string directory = Path.GetDirectoryName(printToFilePath);
                    if (!string.IsNullOrEmpty(directory))
                    {
                        Directory.CreateDirectory(directory);
                    }
                }

                printDoc.PrinterSettings = printerSettings;
                printDoc.PrintController = new StandardPrintController();
                // With zero margins and OriginAtMargins false, drawing starts at the printable
                // area's corner, and PrintPageImage adds its own offsets from the hard margins.
                printDoc.DefaultPageSettings.Margins = new Margins(0, 0, 0, 0);
                printDoc.OriginAtMargins = false;
                printDoc.DocumentName = Path.GetFileName(filePath);

                // Loading from a MemoryStream leaves the file unlocked, and the stream stays alive
                // with the image, which a stream-backed GDI+ image needs.
                using (var image = Image.FromStream(new MemoryStream(File.ReadAllBytes(filePath))))
                {
                    int imageWidth = image.Width;
                    int imageHeight = image.Height;

                    bool autoRotate = settings.AutoRotateOption == PagePrintSettings.AutoRotateOptions.DoAutoRotate;
                    bool autoCenter = settings.AutoCenterOption == PagePrintSettings.AutoCenterOptions.DoAutoCenter;
                    PagePrintSettings.PrintSizeModeOptions scaleMode = settings.PrintSizeModeOption;
                    int scalePercent = settings.ScalingInPercent;

                    printDoc.PrintPage += (sender, e) =>
                    {
                        PrintPageImage(e, image, imageWidth, imageHeight, settings, scaleMode, scalePercent, autoCenter);
                    };

                    // This runs before each page's PrintPage, so the orientation chosen here
                    // decides which paper side PrintPageImage treats as width.
                    printDoc.QueryPageSettings += (sender, e) =>
                    {
                        if (!autoRotate) return;

                        // Paper size is in hundredths of an inch and is compared directly with
                        // pixel width. For example, with Letter portrait at 850 wide, a 1200x800
                        // image is wider than both 850 and its own height, so it goes landscape.
                        float paperW = e.PageSettings.Landscape
                            ? e.PageSettings.PaperSize.Height : e.PageSettings.PaperSize.Width;

                        // Determine page orientation
                        if (!settings.UsePrintersDefaultPrintSettings &&
                            !settings.PrintImagesInActualSize &&
                            scaleMode == PagePrintSettings.PrintSizeModeOptions.Fit)
                        {
                            // Rotate if image is wider than tall
                            e.PageSettings.Landscape = imageWidth > imageHeight;
                        }
                        else
                        {
                            // Simple check: is the image wider than the paper in this orientation?
                            e.PageSettings.Landscape = imageWidth > paperW && imageWidth > imageHeight;
                        }
                    };

                    // Handle multi-frame TIFF: print each page of the TIFF
                    int frameCount = 1;
                    // GetFrameCount throws for formats without a page dimension; frameCount then
                    // stays 1 and a single job prints.
                    try { frameCount = image.GetFrameCount(FrameDimension.Page); } catch { /* not a multi-frame image */ }

                    if (frameCount == 1)
                    {
                        printDoc.Print();
                    }
                    else
                    {
                        for (int page = 0; page < frameCount; page++)
                        {
                            // The width and height captured earlier come from the first frame and
                            // are reused for every frame.
                            image.SelectActiveFrame(FrameDimension.Page, page);

                            if (autoRotate)
                            {
                                // QueryPageSettings runs again during this job and sets Landscape
                                // once more before the page prints.
                                printDoc.DefaultPageSettings.Landscape = imageWidth > imageHeight;
                            }

                            printDoc.Print();
                        }
                    }
                }

                return true;
            }
        }

        private static void PrintPageImage(
            PrintPageEventArgs e,
            Image image,
            int rawImageWidth,
            int rawImageHeight,
            PagePrintSettings settings,
            PagePrintSettings.PrintSizeModeOptions scaleMode,
            int scalePercent,
            bool autoCenter)
        {
            // Landscape swaps the paper sides. For example, A4 at 827x1169 becomes 1169 wide and
            // 827 tall.
            float paperWidth = e.PageSettings.Landscape
                ? e.PageSettings.PaperSize.Height : e.PageSettings.PaperSize.Width;
            float paperHeight = e.PageSettings.Landscape
                ? e.PageSettings.PaperSize.Width : e.PageSettings.PaperSize.Height;
            float marginX = e.PageSettings.HardMarginX;
            float marginY = e.PageSettings.HardMarginY;
            // Four times each hard margin is subtracted. For example, 850 wide with HardMarginX 25
            // leaves 750.
            float availableWidth = paperWidth - marginX * 4;
            float availableHeight = paperHeight - marginY * 4;

            int printWidth = rawImageWidth;
            int printHeight = rawImageHeight;

            // Calculate scaled dimensions
            if (!settings.UsePrintersDefaultPrintSettings &&
                !settings.PrintImagesInActualSize)
            {
                switch (scaleMode)
                {
                    // The factor uses the full paper height. For example, a 1000x2000 image on
                    // 1100-high paper scales by 0.55 to 550x1100, which exceeds availableHeight
                    // and goes to the oversized branch.
                    case PagePrintSettings.PrintSizeModeOptions.Fit:
                        // Fit image to paper height, maintaining aspect ratio
                        printWidth = (int)(rawImageWidth * (paperHeight / rawImageHeight));
                        printHeight = (int)paperHeight;
                        break;
                    case PagePrintSettings.PrintSizeModeOptions.CustomScale:
                        // For example, 50 percent of 1000x800 gives 500x400, and the int casts
                        // drop any fractions.
                        printWidth = (int)(rawImageWidth * (scalePercent / 100f));
                        printHeight = (int)(rawImageHeight * (scalePercent / 100f));
                        break;
                }
            }

            // Actual-size and printer-default modes skip the scaling above and use raw pixel
            // counts as page units here.
            if (printWidth <= availableWidth && printHeight <= availableHeight)
            {
                // Image fits within bounds - print it
                float x = autoCenter ? marginX + (availableWidth - printWidth) / 2 : marginX;
                float y = autoCenter ? marginY + (availableHeight - printHeight) / 2 : marginY;

                e.Graphics.DrawImage(image,
                    new RectangleF(x, y, printWidth, printHeight));
            }
            else
            {

            // Shrink if needed
            if (settings.ShrinkOversizedImages)
            {
                // The larger overflow factor makes both sides fit. For example, 1500x1000 into
                // 750x1000 gives max(2, 1) = 2, so the image is drawn at 750x500.
                float ratio = Math.Max(printWidth / availableWidth, printHeight / availableHeight);

                if (scaleMode == PagePrintSettings.PrintSizeModeOptions.CustomScale)
                {
                    // With CustomScale the ratio of 1 keeps the requested scaled size unchanged.
                    ratio = 1;
                }

                availableWidth = printWidth / ratio;
                availableHeight = printHeight / ratio;
            }
            else
            {
                // Without shrinking, the image is drawn at its full computed size from the margin
                // corner and extends past the usable area.
                availableWidth = printWidth;
                availableHeight = printHeight;
            }

                e.Graphics.DrawImage(image,
                    new RectangleF(marginX, marginY,
                        availableWidth,
                        availableHeight));
            }

            // Each job holds exactly one page; multiple frames are handled by separate Print
            // calls.
            e.HasMorePages = false;
        }
    }
}
