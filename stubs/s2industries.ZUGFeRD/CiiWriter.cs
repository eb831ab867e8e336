// Stand-in for the CII writers of the ZUGFeRD-csharp library (s2industries.ZUGFeRD): writes an
// InvoiceDescriptor as UN/CEFACT Cross Industry Invoice (D16B, ZUGFeRD 2.x / Factur-X / XRechnung) or,
// for Version1, as ZUGFeRD 1.0 CrossIndustryDocument. Elements follow the schema order; elements that a
// profile does not contain are left out.
using System.Globalization;
using System.Text;
using System.Xml;

namespace s2industries.ZUGFeRD;

internal sealed class CiiWriter
{
    internal const string RsmNs = "urn:un:unece:uncefact:data:standard:CrossIndustryInvoice:100";
    internal const string RamNs = "urn:un:unece:uncefact:data:standard:ReusableAggregateBusinessInformationEntity:100";
    internal const string UdtNs = "urn:un:unece:uncefact:data:standard:UnqualifiedDataType:100";
    internal const string QdtNs = "urn:un:unece:uncefact:data:standard:QualifiedDataType:100";
    internal const string Rsm1Ns = "urn:ferd:CrossIndustryDocument:invoice:1p0";
    internal const string Ram1Ns = "urn:un:unece:uncefact:data:standard:ReusableAggregateBusinessInformationEntity:12";
    internal const string Udt1Ns = "urn:un:unece:uncefact:data:standard:UnqualifiedDataType:15";

    private readonly XmlWriter w;
    private readonly InvoiceDescriptor d;
    private readonly Profile profile;
    private readonly bool v1;
    private readonly string ram, rsm, udt;

    private CiiWriter(XmlWriter w, InvoiceDescriptor d, ZUGFeRDVersion version, Profile profile)
    {
        this.w = w; this.d = d; this.profile = profile;
        v1 = version == ZUGFeRDVersion.Version1;
        ram = v1 ? Ram1Ns : RamNs; rsm = v1 ? Rsm1Ns : RsmNs; udt = v1 ? Udt1Ns : UdtNs;
    }

    /// <summary>Guideline ID (GuidelineSpecifiedDocumentContextParameter) of a profile and version.</summary>
    internal static string GuidelineId(ZUGFeRDVersion version, Profile profile) => version switch
    {
        ZUGFeRDVersion.Version1 => profile switch
        {
            Profile.EN16931 => "urn:ferd:CrossIndustryDocument:invoice:1p0:comfort",
            Profile.Extended => "urn:ferd:CrossIndustryDocument:invoice:1p0:extended",
            _ => "urn:ferd:CrossIndustryDocument:invoice:1p0:basic",
        },
        ZUGFeRDVersion.Version20 => profile switch
        {
            Profile.Minimum => "urn:zugferd.de:2p0:minimum",
            Profile.BasicWL => "urn:zugferd.de:2p0:basicwl",
            Profile.Basic => "urn:cen.eu:en16931:2017:compliant:factur-x.eu:1p0:basic",
            Profile.Extended => "urn:cen.eu:en16931:2017:conformant:factur-x.eu:1p0:extended",
            Profile.XRechnung1 or Profile.XRechnung => "urn:cen.eu:en16931:2017:compliant:xoev-de:kosit:standard:xrechnung_1.2",
            _ => "urn:cen.eu:en16931:2017",
        },
        _ => profile switch
        {
            Profile.Minimum => "urn:factur-x.eu:1p0:minimum",
            Profile.BasicWL => "urn:factur-x.eu:1p0:basicwl",
            Profile.Basic => "urn:cen.eu:en16931:2017#compliant#urn:factur-x.eu:1p0:basic",
            Profile.Extended => "urn:cen.eu:en16931:2017#conformant#urn:factur-x.eu:1p0:extended",
            Profile.XRechnung1 => "urn:cen.eu:en16931:2017#compliant#urn:xoev-de:kosit:standard:xrechnung_2.3",
            Profile.XRechnung => "urn:cen.eu:en16931:2017#compliant#urn:xeinkauf.de:kosit:xrechnung_3.0",
            _ => "urn:cen.eu:en16931:2017",
        },
    };

