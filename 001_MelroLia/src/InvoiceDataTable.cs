/*
 * Defines the invoice columns an import can write. Each column is a DBColumn built with a data
 * type, a localized name, an identifier and an initial Enabled flag. Property initializers either
 * call the Text and Money factories or build columns directly, and every name passes through L, so
 * each new instance reads the resource strings again. A static reflection scan of the public
 * DBColumn properties supports GetColumns and GetPropertyName, while GetColumnGroups lists the
 * same live instances by hand in display sections. Required status depends only on whether the
 * identifier is in RequiredIdentifiers, and GetColumns is where that status is written back into
 * Enabled.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using System.Reflection;

namespace MelroLia
{
    /// <summary>
    /// Standalone table of columns used to configure the import into the database.
    ///
    /// Each <see cref="DBColumn"/> carries a data type, a display name, an identifier and a
    /// <see cref="DBColumn.Enabled"/> flag.  Display names are looked up in the SharedGlobalStrings
    /// resources for the current target language; the raw key is used when no entry exists.
    ///
    /// Columns are organized in groups via <see cref="GetColumnGroups"/>.
    ///
    /// Required columns (InvoiceNumber, InvoiceDate, SellerName) are always enabled and cannot
    /// be toggled by the user – use <see cref="GetIsRequired"/> to query the status.
    /// </summary>
    public class InvoiceDataTable
    {
        /// <summary>
        /// Columns with no BT code reuse their resource key as the identifier. Name and Identifier
        /// therefore start from the same string, but Name may be replaced by a translation while
        /// Identifier keeps the raw key.
        /// </summary>
        public DBColumn FolderPath { get; set; } = Text("_DataReader_InvoiceDataTable_FolderPath", "_DataReader_InvoiceDataTable_FolderPath");
        public DBColumn FileName   { get; set; } = Text("_DataReader_InvoiceDataTable_FileName", "_DataReader_InvoiceDataTable_FileName");
        /// <summary>
        /// FilePath and FileHash start enabled, while FolderPath and FileName take the factory
        /// default of false.
        /// </summary>
        public DBColumn FilePath   { get; set; } = Text("_DataReader_InvoiceDataTable_FilePath", "_DataReader_InvoiceDataTable_FilePath", enabled: true);
        /// <summary>
        /// Built directly instead of through Text, so it sets no Enabled value and keeps whatever
        /// default DBColumn gives. Its DateTime2 type sets it apart from the Date columns below.
        /// </summary>
        public DBColumn ProcessedDate { get; set; } = new DBColumn { DataType = DBColumn.DataTypes.DateTime2, Name = L("_DataReader_InvoiceDataTable_ProcessedDate"), Identifier = "_DataReader_InvoiceDataTable_ProcessedDate" };
        public DBColumn FileHash   { get; set; } = Text("_DataReader_InvoiceDataTable_FileHash", "_DataReader_InvoiceDataTable_FileHash", enabled: true);
        /// <summary>
        /// The two file columns use the Blob type and start disabled; neither the Text nor the
        /// Money factory can produce this type, so they are built inline.
        /// </summary>
        public DBColumn PdfFile    { get; set; } = new DBColumn { DataType = DBColumn.DataTypes.Blob, Name = L("_DataReader_InvoiceDataTable_PdfFile"), Identifier = "_DataReader_InvoiceDataTable_PdfFile", Enabled = false };
        public DBColumn XmlFile    { get; set; } = new DBColumn { DataType = DBColumn.DataTypes.Blob, Name = L("_DataReader_InvoiceDataTable_XmlFile"), Identifier = "_DataReader_InvoiceDataTable_XmlFile", Enabled = false };

        // ---- Required columns (cannot be deselected) -----------------------------------
        public DBColumn InvoiceNumber { get; set; } = Text("Invoice_InvoiceNumber", "BT-1", enabled: true);
        /// <summary>
        /// InvoiceDate sets no Enabled value here. Because its identifier BT-2 is in
        /// RequiredIdentifiers, GetColumns sets it to true, but GetColumnGroups hands it out with
        /// whatever value it holds at that moment.
        /// </summary>
        public DBColumn InvoiceDate   { get; set; } = new DBColumn { DataType = DBColumn.DataTypes.Date, Name = L("Invoice_InvoiceDate"), Identifier = "BT-2" };

        // ---- Basic data columns --------------------------------------------------------
        public DBColumn InvoiceType            { get; set; } = new DBColumn { DataType = DBColumn.DataTypes.Integer, Name = L("Invoice_InvoiceTypeCode"), Identifier = "BT-3", Enabled = false };
        public DBColumn InvoiceFormat          { get; set; } = Text("Invoice_InvoiceFormat", "Invoice_InvoiceFormat");
        public DBColumn InvoiceProfile         { get; set; } = Text("Invoice_InvoiceProfile", "Invoice_InvoiceProfile");
        public DBColumn InvoiceFormatVersion   { get; set; } = Text("Invoice_InvoiceFormatVersion", "Invoice_InvoiceFormatVersion");
        /// <summary>
        /// Worked example: Text("Invoice_Currency", "BT-5", enabled: true) yields a Text column
        /// named by the translation of Invoice_Currency, or by that key itself if no entry exists,
        /// with identifier BT-5 and Enabled true.
        /// </summary>
        public DBColumn Currency               { get; set; } = Text("Invoice_Currency", "BT-5", enabled: true);
        public DBColumn HeaderNotes            { get; set; } = Text("Invoice_HeaderNotes", "Invoice_HeaderNotes");
        /// <summary>
        /// SellerName is required through BT-27; its enabled: true here matches what GetColumns
        /// would force anyway.
        /// </summary>
        public DBColumn SellerName             { get; set; } = Text("Invoice_SellerName", "BT-27", enabled: true);
        public DBColumn SellerId               { get; set; } = Text("Invoice_SellerId", "BT-29");
        public DBColumn SellerGlobalId         { get; set; } = Text("Invoice_SellerGlobalId", "BT-29-1");
        public DBColumn SellerContactName      { get; set; } = Text("Invoice_SellerContactName", "BT-41");
        public DBColumn SellerContactEmailAddress { get; set; } = Text("Invoice_SellerContactEmailAddress", "BT-43");
        public DBColumn SellerContactTelephone { get; set; } = Text("Invoice_SellerContactTelephone", "BT-42");
        public DBColumn SellerStreet           { get; set; } = Text("Invoice_SellerStreet", "BT-35");
        public DBColumn SellerPostcode         { get; set; } = Text("Invoice_SellerPostcode", "BT-38");
        public DBColumn SellerCity             { get; set; } = Text("Invoice_SellerCity", "BT-37");
        public DBColumn SellerCountryID        { get; set; } = Text("Invoice_SellerCountryID", "BT-40");
        public DBColumn SellerFCTaxRegistration{ get; set; } = Text("Invoice_SellerFCTaxRegistration", "BT-32");
        public DBColumn SellerVATaxRegistration{ get; set; } = Text("Invoice_SellerVATaxRegistration", "BT-31");
        /// <summary>
        /// BuyerName and BuyerReference start enabled but are not in RequiredIdentifiers, so
        /// GetColumns never forces them back on and the user may turn them off.
        /// </summary>
        public DBColumn BuyerName              { get; set; } = Text("Invoice_BuyerName", "BT-44", enabled: true);
        public DBColumn BuyerId                { get; set; } = Text("Invoice_BuyerId", "BT-46");
        public DBColumn BuyerReference         { get; set; } = Text("Invoice_BuyerReference", "BT-10", enabled: true);
        public DBColumn BuyerGlobalId          { get; set; } = Text("Invoice_BuyerGlobalId", "BT-46-1");
        public DBColumn BuyerContactName       { get; set; } = Text("Invoice_BuyerContactName", "BT-56");
        public DBColumn BuyerContactEmailAddress { get; set; } = Text("Invoice_BuyerContactEmailAddress", "BT-58");
        public DBColumn BuyerContactTelephone  { get; set; } = Text("Invoice_BuyerContactTelephone", "BT-57");
        public DBColumn BuyerStreet            { get; set; } = Text("Invoice_BuyerStreet", "BT-50");
        public DBColumn BuyerPostcode          { get; set; } = Text("Invoice_BuyerPostcode", "BT-53");
        public DBColumn BuyerCity              { get; set; } = Text("Invoice_BuyerCity", "BT-52");
        public DBColumn BuyerCountryID         { get; set; } = Text("Invoice_BuyerCountryID", "BT-55");
        public DBColumn BuyerFCTaxRegistration { get; set; } = Text("Invoice_BuyerFCTaxRegistration", "BT-47");
        public DBColumn BuyerVATaxRegistration { get; set; } = Text("Invoice_BuyerVATaxRegistration", "BT-48");
        public DBColumn BuyerOrderReferenceId  { get; set; } = Text("Invoice_BuyerOrderReferenceId", "BT-13");
        public DBColumn SalesOrderReferenceId  { get; set; } = Text("Invoice_SalesOrderReferenceId", "BT-14");
        public DBColumn ContractReferenceId    { get; set; } = Text("Invoice_ContractReferenceId", "Invoice_ContractReferenceId");
        public DBColumn ProjectReference       { get; set; } = Text("Invoice_ProjectReference", "Invoice_ProjectReference");
        public DBColumn AccountingAccount      { get; set; } = Text("Invoice_AccountingAccount", "BT-19");
        public DBColumn PaymentReference       { get; set; } = Text("Invoice_PaymentReference", "BT-83");
        /// <summary>
        /// DueDate is the only payment column with the Date type; like InvoiceDate, it leaves
        /// Enabled at the DBColumn default.
        /// </summary>
        public DBColumn DueDate                { get; set; } = new DBColumn { DataType = DBColumn.DataTypes.Date, Name = L("Invoice_DueDate"), Identifier = "BT-9" };
        public DBColumn PaymentType            { get; set; } = Text("Invoice_PaymentType", "BT-81");
        public DBColumn PaymentTypeInformation { get; set; } = Text("Invoice_PaymentTypeInformation", "Invoice_PaymentTypeInformation");
        public DBColumn PayeeName              { get; set; } = Text("Invoice_PayeeName", "BT-59");
        public DBColumn PayeeAccountName       { get; set; } = Text("Invoice_PayeeAccountName", "BT-85");
        public DBColumn PayeeIBAN              { get; set; } = Text("Invoice_PayeeIBAN", "BT-84");
        public DBColumn PayeeBIC               { get; set; } = Text("Invoice_PayeeBIC", "BT-86");
        public DBColumn PayeeBankName          { get; set; } = Text("Invoice_PayeeBankName", "BT-87");
        public DBColumn PaymentTermsDescription{ get; set; } = Text("Invoice_PaymentTermsDescription", "BT-20");
        public DBColumn DiscountPaymentTermsPrintable { get; set; } = Text("Invoice_DiscountPaymentTermsPrintable", "Invoice_DiscountPaymentTermsPrintable");
        public DBColumn PenaltyPaymentTermsPrintable  { get; set; } = Text("Invoice_PenaltyPaymentTermsPrintable", "Invoice_PenaltyPaymentTermsPrintable");
        public DBColumn VATExemptionReason     { get; set; } = Text("Invoice_ExemptionReasonText", "BT-120");
        /// <summary>
        /// The delivery date and the billing-period start and end dates are declared with the Text
        /// type, unlike DueDate and InvoiceDate.
        /// </summary>
        public DBColumn ActualDeliveryDate     { get; set; } = Text("Invoice_ActualDeliveryDate", "BT-72");
        public DBColumn BillingSpecifiedPeriodStartDate { get; set; } = Text("Invoice_BillingSpecifiedPeriodStartDate", "BT-73");
        public DBColumn BillingSpecifiedPeriodEndDate   { get; set; } = Text("Invoice_BillingSpecifiedPeriodEndDate", "BT-74");
        public DBColumn ShipToPartyName        { get; set; } = Text("Invoice_ShipToPartyName", "BT-70");
        public DBColumn ShipToAddress          { get; set; } = Text("Invoice_ShipToAddress", "Invoice_ShipToAddress");
        public DBColumn BillingAddress         { get; set; } = Text("Invoice_BillingAddress", "Invoice_BillingAddress");

        // ---- Monetary totals -----------------------------------------------------------
        public DBColumn Amount                 { get; set; } = Money("Invoice_LineExtensionAmount", "Invoice_LineExtensionAmount", enabled: true);
        public DBColumn LineTotalAmount        { get; set; } = Money("Invoice_LineTotalAmount", "BT-106");
        public DBColumn AllowanceTotalAmount   { get; set; } = Money("Invoice_AllowanceTotalAmount", "BT-107");
        public DBColumn ChargeTotalAmount      { get; set; } = Money("Invoice_ChargeTotalAmount", "BT-108");
        public DBColumn TaxBasisTotalAmount    { get; set; } = Money("Invoice_TaxBasisTotalAmount", "BT-109");
        public DBColumn TaxTotalAmount         { get; set; } = Money("Invoice_TaxTotalAmount", "BT-110");
        public DBColumn TotalPrepaidAmount     { get; set; } = Money("Invoice_TotalPrepaidAmount", "BT-113");
        public DBColumn RoundingAmount         { get; set; } = Money("Invoice_RoundingAmount", "BT-114");
        public DBColumn DuePayableAmount       { get; set; } = Money("Invoice_DuePayableAmount", "BT-115");

        // ==================================================================================
        // Reflection-cached PropertyInfo array for all public DBColumn properties.
        // Built once on first access to avoid repeated reflection scans.
        // ==================================================================================
        private static readonly PropertyInfo[] _dbColumnProperties = typeof(InvoiceDataTable)
            .GetProperties(BindingFlags.Public | BindingFlags.Instance)
            .Where(property => property.PropertyType == typeof(DBColumn))
            .ToArray();

        /// <summary>
        /// Identifiers that are always enabled and cannot be disabled by the user.
        /// </summary>
        public static readonly HashSet<string> RequiredIdentifiers = new HashSet<string>
        {
            "BT-1",
            "BT-2",
            "BT-27",
        };

        /// <summary>
        /// Looks up key in the shared resources for the culture returned by
        /// sZielsprache_shared_Global. A null result, as when the key has no entry, falls back to
        /// the key, so a missing translation shows the raw key instead of an empty name.
        /// </summary>
        private static string L(string key)
        {
            return SharedGlobalStrings.GetResourceManager().GetString(key, SharedGlobalStrings.sZielsprache_shared_Global()) ?? key;
        }

        /// <summary>
        /// Factory for Text columns. Because enabled defaults to false, only calls that pass
        /// enabled: true are switched on initially. It is called from property initializers, so it
        /// runs once per property for every new instance.
        /// </summary>
        private static DBColumn Text(string key, string identifier, bool enabled = false)
        {
            return new DBColumn
            {
                DataType   = DBColumn.DataTypes.Text,
                Name       = L(key),
                Identifier = identifier,
                Enabled    = enabled
            };
        }

        /// <summary>
        /// Same as Text except for the Money data type; every monetary total in the class is built
        /// through it.
        /// </summary>
        private static DBColumn Money(string key, string identifier, bool enabled = false)
        {
            return new DBColumn
            {
                DataType   = DBColumn.DataTypes.Money,
                Name       = L(key),
                Identifier = identifier,
                Enabled    = enabled
            };
        }

        /// <summary>
        /// Returns true when the given column is one of the required columns that the user
        /// must not be able to disable.
        /// </summary>
        public static bool GetIsRequired(DBColumn column)
        {
            // Returns false for null instead of throwing. The HashSet uses the default string
            // comparer, which is ordinal and case-sensitive, so "bt-1" would not count as
            // required. A null Identifier is accepted by Contains and yields false.
            return column != null && RequiredIdentifiers.Contains(column.Identifier);
        }

        /// <summary>
        /// Returns every public DBColumn-typed property on this instance (cached via
        /// reflection on first call).
        /// Required columns always yield Enabled = true.
        /// </summary>
        public List<DBColumn> GetColumns()
        {
            // Capacity equals the number of DBColumn properties found by reflection, which is the
            // most the list can hold.
            List<DBColumn> columns = new List<DBColumn>(_dbColumnProperties.Length);

            // Order follows the cached reflection array, not the display order of GetColumnGroups.
            foreach (PropertyInfo property in _dbColumnProperties)
            {
                // GetValue reads this instance's property. A property set to null fails the
                // pattern match and is skipped, so the list can be shorter than the array.
                if (property.GetValue(this) is DBColumn column)
                {
                    // Writes Enabled = true onto the column object itself, so the change persists
                    // on this instance after the call. A required column switched off elsewhere
                    // comes back on the next time GetColumns runs.
                    if (GetIsRequired(column)) column.Enabled = true;
                    columns.Add(column);
                }
            }

            // The list is new on each call but holds the same column objects as the properties, so
            // editing an entry edits the table.
            return columns;
        }

        /// <summary>Name of the property that holds the given column; the invoice property of the same name gives its value.</summary>
        public string GetPropertyName(DBColumn column)
        {
            // Matches by reference, because GetValue returns object and == on object compares
            // references. A column from another InvoiceDataTable instance, even one with the same
            // identifier, gives an empty string. A null argument matches the first property
            // currently set to null. The scan calls GetValue on each property in turn until it
            // finds a match.
            return _dbColumnProperties.FirstOrDefault(property => property.GetValue(this) == column)?.Name ?? string.Empty;
        }

        /// <summary>Groups the columns for display in the UI.  Each tuple: (sectionTitle, columns).</summary>
        public List<(string, List<DBColumn>)> GetColumnGroups()
        {
            // Builds fresh lists and calls L for each section title on every call, using the
            // current property values, so a replaced or null property shows up here as it is. Each
            // DBColumn property appears in exactly one group. Enabled is left untouched, unlike in
            // GetColumns.
            return new List<(string, List<DBColumn>)>
            {
                (L("_DataReader_InvoiceDataTable_BasicData"), new List<DBColumn> { InvoiceNumber, InvoiceDate, InvoiceType, InvoiceFormat, InvoiceProfile, InvoiceFormatVersion, Currency, HeaderNotes }),
                (L("_DataReader_InvoiceDataTable_Seller"), new List<DBColumn> { SellerName, SellerId, SellerGlobalId, SellerContactName, SellerContactEmailAddress, SellerContactTelephone, SellerStreet, SellerPostcode, SellerCity, SellerCountryID, SellerFCTaxRegistration, SellerVATaxRegistration }),
                (L("_DataReader_InvoiceDataTable_Buyer"), new List<DBColumn> { BuyerName, BuyerId, BuyerReference, BuyerGlobalId, BuyerContactName, BuyerContactEmailAddress, BuyerContactTelephone, BuyerStreet, BuyerPostcode, BuyerCity, BuyerCountryID, BuyerFCTaxRegistration, BuyerVATaxRegistration }),
                (L("_DataReader_InvoiceDataTable_MonetaryTotals"), new List<DBColumn> { Amount, LineTotalAmount, AllowanceTotalAmount, ChargeTotalAmount, TaxBasisTotalAmount, TaxTotalAmount, TotalPrepaidAmount, RoundingAmount, DuePayableAmount }),
                (L("_DataReader_InvoiceDataTable_PaymentInformation"), new List<DBColumn> { DueDate, PaymentType, PaymentTypeInformation, PayeeName, PayeeAccountName, PayeeIBAN, PayeeBIC, PayeeBankName, PaymentTermsDescription, DiscountPaymentTermsPrintable, PenaltyPaymentTermsPrintable, VATExemptionReason }),
                (L("_DataReader_InvoiceDataTable_ReferencesProject"), new List<DBColumn> { BuyerOrderReferenceId, SalesOrderReferenceId, ContractReferenceId, ProjectReference, AccountingAccount, PaymentReference }),
                (L("_DataReader_InvoiceDataTable_DeliveryAddress"), new List<DBColumn> { ActualDeliveryDate, BillingSpecifiedPeriodStartDate, BillingSpecifiedPeriodEndDate, ShipToPartyName, ShipToAddress, BillingAddress }),
                (L("_DataReader_InvoiceDataTable_Document"), new List<DBColumn> { FolderPath, FileName, FilePath, ProcessedDate, FileHash, PdfFile, XmlFile }),
            };
        }
    }
}
