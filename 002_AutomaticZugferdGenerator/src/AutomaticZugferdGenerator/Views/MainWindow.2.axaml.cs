/*
 * Static helpers that each build one small Avalonia control to show a value of a bound item. Each
 * helper creates a TextBlock, Border or Rectangle, binds its content by path against whatever
 * DataContext the control later receives, and returns it as a plain Control. Separator brushes and
 * themed text colours are looked up by resource key through DynamicResourceExtension, so they
 * update if those resources change at runtime. The helpers share no state and can be called in any
 * order.
 */
using Avalonia;
using Avalonia.Controls;
using Avalonia.Data;
using Avalonia.Interactivity;
using Avalonia.Input;
using Avalonia.Markup.Xaml.MarkupExtensions;
using Avalonia.Platform.Storage;
using AutomaticZugferdGenerator.ViewModels;
using PrisaRel;
using System.Linq;
using System.Text.Json;
using Avalonia.Threading;
using Patagames.Pdf.Net;
using Patagames.Pdf.Net.Graphics;
using Patagames.Pdf.Net.Graphics.Colors;
using Patagames.Pdf.Net.Advanced;
using Patagames.Pdf.Net.BaseTypes;

namespace AutomaticZugferdGenerator.Views
{
    public partial class MainWindow : Window
    {
        // Text cell whose full value is also shown as tooltip
        private static Control CreateTrimmedTextCell(string bindingPath)
        {
            var textBlock = new TextBlock();
            textBlock.Bind(TextBlock.TextProperty, new Binding(bindingPath));
            // The tooltip uses the same path as the text, so a value cut short by the ellipsis can
            // still be read in full.
            textBlock.Bind(ToolTip.TipProperty, new Binding(bindingPath));
            textBlock.Margin = new Thickness(2, 2, 4, 2);
            textBlock.TextTrimming = Avalonia.Media.TextTrimming.CharacterEllipsis;
            return textBlock;
        }

        // Dimmed, right-aligned value behind a left separator line
        private static Control CreateSeparatedDimmedCell(string bindingPath, string borderBrushKey)
        {
            var border = new Border();
            border.Bind(Border.BorderBrushProperty, new DynamicResourceExtension(borderBrushKey));
            // Only the left edge is drawn, which gives the separator line, and stretching
            // vertically makes that line span the full height available to the cell.
            border.BorderThickness = new Thickness(1, 0, 0, 0);
            border.Padding = new Thickness(6, 2, 6, 2);
            // The negative left margin shifts the whole border, separator included, 2 units to the
            // left.
            border.Margin = new Thickness(-2, 0, 0, 0);
            border.VerticalAlignment = Avalonia.Layout.VerticalAlignment.Stretch;

            var textBlock = new TextBlock();
            border.Child = textBlock;
            textBlock.Bind(TextBlock.TextProperty, new Binding(bindingPath));
            textBlock.TextAlignment = Avalonia.Media.TextAlignment.Right;
            // Dimming through opacity keeps the inherited foreground brush instead of needing a
            // separate themed colour.
            textBlock.Opacity = 0.6;
            return border;
        }

        // Trimmed text with tooltip and themed foreground behind a left separator line
        private static Control CreateSeparatedTrimmedTextCell(string bindingPath, string borderBrushKey, string foregroundKey)
        {
            var border = new Border();
            border.Bind(Border.BorderBrushProperty, new DynamicResourceExtension(borderBrushKey));
            border.BorderThickness = new Thickness(1, 0, 0, 0);
            // The right padding is 4 instead of the dimmed cell's 6, leaving a little more room
            // for trimmed text.
            border.Padding = new Thickness(6, 2, 4, 2);
            border.Margin = new Thickness(-2, 0, 0, 0);
            border.VerticalAlignment = Avalonia.Layout.VerticalAlignment.Stretch;

            var textBlock = new TextBlock();
            border.Child = textBlock;
            textBlock.Bind(TextBlock.TextProperty, new Binding(bindingPath));
            textBlock.Bind(ToolTip.TipProperty, new Binding(bindingPath));
            textBlock.TextTrimming = Avalonia.Media.TextTrimming.CharacterEllipsis;
            // Unlike the dimmed cells, the colour comes from a resource key, so the caller picks
            // the brush per column.
            textBlock.Bind(TextBlock.ForegroundProperty, new DynamicResourceExtension(foregroundKey));
            return border;
        }

        // Coloured marker whose fill comes from the bound item
        private static Control CreateColorMarkerCell(string fillBindingPath)
        {
            var rectangle = new Avalonia.Controls.Shapes.Rectangle();
            // The bound value becomes the shape's fill. No size is set here, so the marker's
            // extent comes from the surrounding layout.
            rectangle.Bind(Avalonia.Controls.Shapes.Shape.FillProperty, new Binding(fillBindingPath));
            return rectangle;
        }

        // Dimmed, right-aligned value without separator
        private static Control CreateDimmedRightAlignedCell(string bindingPath)
        {
            var textBlock = new TextBlock();
            textBlock.Bind(TextBlock.TextProperty, new Binding(bindingPath));
            textBlock.TextAlignment = Avalonia.Media.TextAlignment.Right;
            textBlock.Opacity = 0.6;
            textBlock.Margin = new Thickness(6, 2, 2, 2);
            return textBlock;
        }
    }
}
