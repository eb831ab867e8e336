// Stand-in for InvoiceDescriptor of the ZUGFeRD-csharp library (s2industries.ZUGFeRD): the invoice model
// that AZG fills (ZugferdMapper) and reads (InvoicePropertyReader, tasks, comparisons). Save writes
// UN/CEFACT CII (CiiWriter), Load reads CII and UBL (InvoiceReader).
namespace s2industries.ZUGFeRD;

public class InvoiceDescriptor
{
    public string? InvoiceNo { get; set; }
    public DateTime? InvoiceDate { get; set; }
    public InvoiceType Type { get; set; } = InvoiceType.Invoice;
    public string? Name { get; set; }
    public CurrencyCodes Currency { get; set; } = CurrencyCodes.EUR;
    public Profile Profile { get; set; } = Profile.Basic;
    public string? BusinessProcess { get; set; }
    public List<Note> Notes { get; } = new();

    /// <summary>Buyer reference (BT-10), e.g. the Leitweg-ID.</summary>
    public string? ReferenceOrderNo { get; set; }
    /// <summary>Buyer's order number (BT-13).</summary>
    public string? OrderNo { get; set; }
    public DateTime? OrderDate { get; set; }
    public BaseReferencedDocument? SellerOrderReferencedDocument { get; set; }
    public BaseReferencedDocument? ContractReferencedDocument { get; set; }
    public SpecifiedProcuringProject? SpecifiedProcuringProject { get; set; }
    public List<AdditionalReferencedDocument> AdditionalReferencedDocuments { get; } = new();

    public Party? Seller { get; set; }
    public Contact? SellerContact { get; set; }
    public ElectronicAddress? SellerElectronicAddress { get; set; }
    public List<TaxRegistration> SellerTaxRegistration { get; } = new();
    public Party? Buyer { get; set; }
    public Contact? BuyerContact { get; set; }
    public ElectronicAddress? BuyerElectronicAddress { get; set; }
    public List<TaxRegistration> BuyerTaxRegistration { get; } = new();
    public Party? ShipTo { get; set; }
    public Party? Payee { get; set; }

    public DateTime? ActualDeliveryDate { get; set; }
    public DateTime? BillingPeriodStart { get; set; }
    public DateTime? BillingPeriodEnd { get; set; }

    public string? PaymentReference { get; set; }
    public PaymentMeans? PaymentMeans { get; set; }
    public List<BankAccount> CreditorBankAccounts { get; } = new();
    internal List<BankAccount> DebitorBankAccounts { get; } = new();
    internal List<PaymentTerms> PaymentTermsList { get; } = new();
    internal List<InvoiceReferencedDocument> InvoiceReferencedDocuments { get; } = new();
    internal List<ReceivableSpecifiedTradeAccountingAccount> AccountingAccounts { get; } = new();
    public List<AbstractTradeAllowanceCharge> TradeAllowanceCharges { get; } = new();

    public List<Tax> Taxes { get; } = new();
    public List<TradeLineItem> TradeLineItems { get; } = new();

    public decimal? LineTotalAmount { get; set; }
    public decimal? ChargeTotalAmount { get; set; }
    public decimal? AllowanceTotalAmount { get; set; }
    public decimal? TaxBasisAmount { get; set; }
    public decimal? TaxTotalAmount { get; set; }
    public decimal? GrandTotalAmount { get; set; }
    public decimal? TotalPrepaidAmount { get; set; }
    public decimal? RoundingAmount { get; set; }
    public decimal? DuePayableAmount { get; set; }

    public static InvoiceDescriptor CreateInvoice(string invoiceNo, DateTime invoiceDate, CurrencyCodes currency,
        string invoiceNoAsReference = "")
        => new()
        {
            InvoiceNo = invoiceNo, InvoiceDate = invoiceDate, Currency = currency,
            PaymentReference = string.IsNullOrEmpty(invoiceNoAsReference) ? null : invoiceNoAsReference
        };

    public void SetSeller(string? name, string? postcode, string? city, string? street, CountryCodes country,
        string? id = null, GlobalID? globalID = null)
        => Seller = NewParty(name, postcode, city, street, country, id, globalID);

    public void SetBuyer(string? name, string? postcode, string? city, string? street, CountryCodes country,
        string? id = null, GlobalID? globalID = null)
        => Buyer = NewParty(name, postcode, city, street, country, id, globalID);

    private static Party NewParty(string? name, string? postcode, string? city, string? street,
        CountryCodes country, string? id, GlobalID? globalID)
        => new()
        {
            Name = name, Postcode = postcode, City = city, Street = street, Country = country,
            ID = new GlobalID(GlobalIDSchemeIdentifiers.Unknown, id), GlobalID = globalID
        };

    public void SetSellerContact(string? name = null, string? orgunit = null, string? emailAddress = null,
        string? phoneno = null, string? faxno = null)
        => SellerContact = new Contact { Name = name, OrgUnit = orgunit, EmailAddress = emailAddress, PhoneNo = phoneno, FaxNo = faxno };

