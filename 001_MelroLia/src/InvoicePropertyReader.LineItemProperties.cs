namespace MelroLia
{
  public partial class InvoicePropertyReader
  {
    /// <summary>
    /// True for the properties of a single line item (GetFullDescription's group "line items"), whose value is read per line
    /// (see GetLineItemPropertyValue); false for the properties of the invoice as a whole.
    /// </summary>
    public static bool GetIsLineItemProperty(InvoiceProperties invoiceProperty)
    {
      return GetFullDescription(invoiceProperty).StartsWith(
        SharedGlobalStrings.InvoicepropertiesPaneLineItemsPane() + DataAccess.descriptionSeparator, System.StringComparison.Ordinal);
    }
  }
}
