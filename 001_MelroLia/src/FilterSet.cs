/*
 * Holds a list of filter criteria plus a set-wide logic mode, and upgrades an older flat JSON
 * layout into that list. Private properties bound to the old JSON keys receive the flat values,
 * and each is paired by name with a Json.NET-style ShouldSerialize method that returns false.
 * After Json.NET fills the object, OnDeserialized converts those values into FilterCriteria
 * through AddText, AddDate, AddSize and AddType, but only when no criteria came in.
 * MigrateLogicMode is a separate step that turns a set-wide Or into per-criterion Or connectors.
 */
using Newtonsoft.Json;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Runtime.Serialization;

namespace MelroLia
{
    public class FilterSet
    {
        /// <summary>
        /// Set-wide combining mode, which MigrateLogicMode folds into per-criterion connectors. And
        /// is 0, so it is the default for a new set and for JSON without a value.
        /// </summary>
        public enum LogicMode
        {
            And = 0,
            Or = 1
        }

        /// <summary>
        /// Starts as an empty list, so a new set can be counted and queried at once. A JSON null
        /// here becomes null, which OnDeserialized replaces with a new list.
        /// </summary>
        public List<FilterCriteria> Criteria { get; set; } = new List<FilterCriteria>();

        public FilterSet()
        {
        }

        public FilterSet.LogicMode Logic { get; set; }

        /// <summary>
        /// Example: Logic Or with criteria A, B, C sets the connectors of B and C to Or, leaves A's
        /// connector as it is, and switches Logic to And. A second call returns at once because
        /// Logic is then And. With a null list or fewer than two criteria, the method returns
        /// before touching Logic, so the set stays Or.
        /// </summary>
        public void MigrateLogicMode()
        {
            if (this.Logic != FilterSet.LogicMode.Or || this.Criteria == null || this.Criteria.Count <= 1)
                return;
            // Starts at 1 because the first criterion has nothing before it to connect to.
            for (int index = 1; index < this.Criteria.Count; ++index)
                this.Criteria[index].Connector = FilterLogicConnector.Or;
            this.Logic = FilterSet.LogicMode.And;
        }

        /// <summary>
        /// Counts only criteria whose Active flag is set; inactive ones stay in the list but are
        /// ignored here. Criteria must be non-null.
        /// </summary>
        public int GetActiveFilterCount() => this.Criteria.Count<FilterCriteria>(c => c.Active);

        public bool HasActiveFilters() => this.Criteria.Any<FilterCriteria>(c => c.Active);

        /// <summary>
        /// Built from two localized strings around the active count. For example, 2 active out of 5
        /// criteria puts 2 in the parentheses.
        /// </summary>
        public override string ToString() => $"{MelroLia.Strings.FilterSet_ToString_FILTER_} ({this.GetActiveFilterCount()} {MelroLia.Strings.FilterSet_ToString_criteria})";

        /// <summary>
        /// These private properties exist only to receive the old flat JSON keys. Each pair without
        /// and with the DNC suffix becomes a Contains or a DoesNotContain criterion on the same
        /// property.
        /// </summary>
        [JsonProperty("FILE_Path")]
        private string _legacyFilePath { get; set; }

        [JsonProperty("FILE_PathDNC")]
        private string _legacyFilePathDNC { get; set; }

        [JsonProperty("FILE_Name")]
        private string _legacyFileName { get; set; }

        [JsonProperty("FILE_NameDNC")]
        private string _legacyFileNameDNC { get; set; }

        [JsonProperty("FILE_DateCreated")]
        private DateFilter _legacyFileDateCreated { get; set; }

        [JsonProperty("FILE_DateModified")]
        private DateFilter _legacyFileDateModified { get; set; }

        [JsonProperty("FILE_Size")]
        private FileSizeFilter _legacyFileSize { get; set; }

        /// <summary>
        /// One spaces flag covers all file text fields, and the invoice flag at
        /// INVOICE_EvaluateLeadingAndTrailingSpaces covers all invoice text fields; each created
        /// text criterion copies the matching flag.
        /// </summary>
        [JsonProperty("FILE_EvaluateLeadingAndTrailingSpaces")]
        private bool _legacyFileSpaces { get; set; }

