namespace PrisaRel;

/// <summary>Regeln für das Verhalten im Infobereich.</summary>
public static class TrayBehaviorPolicy
{
    /// <summary>Kein Tray-Symbol, wenn ein externer Dienst fehlerfrei eingerichtet ist.</summary>
    public static bool ShouldSuppressTray(bool externalProcessor, ServiceInfo? service)
        => externalProcessor && service?.ConfigState == ServiceConfigState.Ok;

    /// <summary>Verdecktes oder auf der Leiste liegendes Fenster kommt zum Vorschein.</summary>
    public static bool ShouldBringToFront(bool windowVisible, bool minimized)
        => !windowVisible || minimized;

    /// <summary>Versteckt starten, wenn gewünscht und keine Hinweisleiste anliegt.</summary>
    public static bool ShouldStartHidden(bool startToTray, bool hasAttentionBar)
        => startToTray && !hasAttentionBar;
}
