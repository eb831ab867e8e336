using System.Collections.Generic;

namespace MelroLia
{
    /// <summary>
    /// Pure decision logic for the Worker supervision. Maps the exit code of the
    /// supervised worker process to an action.
    /// </summary>
    public static class WorkerSupervisorPolicy
    {
        /// <summary>Short restart backoff for unexpected exits, in seconds.</summary>
        public const int ShortBackoffSeconds = 5;

        /// <summary>
        /// Long restart backoff on restart-worthy but non-immediate conditions, in
        /// seconds (15 minutes).
        /// </summary>
        public const int LongBackoffSeconds = 15 * 60;

        /// <summary>What supervision should do after a worker process exited.</summary>
        public enum WorkerExitAction
        {
            Stop,
            RestartImmediately,
            RestartAfterShortBackoff,
            RestartAfterLongBackoff,
        }

        /// <summary>
        /// Decides how to react to a worker exit.
        /// A stop request dominates any exit code. Otherwise:
        /// - 5 → restart at once.
        /// - 2, 3 and 4 → restart after the long backoff.
        /// - all other codes → restart after the short backoff.
        /// </summary>
        public static WorkerExitAction DecideAfterWorkerExit(int exitCode, bool stopRequested)
        {
            // Checked before the exit code, so even code 5 does not restart once a stop is
            // requested.
            if (stopRequested)
            {
                return WorkerExitAction.Stop;
            }

            switch (exitCode)
            {
                case 5:
                    return WorkerExitAction.RestartImmediately;
                case 2:
                case 3:
                case 4:
                    return WorkerExitAction.RestartAfterLongBackoff;
                // This includes 0, so even a clean exit is restarted after the short backoff.
                default:
                    return WorkerExitAction.RestartAfterShortBackoff;
            }
        }

        /// <summary>
        /// Builds the worker command line: "--go" first, then
        /// "--profile-name &lt;name&gt;" per non-blank Profile name.
        /// </summary>
        public static List<string> BuildWorkerArguments(IEnumerable<string> profileNames)
        {
            // "--go" is always present, so null or empty input still yields one argument.
            List<string> lArgs = new List<string> { "--go" };
            if (profileNames != null)
            {
                foreach (string sName in profileNames)
                {
                    // Blank names are skipped; others are passed untrimmed and duplicates are
                    // kept.
                    if (string.IsNullOrWhiteSpace(sName))
                    {
                        continue;
                    }
                    // Flag and name are separate elements, so a name containing spaces stays one
                    // element.
                    lArgs.Add("--profile-name");
                    lArgs.Add(sName);
                }
            }
            return lArgs;
        }
    }
}
