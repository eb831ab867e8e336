namespace InvoiceCore;

/// <summary>
/// Ergebnis der Konvertierung nach PDF/A-3b: Ob die Datei danach als archivierbare
/// Fassung der Rechnung gelten darf, sowie was dabei passiert ist.
/// </summary>
/// <param name="IsPdfA">Datei ist in PDF/A-3b überführt worden und darf als PDF/A-3b gekennzeichnet werden.</param>
/// <param name="Status">Kurztext zum Ergebnis.</param>
/// <param name="Details">Langform für die Fehlermeldung; Leertext, wenn Status ausreicht.</param>
/// <param name="Notes">Hinweise zur Konvertierung.</param>
public sealed record PdfAOutcome(bool IsPdfA, string Status, string Details, string Notes = "");