        [JsonProperty("INVOICE_BuyerId")]
        private string _legacyBuyerId { get; set; }

        [JsonProperty("INVOICE_BuyerIdDNC")]
        private string _legacyBuyerIdDNC { get; set; }

        [JsonProperty("INVOICE_BuyerName")]
        private string _legacyBuyerName { get; set; }

        [JsonProperty("INVOICE_BuyerNameDNC")]
        private string _legacyBuyerNameDNC { get; set; }

        [JsonProperty("INVOICE_SellerId")]
        private string _legacySellerId { get; set; }

        [JsonProperty("INVOICE_SellerIdDNC")]
        private string _legacySellerIdDNC { get; set; }

        [JsonProperty("INVOICE_SellerName")]
        private string _legacySellerName { get; set; }

        [JsonProperty("INVOICE_SellerNameDNC")]
        private string _legacySellerNameDNC { get; set; }

        [JsonProperty("INVOICE_Issuer")]
        private string _legacyIssuer { get; set; }

        [JsonProperty("INVOICE_IssuerDNC")]
        private string _legacyIssuerDNC { get; set; }

        [JsonProperty("INVOICE_BuyerReference")]
        private string _legacyBuyerReference { get; set; }

        [JsonProperty("INVOICE_BuyerReferenceDNC")]
        private string _legacyBuyerReferenceDNC { get; set; }

        [JsonProperty("INVOICE_BuyerOrderReferenceId")]
        private string _legacyBuyerOrderReferenceId { get; set; }

        [JsonProperty("INVOICE_BuyerOrderReferenceIdDNC")]
        private string _legacyBuyerOrderReferenceIdDNC { get; set; }

        [JsonProperty("INVOICE_AccountingAccount")]
        private string _legacyAccountingAccount { get; set; }

        [JsonProperty("INVOICE_AccountingAccountDNC")]
        private string _legacyAccountingAccountDNC { get; set; }

        [JsonProperty("INVOICE_ContractReferenceId")]
        private string _legacyContractReferenceId { get; set; }

        [JsonProperty("INVOICE_ContractReferenceIdDNC")]
        private string _legacyContractReferenceIdDNC { get; set; }

        [JsonProperty("INVOICE_SpecifiedProcuringProjectId")]
        private string _legacyProjectId { get; set; }

        [JsonProperty("INVOICE_SpecifiedProcuringProjectIdDNC")]
        private string _legacyProjectIdDNC { get; set; }

        /// <summary>
        /// Holds an integer type code in which -1 means no type filter, as checked in AddType.
        /// </summary>
        [JsonProperty("INVOICE_Type")]
        private InvoiceTypeFilter _legacyInvoiceType { get; set; }

        [JsonProperty("INVOICE_Date")]
        private DateFilter _legacyInvoiceDate { get; set; }

        [JsonProperty("INVOICE_EvaluateLeadingAndTrailingSpaces")]
        private bool _legacyInvoiceSpaces { get; set; }

        /// <summary>
        /// One method per legacy property, named after it, and each returns false.
        /// </summary>
        private bool ShouldSerialize_legacyFilePath() => false;
        private bool ShouldSerialize_legacyFilePathDNC() => false;
        private bool ShouldSerialize_legacyFileName() => false;
        private bool ShouldSerialize_legacyFileNameDNC() => false;
        private bool ShouldSerialize_legacyFileDateCreated() => false;
        private bool ShouldSerialize_legacyFileDateModified() => false;
        private bool ShouldSerialize_legacyFileSize() => false;
        private bool ShouldSerialize_legacyFileSpaces() => false;
        private bool ShouldSerialize_legacyBuyerId() => false;
        private bool ShouldSerialize_legacyBuyerIdDNC() => false;
        private bool ShouldSerialize_legacyBuyerName() => false;
        private bool ShouldSerialize_legacyBuyerNameDNC() => false;
        private bool ShouldSerialize_legacySellerId() => false;
        private bool ShouldSerialize_legacySellerIdDNC() => false;
        private bool ShouldSerialize_legacySellerName() => false;
        private bool ShouldSerialize_legacySellerNameDNC() => false;
        private bool ShouldSerialize_legacyIssuer() => false;
        private bool ShouldSerialize_legacyIssuerDNC() => false;
        private bool ShouldSerialize_legacyBuyerReference() => false;
        private bool ShouldSerialize_legacyBuyerReferenceDNC() => false;
        private bool ShouldSerialize_legacyBuyerOrderReferenceId() => false;
        private bool ShouldSerialize_legacyBuyerOrderReferenceIdDNC() => false;
        private bool ShouldSerialize_legacyAccountingAccount() => false;
        private bool ShouldSerialize_legacyAccountingAccountDNC() => false;
        private bool ShouldSerialize_legacyContractReferenceId() => false;
        private bool ShouldSerialize_legacyContractReferenceIdDNC() => false;
        private bool ShouldSerialize_legacyProjectId() => false;
        private bool ShouldSerialize_legacyProjectIdDNC() => false;
        private bool ShouldSerialize_legacyInvoiceType() => false;
        private bool ShouldSerialize_legacyInvoiceDate() => false;
        private bool ShouldSerialize_legacyInvoiceSpaces() => false;

