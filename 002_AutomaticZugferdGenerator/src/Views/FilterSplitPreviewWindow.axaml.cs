/*
 * Shows how a filter's text was split into parts joined by one logic connector. The caller fills
 * it through SetPreview before showing it. WindowSizeHelper gets the window at construction and
 * again on closing. OK closes with true and Cancel with false, so the dialog result says whether
 * the split was accepted.
 */
using System;
using System.Linq;
using Avalonia;
using Avalonia.Controls;
using Avalonia.Interactivity;
using Avalonia.Markup.Xaml;
using AutomaticZugferdGenerator.Localization;
using MelroLia;
using AutomaticZugferdGenerator.Services;

namespace AutomaticZugferdGenerator.Views
{
    public partial class FilterSplitPreviewWindow : Window
    {
        public FilterSplitPreviewWindow()
        {
            InitializeComponent();
            WindowSizeHelper.Restore(this);
        }

        protected override void OnClosing(WindowClosingEventArgs e)
        {
            WindowSizeHelper.Save(this);
            base.OnClosing(e);
        }

        /// <summary>
        /// Füllt das Vorschau-Panel aus einem Split-Ergebnis.
        /// </summary>
        public void SetPreview(FilterCriteria source, FilterTextSplitter.Result split)
        {
            OriginalText.Text = source.TextValue ?? string.Empty;

            // Any connector other than And is shown with the OR label.
            string connectorText = split.Connector == FilterLogicConnector.And
                ? UIStrings.Get("filters.logic.and")
                : UIStrings.Get("filters.logic.or");

            // The part count and the connector text are passed as the first and second format
            // arguments.
            ResultLabel.Text = string.Format(
                UIStrings.Get("filters.split.result.text"),
                split.Parts.Count,
                connectorText);

            // The hint is visible only when the split reports mixed connectors.
            MixedHint.IsVisible = split.IsMixed;

            // Every part except the last gets the connector appended, so parts A, B, C give "A
            // connector", "B  connector", "C".
            PartsList.ItemsSource = split.Parts
                .Select((part, i) => i < split.Parts.Count - 1
                    ? $"{part}  {connectorText}"
                    : part)
                .ToList();
        }

        private void OnOkClick(object? sender, RoutedEventArgs e)
        {
            Close(true);
        }

        private void OnCancelClick(object? sender, RoutedEventArgs e)
        {
            Close(false);
        }
    }
}
