using System;

namespace MelroLia
{
    /// <summary>
    /// Represents a single filter condition.
    /// </summary>
    public class FilterCriteria
    {
        #region Properties
        /// <summary>
        /// Gets or sets the unique identifier for this filter criterion.
        /// </summary>
        /// <value>A unique identifier. Defaults to a new GUID.</value>
        public Guid Id { get; set; } = Guid.NewGuid();

        /// <summary>
        /// Gets or sets a value indicating whether this filter criterion is active.
        /// </summary>
        /// <value><c>true</c> if the criterion is active; otherwise, <c>false</c>. Defaults to <c>true</c>.</value>
        public bool Active { get; set; } = true;

        /// <summary>
        /// Gets or sets the connector used to combine this criterion with the previous one.
        /// </summary>
        /// <value>The logical connector. Defaults to <see cref="FilterLogicConnector.And"/>.</value>
        public FilterLogicConnector Connector { get; set; }

        /// <summary>
        /// Gets or sets the property that this filter applies to.
        /// </summary>
        /// <value>The filter property. Defaults to <see cref="FilterProperty.InvoiceSellerName"/>.</value>
        public FilterProperty Property { get; set; } = FilterProperty.InvoiceSellerName;

        /// <summary>
        /// Gets or sets the operator used for comparison.
        /// </summary>
        /// <value>The filter operator.</value>
        public FilterOperator Operator { get; set; }

        /// <summary>
        /// Gets or sets the text value to compare against.
        /// </summary>
        /// <value>The text value. Defaults to <see cref="string.Empty"/>.</value>
        public string TextValue { get; set; } = string.Empty;

        /// <summary>
        /// Gets or sets the invoice type value to compare against.
        /// </summary>
        /// <value>The invoice type. Defaults to <c>-1</c> (unset).</value>
        public int InvoiceTypeValue { get; set; } = -1;

        /// <summary>
        /// Gets or sets a value indicating whether leading and trailing spaces are considered in comparisons.
        /// </summary>
        /// <value><c>true</c> to consider spaces; otherwise, <c>false</c>.</value>
        public bool EvaluateLeadingAndTrailingSpaces { get; set; }

        /// <summary>
        /// Gets or sets the date filter settings when the property is a date.
        /// </summary>
        /// <value>The date filter settings.</value>
        public DateFilter DateSettings { get; set; }

        /// <summary>
        /// Gets or sets the file size filter settings when the property is a size.
        /// </summary>
        /// <value>The file size filter settings.</value>
        public FileSizeFilter SizeSettings { get; set; }

        /// <summary>
        /// Gets or sets the numeric filter settings when the property is a number.
        /// </summary>
        /// <value>The number filter settings.</value>
        public FilterNumberSettings NumberSettings { get; set; }

        /// <summary>
        /// Gets or sets the validation status value to compare against when the property is <see cref="FilterProperty.ValidationStatus"/>.
        /// </summary>
        /// <value>The validation status, or <c>null</c> when unset.</value>
        public ValidationStatus? ValidationStatusValue { get; set; }
        #endregion

        /// <summary>
        /// Returns a string that represents the current object.
        /// </summary>
        /// <returns>A string that represents the current object.</returns>
        public override string ToString() => $"{Property} {Operator} { GetValueDisplayText()}";

        /// <summary>
        /// Returns a display-friendly representation of the filter value.
        /// </summary>
        /// <returns>A display string for the configured value.</returns>
        public string GetValueDisplayText()
        {
            if (Property == FilterProperty.InvoiceType)
                return InvoiceTypeValue.ToString();

            if (Property == FilterProperty.ValidationStatus)
                return ValidationStatusValue?.ToString() ?? string.Empty;

            if (NumberSettings != null)
                return NumberSettings.ToString();

            if (SizeSettings != null)
                return $"{SizeSettings.Value1.Value} {SizeSettings.Value1.Unit}";

            if (DateSettings != null)
                return $"{DateSettings.Value} {DateSettings.Period}";

            return TextValue;
        }
    }
}
