/*
 * Edits the criteria list of a FilterSet in place, shown as a DataGrid table with a collapsible
 * plain-text summary and a warning label underneath. Assigning FilterSet migrates its logic mode
 * and rebuilds everything. Each edit action changes _filterSet.Criteria directly, then calls
 * RefreshGrid to rebuild the rows, buttons, warning and summary, and then raises CriteriaChanged.
 * Rows call back here when their connector changes, and the _refreshing flag stops those callbacks
 * from looping back into a rebuild. The add, edit and split actions open modal dialogs, so they
 * need the control to be hosted in a Window.
 */
using Avalonia;
using Avalonia.Controls;
using Avalonia.Interactivity;
using Avalonia.Media;
using MelroLia;
using System;
using System.Collections.Generic;
using AutomaticZugferdGenerator.Localization;

namespace AutomaticZugferdGenerator.Views.ProfileSettings
{
    /// <summary>
    /// Editor view for arbitrary FilterSets. Renders a table over FilterSet.Criteria
    /// with add/edit/remove/toggle-active/reorder/split actions.
    /// </summary>
    public partial class FilterCriteriaListView : UserControl
    {
        /// <summary>
        /// The set being edited; handlers change its Criteria list directly rather than working on
        /// a copy held by this view.
        /// </summary>
        private FilterSet? _filterSet;
        /// <summary>
        /// True only while rows are rebuilt and bound; OnConnectorChangedCallback ignores any
        /// connector callback that arrives in that window, so it neither recurses into RefreshGrid
        /// nor raises CriteriaChanged.
        /// </summary>
        private bool _refreshing;

        /// <summary>
        /// Share of the host height given to the plain-text section, before clamping to the min/max
        /// below.
        /// </summary>
        public const double PlainTextHeightShare = 0.25;
        public const double PlainTextMinHeight = 60d;
        public const double PlainTextMaxHeight = 240d;

        public FilterCriteriaListView()
        {
            InitializeComponent();
        }

        /// <summary>
        /// Fires after the underlying FilterSet has been modified via the editor
        /// (add/edit/remove/reorder/split). The caller is responsible for persisting.
        /// </summary>
        public event EventHandler? CriteriaChanged;

        /// <summary>
        /// Setting null clears the grid and hides the plain-text panel; a non-null set has
        /// MigrateLogicMode run on it before any rows are built from it.
        /// </summary>
        public FilterSet? FilterSet
        {
            get => _filterSet;
            set
            {
                _filterSet = value;
                _filterSet?.MigrateLogicMode();
                RefreshGrid();
            }
        }

        /// <summary>
        /// Rebuilds every row from the current criteria on each call; callers that want a selection
        /// afterwards set SelectedIndex themselves once this returns.
        /// </summary>
        public void RefreshGrid()
        {
            _refreshing = true;
            try
            {
                if (_filterSet == null)
                {
                    CriteriaGrid.ItemsSource = null;
                }
                else
                {
                    var rows = FilterCriteriaDisplayHelper.BuildRows(_filterSet);

                    // Each fresh row gets a callback into this view, because rows are recreated on
                    // every refresh.
                    foreach (var row in rows)
                        row.OnConnectorChanged = () => OnConnectorChangedCallback();

                    // Detach any prior collection binding before assigning the new rows.
                    CriteriaGrid.ItemsSource = null;
                    CriteriaGrid.ItemsSource = rows;

                }
            }
            finally
            {
                // Reset in finally so that an exception in BuildRows cannot leave connector
                // callbacks ignored from then on.
                _refreshing = false;
            }

            // These run after the flag is cleared and read both the new rows and the current
            // selection.
            UpdateSelectionDependentButtons();
            UpdateOrGroupWarning();
            UpdatePlainText();
        }

