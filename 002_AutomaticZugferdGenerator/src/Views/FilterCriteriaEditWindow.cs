/*
 * Runs a modal dialog for creating or editing one filter criterion: the user picks a property,
 * gets an operator list and value editor that match the property's category, then either confirms
 * with OK or splits a text value into several criteria. A property change flows OnPropertyChanged
 * → UpdateOperatorCombo → UpdateValuePanel, and _suppressEvents keeps the selection handlers quiet
 * while combos are filled in code. The editor fields always point at the controls built for the
 * current category. OK and Split store their outcome in _resultKind and _resultCriteria and close
 * the window, and the caller then calls ApplyTo to write that outcome into a FilterSet.
 */
using Avalonia;
using Avalonia.Controls;
using Avalonia.Interactivity;
using Avalonia.Markup.Xaml;
using Avalonia.Media;
using Avalonia.Layout;
using Avalonia.Threading;
using MelroLia;
using System;
using System.Collections.Generic;
using System.Linq;
using AutomaticZugferdGenerator.Services;
using AutomaticZugferdGenerator.Localization;
using AutomaticZugferdGenerator.Views.ProfileSettings;

namespace AutomaticZugferdGenerator.Views {
    public partial class FilterCriteriaEditWindow : Window {
        /// <summary>
        /// Result of <see cref="FilterCriteriaEditWindow"/> when OK is clicked.
        /// </summary>
        public enum ResultKind { Cancel, Single, Split }

        /// <summary>
        /// Groups properties by the kind of value editor and operator list they need;
        /// GetPropertyCategory maps every property not listed there to Text.
        /// </summary>
        private enum PropertyCategory { Text, Size, Number, Date, Type }

        /// <summary>
        /// Editor controls of the value panel. UpdateValuePanel resets all of them to null and only
        /// the current category's builder sets its own, so a non-null field means that editor is on
        /// screen.
        /// </summary>
        private TextBox? _textBox;
        private NumericUpDown? _sizeValue1;
        private NumericUpDown? _sizeValue2;
        private NumericUpDown? _numberValue1;
        private NumericUpDown? _numberValue2;
        private NumericUpDown? _dateValue;
        private NumericUpDown? _typeValue;
        private ComboBox? _sizeUnit1;
        private ComboBox? _sizeUnit2;
        private ComboBox? _datePeriod;
        private StackPanel? _sizeRow2;
        private StackPanel? _numberRow2;
        private StackPanel? _datePeriodPanel;
        private StackPanel? _dateBetweenPanel;
        private DatePicker? _dateFrom;
        private DatePicker? _dateTo;
        /// <summary>
        /// Criterion being edited, or null for a new one; OK copies its Id, Connector and Active
        /// into the new criterion.
        /// </summary>
        private readonly FilterCriteria? _existing;
        /// <summary>
        /// Starts as Cancel (the enum's first member), so ApplyTo does nothing unless OK or Split
        /// completed.
        /// </summary>
        private ResultKind _resultKind;
        /// <summary>
        /// While true, OnPropertyChanged and OnOperatorChanged return at once, so filling or
        /// selecting combos in code does not rebuild the panel mid-update.
        /// </summary>
        private bool _suppressEvents;

