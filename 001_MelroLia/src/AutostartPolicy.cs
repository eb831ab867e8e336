namespace MelroLia;

// Single source of truth for "does this process participate in registry-autostart?".
//
// Gate semantics:
//   - Screenshot mode → no registry sync.
//   - AppData override (per-instance) → no registry sync.
public static class AutostartPolicy
{
    /// <summary>
    /// An empty override is treated the same as an unset one, so only a non-empty value blocks
    /// registry sync.
    /// </summary>
    public static bool ShouldSyncRegistry(bool screenshotModeActive, string? appDataOverride)
        => !screenshotModeActive
        && string.IsNullOrEmpty(appDataOverride);

    // Env-read convenience overload. Same semantics as the pure overload above.
    public static bool ShouldSyncRegistry(bool screenshotModeActive)
        => ShouldSyncRegistry(screenshotModeActive, Environment.GetEnvironmentVariable(AppData.AppDataOverrideEnvVar));
}
