/*
 * Static tables of German and English label words, value regexes and rule sets used to read
 * invoice fields out of text. FieldLabels and FieldRegex share field keys: every FieldRegex key
 * also appears in FieldLabels, while WayBillNo appears only in FieldLabels. OtherLabels merges
 * FieldLabels with the standalone label arrays to list the labels that belong to other fields.
 * Types, Table, Totals and PreviousPayments build a new rules object on every call.
 */
using InvoiceCore;

namespace InvoiceRecognition;

/// <summary>
/// The fields are static readonly references to mutable arrays and dictionaries, so changing their
/// contents changes them for every caller in the process.
/// </summary>
public static class Vocabulary
{

/// <summary>
/// Numeric/alphanumeric invoice-number token with optional trailing groups of two or more
/// digits separated by single spaces (OCR glue "2023 1050" → "20231050"). A group must be
/// followed by a space or the end, so a date that follows ("R-1050 12.02.2020") is not swallowed.
/// </summary>
public const string IdRegex =
    @"^((?=[A-Za-z0-9_./-]*\d)[A-Za-z0-9][A-Za-z0-9_./-]*(?: \d{2,}(?= |$))*)";

/// <summary>
/// Unanchored and without IdRegex's digit requirement. A document word, then at most 40 characters
/// on the same line, then an Nr/No/# marker; only the id after it is captured. For example,
/// "Rechnung Nr.: R-1050" captures "R-1050". Inside FieldRegex["InvoiceNumber"] this capture
/// becomes group 2, because IdRegex's group comes first.
/// </summary>
public const string InvoiceNoFallbackRegex =
    @"(?:Rechnung|Gutschrift|Invoice|Storno)[^\n]{0,40}?(?:\bNr\.?|#|No\.?)\s*[:#]?\s*([A-Za-z0-9][A-Za-z0-9_./-]*)";

/// <summary>
/// An optional "N." prefix, then a title word, then the rest of the text up to the $ anchor. The \b
/// after the alternation rejects a title word that merely starts a longer word, so "Rechnungsdatum"
/// does not match "Rechnung". For example, "2. Abschlagsrechnung Nr. 5" is captured whole as group
/// 1.
/// </summary>
public const string TitleRegex =
    @"((?:\d+\.\s*)?(?:Abschlagszahlung|Abschlagsrechnung|Anzahlungsrechnung|Teilrechnung|Schlussrechnung|Gutschrift|Stornorechnung|Storno-Rechnung|Rechnungskorrektur|Korrekturrechnung|Credit note|Invoice|Rechnung|RECHNUNG)\b.*)$";

/// <summary>
/// Label vocabulary per field key.
/// </summary>
public static readonly Dictionary<string, string[]> FieldLabels = new()
{
    ["InvoiceNumber"] = ["Rechnungsnr.", "Rechnungs-Nr.", "Rechnungs-Nummer", "Rechnung-Nr.", "Rechnung-Nummer", "Rechnungskopfdaten", "Invoice No", "Invoice No.", "Invoice #", "Beleg-Nr.", "Beleg-Nummer", "Invoice number", "invoice-number-value", "Rechnung:", "Nr.:", "Nr", "Nu.", "Nu"],
    ["InvoiceDate"]  = ["Rechnungsdatum", "Invoice Date", "Datum:", "Invoice Date:", "Rechnungsdatum:", "Datum", "Date", "invoice-date-value", "Invoice-Date", "Date:", "Nom.:", "Nom:", "Du:", "Du.:", "Rechnungsdatum"],
    ["DueDate"]      = ["Fälligkeitsdatum", "Zahlbar bis", "Zahlungsziel:", "Leistungsdatum:", "Leistung/in am:", "Leistung am:", "Leistungsdatum", "Bewirkung am:", "Leistungszeit:", "Due Date:", "Zahlbar bis:", "zahlbar innerhalb", "fällig", "Abrechnungsdatum:", "Zahlungsdatum"],
    ["NetAmount"]    = ["Rechnungssumme netto", "Summe netto", "Warenwert", "Nettobetrag", "Nettoergebnis:"],
    ["VatAmount"]    = ["Umsatzsteuer", "USt.", "Ust.", "Mehrwertsteuer", "MwSt.", "MwSt", "zzgl. gesetzlicher Umsatzsteuer", "Steuer", "Steuermenge"],
    ["NetAmountCur"] = ["Betrag ,- EUR"],
    ["VatAmountCur"] = ["zzgl. MwSt.", "zzgl. Umsatzsteuer"],
    ["GrossAmountCur"] = ["Gesamtbetrag", "Brutto"],
    ["GrossAmount"]  = [
        "Rechnungssumme brutto", "Summe brutto", "Rechnungsbetrag", "Rechnungsendbetrag",
        "Endbetrag", "Gesamtbetrag", "Gesamt-Betrag", "Gesamt-Brutto", "Gesamt", "Zu zahlender Betrag", "Gesamtsumme",
        "Brutto", "Zwischensumme", "Summe", "Total (Brutto)", "Gesamtrechnungsbetrag", "Eur (Netto)"],
    ["WayBillNo"] =["Frachtbriefnummer", "Frachtbrief-Nr.", "Frachtbrief-Nummer", "FB-Nr."],
    ["Reference"] =["Kundennummer:", "Kd-Nr:", "Kunden-Nr", "Ihre Auftrags-Nr.", "OWN:"],
    ["Type"] =["Rechnung", "Gutschrift"],
};

/// <summary>
/// Value regex per field key.
/// </summary>
public static readonly Dictionary<string, string> FieldRegex = new()
{
    ["InvoiceNumber"] = $@"(?:{IdRegex}|{InvoiceNoFallbackRegex})",
    ["InvoiceDate"] = @"\b((\d{1,2})[./-](\d{1,2})[./-](\d{2},?\d{2})|(\d{4})-(\d{1,2})-(\d{1,2})|(\d{4})\s*/\s*(\d{1,2})\s*/\s*(\d{1,2}))\b",
    ["DueDate"] = @"\b((\d{1,2})[./-](\d{1,2})[./-](\d{2},?\d{2})|(\d{4})-(\d{1,2})-(\d{1,2})|(\d{4})\s*/\s*(\d{1,2})\s*/\s*(\d{1,2}))\b",
    ["NetAmount"] = @"(?<amount>" + Amounts.DigitGroups.DenseNumberRegex + ")",
    ["VatAmount"] = @"(?<amount>" + Amounts.DigitGroups.DenseNumberRegex + ")",
    ["GrossAmount"] = @"(?<amount>" + Amounts.DigitGroups.DenseNumberRegex + ")",
    ["NetAmountCur"] = @"(?<amount>" + Amounts.DigitGroups.DenseNumberRegex + @")\s*(?:EUR|€)",
    ["VatAmountCur"] = @"(?<amount>" + Amounts.DigitGroups.DenseNumberRegex + @")\s*(?:EUR|€)",    
    ["GrossAmountCur"] = @"(?<amount>" + Amounts.DigitGroups.DenseNumberRegex + @")\s*(?:EUR|€)",
    ["Reference"] = Vocabulary.IdRegex,
    ["Type"] = @"(\w+)",
};

/// <summary>
/// Spellings with and without a trailing colon or period are separate entries. "Lieferadresse:" is
/// also the only entry of DeliveryAddressHeaders.
/// </summary>
public static readonly string[] AddressHeaders =
[
    "Lieferanschrift:",
    "Lieferadresse:",
    "Lieferant:",
    "Lieferanschr.:",
    "Lieferanschr:",
    "Warenempf.:",
    "Warenempf.",
    "Warenempf",
    "Warenempfängerin",
    "Warenempfänger",
    "Kunden-Nr.",
    "Kunden-Nr",
    "Lieferadr:",
    "Lieferadr.:",
    "Lieferadr",
    "Lieferort:",
    "Lieferung an:"
];

/// <summary>
/// "Datum:" here is also an InvoiceDate field label and an ExtraDateLabels entry.
/// </summary>
public static readonly string[] AddressSkipLabels =
[
    "Anlage",
    "Übersicht",
    "∑",
    "Kontakt:",
    "Kontakt",
    "Tel:",
    "Tel.",
    "Telefon",
    "Fax:",
    "Fax",
    "E-Mail:",
    "Email:",
    "E-Mail",
    "Email",
    "www.",
    "Datum:",
    "Seite:", 
    "Liefertermin",
    "Tour:"
];

/// <summary>
/// The whole string must consist only of letters (including umlauts and ß), digits, spaces, periods
/// and hyphens. "Hauptstr. 5" matches, while "Tel: 0123" fails on its colon. An empty string also
/// fails, because of the +.
/// </summary>
public readonly static string AddressSkipRegex = @"^[a-zA-ZöäüÖÄÜß0-9 \.-]+$";

/// <summary>
/// "Ihre BestELLung:" keeps its odd casing. It also appears in ReferenceLabels, and OtherLabels
/// compares case-insensitively.
/// </summary>
public static readonly string[] AddressValueLabels =
[
    "Unser Zeichen:",
    "Unsere Adresse:",
    "Rechnungsdatum:",
    "Leistungsdatum:",
    "Bewirkung am:",
    "Rechnungsnr.:",
    "Rechnungs-Nr.",
    "Rechnungssumme",
    "geliefert am:",
    "Ihre BestELLung:"
];

/// <summary>
/// Tax-note sentinels.
/// </summary>
public static readonly (string Name, string Start, string? IntoName, string? OutOfName)[] TaxNotes =
[
    (  "Steuerbefreiungsvermerk-1", "umsatzsteuerfrei gem.", null, null ),
    (  "Steuerbefreiungsvermerk-2", "umsatzsteuerfrei im", null, null ),
    (  "Steuerbefreiungsvermerk-3" , "umsatzsteuerfrei nach", null, null ),
    (  "Steuerbefreiungsvermerk-4" , "Steuerfrei nach", null, null),
    (  "Steuerbefreiungsvermerk-5" , "steuerfrei nach", null, null),
    (  "MwStSatz", "Ust. Satz", null, null),
     (  "MwStSatz-1", "Ust-Satz", null, null),
    (  "MwStSatz-2", "USt: :", null, null),
    (  "MwStSatz", "Steuersatz:", null, null),
    (  "MwStSatz", "zzgl. MwSt.:", null, null),
    (  "MwStSatz", "zzgl. MwSt. (", null, null),
    (  "MwStSatz-1", "Ihrem Auftrag entsprechend", "NetAmount", "/"),

    (  "MwStSatz", "UMSATZSTEUER 20,0%", null, null),
];

/// <summary>
/// OtherLabels leaves these out only for the key "DueDate". For every other key they count as
/// another field's labels.
/// </summary>
public static readonly string[] PaymentTermsLabels =
[
    "Zahlungsbedingung",
    "Zahlungsbedingungen",
    "Zahlungsziel",
    "Zahlungsziel:",
    "Zahlbar:",
    "Zahlbar",
    "Zahlungseingang",
    "Zahlungsart",
    "Zahlung bis",
    "innerhalb von"
];

/// <summary>
/// OtherLabels leaves these out only for the key "InvoiceDate".
/// </summary>
public static readonly string[] PeriodLabels =
[
    "Periode:",
    "Periode", 
    "Leistungszeitraum:",
    "Leistungszeitraum"
];

/// <summary>
/// These are always added by OtherLabels, unless the key's own labels contain the same text.
/// "Datum:" is an InvoiceDate label, so it drops out for "InvoiceDate" but stays for "DueDate".
/// </summary>
public static readonly string[] ExtraDateLabels =
[
    "Sendetermin:",
    "Erbringungsdatum:",
    "Erbringungsdatum",
    "Auftragsdatum:",
    "Auftragsdatum",
    "Auftragserteilung",
    "Unser Zeichen:",
    "Bewirkung:",
    "Ihr auftrag vom:",
    "Leitwegid:",
    "Datum:",
    "Datum",
    "Nom.:",
    "Nom:"
];

/// <summary>
/// "Kundennummer:" and "OWN:" are also Reference field labels, so OtherLabels("Reference") drops
/// them. For other keys, Distinct collapses the duplicates.
/// </summary>
public static readonly string[] ReferenceLabels =
[
    "Kundennummer:",
    "OWN:",
    "Ihre BestELLung:",
    "Ihre BestELLung",
    "Vgangsdatum:",
    "Vgangsdatum",
    "Bestellnummer:"
];

/// <summary>
/// "Brutto" is also a GrossAmount field label and a GrossAmountCur field label.
/// </summary>
public static readonly string[] ColumnGrossLabels =
[
    "Gesamtpreis",
    "Brutto",
];

public static readonly string[] DeliveryAddressHeaders =
[
    "Lieferadresse:"
];

/// <summary>
/// The collection expressions spread each array into whatever collection type the TypeRules
/// properties declare. "Korrekturabrechnung" sits in both CreditNote and Correction, and Proforma
/// lists both casings of "Proforma".
/// </summary>
public static TypeRules Types() => new()
{
    PartialInvoice = [..new[] {
        "Teilzahlung",
        "Teilrechnung",
        "Abschlagszahlung" 
    }],
    CreditNote = [..new[] {
        "Gutschrift",
        "Rückzahlung", 
        "Korrekturgutschrift",
        "Korrekturabrechnung" 
    }],
    Correction = [..new[] {
        "Korrektur",
        "Korrekturrechnung",
        "Korrekturabrechnung"
    }],
    Proforma = [..new[] {
        "Proforma",
        "proforma",
        "Proforma-Rechnung"
    }]
};

/// <summary>
/// A fresh TableRules is built on each call, so changing one instance does not touch another. The
/// first SkipPatterns entry carries regex anchors, while the others are plain words. Several
/// labels, such as "Summe", "Total" and "Gesamtbetrag", appear in more than one list.
/// </summary>
public static TableRules Table() => new()
    {
        Pos = ["Pos.", "Pos", "Pos.:", "Nr.", "Pos.-Nr:", "Artikel-Nr", "Artikelnr", "Artikelnummer", "Art.-Nr.", "Produkt-Nr", "Pos-Nr."],
        Name = ["Bezeichnung", "Beschreibung", "Produkt", "Artikelbezeichnung", "Artikel-Bezeichnung","Bezeichnung der Lieferung/Leistung", "Bezeichnung/Leistungszeitraum", "Artikelname", "Artikel-Name", "Artikel", "REPARATUR", "LEISTUNGSBESCHREIBUNG"],
        Quantity = ["Menge", "Anzahl", "Stk.", "Stk", "Stück", "Stueck",  "Mengeneinheit", "Ord.Qty", "Qty", "Mengeneinheit (MEH)", "Anzahl MJ", "Einaht", "Mengeeinheit", "Mengeneinheit ME", "Art", "Menge" ],
        Unit = ["Einheit", "ME", "Mengeneinheit", "E.", "Einh.", "Einheit (ME)", "Mengeneinheit (ME)", "Einheit:", "PE"],
        UnitPrice = ["Einheitspreis", "Ständpreis", "Single price", "Einzelpreis", "Singlepreis", "Einzelprice", "Einzelpreis €", "Preis/Einheit (EUR)", "EP","Preis / 1 PEH", "Preis je Einheit", "Preis/EH", "Einzelpreis/EUR", "Preis", "EURO", "EUR"],
        LineTotal = ["Gesamtbetrag", "Gesamtpreis", "Gesamtpreis netto", "Total Belopp", "Total", "Gesamtpreis EUR", "Gesamtpreis (EUR)", "Preis/Menge (EUR)", "Summe EUR", "Summe EUR", "Rechnungsbetrag", "Gesamtwert", "Summe", "Total", "Amount", "GP", "Wert", "Gesamt", "Zwischensumme"],
        VatLabels = ["MwSt", "USt", "Steuer (%)", "UST/USt", "UST%", "Ust.-Satz", "Ust%", "USt%", "USt.", "Ust", "MWST", "UStzz", "Steuersatz", "USt-%", "Steuer."],
        Discount = ["Rabatt", "Abzug", "Rabattbetrag", "Nachlass", "Skonto"],
        PriceUnit = ["Preis/ePE", "Preiseinheit", "Zeie/", "Preis pro", "Preis0PE", "Preiseinh"],
        SkipPatterns = ["^Untermenge$", "Zwischensumme", "Subtotal", "davon steuerfrei", "Summe"],
        EndLabels = ["davon steuerfrei", "MwSt", "USt", "Steuer (%)", "Steuerbetrag,", "MwSt.-Satz", "%", "Nettoergebnis",
                     "Versandkosten", "Umlaufen", "frachtfrei", "Zwischensumme", "Gesamt", "Deposit", "Transport:", "Zubehör:",
                    "Verpackung:", "€", "Bezeichnung", "Gewicht"]
    };

/// <summary>
/// Many labels belong to several categories. "Summe" is in LineSum, Net, Gross and DueLabels, and
/// "Abschlag" is in both Allowance and Prepaid. A label alone therefore does not pick a single
/// category.
/// </summary>
public static TotalsRules Totals() =>
new()
{
     LineSum = [
        "Total", "Netto", "Nettoergebnis", "Subtotal", "Summe", "Netto-Gruppe", "Gesamtpreis", "Total net amount", "Summe", "Netto Wert Position", "zu Zahlen", "Ergebnis",
        "Zwischensumme", "Zwischensumme Netto", "Rechnungsbetrag netto", "Zwischensumme ohne Steuern", "Zwischensumme EUR", "Deposit", "Nachberechnung", "Zubehör", "Transport:"
    ],
    Allowance = ["Rabattbetrag", "Abschlag", "Abzug", "Rabatt"],
    Charge = ["Zuschlag", "Aufschlag", "zzgl. Mehrwertsteuer", "Zinsen", "Mindermenge", "Verpackung", "Preisanpassung", "zzgl. Versand", "zzgl", "Verpackung/Versand",
    "Bruttozuschlag", "Versandkostenpauschale", "Versandkosten", "Frachtkosten", "Umlaufkosten", "Pfand", "Aufschlag wegen Nichteichung"],
    Net = [
        "Netto-Gruppe", "Netto", "Nettosumme", "Nettobetrag", "Netto-Wert", "Warenwert", "net amount", "withouth VAT", "Summe", "Subtotal", "Summe netto", "Netto Wert Position", "Ergebnis",
        "Rechnungsbetrag netto", "Summe ohne Umsatzsteuer", "Zwischensumme ohne Steuern", "exkl. Mehrwertsteuer",
        "ohne MwSt", "Summe Positionen", "Zwischensumme", "exkl", "Deposit", "Nachberechnung", "Zubehör", "Transport:"
    ],
    //MWSt can appear in many forms, so please add every new formulation you notice.
    VatLabels = [
        "Umsatzsteuer", "USt", "zzgl. gesetzlicher USt", "Mwst.Satz", "Mwst.Betrag", "gesetzlicher Umsatzsteuer", "Mehrwertsteuer", "zzgl. MwSt", "MwStNet", "Mwst", "zzgl. USt", "MwSt", "MwSt%",  "Steuer", "% Steuer"
    ],
    Gross = [
        "Endbetrag", "Bruttosumme", "Bruttobetrag", "Brutto-Wert", "Brutto-Summe", "Rechnungsendbetrag EUR", "zu zahlender Betrag", "amount to be paid", "Gesamtsumme", "Rechnungsbetrag", "Rechnungs-Summe", "Brutto-Wert der Lieferung", "Gesamtwert", "Summe", "Total",
        "Gesamtpreis EUR", "Zu zahlender Betrag", "Gesamtpreis brutto", "inkl. Mehrwertsteuer", "Zwischensumme EUR", "Nachberechnung", "Zubehör", "Deposit", "Transport:"
    ],
    Prepaid = ["Bereits verrechnet", "Anzahlung", "Bereits gezahlt", "Abschlag"],
    DueLabels = ["Zahlbar", "Zahlungsbetrag", "Gesamtbetrag", "Gesamtsumme", "Rechnungsbetrag", "Gesamtpreis", "Summe", "Total", "Zahlungsbetrag", "amount to be paid", "Rechnungsbetrag"]
};

/// <summary>
/// "Paid so far" is both a header label and a sum label.
/// </summary>
public static PreviousPaymentsRules PreviousPayments() =>
new()
{
    HeaderLabels = ["Vorherige Zahlungen", "Paid so far", "Bereits gezahlt"],
    SumLabels = ["Summe", "Paid so far"]
};

/// <summary>Labels of the other fields that a value for <paramref name="key"/> must never swallow.
///          The field's own labels and <paramref name="ownLabels"/> are left out.</summary>
public static List<string> OtherLabels(string key, IEnumerable<string>? ownLabels = null)
{
    // The set compares case-insensitively, so an exclusion "datum:" also removes "Datum:". A null
    // ownLabels starts the set empty.
    var others = new HashSet<string>(ownLabels ?? [], StringComparer.OrdinalIgnoreCase);
    // For a key missing from FieldLabels, nothing is added here. Only ownLabels and the
    // key-specific lists below are then excluded.
    if (FieldLabels.TryGetValue(key, out var l)) others.UnionWith(l);
    // For a due date, payment-terms wording belongs to the value's own context, so it is excluded
    // from the stop list.
    if (key == "DueDate") others.UnionWith(PaymentTermsLabels);
    // Period labels are excluded only when the key is "InvoiceDate".
    if (key == "InvoiceDate") others.UnionWith(PeriodLabels);
    // Takes every other field's labels plus all four standalone arrays, drops anything in the
    // exclusion set, and de-duplicates case-insensitively, keeping the first spelling seen. Text
    // shared with the key's own labels is dropped even when another field supplies it. For
    // example, "Gesamtbetrag" belongs to both GrossAmount and GrossAmountCur, so
    // OtherLabels("GrossAmount") does not contain it.
    return FieldLabels
        .Where(kv => kv.Key != key)
        .SelectMany(kv => kv.Value)
        .Concat(PaymentTermsLabels).Concat(PeriodLabels)
        .Concat(ExtraDateLabels).Concat(ReferenceLabels)
        .Where(o => !others.Contains(o))
        .Distinct(StringComparer.OrdinalIgnoreCase)
        .ToList();
}


}
