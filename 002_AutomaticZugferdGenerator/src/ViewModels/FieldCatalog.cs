/*
 * Supplies display metadata for invoice fields in the result view: label, sort position, frame
 * colour, whether the user may edit it, whether it must be filled, and the text shown for it. A
 * key is first looked up in the fixed Known table, then matched by prefix ("Line:", "Allow:",
 * "Charge:", "VatPercent:", "Prev:") for keys that carry a position or index. ValueOf builds that
 * text from an InvoiceModel, formatting amounts with German culture. Keys it cannot resolve fall
 * back to the text of the passed ValueSource. Only read-only tables are shared, so calls may come
 * in any order.
 */
using System;
using System.Globalization;
using System.Linq;
using Avalonia.Media;
using InvoiceCore;

namespace AutomaticZugferdGenerator.ViewModels;

/// <summary>Feldkatalog: Bezeichnungen, Sortierung der Ergebnis-Anzeige, Rahmenfarben, Eingabe-Regeln –
/// und die Anzeigewerte der erkannten bzw. eingetragenen Felder.</summary>
public static class FieldCatalog
{
    /// <summary>
    /// German culture makes N2 render 1234.5 as "1.234,50" and "0.##" render 7.5 as "7,5".
    /// </summary>
    private static readonly CultureInfo De = CultureInfo.GetCultureInfo("de-DE");

    // Gruppenfarben.
    public static readonly Color Head       = Color.Parse("#7A6E62"); // Überschrift + Belegfelder
    /// <summary>
    /// BuyerColor and PaymentColor hold the same value, so buyer and payment frames look identical.
    /// </summary>
    public static readonly Color BuyerColor = Color.Parse("#1F5E6A"); // Käuferdaten
    public static readonly Color TableColor = Color.Parse("#4A5A63"); // Positionen
    public static readonly Color LineColor  = Color.Parse("#C5A06A"); // Summen je Zeile
    public static readonly Color TotalsColor = Color.Parse("#2F7D5B"); // Zusammenstellung
    public static readonly Color PaymentColor = Color.Parse("#1F5E6A"); // Zahlung

    /// <summary>
    /// Order values leave gaps for prefix keys: Line: 40, Allow/Charge 51 (between SumLineNet and
    /// SumNet), VatPercent 55 (between SumVat and SumGross), and Prev 58 (between PreviousInvoices
    /// and SumPrepaid).
    /// </summary>
    private static readonly (string Key, string Label, int Order)[] Known =
    {
        ("TitleText", "Überschrift", 0), ("InvoiceNo", "Rechnungsnummer", 1),
        ("InvoiceDate", "Rechnungsdatum", 2), ("DeliveryDate", "Lieferdatum", 3),
        ("BuyerCustomerNo", "Kundennummer", 4), ("OrderNo", "Bestellnummer (BT-13)", 5),
        ("BuyerVatId", "USt-IdNr. des Käufers", 6), ("BuyerSellerNo", "Lieferantenkonto beim Käufer", 7),
        ("ProjectRef", "Projektreferenz (BT-11)", 8), ("LeitwegId", "Leitweg-ID (BT-10)", 9),
        ("Note", "Rechnungshinweise", 10), ("TaxExemption", "USt-Befreiungsgrund (BT-120)", 11),
        ("BuyerName", "Anschrift des Käufers", 20), ("PeriodStart", "Leistungszeitraum", 21),
        ("LineNameHeader", "Spaltenkopf Artikelbezeichnung", 30), ("LineQtyHeader", "Spaltenkopf Menge", 31),
        ("SumLineNet", "Gesamtsumme Positionen", 50), ("SumNet", "Gesamtsumme netto", 53),
        ("SumVat", "Umsatzsteuer", 54), ("SumGross", "Gesamtsumme brutto", 56),
        ("PreviousInvoices", "Vorherige Rechnungen", 57), ("SumPrepaid", "Erhaltene Anzahlungen", 59),
        ("SumDue", "Zahlbetrag", 60), ("TaxCategory", "Steuerkategorie", 61),
        ("PayTerms", "Zahlungsbedingungen", 70), ("CashDiscount", "Skonto", 71),
    };

    /// <summary>Felder, die der Anwender per Hand verändern darf.</summary>
    public static readonly string[] EditableKeys =
    {
        "TitleText", "InvoiceNo", "InvoiceDate", "DeliveryDate", "BuyerCustomerNo", "OrderNo",
        "BuyerVatId", "BuyerSellerNo", "ProjectRef", "LeitwegId", "Note", "TaxExemption",
        "BuyerName", "PeriodStart", "PayTerms", "LineQtyHeader", "SumLineNet", "SumNet", "SumVat",
        "SumGross", "SumPrepaid", "SumDue",
    };