        /// <summary>
        /// Rebuilds the summary from scratch on each refresh; indented lines get a 20-pixel left
        /// margin.
        /// </summary>
        private void UpdatePlainText()
        {
            PlainTextPanel.IsVisible = _filterSet != null;
            PlainTextLines.Children.Clear();

            if (_filterSet == null)
                return;

            foreach (var line in FilterCriteriaDisplayHelper.BuildPlainTextLines(_filterSet))
            {
                PlainTextLines.Children.Add(new TextBlock
                {
                    Text = line.Text,
                    TextWrapping = Avalonia.Media.TextWrapping.Wrap,
                    FontSize = 12,
                    Margin = new Avalonia.Thickness(line.Indented ? 20 : 0, 0, 0, 0)
                });
            }
        }

        /// <summary>
        /// Caps the plain-text section at <see cref="PlainTextHeightShare"/> of the host
        /// dialog's content height (clamped to a sane minimum/maximum in logical pixels) so
        /// the rule table keeps the remaining space. Re-applied whenever the host resizes.
        /// </summary>
        public void ApplyHeightBudget(double hostHeight)
        {
            // A NaN or non-positive height leaves the previous MaxHeight in place. Example: a host
            // of 600 gives 150, a host of 100 gives 25, clamped up to 60, and a host of 2000 gives
            // 500, clamped down to 240.
            if (double.IsNaN(hostHeight) || hostHeight <= 0)
                return;

            PlainTextScroll.MaxHeight = Math.Clamp(
                hostHeight * PlainTextHeightShare, PlainTextMinHeight, PlainTextMaxHeight);
        }

        private void OnTogglePlainText(object? sender, RoutedEventArgs e)
        {
            // Shows or hides the inner border only; the chevron points up while the summary is
            // expanded.
            bool show = !PlainTextBorder.IsVisible;
            PlainTextBorder.IsVisible = show;
            PlainTextChevron.Text = show ? "▴" : "▾";
        }

        /// <summary>
        /// Builds up to two messages, each listing the analyzer's reported rows joined with commas;
        /// the label is hidden when neither check reports anything.
        /// </summary>
        private void UpdateOrGroupWarning()
        {
            var parts = new List<string>();

            if (_filterSet != null)
            {
                var negativeOnly = FilterSetAnalyzer.FindNegativeOnlyOrGroupStartRows(_filterSet);
                if (negativeOnly.Count > 0)
                    parts.Add(string.Format(UIStrings.Get("FilterCriteriaListView.NegativeOnlyOrGroupWarningFormat"),
                        string.Join(", ", negativeOnly)));

                var genericOnly = FilterSetAnalyzer.FindGenericOnlyOrGroupStartRows(_filterSet);
                if (genericOnly.Count > 0)
                    parts.Add(string.Format(UIStrings.Get("FilterCriteriaListView.GenericOnlyOrGroupWarningFormat"),
                        string.Join(", ", genericOnly)));
            }

            OrGroupWarning.Text = string.Join(System.Environment.NewLine, parts);
            OrGroupWarning.IsVisible = parts.Count > 0;
        }

        private void OnConnectorChangedCallback()
        {
            // Re-bind the grid so the warning label reflects the new connectors,
            // but skip the re-entrant grid refresh inside RefreshGrid via _refreshing.
            if (_refreshing) return;
            RefreshGrid();
            // Raised after the rebuild, so listeners see the grid and the set already updated.
            RaiseChanged();
        }

        private void RaiseChanged()
        {
            CriteriaChanged?.Invoke(this, EventArgs.Empty);
        }

        /// <summary>
        /// Alternating background brushes for visual groups, in a light and a dark variant.
        /// </summary>
        private static readonly SolidColorBrush GroupALight = new(Color.Parse("#FFFFFFFF"));
        private static readonly SolidColorBrush GroupBLight = new(Color.Parse("#FFE3F0FF"));
        private static readonly SolidColorBrush GroupADark  = new(Color.Parse("#FF1E1E1E"));
        private static readonly SolidColorBrush GroupBDark  = new(Color.Parse("#FF2A3A4A"));

