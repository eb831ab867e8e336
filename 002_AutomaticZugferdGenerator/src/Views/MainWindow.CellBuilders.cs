/*
 * Builds the cell controls for the main window's columns. Each static factory returns an Avalonia
 * control whose text or fill is bound to a property path on the row's data context, so one factory
 * can serve many columns. Two of them wrap a TextBlock in a Border whose left edge line takes its
 * brush from a resource key, and a negative left margin pulls that line onto the cell boundary.
 */
using Avalonia;
using Avalonia.Controls;
using Avalonia.Controls.Shapes;
using Avalonia.Data;
using Avalonia.Layout;
using Avalonia.Markup.Xaml.MarkupExtensions;
using Avalonia.Media;
using AutomaticZugferdGenerator.ViewModels;

namespace AutomaticZugferdGenerator.Views;

public partial class MainWindow : Window
{
    public MainWindow()
    {
        InitializeComponent();
    }

    /// <summary>
    /// Text and tooltip share one path, so a value cut short by the ellipsis can still be read in
    /// full on hover.
    /// </summary>
    internal static Control CreateTrimmedTextCell(string path)
    {
        var textBlock = new TextBlock();
        textBlock.Bind(TextBlock.TextProperty, new Binding(path));
        textBlock.Bind(ToolTip.TipProperty, new Binding(path));
        textBlock.Margin = new Thickness(2, 2, 4, 2);
        textBlock.TextTrimming = TextTrimming.CharacterEllipsis;
        return textBlock;
    }

    internal static Control CreateSeparatedValueCell(string path, string separatorBrushKey)
    {
        var border = new Border();
        // A dynamic resource lookup updates the brush whenever the resource behind the key
        // changes, such as on a theme switch.
        border.Bind(Border.BorderBrushProperty, new DynamicResourceExtension(separatorBrushKey));
        border.BorderThickness = new Thickness(1, 0, 0, 0);
        border.Padding = new Thickness(6, 2, 6, 2);
        border.Margin = new Thickness(-2, 0, 0, 0);
        border.VerticalAlignment = VerticalAlignment.Stretch;

        var textBlock = new TextBlock();
        border.Child = textBlock;
        textBlock.Bind(TextBlock.TextProperty, new Binding(path));
        textBlock.TextAlignment = TextAlignment.Right;
        // Right alignment lines up numbers in a column, and 0.6 opacity marks the value as
        // secondary.
        textBlock.Opacity = 0.6;
        return border;
    }

    internal static Control CreateHighlightedTextCell(string path, string separatorBrushKey, string foregroundBrushKey)
    {
        var border = new Border();
        border.Bind(Border.BorderBrushProperty, new DynamicResourceExtension(separatorBrushKey));
        border.BorderThickness = new Thickness(1, 0, 0, 0);
        border.Padding = new Thickness(6, 2, 4, 2);
        border.Margin = new Thickness(-2, 0, 0, 0);
        border.VerticalAlignment = VerticalAlignment.Stretch;

        var textBlock = new TextBlock();
        border.Child = textBlock;
        textBlock.Bind(TextBlock.TextProperty, new Binding(path));
        textBlock.Bind(ToolTip.TipProperty, new Binding(path));
        textBlock.TextTrimming = TextTrimming.CharacterEllipsis;
        // The text colour also comes from a resource key, so the highlight follows resource
        // changes as well.
        textBlock.Bind(TextBlock.ForegroundProperty, new DynamicResourceExtension(foregroundBrushKey));
        return border;
    }

    internal static Control CreateColorSwatchCell(string fillPath)
    {
        var rectangle = new Rectangle();
        // The bound value is used as the rectangle's fill, so the path should yield a brush.
        rectangle.Bind(Shape.FillProperty, new Binding(fillPath));
        return rectangle;
    }

    /// <summary>
    /// Has the same dimmed, right-aligned text as the separated cell, with no border or dividing
    /// line.
    /// </summary>
    internal static Control CreateMutedValueCell(string path)
    {
        var textBlock = new TextBlock();
        textBlock.Bind(TextBlock.TextProperty, new Binding(path));
        textBlock.TextAlignment = TextAlignment.Right;
        textBlock.Opacity = 0.6;
        textBlock.Margin = new Thickness(6, 2, 2, 2);
        return textBlock;
    }
}