    public static void Write(InvoiceDescriptor d, Stream stream, ZUGFeRDVersion version, Profile profile)
    {
        var settings = new XmlWriterSettings { Encoding = new UTF8Encoding(false), Indent = true };
        using (var w = XmlWriter.Create(stream, settings))
            new CiiWriter(w, d, version, profile).WriteDocument(version);
        stream.Flush();
    }

    // Profile levels: Minimum < BasicWL < Basic < EN16931 (Comfort, XRechnung) < Extended.
    private int Level => profile switch
    {
        Profile.Minimum => 0, Profile.BasicWL => 1, Profile.Basic => 2, Profile.Extended => 4, _ => 3,
    };
    private bool Lines => Level >= 2;
    private bool Comfort => Level >= 3;
    private bool Ext => Level >= 4;

    private void WriteDocument(ZUGFeRDVersion version)
    {
        w.WriteStartDocument();
        w.WriteStartElement("rsm", v1 ? "CrossIndustryDocument" : "CrossIndustryInvoice", rsm);
        if (!v1) w.WriteAttributeString("xmlns", "qdt", null, QdtNs);
        w.WriteAttributeString("xmlns", "ram", null, ram);
        w.WriteAttributeString("xmlns", "udt", null, udt);

        w.WriteStartElement("rsm", v1 ? "SpecifiedExchangedDocumentContext" : "ExchangedDocumentContext", rsm);
        if (!string.IsNullOrWhiteSpace(d.BusinessProcess) && !v1)
        {
            Start("BusinessProcessSpecifiedDocumentContextParameter"); Text("ID", d.BusinessProcess); End();
        }
        Start("GuidelineSpecifiedDocumentContextParameter"); Text("ID", GuidelineId(version, profile)); End();
        w.WriteEndElement();

        w.WriteStartElement("rsm", v1 ? "HeaderExchangedDocument" : "ExchangedDocument", rsm);
        Text("ID", d.InvoiceNo);
        if (Ext || v1) Text("Name", d.Name);
        Text("TypeCode", Codes.Code(d.Type));
        Date("IssueDateTime", d.InvoiceDate);
        if (Level >= 1)
            foreach (var note in d.Notes.Where(n => !string.IsNullOrEmpty(n.Content)))
            {
                Start("IncludedNote"); Text("Content", note.Content); End();
            }
        w.WriteEndElement();

        w.WriteStartElement("rsm", v1 ? "SpecifiedSupplyChainTradeTransaction" : "SupplyChainTradeTransaction", rsm);
        if (v1) { WriteAgreement(); WriteDelivery(); WriteSettlement(); }
        if (Lines)
            foreach (var item in d.TradeLineItems) WriteLine(item);
        if (!v1) { WriteAgreement(); WriteDelivery(); WriteSettlement(); }
        w.WriteEndElement();

        w.WriteEndElement();
        w.WriteEndDocument();
    }