    public void SetBuyerContact(string? name = null, string? orgunit = null, string? emailAddress = null,
        string? phoneno = null, string? faxno = null)
        => BuyerContact = new Contact { Name = name, OrgUnit = orgunit, EmailAddress = emailAddress, PhoneNo = phoneno, FaxNo = faxno };

    public void AddSellerTaxRegistration(string? no, TaxRegistrationSchemeID schemeID)
        => SellerTaxRegistration.Add(new TaxRegistration { No = no, SchemeID = schemeID });

    public void AddBuyerTaxRegistration(string? no, TaxRegistrationSchemeID schemeID)
        => BuyerTaxRegistration.Add(new TaxRegistration { No = no, SchemeID = schemeID });

    public void SetSellerElectronicAddress(string? address, ElectronicAddressSchemeIdentifiers scheme)
        => SellerElectronicAddress = new ElectronicAddress { Address = address, ElectronicAddressSchemeID = scheme };

    public void SetBuyerElectronicAddress(string? address, ElectronicAddressSchemeIdentifiers scheme)
        => BuyerElectronicAddress = new ElectronicAddress { Address = address, ElectronicAddressSchemeID = scheme };

    public void SetBuyerOrderReferenceDocument(string? orderNo, DateTime? orderDate = null)
    {
        OrderNo = orderNo;
        OrderDate = orderDate;
    }

    public void SetContractReferencedDocument(string? contractNo, DateTime? contractDate = null)
        => ContractReferencedDocument = new BaseReferencedDocument { ID = contractNo, IssueDateTime = contractDate };

    public void SetSpecifiedProcuringProject(string? id, string? name)
        => SpecifiedProcuringProject = new SpecifiedProcuringProject { ID = id, Name = name };

    public void SetBillingPeriod(DateTime? start, DateTime? end)
    {
        BillingPeriodStart = start;
        BillingPeriodEnd = end;
    }

    public TradeLineItem AddTradeLineItem(string lineID, string? name, decimal? netUnitPrice,
        QuantityCodes unitCode, string? description, decimal? unitQuantity, decimal? grossUnitPrice,
        decimal billedQuantity, decimal? lineTotalAmount, TaxTypes taxType, TaxCategoryCodes categoryCode,
        decimal taxPercent)
    {
        var item = new TradeLineItem
        {
            AssociatedDocument = new AssociatedDocument { LineID = lineID },
            Name = name, NetUnitPrice = netUnitPrice ?? 0, UnitCode = unitCode, Description = description,
            UnitQuantity = unitQuantity, GrossUnitPrice = grossUnitPrice, BilledQuantity = billedQuantity,
            LineTotalAmount = lineTotalAmount, TaxType = taxType, TaxCategoryCode = categoryCode,
            TaxPercent = taxPercent
        };
        TradeLineItems.Add(item);
        return item;
    }

    public void AddTradeAllowance(decimal? basisAmount, CurrencyCodes currency, decimal actualAmount,
        decimal? chargePercentage, string? reason, TaxTypes taxTypeCode, TaxCategoryCodes taxCategoryCode,
        decimal taxPercent, AllowanceReasonCodes? reasonCode = null)
        => TradeAllowanceCharges.Add(new TradeAllowance
        {
            BasisAmount = basisAmount, Currency = currency, ActualAmount = actualAmount,
            ChargePercentage = chargePercentage, Reason = reason, ReasonCode = reasonCode,
            Tax = new Tax { TypeCode = taxTypeCode, CategoryCode = taxCategoryCode, Percent = taxPercent }
        });

    public void AddTradeCharge(decimal? basisAmount, CurrencyCodes currency, decimal actualAmount,
        decimal? chargePercentage, string? reason, TaxTypes taxTypeCode, TaxCategoryCodes taxCategoryCode,
        decimal taxPercent, ChargeReasonCodes? reasonCode = null)
        => TradeAllowanceCharges.Add(new TradeCharge
        {
            BasisAmount = basisAmount, Currency = currency, ActualAmount = actualAmount,
            ChargePercentage = chargePercentage, Reason = reason, ReasonCode = reasonCode,
            Tax = new Tax { TypeCode = taxTypeCode, CategoryCode = taxCategoryCode, Percent = taxPercent }
        });

    public void AddApplicableTradeTax(decimal basisAmount, decimal percent, decimal taxAmount, TaxTypes typeCode,
        TaxCategoryCodes? categoryCode = null, decimal? allowanceChargeBasisAmount = null,
        TaxExemptionReasonCodes? exemptionReasonCode = null, string? exemptionReason = null,
        decimal? lineTotalBasisAmount = null)
        => Taxes.Add(new Tax
        {
            BasisAmount = basisAmount, Percent = percent, TaxAmount = taxAmount, TypeCode = typeCode,
            CategoryCode = categoryCode, AllowanceChargeBasisAmount = allowanceChargeBasisAmount,
            ExemptionReasonCode = exemptionReasonCode, ExemptionReason = exemptionReason,
            LineTotalBasisAmount = lineTotalBasisAmount
        });

