// Stand-in for the readers of the ZUGFeRD-csharp library (s2industries.ZUGFeRD): reads UN/CEFACT CII
// (ZUGFeRD 1.0 CrossIndustryDocument, ZUGFeRD 2.x / Factur-X / XRechnung CrossIndustryInvoice) and
// OASIS UBL 2.1 invoices and credit notes (XRechnung UBL) into an InvoiceDescriptor. Elements are matched
// by local name, so the namespace versions of the standards do not matter.
using System.Globalization;
using System.Xml;
using System.Xml.Linq;

namespace s2industries.ZUGFeRD;

internal static class InvoiceReader
{
    public static InvoiceDescriptor Load(Stream stream)
    {
        var root = Parse(stream).Root ?? throw new InvalidDataException("The document is empty.");
        return root.Name.LocalName switch
        {
            "CrossIndustryInvoice" or "CrossIndustryDocument" => LoadCii(root),
            "Invoice" or "CreditNote" => LoadUbl(root),
            _ => throw new InvalidDataException($"'{root.Name.LocalName}' is no ZUGFeRD, Factur-X, XRechnung or UBL invoice."),
        };
    }

    public static ZUGFeRDVersion? GetVersion(Stream stream)
    {
        var root = Parse(stream).Root;
        if (root == null) return null;
        if (root.Name.LocalName == "CrossIndustryDocument") return ZUGFeRDVersion.Version1;
        if (root.Name.LocalName != "CrossIndustryInvoice") return null;
        var guideline = (T(Ch(root, "ExchangedDocumentContext"), "GuidelineSpecifiedDocumentContextParameter", "ID") ?? string.Empty).ToLowerInvariant();
        if (guideline.Contains("urn:zugferd.de:2p0") || guideline.Contains(":compliant:") || guideline.Contains(":conformant:")
            || guideline.Contains("xoev-de:kosit:standard:xrechnung_1"))
            return ZUGFeRDVersion.Version20;
        return ZUGFeRDVersion.Version23;
    }

    private static XDocument Parse(Stream stream)
    {
        var settings = new XmlReaderSettings { DtdProcessing = DtdProcessing.Prohibit, XmlResolver = null };
        using var reader = XmlReader.Create(stream, settings);
        return XDocument.Load(reader);
    }

    internal static Profile ProfileFromGuideline(string? guideline)
    {
        var g = (guideline ?? string.Empty).ToLowerInvariant();
        if (g.Contains("xrechnung")) return Profile.XRechnung;
        if (g.Contains("extended")) return Profile.Extended;
        if (g.Contains("basicwl")) return Profile.BasicWL;
        if (g.Contains("basic")) return Profile.Basic;
        if (g.Contains("minimum")) return Profile.Minimum;
        if (g.Contains("comfort") || g.Contains("en16931")) return Profile.EN16931;
        return Profile.Unknown;
    }

    // --- CII ---------------------------------------------------------------------------------------

