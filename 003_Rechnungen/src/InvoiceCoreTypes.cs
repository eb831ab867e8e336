namespace InvoiceCore;

/// <summary>Ergebnis eines Feldvergleichs (erwartet gegen gelesen).</summary>
public sealed record FieldResult(string Field, string Expected, string Actual, bool Ok);

/// <summary>Womit die ZUGFeRD-Daten in die PDF eingebettet werden.</summary>
public enum EmbedEngine
{
    DevExpress,
    ZugferdPdf
}

/// <summary>Ergebnis von <see cref="PdfEmbedder.Embed"/>.</summary>
/// <param name="PdfA">Ausgabe ist als PDF/A-3b umgewandelt worden.</param>
/// <param name="Failure">Grund, wenn keine Ausgabe entstanden ist; sonst null.</param>
public sealed record EmbedResult(EmbedEngine Engine, bool PdfA, string TargetPdf, string? Failure, string Notes);

/// <summary>Zu- oder Abschlag auf Belegebene (BG-20/BG-21).</summary>
public sealed class DocumentAllowanceCharge
{
    public bool IsCharge { get; set; }
    public decimal Amount { get; set; }
    public string Reason { get; set; } = string.Empty;
    public decimal? Percent { get; set; }
    public string Origin { get; set; } = string.Empty;
}

/// <summary>Steuerkategorien des Belegs (UNTDID 5305).</summary>
public static class DocumentTaxCategoryCodes
{
    public const string Standard = "S";
    public const string Zero = "Z";
    public const string Exempt = "E";
    public const string ReverseCharge = "AE";
    public const string ReverseChargeEu = ReverseCharge;
    public const string IntraCommunitySupply = "K";
}

public static class InvoiceConstants
{
    public const string TaxCategoryStandard = DocumentTaxCategoryCodes.Standard;
    public const string TaxCategoryExempt = DocumentTaxCategoryCodes.Exempt;
}

/// <summary>Feste Texte der erzeugten ZUGFeRD-Daten.</summary>
public static class ZugferdTexts
{
    /// <summary>Text zum Zahlungsmittel (BT-82).</summary>
    public const string BT81 = "SEPA-Überweisung";

    /// <summary>Beschreibung der angehängten PDF (BG-24).</summary>
    public const string PdfViewOnly = "Rechnung als PDF (nur zur Ansicht)";
}
