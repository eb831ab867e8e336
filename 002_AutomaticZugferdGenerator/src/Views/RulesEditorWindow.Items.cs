using AutomaticZugferdGenerator.ViewModels;
using Avalonia;
using Avalonia.Controls;
using Avalonia.Controls.Shapes;
using Avalonia.Data;
using Avalonia.Layout;
using Avalonia.Media;

namespace AutomaticZugferdGenerator.Views;

/// <summary>Item templates of the layout built in code: sample file, field and table column.</summary>
public partial class RulesEditorWindow
{
    // Sample file in the toolbar box: name and the check against the regression list.
    private static Control BuildSampleFileItem()
    {
        var panel = new StackPanel { Orientation = Orientation.Horizontal, Spacing = 6 };
        var name = new TextBlock();
        name.Bind(TextBlock.TextProperty, new Binding(nameof(SampleFile.Name)));
        panel.Children.Add(name);
        var mark = new TextBlock { Opacity = 0.7 };
        mark.Bind(TextBlock.TextProperty, new Binding(nameof(SampleFile.Mark)));
        mark.BindClass("ok", new Binding(nameof(SampleFile.MarkIsOk)), null!);
        mark.BindClass("error", new Binding(nameof(SampleFile.MarkIsError)), null!);
        panel.Children.Add(mark);
        return panel;
    }

    // Field in the list: colour bar, label, value and where it was found.
    private static Control BuildFieldItem()
    {
        var row = new DockPanel();
        row.Bind(Layoutable.MarginProperty, new Binding(nameof(FieldItem.Indent)));
        var bar = new Rectangle { Width = 4, Margin = new Thickness(0, 0, 6, 0) };
        bar.Bind(Shape.FillProperty, new Binding(nameof(FieldItem.Brush)));
        DockPanel.SetDock(bar, Dock.Left);
        row.Children.Add(bar);
        var where = new TextBlock { Opacity = 0.5, FontSize = 11, Margin = new Thickness(6, 0, 0, 0), VerticalAlignment = VerticalAlignment.Center };
        where.Bind(TextBlock.TextProperty, new Binding(nameof(FieldItem.Where)));
        DockPanel.SetDock(where, Dock.Right);
        row.Children.Add(where);
        var texts = new StackPanel();
        var label = new TextBlock { FontWeight = FontWeight.SemiBold, TextTrimming = TextTrimming.CharacterEllipsis };
        label.Bind(TextBlock.TextProperty, new Binding(nameof(FieldItem.Label)));
        texts.Children.Add(label);
        var value = new TextBlock { Opacity = 0.8, TextTrimming = TextTrimming.CharacterEllipsis };
        value.Bind(TextBlock.TextProperty, new Binding(nameof(FieldItem.Value)));
        texts.Children.Add(value);
        row.Children.Add(texts);
        return row;
    }

    // Table column: header text and the role it backs.
    private static Control BuildColumnItem()
    {
        var row = new DockPanel { Margin = new Thickness(0, 2) };
        var role = new ComboBox { Width = 170 };
        role.Bind(ItemsControl.ItemsSourceProperty, new Binding(nameof(ColumnItem.Choices)));
        role.Bind(Avalonia.Controls.Primitives.SelectingItemsControl.SelectedIndexProperty, new Binding(nameof(ColumnItem.SelectedIndex)));
        DockPanel.SetDock(role, Dock.Right);
        row.Children.Add(role);
        var text = new TextBlock { VerticalAlignment = VerticalAlignment.Center, TextTrimming = TextTrimming.CharacterEllipsis };
        text.Bind(TextBlock.TextProperty, new Binding(nameof(ColumnItem.Text)));
        text.Bind(TextBlock.FontWeightProperty, new Binding(nameof(ColumnItem.Weight)));
        row.Children.Add(text);
        return row;
    }
}