    private static InvoiceDescriptor LoadCii(XElement root)
    {
        var d = new InvoiceDescriptor { PaymentMeans = new PaymentMeans() };
        var ctx = Ch(root, "ExchangedDocumentContext", "SpecifiedExchangedDocumentContext");
        d.Profile = ProfileFromGuideline(T(ctx, "GuidelineSpecifiedDocumentContextParameter", "ID"));
        d.BusinessProcess = T(ctx, "BusinessProcessSpecifiedDocumentContextParameter", "ID");

        var doc = Ch(root, "ExchangedDocument", "HeaderExchangedDocument");
        d.InvoiceNo = T(doc, "ID");
        d.Name = T(doc, "Name");
        d.Type = Codes.Parse<InvoiceType>(T(doc, "TypeCode")) ?? InvoiceType.Invoice;
        d.InvoiceDate = CiiDate(Ch(doc, "IssueDateTime"));
        foreach (var note in All(doc, "IncludedNote"))
            d.Notes.Add(new Note(T(note, "Content")));

        var tx = Ch(root, "SupplyChainTradeTransaction", "SpecifiedSupplyChainTradeTransaction");
        var agreement = Ch(tx, "ApplicableHeaderTradeAgreement", "ApplicableSupplyChainTradeAgreement");
        var delivery = Ch(tx, "ApplicableHeaderTradeDelivery", "ApplicableSupplyChainTradeDelivery");
        var settlement = Ch(tx, "ApplicableHeaderTradeSettlement", "ApplicableSupplyChainTradeSettlement");

        d.ReferenceOrderNo = T(agreement, "BuyerReference");
        var seller = Ch(agreement, "SellerTradeParty");
        if (seller != null)
        {
            d.Seller = CiiParty(seller);
            d.SellerContact = CiiContact(Ch(seller, "DefinedTradeContact"));
            d.SellerElectronicAddress = CiiAddress(Ch(seller, "URIUniversalCommunication"));
            d.SellerTaxRegistration.AddRange(CiiTaxRegistrations(seller));
        }
        var buyer = Ch(agreement, "BuyerTradeParty");
        if (buyer != null)
        {
            d.Buyer = CiiParty(buyer);
            d.BuyerContact = CiiContact(Ch(buyer, "DefinedTradeContact"));
            d.BuyerElectronicAddress = CiiAddress(Ch(buyer, "URIUniversalCommunication"));
            d.BuyerTaxRegistration.AddRange(CiiTaxRegistrations(buyer));
        }
        d.SellerOrderReferencedDocument = CiiRef(Ch(agreement, "SellerOrderReferencedDocument"));
        var order = CiiRef(Ch(agreement, "BuyerOrderReferencedDocument"));
        d.OrderNo = order?.ID;
        d.OrderDate = order?.IssueDateTime;
        d.ContractReferencedDocument = CiiRef(Ch(agreement, "ContractReferencedDocument"));
        foreach (var e in All(agreement, "AdditionalReferencedDocument"))
            d.AdditionalReferencedDocuments.Add(CiiAdditional(e));
        var project = Ch(agreement, "SpecifiedProcuringProject");
        if (project != null)
            d.SpecifiedProcuringProject = new SpecifiedProcuringProject { ID = T(project, "ID"), Name = T(project, "Name") };

        var shipTo = Ch(delivery, "ShipToTradeParty");
        if (shipTo != null) d.ShipTo = CiiParty(shipTo);
        d.ActualDeliveryDate = CiiDate(Ch(Ch(delivery, "ActualDeliverySupplyChainEvent"), "OccurrenceDateTime"));

        d.PaymentMeans.SEPACreditorIdentifier = T(settlement, "CreditorReferenceID");
        d.PaymentReference = T(settlement, "PaymentReference");
        d.Currency = Codes.Parse<CurrencyCodes>(T(settlement, "InvoiceCurrencyCode")) ?? CurrencyCodes.EUR;
        var payee = Ch(settlement, "PayeeTradeParty");
        if (payee != null) d.Payee = CiiParty(payee);
        foreach (var means in All(settlement, "SpecifiedTradeSettlementPaymentMeans"))
        {
            d.PaymentMeans.TypeCode ??= Codes.Parse<PaymentMeansTypeCodes>(T(means, "TypeCode"));
            d.PaymentMeans.Information ??= T(means, "Information");
            foreach (var debtor in All(means, "PayerPartyDebtorFinancialAccount"))
                d.DebitorBankAccounts.Add(new BankAccount { IBAN = T(debtor, "IBANID"), ID = T(debtor, "ProprietaryID") });
            var institution = Ch(means, "PayeeSpecifiedCreditorFinancialInstitution");
            foreach (var creditor in All(means, "PayeePartyCreditorFinancialAccount"))
                d.CreditorBankAccounts.Add(new BankAccount
                {
                    IBAN = T(creditor, "IBANID"), Name = T(creditor, "AccountName"), ID = T(creditor, "ProprietaryID"),
                    BIC = T(institution, "BICID"), Bankleitzahl = T(institution, "GermanBankleitzahlID"),
                    BankName = T(institution, "Name")
                });
        }
        foreach (var tax in All(settlement, "ApplicableTradeTax"))
            d.Taxes.Add(new Tax
            {
                TaxAmount = Dec(T(tax, "CalculatedAmount")) ?? 0,
                TypeCode = Codes.Parse<TaxTypes>(T(tax, "TypeCode")),
                ExemptionReason = T(tax, "ExemptionReason"),
                BasisAmount = Dec(T(tax, "BasisAmount")) ?? 0,
                LineTotalBasisAmount = Dec(T(tax, "LineTotalBasisAmount")),
                AllowanceChargeBasisAmount = Dec(T(tax, "AllowanceChargeBasisAmount")),
                CategoryCode = Codes.Parse<TaxCategoryCodes>(T(tax, "CategoryCode")),
                ExemptionReasonCode = Codes.Parse<TaxExemptionReasonCodes>(T(tax, "ExemptionReasonCode")),
                Percent = Dec(T(tax, "RateApplicablePercent") ?? T(tax, "ApplicablePercent")) ?? 0,
            });
        var period = Ch(settlement, "BillingSpecifiedPeriod");
        d.BillingPeriodStart = CiiDate(Ch(period, "StartDateTime"));
        d.BillingPeriodEnd = CiiDate(Ch(period, "EndDateTime"));
        foreach (var ac in All(settlement, "SpecifiedTradeAllowanceCharge"))
            d.TradeAllowanceCharges.Add(CiiAllowanceCharge(ac));
        foreach (var term in All(settlement, "SpecifiedTradePaymentTerms"))
        {
            var terms = new PaymentTerms
            {
                Description = T(term, "Description"),
                DueDate = CiiDate(Ch(term, "DueDateDateTime")),
                DirectDebitMandateID = T(term, "DirectDebitMandateID"),
            };
            d.PaymentMeans.SEPAMandateReference ??= terms.DirectDebitMandateID;
            d.PaymentTermsList.Add(terms);
        }
        var sum = Ch(settlement, "SpecifiedTradeSettlementHeaderMonetarySummation", "SpecifiedTradeSettlementMonetarySummation");
        d.LineTotalAmount = Dec(T(sum, "LineTotalAmount"));
        d.ChargeTotalAmount = Dec(T(sum, "ChargeTotalAmount"));
        d.AllowanceTotalAmount = Dec(T(sum, "AllowanceTotalAmount"));
        d.TaxBasisAmount = Dec(T(sum, "TaxBasisTotalAmount"));
        var taxTotals = All(sum, "TaxTotalAmount").ToList();
        var taxTotal = taxTotals.FirstOrDefault(e => (string?)e.Attribute("currencyID") == d.Currency.ToString()) ?? taxTotals.FirstOrDefault();
        d.TaxTotalAmount = Dec(taxTotal?.Value);
        d.RoundingAmount = Dec(T(sum, "RoundingAmount"));
        d.GrandTotalAmount = Dec(T(sum, "GrandTotalAmount"));
        d.TotalPrepaidAmount = Dec(T(sum, "TotalPrepaidAmount"));
        d.DuePayableAmount = Dec(T(sum, "DuePayableAmount"));
        foreach (var e in All(settlement, "InvoiceReferencedDocument"))
        {
            var r = CiiRef(e)!;
            d.InvoiceReferencedDocuments.Add(new InvoiceReferencedDocument { ID = r.ID, IssueDateTime = r.IssueDateTime });
        }
        foreach (var e in All(settlement, "ReceivableSpecifiedTradeAccountingAccount"))
            d.AccountingAccounts.Add(new ReceivableSpecifiedTradeAccountingAccount { TradeAccountID = T(e, "ID") });

        foreach (var li in All(tx, "IncludedSupplyChainTradeLineItem"))
            d.TradeLineItems.Add(CiiLine(li));
        return d;
    }

