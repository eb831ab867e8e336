// Stand-in for the data classes of the ZUGFeRD-csharp library (s2industries.ZUGFeRD): parties, contacts,
// taxes, allowances/charges, payment data, referenced documents and trade line items, with the members
// that AZG's code reads and sets.
namespace s2industries.ZUGFeRD;

public class GlobalID
{
    public GlobalID() { }
    public GlobalID(GlobalIDSchemeIdentifiers schemeID, string? id) { SchemeID = schemeID; ID = id; }
    public string? ID { get; set; }
    public GlobalIDSchemeIdentifiers SchemeID { get; set; }
}

public class Party
{
    public GlobalID ID { get; set; } = new GlobalID();
    public GlobalID? GlobalID { get; set; }
    public string? Name { get; set; }
    public string? ContactName { get; set; }
    public string? Street { get; set; }
    public string? Street2 { get; set; }
    public string? Postcode { get; set; }
    public string? City { get; set; }
    public CountryCodes? Country { get; set; }
    public string? CountrySubdivisionName { get; set; }
}

public class Contact
{
    public string? Name { get; set; }
    public string? OrgUnit { get; set; }
    public string? EmailAddress { get; set; }
    public string? PhoneNo { get; set; }
    public string? FaxNo { get; set; }
}

public class ElectronicAddress
{
    public string? Address { get; set; }
    public ElectronicAddressSchemeIdentifiers ElectronicAddressSchemeID { get; set; }
}

public class TaxRegistration
{
    public string? No { get; set; }
    public TaxRegistrationSchemeID SchemeID { get; set; }
}

public class BankAccount
{
    public string? ID { get; set; }
    public string? IBAN { get; set; }
    public string? BIC { get; set; }
    public string? Bankleitzahl { get; set; }
    public string? BankName { get; set; }
    public string? Name { get; set; }
}

public class PaymentMeans
{
    public PaymentMeansTypeCodes? TypeCode { get; set; }
    public string? Information { get; set; }
    public string? SEPACreditorIdentifier { get; set; }
    public string? SEPAMandateReference { get; set; }
}

public class PaymentTerms
{
    public string? Description { get; set; }
    public DateTime? DueDate { get; set; }
    public string? DirectDebitMandateID { get; set; }
}

public class Tax
{
    public decimal BasisAmount { get; set; }
    public decimal Percent { get; set; }
    public decimal TaxAmount { get; set; }
    public TaxTypes? TypeCode { get; set; }
    public TaxCategoryCodes? CategoryCode { get; set; }
    public string? ExemptionReason { get; set; }
    public TaxExemptionReasonCodes? ExemptionReasonCode { get; set; }
    public decimal? AllowanceChargeBasisAmount { get; set; }
    public decimal? LineTotalBasisAmount { get; set; }
}

public abstract class AbstractTradeAllowanceCharge
{
    public bool ChargeIndicator { get; set; }
    public CurrencyCodes Currency { get; set; } = CurrencyCodes.EUR;
    public decimal? BasisAmount { get; set; }
    public decimal ActualAmount { get; set; }
    public decimal? ChargePercentage { get; set; }
    public string? Reason { get; set; }
    public Tax? Tax { get; set; }
}

public class TradeAllowance : AbstractTradeAllowanceCharge
{
    public TradeAllowance() { ChargeIndicator = false; }
    public AllowanceReasonCodes? ReasonCode { get; set; }
}

public class TradeCharge : AbstractTradeAllowanceCharge
{
    public TradeCharge() { ChargeIndicator = true; }
    public ChargeReasonCodes? ReasonCode { get; set; }
}

public class BaseReferencedDocument
{
    public string? ID { get; set; }
    public DateTime? IssueDateTime { get; set; }
}

public class InvoiceReferencedDocument : BaseReferencedDocument
{
    public InvoiceType? Type { get; set; }
}

