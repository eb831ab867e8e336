namespace MelroLia
{
    // Decides whether the GUI should fire the desktop malfunction notification and whether
    // it should additionally use the full external channels.
    //
    // When the external processor is enabled and responsive, the GUI shows only the
    // desktop toast. Otherwise the GUI keeps the full-channel behavior.
    public static class MalfunctionChannelPolicy
    {
        public readonly struct Decision
        {
            public bool ShowToast { get; init; }
            public bool UseFullChannels { get; init; }
            public string Reason { get; init; }
        }

        /// <summary>
        /// The toast is always shown. Only the use of full channels varies.
        /// </summary>
        public static Decision DecideForGui(bool externalProcessorMode, bool supervisorAlive)
        {
            // External processor mode with a running service: GUI shows only the desktop toast.
            if (externalProcessorMode && supervisorAlive)
            {
                // Both conditions are required. In external mode with a dead supervisor, the
                // result falls back to full channels, so the alarm is not limited to a toast.
                return new Decision
                {
                    ShowToast = true,
                    UseFullChannels = false,
                    Reason = "External processor active: desktop notification only"
                };
            }

            // Non-service deployment, or the external service is unreachable: keep the
            // full-channel behavior in the GUI.
            return new Decision
            {
                ShowToast = true,
                UseFullChannels = true,
                Reason = externalProcessorMode
                    ? "External processor not responding: full notification in GUI"
                    : "No external processor: full notification in GUI"
            };
        }
    }
}
