namespace PrisaRel;

/// <summary>
/// Datensatz zu einem vorbereiteten E-Mail-Entwurf für eine ausgegebene Rechnung.
/// </summary>
public sealed class EmailDraftInfo
{
    /// <summary>Eindeutige Kennung.</summary>
    public string Id { get; set; } = Guid.NewGuid().ToString("N");

    /// <summary>
    /// Defaults to local time at object creation.
    /// </summary>
    public DateTime CreatedAt { get; set; } = DateTime.Now;
    /// <summary>
    /// Text fields start empty rather than null.
    /// </summary>
    public string ProfileId { get; set; } = string.Empty;
    public string ProfileName { get; set; } = string.Empty;
    public string InvoiceNo { get; set; } = string.Empty;
    /// <summary>
    /// Nullable, so a draft can be recorded without a gross amount.
    /// </summary>
    public decimal? Gross { get; set; }
    public string To { get; set; } = string.Empty;
    public string Subject { get; set; } = string.Empty;
    public string FileName { get; set; } = string.Empty;

    /// <summary>Zielpfad der PDF im Ausgabeordner.</summary>
    public string OutputPath { get; set; } = string.Empty;

    /// <summary>Original-Pfad im Eingangsordner.</summary>
    public string OriginalPath { get; set; } = string.Empty;

    public string BuyerName { get; set; } = string.Empty;
}
