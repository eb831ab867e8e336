/*
 * Resolves, validates and lists printers, and checks whether a printer reports a fault. On Windows
 * it uses System.Drawing.Printing and winspool calls; elsewhere it answers from
 * PrinterHost.Printers. GetPrinterHasValidStatus returns false only when a queried status carries
 * one of its listed fault bits, and returns true whenever the printer cannot be opened or queried.
 */
using DevExpress.Pdf;
using System.Drawing.Printing;
using System.Runtime.InteropServices;

namespace MelroLia;

public static class PrinterHelper
{
    /// <summary>
    /// Matched as a case-insensitive substring, so "Office pdf writer" counts as a PDF printer.
    /// </summary>
    private const string cPDFPrinteName = "PDF";
    /// <summary>
    /// Effective printer for a print job: the configured/explicit name when set, otherwise the Windows default.
    /// Off Windows the printers are those of the printer host stand-in (PrinterHost), the first one is the default.
    /// </summary>
    public static string GetEffectivePrinterName(string printerName)
    {
        if (!string.IsNullOrWhiteSpace(printerName))
        {
            // Trimmed so that " Lab1 " and "Lab1" resolve to the same printer.
            return printerName.Trim();
        }

        if (!OperatingSystem.IsWindows())
        {
            // An empty string, not null, when the host lists no printers.
            return PrinterHost.Printers.FirstOrDefault() ?? string.Empty;
        }

        // A fresh PrinterSettings starts on the system default printer.
        return new PrinterSettings().PrinterName;
    }

    public static bool IsPdfPrinter(string printerName)
    {
        return !string.IsNullOrEmpty(printerName) && printerName.Contains(cPDFPrinteName, StringComparison.OrdinalIgnoreCase);
    }

    public static bool IsValidPrinter(string printerName)
    {
        if (string.IsNullOrWhiteSpace(printerName))
        {
            return false;
        }

        if (!OperatingSystem.IsWindows())
        {
            return PrinterHost.Printers.Contains(printerName.Trim(), StringComparer.OrdinalIgnoreCase);
        }

        try
        {
            // IsValid tells whether the name matches an installed printer; any exception while
            // checking counts as invalid.
            return new PrinterSettings { PrinterName = printerName.Trim() }.IsValid;
        }
        catch
        {
            return false;
        }
    }

    public static List<string> GetInstalledPrinters()
    {
        if (!OperatingSystem.IsWindows())
        {
            return PrinterHost.Printers;
        }

        List<string> printers = new List<string>();
        foreach (string printer in PrinterSettings.InstalledPrinters)
        {
            printers.Add(printer);
        }
        return printers;
    }

    [DllImport("winspool.drv", EntryPoint = "OpenPrinter", CharSet = CharSet.Unicode, SetLastError = true)]
    private static extern bool OpenPrinter(string pPrinterName, out IntPtr phPrinter, IntPtr pDefault);

    [DllImport("winspool.drv", EntryPoint = "ClosePrinter", SetLastError = true)]
    private static extern bool ClosePrinter(IntPtr hPrinter);

    [DllImport("winspool.drv", EntryPoint = "GetPrinter", CharSet = CharSet.Unicode, SetLastError = true)]
    private static extern bool GetPrinter(IntPtr hPrinter, int level, IntPtr pPrinter, int cbBuf, out int pcbNeeded);

    public static bool GetPrinterHasValidStatus(string printerName)
    {
        if (!OperatingSystem.IsWindows() || string.IsNullOrWhiteSpace(printerName))
        {
            return true;
        }

        IntPtr handle = IntPtr.Zero;
        try
        {
            if (!OpenPrinter(printerName.Trim(), out handle, IntPtr.Zero))
            {
                return true;
            }

            const int level6PrinterStatus = 6;
            // This first call passes no buffer and a zero size only to learn the required byte
            // count in needed, so its false result is expected and ignored.
            GetPrinter(handle, level6PrinterStatus, IntPtr.Zero, 0, out int needed);
            if (needed <= 0)
            {
                return true;
            }

            IntPtr buffer = Marshal.AllocHGlobal(needed);
            try
            {
                if (!GetPrinter(handle, level6PrinterStatus, buffer, needed, out _))
                {
                    return true;
                }

                // The status is read as the first 32-bit field of the level-6 data.
                int status = Marshal.ReadInt32(buffer);
                const int PRINTER_STATUS_ERROR = 0x00000002;
                const int PRINTER_STATUS_PAPER_JAM = 0x00000008;
                const int PRINTER_STATUS_PAPER_OUT = 0x00000010;
                const int PRINTER_STATUS_PAPER_PROBLEM = 0x00000040;
                const int PRINTER_STATUS_OFFLINE = 0x00000080;
                const int PRINTER_STATUS_NOT_AVAILABLE = 0x00001000;
                const int PRINTER_STATUS_NO_TONER = 0x00040000;
                const int PRINTER_STATUS_USER_INTERVENTION = 0x00100000;
                const int PRINTER_STATUS_DOOR_OPEN = 0x00400000;
                const int PRINTER_STATUS_SERVER_UNKNOWN = 0x00800000;
                const int mask = PRINTER_STATUS_ERROR | PRINTER_STATUS_PAPER_JAM | PRINTER_STATUS_PAPER_OUT | PRINTER_STATUS_PAPER_PROBLEM | PRINTER_STATUS_OFFLINE
                    | PRINTER_STATUS_NOT_AVAILABLE | PRINTER_STATUS_NO_TONER | PRINTER_STATUS_USER_INTERVENTION | PRINTER_STATUS_DOOR_OPEN | PRINTER_STATUS_SERVER_UNKNOWN;

                // Any single fault bit fails the check: status 0x80 (offline) gives 0x80 & mask =
                // 0x80, so false; status 0 gives true.
                return (status & mask) == 0;
            }
            finally
            {
                Marshal.FreeHGlobal(buffer);
            }
        }
        catch
        {
            // Any exception around the native calls is treated as a healthy printer, so printing
            // is not blocked.
            return true;
        }
        finally
        {
            // The handle stays zero when OpenPrinter fails, so only handles that were actually
            // opened are closed.
            if (handle != IntPtr.Zero)
            {
                ClosePrinter(handle);
            }
        }
    }
}
