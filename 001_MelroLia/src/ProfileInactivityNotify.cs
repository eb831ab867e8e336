namespace MelroLia
{
    /// <summary>
    /// Per-profile stall-notification toggle.
    ///   Default = no per-profile override; the global setting applies.
    ///   On      = notification switched on for this profile.
    ///   Off     = notification switched off for this profile.
    /// </summary>
    public enum ProfileInactivityNotify
    {
        /// <summary>
        /// Default is 0, so an unset profile follows the global notification setting.
        /// </summary>
        Default,
        On,
        Off,
    }
}