    private static TradeLineItem CiiLine(XElement li)
    {
        var item = new TradeLineItem();
        var assoc = Ch(li, "AssociatedDocumentLineDocument");
        item.AssociatedDocument = new AssociatedDocument
        {
            LineID = T(assoc, "LineID"),
            ParentLineID = T(assoc, "ParentLineID"),
            LineStatusReasonCode = Codes.Parse<LineStatusReasonCodes>(T(assoc, "LineStatusReasonCode")),
        };
        foreach (var note in All(assoc, "IncludedNote"))
            item.AssociatedDocument.Notes.Add(new Note(T(note, "Content")));

        var product = Ch(li, "SpecifiedTradeProduct");
        var globalId = Ch(product, "GlobalID");
        if (globalId != null)
            item.GlobalID = new GlobalID(Codes.Parse<GlobalIDSchemeIdentifiers>((string?)globalId.Attribute("schemeID")) ?? GlobalIDSchemeIdentifiers.Unknown, globalId.Value.Trim());
        item.SellerAssignedID = T(product, "SellerAssignedID");
        item.Name = T(product, "Name");
        item.Description = T(product, "Description");
        foreach (var c in All(product, "ApplicableProductCharacteristic"))
            item.ApplicableProductCharacteristics.Add(new ApplicableProductCharacteristic { Description = T(c, "Description"), Value = T(c, "Value") });

        var agreement = Ch(li, "SpecifiedLineTradeAgreement", "SpecifiedSupplyChainTradeAgreement");
        var gross = Ch(agreement, "GrossPriceProductTradePrice");
        item.GrossUnitPrice = Dec(T(gross, "ChargeAmount"));
        foreach (var ac in All(gross, "AppliedTradeAllowanceCharge"))
            item.TradeAllowanceCharges.Add(CiiAllowanceCharge(ac));
        var net = Ch(agreement, "NetPriceProductTradePrice");
        item.NetUnitPrice = Dec(T(net, "ChargeAmount")) ?? 0;
        item.UnitQuantity = Dec(T(net, "BasisQuantity")) ?? Dec(T(gross, "BasisQuantity"));
        var order = CiiRef(Ch(agreement, "BuyerOrderReferencedDocument"));
        if (order != null) item.BuyerOrderReferencedDocument = order;

        var delivery = Ch(li, "SpecifiedLineTradeDelivery", "SpecifiedSupplyChainTradeDelivery");
        var billed = Ch(delivery, "BilledQuantity");
        item.BilledQuantity = Dec(billed?.Value) ?? 0;
        item.UnitCode = Codes.Parse<QuantityCodes>((string?)billed?.Attribute("unitCode"));
        item.DeliveryNoteReferencedDocument = CiiRef(Ch(delivery, "DeliveryNoteReferencedDocument"));

        var settlement = Ch(li, "SpecifiedLineTradeSettlement", "SpecifiedSupplyChainTradeSettlement");
        var tax = Ch(settlement, "ApplicableTradeTax");
        item.TaxType = Codes.Parse<TaxTypes>(T(tax, "TypeCode"));
        item.TaxCategoryCode = Codes.Parse<TaxCategoryCodes>(T(tax, "CategoryCode"));
        item.TaxPercent = Dec(T(tax, "RateApplicablePercent") ?? T(tax, "ApplicablePercent")) ?? 0;
        var period = Ch(settlement, "BillingSpecifiedPeriod");
        item.BillingPeriodStart = CiiDate(Ch(period, "StartDateTime"));
        item.BillingPeriodEnd = CiiDate(Ch(period, "EndDateTime"));
        foreach (var ac in All(settlement, "SpecifiedTradeAllowanceCharge"))
            item.SpecifiedTradeAllowanceCharges.Add(CiiAllowanceCharge(ac));
        item.LineTotalAmount = Dec(T(Ch(settlement, "SpecifiedTradeSettlementLineMonetarySummation", "SpecifiedTradeSettlementMonetarySummation"), "LineTotalAmount"));
        foreach (var e in All(agreement, "AdditionalReferencedDocument").Concat(All(settlement, "AdditionalReferencedDocument")))
            item.AdditionalReferencedDocuments.Add(CiiAdditional(e));
        foreach (var e in All(settlement, "ReceivableSpecifiedTradeAccountingAccount"))
            item.AccountingAccounts.Add(new ReceivableSpecifiedTradeAccountingAccount { TradeAccountID = T(e, "ID") });
        return item;
    }