    public void SetTotals(decimal? lineTotalAmount = null, decimal? chargeTotalAmount = null,
        decimal? allowanceTotalAmount = null, decimal? taxBasisAmount = null, decimal? taxTotalAmount = null,
        decimal? grandTotalAmount = null, decimal? totalPrepaidAmount = null, decimal? duePayableAmount = null,
        decimal? roundingAmount = null)
    {
        LineTotalAmount = lineTotalAmount;
        ChargeTotalAmount = chargeTotalAmount;
        AllowanceTotalAmount = allowanceTotalAmount;
        TaxBasisAmount = taxBasisAmount;
        TaxTotalAmount = taxTotalAmount;
        GrandTotalAmount = grandTotalAmount;
        TotalPrepaidAmount = totalPrepaidAmount;
        DuePayableAmount = duePayableAmount;
        RoundingAmount = roundingAmount;
    }

    public void AddInvoiceReferencedDocument(string? id, DateTime? issueDateTime = null, InvoiceType? type = null)
        => InvoiceReferencedDocuments.Add(new InvoiceReferencedDocument { ID = id, IssueDateTime = issueDateTime, Type = type });

    public void AddTradePaymentTerms(string? description, DateTime? dueDate = null)
        => PaymentTermsList.Add(new PaymentTerms { Description = description, DueDate = dueDate });

    public void SetPaymentMeans(PaymentMeansTypeCodes paymentCode, string? information = null,
        string? identifikationsnummer = null, string? mandatsnummer = null)
        => PaymentMeans = new PaymentMeans
        {
            TypeCode = paymentCode, Information = information,
            SEPACreditorIdentifier = identifikationsnummer, SEPAMandateReference = mandatsnummer
        };

    public void AddCreditorFinancialAccount(string? iban, string? bic, string? id = null,
        string? bankleitzahl = null, string? bankName = null, string? name = null)
        => CreditorBankAccounts.Add(new BankAccount
        {
            IBAN = iban, BIC = bic, ID = id, Bankleitzahl = bankleitzahl, BankName = bankName, Name = name
        });

    public void AddNote(string? note) => Notes.Add(new Note(note));

    public void AddAdditionalReferencedDocument(string? id, AdditionalReferencedDocumentTypeCode typeCode,
        DateTime? issueDateTime = null, string? name = null, ReferenceTypeCodes? referenceTypeCode = null,
        byte[]? attachmentBinaryObject = null, string? filename = null)
        => AdditionalReferencedDocuments.Add(new AdditionalReferencedDocument
        {
            ID = id, TypeCode = typeCode, IssueDateTime = issueDateTime, Name = name,
            ReferenceTypeCode = referenceTypeCode, AttachmentBinaryObject = attachmentBinaryObject,
            Filename = filename
        });

    public List<Tax> GetApplicableTradeTaxes() => Taxes;
    public List<BankAccount> GetDebitorFinancialAccounts() => DebitorBankAccounts;
    public List<InvoiceReferencedDocument> GetInvoiceReferencedDocuments() => InvoiceReferencedDocuments;
    public List<ReceivableSpecifiedTradeAccountingAccount> GetReceivableSpecifiedTradeAccountingAccounts() => AccountingAccounts;
    public List<PaymentTerms> GetTradePaymentTerms() => PaymentTermsList;

    /// <summary>Writes the invoice as UN/CEFACT CII of the given version and profile.</summary>
    public void Save(Stream stream, ZUGFeRDVersion version, Profile profile = Profile.Basic,
        ZUGFeRDFormats format = ZUGFeRDFormats.CII)
    {
        if (format != ZUGFeRDFormats.CII)
            throw new NotSupportedException("Only the CII syntax is written.");
        Profile = profile;
        CiiWriter.Write(this, stream, version, profile);
    }

    public void Save(string filename, ZUGFeRDVersion version, Profile profile = Profile.Basic)
    {
        using var fs = File.Create(filename);
        Save(fs, version, profile);
    }

    /// <summary>Reads a CII (ZUGFeRD 1.0/2.x, Factur-X, XRechnung) or UBL invoice.</summary>
    public static InvoiceDescriptor Load(Stream stream) => InvoiceReader.Load(stream);

    public static InvoiceDescriptor Load(string filename)
    {
        using var fs = File.OpenRead(filename);
        return Load(fs);
    }

    /// <summary>The ZUGFeRD version the document is written in, or null when it is no invoice.</summary>
    public static ZUGFeRDVersion? GetVersion(Stream stream) => InvoiceReader.GetVersion(stream);
}
