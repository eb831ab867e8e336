/*
 * Builds table cell controls in code: cells with a left separator line, dimmed right-aligned text,
 * colour-marker rectangles and two-line cells with a tooltip. Text, fill, visibility and tooltip
 * bind to property paths on the data context the control receives. Brushes come from resource
 * keys. CreateSeparatedCell is the base that the dim and two-line cells wrap as their border.
 */
using System.Runtime.CompilerServices;
using System.Text.Json;
using Avalonia;
using Avalonia.Controls;
using Avalonia.Controls.ApplicationLifetimes;
using Avalonia.Data;
using Avalonia.Interactivity;
using Avalonia.Layout;
using Avalonia.Media;
using Avalonia.Media.Immutable;
using Avalonia.Platform.Storage;
using AutomaticZugferdGenerator.ViewModels;
using InvoiceCore;
using Avalonia.Controls.Shapes;

namespace AutomaticZugferdGenerator.Views;

public partial class MainWindow : Window
{
    private static Border CreateSeparatedCell(object separatorBrushKey, Thickness padding)
    {
        // The 1-pixel left border draws the separator, and the -2 left margin pulls each cell into
        // its left neighbour's space.
        var border = new Border
        {
            BorderThickness = new Thickness(1, 0, 0, 0),
            Padding = padding,
            Margin = new Thickness(-2, 0, 0, 0),
            VerticalAlignment = VerticalAlignment.Stretch
        };
        // Binding to the resource observable, not a one-time lookup, lets the separator brush
        // follow later changes to that resource.
        border.Bind(Border.BorderBrushProperty, border.GetResourceObservable(separatorBrushKey));
        return border;
    }

    private static TextBlock CreateDimText(string textPath)
    {
        var textBlock = new TextBlock();
        textBlock.Bind(TextBlock.TextProperty, new Binding(textPath));
        textBlock.TextAlignment = TextAlignment.Right;
        // Opacity 0.6 dims the text against its normal foreground.
        textBlock.Opacity = 0.6;
        return textBlock;
    }

    private static Border CreateSeparatedDimCell(string textPath, object separatorBrushKey)
    {
        var border = CreateSeparatedCell(separatorBrushKey, new Thickness(6, 2, 6, 2));
        border.Child = CreateDimText(textPath);
        return border;
    }

    private static TextBlock CreateDimTextCell(string textPath)
    {
        var textBlock = CreateDimText(textPath);
        // Sets the same left and vertical spacing as the padding of CreateSeparatedDimCell, but 2
        // instead of 6 on the right, for use without a separator.
        textBlock.Margin = new Thickness(6, 2, 2, 2);
        return textBlock;
    }

    private static Rectangle CreateColorMarker(string fillPath)
    {
        var rectangle = new Rectangle();
        rectangle.Bind(Shape.FillProperty, new Binding(fillPath));
        return rectangle;
    }

    private static Border CreateTwoLineCell(
        object separatorBrushKey,
        string toolTipPath,
        string primaryTextPath,
        object primaryForegroundKey,
        string secondaryTextPath,
        string secondaryVisiblePath,
        object secondaryForegroundKey)
    {
        var border = CreateSeparatedCell(separatorBrushKey, new Thickness(6, 2, 4, 2));

        var panel = new StackPanel
        {
            Background = new ImmutableSolidColorBrush(0x00FFFFFFu)
        };
        panel.Bind(ToolTip.TipProperty, new Binding(toolTipPath));
        border.Child = panel;

        var primary = new TextBlock();
        panel.Children.Add(primary);
        primary.Bind(TextBlock.TextProperty, new Binding(primaryTextPath));
        primary.TextTrimming = TextTrimming.CharacterEllipsis;
        primary.Bind(TextBlock.ForegroundProperty, primary.GetResourceObservable(primaryForegroundKey));

        var secondary = new TextBlock();
        panel.Children.Add(secondary);
        secondary.Bind(TextBlock.TextProperty, new Binding(secondaryTextPath));
        // When the bound value is false the second line is hidden and the cell shows one line.
        secondary.Bind(Visual.IsVisibleProperty, new Binding(secondaryVisiblePath));
        secondary.TextTrimming = TextTrimming.CharacterEllipsis;
        secondary.Bind(TextBlock.ForegroundProperty, secondary.GetResourceObservable(secondaryForegroundKey));

        return border;
    }
}