    private void WriteLine(TradeLineItem item)
    {
        Start("IncludedSupplyChainTradeLineItem");
        Start("AssociatedDocumentLineDocument");
        Text("LineID", item.AssociatedDocument?.LineID);
        if (Ext) Text("ParentLineID", item.AssociatedDocument?.ParentLineID);
        if (Ext && item.AssociatedDocument?.LineStatusReasonCode is { } status && status != LineStatusReasonCodes.Unknown)
            Text("LineStatusReasonCode", status.ToString());
        foreach (var note in item.AssociatedDocument?.Notes ?? new List<Note>())
        {
            Start("IncludedNote"); Text("Content", note.Content); End();
        }
        End();

        if (!v1) WriteProduct(item);

        Start(v1 ? "SpecifiedSupplyChainTradeAgreement" : "SpecifiedLineTradeAgreement");
        if (Comfort && item.BuyerOrderReferencedDocument?.ID is { Length: > 0 })
        {
            Start("BuyerOrderReferencedDocument"); Text(v1 ? "ID" : "IssuerAssignedID", item.BuyerOrderReferencedDocument.ID); End();
        }
        if (item.GrossUnitPrice.HasValue)
        {
            Start("GrossPriceProductTradePrice");
            Amount("ChargeAmount", item.GrossUnitPrice, 4);
            if (item.UnitQuantity.HasValue) Quantity("BasisQuantity", item.UnitQuantity, item.UnitCode);
            foreach (var ac in item.TradeAllowanceCharges.Where(a => !a.ChargeIndicator || Ext))
            {
                Start("AppliedTradeAllowanceCharge");
                Indicator(ac.ChargeIndicator);
                Amount("ActualAmount", ac.ActualAmount, 4);
                if (Comfort) Text("Reason", ac.Reason);
                End();
            }
            End();
        }
        Start("NetPriceProductTradePrice");
        Amount("ChargeAmount", item.NetUnitPrice, 4);
        if (item.UnitQuantity.HasValue) Quantity("BasisQuantity", item.UnitQuantity, item.UnitCode);
        End();
        End();

        Start(v1 ? "SpecifiedSupplyChainTradeDelivery" : "SpecifiedLineTradeDelivery");
        Quantity("BilledQuantity", item.BilledQuantity, item.UnitCode);
        if (Ext && item.DeliveryNoteReferencedDocument?.ID is { Length: > 0 })
        {
            Start("DeliveryNoteReferencedDocument");
            Text("IssuerAssignedID", item.DeliveryNoteReferencedDocument.ID);
            FormattedDate(item.DeliveryNoteReferencedDocument.IssueDateTime);
            End();
        }
        End();

        Start(v1 ? "SpecifiedSupplyChainTradeSettlement" : "SpecifiedLineTradeSettlement");
        Start("ApplicableTradeTax");
        Text("TypeCode", (item.TaxType ?? TaxTypes.VAT).ToString());
        if (item.TaxCategoryCode.HasValue) Text("CategoryCode", item.TaxCategoryCode.ToString());
        Amount(v1 ? "ApplicablePercent" : "RateApplicablePercent", item.TaxPercent, 2, currency: false);
        End();
        Period(item.BillingPeriodStart, item.BillingPeriodEnd);
        foreach (var ac in item.SpecifiedTradeAllowanceCharges) AllowanceCharge(ac, false);
        Start(v1 ? "SpecifiedTradeSettlementMonetarySummation" : "SpecifiedTradeSettlementLineMonetarySummation");
        Amount("LineTotalAmount", item.LineTotalAmount ?? item.NetUnitPrice * item.BilledQuantity);
        End();
        if (Comfort)
            foreach (var doc in item.GetAdditionalReferencedDocuments())
            {
                Start("AdditionalReferencedDocument");
                Text("IssuerAssignedID", doc.ID);
                Text("TypeCode", doc.TypeCode.HasValue ? Codes.Code(doc.TypeCode.Value) : "130");
                if (doc.ReferenceTypeCode.HasValue) Text("ReferenceTypeCode", doc.ReferenceTypeCode.ToString());
                End();
            }
        if (Comfort)
            foreach (var account in item.AccountingAccounts)
            {
                Start("ReceivableSpecifiedTradeAccountingAccount"); Text("ID", account.TradeAccountID); End();
            }
        End();

        if (v1) WriteProduct(item);
        End();
    }

    private void WriteProduct(TradeLineItem item)
    {
        Start("SpecifiedTradeProduct");
        if (!string.IsNullOrEmpty(item.GlobalID?.ID))
            Text("GlobalID", item.GlobalID.ID, "schemeID", Codes.Code(item.GlobalID.SchemeID));
        if (Comfort) Text("SellerAssignedID", item.SellerAssignedID);
        Text("Name", item.Name);
        if (Comfort) Text("Description", item.Description);
        if (Comfort)
            foreach (var c in item.ApplicableProductCharacteristics)
            {
                Start("ApplicableProductCharacteristic"); Text("Description", c.Description); Text("Value", c.Value); End();
            }
        End();
    }

