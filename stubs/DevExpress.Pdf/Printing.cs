// Stand-in for DevExpress.Pdf printing. The printer is a host that is not rebuilt here: the
// PrinterHost below is a plain stand-in – a print-to-file job writes the PDF to the file, any other
// job is stored as the file it would print in the printer's folder (one folder per printer under the
// spool folder; the folders are the printers there are) and handed to CUPS `lp` where it exists.
using System.Diagnostics;
using System.Drawing;
using System.Drawing.Printing;

namespace DevExpress.Pdf
{
    public sealed class PdfPrinterSettings
    {
        public PdfPrinterSettings(PrinterSettings settings) { Settings = settings; }

        public PrinterSettings Settings { get; }

        public int[]? PageNumbers { get; set; }

        public PdfPrintScaleMode ScaleMode { get; set; } = PdfPrintScaleMode.Fit;

        public float Scale { get; set; } = 100f;
    }

    public enum PdfPrintScaleMode { ActualSize, CustomScale, Fit }

    /// <summary>Page set-up of one printed page (sizes in hundredths of an inch, A4).</summary>
    public sealed class PdfPageSettings
    {
        internal PdfPageSettings(bool landscape) { Landscape = landscape; }

        public bool Landscape { get; set; }

        public RectangleF PrintableArea => Landscape ? new RectangleF(0, 0, 1169, 827) : new RectangleF(0, 0, 827, 1169);
    }

    public sealed class PdfQueryPageSettingsEventArgs : EventArgs
    {
        internal PdfQueryPageSettingsEventArgs(int pageNumber, PdfPageSettings settings)
        {
            PageNumber = pageNumber;
            PageSettings = settings;
        }

        public int PageNumber { get; }

        public PdfPageSettings PageSettings { get; }
    }

    public sealed class PdfPrintPageEventArgs : EventArgs
    {
        internal PdfPrintPageEventArgs(int pageNumber, PdfPageSettings settings)
        {
            PageNumber = pageNumber;
            PageSettings = settings;
        }

        public int PageNumber { get; }

        public PdfPageSettings PageSettings { get; }

        public PdfPrintGraphics Graphics { get; } = new();
    }

    /// <summary>The page's drawing surface; only the offset of the page is kept.</summary>
    public sealed class PdfPrintGraphics
    {
        public PointF Offset { get; private set; }

        public void TranslateTransform(float dx, float dy) => Offset = new PointF(Offset.X + dx, Offset.Y + dy);
    }

    /// <summary>Plain stand-in for the printer (see the file header).</summary>
    public static class PrinterHost
    {
        public static string SpoolFolder { get; set; } = Path.Combine(Path.GetTempPath(), "AZG-Printer");

        /// <summary>The printers: the folders under the spool folder.</summary>
        public static List<string> Printers => Directory.Exists(SpoolFolder)
            ? Directory.GetDirectories(SpoolFolder).Select(d => Path.GetFileName(d)).Order(StringComparer.OrdinalIgnoreCase).ToList()
            : new List<string>();

        public static void Print(byte[] pdf, PdfPrinterSettings settings)
        {
            var ps = settings.Settings;
            if (ps.PrintToFile && !string.IsNullOrEmpty(ps.PrintFileName))
            {
                File.WriteAllBytes(ps.PrintFileName, pdf);
                return;
            }
            PrintFile(ps.PrinterName, ".pdf", pdf, ps.Copies);
        }

        /// <summary>Stores a job (a PDF or an image) in the printer's folder and returns its path.</summary>
        public static string PrintFile(string? printerName, string extension, byte[] content, short copies = 1)
        {
            var folder = Path.Combine(SpoolFolder, printerName ?? string.Empty);
            if (string.IsNullOrWhiteSpace(printerName) || !Directory.Exists(folder))
                throw new InvalidOperationException($"Printer '{printerName}' not found.");
            var job = Path.Combine(folder, $"{DateTime.Now:yyyyMMdd-HHmmss}-{Guid.NewGuid():N}{extension}");
            File.WriteAllBytes(job, content);
            if (!OperatingSystem.IsWindows() && File.Exists("/usr/bin/lp"))
            {
                var lp = Process.Start(new ProcessStartInfo("/usr/bin/lp")
                {
                    ArgumentList = { "-d", printerName, "-n", Math.Max((short)1, copies).ToString(), job },
                    RedirectStandardError = true,
                    RedirectStandardOutput = true,
                });
                lp?.WaitForExit(30000);
                if (lp is { ExitCode: not 0 })
                    throw new InvalidOperationException(lp.StandardError.ReadToEnd().Trim());
            }
            return job;
        }
    }
}
