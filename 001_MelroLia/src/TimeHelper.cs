namespace MelroLia;

/// <summary>
/// Hilfsmethoden für Zeitstempel-Behandlung.
/// Ermöglicht, in der Hauptanwendung Local zu zeigen, während intern weiterhin UTC gespeichert und verglichen wird.
/// </summary>
public static class TimeHelper
{
	/// <summary>
	/// Wandelt eine Zeit (ggf. UTC) für den Benutzer in die lokale Zeit um.
	/// </summary>
	public static DateTime ToLocal(this DateTime value)
	{
		if (value.Kind != DateTimeKind.Utc)
		{
			return value;
		}

		return value.ToLocalTime();
	}

	/// <summary>
	/// Wandelt eine Zeit (ggf. Local) aus Eingaben oder Vergleichen in UTC um.
	/// </summary>
	public static DateTime ToUtc(this DateTime value)
	{
		if (value.Kind != DateTimeKind.Utc)
		{
			return value.ToUniversalTime();
		}

		return value;
	}
}
