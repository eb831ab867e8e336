namespace MelroLia;

/// <summary>
/// The criteria chooser sorts the properties into named groups:
/// File, Parties, References, Invoice data and Validation.
/// This class holds that sort, so every editor uses the same groups
/// in the same order.
/// </summary>
public static class FilterPropertyGroups
{
   /// <summary>
   /// The title slots of the criteria chooser.
   /// Every slot is filled in the language the dialog shows.
   /// </summary>
   public enum Group
   {
      /// <summary>
      /// The members follow the order of the list below, but the list alone decides the order the
      /// chooser shows. All hands out the property arrays themselves, so a caller that writes into
      /// one changes the groups for every editor. A property listed in two groups appears in both.
      /// </summary>
      File,
      Parties,
      References,
      InvoiceData,
      Validation
   }

   /// <summary>
   /// The groups with their properties, in their fixed order.
   /// </summary>
   private static readonly IReadOnlyList<(Group Group, FilterProperty[] Properties)> groups =
      new[]
      {
         (Group.File,
            new[]
            {
               FilterProperty.FilePath,
               FilterProperty.FileName,
               FilterProperty.FileDateCreated,
               FilterProperty.FileDateModified,
               FilterProperty.FileSize
            }),
         (Group.Parties,
            new[]
            {
               FilterProperty.InvoiceSellerName,
               FilterProperty.InvoiceSellerId,
               FilterProperty.InvoiceSellerVatId,
               FilterProperty.InvoicePayeeIban,
               FilterProperty.InvoiceIssuer,
               FilterProperty.InvoiceBuyerName,
               FilterProperty.InvoiceBuyerId,
               FilterProperty.InvoiceBuyerVatId
            }),
         (Group.References,
            new[]
            {
               FilterProperty.InvoiceBuyerReference,
               FilterProperty.InvoiceBuyerOrderReferenceId,
               FilterProperty.InvoiceAccountingAccount,
               FilterProperty.InvoiceContractReferenceId,
               FilterProperty.InvoiceSpecifiedProcuringProjectId
            }),
         (Group.InvoiceData,
            new[]
            {
               FilterProperty.InvoiceDate,
               FilterProperty.InvoiceType,
               FilterProperty.InvoiceAmount
            }),
         (Group.Validation,
            new[]
            {
               FilterProperty.ValidationStatus,
               FilterProperty.ValidationRule
            })
      };

   /// <summary>
   /// All groups, in the order the criteria chooser shows them.
   /// </summary>
   public static IReadOnlyList<(Group Group, FilterProperty[] Properties)> All => groups;
}
