namespace MelroLia
{
  public partial class InvoicePropertyReader
  {
    /// <summary>
    /// True for the properties of a single line item (group "line items"), whose value is read per line
    /// (see GetLineItemPropertyValue); false for the properties of the invoice as a whole.
    /// </summary>
    public static bool GetIsLineItemProperty(InvoiceProperties invoiceProperty)
    {
      switch (invoiceProperty)
      {
        case InvoiceProperties.PositionNo:
        case InvoiceProperties.Item:
        case InvoiceProperties.ItemSellerAssignedId:
        case InvoiceProperties.ItemDescription:
        case InvoiceProperties.Quantity:
        case InvoiceProperties.ItemUnit:
        case InvoiceProperties.NetPrice:
        case InvoiceProperties.GrossPrice:
        case InvoiceProperties.NetAmount:
        case InvoiceProperties.GrossAmount:
        case InvoiceProperties.DiscountInPercent:
        case InvoiceProperties.DiscountAmount:
        case InvoiceProperties.DiscountReason:
        case InvoiceProperties.ChargeInPercent:
        case InvoiceProperties.ChargeAmount:
        case InvoiceProperties.ChargeReason:
        case InvoiceProperties.TaxRate:
        case InvoiceProperties.TaxType:
        case InvoiceProperties.TaxCategory:
        case InvoiceProperties.PositionParentNo:
        case InvoiceProperties.PositionKind:
          return true;
        default:
          return false;
      }
    }
  }
}
