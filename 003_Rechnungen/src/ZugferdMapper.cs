using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Text;
using s2industries.ZUGFeRD;

namespace InvoiceCore;

// Baut den ZUGFeRD-/XRechnung-Deskriptor aus dem App-Datenmodell.
public static class ZugferdMapper
{
    public const string XRechnungBusinessProcess =
        "urn:fdc:peppol.eu:2017:poacc:billing:01:1.0";

    public const string CustomerNoAsBuyerReferenceNote =
        "Hinweis: Auf der Rechnung wurde keine Leitweg-ID gelesen; als Käuferreferenz (BT-10) steht die Kundennummer in der XRechnung. Ein öffentlicher Auftraggeber erwartet dort seine Leitweg-ID.";

    // Ohne gelesene Leitweg-ID traegt die XRechnung die Kundennummer als Kaeuferreferenz (BT-10).
    public static bool UsesCustomerNoAsBuyerReference(InvoiceModel m, bool xrechnung) =>
        xrechnung && string.IsNullOrWhiteSpace(m.LeitwegId) && !string.IsNullOrWhiteSpace(m.BuyerCustomerNo);

    // Erkennt dasselbe an einem fertigen Deskriptor: die Kaeuferreferenz ist die Kundennummer des Kaeufers.
    public static bool UsesCustomerNoAsBuyerReference(InvoiceDescriptor d, bool xrechnung) =>
        xrechnung && !string.IsNullOrWhiteSpace(d.ReferenceOrderNo)
        && string.Equals(d.ReferenceOrderNo, d.Buyer?.ID?.ID, StringComparison.Ordinal);

    // Haengt je Skontostufe eine maschinenlesbare Skonto-Zeile an den Zahlungsbedingungstext an;
    // ohne Skonto bleibt der Text unveraendert.
    public static string PaymentTermsWithCashDiscounts(
        string terms,
        IReadOnlyCollection<CashDiscount> discounts)
    {
        // Without discounts the text is returned as given, untrimmed.
        if (discounts.Count == 0) return terms;

        // Trimming keeps a trailing blank or line break of the text from producing an empty line
        // before the first Skonto line.
        var b = new StringBuilder(terms.Trim());
        foreach (var d in discounts)
        {
            // Invariant culture keeps a point as the decimal separator whatever the machine
            // culture is. For example, 14 days at 2 % gives "#SKONTO#TAGE=14#PROZENT=2.00#".
            b.Append('\n').Append("#SKONTO#TAGE=")
              .Append(d.Days.ToString(CultureInfo.InvariantCulture))
              .Append("#PROZENT=")
              .Append(d.Percent.ToString("F2", CultureInfo.InvariantCulture))
              .Append('#');
        }
        // Every Skonto line, including the last, ends with a line break.
        return b.Append('\n').ToString();
    }

