using System;
using System.IO;
using System.Threading;

namespace PrisaRel;

public static class FileLockRetry
{
    public static int WaitMs = 5000;
    public static void Move(
        string source,
        string destination,
        bool overwrite = false) => Run(() => File.Move(
            source, destination, overwrite));
    public static void Copy(
        string source,
        string destination,
        bool overwrite = false) => Run(() => File.Copy(
            source, destination, overwrite));

    /// <summary>Runs <paramref name="operation"/>, waiting out a transient file lock for up to
    ///     <see cref="WaitMs"/>; any still-locked file afterwards propagates to the caller.</summary>
    public static void Run(Action operation)
    {
        // The waited counter only adds up sleep time, not time spent inside operation, so the real
        // delay can exceed WaitMs. With WaitMs at zero or below, nothing is retried.
        var waited = 0;
        while (true) {
            try {
                operation();
                return;
            }
            catch (IOException ex) when (IsLockConflict(ex) && waited < WaitMs) {
                Thread.Sleep(250);
                waited += 250;
            }
            catch (UnauthorizedAccessException) when (waited < WaitMs && waited < 2000) {
                // Access denied gets a shorter grace period.
                Thread.Sleep(250);
                waited += 250;
            }
        }
    }

    /// <summary><c>ERROR_SHARING_VIOLATION</c> / <c>ERROR_LOCK_VIOLATION</c> only; other
    ///     <see cref="IOException"/>s such as a missing folder are not waited out.</summary>
    private static bool IsLockConflict(IOException ex)
    {
        // The low 16 bits of HResult hold the Win32 error code, e.g. 0x80070020 & 0xFFFF gives 32.
        var code = ex.HResult & 0xFFFF;
        return code is 32 or 33;
    }
}
