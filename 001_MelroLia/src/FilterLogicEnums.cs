using System.Diagnostics.CodeAnalysis;

namespace MelroLia
{
    /// <summary>
    /// Logical connector in filter rule DNF evaluation.
    /// </summary>
    public enum FilterLogicConnector { And = 0, Or = 1 }

    /// <summary>
    /// Operator for filter rule evaluation.
    /// </summary>
    public enum FilterOperator
    {
        Contains, DoesNotContain, IsEqualTo, DoesNotEqual,
        StartsWith, DoesNotStartWith, EndsWith, DoesNotEndWith,
        LessThan, GreaterThan, Equals, NotEquals,
        // Range operator: compares the value numerically against two thresholds.
        Between,
        OlderThan,
        NewerThan,
        DateBetween,
        Is,
        IsNot,
        // Used by PrisaRel's profile filter (ProfileFilter): value in / not in a list, outside a range.
        InList,
        NotInList,
        NotInRange,
        NotInDateRange,
        // Named by the GUI's filter editor and its operator names (FilterCriteriaEditWindow, FilterCriteriaDisplayHelper).
        IsEmpty,
        IsNotEmpty,
        MatchesRegex,
        FuzzyMatches,
        GraterEqualThen,
        LessEqualThen,
    }

    /// <summary>
    /// Representable types for filter rule on file metadata.
    /// A file property filter is a filter rule which decides with file metadata to evaluate to true or false for an input file.
    /// </summary>
    public enum FilterProperty
    {
        // Layer 1: File metadata (string)
        FilePath,
        FileName,
        // Layer 1: File metadata (DateTime) 
        FileDateCreated,
        FileDateModified,
        // Layer 1: File metadata (Int64)
        FileSize,

        // Layer 2: Invoice facts (string)
        InvoiceBuyerId,
        InvoiceBuyerName,
        InvoiceSellerId,
        InvoiceSellerName,
        InvoiceIssuer,
        InvoiceBuyerReference,
        InvoiceBuyerOrderReferenceId,
        InvoiceAccountingAccount,
        InvoiceContractReferenceId,
        InvoiceSpecifiedProcuringProjectId,
        // Layer 2: Invoice facts (DateTime)
        InvoiceDate,
        // Layer 2: Invoice facts (numeric)
        InvoiceType,
        InvoiceAmount,

        // Layer 3: Validation result
        ValidationStatus,
        ValidationRule,

        // Layer 2: Invoice facts (string)
        InvoiceBuyerCountry,     // ISO 3166-1 alpha-2 code (e.g., "DE")

        // Layer 1: File metadata
        DocumentText,

        // Layer 2: Invoice facts (string)
        InvoiceSellerVatId,
        InvoiceBuyerVatId,
        InvoicePayeeIban,
    }
}
