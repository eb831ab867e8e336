/*
 * Runs a profile's filter and turns its criteria and results into short readable English. Explain
 * builds FilterValues from the PDF path, the parsed invoice model and the first-page text, then
 * passes them to a fresh ProfileFilterEvaluator. Reason hands the report to FilterReasonBuilder,
 * with Describe as the formatter for each criterion and fixed phrases for the surrounding text.
 * Describe joins PropertyName, OperatorName and ValueText. Clone copies a FilterSet through a JSON
 * round trip.
 */
using System.Text.Json;
using System.Text.Json.Serialization;
using MelroLia;
using InvoiceCore;

namespace PrisaRel;

public static class ProfileFilter
{
    public static FilterEvaluationReport Explain(ProcessingProfile p, string pdfPath, InvoiceModel model, string pageOneText)
    {
        // p is dereferenced here, so it must not be null; only p.Filter takes part in the
        // evaluation.
        return new ProfileFilterEvaluator().Explain(p.Filter, FilterValues.From(pdfPath, model, pageOneText));
    }

    public static string Reason(FilterSet set, FilterEvaluationReport report)
    {
        return FilterReasonBuilder.Build(set, report, Describe, new FilterReasonTexts
        {
            Matched = "matched",
            MatchedGroup = "matched group",
            RowNotMet = "row not met",
            MoreRows = "{0} more",
            Group = "group",
        });
    }

    public static string Describe(FilterCriteria c)
    {
        string val = ValueText(c);
        // Quotes are used only when the value text is the raw TextValue. For example, buyer name
        // contains "ACME" is quoted, while amount is in range 10.00 … 20.00 is not. The check runs
        // before truncation, so a shortened text value keeps its quotes.
        bool valueIsText = val.Length > 0 && val == (c.TextValue ?? string.Empty);
        // For a value of 31 or more characters, the first 29 characters are kept and an ellipsis
        // is added, giving 30 characters.
        if (val.Length > 30) val = val.Substring(0, 29) + "…";   // truncate long values
        string desc = PropertyName(c.Property) + " " + OperatorName(c.Operator);
        return val.Length > 0 ? desc + " " + (valueIsText ? "\"" + val + "\"" : val) : desc;
    }

    public static string PropertyName(FilterProperty p) => p switch
    {
        FilterProperty.FilePath => "path",
        FilterProperty.FileName => "filename",
        FilterProperty.FileSize => "file size",
        FilterProperty.FileDateCreated => "date created",
        FilterProperty.FileDateModified => "date modified",
        FilterProperty.InvoiceBuyerId => "buyer id",
        FilterProperty.InvoiceBuyerName => "buyer name",
        FilterProperty.InvoiceBuyerCountry => "buyer country",
        FilterProperty.InvoiceBuyerReference => "buyer reference",
        FilterProperty.InvoiceBuyerOrderReferenceId => "order no",
        FilterProperty.InvoiceDate => "invoice date",
        FilterProperty.InvoiceAmount => "amount",
        FilterProperty.InvoiceType => "invoice type",
        FilterProperty.InvoiceContractReferenceId => "contract no",
        FilterProperty.InvoiceSpecifiedProcuringProjectId => "project no",
        FilterProperty.DocumentText => "text",
        _ => p.ToString(),
    };

    public static string OperatorName(FilterOperator op) => op switch
    {
        FilterOperator.Contains => "contains",
        FilterOperator.StartsWith => "starts with",
        FilterOperator.EndsWith => "ends with",
        FilterOperator.IsEqualTo => "is",
        FilterOperator.DoesNotEqual => "is not",
        FilterOperator.DoesNotContain => "does not contain",
        FilterOperator.InList => "is in list",
        FilterOperator.NotInList => "is not in list",
        FilterOperator.LessThan => "is smaller than",
        FilterOperator.GreaterThan => "is larger than",
        FilterOperator.Equals => "=",
        FilterOperator.NotEquals => "≠",
        FilterOperator.Between => "is in range",
        FilterOperator.NotInRange => "is not in range",
        FilterOperator.NewerThan => "in the past",
        FilterOperator.DateBetween => "is in range",
        FilterOperator.OlderThan => "not in the past",
        FilterOperator.NotInDateRange => "is not between",
        _ => op.ToString(),
    };

    /// <summary>
    /// The first case that applies wins: invoice type, then date, size and number settings, then
    /// plain text. An InvoiceTypeValue of -1 gives empty text, so Describe prints only the property
    /// and operator.
    /// </summary>
    public static string ValueText(FilterCriteria c)
    {
        if (c.Property == FilterProperty.InvoiceType)
            return c.InvoiceTypeValue != -1 ? c.InvoiceTypeValue.ToString() : string.Empty;
        // DateBetween shows both dates in the current culture's short date format. Any other date
        // operator shows the Value and Period fields separated by a space.
        if (c.DateSettings != null)
            return c.Operator == FilterOperator.DateBetween
                ? c.DateSettings.DateFrom.ToString("d") + " … " + c.DateSettings.DateTo.ToString("d")
                : c.DateSettings.Value + " " + c.DateSettings.Period;
        if (c.SizeSettings != null)
        {
            string s1 = c.SizeSettings.Value1.Value + " " + c.SizeSettings.Value1.Unit;
            return c.Operator == FilterOperator.Between
                ? s1 + " … " + c.SizeSettings.Value2.Value + " " + c.SizeSettings.Value2.Unit
                : s1;
        }
        // Amounts are shown with exactly two decimals, so 5 becomes 5.00 using the current
        // culture's decimal separator.
        if (c.NumberSettings != null)
            return c.Operator == FilterOperator.Between
                ? c.NumberSettings.Value1.ToString("0.00") + " … " + c.NumberSettings.Value2.ToString("0.00")
                : c.NumberSettings.Value1.ToString("0.00");
        return c.TextValue ?? string.Empty;
    }

    // Deep copy via JSON.
    private static readonly JsonSerializerOptions _json = new() { Converters = { new JsonStringEnumConverter() } };

    public static FilterSet Clone(FilterSet set)
    {
        // A null input returns a new empty FilterSet, and so does a null deserialization result.
        // Only members that System.Text.Json serializes are carried into the copy.
        if (set == null) return new FilterSet();
        return JsonSerializer.Deserialize<FilterSet>(JsonSerializer.Serialize(set, _json), _json) ?? new FilterSet();
    }
}
