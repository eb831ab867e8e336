namespace MelroLia;

/// <summary>
/// Entscheidet ueber das Tray-Verhalten: bei externem Processor wird das Tray bei korrekt konfiguriertem
/// SYSTEM-Dienst unterdrueckt. Bei Fehlkonfiguration wird jedoch Vordergrund geholt (nicht unterdruecken).
/// </summary>
public static class TrayBehaviorPolicy
{
	/// <summary>
	/// Liefert true wenn externer Processor genutzt wird UND der Dienst korrekt konfiguriert ist (Ok) → Tray unterdruecken.
	/// </summary>
	public static bool ShouldSuppressTray(bool externalProcessorMode, ProcessorServiceInfo service)
	{
		// A null service, or any state other than Ok, keeps the tray visible. Suppression needs
		// both conditions.
		return externalProcessorMode && service != null && service.ConfigState == ProcessorServiceConfigState.Ok;
	}

	/// <summary>
	/// Liefert true wenn das Hauptfenster in den Vordergrund geholt werden soll (Error-Bubble-Regel).
	/// Kein Vordergrund bei einer Wiederholungs-Task oder wenn das Fenster bereits sichtbar und nicht minimiert ist.
	/// </summary>
	public static bool ShouldBringToFront(bool isError, bool isVisible, bool isMinimized, bool isRepeat = false)
	{
		// Example: an error with the window visible and not minimized gives false, and hidden or
		// minimized gives true. A repeat task always gives false.
		return isError && !isRepeat && (!isVisible || isMinimized);
	}

	/// <summary>
	/// Convenience: liefert true wenn boot strap/UI die externe Processor-Einstellung beruecksichtigt und der Dienst Ok ist.
	/// Nutzt Options.Instance und ProcessorServiceLocator.
	/// </summary>
	public static bool SuppressTrayForServiceMode(string processorExePath)
	{
		// Any exception while reading the options or locating the service gives false, so the tray
		// stays shown.
		try
		{
			if (!Options.Instance.Processing.ExternalProcessorMode)
			{
				return false;
			}

			return ShouldSuppressTray(externalProcessorMode: true, ProcessorServiceLocator.Find(processorExePath));
		}
		catch
		{
			return false;
		}
	}
}
