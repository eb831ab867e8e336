using Avalonia;
using Avalonia.Media;
using AutomaticZugferdGenerator.Localization;
using InvoiceCore;
using InvoiceRecognition;

namespace AutomaticZugferdGenerator.ViewModels;

/// <summary>One row of the recognition table: a field, its effective value and where it came from.</summary>
public sealed class FieldItem
{
    public required string Key { get; init; }
    public required string Label { get; init; }
    public required string Value { get; init; }
    public required ValueSource Source { get; init; }
    public required string SourceText { get; init; }
    public bool IsMissing { get; init; }

    /// <summary>Top-level row with child rows below.</summary>
    public bool IsGroup { get; init; }
    public bool Expanded { get; init; }

    /// <summary>Nested under an expanded group row.</summary>
    public bool IsChild { get; init; }

    public string LabelsText { get; set; } = string.Empty;

    /// <summary>Multi-row array details.</summary>
    public IReadOnlyList<ColumnItem> Columns { get; set; } = [];

    public string ColumnsNote { get; set; } = string.Empty;

    /// <summary>Expander glyph character.</summary>
    public string Glyph => Expanded ? "\uE70E" : "\uE70D";
    public Thickness Indent => IsChild ? new Thickness(14, 0, 0, 0) : default;

    /// <summary>Whether the field's label list can be edited.</summary>
    public bool CanEditLabels => ExtractionRules.HasLabels(Key);

    public string Where => IsMissing ? string.Empty
        : UIStrings.Format("FieldWhereFormat", Source.Page) + (Source.UserDefined ? " • " + UIStrings.Get("FieldUserDefined") : string.Empty);
    public string RectText => Source.HasBox
        ? $"({Source.X:0.0}, {Source.Y:0.0}, {Source.Width:0.0}x{Source.Height:0.0})"
        : "-";

    /// <summary>The field's documentation colour as a swatch; group rows use the group colour.</summary>
    public IBrush Brush => new SolidColorBrush(FieldCatalog.ColorOf(IsGroup ? "_groups" : Key));

    /// <summary>Only the invoice line table sets out its columns.</summary>
    public bool ShowColumns => Key == "LineNameHeader";
}