    private void WriteAgreement()
    {
        Start(v1 ? "ApplicableSupplyChainTradeAgreement" : "ApplicableHeaderTradeAgreement");
        Text("BuyerReference", d.ReferenceOrderNo);
        WriteParty("SellerTradeParty", d.Seller, d.SellerContact, d.SellerElectronicAddress, d.SellerTaxRegistration);
        WriteParty("BuyerTradeParty", d.Buyer, d.BuyerContact, d.BuyerElectronicAddress, d.BuyerTaxRegistration);
        if (Comfort) RefDoc("SellerOrderReferencedDocument", d.SellerOrderReferencedDocument?.ID, d.SellerOrderReferencedDocument?.IssueDateTime);
        RefDoc("BuyerOrderReferencedDocument", d.OrderNo, d.OrderDate);
        if (Level >= 1) RefDoc("ContractReferencedDocument", d.ContractReferencedDocument?.ID, d.ContractReferencedDocument?.IssueDateTime);
        if (Comfort)
            foreach (var doc in d.AdditionalReferencedDocuments)
            {
                Start("AdditionalReferencedDocument");
                Text(v1 ? "ID" : "IssuerAssignedID", doc.ID);
                Text("TypeCode", doc.TypeCode.HasValue ? Codes.Code(doc.TypeCode.Value) : "916");
                Text("Name", doc.Name);
                if (doc.AttachmentBinaryObject != null)
                {
                    w.WriteStartElement("ram", "AttachmentBinaryObject", ram);
                    w.WriteAttributeString("mimeCode", MimeCode(doc.Filename));
                    w.WriteAttributeString("filename", doc.Filename ?? doc.ID ?? "attachment");
                    w.WriteString(Convert.ToBase64String(doc.AttachmentBinaryObject));
                    w.WriteEndElement();
                }
                if (doc.ReferenceTypeCode.HasValue) Text("ReferenceTypeCode", doc.ReferenceTypeCode.ToString());
                FormattedDate(doc.IssueDateTime);
                End();
            }
        if (Comfort && d.SpecifiedProcuringProject is { } project && !string.IsNullOrEmpty(project.ID))
        {
            Start("SpecifiedProcuringProject");
            Text("ID", project.ID);
            Text("Name", string.IsNullOrEmpty(project.Name) ? project.ID : project.Name);
            End();
        }
        End();
    }

    private static string MimeCode(string? filename) => Path.GetExtension(filename ?? string.Empty).ToLowerInvariant() switch
    {
        ".pdf" => "application/pdf", ".png" => "image/png", ".jpg" or ".jpeg" => "image/jpeg",
        ".csv" => "text/csv", ".xlsx" => "application/vnd.openxmlformats-officedocument.spreadsheetml.sheet",
        ".ods" => "application/vnd.oasis.opendocument.spreadsheet", ".xml" => "text/xml",
        _ => "application/octet-stream",
    };