    /// <summary>Felder, die nicht leer sein dürfen.</summary>
    public static readonly string[] RequiredKeys =
    {
        "InvoiceNo", "InvoiceDate", "BuyerName", "LineQtyHeader", "SumNet", "SumVat", "SumGross",
    };

    /// <summary>
    /// Matching is exact and case-sensitive, so a key with different casing counts as not editable.
    /// </summary>
    public static bool IsEditable(string key) => EditableKeys.Contains(key);

    /// <summary>
    /// Only the listed keys can ever be required, so prefixed keys such as "Line:1" never are.
    /// </summary>
    public static bool IsRequired(string key, InvoiceModel m) =>
        RequiredKeys.Contains(key)
        // Der Umsatzsteuer-Gesamtbetrag ist nur Pflicht, wenn keine Beträge je Steuersatz erkannt wurden.
        && !(key == "SumVat" && m.Sources.Keys.Any(k => k.StartsWith("VatPercent:", StringComparison.Ordinal)));

    /// <summary>Bezeichnung; Positionsfelder mit ihrer Positionsnummer.</summary>
    public static string Label(string key)
    {
        // Fixed keys win before any prefix test.
        foreach (var c in Known) if (c.Key == key) return c.Label;
        // "Line:" is five characters, so "Line:3" yields "Bezeichnung 3".
        if (key.StartsWith("Line:")) return "Bezeichnung " + key.Substring(5);
        if (key.StartsWith("Allow:")) return "Zu- oder Abschlag";
        if (key.StartsWith("Charge:")) return "Zuschlag";
        // "VatPercent:" is eleven characters, so "VatPercent:19" yields "Umsatzsteuer 19 %".
        if (key.StartsWith("VatPercent:")) return "Umsatzsteuer " + key.Substring(11) + " %";
        if (key.StartsWith("Prev:")) return "Abbuchung anderes Dokument";
        // An unknown key is shown as its own label.
        return key;
    }

    /// <summary>Reihenfolge in der Ergebnis-Anzeige.</summary>
    public static int Order(string key)
    {
        foreach (var c in Known) if (c.Key == key) return c.Order;
        if (key.StartsWith("Line:")) return 40;
        if (key.StartsWith("Allow:") || key.StartsWith("Charge:")) return 51;
        if (key.StartsWith("VatPercent:")) return 55;
        if (key.StartsWith("Prev:")) return 58;
        // Unknown keys sort after every known group.
        return 90;
    }

    /// <summary>Rahmenfarbe je Anzeigegruppe.</summary>
    public static Color ColorOf(string key)
    {
        if (key == "BuyerName") return BuyerColor;
        // This test runs before the "Line:" test, and LineQtyHeader matches neither, so it gets
        // the Head colour.
        if (key.StartsWith("LineNameHeader")) return TableColor;
        if (key.StartsWith("Line:")) return LineColor;
        // The "Sum" prefix covers every Sum* key, including SumPrepaid and SumDue.
        if (key.StartsWith("Sum") || key.StartsWith("Allow:") || key.StartsWith("Charge:") || key.StartsWith("Total"))
            return TotalsColor;
        if (key == "PayTerms" || key == "PeriodStart" || key == "CashDiscount") return PaymentColor;
        if (key == "TaxCategory") return TotalsColor;
        return Head;
    }