    private static Party CiiParty(XElement e)
    {
        var address = Ch(e, "PostalTradeAddress");
        var globalId = Ch(e, "GlobalID");
        return new Party
        {
            ID = new GlobalID(GlobalIDSchemeIdentifiers.Unknown, T(e, "ID")),
            GlobalID = globalId == null ? null : new GlobalID(Codes.Parse<GlobalIDSchemeIdentifiers>((string?)globalId.Attribute("schemeID")) ?? GlobalIDSchemeIdentifiers.Unknown, globalId.Value.Trim()),
            Name = T(e, "Name"),
            Postcode = T(address, "PostcodeCode"),
            Street = T(address, "LineOne"),
            Street2 = T(address, "LineTwo"),
            City = T(address, "CityName"),
            Country = Codes.Parse<CountryCodes>(T(address, "CountryID")),
            CountrySubdivisionName = T(address, "CountrySubDivisionName"),
        };
    }

    private static Contact? CiiContact(XElement? e) => e == null ? null : new Contact
    {
        Name = T(e, "PersonName"),
        OrgUnit = T(e, "DepartmentName"),
        PhoneNo = T(e, "TelephoneUniversalCommunication", "CompleteNumber"),
        FaxNo = T(e, "FaxUniversalCommunication", "CompleteNumber"),
        EmailAddress = T(e, "EmailURIUniversalCommunication", "URIID"),
    };

    private static ElectronicAddress? CiiAddress(XElement? e)
    {
        var uri = Ch(e, "URIID");
        if (uri == null) return null;
        return new ElectronicAddress
        {
            Address = uri.Value.Trim(),
            ElectronicAddressSchemeID = Codes.Parse<ElectronicAddressSchemeIdentifiers>((string?)uri.Attribute("schemeID")) ?? ElectronicAddressSchemeIdentifiers.EM,
        };
    }

    private static IEnumerable<TaxRegistration> CiiTaxRegistrations(XElement party)
        => All(party, "SpecifiedTaxRegistration").Select(r => Ch(r, "ID")).Where(id => id != null).Select(id => new TaxRegistration
        {
            No = id!.Value.Trim(),
            SchemeID = Codes.Parse<TaxRegistrationSchemeID>((string?)id.Attribute("schemeID")) ?? TaxRegistrationSchemeID.VA,
        });

    private static BaseReferencedDocument? CiiRef(XElement? e) => e == null ? null : new BaseReferencedDocument
    {
        ID = T(e, "IssuerAssignedID") ?? T(e, "ID"),
        IssueDateTime = CiiDate(Ch(e, "FormattedIssueDateTime", "IssueDateTime")),
    };

    private static AdditionalReferencedDocument CiiAdditional(XElement e)
    {
        var attachment = Ch(e, "AttachmentBinaryObject");
        byte[]? content = null;
        if (attachment != null && attachment.Value.Trim().Length > 0)
            try { content = Convert.FromBase64String(attachment.Value.Trim()); } catch (FormatException) { }
        return new AdditionalReferencedDocument
        {
            ID = T(e, "IssuerAssignedID") ?? T(e, "ID"),
            TypeCode = Codes.Parse<AdditionalReferencedDocumentTypeCode>(T(e, "TypeCode")),
            Name = T(e, "Name"),
            ReferenceTypeCode = Codes.Parse<ReferenceTypeCodes>(T(e, "ReferenceTypeCode")),
            IssueDateTime = CiiDate(Ch(e, "FormattedIssueDateTime", "IssueDateTime")),
            AttachmentBinaryObject = content,
            Filename = (string?)attachment?.Attribute("filename"),
        };
    }