    public static InvoiceDescriptor Build(
        InvoiceModel m, SellerConfig s, bool xrechnung,
        byte[]? pdfAttachment, string? pdfFileName)
    {
        // A missing invoice date becomes today. That value also feeds the delivery date and the
        // default due date.
        var invDate = m.InvoiceDate ?? DateTime.Today;
        var d = InvoiceDescriptor.CreateInvoice(m.InvoiceNo, invDate, CurrencyCodes.EUR, string.Empty);
        d.Type = m.Type;

        // Rechnungstitel als Dokumentname (CII ExchangedDocument/Name).
        if (!string.IsNullOrWhiteSpace(m.TitleText)) d.Name = m.TitleText;

        // XRechnung: Kennung des Geschaeftsprozesses setzen.
        if (xrechnung) d.BusinessProcess = XRechnungBusinessProcess;

        // Die Leitweg-ID hat Vorrang; ohne sie belegt die XRechnung die Kaeuferreferenz mit der Kundennummer.
        if (!string.IsNullOrWhiteSpace(m.LeitwegId))
            d.ReferenceOrderNo = m.LeitwegId;
        else if (UsesCustomerNoAsBuyerReference(m, xrechnung))
            d.ReferenceOrderNo = m.BuyerCustomerNo;

        // An unparseable seller country falls back to DE.
        var country = Enum.TryParse<CountryCodes>(s.Country, out var sc) ? sc : CountryCodes.DE;
        d.SetSeller(s.Name, s.Postcode, s.City, s.Street, country);
        d.AddSellerTaxRegistration(s.VatId, TaxRegistrationSchemeID.VA);
        d.SetSellerContact(s.ContactName, string.Empty, s.ContactEmail, s.ContactPhone, string.Empty);
        d.SetSellerElectronicAddress(s.ElectronicAddress, ElectronicAddressSchemeIdentifiers.EM);

        // An unparseable buyer country also falls back to DE. The same value is used for the
        // ship-to country.
        var buyerCountry = Enum.TryParse<CountryCodes>(m.BuyerCountryCode, out var bc) ? bc : CountryCodes.DE;
        d.SetBuyer(m.BuyerName, m.BuyerPostcode, m.BuyerCity, m.BuyerStreet, buyerCountry,
            string.IsNullOrWhiteSpace(m.BuyerCustomerNo) ? null : m.BuyerCustomerNo);
        if (!string.IsNullOrWhiteSpace(m.BuyerStreet2))
            d.Buyer.Street2 = m.BuyerStreet2;
        if (!string.IsNullOrWhiteSpace(m.BuyerContactName))
            d.SetBuyerContact(m.BuyerContactName, string.Empty, string.Empty, string.Empty, string.Empty);
        if (!string.IsNullOrWhiteSpace(m.BuyerVatId))
            d.AddBuyerTaxRegistration(m.BuyerVatId, TaxRegistrationSchemeID.VA);
        if (!string.IsNullOrWhiteSpace(m.BuyerEmail))
            d.SetBuyerElectronicAddress(m.BuyerEmail, ElectronicAddressSchemeIdentifiers.EM);

        if (!string.IsNullOrWhiteSpace(m.OrderNo))
            d.SetBuyerOrderReferenceDocument(m.OrderNo, null);

        if (!string.IsNullOrWhiteSpace(m.ContractText))
            d.SetContractReferencedDocument(m.ContractText);

        // Projektreferenz (BT-11); ohne Objekttext dient der Projekttext auch als Name.
        if (!string.IsNullOrWhiteSpace(m.ProjectText))
            d.SetSpecifiedProcuringProject(m.ProjectText, m.PropertyText ?? m.ProjectText);

        // Rechnungsperiode (BG-14), sobald Beginn oder Ende bekannt ist.
        if (m.PeriodStart is not null || m.PeriodEnd is not null)
            d.SetBillingPeriod(m.PeriodStart, m.PeriodEnd);

        // Leistungsdatum (BT-72) immer setzen: Leistungsdatum, sonst Periodenende, sonst Rechnungsdatum.
        d.ActualDeliveryDate = m.DeliveryDate ?? m.PeriodEnd ?? invDate;

        // If the category text does not parse, the zero-rate category falls back to E.
        var taxCat = Enum.TryParse<TaxCategoryCodes>(m.TaxCategory, out var tc) ? tc : TaxCategoryCodes.E;
        // Innergemeinschaftliche Lieferung mit Steuersatz 0: Lieferland angeben.
        if (taxCat == TaxCategoryCodes.K && m.VatByRate.ContainsKey(0m))
            d.ShipTo = new Party { Country = buyerCountry };

        foreach (var line in m.Lines)
        {
            var rate = m.RateOf(line);

            // Steuersatz und Steuerkategorie je Position.
            var pos = d.AddTradeLineItem(line.Pos, line.Name, line.UnitPrice, line.Unit, line.Description,
                line.PriceBasisQuantity, null, line.Quantity, line.LineTotal,
                TaxTypes.VAT, TaxCategoryForRate(rate), rate);

            // Positionsrabatt; Basisbetrag und Prozentsatz nur, wenn sich der Rabatt daraus exakt ergibt.
            if (line.LineAllowance is { } allowance && allowance != 0)
            {
                // The basis and percent are only emitted when they reproduce the allowance after
                // rounding, so the XML never carries a base and percent that compute to a
                // different amount. For example, list amount 200 at 7.5 % gives 15.00: if the
                // allowance is 15, all three are written; if it is 14.99, only the amount is
                // written.
                var derivable = line.LineAllowancePercent is { } pct
                    && InvoiceModel.Round2(line.ListAmount * pct / 100m) == allowance;
                pos.AddSpecifiedTradeAllowance(CurrencyCodes.EUR,
                    derivable ? line.ListAmount : null,
                    allowance,
                    derivable ? line.LineAllowancePercent : null,
                    "Positionsrabatt", AllowanceReasonCodes.Discount);
            }
        }

        // Steuersatz fuer Zu- und Abschlaege: der einzige Satz der Rechnung, sonst der Hauptsteuersatz.
        var t = m.VatByRate.Count == 1 ? m.VatByRate.Keys.First() : m.TaxRate;

        // Zu- und Abschlaege auf Belegebene (BG-20/BG-21); Basis ist die Positionssumme, wenn ein Prozentsatz vorliegt.
        foreach (var ac in m.AllowanceCharges)
        {
            // A base amount is only passed along with a percentage; fixed amounts carry no base.
            decimal? basis = ac.Percent is null ? null : m.LineSum;
            if (ac.IsCharge)
                d.AddTradeCharge(basis, CurrencyCodes.EUR, ac.Amount, ac.Percent, ac.Reason,
                    TaxTypes.VAT, TaxCategoryForRate(t), t);
            else
                d.AddTradeAllowance(basis, CurrencyCodes.EUR, ac.Amount, ac.Percent, ac.Reason,
                    TaxTypes.VAT, TaxCategoryForRate(t), t);
        }

        // Je Steuersatz eine Steueraufschluesselung; Satz 0 mit der Beleg-Steuerkategorie und,
        // ausser bei Nullsatz, mit Befreiungsgrund.
        foreach (var (rate, (sum, vat)) in m.VatByRate)
        {
            // A zero rate keeps the document's tax category. Category Z gets no exemption code or
            // text; every other zero-rate category gets both. Non-zero rates are always standard
            // rate S.
            if (rate == 0)
                d.AddApplicableTradeTax(sum, rate, vat, TaxTypes.VAT, taxCat, null,
                    taxCat == TaxCategoryCodes.Z ? null : ParseExemptionReasonCode(m.TaxExemptionReasonCode),
                    taxCat == TaxCategoryCodes.Z ? null : m.TaxExemptionReason, null);
            else
                d.AddApplicableTradeTax(sum, rate, vat, TaxTypes.VAT, TaxCategoryCodes.S,
                    null, null, null, null);
        }

        // Zero charge, allowance and prepaid totals are passed as null, so those amounts are
        // omitted instead of written as 0.
        d.SetTotals(m.LineSum,
            m.ChargeTotal == 0 ? null : m.ChargeTotal,
            m.AllowanceTotal == 0 ? null : m.AllowanceTotal,
            m.Net, m.Vat, m.Gross,
            m.Prepaid == 0 ? null : m.Prepaid,
            m.Due, null);

        // Vorausgegangene Rechnungen referenzieren.
        foreach (var pp in m.PreviousPayments)
            d.AddInvoiceReferencedDocument(pp.InvoiceNo, pp.Date, null);

        // Zahlungsbedingungen; ohne gelesenen Text ein Standardtext mit dem Zahlungsziel des Verkaeufers.
        var paymentTermsText = m.PaymentTermsText
            ?? $"Zahlbar innerhalb von {s.DefaultPaymentDays} Tagen ohne Abzug.";
        // Without a read due date, the due date is the invoice date plus the seller's default
        // payment days. This is the same day count the default terms text names.
        var due = m.DueDate ?? invDate.AddDays(s.DefaultPaymentDays);
        d.AddTradePaymentTerms(
            PaymentTermsWithCashDiscounts(paymentTermsText, m.CashDiscounts),
            due);

        d.SetPaymentMeans(PaymentMeansTypeCodes.SEPACreditTransfer,
            ZugferdTexts.BT81, null, null);
        d.AddCreditorFinancialAccount(s.Iban, s.Bic, null, null, s.BankName, s.AccountHolder);

        foreach (var note in m.Notes)
            d.AddNote(note);

        // The PDF is only referenced when bytes are supplied. The file name may still be null.
        if (pdfAttachment is not null)
            d.AddAdditionalReferencedDocument(
                    m.InvoiceNo,
                    AdditionalReferencedDocumentTypeCode.ReferenceDocument,
                    null,
                    ZugferdTexts.PdfViewOnly,
                    null,
                    pdfAttachment,
                    pdfFileName);
        // The local function below captures taxCat, so it can be called in the loops above.
        return d;

        // Bei Steuersatz 0 gilt die Steuerkategorie des Belegs, sonst der Normalsatz.
        TaxCategoryCodes TaxCategoryForRate(decimal rate) =>
            rate == 0 ? taxCat : TaxCategoryCodes.S;
    }

    public static byte[] ToXml(InvoiceDescriptor d, Profile profile)
    {
        using var xml = new MemoryStream();
        // The version is fixed at 2.3; only the profile is chosen by the caller.
        d.Save(xml, ZUGFeRDVersion.Version23, profile);
        return xml.ToArray();
    }

    private static TaxExemptionReasonCodes? ParseExemptionReasonCode(string? code)
    {
        if (code == null) return null;
        // Hyphens become underscores because C# enum member names cannot contain hyphens. An
        // unknown code yields null, so no reason code is written.
        return Enum.TryParse<TaxExemptionReasonCodes>(code.Replace('-', '_'), out var parsed) ? parsed : null;
    }
}
