/*
 * Turns filter criteria into localized text for the profile settings view: grid rows, short
 * summaries and plain-text sentences. Property, operator and period names come from UIStrings
 * keys, and fall back to the enum name when no key is mapped. GetValueDisplay picks the value text
 * from whichever settings object a criterion carries, and the describe methods put the property
 * name, the operator name and that value together. Group numbers for rows and counts come from
 * FilterEvaluator.CalculateDisplayGroupIndices, and BuildPlainTextLines hands DescribeForPlainText
 * and localized phrases to FilterPlainText.BuildLines.
 */
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using AutomaticZugferdGenerator.Localization;
using MelroLia;

namespace AutomaticZugferdGenerator.Views.ProfileSettings;

public static class FilterCriteriaDisplayHelper
{
    public enum Group { File, Recipient, References, InvoiceData, Text }

    /// <summary>
    /// Display order is Recipient, References, InvoiceData, Text, File, which is not the enum's
    /// declaration order. The groups hold sixteen properties in total, and each property appears in
    /// exactly one group.
    /// </summary>
    public static IReadOnlyList<(Group Group, FilterProperty[] Properties)> PropertyGroups { get; } =
        new (Group, FilterProperty[])[]
        {
            (Group.Recipient,   new[] { FilterProperty.InvoiceBuyerName, FilterProperty.InvoiceBuyerCountry, FilterProperty.InvoiceBuyerVatId }),
            (Group.References,  new[] { FilterProperty.InvoiceBuyerReference, FilterProperty.InvoiceBuyerOrderReferenceId, FilterProperty.InvoiceContractReferenceId, FilterProperty.InvoiceSpecifiedProcuringProjectId }),
            (Group.InvoiceData, new[] { FilterProperty.InvoiceAmount, FilterProperty.InvoiceType, FilterProperty.InvoiceDate }),
            (Group.Text,        new[] { FilterProperty.DocumentText }),
            (Group.File,        new[] { FilterProperty.FileName, FilterProperty.FilePath, FilterProperty.FileDateModified, FilterProperty.FileDateCreated, FilterProperty.FileSize }),
        };

    /// <summary>
    /// The discard arm handles InvoiceData as well as any value not listed above.
    /// </summary>
    public static string GetGroupHeader(Group group) => group switch
    {
        Group.File        => UIStrings.Get("ProfileSettings.Display.Property.File"),
        Group.Recipient   => UIStrings.Get("ProfileSettings.Display.Property.Recipient"),
        Group.References  => UIStrings.Get("ProfileSettings.Display.Property.References"),
        Group.Text        => UIStrings.Get("ProfileSettings.Display.Property.Text"),
        _                 => UIStrings.Get("ProfileSettings.Display.Property.InvoiceData"),
    };

    /// <summary>
    /// A property without a mapped key shows its raw enum identifier until a key is added here.
    /// </summary>
    public static string GetPropertyName(FilterProperty prop) => prop switch
    {
        FilterProperty.FileName         => UIStrings.Get("ProfileSettings.Prop.FileName"),
        FilterProperty.FilePath         => UIStrings.Get("ProfileSettings.Prop.FilePath"),
        FilterProperty.FileSize         => UIStrings.Get("ProfileSettings.Prop.FileSize"),
        FilterProperty.FileDateModified => UIStrings.Get("ProfileSettings.Prop.ModificationDate"),
        FilterProperty.FileDateCreated     => UIStrings.Get("ProfileSettings.Prop.CreationDate"),
        FilterProperty.InvoiceBuyerVatId   => UIStrings.Get("ProfileSettings.Prop.RecipientEmail"),
        FilterProperty.InvoiceBuyerName    => UIStrings.Get("ProfileSettings.Prop.RecipientName"),
        FilterProperty.InvoiceBuyerCountry => UIStrings.Get("ProfileSettings.Prop.RecipientAddress"),
        FilterProperty.InvoiceAmount    => UIStrings.Get("ProfileSettings.Prop.InvoiceAmount"),
        FilterProperty.InvoiceBuyerReference       => UIStrings.Get("ProfileSettings.Prop.Reference1"),
        FilterProperty.InvoiceBuyerOrderReferenceId       => UIStrings.Get("ProfileSettings.Prop.Reference2"),
        FilterProperty.InvoiceContractReferenceId       => UIStrings.Get("ProfileSettings.Prop.Reference4"),
        FilterProperty.InvoiceSpecifiedProcuringProjectId       => UIStrings.Get("ProfileSettings.Prop.Reference5"),
        FilterProperty.InvoiceDate      => UIStrings.Get("ProfileSettings.Prop.InvoiceDate"),
        FilterProperty.InvoiceType      => UIStrings.Get("ProfileSettings.Prop.InvoiceType"),
        FilterProperty.DocumentText     => UIStrings.Get("ProfileSettings.Prop.DocumentText"),
        _                               => prop.ToString(),
    };