    private static AbstractTradeAllowanceCharge CiiAllowanceCharge(XElement e)
    {
        bool charge = string.Equals(T(e, "ChargeIndicator", "Indicator"), "true", StringComparison.OrdinalIgnoreCase);
        var reasonCode = T(e, "ReasonCode");
        AbstractTradeAllowanceCharge ac = charge
            ? new TradeCharge { ReasonCode = Codes.Parse<ChargeReasonCodes>(reasonCode) }
            : new TradeAllowance { ReasonCode = Codes.Parse<AllowanceReasonCodes>(reasonCode) };
        ac.ChargePercentage = Dec(T(e, "CalculationPercent"));
        ac.BasisAmount = Dec(T(e, "BasisAmount"));
        ac.ActualAmount = Dec(T(e, "ActualAmount")) ?? 0;
        ac.Reason = T(e, "Reason");
        var tax = Ch(e, "CategoryTradeTax");
        if (tax != null)
            ac.Tax = new Tax
            {
                TypeCode = Codes.Parse<TaxTypes>(T(tax, "TypeCode")),
                CategoryCode = Codes.Parse<TaxCategoryCodes>(T(tax, "CategoryCode")),
                Percent = Dec(T(tax, "RateApplicablePercent") ?? T(tax, "ApplicablePercent")) ?? 0,
            };
        return ac;
    }

    /// <summary>Date of a CII date element (udt:/qdt:DateTimeString with format 102, 610 or 616).</summary>
    private static DateTime? CiiDate(XElement? e)
    {
        if (e == null) return null;
        var s = e.Descendants().FirstOrDefault(x => x.Name.LocalName == "DateTimeString") ?? e;
        var text = s.Value.Trim();
        if (text.Length == 0) return null;
        switch ((string?)s.Attribute("format"))
        {
            case "610" when text.Length == 6:
                return DateTime.ParseExact(text + "01", "yyyyMMdd", CultureInfo.InvariantCulture);
            case "616" when text.Length == 6:
                return ISOWeek.ToDateTime(int.Parse(text[..4]), int.Parse(text[4..]), DayOfWeek.Monday);
        }
        if (DateTime.TryParseExact(text, "yyyyMMdd", CultureInfo.InvariantCulture, DateTimeStyles.None, out var date)) return date;
        return DateTime.TryParse(text, CultureInfo.InvariantCulture, DateTimeStyles.None, out date) ? date : null;
    }

    // --- UBL ---------------------------------------------------------------------------------------

