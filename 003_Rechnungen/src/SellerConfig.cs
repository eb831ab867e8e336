/*
 * Holds the seller's address, VAT ID, contact and bank details. Every property is initialized, so
 * none starts null. PdfEmbedder.SellerFrom fills it from an invoice's seller data. Country
 * defaults to "DE" and DefaultPaymentDays to 30. SellerFrom never sets DefaultPaymentDays, so a
 * seller read from a file keeps 30.
 */
namespace InvoiceCore;

/// <summary>Absender (Rechnungsersteller) – wird aus einer vorhandenen Rechnung gelesen.</summary>
public sealed class SellerConfig
{
    public string Name { get; set; } = string.Empty;
    public string Street { get; set; } = string.Empty;
    public string Postcode { get; set; } = string.Empty;
    public string City { get; set; } = string.Empty;
    public string Country { get; set; } = "DE";
    public string VatId { get; set; } = string.Empty;
    public string ContactName { get; set; } = string.Empty;
    public string ContactPhone { get; set; } = string.Empty;
    public string ContactEmail { get; set; } = string.Empty;
    public string ElectronicAddress { get; set; } = string.Empty;

    // Bankverbindung
    public string Iban { get; set; } = string.Empty;
    public string Bic { get; set; } = string.Empty;
    public string BankName { get; set; } = string.Empty;
    public string AccountHolder { get; set; } = string.Empty;

    public int DefaultPaymentDays { get; set; } = 30;
}