    /// <summary>
    /// Several operators share a key: IsEqualTo, Equals and Is all show the Equal text,
    /// DoesNotEqual, NotEquals and IsNot show Unequal, and Between and DateBetween show the same
    /// Between text.
    /// </summary>
    public static string GetOperatorName(FilterOperator op) => op switch
    {
        FilterOperator.IsEqualTo      => UIStrings.Get("ProfileSettings.Op.Equal"),
        FilterOperator.DoesNotEqual    => UIStrings.Get("ProfileSettings.Op.Unequal"),
        FilterOperator.Equals or FilterOperator.Is => UIStrings.Get("ProfileSettings.Op.Equal"),
        FilterOperator.NotEquals or FilterOperator.IsNot => UIStrings.Get("ProfileSettings.Op.Unequal"),
        FilterOperator.Contains     => UIStrings.Get("ProfileSettings.Op.Contains"),
        FilterOperator.DoesNotContain => UIStrings.Get("ProfileSettings.Op.NotContains"),
        FilterOperator.IsEmpty      => UIStrings.Get("ProfileSettings.Op.IsEmpty"),
        FilterOperator.IsNotEmpty   => UIStrings.Get("ProfileSettings.Op.IsNotEmpty"),
        FilterOperator.GreaterThan  => UIStrings.Get("ProfileSettings.Op.GraterThen"),
        FilterOperator.LessThan    => UIStrings.Get("ProfileSettings.Op.LessThen"),
        FilterOperator.StartsWith   => UIStrings.Get("ProfileSettings.Op.StartsWith"),
        FilterOperator.EndsWith     => UIStrings.Get("ProfileSettings.Op.EndsWith"),
        FilterOperator.MatchesRegex => UIStrings.Get("ProfileSettings.Op.MatchesRegex"),
        FilterOperator.FuzzyMatches => UIStrings.Get("ProfileSettings.Op.FuzzyMatches"),
        FilterOperator.GraterEqualThen => UIStrings.Get("ProfileSettings.Op.GraterEqualThen"),
        FilterOperator.LessEqualThen   => UIStrings.Get("ProfileSettings.Op.LessEqualThen"),
        FilterOperator.Between       => UIStrings.Get("ProfileSettings.Op.Between"),
        FilterOperator.OlderThan   => UIStrings.Get("ProfileSettings.Op.OlderThan"),
        FilterOperator.NewerThan    => UIStrings.Get("ProfileSettings.Op.NewerThan"),
        FilterOperator.DateBetween  => UIStrings.Get("ProfileSettings.Op.Between"),
        _                           => op.ToString(),
    };

    public static string GetPeriodName(DateFilter.Periods period) => period switch
    {
        DateFilter.Periods.Day   => UIStrings.Get("ProfileSettings.Filter.Date.Days"),
        DateFilter.Periods.Week  => UIStrings.Get("ProfileSettings.Filter.Date.Weeks"),
        DateFilter.Periods.Month => UIStrings.Get("ProfileSettings.Filter.Date.Months"),
        DateFilter.Periods.Year  => UIStrings.Get("ProfileSettings.Filter.Date.Years"),
        _                        => period.ToString(),
    };

    /// <summary>
    /// The checks run in a fixed order, and the first match wins: invoice type, then date, size and
    /// number settings, then text. A criterion that carries both date and size settings therefore
    /// shows only the date part. Every path returns a non-null string.
    /// </summary>
    public static string GetValueDisplay(FilterCriteria c)
    {
        // A value of -1 yields an empty string, so callers show only the property and the
        // operator. Any other code is shown as its plain number.
        if (c.Property == FilterProperty.InvoiceType)
            return c.InvoiceTypeValue == -1 ? string.Empty : c.InvoiceTypeValue.ToString();

        if (c.DateSettings is { } ds)
        {
            // Relative dates show a count and a period, e.g. Value 3 with Period Month gives "3 "
            // followed by the localized Months text.
            if (c.Operator != FilterOperator.DateBetween)
                return $"{ds.Value} {GetPeriodName(ds.Period)}";

            // The d format uses the current culture's short date pattern for both ends of the
            // range.
            return $"{ds.DateFrom:d} - {ds.DateTo:d}";
        }

        if (c.SizeSettings is { } ss)
        {
            // Each size prints its Value and its Unit's string form. The second size is added only
            // for Between, giving "first - second".
            var first = $"{ss.Value1.Value} {ss.Value1.Unit}";
            return c.Operator == FilterOperator.Between
                ? $"{first} - {ss.Value2.Value} {ss.Value2.Unit}"
                : first;
        }

        if (c.NumberSettings is { } ns)
        {
            // Numbers use the current culture, so 1234.5 prints as "1234,5" under a German
            // culture.
            var first = ns.Value1.ToString(CultureInfo.CurrentCulture);
            return c.Operator == FilterOperator.Between
                ? $"{first} - {ns.Value2.ToString(CultureInfo.CurrentCulture)}"
                : first;
        }

        return c.TextValue ?? string.Empty;
    }