        private void OnLoadingRow(object? sender, DataGridRowEventArgs e)
        {
            // Rows bound to anything other than FilterCriteriaRow, or loaded while no set is
            // assigned, are left unstyled.
            if (e.Row.DataContext is not FilterCriteriaRow row || _filterSet == null) return;

            // Inactive (disabled) rules are shown dimmed and, via the "inactive" class,
            // struck through.
            e.Row.Opacity = row.Active ? 1.0 : 0.5;

            // A row control can be reused for another item, so active rows lose the class
            // explicitly and inactive rows gain it only once.
            if (row.Active)
                e.Row.Classes.Remove("inactive");
            else if (!e.Row.Classes.Contains("inactive"))
                e.Row.Classes.Add("inactive");

            // With at most one visual group, banding has no meaning, so the row background is
            // cleared.
            if (FilterCriteriaDisplayHelper.GetVisualGroupCount(_filterSet.Criteria) <= 1)
            {
                e.Row.Background = null!;
                return;
            }

            bool isDark = Avalonia.Application.Current?.ActualThemeVariant == Avalonia.Styling.ThemeVariant.Dark;
            // Even GroupIndex values take the A brushes and odd ones the B brushes, so groups 0,
            // 1, 2 show as A, B, A; the theme is read each time a row loads.
            bool isGroupA = (row.GroupIndex & 1) == 0;
            e.Row.Background = isGroupA
                ? (isDark ? GroupADark : GroupALight)
                : (isDark ? GroupBDark : GroupBLight);
        }

        /// <summary>
        /// Opens the editor with no existing criterion; the grid refreshes and listeners are
        /// notified only if the dialog returns true and ApplyTo reports a change.
        /// </summary>
        private async void OnAddCriteria(object? sender, RoutedEventArgs e)
        {
            if (_filterSet == null) return;
            if (TopLevel.GetTopLevel(this) is not Window parent) return;

            var dialog = new FilterCriteriaEditWindow(existing: null);

            if (await dialog.ShowDialog<bool>(parent))
            {
                if (dialog.ApplyTo(_filterSet, sourceForEdit: null))
                {
                    RefreshGrid();
                    RaiseChanged();
                }
            }
        }

        /// <summary>
        /// The selected criterion is passed both to fill the dialog and as the entry that ApplyTo
        /// should update.
        /// </summary>
        private async void OnEditCriteria(object? sender, RoutedEventArgs e)
        {
            if (_filterSet == null || CriteriaGrid.SelectedItem is not FilterCriteriaRow row) return;
            if (TopLevel.GetTopLevel(this) is not Window parent) return;

            var dialog = new FilterCriteriaEditWindow(row.Source);

            if (await dialog.ShowDialog<bool>(parent))
            {
                if (dialog.ApplyTo(_filterSet, row.Source))
                {
                    RefreshGrid();
                    RaiseChanged();
                }
            }
        }

        /// <summary>
        /// Removes by reference; no row is selected after the refresh.
        /// </summary>
        private void OnRemoveCriteria(object? sender, RoutedEventArgs e)
        {
            if (_filterSet == null || CriteriaGrid.SelectedItem is not FilterCriteriaRow row) return;

            _filterSet.Criteria.Remove(row.Source);

            RefreshGrid();
            RaiseChanged();
        }

        private void OnMoveUp(object? sender, RoutedEventArgs e)
        {
            if (_filterSet == null || CriteriaGrid.SelectedItem is not FilterCriteriaRow row) return;

            // A result of -1 (not found) or 0 (already first) both stop here.
            int i = _filterSet.Criteria.IndexOf(row.Source);
            if (i <= 0) return;

            (_filterSet.Criteria[i], _filterSet.Criteria[i - 1]) = (_filterSet.Criteria[i - 1], _filterSet.Criteria[i]);

            RefreshGrid();
            // Reselects the moved item at its new position; for example, an item at index 3 swaps
            // with index 2 and is selected at 2.
            CriteriaGrid.SelectedIndex = i - 1;
            RaiseChanged();
        }

