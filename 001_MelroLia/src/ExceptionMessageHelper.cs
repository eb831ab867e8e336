using System;
using System.IO;
using System.Text.RegularExpressions;

namespace MelroLia
{
    public static class ExceptionMessageHelper
    {
        // Hex error codes for 'file/path/drive/network path not found'.
        private static readonly int[] cPathNotFoundHResults =
        {
            unchecked((int)0x80070002),     // ERROR_FILE_NOT_FOUND
            unchecked((int)0x80070003),     // ERROR_PATH_NOT_FOUND
            unchecked((int)0x8007000F),     // ERROR_INVALID_DRIVE
            unchecked((int)0x80070035),     // ERROR_BAD_NETPATH
            unchecked((int)0x80070043),     // ERROR_BAD_NET_NAME
        };

        // Captures the drive letter out of a path-related exception message.
        private static readonly Regex cServiceDriveHintRegex = new Regex(@"^\s*'([A-Za-z]):", RegexOptions.CultureInvariant);

        /// <summary>
        /// Replaceable for tests. By default, a non-interactive process counts as a service.
        /// </summary>
        public static Func<bool> GetIsServiceProcess { get; set; } = () => !Environment.UserInteractive;
        /// <summary>
        /// Any exception from the existence check counts as not visible, which allows the hint.
        /// </summary>
        public static Func<string, bool> GetIsDriveVisible { get; set; } = (string driveLetter) =>
        {
            try
            {
                return Directory.Exists(driveLetter + "\\");
            }
            catch
            {
                return false;
            }
        };

        // Localized "disk is full" message.
        public static string DiskFullMessage => SharedGlobalStrings.DiskFullMessage();

        // Error text for a single FileItem or folder task, mapped consistently.
        // Disk-full gets its localized message directly.
        // Otherwise the inner exception message is used, with a drive hint
        // appended when running as a service and the drive letter is not
        // visible to this session.
        public static string GetTaskErrorMessage(Exception exception)
        {
            // A null exception gives an empty string, never null.
            if (exception == null)
                return string.Empty;

            // Disk-full is checked across the whole chain first, so that message replaces the
            // original and never carries a drive hint.
            if (GetIsDiskFull(exception))
                return DiskFullMessage;

            // The text comes from the first inner exception only, but the hint search walks the
            // whole chain.
            var message = (exception.InnerException ?? exception).Message;
            var serviceDriveHint = GetServiceDriveHint(exception);
            return message + (serviceDriveHint != null ? "\r\n" + serviceDriveHint : string.Empty);
        }

        // The localized drive-letter hint appended for the path-not-found
        // symptom while running as a service, or null when not applicable.
        public static string? GetServiceDriveHint(Exception exception)
        {
            try
            {
                if (exception == null)
                    return null;
                // The path-related check also walks the whole chain and must pass before any
                // message is matched.
                if (!IsPathRelatedException(exception))
                    return null;

                // Walk the whole InnerException chain: the message holding the
                // path may sit on an inner exception.
                for (var current = exception; current != null; current = current.InnerException)
                {
                    // The message must start with optional whitespace, a quote, a letter and a
                    // colon. Example: "  'x:\foo'" gives "X:".
                    var match = cServiceDriveHintRegex.Match(current.Message ?? string.Empty);
                    if (match.Success)
                        return BuildServiceDriveHint(match.Groups[1].Value.ToUpperInvariant() + ":");
                }
                return null;
            }
            catch
            {
                // The hint is optional. Any failure yields no hint rather than replacing the task
                // error.
                return null;
            }
        }

        // Drive hint for a path: only when the path has a drive letter and
        // resolves to itself (rather than through a drive mapping).
        public static string? GetServiceDriveHintForPath(string? path)
        {
            try
            {
                var driveLetter = ServiceDriveLetters.GetDriveLetter(path);
                // A path without a drive letter never gets a hint.
                if (driveLetter == null)
                    return null;
                // If resolving changes the path (compared case-insensitively), no hint is given.
                if (!string.Equals(DriveMappingResolver.Instance.Resolve(path), path, StringComparison.OrdinalIgnoreCase))
                    return null;
                return BuildServiceDriveHint(driveLetter);
            }
            catch
            {
                return null;
            }
        }

        private static string? BuildServiceDriveHint(string driveLetter)
        {
            // Outside a service process the hint is never produced.
            if (!GetIsServiceProcess())
                return null;
            if (GetIsDriveVisible(driveLetter))
                return null;       // letter is visible in this session, hint is misleading
            return string.Format(SharedGlobalStrings.ServiceDriveNotVisibleHint(), driveLetter);
        }

        private static bool IsPathRelatedException(Exception exception)
        {
            for (var current = exception; current != null; current = current.InnerException)
            {
                // A match on either the exception type or the HResult, at any depth, is enough.
                if (current is DirectoryNotFoundException ||
                    current is FileNotFoundException ||
                    current is DriveNotFoundException ||
                    Array.IndexOf(cPathNotFoundHResults, current.HResult) >= 0)
                    return true;
            }
            return false;
        }

        // Whether a write failure is a disk-full condition.
        public static bool GetIsDiskFull(Exception exception)
        {
            // Disk-full is detected by HResult only, at any level of the chain.
            for (var current = exception; current != null; current = current.InnerException)
            {
                if (current.HResult == unchecked((int)0x80070070) ||          // ERROR_DISK_FULL
                    current.HResult == unchecked((int)0x80070027))            // ERROR_HANDLE_DISK_FULL
                    return true;
            }
            return false;
        }
    }
}
