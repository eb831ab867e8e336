/*
 * Blocks the calling thread for a set number of seconds after an email is sent, waking every 100
 * ms to check shared IPCData flags so that a shutdown or a cancel request ends the wait early.
 * When the process is marked as the processor, Pause publishes the pause length and start time
 * through IPCData and refreshes the heartbeat on each tick. It clears the start time when the wait
 * ends. Exceptions are written to ErrorLog instead of being thrown.
 */
using System;
using System.Threading;

namespace MelroLia
{
    public static class EmailPauseHelper
    {
        /// <summary>
        /// Set by the host process; when true, Pause reports through IPCData and also stops on
        /// cancel requests.
        /// </summary>
        public static bool IsProcessorProcess { get; set; }

        public static void PauseAfterSending(SendSettings settings)
        {
            // A null settings object, a disabled flag or zero or negative seconds all mean no
            // pause at all.
            if (settings == null || settings.PauseAfterSending == false || settings.PauseInSeconds <= 0)
            {
                return;
            }

            Pause(settings.PauseInSeconds);
        }

        public static void Pause(int seconds)
        {
            try
            {
                if (IsProcessorProcess)
                {
                    IPCData.PauseDuration = seconds;
                    IPCData.PauseAfterSendingEmailStarted = DateTime.UtcNow;
                }

                // The end time is fixed once and compared in UTC; for example, 5 seconds gives
                // about 50 passes of the 100 ms loop.
                DateTime endAt = DateTime.UtcNow.AddSeconds(seconds);

                while (DateTime.UtcNow < endAt)
                {
                    if (IPCData.ShutDownProcesses || IPCData.ShutDownSignal || (IsProcessorProcess && (IPCData.RequestCancelCheck || IPCData.CancelPostProcessing)))
                    {
                        break;
                    }

                    if (IsProcessorProcess)
                    {
                        // Refreshed on every tick so the heartbeat does not go stale during a long
                        // pause.
                        IPCData.ResetLastHeartbeat();
                    }

                    Thread.Sleep(100);
                }
            }
            catch (Exception ex)
            {
                ErrorLog.Instance.Add(new ErrorLogItem(ex, string.Empty));
            }
            finally
            {
                try
                {
                    if (IsProcessorProcess)
                    {
                        // MinValue marks that no pause is running; any error here is swallowed so
                        // the finally block cannot throw.
                        IPCData.PauseAfterSendingEmailStarted = DateTime.MinValue;
                    }
                }
                catch
                {
                }
            }
        }
    }
}