    private void WriteParty(string element, Party? party, Contact? contact, ElectronicAddress? address,
        List<TaxRegistration> taxRegistrations)
    {
        if (party == null) return;
        Start(element);
        if (Level >= 1) Text("ID", party.ID?.ID);
        if (Level >= 1 && !string.IsNullOrEmpty(party.GlobalID?.ID))
            Text("GlobalID", party.GlobalID.ID, "schemeID", Codes.Code(party.GlobalID.SchemeID));
        Text("Name", party.Name);
        var person = contact?.Name ?? party.ContactName;
        if (Comfort && (contact != null || !string.IsNullOrEmpty(person)))
        {
            Start("DefinedTradeContact");
            Text("PersonName", person);
            Text("DepartmentName", contact?.OrgUnit);
            if (!string.IsNullOrEmpty(contact?.PhoneNo)) { Start("TelephoneUniversalCommunication"); Text("CompleteNumber", contact.PhoneNo); End(); }
            if (Ext && !string.IsNullOrEmpty(contact?.FaxNo)) { Start("FaxUniversalCommunication"); Text("CompleteNumber", contact.FaxNo); End(); }
            if (!string.IsNullOrEmpty(contact?.EmailAddress)) { Start("EmailURIUniversalCommunication"); Text("URIID", contact.EmailAddress); End(); }
            End();
        }
        if (Level >= 1 || element == "SellerTradeParty")
        {
            Start("PostalTradeAddress");
            Text("PostcodeCode", party.Postcode);
            Text("LineOne", party.Street);
            Text("LineTwo", party.Street2);
            Text("CityName", party.City);
            if (party.Country.HasValue) Text("CountryID", party.Country.ToString());
            Text("CountrySubDivisionName", party.CountrySubdivisionName);
            End();
        }
        if (Level >= 1 && !v1 && !string.IsNullOrEmpty(address?.Address))
        {
            Start("URIUniversalCommunication");
            Text("URIID", address.Address, "schemeID", Codes.Code(address.ElectronicAddressSchemeID));
            End();
        }
        foreach (var reg in taxRegistrations.Where(t => !string.IsNullOrEmpty(t.No)))
        {
            Start("SpecifiedTaxRegistration"); Text("ID", reg.No, "schemeID", reg.SchemeID.ToString()); End();
        }
        End();
    }

    private void WriteDelivery()
    {
        Start(v1 ? "ApplicableSupplyChainTradeDelivery" : "ApplicableHeaderTradeDelivery");
        if (Level >= 1 && d.ShipTo != null)
        {
            Start("ShipToTradeParty");
            Text("ID", d.ShipTo.ID?.ID);
            Text("Name", d.ShipTo.Name);
            Start("PostalTradeAddress");
            Text("PostcodeCode", d.ShipTo.Postcode);
            Text("LineOne", d.ShipTo.Street);
            Text("LineTwo", d.ShipTo.Street2);
            Text("CityName", d.ShipTo.City);
            if (d.ShipTo.Country.HasValue) Text("CountryID", d.ShipTo.Country.ToString());
            End();
            End();
        }
        if (Level >= 1 && d.ActualDeliveryDate.HasValue)
        {
            Start("ActualDeliverySupplyChainEvent"); Date("OccurrenceDateTime", d.ActualDeliveryDate); End();
        }
        End();
    }