    /// <summary>
    /// A 2 % discount within 10 days gives "Skonto bis: 2 % bis 10 Tage". Several entries are
    /// joined with ", ", and "0.##" drops trailing zeros, so 2.50 shows as "2,5".
    /// </summary>
    private static string CashDiscountText(InvoiceModel m) =>
        "Skonto bis: " + string.Join(", ", m.CashDiscounts.Select(c =>
            $"{c.Percent.ToString("0.##", De)} % bis {c.Days} Tage"));

    /// <summary>Anzeigewert des gerade erkannten bzw. eingetragenen Feldes.</summary>
    public static string ValueOf(string key, InvoiceModel m, ValueSource s) => key switch
    {
        "InvoiceNo" => m.InvoiceNo,
        "InvoiceDate" => D(m.InvoiceDate),
        "DeliveryDate" => D(m.DeliveryDate),
        "TitleText" => m.TitleText + " – " + InvoiceTypeCodes.Code(m.Type),
        "BuyerCustomerNo" => m.BuyerCustomerNo ?? string.Empty,
        "OrderNo" => m.OrderNo ?? string.Empty,
        "LeitwegId" => m.LeitwegId ?? string.Empty,
        "BuyerName" => $"{m.BuyerName}, {m.BuyerStreet}, {m.BuyerPostcode} {m.BuyerCity} ({m.BuyerCountryCode})",
        "PeriodStart" => D(m.PeriodStart) + " – " + D(m.PeriodEnd),
        "SumLineNet" => N(m.DisplayedLineSum),
        "SumNet" => N(m.DisplayedNet),
        "SumVat" => N(m.DisplayedVat) + " (" + m.TaxRate.ToString("0.##", De) + " %)",
        "SumGross" => N(m.DisplayedGross),
        "SumPrepaid" => N(m.DisplayedPrepaid),
        "SumDue" => N(m.DisplayedDue),
        "PayTerms" => m.PaymentTermsText + " – fällig " + D(m.DueDate)
                      + (m.CashDiscounts.Count > 0 ? " – " + CashDiscountText(m) : string.Empty),
        "CashDiscount" => CashDiscountText(m),
        "TaxCategory" => m.TaxCategory + (m.TaxExemptionReason != null ? ": " + m.TaxExemptionReason : string.Empty),
        _ => ValueOfRest(key, m, s),
    };

    /// <summary>
    /// Each prefix branch falls through to s.Text when no matching item exists.
    /// </summary>
    private static string ValueOfRest(string key, InvoiceModel m, ValueSource s)
    {
        if (key.StartsWith("Line:"))
        {
            // Positions are compared as strings, so "Line:03" does not find a line whose Pos is
            // "3".
            var l = m.Lines.FirstOrDefault(x => x.Pos == key.Substring(5));
            if (l != null)
            {
                // A price basis of 100 appends " je 100".
                string basis = l.PriceBasisQuantity is { } pbq ? " je " + pbq.ToString("0.##", De) : string.Empty;
                // When both are set, the percentage is shown instead of the allowance amount.
                string allowance = l.LineAllowance is { } la
                    ? (l.LineAllowancePercent is { } lap
                        ? " abzgl. " + lap.ToString("0.##", De) + " %"
                        : " abzgl. " + la.ToString("N2", De))
                    : string.Empty;
                // Example: "Schraube – 10 Stk à 0,25 = 2,50". The "0.00##" format keeps two to
                // four decimals of the unit price.
                return $"{l.Name} – {l.Quantity.ToString("0.##", De)} {l.UnitText} à {l.UnitPrice.ToString("0.00##", De)}"
                       + basis + allowance + " = " + l.LineTotal.ToString("N2", De);
            }
        }
        if (key.StartsWith("Allow:") || key.StartsWith("Charge:"))
        {
            // The index in the key is one-based and shared by Allow and Charge, so "Charge:2"
            // reads AllowanceCharges[1]. A non-numeric suffix makes int.Parse throw.
            int i = int.Parse(key.Split(':')[1]) - 1;
            if (i >= 0 && i < m.AllowanceCharges.Count)
                return m.AllowanceCharges[i].Reason + ": " + m.AllowanceCharges[i].Amount.ToString("N2", De);
        }
        if (key.StartsWith("VatPercent:"))
        {
            // Rates are formatted with invariant culture so they match the key text: 19.00 gives
            // "19" and 7.5 gives "7.5". When no row matches, FirstOrDefault's default tuple is
            // formatted rather than falling back to s.Text.
            return N(m.DisplayedVatRows.FirstOrDefault(v =>
                v.Item1.ToString("0.##", CultureInfo.InvariantCulture) == key.Substring(11)).Item2);
        }
        if (key.StartsWith("Prev:"))
        {
            // Uses the same one-based index as allowances, so "Prev:1" reads PreviousPayments[0].
            int i = int.Parse(key.Split(':')[1]) - 1;
            if (i >= 0 && i < m.PreviousPayments.Count)
            {
                var p = m.PreviousPayments[i];
                return $"{p.InvoiceNo} vom {D(p.Date)}: {p.Gross.ToString("N2", De)}";
            }
        }
        return s.Text;
    }

    /// <summary>
    /// A missing date is shown as "–".
    /// </summary>
    private static string D(DateTime? d) => d?.ToString("dd.MM.yyyy") ?? "–";
    /// <summary>
    /// A missing amount is shown as "–"; otherwise 1234.5 becomes "1.234,50 EUR".
    /// </summary>
    private static string N(decimal? v) => v is { } x ? x.ToString("N2", De) + " EUR" : "–";
}
