namespace MelroLia
{
    /// <summary>
    /// Named exit codes of the processor, shared with the service so both agree on their meaning.
    /// </summary>
    public static class ProcessorExitCodes
    {
        /// <summary>Processing completed normally.</summary>
        public const int Success = 0;

        /// <summary>Unhandled, non-license exception out of the processing body.</summary>
        public const int UnhandledException = 1;

        /// <summary>No valid license for processing.</summary>
        public const int LicenseExpired = 2;

        /// <summary>Configuration error (missing/corrupt setup file or rules file).</summary>
        public const int ConfigurationError = 3;

        /// <summary>Another processor instance is already running for the current user.</summary>
        public const int AlreadyRunning = 4;

        /// <summary>The run did not finish within the per-file timeout.</summary>
        public const int FileTimeout = 5;

        /// <summary>The error report could not be generated.</summary>
        public const int ErrorReportFailed = 6;

        /// <summary>The error report was generated but could not be sent.</summary>
        public const int ErrorReportSendFailed = 7;
    }
}
