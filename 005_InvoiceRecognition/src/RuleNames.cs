namespace InvoiceRecognition;

/// <summary>Where a label rule finds its value (LabelRule.Where, compared in lower case), and the buyer-address region key.</summary>
public static class VocabularyMatch
{
    /// <summary>The text after the label in its row (the default).</summary>
    public const string WhereBelow = "after";

    /// <summary>The word cluster of the label, the value beside it: what RulesBuilder's "right" rules mean.</summary>
    public const string WhereBelowLabel = "right";

    /// <summary>The words below the label.</summary>
    public const string WhereRightOfLabel = "rectangle";

    /// <summary>After the label, else the single value below it: what RulesBuilder's "below" rules mean (its ValueAtLabel).</summary>
    public const string WhereRectangle = "below";

    public const string WhereBuyerAddress = "BuyerName";
}

/// <summary>Column roles of the line-item table, as the reader keys its columns.</summary>
public static class ItemField
{
    public const string Position = "Pos";
    public const string Number = "Number";
    public const string Description = "Name";
    public const string Quantity = "Quantity";
    public const string Unit = "Unit";
    public const string UnitPrice = "UnitPrice";
    public const string LineTotal = "LineTotal";
    public const string TaxCategory = "TaxCategory";
    public const string TaxRate = "Vat";
}

public static class Amounts
{
    public static class DigitGroups
    {
        /// <summary>An amount with optional thousands separators and two decimals: 1.234,56 · 1,234.56 · 1234,56 · -12.</summary>
        public const string DenseNumberRegex = @"-?\d{1,3}(?:[.,' ]?\d{3})*(?:[.,]\d{1,2})?";
    }
}