    private void WriteSettlement()
    {
        Start(v1 ? "ApplicableSupplyChainTradeSettlement" : "ApplicableHeaderTradeSettlement");
        if (Level >= 1) Text("CreditorReferenceID", d.PaymentMeans?.SEPACreditorIdentifier);
        if (Level >= 1) Text("PaymentReference", d.PaymentReference);
        Text("InvoiceCurrencyCode", d.Currency.ToString());
        if (Level >= 1 && d.Payee != null)
        {
            Start("PayeeTradeParty"); Text("ID", d.Payee.ID?.ID); Text("Name", d.Payee.Name); End();
        }
        if (Level >= 1 && d.PaymentMeans?.TypeCode != null)
        {
            Start("SpecifiedTradeSettlementPaymentMeans");
            Text("TypeCode", Codes.Code(d.PaymentMeans.TypeCode.Value));
            if (Comfort) Text("Information", d.PaymentMeans.Information);
            foreach (var account in d.DebitorBankAccounts.Take(1))
            {
                Start("PayerPartyDebtorFinancialAccount"); Text("IBANID", account.IBAN); End();
            }
            foreach (var account in d.CreditorBankAccounts.Take(1))
            {
                Start("PayeePartyCreditorFinancialAccount");
                Text("IBANID", account.IBAN);
                if (Comfort) Text("AccountName", account.Name);
                Text("ProprietaryID", account.ID);
                End();
                if (Comfort && (!string.IsNullOrEmpty(account.BIC) || (v1 && !string.IsNullOrEmpty(account.Bankleitzahl))))
                {
                    Start("PayeeSpecifiedCreditorFinancialInstitution");
                    Text("BICID", account.BIC);
                    if (v1) { Text("GermanBankleitzahlID", account.Bankleitzahl); Text("Name", account.BankName); }
                    End();
                }
            }
            End();
        }
        if (Level >= 1)
            foreach (var tax in d.Taxes)
            {
                Start("ApplicableTradeTax");
                Amount("CalculatedAmount", tax.TaxAmount);
                Text("TypeCode", (tax.TypeCode ?? TaxTypes.VAT).ToString());
                Text("ExemptionReason", tax.ExemptionReason);
                Amount("BasisAmount", tax.BasisAmount);
                if (Ext && tax.LineTotalBasisAmount.HasValue) Amount("LineTotalBasisAmount", tax.LineTotalBasisAmount);
                if (Ext && tax.AllowanceChargeBasisAmount.HasValue) Amount("AllowanceChargeBasisAmount", tax.AllowanceChargeBasisAmount);
                if (tax.CategoryCode.HasValue) Text("CategoryCode", tax.CategoryCode.ToString());
                if (tax.ExemptionReasonCode.HasValue) Text("ExemptionReasonCode", Codes.Code(tax.ExemptionReasonCode.Value));
                Amount(v1 ? "ApplicablePercent" : "RateApplicablePercent", tax.Percent, 2, currency: false);
                End();
            }
        if (Level >= 1) Period(d.BillingPeriodStart, d.BillingPeriodEnd);
        if (Level >= 1)
            foreach (var ac in d.TradeAllowanceCharges) AllowanceCharge(ac, true);
        if (Level >= 1)
            foreach (var term in d.PaymentTermsList)
            {
                Start("SpecifiedTradePaymentTerms");
                Text("Description", term.Description);
                if (term.DueDate.HasValue) Date("DueDateDateTime", term.DueDate);
                Text("DirectDebitMandateID", term.DirectDebitMandateID ?? d.PaymentMeans?.SEPAMandateReference);
                End();
            }
        Start(v1 ? "SpecifiedTradeSettlementMonetarySummation" : "SpecifiedTradeSettlementHeaderMonetarySummation");
        if (Level >= 1) Amount("LineTotalAmount", d.LineTotalAmount);
        if (Level >= 1) Amount("ChargeTotalAmount", d.ChargeTotalAmount);
        if (Level >= 1) Amount("AllowanceTotalAmount", d.AllowanceTotalAmount);
        Amount("TaxBasisTotalAmount", d.TaxBasisAmount);
        Amount("TaxTotalAmount", d.TaxTotalAmount, 2, currency: true, currencyCode: d.Currency);
        if (Comfort) Amount("RoundingAmount", d.RoundingAmount);
        Amount("GrandTotalAmount", d.GrandTotalAmount);
        if (Level >= 1) Amount("TotalPrepaidAmount", d.TotalPrepaidAmount);
        Amount("DuePayableAmount", d.DuePayableAmount);
        End();
        if (Level >= 1)
            foreach (var doc in d.InvoiceReferencedDocuments)
            {
                Start("InvoiceReferencedDocument");
                Text("IssuerAssignedID", doc.ID);
                FormattedDate(doc.IssueDateTime);
                End();
            }
        if (Level >= 1)
            foreach (var account in d.AccountingAccounts)
            {
                Start("ReceivableSpecifiedTradeAccountingAccount"); Text("ID", account.TradeAccountID); End();
            }
        End();
    }