        private void OnMoveDown(object? sender, RoutedEventArgs e)
        {
            if (_filterSet == null || CriteriaGrid.SelectedItem is not FilterCriteriaRow row) return;

            int i = _filterSet.Criteria.IndexOf(row.Source);
            // Stops when the item is not found or is already the last entry.
            if (i < 0 || i >= _filterSet.Criteria.Count - 1) return;

            (_filterSet.Criteria[i], _filterSet.Criteria[i + 1]) = (_filterSet.Criteria[i + 1], _filterSet.Criteria[i]);

            RefreshGrid();
            CriteriaGrid.SelectedIndex = i + 1;
            RaiseChanged();
        }

        private void OnToggleActive(object? sender, RoutedEventArgs e)
        {
            if (_filterSet == null || CriteriaGrid.SelectedItem is not FilterCriteriaRow row) return;

            // The index is taken before the toggle so that the same criterion can be reselected
            // after the rebuild.
            int i = _filterSet.Criteria.IndexOf(row.Source);
            row.Source.Active = !row.Source.Active;

            RefreshGrid();
            CriteriaGrid.SelectedIndex = i;
            RaiseChanged();
        }

        private async void OnSplitCriteria(object? sender, RoutedEventArgs e)
        {
            if (_filterSet == null || CriteriaGrid.SelectedItem is not FilterCriteriaRow row) return;
            if (TopLevel.GetTopLevel(this) is not Window parent) return;

            // A null result means the text cannot be split, and the action does nothing; the Split
            // button is shown only for a non-null result.
            var result = FilterTextSplitter.TrySplit(
                row.Source.TextValue, row.Source.Operator, row.Source.EvaluateLeadingAndTrailingSpaces);

            if (result == null) return;

            var preview = new FilterSplitPreviewWindow();
            preview.SetPreview(row.Source, result);

            if (!await preview.ShowDialog<bool>(parent))
                return;

            // Refreshes and notifies only when the split actually changed the set.
            if (FilterTextSplitter.ApplyToFilterSet(_filterSet, row.Source))
            {
                RefreshGrid();
                RaiseChanged();
            }
        }

        private void OnSelectionChanged(object? sender, SelectionChangedEventArgs e)
        {
            UpdateSelectionDependentButtons();
        }

        private void UpdateSelectionDependentButtons()
        {
            // The move buttons enable with any selection; the handlers themselves ignore moves
            // past either end.
            bool hasSelection = CriteriaGrid.SelectedItem is FilterCriteriaRow;
            EditButton.IsEnabled = hasSelection;
            RemoveButton.IsEnabled = hasSelection;
            ToggleActiveButton.IsEnabled = hasSelection;
            MoveUpButton.IsEnabled = hasSelection;
            MoveDownButton.IsEnabled = hasSelection;
            ToggleActiveButton.Content = CriteriaGrid.SelectedItem is FilterCriteriaRow activeRow && activeRow.Source.Active
                ? UIStrings.Get("FilterCriteriaListView.DeactivateButton")
                : UIStrings.Get("FilterCriteriaListView.ActivateButton");

            // Uses the same TrySplit check as OnSplitCriteria, so the button appears exactly when
            // splitting would yield a result.
            bool showSplit = CriteriaGrid.SelectedItem is FilterCriteriaRow splittableRow
                && FilterTextSplitter.TrySplit(splittableRow.Source.TextValue, splittableRow.Source.Operator,
                    splittableRow.Source.EvaluateLeadingAndTrailingSpaces) != null;
            SplitButton.IsVisible = showSplit;
            SplitButton.IsEnabled = showSplit;
        }

        /// <summary>
        /// Double-tapping reuses the edit handler, and only when a row is selected.
        /// </summary>
        private void OnGridDoubleTapped(object? sender, Avalonia.Input.TappedEventArgs e)
        {
            if (CriteriaGrid.SelectedItem is FilterCriteriaRow)
                OnEditCriteria(sender, new RoutedEventArgs());
        }
    }
}