        /// <summary>
        /// Criteria produced by the last OK (one entry) or Split (one or more entries), read later
        /// by ApplyTo.
        /// </summary>
        private readonly List<FilterCriteria> _resultCriteria = new();
        public FilterCriteriaEditWindow() : this(null) { }
        /// <summary>
        /// The order matters: the property combo must be filled before an existing criterion can
        /// select its property and operator by tag.
        /// </summary>
        public FilterCriteriaEditWindow(FilterCriteria? existing) {
            this.InitializeComponent();
            WindowSizeHelper.Restore(this);
            _existing = existing;
            // Suppressed so that filling the property combo cannot trigger a rebuild before any
            // property is chosen.
            _suppressEvents = true;
            PopulatePropertyCombo();
            _suppressEvents = false;
            if (existing != null) {
                LoadExisting(existing);
            }
            else {
                // New criteria start on DocumentText; OnPropertyChanged is then called directly so
                // the operator list and value editor are built for it.
                SelectComboByTag(PropertyCombo!, FilterProperty.DocumentText);
                OnPropertyChanged(null, null);
            }
        }
        /// <summary>
        /// Applies the dialog result to <paramref name="filterSet"/> (replace, append, or split-insert). Returns false when the dialog was cancelled.
        /// </summary>
        public bool ApplyTo(FilterSet filterSet, FilterCriteria? sourceForEdit) {
            // Returns false for a cancelled dialog and also when no criteria were stored.
            if (_resultKind == ResultKind.Cancel || _resultCriteria.Count == 0) return false;
            switch (_resultKind) {
                case ResultKind.Single: {
                    var updated = _resultCriteria[0];
                    if (sourceForEdit == null) {
                        filterSet.Criteria.Add(updated);
                    }
                    else {
                        // Replaces the edited criterion in place; if it is no longer in the set,
                        // the result is appended instead.
                        int idx = filterSet.Criteria.IndexOf(sourceForEdit);
                        if (idx >= 0) filterSet.Criteria[idx] = updated;
                        else filterSet.Criteria.Add(updated);
                    }
                    return true;
                }
                case ResultKind.Split:
                    // Split removes the source criterion and inserts every piece at its old
                    // position, in order; e.g. [A, B, C] split on B into [B1, B2] gives [A, B1,
                    // B2, C]. Without a source found, the pieces go to the end.
                    int insertAt = sourceForEdit != null ? filterSet.Criteria.IndexOf(sourceForEdit) : -1;
                    if (insertAt >= 0) filterSet.Criteria.RemoveAt(insertAt);
                    else insertAt = filterSet.Criteria.Count;
                    for (int i = 0; i < _resultCriteria.Count; i++)
                        filterSet.Criteria.Insert(insertAt + i, _resultCriteria[i]);
                    return true;
                default:
                    return false;
            }
        }
        /// <summary>
        /// Builds a grouped list: each group gets a disabled, semi-bold header with no Tag,
        /// followed by its properties indented by 12 with the FilterProperty as Tag. Headers can't
        /// be picked, and handlers ignore any item whose Tag isn't a FilterProperty.
        /// </summary>
        private void PopulatePropertyCombo() {
            PropertyCombo!.Items.Clear();
            foreach (var (group, props) in FilterCriteriaDisplayHelper.PropertyGroups) {
                // Every header except the first gets a 6-unit top margin to separate it from the
                // group above.
                var header = new ComboBoxItem {
                    Content = FilterCriteriaDisplayHelper.GetGroupHeader(group),
                    IsEnabled = false,
                    FontWeight = FontWeight.SemiBold,
                    Margin = new Thickness(0, PropertyCombo.Items.Count == 0 ? 0 : 6, 0, 0)
                };
                PropertyCombo.Items.Add(header);
                foreach (var prop in props) {
                    PropertyCombo.Items.Add(new ComboBoxItem {
                        Content = FilterCriteriaDisplayHelper.GetPropertyName(prop),
                        Tag = prop,
                        Margin = new Thickness(12, 0, 0, 0)
                    });
                }
            }
        }
        /// <summary>
        /// Only FileSize, InvoiceAmount, the three date properties and InvoiceType get a special
        /// category; anything else is edited as text.
        /// </summary>
        private static PropertyCategory GetPropertyCategory(FilterProperty prop) {
            return prop switch {
                FilterProperty.FileSize => PropertyCategory.Size,
                FilterProperty.InvoiceAmount => PropertyCategory.Number,
                FilterProperty.InvoiceDate or FilterProperty.FileDateCreated or
                FilterProperty.FileDateModified => PropertyCategory.Date,
                FilterProperty.InvoiceType => PropertyCategory.Type,
                _ => PropertyCategory.Text
            };
        }
        /// <summary>
        /// Rebuilds the operator list under suppression so that selecting its first entry does not
        /// run OnOperatorChanged against the old value panel. The value panel is rebuilt
        /// afterwards, because its builders read the freshly selected operator.
        /// </summary>
        private void OnPropertyChanged(object? sender, SelectionChangedEventArgs? e) {
            if (_suppressEvents) return;
            var selectedItem = PropertyCombo!.SelectedItem as ComboBoxItem;
            if (selectedItem?.Tag is not FilterProperty prop) return;
            _suppressEvents = true;
            UpdateOperatorCombo(prop);
            _suppressEvents = false;
            UpdateValuePanel(prop);
        }
        /// <summary>
        /// An operator change keeps the value panel and only toggles the second value row or the
        /// date sub-panels; text and type editors don't depend on the operator.
        /// </summary>
        private void OnOperatorChanged(object? sender, SelectionChangedEventArgs? e) {
            if (_suppressEvents) return;
            var selectedItem = PropertyCombo!.SelectedItem as ComboBoxItem;
            if (selectedItem?.Tag is not FilterProperty prop) return;
            var category = GetPropertyCategory(prop);
            if (category == PropertyCategory.Size || category == PropertyCategory.Number || category == PropertyCategory.Date) {
                UpdateValuePanelVisibility(category);
            }
            // Runs for every category, because the split proposal depends on the text operator.
            UpdateSplitButtonVisibility();
        }
        /// <summary>
        /// Replaces all operators with those of the property's category and selects the first,
        /// which becomes the default (for example IsEqualTo for text, LessThan for size, Equals for
        /// dates).
        /// </summary>
        private void UpdateOperatorCombo(FilterProperty prop) {
            OperatorCombo!.Items.Clear();
            var category = GetPropertyCategory(prop);
            var operators = GetOperatorsForCategory(category);
            foreach (var (op, name) in operators) {
                var item = new ComboBoxItem { Content = name, Tag = op };
                OperatorCombo.Items.Add(item);
            }
            if (OperatorCombo.Items.Count > 0) OperatorCombo.SelectedIndex = 0;
        }
        /// <summary>
        /// List order sets both display order and the default operator. Size and number use
        /// Between, dates use DateBetween, and Type offers only Is. An unknown category gets an
        /// empty list, which leaves nothing selected.
        /// </summary>
        private static List<(FilterOperator op, string name)> GetOperatorsForCategory(PropertyCategory category) {
            return category switch {
                PropertyCategory.Text => new() {
                    (FilterOperator.IsEqualTo, FilterCriteriaDisplayHelper.GetOperatorName(FilterOperator.IsEqualTo)),
                    (FilterOperator.IsNot, FilterCriteriaDisplayHelper.GetOperatorName(FilterOperator.IsNot)),
                    (FilterOperator.Contains, FilterCriteriaDisplayHelper.GetOperatorName(FilterOperator.Contains)),
                    (FilterOperator.DoesNotContain, FilterCriteriaDisplayHelper.GetOperatorName(FilterOperator.DoesNotContain)),
                    (FilterOperator.StartsWith, FilterCriteriaDisplayHelper.GetOperatorName(FilterOperator.StartsWith)),
                    (FilterOperator.EndsWith, FilterCriteriaDisplayHelper.GetOperatorName(FilterOperator.EndsWith)),
                    (FilterOperator.IsEmpty, FilterCriteriaDisplayHelper.GetOperatorName(FilterOperator.IsEmpty)),
                    (FilterOperator.IsNotEmpty, FilterCriteriaDisplayHelper.GetOperatorName(FilterOperator.IsNotEmpty))
                },
                PropertyCategory.Size => new() {
                    (FilterOperator.LessThan, FilterCriteriaDisplayHelper.GetOperatorName(FilterOperator.LessThan)),
                    (FilterOperator.GreaterThan, FilterCriteriaDisplayHelper.GetOperatorName(FilterOperator.GreaterThan)),
                    (FilterOperator.Between, FilterCriteriaDisplayHelper.GetOperatorName(FilterOperator.Between))
                },
                PropertyCategory.Number => new() {
                    (FilterOperator.LessThan, FilterCriteriaDisplayHelper.GetOperatorName(FilterOperator.LessThan)),
                    (FilterOperator.GreaterThan, FilterCriteriaDisplayHelper.GetOperatorName(FilterOperator.GreaterThan)),
                    (FilterOperator.Equals, FilterCriteriaDisplayHelper.GetOperatorName(FilterOperator.Equals)),
                    (FilterOperator.NotEquals, FilterCriteriaDisplayHelper.GetOperatorName(FilterOperator.NotEquals)),
                    (FilterOperator.Between, FilterCriteriaDisplayHelper.GetOperatorName(FilterOperator.Between))
                },
                PropertyCategory.Date => new() {
                    (FilterOperator.Equals, FilterCriteriaDisplayHelper.GetOperatorName(FilterOperator.Equals)),
                    (FilterOperator.NewerThan, FilterCriteriaDisplayHelper.GetOperatorName(FilterOperator.NewerThan)),
                    (FilterOperator.DateBetween, FilterCriteriaDisplayHelper.GetOperatorName(FilterOperator.DateBetween))
                },
                PropertyCategory.Type => new() {
                    (FilterOperator.Is, FilterCriteriaDisplayHelper.GetOperatorName(FilterOperator.Is))
                },
                _ => new()
            };
        }
        /// <summary>
        /// Discards the old editors, nulls every editor field, and builds the editors for the
        /// property's category; it needs the operator combo already filled, since the size, number
        /// and date builders read the current operator.
        /// </summary>
        private void UpdateValuePanel(FilterProperty prop) {
            ValuePanel!.Children.Clear();
            _textBox = null;
            // Nulling these first keeps OK, split and hint logic from reading controls of a
            // previously shown category.
            _sizeValue1 = _sizeValue2 = _numberValue1 = _numberValue2 = _dateValue = null;
            _typeValue = null;
            _sizeUnit1 = _sizeUnit2 = _datePeriod = null;
            _sizeRow2 = _numberRow2 = _datePeriodPanel = _dateBetweenPanel = null;
            _dateFrom = _dateTo = null;
            var category = GetPropertyCategory(prop);
            // The placeholder menu and the spaces option apply only to text values.
            PlaceholderButton!.IsVisible = category == PropertyCategory.Text;
            SpacesCheck!.IsVisible = category == PropertyCategory.Text;
            switch (category) {
                case PropertyCategory.Text:
                    BuildTextValuePanel();
                    break;
                case PropertyCategory.Size:
                    BuildSizeValuePanel();
                    break;
                case PropertyCategory.Number:
                    BuildNumberValuePanel();
                    break;
                case PropertyCategory.Date:
                    BuildDateValuePanel();
                    break;
                case PropertyCategory.Type:
                    BuildTypeValuePanel();
                    break;
            }
            // Non-text editors are docked to the top and an empty Border is added last. If
            // ValuePanel is a DockPanel that fills its last child, the Border takes the spare
            // height so the editors keep their natural size. For text, the multi-line box stays
            // the last child and can stretch.
            if (category != PropertyCategory.Text) {
                foreach (var child in ValuePanel!.Children) {
                    if (child is Control c) DockPanel.SetDock(c, Dock.Top);
                }
                ValuePanel.Children.Add(new Border());
            }
            UpdateSplitButtonVisibility();
        }

