using System.Globalization;

using s2industries.ZUGFeRD;

namespace PrisaRel;

/// <summary>
/// Laufzeitkontext mit Rechnung, Dateiangaben, Profil, Verarbeitungsdatum und Sprache
/// für die Ersetzung von Platzhaltern.
/// </summary>
public sealed class PlaceholderContext
{
    public InvoiceDescriptor? Invoice { get; init; }
    public string FilePath { get; set; } = string.Empty;
    public string OriginalFileName { get; init; } = string.Empty;
    public string ProfileName { get; init; } = string.Empty;
    public DateTime ProcessedDate { get; init; } = DateTime.Now;
    public string Language { get; init; } = "de";

    /// <summary>
    /// Any value other than exactly "de", including "DE" or empty, falls back to en-US.
    /// </summary>
    public CultureInfo Culture => CultureInfo.GetCultureInfo(Language == "de" ? "de-DE" : "en-US");

    /// <summary>Lädt einen ZUGFeRD-/Factur-X-Deskriptor aus Rohbytes; null bei Fehlschlag.</summary>
    public static InvoiceDescriptor? LoadInvoice(byte[] xml)
    {
        // Null or empty input yields null without attempting a parse.
        if (xml == null || xml.Length == 0) return null;
        try
        {
            using var ms = new MemoryStream(xml);
            return InvoiceDescriptor.Load(ms);
        }
        catch
        {
            // Every load error ends here as null, so callers cannot tell a parse failure from
            // missing input.
            return null;
        }
    }
}
