using System;
using System.Threading;

namespace MelroLia
{
    /// <summary>
    /// Runs a pass on a background thread and watches for progress, so a stalled pass cannot keep a run
    /// frozen indefinitely.
    ///
    /// Progress is reported through <see cref="IPCData.LastLocalProgressUtc"/>.
    /// </summary>
    public static class NoProgressGuard
    {
        /// <summary>
        /// Runs the action on a dedicated STA thread and waits for it to finish.
        /// </summary>
        /// <param name="noProgressTimeoutSeconds">
        /// Seconds without progress after which the pass counts as stalled. Non positive disables the
        /// check and the watchdog only keeps the heartbeat alive while the pass runs. A stalled pass
        /// is not aborted, the waiting simply stops and the background thread is left running.
        /// </param>
        /// <returns>False when no progress happened for longer than the timeout, true otherwise.</returns>
        public static bool Run(Action action, int noProgressTimeoutSeconds)
        {
            var disabled = noProgressTimeoutSeconds <= 0;
            Exception failure = null;

            var thread = new Thread(() =>
            {
                try
                {
                    action();
                }
                catch (Exception ex)
                {
                    failure = ex;
                }
            })
            {
                IsBackground = true
            };
            // the single-threaded apartment exists on Windows only
            if (OperatingSystem.IsWindows())
                thread.SetApartmentState(ApartmentState.STA);

            var startedUtc = DateTime.UtcNow;
            thread.Start();

            while (!thread.Join(1000))
            {
                if (!disabled)
                {
                    var lastProgressUtc = IPCData.LastLocalProgressUtc;
                    var sinceProgress = DateTime.UtcNow - (lastProgressUtc > startedUtc ? lastProgressUtc : startedUtc);
                    if (sinceProgress.TotalSeconds > noProgressTimeoutSeconds)
                    {
                        return false;
                    }
                }

                // still running: keep heartbeat and alive updating while the pass works
                IPCData.LastHeartbeat = DateTime.UtcNow;
                IPCData.LastAlive = DateTime.UtcNow;
            }

            if (failure != null)
            {
                throw failure;
            }

            return true;
        }
    }
}