public class AdditionalReferencedDocument : BaseReferencedDocument
{
    public AdditionalReferencedDocumentTypeCode? TypeCode { get; set; }
    public ReferenceTypeCodes? ReferenceTypeCode { get; set; }
    public string? Name { get; set; }
    public byte[]? AttachmentBinaryObject { get; set; }
    public string? Filename { get; set; }
}

public class Note
{
    public Note(string? content) { Content = content; }
    public string? Content { get; set; }
}

public class AssociatedDocument
{
    public string? LineID { get; set; }
    public string? ParentLineID { get; set; }
    public LineStatusReasonCodes? LineStatusReasonCode { get; set; }
    public List<Note> Notes { get; set; } = new();
}

public class SpecifiedProcuringProject
{
    public string? ID { get; set; }
    public string? Name { get; set; }
}

public class ReceivableSpecifiedTradeAccountingAccount
{
    public string? TradeAccountID { get; set; }
}

public class ApplicableProductCharacteristic
{
    public string? Description { get; set; }
    public string? Value { get; set; }
}

public class TradeLineItem
{
    public AssociatedDocument AssociatedDocument { get; set; } = new();
    public GlobalID GlobalID { get; set; } = new();
    public string? SellerAssignedID { get; set; }
    public string? Name { get; set; }
    public string? Description { get; set; }
    public List<ApplicableProductCharacteristic> ApplicableProductCharacteristics { get; set; } = new();
    public decimal? GrossUnitPrice { get; set; }
    public decimal NetUnitPrice { get; set; }
    /// <summary>Price base quantity (BT-149).</summary>
    public decimal? UnitQuantity { get; set; }
    public decimal BilledQuantity { get; set; }
    public QuantityCodes? UnitCode { get; set; }
    public decimal? LineTotalAmount { get; set; }
    public TaxTypes? TaxType { get; set; }
    public TaxCategoryCodes? TaxCategoryCode { get; set; }
    public decimal TaxPercent { get; set; }
    public DateTime? BillingPeriodStart { get; set; }
    public DateTime? BillingPeriodEnd { get; set; }
    public BaseReferencedDocument? DeliveryNoteReferencedDocument { get; set; }
    public BaseReferencedDocument? BuyerOrderReferencedDocument { get; set; }
    /// <summary>Allowances and charges on the gross price (price details).</summary>
    public List<AbstractTradeAllowanceCharge> TradeAllowanceCharges { get; set; } = new();
    /// <summary>Allowances and charges on the line (BG-27/BG-28).</summary>
    public List<AbstractTradeAllowanceCharge> SpecifiedTradeAllowanceCharges { get; set; } = new();
    internal List<AdditionalReferencedDocument> AdditionalReferencedDocuments { get; } = new();
    internal List<ReceivableSpecifiedTradeAccountingAccount> AccountingAccounts { get; } = new();

    public void AddSpecifiedTradeAllowance(CurrencyCodes currency, decimal? basisAmount, decimal actualAmount,
        decimal? chargePercentage, string? reason, AllowanceReasonCodes? reasonCode = null)
        => SpecifiedTradeAllowanceCharges.Add(new TradeAllowance
        {
            Currency = currency, BasisAmount = basisAmount, ActualAmount = actualAmount,
            ChargePercentage = chargePercentage, Reason = reason, ReasonCode = reasonCode
        });

    public List<AdditionalReferencedDocument> GetAdditionalReferencedDocuments() => AdditionalReferencedDocuments;
    public List<TradeAllowance> GetSpecifiedTradeAllowances() => SpecifiedTradeAllowanceCharges.OfType<TradeAllowance>().ToList();
    public List<TradeCharge> GetSpecifiedTradeCharges() => SpecifiedTradeAllowanceCharges.OfType<TradeCharge>().ToList();
    public List<TradeAllowance> GetTradeAllowances() => TradeAllowanceCharges.OfType<TradeAllowance>().ToList();
    public List<TradeCharge> GetTradeCharges() => TradeAllowanceCharges.OfType<TradeCharge>().ToList();
}