    private static InvoiceDescriptor LoadUbl(XElement root)
    {
        bool credit = root.Name.LocalName == "CreditNote";
        var d = new InvoiceDescriptor { PaymentMeans = new PaymentMeans() };
        d.Profile = ProfileFromGuideline(T(root, "CustomizationID"));
        d.BusinessProcess = T(root, "ProfileID");
        d.InvoiceNo = T(root, "ID");
        d.InvoiceDate = UblDate(T(root, "IssueDate"));
        d.Type = Codes.Parse<InvoiceType>(T(root, credit ? "CreditNoteTypeCode" : "InvoiceTypeCode"))
                 ?? (credit ? InvoiceType.CreditNote : InvoiceType.Invoice);
        foreach (var note in All(root, "Note"))
            d.Notes.Add(new Note(note.Value.Trim()));
        d.Currency = Codes.Parse<CurrencyCodes>(T(root, "DocumentCurrencyCode")) ?? CurrencyCodes.EUR;
        d.ReferenceOrderNo = T(root, "BuyerReference");
        var period = Ch(root, "InvoicePeriod");
        d.BillingPeriodStart = UblDate(T(period, "StartDate"));
        d.BillingPeriodEnd = UblDate(T(period, "EndDate"));
        var order = Ch(root, "OrderReference");
        d.OrderNo = T(order, "ID");
        if (T(order, "SalesOrderID") is { } salesOrder)
            d.SellerOrderReferencedDocument = new BaseReferencedDocument { ID = salesOrder };
        foreach (var billing in All(root, "BillingReference"))
        {
            var inv = Ch(billing, "InvoiceDocumentReference");
            d.InvoiceReferencedDocuments.Add(new InvoiceReferencedDocument { ID = T(inv, "ID"), IssueDateTime = UblDate(T(inv, "IssueDate")) });
        }
        if (T(root, "ContractDocumentReference", "ID") is { } contract)
            d.ContractReferencedDocument = new BaseReferencedDocument { ID = contract };
        foreach (var e in All(root, "AdditionalDocumentReference"))
        {
            var binary = Ch(Ch(e, "Attachment"), "EmbeddedDocumentBinaryObject");
            byte[]? content = null;
            if (binary != null && binary.Value.Trim().Length > 0)
                try { content = Convert.FromBase64String(binary.Value.Trim()); } catch (FormatException) { }
            d.AdditionalReferencedDocuments.Add(new AdditionalReferencedDocument
            {
                ID = T(e, "ID"),
                TypeCode = Codes.Parse<AdditionalReferencedDocumentTypeCode>(T(e, "DocumentTypeCode")),
                Name = T(e, "DocumentDescription"),
                AttachmentBinaryObject = content,
                Filename = (string?)binary?.Attribute("filename"),
            });
        }
        if (T(root, "ProjectReference", "ID") is { } projectId)
            d.SpecifiedProcuringProject = new SpecifiedProcuringProject { ID = projectId, Name = projectId };
        if (T(root, "AccountingCost") is { } accountingCost)
            d.AccountingAccounts.Add(new ReceivableSpecifiedTradeAccountingAccount { TradeAccountID = accountingCost });

        var seller = Ch(Ch(root, "AccountingSupplierParty"), "Party");
        if (seller != null)
        {
            d.Seller = UblParty(seller);
            d.SellerContact = UblContact(Ch(seller, "Contact"));
            d.SellerElectronicAddress = UblEndpoint(Ch(seller, "EndpointID"));
            d.SellerTaxRegistration.AddRange(UblTaxRegistrations(seller));
            d.PaymentMeans.SEPACreditorIdentifier = All(seller, "PartyIdentification").Select(p => Ch(p, "ID"))
                .FirstOrDefault(id => (string?)id?.Attribute("schemeID") == "SEPA")?.Value.Trim();
        }
        var buyer = Ch(Ch(root, "AccountingCustomerParty"), "Party");
        if (buyer != null)
        {
            d.Buyer = UblParty(buyer);
            d.BuyerContact = UblContact(Ch(buyer, "Contact"));
            d.BuyerElectronicAddress = UblEndpoint(Ch(buyer, "EndpointID"));
            d.BuyerTaxRegistration.AddRange(UblTaxRegistrations(buyer));
        }
        var payee = Ch(root, "PayeeParty");
        if (payee != null) d.Payee = UblParty(payee);

        var delivery = Ch(root, "Delivery");
        d.ActualDeliveryDate = UblDate(T(delivery, "ActualDeliveryDate"));
        var location = Ch(delivery, "DeliveryLocation");
        if (location != null || Ch(delivery, "DeliveryParty") != null)
        {
            var address = Ch(location, "Address");
            d.ShipTo = new Party
            {
                ID = new GlobalID(GlobalIDSchemeIdentifiers.Unknown, T(location, "ID")),
                Name = T(delivery, "DeliveryParty", "PartyName", "Name"),
                Street = T(address, "StreetName"), Street2 = T(address, "AdditionalStreetName"),
                City = T(address, "CityName"), Postcode = T(address, "PostalZone"),
                Country = Codes.Parse<CountryCodes>(T(address, "Country", "IdentificationCode")),
            };
        }

        foreach (var means in All(root, "PaymentMeans"))
        {
            var code = Ch(means, "PaymentMeansCode");
            d.PaymentMeans.TypeCode ??= Codes.Parse<PaymentMeansTypeCodes>(code?.Value);
            d.PaymentMeans.Information ??= (string?)code?.Attribute("name");
            d.PaymentReference ??= T(means, "PaymentID");
            var account = Ch(means, "PayeeFinancialAccount");
            if (account != null)
                d.CreditorBankAccounts.Add(new BankAccount
                {
                    IBAN = T(account, "ID"), Name = T(account, "Name"),
                    BIC = T(account, "FinancialInstitutionBranch", "ID"),
                    BankName = T(account, "FinancialInstitutionBranch", "Name"),
                });
            var mandate = Ch(means, "PaymentMandate");
            if (mandate != null)
            {
                d.PaymentMeans.SEPAMandateReference ??= T(mandate, "ID");
                if (T(mandate, "PayerFinancialAccount", "ID") is { } debited)
                    d.DebitorBankAccounts.Add(new BankAccount { IBAN = debited });
            }
        }
        var dueDate = UblDate(T(root, "DueDate"));
        var termsNotes = All(root, "PaymentTerms").Select(t => T(t, "Note")).ToList();
        if (termsNotes.Count == 0 && dueDate.HasValue) termsNotes.Add(null);
        foreach (var note in termsNotes)
            d.PaymentTermsList.Add(new PaymentTerms { Description = note, DueDate = dueDate });

        foreach (var ac in All(root, "AllowanceCharge"))
            d.TradeAllowanceCharges.Add(UblAllowanceCharge(ac));

        var taxTotals = All(root, "TaxTotal").ToList();
        var taxTotal = taxTotals.FirstOrDefault(t => (string?)Ch(t, "TaxAmount")?.Attribute("currencyID") == d.Currency.ToString()) ?? taxTotals.FirstOrDefault();
        d.TaxTotalAmount = Dec(T(taxTotal, "TaxAmount"));
        foreach (var sub in All(taxTotal, "TaxSubtotal"))
        {
            var category = Ch(sub, "TaxCategory");
            d.Taxes.Add(new Tax
            {
                BasisAmount = Dec(T(sub, "TaxableAmount")) ?? 0,
                TaxAmount = Dec(T(sub, "TaxAmount")) ?? 0,
                CategoryCode = Codes.Parse<TaxCategoryCodes>(T(category, "ID")),
                Percent = Dec(T(category, "Percent")) ?? 0,
                ExemptionReasonCode = Codes.Parse<TaxExemptionReasonCodes>(T(category, "TaxExemptionReasonCode")),
                ExemptionReason = T(category, "TaxExemptionReason"),
                TypeCode = UblTaxType(T(category, "TaxScheme", "ID")),
            });
        }

        var total = Ch(root, "LegalMonetaryTotal");
        d.LineTotalAmount = Dec(T(total, "LineExtensionAmount"));
        d.TaxBasisAmount = Dec(T(total, "TaxExclusiveAmount"));
        d.GrandTotalAmount = Dec(T(total, "TaxInclusiveAmount"));
        d.AllowanceTotalAmount = Dec(T(total, "AllowanceTotalAmount"));
        d.ChargeTotalAmount = Dec(T(total, "ChargeTotalAmount"));
        d.TotalPrepaidAmount = Dec(T(total, "PrepaidAmount"));
        d.RoundingAmount = Dec(T(total, "PayableRoundingAmount"));
        d.DuePayableAmount = Dec(T(total, "PayableAmount"));

        foreach (var line in All(root, credit ? "CreditNoteLine" : "InvoiceLine"))
            d.TradeLineItems.Add(UblLine(line, credit));
        return d;
    }

