/*
 * Renders one page of a PDF file into an Avalonia WriteableBitmap and answers page count and page
 * width queries. Each call runs the engine initialization and reloads the file, then disposes the
 * document, page and native bitmap before returning. Only the WriteableBitmap in the result
 * outlives the call and belongs to the caller. PageWidthPt turns any failure into 0, while
 * PageCount and Render let load errors reach the caller.
 */
using Avalonia;
using Avalonia.Media.Imaging;
using Avalonia.Platform;
using Patagames.Pdf.Enums;
using Patagames.Pdf.Net;
using System;
using System.Runtime.InteropServices;

namespace AutomaticZugferdGenerator.Services
{
    /// <summary>
    /// Rendert Seiten einer PDF-Datei mit Pdfium.NET in eine Avalonia-Bitmap.
    /// </summary>
    public static class PdfRenderer
    {
        public sealed record RenderedPage(
            WriteableBitmap Bitmap,
            double WidthPt,     // Original-Seitengröße in PDF-Punkten
            double HeightPt,
            int PageCount,      // gesamte Seitenzahl im Dokument
            double DeviceScale);

        /// <summary>Anzahl der Seiten im PDF.</summary>
        public static int PageCount(string pdfPath)
        {
            PrisaRel.PdfEngine.Initialize();
            using PdfDocument Document = PdfDocument.Load(pdfPath);
            return Document.Pages.Count;
        }

        public static double PageWidthPt(string pdfPath, int pageIndex)
        {
            try
            {
                PrisaRel.PdfEngine.Initialize();
                using PdfDocument Document = PdfDocument.Load(pdfPath);
                // An empty document returns 0 before clamping; otherwise an out-of-range index is
                // clamped, so index 5 on a three-page file reads page 2.
                if (Document.Pages.Count == 0)
                    return 0;

                using PdfPage Page = Document.Pages[Math.Clamp(pageIndex, 0, Document.Pages.Count - 1)];
                return Page.Width;
            }
            catch
            {
                // Any exception, including a missing or unreadable file, becomes 0.
                return 0;
            }
        }

        /// <summary>Rendert die angegebene Seite (0-basiert) in eine WriteableBitmap.</summary>
        public static RenderedPage Render(string pdfPath, int pageIndex, double pixelsPerPoint, double deviceScale = 1.0)
        {
            // Example: pixelsPerPoint 1.5 with deviceScale 10 clamps to 8 and gives 12 pixels per
            // point; the clamped value is what the result reports.
            deviceScale = Math.Clamp(deviceScale, 0.5, 8.0);
            double EffectivePixelsPerPoint = pixelsPerPoint * deviceScale;
            PrisaRel.PdfEngine.Initialize();

            using PdfDocument Document = PdfDocument.Load(pdfPath);

            int PageCount = Document.Pages.Count;
            pageIndex = Math.Clamp(pageIndex, 0, PageCount - 1);

            using PdfPage Page = Document.Pages[pageIndex];
            double WidthPt = Page.Width;
            double HeightPt = Page.Height;

            // A 612-point-wide page at 1.5 pixels per point and scale 2 becomes 1836 pixels;
            // Math.Max keeps each side at least 1 pixel for tiny pages or scales.
            int WidthPx = Math.Max(1, (int)Math.Round(WidthPt * EffectivePixelsPerPoint));
            int HeightPx = Math.Max(1, (int)Math.Round(HeightPt * EffectivePixelsPerPoint));

            using PdfBitmap Bitmap = new(WidthPx, HeightPx, true, false);
            // The white fill comes first, so areas the page does not paint come out white.
            Bitmap.FillRect(0, 0, WidthPx, HeightPx, Patagames.Pdf.FS_COLOR.White);
            Page.RenderEx(Bitmap, 0, 0, WidthPx, HeightPx, PageRotate.Normal, RenderFlags.FPDF_ANNOT);

            WriteableBitmap Output = new(
                new PixelSize(WidthPx, HeightPx),
                new Vector(96, 96),
                PixelFormat.Bgra8888,
                AlphaFormat.Opaque);

            using ILockedFramebuffer Framebuffer = Output.Lock();
            int RowBytes = WidthPx * 4;
            byte[] Row = new byte[RowBytes];
            // Copied row by row because the native stride and the framebuffer's RowBytes can
            // differ; only WidthPx*4 bytes per row move, e.g. 7344 for 1836 pixels, with byte
            // order kept into the Bgra8888 target.
            for (int Y = 0; Y < HeightPx; Y++)
            {
                Marshal.Copy(Bitmap.Buffer + Y * Bitmap.Stride, Row, 0, RowBytes);
                Marshal.Copy(Row, 0, Framebuffer.Address + Y * Framebuffer.RowBytes, RowBytes);
            }

            return new RenderedPage(Output, WidthPt, HeightPt, PageCount, deviceScale);
        }
    }
}
