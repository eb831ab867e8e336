/*
 * Decides whether a running processor looks stalled: while processing it checks time since the
 * last heartbeat, while idle time since the last keep-alive, each against its own timeout.
 * Evaluate reads no clock itself; callers pass nowUtc and act on the returned trigger and elapsed
 * seconds.
 */
namespace MelroLia
{
    public static class ProcessorWatchdog
    {
        public enum Trigger
        {
            None,
            HeartbeatTimeout,
            KeepAliveTimeout
        }

        // Evaluate is a pure function. Returns Trigger.None when the service
        // is running normally and recently alive. Caller decides what to do with
        // the result, no side effects.
        public static Trigger Evaluate(int processCount, bool isProcessing, System.DateTime lastHeartbeatUtc, System.DateTime lastAliveUtc, System.DateTime nowUtc, int heartbeatTimeoutSeconds, int keepAliveTimeoutSeconds, out int elapsedSeconds)
        {
            elapsedSeconds = 0;

            // With no running process nothing can time out, so elapsedSeconds stays 0.
            if (processCount <= 0) return Trigger.None;

            // DateTime.MinValue means no timestamp recorded yet, so that check is skipped.
            if (isProcessing && lastHeartbeatUtc != System.DateTime.MinValue)
            {
                if ((nowUtc - lastHeartbeatUtc).TotalSeconds > heartbeatTimeoutSeconds)
                {
                    // A heartbeat 100.7 seconds old against a 90-second timeout yields
                    // HeartbeatTimeout with elapsedSeconds 100, because the cast truncates.
                    elapsedSeconds = (int)(nowUtc - lastHeartbeatUtc).TotalSeconds;
                    return Trigger.HeartbeatTimeout;
                }
            }

            if (isProcessing == false && lastAliveUtc != System.DateTime.MinValue)
            {
                if ((nowUtc - lastAliveUtc).TotalSeconds > keepAliveTimeoutSeconds)
                {
                    elapsedSeconds = (int)(nowUtc - lastAliveUtc).TotalSeconds;
                    return Trigger.KeepAliveTimeout;
                }
            }

            return Trigger.None;
        }
    }
}
