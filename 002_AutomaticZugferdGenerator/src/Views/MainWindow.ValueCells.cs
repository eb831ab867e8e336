/*
 * Builds the per-row value cells for the main window's table as static factory methods, one fresh
 * control tree per call, with no shared state between them. Each control binds by string path to a
 * property of the row's data context, so renaming a view-model property silently breaks only that
 * cell. Brushes taken through DynamicResourceExtension follow the current resource dictionary,
 * while the marker glyph keeps a fixed colour.
 */
using Avalonia;
using Avalonia.Controls;
using Avalonia.Controls.Shapes;
using Avalonia.Data;
using Avalonia.Layout;
using Avalonia.Markup.Xaml.MarkupExtensions;
using Avalonia.Media;
using Avalonia.Media.Immutable;

namespace AutomaticZugferdGenerator.Views;

public partial class MainWindow : Window
{
    /// <summary>
    /// Lays out a supplier row left to right, with a colour swatch, a marker glyph and the name.
    /// The swatch and marker are each hidden by their own bound flag, so the name may stand alone.
    /// </summary>
    private static Control BuildSupplierCell() => new StackPanel
    {
        Orientation = Orientation.Horizontal,
        Spacing = 5,
        Margin = new Thickness(12, 0, 0, 0),
        VerticalAlignment = VerticalAlignment.Center,
        Children =
        {
            new Border
            {
                // Fixed 12 by 12 size keeps the swatch square and equal across rows whatever the
                // text height.
                Width = 12, Height = 12,
                CornerRadius = new CornerRadius(2),
                [!Border.BackgroundProperty] = new Binding("FullMetalBinding"),
                [!Border.BorderBrushProperty] = new DynamicResourceExtension("AccentBorderBrush"),
                BorderThickness = new Thickness(1),
                VerticalAlignment = VerticalAlignment.Center,
                [!Visual.IsVisibleProperty] = new Binding("HasSupplierColor"),
            },
            new TextBlock
            {
                Text = "▼",
                Foreground = new ImmutableSolidColorBrush(0xFFE6A23Cu),
                FontSize = 13,
                VerticalAlignment = VerticalAlignment.Center,
                [!Visual.IsVisibleProperty] = new Binding("FullMetalActive"),
                [!ToolTip.TipProperty] = new Binding("PatchPath"),
            },
            new TextBlock
            {
                [!TextBlock.TextProperty] = new Binding("SupplierName"),
                VerticalAlignment = VerticalAlignment.Center,
                TextTrimming = TextTrimming.CharacterEllipsis,
            },
        }
    };

    /// <summary>
    /// Carries no child and only paints the themed panel brush.
    /// </summary>
    private static Control BuildPanelBackground() => new Border
    {
        [!Border.BackgroundProperty] = new DynamicResourceExtension("PanelBackgroundBrush"),
    };

    private static Control BuildColorSwatch() => new Rectangle
    {
        [!Shape.FillProperty] = new Binding("FullMetalBinding"),
    };

    private static Control BuildUserInputCell() => new TextBlock
    {
        [!TextBlock.TextProperty] = new Binding("UserInput"),
        TextAlignment = TextAlignment.Right,
        Opacity = 0.6,
        Margin = new Thickness(6, 2, 2, 2),
    };

    /// <summary>
    /// Binding the tooltip to the same value as the text shows the full string when the ellipsis
    /// trims it.
    /// </summary>
    private static Control BuildDefaultValueCell() => new TextBlock
    {
        [!TextBlock.TextProperty] = new Binding("DefaultValue"),
        [!ToolTip.TipProperty] = new Binding("DefaultValue"),
        Margin = new Thickness(2, 2, 4, 2),
        TextTrimming = TextTrimming.CharacterEllipsis,
    };

    private static Control BuildUserInputBorderCell() => new Border
    {
        [!Border.BorderBrushProperty] = new DynamicResourceExtension("AccentBorderBrush"),
        BorderThickness = new Thickness(1, 0, 0, 0),
        Padding = new Thickness(6, 2, 6, 2),
        Margin = new Thickness(-2, 0, 0, 0),
        VerticalAlignment = VerticalAlignment.Stretch,
        Child = new TextBlock
        {
            [!TextBlock.TextProperty] = new Binding("UserInputText"),
            TextAlignment = TextAlignment.Right,
            Opacity = 0.6,
        },
    };

    private static Control BuildEffectiveValueCell() => new TextBlock
    {
        [!TextBlock.TextProperty] = new Binding("EffectiveValue"),
        [!ToolTip.TipProperty] = new Binding("EffectiveValue"),
        Margin = new Thickness(2, 2, 4, 2),
        TextTrimming = TextTrimming.CharacterEllipsis,
    };
}