        /// <summary>
        /// Runs after Json.NET has populated the object, so both Criteria and the legacy properties
        /// already hold their JSON values.
        /// </summary>
        [OnDeserialized]
        private void OnDeserialized(StreamingContext context)
        {
            // A non-empty criteria list wins outright, and any legacy keys in the same JSON are
            // then discarded.
            if (this.Criteria != null && this.Criteria.Count > 0)
                return;
            if (this.Criteria == null)
                this.Criteria = new List<FilterCriteria>();
            // The order of these calls fixes the order of the resulting criteria: file texts, then
            // invoice texts, each followed by its DNC counterpart, then the three dates, size and
            // type. Nothing here sets a Connector, so each new criterion keeps whatever
            // FilterCriteria gives it by default.
            this.AddText(this._legacyFilePath, FilterProperty.FilePath, false, this._legacyFileSpaces);
            this.AddText(this._legacyFilePathDNC, FilterProperty.FilePath, true, this._legacyFileSpaces);
            this.AddText(this._legacyFileName, FilterProperty.FileName, false, this._legacyFileSpaces);
            this.AddText(this._legacyFileNameDNC, FilterProperty.FileName, true, this._legacyFileSpaces);
            this.AddText(this._legacyBuyerId, FilterProperty.InvoiceBuyerId, false, this._legacyInvoiceSpaces);
            this.AddText(this._legacyBuyerIdDNC, FilterProperty.InvoiceBuyerId, true, this._legacyInvoiceSpaces);
            this.AddText(this._legacyBuyerName, FilterProperty.InvoiceBuyerName, false, this._legacyInvoiceSpaces);
            this.AddText(this._legacyBuyerNameDNC, FilterProperty.InvoiceBuyerName, true, this._legacyInvoiceSpaces);
            this.AddText(this._legacySellerId, FilterProperty.InvoiceSellerId, false, this._legacyInvoiceSpaces);
            this.AddText(this._legacySellerIdDNC, FilterProperty.InvoiceSellerId, true, this._legacyInvoiceSpaces);
            this.AddText(this._legacySellerName, FilterProperty.InvoiceSellerName, false, this._legacyInvoiceSpaces);
            this.AddText(this._legacySellerNameDNC, FilterProperty.InvoiceSellerName, true, this._legacyInvoiceSpaces);
            this.AddText(this._legacyIssuer, FilterProperty.InvoiceIssuer, false, this._legacyInvoiceSpaces);
            this.AddText(this._legacyIssuerDNC, FilterProperty.InvoiceIssuer, true, this._legacyInvoiceSpaces);
            this.AddText(this._legacyBuyerReference, FilterProperty.InvoiceBuyerReference, false, this._legacyInvoiceSpaces);
            this.AddText(this._legacyBuyerReferenceDNC, FilterProperty.InvoiceBuyerReference, true, this._legacyInvoiceSpaces);
            this.AddText(this._legacyBuyerOrderReferenceId, FilterProperty.InvoiceBuyerOrderReferenceId, false, this._legacyInvoiceSpaces);
            this.AddText(this._legacyBuyerOrderReferenceIdDNC, FilterProperty.InvoiceBuyerOrderReferenceId, true, this._legacyInvoiceSpaces);
            this.AddText(this._legacyAccountingAccount, FilterProperty.InvoiceAccountingAccount, false, this._legacyInvoiceSpaces);
            this.AddText(this._legacyAccountingAccountDNC, FilterProperty.InvoiceAccountingAccount, true, this._legacyInvoiceSpaces);
            this.AddText(this._legacyContractReferenceId, FilterProperty.InvoiceContractReferenceId, false, this._legacyInvoiceSpaces);
            this.AddText(this._legacyContractReferenceIdDNC, FilterProperty.InvoiceContractReferenceId, true, this._legacyInvoiceSpaces);
            this.AddText(this._legacyProjectId, FilterProperty.InvoiceSpecifiedProcuringProjectId, false, this._legacyInvoiceSpaces);
            this.AddText(this._legacyProjectIdDNC, FilterProperty.InvoiceSpecifiedProcuringProjectId, true, this._legacyInvoiceSpaces);
            this.AddDate(this._legacyFileDateCreated, FilterProperty.FileDateCreated);
            this.AddDate(this._legacyFileDateModified, FilterProperty.FileDateModified);
            this.AddDate(this._legacyInvoiceDate, FilterProperty.InvoiceDate);
            this.AddSize(this._legacyFileSize);
            this.AddType(this._legacyInvoiceType);
        }

