using System;

namespace MelroLia
{
    /// <summary>
    /// Decides whether a polling/processing stillstand has occurred.
    ///
    /// Two sources can raise a stillstand:
    /// <list type="bullet">
    ///   <item><description>the polling tick went silent for at least <c>silentMinutes</c>
    ///   - <c>HardStillstand</c>;</description></item>
    ///   <item><description>no job ran successfully for at least <c>silentMinutes</c>
    ///   - <c>SoftStillstand</c>.</description></item>
    /// </list>
    /// </summary>
    public static class MalfunctionStillstandDetector
    {
        /// <summary>
        /// Evaluates the stillstand state.
        /// </summary>
        /// <param name="nowUtc">Current UTC time.</param>
        /// <param name="lastCheckUtc">Most recent polling tick.</param>
        /// <param name="lastSuccessfulRunUtc">UTC of the last job that ran and did not fail;
        /// <see cref="DateTime.MinValue"/> if no job has run yet.</param>
        /// <param name="silentMinutes">Threshold in minutes.</param>
        /// <param name="watchdogStartedUtc">When the watchdog started running. If set, no
        /// stillstand is reported until the watchdog has been running for at least
        /// <paramref name="silentMinutes"/>.</param>
        /// <returns>Which stillstand kinds were detected plus the reporting timestamp to show.</returns>
        public static Result Evaluate(DateTime nowUtc, DateTime lastCheckUtc, DateTime lastSuccessfulRunUtc, int silentMinutes, DateTime watchdogStartedUtc = default)
        {
            // With no polling tick recorded, the default Result is returned: no stillstand and
            // ReportSinceUtc MinValue. The default watchdogStartedUtc disables the grace period.
            if (lastCheckUtc == DateTime.MinValue)
            {
                return default;
            }

            // Grace period after the watchdog started.
            if (watchdogStartedUtc != DateTime.MinValue && (nowUtc - watchdogStartedUtc).TotalMinutes < silentMinutes)
            {
                return default;
            }

            // With silentMinutes 0 or less, every evaluation after the first tick reports a hard
            // stillstand, and the grace period never applies.
            bool hardPollingStillstand = (nowUtc - lastCheckUtc).TotalMinutes >= silentMinutes;

            // Before the first job has run, only a hard stillstand can be raised.
            bool softProcessingStillstand = lastSuccessfulRunUtc != DateTime.MinValue
                && (nowUtc - lastSuccessfulRunUtc).TotalMinutes >= silentMinutes;

            // When both stillstands apply, the earlier timestamp is reported. For example, with
            // silentMinutes 10, lastCheck 10:00, lastRun 09:40 and now 10:15, 09:40 is reported.
            // With lastRun 10:05 and now 10:20, 10:00 is reported.
            DateTime reportSinceUtc = lastCheckUtc;
            if (softProcessingStillstand && lastSuccessfulRunUtc != DateTime.MinValue)
            {
                if (!hardPollingStillstand || lastSuccessfulRunUtc < lastCheckUtc)
                {
                    reportSinceUtc = lastSuccessfulRunUtc;
                }
            }

            return new Result
            {
                HardStillstand = hardPollingStillstand,
                SoftStillstand = softProcessingStillstand,
                ReportSinceUtc = reportSinceUtc
            };
        }

        public readonly struct Result
        {
            public bool HardStillstand { get; init; }
            public bool SoftStillstand { get; init; }
            public bool AnyStillstand => HardStillstand || SoftStillstand;
            public DateTime ReportSinceUtc { get; init; }
        }
    }
}