        /// <summary>
        /// Multi-line text box; each text change refreshes the split button and the mixed-separator
        /// hint.
        /// </summary>
        private void BuildTextValuePanel() {
            _textBox = new TextBox {
                Watermark = UIStrings.Get("dje_zB3AFXAQL_ejd"),
                HorizontalAlignment = HorizontalAlignment.Stretch,
                VerticalAlignment = VerticalAlignment.Stretch,
                AcceptsReturn = true,
                TextWrapping = TextWrapping.Wrap
            };
            _textBox.TextChanged += (_, _) => UpdateSplitButtonVisibility();
            ValuePanel!.Children.Add(_textBox);
        }
        /// <summary>
        /// Row 1 is the first or only size; row 2 holds the upper bound and is shown only for
        /// Between. Both units start at index 1, which is KB in CreateSizeUnitCombo's order.
        /// </summary>
        private void BuildSizeValuePanel() {
            const int defaultSizeValue = 20, sizeValue2Default = 100;
            var row1 = new StackPanel { Orientation = Orientation.Horizontal, Spacing = 8 };
            _sizeValue1 = new NumericUpDown {
                Minimum = 0,
                Maximum = 999999,
                Value = defaultSizeValue,
                Width = 150
            };
            row1.Children.Add(_sizeValue1);
            _sizeUnit1 = CreateSizeUnitCombo();
            _sizeUnit1.SelectedIndex = 1;
            row1.Children.Add(_sizeUnit1);
            ValuePanel!.Children.Add(row1);
            _sizeRow2 = new StackPanel { Orientation = Orientation.Horizontal, Spacing = 8, Margin = new Thickness(0, 6, 0, 0) };
            _sizeRow2.Children.Add(new TextBlock { Text = UIStrings.Get("dje_zB3AFXAQL_ejd"), VerticalAlignment = VerticalAlignment.Center, Margin = new Thickness(0, 0, 4, 0) });
            _sizeValue2 = new NumericUpDown {
                Minimum = 0,
                Maximum = 999999,
                Value = sizeValue2Default,
                Width = 150
            };
            _sizeRow2.Children.Add(_sizeValue2);
            _sizeUnit2 = CreateSizeUnitCombo();
            _sizeUnit2.SelectedIndex = 1;
            _sizeRow2.Children.Add(_sizeUnit2);
            _sizeRow2.IsVisible = IsBetweenOperator();
            ValuePanel.Children.Add(_sizeRow2);
        }
        /// <summary>
        /// Items are in the order B, KB, MB with the unit enum as Tag, so index 1 selects KB and
        /// GetUnit reads the unit back from the Tag.
        /// </summary>
        private static ComboBox CreateSizeUnitCombo() {
            var combo = new ComboBox { Width = 80 };
            combo.Items.Add(new ComboBoxItem { Content = "dje_zB3AFXAQL_ejd", Tag = FileSizeValue.Units.B });
            combo.Items.Add(new ComboBoxItem { Content = "dje_zB3AFXAQL_ejd", Tag = FileSizeValue.Units.KB });
            combo.Items.Add(new ComboBoxItem { Content = "dje_zB3AFXAQL_ejd", Tag = FileSizeValue.Units.MB });
            return combo;
        }
        /// <summary>
        /// Two amount fields from 0 to 999999999, both starting at 0; the second row is shown only
        /// for Between.
        /// </summary>
        private void BuildNumberValuePanel() {
            _numberValue1 = new NumericUpDown {
                Minimum = 0,
                Maximum = 999999999,
                Value = 0,
                Increment = 1,
                Width = 150,
                HorizontalAlignment = HorizontalAlignment.Left
            };
            ValuePanel!.Children.Add(_numberValue1);
            _numberRow2 = new StackPanel {
                Orientation = Orientation.Horizontal,
                Spacing = 8,
                Margin = new Thickness(0, 6, 0, 0)
            };
            _numberRow2.Children.Add(new TextBlock {
                Text = UIStrings.Get("dje_zB3AFXAQL_ejd"),
                VerticalAlignment = VerticalAlignment.Center,
                Margin = new Thickness(0, 0, 4, 0)
            });
            _numberValue2 = new NumericUpDown {
                Minimum = 0,
                Maximum = 999999999,
                Value = 0,
                Increment = 1,
                Width = 150
            };
            _numberRow2.Children.Add(_numberValue2);
            _numberRow2.IsVisible = IsBetweenOperator();
            ValuePanel.Children.Add(_numberRow2);
        }
        /// <summary>
        /// Builds two alternative editors: a count-plus-period row for Equals and NewerThan, and a
        /// from/to date pair for DateBetween. UpdateDatePanelVisibility shows exactly one of them.
        /// </summary>
        private void BuildDateValuePanel() {
            const int defaultDateValue = 1;
            _datePeriodPanel = new StackPanel { Orientation = Orientation.Horizontal, Spacing = 8 };
            _dateValue = new NumericUpDown {
                Minimum = 1,
                Maximum = 9999,
                Value = defaultDateValue
            };
            _datePeriodPanel.Children.Add(_dateValue);
            _datePeriod = new ComboBox { Width = 120 };
            // The periods are listed in the order Days, Months, Quarters, Years, so index 1
            // selects Months, the same fallback that GetPeriod uses.
            foreach (var period in new[] { DateFilter.Periods.Days, DateFilter.Periods.Months, DateFilter.Periods.Quarters, DateFilter.Periods.Years }) {
                _datePeriod.Items.Add(new ComboBoxItem { Content = FilterCriteriaDisplayHelper.GetPeriodName(period), Tag = period });
            }
            _datePeriod.SelectedIndex = 1;
            _datePeriodPanel.Children.Add(_datePeriod);
            ValuePanel!.Children.Add(_datePeriodPanel);
            _dateBetweenPanel = new StackPanel { Orientation = Orientation.Vertical, Spacing = 6 };
            // The range defaults to the whole current year, January 1 to December 31.
            _dateFrom = new DatePicker { SelectedDate = new DateTimeOffset(new DateTime(DateTime.Today.Year, 1, 1)), HorizontalAlignment = HorizontalAlignment.Left };
            _dateBetweenPanel.Children.Add(_dateFrom);
            _dateBetweenPanel.Children.Add(new TextBlock { Text = UIStrings.Get("dje_zB3AFXAQL_ejd"), HorizontalAlignment = HorizontalAlignment.Left });
            _dateTo = new DatePicker { SelectedDate = new DateTimeOffset(new DateTime(DateTime.Today.Year, 12, 31)), HorizontalAlignment = HorizontalAlignment.Left };
            _dateBetweenPanel.Children.Add(_dateTo);
            ValuePanel.Children.Add(_dateBetweenPanel);
            UpdateDatePanelVisibility();
        }
        /// <summary>
        /// Single numeric field from 0 to 9999, defaulting to 380, with a small dimmed note below
        /// it.
        /// </summary>
        private void BuildTypeValuePanel() {
            const int defaultTypeValue = 380;
            _typeValue = new NumericUpDown {
                Minimum = 0,
                Maximum = 9999,
                Value = defaultTypeValue,
                Width = 150,
                HorizontalAlignment = HorizontalAlignment.Left
            };
            ValuePanel!.Children.Add(_typeValue);
            ValuePanel.Children.Add(new TextBlock {
                Text = UIStrings.Get("dje_zB3AFXAQL_ejd"),
                Opacity = 0.7,
                FontSize = 11,
                TextWrapping = TextWrapping.Wrap,
                Margin = new Thickness(0, 6, 0, 0)
            });
        }
        /// <summary>
        /// Size and number toggle their second row on Between; dates switch between period and
        /// range panels, since they use DateBetween instead of Between.
        /// </summary>
        private void UpdateValuePanelVisibility(PropertyCategory category) {
            switch (category) {
                case PropertyCategory.Size:
                    _sizeRow2?.IsVisible = IsBetweenOperator();
                    break;
                case PropertyCategory.Number:
                    _numberRow2?.IsVisible = IsBetweenOperator();
                    break;
                case PropertyCategory.Date:
                    UpdateDatePanelVisibility();
                    break;
            }
        }
        /// <summary>
        /// Shows the range panel only for DateBetween and the period panel otherwise; null checks
        /// cover the case where no date editor is built.
        /// </summary>
        private void UpdateDatePanelVisibility() {
            var op = CurrentOperator();
            bool isBetween = op == FilterOperator.DateBetween;
            if (_datePeriodPanel != null) _datePeriodPanel.IsVisible = !isBetween;
            if (_dateBetweenPanel != null) _dateBetweenPanel.IsVisible = isBetween;
        }
        /// <summary>
        /// Null when the operator combo has no selection or the item has no FilterOperator tag;
        /// comparisons with it are then false.
        /// </summary>
        private bool IsBetweenOperator() => CurrentOperator() == FilterOperator.Between;
        private FilterOperator? CurrentOperator() =>
            OperatorCombo!.SelectedItem is ComboBoxItem item && item.Tag is FilterOperator op ? op : null;
        /// <summary>
        /// Opens a menu under the clicked control whose entries insert fixed text at the caret; it
        /// does nothing unless the text editor is showing.
        /// </summary>
        private void OnInsertPlaceholder(object? sender, RoutedEventArgs e) {
            if (_textBox == null || sender is not Control anchor) return;
            // Inserts at the caret, then sets the caret to the end of the inserted text plus
            // cursorOffsetFromEnd. A negative offset lands inside it: inserting 20 characters at
            // position 5 with offset -12 leaves the caret at 13.
            void AddPlaceholder(MenuFlyout flyout, string header, string textToInsert, int cursorOffsetFromEnd = 0) {
                var menuItem = new MenuItem { Header = header };
                menuItem.Click += (_, _) => {
                    if (_textBox == null) return;
                    // _textBox is checked again at click time, since the value panel may have been
                    // rebuilt while the menu was open.
                    int pos = _textBox.CaretIndex;
                    var currentText = _textBox.Text ?? string.Empty;
                    _textBox.Text = currentText.Insert(pos, textToInsert);
                    _textBox.CaretIndex = pos + textToInsert.Length + cursorOffsetFromEnd;
                    _textBox.Focus();
                };
                flyout.Items.Add(menuItem);
            }
            var menu = new MenuFlyout { Placement = PlacementMode.BottomEdgeAlignedLeft };
            AddPlaceholder(menu, UIStrings.Get("dje_zB3AFXAQL_ejd"), "dje_zB3AFXAQL_ejd" + UIStrings.Get("dje_zB3AFXAQL_ejd") + "dje_zB3AFXAQL_ejd");
            AddPlaceholder(menu, UIStrings.Get("dje_zB3AFXAQL_ejd"), "dje_zB3AFXAQL_ejd" + UIStrings.Get("dje_zB3AFXAQL_ejd") + "dje_zB3AFXAQL_ejd");
            menu.Items.Add(new Separator());
            AddPlaceholder(menu, UIStrings.Get("dje_zB3AFXAQL_ejd"), "dje_zB3AFXAQL_ejd", -12);
            AddPlaceholder(menu, UIStrings.Get("dje_zB3AFXAQL_ejd"), "dje_zB3AFXAQL_ejd", -3);
            menu.ShowAt(anchor);
        }
        /// <summary>
        /// Builds a criterion from the current selections and editors, asks for confirmation when
        /// the text reads with mixed separators, then stores it as a Single result and closes with
        /// true. Without a property or operator it returns and the dialog stays open.
        /// </summary>
        private async void OnOkClick(object? sender, RoutedEventArgs e) {
            var selectedItem = PropertyCombo!.SelectedItem as ComboBoxItem;
            if (selectedItem?.Tag is not FilterProperty prop) return;
            var operatorItem = OperatorCombo!.SelectedItem as ComboBoxItem;
            if (operatorItem?.Tag is not FilterOperator op) return;
            // An edit keeps the identity, connector and active flag of the original; everything
            // else comes from the editors.
            var criteria = _existing == null
                ? new FilterCriteria()
                : new FilterCriteria {
                    Id = _existing.Id,
                    Connector = _existing.Connector,
                    Active = _existing.Active
                };
            criteria.Property = prop;
            criteria.Operator = op;
            var category = GetPropertyCategory(prop);
            // The spaces option only counts for text, even when the hidden checkbox still holds a
            // value from an earlier load.
            criteria.EvaluateLeadingAndTrailingSpaces = category == PropertyCategory.Text && SpacesCheck!.IsChecked == true;
            switch (category) {
                case PropertyCategory.Text:
                    criteria.TextValue = _textBox?.Text ?? string.Empty;
                    break;
                case PropertyCategory.Size:
                    // LessThan and GreaterThan map directly; any other operator, in practice
                    // Between, maps to Between. Both values are always stored, and the cast
                    // truncates decimals, so 20.7 becomes 20.
                    criteria.SizeSettings = new FileSizeFilter {
                        Operator = op switch {
                            FilterOperator.LessThan => FileSizeFilter.ComparisonOperators.LowerThan,
                            FilterOperator.GreaterThan => FileSizeFilter.ComparisonOperators.GreaterThan,
                            _ => FileSizeFilter.ComparisonOperators.Between
                        },
                        Value1 = new FileSizeValue {
                            Value = (int)(_sizeValue1?.Value ?? 0),
                            Unit = GetUnit(_sizeUnit1)
                        },
                        Value2 = new FileSizeValue {
                            Value = (int)(_sizeValue2?.Value ?? 0),
                            Unit = GetUnit(_sizeUnit2)
                        }
                    };
                    break;
                case PropertyCategory.Number:
                    // Both amounts are stored whatever the operator; the operator itself stays on
                    // criteria.Operator.
                    criteria.NumberSettings = new FilterNumberSettings {
                        Value1 = _numberValue1?.Value ?? 0,
                        Value2 = _numberValue2?.Value ?? 0
                    };
                    break;
                case PropertyCategory.Date:
                    // Equals maps to EqualTo, NewerThan to BeforeOrAfter, and any other operator
                    // (DateBetween) to Between.
                    criteria.DateSettings = new DateFilter {
                        Operator = op == FilterOperator.Equals ? DateFilter.ComparisonOperators.EqualTo
                            : op == FilterOperator.NewerThan ? DateFilter.ComparisonOperators.BeforeOrAfter : DateFilter.ComparisonOperators.Between
                    };
                    // A range stores only the two dates, falling back to the current year's
                    // bounds; otherwise only count and period are stored.
                    if (op == FilterOperator.DateBetween) {
                        criteria.DateSettings.DateFrom = _dateFrom?.SelectedDate?.DateTime ?? new DateTime(DateTime.Today.Year, 1, 1);
                        criteria.DateSettings.DateTo = _dateTo?.SelectedDate?.DateTime ?? new DateTime(DateTime.Today.Year, 12, 31);
                    }
                    else {
                        criteria.DateSettings.Value = (int)(_dateValue?.Value ?? 1);
                        criteria.DateSettings.Period = GetPeriod(_datePeriod);
                    }
                    break;
                case PropertyCategory.Type:
                    // -1 is stored when no type editor exists; LoadExisting treats -1 as "keep the
                    // default".
                    criteria.InvoiceTypeValue = (int)(_typeValue?.Value ?? -1);
                    break;
            }
            // For text, the check gets the new and previous value; if a confirmation is needed and
            // the user declines, the method returns and the dialog stays open for editing.
            if (category == PropertyCategory.Text
                && FilterValueReading.NeedsMixedSeparatorConfirmation(criteria.TextValue, _existing?.TextValue)
                && !await MessageDialog.ShowConfirmAsync(
                    this,
                    UIStrings.Get("dje_zB3AFXAQL_ejd"),
                    string.Format(UIStrings.Get("dje_zB3AFXAQL_ejd"), FilterCriteriaDisplayHelper.DescribeTextReading(criteria.TextValue)),
                    UIStrings.Get("dje_zB3AFXAQL_ejd"))) {
                return;
            }
            { _resultKind = ResultKind.Single; _resultCriteria.Clear(); _resultCriteria.Add(criteria); Close(true); }
        }
        private void OnCancelClick(object? sender, RoutedEventArgs e) {
            Close(false);
        }
        /// <summary>
        /// Saves the window size on every close, including Cancel and closing via the window frame.
        /// </summary>
        protected override void OnClosing(WindowClosingEventArgs e) {
            WindowSizeHelper.Save(this);
            base.OnClosing(e);
        }
        /// <summary>
        /// Splits the current text value into several criteria after the user approves a preview,
        /// then stores them as a Split result and closes. Each early return leaves the dialog open.
        /// </summary>
        private async void OnSplitClick(object? sender, RoutedEventArgs e) {
            var selectedItem = PropertyCombo!.SelectedItem as ComboBoxItem;
            if (selectedItem?.Tag is not FilterProperty prop) return;
            var operatorItem = OperatorCombo!.SelectedItem as ComboBoxItem;
            if (operatorItem?.Tag is not FilterOperator op) return;
            var textValue = _textBox?.Text ?? string.Empty;
            // TrySplit returning null means the text, operator and spaces option give no split, so
            // the click does nothing.
            var splitResult = FilterTextSplitter.TrySplit(textValue, op, SpacesCheck!.IsChecked == true);
            if (splitResult == null) return;
            // The source carries connector and active flag from the edited criterion, defaulting
            // to And and active for a new one.
            var source = new FilterCriteria {
                Property = prop,
                Operator = op,
                TextValue = textValue,
                EvaluateLeadingAndTrailingSpaces = SpacesCheck!.IsChecked == true,
                Connector = _existing?.Connector ?? FilterLogicConnector.And,
                Active = _existing?.Active ?? true
            };
            var preview = new FilterSplitPreviewWindow();
            preview.SetPreview(source, splitResult);
            // Rejecting the preview keeps this dialog open without changes.
            if (!await preview.ShowDialog<bool>(this)) return;
            // The split is applied to a throwaway set holding only the source, and whatever that
            // set then contains becomes the result list that ApplyTo inserts in place of the
            // edited criterion.
            var tempSet = new FilterSet();
            tempSet.Criteria.Add(source);
            if (!FilterTextSplitter.ApplyToFilterSet(tempSet, source)) return;
            { _resultKind = ResultKind.Split; _resultCriteria.Clear(); _resultCriteria.AddRange(tempSet.Criteria); Close(true); }
        }
        /// <summary>
        /// Refreshes the mixed-separator hint first, then shows the split button only when it
        /// exists and a click would succeed.
        /// </summary>
        private void UpdateSplitButtonVisibility() {
            UpdateMixedSeparatorHint();
            if (SplitButton == null) return;
            var selectedItem = PropertyCombo?.SelectedItem as ComboBoxItem;
            bool isTextCategory = selectedItem?.Tag is FilterProperty prop && GetPropertyCategory(prop) == PropertyCategory.Text;
            var op = CurrentOperator();
            // Runs the same TrySplit test as OnSplitClick, so the button is visible exactly when
            // the current text, operator and spaces option give a split.
            bool visible = isTextCategory && _textBox != null && op != null
                && FilterTextSplitter.TrySplit(_textBox.Text ?? string.Empty, op.Value, SpacesCheck!.IsChecked == true) != null;
            SplitButton.IsVisible = visible;
        }

