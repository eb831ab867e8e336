namespace InvoiceCore;

/// <summary>
/// Vorherige Zahlungen zur Verrechnung am Rechnungsende (BT-113 bei Typ 384, BT-106/BT-107).
/// Eine Rechnungsnummer ohne Betrag gehört nach BT-113, mit Betrag nach BT-106 (Vorauszahlung).
/// </summary>
public sealed class PreviousPayment
{
    /// <summary>
    /// Defaults are no date, gross 0 and empty strings. The setters accept null and negative
    /// amounts unchecked.
    /// </summary>
    private DateTime? date;
    private decimal gross;
    private string invoiceNo = string.Empty;
    private string origin = string.Empty;

    /// <summary>Belegnummer (BT-113).</summary>
    public string InvoiceNo { get => invoiceNo; set => invoiceNo = value; }

    /// <summary>Bezahlungsdatum (BT-107), wenn keine Belegnummer angegeben ist.</summary>
    public DateTime? Date { get => date; set => date = value; }

    /// <summary>Gezahlter Bruttobetrag (BT-106), wenn keine Belegnummer angegeben ist.</summary>
    public decimal Gross { get => gross; set => gross = value; }

    /// <summary>Herkunft der Zahlung (Bank oder Anzahlungsrechnung); wird nicht ausgegeben.</summary>
    public string Origin { get => origin; set => origin = value; }
}