    private static TradeLineItem UblLine(XElement line, bool credit)
    {
        var item = new TradeLineItem { AssociatedDocument = new AssociatedDocument { LineID = T(line, "ID") } };
        foreach (var note in All(line, "Note"))
            item.AssociatedDocument.Notes.Add(new Note(note.Value.Trim()));
        var quantity = Ch(line, credit ? "CreditedQuantity" : "InvoicedQuantity");
        item.BilledQuantity = Dec(quantity?.Value) ?? 0;
        item.UnitCode = Codes.Parse<QuantityCodes>((string?)quantity?.Attribute("unitCode"));
        item.LineTotalAmount = Dec(T(line, "LineExtensionAmount"));
        var period = Ch(line, "InvoicePeriod");
        item.BillingPeriodStart = UblDate(T(period, "StartDate"));
        item.BillingPeriodEnd = UblDate(T(period, "EndDate"));
        if (T(line, "OrderLineReference", "LineID") is { } orderLine)
            item.BuyerOrderReferencedDocument = new BaseReferencedDocument { ID = orderLine };
        foreach (var doc in All(line, "DocumentReference"))
            item.AdditionalReferencedDocuments.Add(new AdditionalReferencedDocument
            {
                ID = T(doc, "ID"),
                TypeCode = Codes.Parse<AdditionalReferencedDocumentTypeCode>(T(doc, "DocumentTypeCode")),
            });
        if (T(line, "AccountingCost") is { } accountingCost)
            item.AccountingAccounts.Add(new ReceivableSpecifiedTradeAccountingAccount { TradeAccountID = accountingCost });
        foreach (var ac in All(line, "AllowanceCharge"))
            item.SpecifiedTradeAllowanceCharges.Add(UblAllowanceCharge(ac));

        var product = Ch(line, "Item");
        item.Description = T(product, "Description");
        item.Name = T(product, "Name");
        item.SellerAssignedID = T(product, "SellersItemIdentification", "ID");
        var standard = Ch(Ch(product, "StandardItemIdentification"), "ID");
        if (standard != null)
            item.GlobalID = new GlobalID(Codes.Parse<GlobalIDSchemeIdentifiers>((string?)standard.Attribute("schemeID")) ?? GlobalIDSchemeIdentifiers.Unknown, standard.Value.Trim());
        var category = Ch(product, "ClassifiedTaxCategory");
        item.TaxCategoryCode = Codes.Parse<TaxCategoryCodes>(T(category, "ID"));
        item.TaxPercent = Dec(T(category, "Percent")) ?? 0;
        item.TaxType = UblTaxType(T(category, "TaxScheme", "ID"));
        foreach (var p in All(product, "AdditionalItemProperty"))
            item.ApplicableProductCharacteristics.Add(new ApplicableProductCharacteristic { Description = T(p, "Name"), Value = T(p, "Value") });

        var price = Ch(line, "Price");
        item.NetUnitPrice = Dec(T(price, "PriceAmount")) ?? 0;
        item.UnitQuantity = Dec(T(price, "BaseQuantity"));
        var priceAllowance = Ch(price, "AllowanceCharge");
        if (priceAllowance != null)
        {
            item.GrossUnitPrice = Dec(T(priceAllowance, "BaseAmount"));
            item.TradeAllowanceCharges.Add(UblAllowanceCharge(priceAllowance));
        }
        return item;
    }