        /// <summary>
        /// Shows the hint only while a text editor exists and its text mixes and/or separators; the
        /// hint text is cleared when hidden.
        /// </summary>
        private void UpdateMixedSeparatorHint() {
            if (MixedSeparatorHint == null) return;
            var text = _textBox?.Text ?? string.Empty;
            var show = _textBox != null && FilterTextMatcher.ContainsMixedAndOr(text);
            MixedSeparatorHint.IsVisible = show;
            MixedSeparatorHint.Text = show
                ? string.Format(UIStrings.Get("dje_zB3AFXAQL_ejd"),
                    FilterCriteriaDisplayHelper.DescribeTextReading(text))
                : string.Empty;
        }
        /// <summary>
        /// Falls back to KB when nothing is selected, matching the default index in the size
        /// editors.
        /// </summary>
        private static FileSizeValue.Units GetUnit(ComboBox? combo) =>
            combo?.SelectedItem is ComboBoxItem item && item.Tag is FileSizeValue.Units u ? u : FileSizeValue.Units.KB;
        /// <summary>
        /// Falls back to Months when nothing is selected, matching the default index in the date
        /// editor.
        /// </summary>
        private static DateFilter.Periods GetPeriod(ComboBox? combo) =>
            combo?.SelectedItem is ComboBoxItem item && item.Tag is DateFilter.Periods p ? p : DateFilter.Periods.Months;
        /// <summary>
        /// Puts an existing criterion into the controls: property and operator first, under
        /// suppression, then a fresh value panel, then the stored values on top of its defaults.
        /// </summary>
        private void LoadExisting(FilterCriteria c) {
            // Suppression keeps the selection handlers from rebuilding with the first operator
            // before the stored operator is selected.
            _suppressEvents = true;
            SelectComboByTag(PropertyCombo!, c.Property);
            UpdateOperatorCombo(c.Property);
            SelectComboByTag(OperatorCombo!, c.Operator);
            _suppressEvents = false;
            // Built after the operator is selected, so the size and number second rows and the
            // date panels already match the stored operator.
            UpdateValuePanel(c.Property);
            // When a category's settings object is null, the editors keep their built-in defaults.
            switch (GetPropertyCategory(c.Property)) {
                case PropertyCategory.Text:
                    if (_textBox != null) _textBox.Text = c.TextValue ?? string.Empty;
                    break;
                case PropertyCategory.Size:
                    if (c.SizeSettings != null) {
                        if (_sizeValue1 != null) _sizeValue1.Value = c.SizeSettings.Value1.Value;
                        SelectComboByTag(_sizeUnit1!, c.SizeSettings.Value1.Unit);
                        if (_sizeValue2 != null) _sizeValue2.Value = c.SizeSettings.Value2.Value;
                        SelectComboByTag(_sizeUnit2!, c.SizeSettings.Value2.Unit);
                        _sizeRow2?.IsVisible = c.Operator == FilterOperator.Between;
                    }
                    break;
                case PropertyCategory.Number:
                    if (c.NumberSettings != null) {
                        if (_numberValue1 != null) _numberValue1.Value = c.NumberSettings.Value1;
                        if (_numberValue2 != null) _numberValue2.Value = c.NumberSettings.Value2;
                        _numberRow2?.IsVisible = c.Operator == FilterOperator.Between;
                    }
                    break;
                case PropertyCategory.Date:
                    if (c.DateSettings != null) {
                        if (c.Operator == FilterOperator.DateBetween) {
                            if (_dateFrom != null) _dateFrom.SelectedDate = new DateTimeOffset(c.DateSettings.DateFrom);
                            if (_dateTo != null) _dateTo.SelectedDate = new DateTimeOffset(c.DateSettings.DateTo);
                        }
                        else {
                            if (_dateValue != null) _dateValue.Value = c.DateSettings.Value;
                            SelectComboByTag(_datePeriod!, c.DateSettings.Period);
                        }
                    }
                    UpdateDatePanelVisibility();
                    break;
                case PropertyCategory.Type:
                    // -1 marks an unset type, so the default of 380 stays in the field.
                    if (_typeValue != null && c.InvoiceTypeValue != -1) _typeValue.Value = c.InvoiceTypeValue;
                    break;
            }
            // Restored for every category, though the checkbox is only visible for text.
            SpacesCheck!.IsChecked = c.EvaluateLeadingAndTrailingSpaces;
        }
        /// <summary>
        /// Selects the first item whose Tag equals the value; object.Equals compares boxed enums by
        /// value. When nothing matches, the selection stays unchanged.
        /// </summary>
        private static void SelectComboByTag(ComboBox combo, object tagValue) {
            if (combo == null) return;
            for (int i = 0; i < combo.Items.Count; i++) {
                if (combo.Items[i] is ComboBoxItem item && Equals(item.Tag, tagValue)) { combo.SelectedIndex = i; return; }
            }
        }
    }
}
