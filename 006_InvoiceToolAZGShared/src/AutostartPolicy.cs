namespace PrisaRel;

/// <summary>Startup policy: the registry is synced only on a normal run,
/// not in screenshot mode and not with a root override.</summary>
public static class AutostartPolicy
{
    private const string RemoteSessionPrefix1 = "RDP-";
    private const string RemoteSessionPrefix2 = "ICA-";

    /// <summary>Environment variable holding the Windows session name.</summary>
    public const string TestModeEnvVar = "SESSIONNAME";

    public static bool ShouldSyncRegistry(bool screenshotMode, string? rootOverride)
        => !screenshotMode && string.IsNullOrEmpty(rootOverride);

    /// <summary>First-launch default: start with Windows unless the session name
    /// marks a remote session.</summary>
    public static bool DefaultStartWithWindows(string sessionName)
    {
        if (string.IsNullOrEmpty(sessionName)) return true; // unknown session type -> assume console
        var s = sessionName.ToUpperInvariant();
        return !s.StartsWith(RemoteSessionPrefix1, StringComparison.Ordinal)
            && !s.StartsWith(RemoteSessionPrefix2, StringComparison.Ordinal);
    }
}