    /// <summary>
    /// Produces one row per criterion, in list order. Each row keeps the source criterion, so edits
    /// can go back to the FilterSet.
    /// </summary>
    public static System.Collections.Generic.List<FilterCriteriaRow> BuildRows(FilterSet filterSet)
    {
        var list = filterSet.Criteria;
        var groupIndices = FilterEvaluator.CalculateDisplayGroupIndices(list);

        // If the index list is shorter than the criteria list, the missing rows fall into group 0.
        // ConnectorIndex is 1 for Or and 0 for any other connector.
        return list.Select((c, index) => new FilterCriteriaRow
        {
            Source = c,
            Active = c.Active,
            Property = GetPropertyName(c.Property),
            Operator = GetOperatorName(c.Operator),
            ValueDisplay = GetValueDisplay(c),
            GroupIndex = index < groupIndices.Count ? groupIndices[index] : 0,
            IsFirstRow = index == 0,
            ConnectorIndex = c.Connector == FilterLogicConnector.Or ? 1 : 0,
        }).ToList();
    }

    /// <summary>
    /// The count is the highest group index plus one, so indices [0, 0, 1] give 2. Null or empty
    /// input returns 0 without calling the evaluator.
    /// </summary>
    public static int GetVisualGroupCount(System.Collections.Generic.List<FilterCriteria> criteria)
    {
        if (criteria == null || criteria.Count == 0) return 0;
        // DefaultIfEmpty keeps Max from throwing if the evaluator returns no indices.
        return FilterEvaluator.CalculateDisplayGroupIndices(criteria).DefaultIfEmpty(0).Max() + 1;
    }

    public static System.Collections.Generic.List<FilterPlainTextLine> BuildPlainTextLines(FilterSet filterSet)
    {
        // The localized phrases are read anew on each call, so the text follows the current UI
        // language.
        return FilterPlainText.BuildLines(filterSet, DescribeForPlainText, new FilterPlainTextTexts
        {
            NoCriteria = UIStrings.Get("ProfileSettings.FilterPlainText.NoCriteria"),
            OneGroup = UIStrings.Get("ProfileSettings.FilterPlainText.OneGroup"),
            SeveralGroups = UIStrings.Get("ProfileSettings.FilterPlainText.SeveralGroups"),
            Group = UIStrings.Get("ProfileSettings.FilterPlainText.Group"),
            OrGroup = UIStrings.Get("ProfileSettings.FilterPlainText.OrGroup"),
            And = UIStrings.Get("ProfileSettings.FilterPlainText.And"),
            Deactivated = UIStrings.Get("ProfileSettings.FilterPlainText.Deactivated"),
        });
    }

    /// <summary>
    /// Builds "property operator value". A value equal to the non-empty TextValue counts as text
    /// and is worded by DescribeTextReading. Other values, such as dates, sizes and numbers, are
    /// appended unchanged.
    /// </summary>
    public static string DescribeForPlainText(FilterCriteria c)
    {
        string value = GetValueDisplay(c) ?? string.Empty;
        bool isText = value.Length > 0 && value == (c.TextValue ?? string.Empty);
        string prefix = GetPropertyName(c.Property) + " " + GetOperatorName(c.Operator);
        // Operators with no value, such as IsEmpty, give only the prefix.
        if (value.Length == 0)
        {
            return prefix;
        }

        return prefix + " " + (isText ? DescribeTextReading(value) : value);
    }

    /// <summary>
    /// Passes the text to FilterValueReading.Describe together with three localized phrases for
    /// whole values and values with separators.
    /// </summary>
    public static string DescribeTextReading(string text)
    {
        return FilterValueReading.Describe(
            text,
            UIStrings.Get("ProfileSettings.FilterPlainText.Whole"),
            UIStrings.Get("ProfileSettings.FilterPlainText.WordWithSeparator"),
            UIStrings.Get("ProfileSettings.FilterPlainText.WholeWithSeparator"));
    }

    /// <summary>
    /// Values longer than 30 characters are cut to 29 characters plus "…", so a 45-character value
    /// becomes 30 characters.
    /// </summary>
    public static string DescribeShort(FilterCriteria c)
    {
        string value = GetValueDisplay(c) ?? string.Empty;
        const int MaxLength = 30;
        // isText is worked out before truncation, so a shortened text value is still recognized
        // and quoted.
        bool isText = value == (c.TextValue ?? string.Empty) && value.Length > 0;
        if (value.Length > MaxLength)
        {
            value = value.Substring(0, MaxLength - 1) + "…";
        }

        string prefix = GetPropertyName(c.Property) + " " + GetOperatorName(c.Operator);
        if (value.Length == 0)
        {
            return prefix;
        }

        // Only text values are wrapped in double quotes; numbers, sizes and dates stay bare.
        return prefix + " " + (isText ? "\"" + value + "\"" : value);
    }
}
