namespace MelroLia
{
    /// <summary>
    /// Per-profile inactivity timeout choice.
    ///   Default = no per-profile override; the global timeout applies.
    ///   Custom  = per-profile timeout value.
    ///   Off     = no inactivity timeout.
    /// </summary>
    public enum ProfileInactivityMode
    {
        /// <summary>
        /// Default is 0, so a profile without a setting uses the global timeout.
        /// </summary>
        Default,
        Custom,
        Off,
    }
}
