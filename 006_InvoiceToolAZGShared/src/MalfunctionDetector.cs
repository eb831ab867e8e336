/*
 * Flags a stall when the last heartbeat or last run is at least silentMinutes old, and gives the
 * time to report it from. No heartbeat yet, or a watchdog younger than silentMinutes, yields an
 * all-false Result.
 */
using System;

namespace PrisaRel;
public static class MalfunctionDetector
{
    public static Result Evaluate(DateTime nowUtc, DateTime lastHeartbeatUtc, DateTime lastRunUtc, int silentMinutes, DateTime watchdogStartedUtc = default(DateTime))
    {
        bool hard;
        bool soft;
        DateTime since;
        if (lastHeartbeatUtc == DateTime.MinValue)
        {
            return default(Result);
        }
        if (watchdogStartedUtc != DateTime.MinValue && (nowUtc - watchdogStartedUtc).TotalMinutes < silentMinutes)
        {
            return default(Result);
        }
        // With silentMinutes 10, a gap of exactly 10 minutes already counts; an unset lastRunUtc
        // never sets soft.
        hard = (nowUtc - lastHeartbeatUtc).TotalMinutes >= silentMinutes;
        soft = lastRunUtc != DateTime.MinValue && (nowUtc - lastRunUtc).TotalMinutes >= silentMinutes;
        since = lastHeartbeatUtc;
        // Reports the earlier stall: run idle since 09:00 and heartbeat since 09:30 gives 09:00.
        if (soft && (!hard || lastRunUtc < lastHeartbeatUtc))
        {
            since = lastRunUtc;
        }
        return new Result
        {
            HardStillstand = hard,
            SoftStillstand = soft,
            ReportSinceUtc = since
        };
    }

    public readonly struct Result
    {
        public bool HardStillstand
        {
            get;
            init;
        }

        public bool SoftStillstand
        {
            get;
            init;
        }

        /// <summary>
        /// True when either kind of stall holds.
        /// </summary>
        public bool AnyStillstand
        {
            get
            {
                if (!HardStillstand)
                {
                    return SoftStillstand;
                }
                return true;
            }
        }

        public DateTime ReportSinceUtc
        {
            get;
            init;
        }
    }
}