    private void AllowanceCharge(AbstractTradeAllowanceCharge ac, bool header)
    {
        Start("SpecifiedTradeAllowanceCharge");
        Indicator(ac.ChargeIndicator);
        // Percentage and base of line allowances/charges (BT-137/138 ff.) start with EN 16931.
        if (header || Comfort) Amount("CalculationPercent", ac.ChargePercentage, 2, currency: false);
        if (header || Comfort) Amount("BasisAmount", ac.BasisAmount);
        Amount("ActualAmount", ac.ActualAmount);
        string? code = ac switch
        {
            TradeAllowance { ReasonCode: { } r } => Codes.Code(r),
            TradeCharge { ReasonCode: { } r } => r.ToString(),
            _ => null,
        };
        Text("ReasonCode", code);
        Text("Reason", ac.Reason);
        if (header && ac.Tax != null)
        {
            Start("CategoryTradeTax");
            Text("TypeCode", (ac.Tax.TypeCode ?? TaxTypes.VAT).ToString());
            if (ac.Tax.CategoryCode.HasValue) Text("CategoryCode", ac.Tax.CategoryCode.ToString());
            Amount(v1 ? "ApplicablePercent" : "RateApplicablePercent", ac.Tax.Percent, 2, currency: false);
            End();
        }
        End();
    }

    // --- primitives -------------------------------------------------------------------------------

    private void Start(string name) => w.WriteStartElement("ram", name, ram);
    private void End() => w.WriteEndElement();

    private void Text(string name, string? value, string? attr = null, string? attrValue = null)
    {
        if (string.IsNullOrEmpty(value)) return;
        Start(name);
        if (attr != null && !string.IsNullOrEmpty(attrValue)) w.WriteAttributeString(attr, attrValue);
        w.WriteString(value);
        End();
    }

    private void Indicator(bool charge)
    {
        Start("ChargeIndicator");
        w.WriteElementString("udt", "Indicator", udt, charge ? "true" : "false");
        End();
    }

    private void Date(string name, DateTime? date)
    {
        if (!date.HasValue) return;
        Start(name);
        w.WriteStartElement("udt", "DateTimeString", udt);
        w.WriteAttributeString("format", "102");
        w.WriteString(date.Value.ToString("yyyyMMdd", CultureInfo.InvariantCulture));
        w.WriteEndElement();
        End();
    }

    private void FormattedDate(DateTime? date)
    {
        if (!date.HasValue) return;
        if (v1) { Date("IssueDateTime", date); return; }
        Start("FormattedIssueDateTime");
        w.WriteStartElement("qdt", "DateTimeString", QdtNs);
        w.WriteAttributeString("format", "102");
        w.WriteString(date.Value.ToString("yyyyMMdd", CultureInfo.InvariantCulture));
        w.WriteEndElement();
        End();
    }

    private void RefDoc(string name, string? id, DateTime? date)
    {
        if (string.IsNullOrEmpty(id)) return;
        Start(name);
        Text(v1 ? "ID" : "IssuerAssignedID", id);
        if (Level >= 3) FormattedDate(date);
        End();
    }

    private void Period(DateTime? start, DateTime? end)
    {
        if (!start.HasValue && !end.HasValue) return;
        Start("BillingSpecifiedPeriod");
        Date("StartDateTime", start);
        Date("EndDateTime", end);
        End();
    }

    private void Amount(string name, decimal? value, int decimals = 2, bool currency = false,
        CurrencyCodes? currencyCode = null)
    {
        if (!value.HasValue) return;
        Start(name);
        if (currency && currencyCode.HasValue) w.WriteAttributeString("currencyID", currencyCode.ToString());
        w.WriteString(Format(value.Value, decimals));
        End();
    }

    private void Quantity(string name, decimal? value, QuantityCodes? unit)
    {
        if (!value.HasValue) return;
        Start(name);
        if (unit.HasValue) w.WriteAttributeString("unitCode", unit.ToString());
        w.WriteString(Format(value.Value, 4));
        End();
    }

    /// <summary>Invariant number with at least two and at most <paramref name="decimals"/> decimals.</summary>
    internal static string Format(decimal value, int decimals)
    {
        var rounded = Math.Round(value, decimals, MidpointRounding.AwayFromZero);
        var text = rounded.ToString("0.00" + new string('#', Math.Max(0, decimals - 2)), CultureInfo.InvariantCulture);
        return text;
    }
}