    private static Party UblParty(XElement e)
    {
        var address = Ch(e, "PostalAddress");
        var ids = All(e, "PartyIdentification").Select(p => Ch(p, "ID")).Where(id => id != null && (string?)id.Attribute("schemeID") != "SEPA").ToList();
        var plain = ids.FirstOrDefault(id => id!.Attribute("schemeID") == null);
        var global = ids.FirstOrDefault(id => id!.Attribute("schemeID") != null);
        return new Party
        {
            ID = new GlobalID(GlobalIDSchemeIdentifiers.Unknown, plain?.Value.Trim()),
            GlobalID = global == null ? null : new GlobalID(Codes.Parse<GlobalIDSchemeIdentifiers>((string?)global.Attribute("schemeID")) ?? GlobalIDSchemeIdentifiers.Unknown, global.Value.Trim()),
            Name = T(e, "PartyName", "Name") ?? T(e, "PartyLegalEntity", "RegistrationName"),
            Street = T(address, "StreetName"),
            Street2 = T(address, "AdditionalStreetName"),
            City = T(address, "CityName"),
            Postcode = T(address, "PostalZone"),
            CountrySubdivisionName = T(address, "CountrySubentity"),
            Country = Codes.Parse<CountryCodes>(T(address, "Country", "IdentificationCode")),
        };
    }

    private static Contact? UblContact(XElement? e) => e == null ? null : new Contact
    {
        Name = T(e, "Name"), PhoneNo = T(e, "Telephone"), EmailAddress = T(e, "ElectronicMail"),
    };

    private static ElectronicAddress? UblEndpoint(XElement? e) => e == null ? null : new ElectronicAddress
    {
        Address = e.Value.Trim(),
        ElectronicAddressSchemeID = Codes.Parse<ElectronicAddressSchemeIdentifiers>((string?)e.Attribute("schemeID")) ?? ElectronicAddressSchemeIdentifiers.EM,
    };

    private static IEnumerable<TaxRegistration> UblTaxRegistrations(XElement party)
        => All(party, "PartyTaxScheme").Where(s => T(s, "CompanyID") != null).Select(s => new TaxRegistration
        {
            No = T(s, "CompanyID"),
            SchemeID = string.Equals(T(s, "TaxScheme", "ID"), "VAT", StringComparison.OrdinalIgnoreCase)
                ? TaxRegistrationSchemeID.VA : TaxRegistrationSchemeID.FC,
        });

    private static TaxTypes? UblTaxType(string? scheme) => scheme == null ? null : Codes.Parse<TaxTypes>(scheme);

    private static AbstractTradeAllowanceCharge UblAllowanceCharge(XElement e)
    {
        bool charge = string.Equals(T(e, "ChargeIndicator"), "true", StringComparison.OrdinalIgnoreCase);
        var reasonCode = T(e, "AllowanceChargeReasonCode");
        AbstractTradeAllowanceCharge ac = charge
            ? new TradeCharge { ReasonCode = Codes.Parse<ChargeReasonCodes>(reasonCode) }
            : new TradeAllowance { ReasonCode = Codes.Parse<AllowanceReasonCodes>(reasonCode) };
        ac.Reason = T(e, "AllowanceChargeReason");
        ac.ChargePercentage = Dec(T(e, "MultiplierFactorNumeric"));
        ac.ActualAmount = Dec(T(e, "Amount")) ?? 0;
        ac.BasisAmount = Dec(T(e, "BaseAmount"));
        var tax = Ch(e, "TaxCategory");
        if (tax != null)
            ac.Tax = new Tax
            {
                CategoryCode = Codes.Parse<TaxCategoryCodes>(T(tax, "ID")),
                Percent = Dec(T(tax, "Percent")) ?? 0,
                TypeCode = UblTaxType(T(tax, "TaxScheme", "ID")),
            };
        return ac;
    }

    private static DateTime? UblDate(string? text)
        => DateTime.TryParseExact(text, "yyyy-MM-dd", CultureInfo.InvariantCulture, DateTimeStyles.None, out var date) ? date : null;

    // --- navigation --------------------------------------------------------------------------------

    /// <summary>First child element whose local name is one of <paramref name="names"/>.</summary>
    private static XElement? Ch(XElement? e, params string[] names)
        => e?.Elements().FirstOrDefault(x => names.Contains(x.Name.LocalName));

    private static IEnumerable<XElement> All(XElement? e, string name)
        => e?.Elements().Where(x => x.Name.LocalName == name) ?? Enumerable.Empty<XElement>();

    /// <summary>Trimmed text at a path of child names; null when missing or empty.</summary>
    private static string? T(XElement? e, params string[] path)
    {
        foreach (var name in path) e = Ch(e, name);
        var text = e?.Value.Trim();
        return string.IsNullOrEmpty(text) ? null : text;
    }

    private static decimal? Dec(string? text)
        => decimal.TryParse(text?.Trim(), NumberStyles.Number, CultureInfo.InvariantCulture, out var value) ? value : null;
}
