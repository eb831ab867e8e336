using System.ComponentModel;
using System.Runtime.InteropServices;

namespace MelroLia;

// Wait instead of abort when a printer is not valid yet: the printer is polled until it becomes valid, the
// maximum wait has passed or cancellation is requested. A local printer name that Windows answers with
// error 1801 (invalid printer name) fails at once, and a failed printer is remembered for a while so later
// jobs do not wait again. Process-global and thread-safe.
public static class PrinterAvailability
{
    private static readonly object syncRoot = new object();
    private static readonly Dictionary<string, DateTime> failedUntil = new Dictionary<string, DateTime>(StringComparer.OrdinalIgnoreCase);

    // Defaults are reassigned by tests to make the wait run at full speed and to inject a fake printer availability.
    public static int MaxWaitSeconds = 60;
    public static int RetryIntervalMilliseconds = 3000;
    public static int FailedMemoryMinutes = 5;
    public static Func<string, bool> IsValid = PrinterHelper.IsValidPrinter;
    public static Action<int> Sleep = Thread.Sleep;
    public static Func<DateTime> UtcNow = () => DateTime.UtcNow;
    public static Func<bool> IsCancelRequested = IsCancelRequestedDefault;
    public static Action ReportProgress = IPCData.ResetLastHeartbeat;
    public static Func<string, int> GetWindowsError = GetWindowsErrorDefault;

    private static bool IsCancelRequestedDefault()
    {
        return IPCData.RequestCancelCheck || IPCData.CancelPostProcessing || IPCData.ShutDownProcesses || IPCData.ShutDownSignal;
    }

    // No wait is done for a printer that failed recently or for a local name Windows reports as invalid (1801).
    public static bool WaitUntilAvailable(string printerName, out string errorMessage)
    {
        errorMessage = string.Empty;
        string name = (printerName ?? string.Empty).Trim();

        // A valid printer clears any remembered failure, so the next failure for this name starts
        // a fresh wait instead of being skipped.
        if (IsValid(name))
        {
            lock (syncRoot)
            {
                failedUntil.Remove(name);
            }
            return true;
        }

        bool rememberedFailure;
        lock (syncRoot)
        {
            // An expired entry counts as not remembered; it stays in the dictionary until
            // overwritten or removed.
            rememberedFailure = failedUntil.TryGetValue(name, out DateTime until) && UtcNow() < until;
        }

        // Only local names get the 1801 check; names starting with \\ never call GetWindowsError
        // here and always wait.
        bool invalidName = !name.StartsWith(@"\\", StringComparison.Ordinal) && GetWindowsError(name) == 1801;

        bool cancelled = false;
        // An empty name never waits; it is remembered as failed and gets an error message at once.
        if (!rememberedFailure && !invalidName && name.Length > 0)
        {
            DateTime start = UtcNow();
            DateTime deadline = start.AddSeconds(MaxWaitSeconds);
            // With the defaults (60 s, 3000 ms) this polls about 20 times. The last sleep can run
            // past the deadline by up to one interval.
            while (UtcNow() < deadline)
            {
                if (IsCancelRequested())
                {
                    cancelled = true;
                    break;
                }
                // Sends the heartbeat before each sleep so a long wait does not look like a
                // stalled process.
                ReportProgress();
                Sleep(RetryIntervalMilliseconds);
                if (IsValid(name))
                {
                    lock (syncRoot)
                    {
                        failedUntil.Remove(name);
                    }
                    return true;
                }
            }
        }

        // A cancelled wait is not remembered, so the next job waits again. Otherwise a failure at
        // 10:00 with FailedMemoryMinutes 5 skips waiting until 10:05.
        if (!cancelled)
        {
            lock (syncRoot)
            {
                failedUntil[name] = UtcNow().AddMinutes(FailedMemoryMinutes);
            }
        }

        errorMessage = BuildErrorMessage(name);
        return false;
    }

    // Tests only: drops the remembered failures and restores the production defaults.
    public static void ResetForTests()
    {
        lock (syncRoot)
        {
            failedUntil.Clear();
        }
        MaxWaitSeconds = 60;
        RetryIntervalMilliseconds = 3000;
        FailedMemoryMinutes = 5;
        IsValid = PrinterHelper.IsValidPrinter;
        Sleep = Thread.Sleep;
        UtcNow = () => DateTime.UtcNow;
        IsCancelRequested = IsCancelRequestedDefault;
        ReportProgress = IPCData.ResetLastHeartbeat;
        GetWindowsError = GetWindowsErrorDefault;
    }

    private static string BuildErrorMessage(string printerName)
    {
        // Zero (open succeeded, not Windows, or the call threw) falls back to the generic
        // not-printable text.
        int errorCode = GetWindowsError(printerName);
        if (errorCode == 0)
        {
            return string.Format(SharedGlobalStrings.PrinterNotPrintable, printerName);
        }
        string errorText;
        try
        {
            errorText = new Win32Exception(errorCode).Message;
        }
        catch
        {
            errorText = string.Empty;
        }
        // TrimEnd drops trailing whitespace, such as when errorText is empty.
        return string.Format(SharedGlobalStrings.PrinterStatusUnknown, printerName, errorCode, errorText).TrimEnd();
    }

    private static int GetWindowsErrorDefault(string printerName)
    {
        if (!OperatingSystem.IsWindows() || string.IsNullOrEmpty(printerName))
        {
            return 0;
        }
        try
        {
            if (OpenPrinter(printerName, out IntPtr handle, IntPtr.Zero))
            {
                if (handle != IntPtr.Zero)
                {
                    ClosePrinter(handle);
                }
                return 0;
            }
            // Only meaningful because the import sets SetLastError = true.
            return Marshal.GetLastWin32Error();
        }
        catch
        {
            return 0;
        }
    }

    [DllImport("winspool.drv", EntryPoint = "OpenPrinter", CharSet = CharSet.Unicode, SetLastError = true)]
    private static extern bool OpenPrinter(string pPrinterName, out IntPtr phPrinter, IntPtr pDefault);

    [DllImport("winspool.drv", EntryPoint = "ClosePrinter", SetLastError = true)]
    private static extern bool ClosePrinter(IntPtr hPrinter);
}
