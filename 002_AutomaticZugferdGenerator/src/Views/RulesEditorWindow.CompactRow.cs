/*
 * Builds, in code, two row templates for the rules editor: a compact rule row and a single-field
 * row. Every displayed value is bound by property name to whatever data context the row receives,
 * so the controls hold no data of their own. The compact row pairs a narrow coloured stripe with a
 * stack made of a header line and an excerpt below it. Clicks on its toggle go to
 * OnToggleLinesClick. The field row shows a label beside an overlay selection box.
 */
using System;
using Avalonia;
using Avalonia.Controls;
using Avalonia.Controls.Primitives;
using Avalonia.Data;
using Avalonia.Layout;
using Avalonia.Media;
using AutomaticZugferdGenerator.Localization;

namespace AutomaticZugferdGenerator.Views;

public partial class RulesEditorWindow : Window
{
    /// <summary>
    /// Kompakte Regelzeile: farbiger Streifen links, rechts Titel, Hinweis, Umschalter und Auszug.
    /// </summary>
    private Control BuildCompactRow(IServiceProvider serviceProvider)
    {
        // "6,*" gives the stripe a fixed 6-pixel column and leaves all remaining width to the
        // content.
        var root = new Grid
        {
            ColumnDefinitions = new ColumnDefinitions("6,*"),
            ColumnSpacing = 6.0
        };
        root.Bind(Layoutable.MarginProperty, new Binding("Margin"));

        var stripe = new Border
        {
            CornerRadius = new CornerRadius(2.0, 2.0, 2.0, 2.0)
        };
        root.Children.Add(stripe);
        Grid.SetColumn(stripe, 0);
        // The stripe colour comes from each item's PanelLightBrush, so rows can differ in colour.
        stripe.Bind(Border.BackgroundProperty, new Binding("PanelLightBrush"));

        var content = new StackPanel();
        root.Children.Add(content);
        Grid.SetColumn(content, 1);

        var header = new DockPanel();
        content.Children.Add(header);

        var reminderText = new TextBlock
        {
            FontSize = 11.0
        };
        // Children order matters in the DockPanel: the reminder is docked right and the toggle
        // left, then the title, added last, fills the space between them.
        header.Children.Add(reminderText);
        DockPanel.SetDock(reminderText, Dock.Right);
        reminderText.Bind(TextBlock.TextProperty, new Binding("Reminder"));
        reminderText.Classes.Add("Muted");

        var toggleButton = new Button
        {
            Padding = new Thickness(4.0, 0.0, 4.0, 0.0),
            MinWidth = 0.0,
            MinHeight = 0.0,
            Margin = new Thickness(0.0, 0.0, 4.0, 0.0),
            Background = Brushes.Transparent,
            BorderThickness = new Thickness(0.0, 0.0, 0.0, 0.0),
            FontSize = 13.0
        };
        header.Children.Add(toggleButton);
        DockPanel.SetDock(toggleButton, Dock.Left);
        // The toggle only appears while IsTextVisible is true, and its caption follows ToggleText.
        toggleButton.Bind(Visual.IsVisibleProperty, new Binding("IsTextVisible"));
        toggleButton.Bind(ContentControl.ContentProperty, new Binding("ToggleText"));
        // ProvideValue may return either a binding or a plain value, so the tooltip is bound in
        // the first case and set directly otherwise.
        var tip = new Loc("RuleEditor.ShowDetails").ProvideValue(serviceProvider);
        if (tip is IBinding tipBinding)
            toggleButton.Bind(ToolTip.TipProperty, tipBinding);
        else
            ToolTip.SetTip(toggleButton, tip);
        toggleButton.Click += OnToggleLinesClick;

        var titleText = new TextBlock
        {
            FontWeight = FontWeight.SemiBold
        };
        header.Children.Add(titleText);
        titleText.Bind(TextBlock.TextProperty, new Binding("Title"));

        var excerptText = new TextBlock
        {
            TextWrapping = TextWrapping.Wrap
        };
        content.Children.Add(excerptText);
        excerptText.Bind(TextBlock.TextProperty, new Binding("InfoExcerpt"));
        // The Muted style applies to the excerpt only while ShowExcerptChip is true.
        excerptText.BindClass("Muted", new Binding("ShowExcerptChip"), null);

        return root;
    }

    /// <summary>
    /// Zeile für ein einzelnes Feld (Bezeichnung und Overlay-Auswahl).
    /// </summary>
    private Control BuildFieldRow()
    {
        // With "*,6,180", the label fills column 0, column 1 is a 6-pixel gap, and the combo box
        // gets a fixed 180 pixels.
        var root = new Grid
        {
            ColumnDefinitions = new ColumnDefinitions("*,6,180"),
            Margin = new Thickness(0.0, 2.0, 0.0, 2.0)
        };

        var labelText = new TextBlock
        {
            VerticalAlignment = VerticalAlignment.Center,
            TextTrimming = TextTrimming.CharacterEllipsis
        };
        root.Children.Add(labelText);
        labelText.Bind(TextBlock.TextProperty, new Binding("Label"));
        labelText.Bind(TextBlock.FontWeightProperty, new Binding("Strength"));
        // The tooltip repeats the label so that text shortened by the ellipsis can still be read
        // in full.
        labelText.Bind(ToolTip.TipProperty, new Binding("Label"));

        var overlayCombo = new ComboBox
        {
            HorizontalAlignment = HorizontalAlignment.Stretch
        };
        root.Children.Add(overlayCombo);
        Grid.SetColumn(overlayCombo, 2);
        overlayCombo.Bind(ItemsControl.ItemsSourceProperty, new Binding("OverlayFieldOptions"));
        // OverlayFieldType is used directly as a list index, so the order of OverlayFieldOptions
        // must match the type numbering.
        overlayCombo.Bind(SelectingItemsControl.SelectedIndexProperty, new Binding("OverlayFieldType"));

        return root;
    }
}
