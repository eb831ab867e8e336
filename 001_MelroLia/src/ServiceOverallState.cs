namespace MelroLia
{
    /// <summary>
    /// Overall state of the background processing service. OptionOff: the option is switched off;
    /// NoServiceNoProcessing: no service is registered; ExternalWithoutService: another process holds
    /// processing without a service; Misconfigured: wrong service configuration; Stopped: service down;
    /// RunningNoHeartbeat: running but heartbeat stale; RunningOptionOff: running but option off;
    /// Healthy: everything fine.
    /// </summary>
    public enum ServiceOverallState
    {
        /// <summary>
        /// OptionOff is 0, so a default-initialized state reads as option off, not as Healthy or
        /// Stopped.
        /// </summary>
        OptionOff,
        NoServiceNoProcessing,
        ExternalWithoutService,
        Misconfigured,
        Stopped,
        RunningNoHeartbeat,
        RunningOptionOff,
        Healthy,
    }
}
