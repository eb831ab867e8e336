namespace MelroLia
{
    public enum ServiceSetupOutcome
    {
        /// <summary>
        /// Success is 0, so a default-initialized outcome reads as success, not failure.
        /// </summary>
        Success,
        Cancelled,            // UAC declined
        Failed,               // install/start failed
        FailedLogon,          // bad credentials / missing right
        FailedStartTimeout,   // start did not complete in time
        FailedMarkedForDelete, // prior delete still pending; reboot needed
    }
}