        /// <summary>
        /// Skips null and empty values only. A value of a single space is not empty, so it becomes
        /// a criterion. doesNotContain selects DoesNotContain, otherwise Contains.
        /// </summary>
        private void AddText(string value, FilterProperty property, bool doesNotContain, bool evaluateSpaces)
        {
            if (string.IsNullOrEmpty(value))
                return;
            this.Criteria.Add(new FilterCriteria()
            {
                Property = property,
                Operator = doesNotContain ? FilterOperator.DoesNotContain : FilterOperator.Contains,
                TextValue = value,
                EvaluateLeadingAndTrailingSpaces = evaluateSpaces
            });
        }

        /// <summary>
        /// A missing filter or the None operator adds nothing. OlderThan and NewerThan map
        /// directly, and any other operator maps to DateBetween. The same DateFilter instance is
        /// stored as DateSettings, so its dates travel with the criterion.
        /// </summary>
        private void AddDate(DateFilter dateFilter, FilterProperty property)
        {
            if (dateFilter == null || dateFilter.Operator == DateFilter.ComparisonOperators.None)
                return;
            this.Criteria.Add(new FilterCriteria()
            {
                Property = property,
                Operator = dateFilter.Operator == DateFilter.ComparisonOperators.OlderThan ? FilterOperator.OlderThan : (dateFilter.Operator == DateFilter.ComparisonOperators.NewerThan ? FilterOperator.NewerThan : FilterOperator.DateBetween),
                DateSettings = dateFilter
            });
        }

        /// <summary>
        /// Same pattern as AddDate: LowerThan becomes LessThan, GreaterThan stays GreaterThan, and
        /// any other non-None operator becomes Between. The filter object itself is kept as
        /// SizeSettings.
        /// </summary>
        private void AddSize(FileSizeFilter sizeFilter)
        {
            if (sizeFilter == null || sizeFilter.Operator == FileSizeFilter.ComparisonOperators.None)
                return;
            this.Criteria.Add(new FilterCriteria()
            {
                Property = FilterProperty.FileSize,
                Operator = sizeFilter.Operator == FileSizeFilter.ComparisonOperators.LowerThan ? FilterOperator.LessThan : (sizeFilter.Operator == FileSizeFilter.ComparisonOperators.GreaterThan ? FilterOperator.GreaterThan : FilterOperator.Between),
                SizeSettings = sizeFilter
            });
        }

        /// <summary>
        /// Only -1 means no type filter. Any other code, including 0, adds an Is criterion carrying
        /// that code.
        /// </summary>
        private void AddType(InvoiceTypeFilter typeFilter)
        {
            if (typeFilter == null || typeFilter.InvoiceType == -1)
                return;
            this.Criteria.Add(new FilterCriteria()
            {
                Property = FilterProperty.InvoiceType,
                Operator = FilterOperator.Is,
                InvoiceTypeValue = typeFilter.InvoiceType
            });
        }
    }
}
