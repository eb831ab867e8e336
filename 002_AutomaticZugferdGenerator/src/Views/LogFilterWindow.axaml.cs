/*
 * Edits the log filter held by the main view model in a dialog. The view-model constructor copies
 * the current filter into six outcome checkboxes, a profile text box and two date pickers. OK
 * writes the controls back into that same filter object in place, and Cancel just closes without
 * touching it.
 */
using System;
using AutomaticZugferdGenerator.ViewModels;
using PrisaRel;
using Avalonia.Controls;
using Avalonia.Interactivity;

namespace AutomaticZugferdGenerator.Views
{
    public partial class LogFilterWindow : Window
    {
        /// <summary>
        /// Null when the parameterless constructor is used; OK then only closes the window.
        /// </summary>
        private readonly MainWindowViewModel? _vm;

        public LogFilterWindow()
        {
            InitializeComponent();
        }

        /// <summary>
        /// Chains to this() so the named controls exist before they are filled in.
        /// </summary>
        public LogFilterWindow(MainWindowViewModel vm) : this()
        {
            _vm = vm;
            var f = vm.LogFilter;

            DeliveredCheck.IsChecked = f.Outcomes.Contains(FileOutcome.Delivered);
            ReviewCheck.IsChecked    = f.Outcomes.Contains(FileOutcome.Review);
            RejectedCheck.IsChecked  = f.Outcomes.Contains(FileOutcome.Rejected);
            FilteredCheck.IsChecked  = f.Outcomes.Contains(FileOutcome.Filtered);
            ErrorCheck.IsChecked     = f.Outcomes.Contains(FileOutcome.Error);
            SkippedCheck.IsChecked   = f.Outcomes.Contains(FileOutcome.Skipped);
            ProfileBox.Text          = f.Profile;
            FromPicker.SelectedDate  = f.From.HasValue ? new DateTimeOffset(f.From.Value) : null;
            ToPicker.SelectedDate    = f.To.HasValue   ? new DateTimeOffset(f.To.Value)   : null;
        }

        private void OnOkClick(object? sender, RoutedEventArgs e)
        {
            if (_vm != null)
            {
                var f = _vm.LogFilter;
                // Cleared first so that outcomes left unchecked drop out of the filter.
                f.Outcomes.Clear();
                if (DeliveredCheck.IsChecked == true)
                {
                    f.Outcomes.Add(FileOutcome.Delivered);
                    // One checkbox stands for both Delivered and Sent, while loading only reads
                    // Delivered.
                    f.Outcomes.Add(FileOutcome.Sent);
                }
                if (ReviewCheck.IsChecked == true)   f.Outcomes.Add(FileOutcome.Review);
                if (RejectedCheck.IsChecked == true)  f.Outcomes.Add(FileOutcome.Rejected);
                if (FilteredCheck.IsChecked == true)  f.Outcomes.Add(FileOutcome.Filtered);
                if (ErrorCheck.IsChecked == true)     f.Outcomes.Add(FileOutcome.Error);
                if (SkippedCheck.IsChecked == true)   f.Outcomes.Add(FileOutcome.Skipped);

                f.Profile = ProfileBox.Text?.Trim() ?? string.Empty;
                // .Date keeps the calendar date and drops the time of day, and a cleared picker
                // yields null.
                f.From    = FromPicker.SelectedDate?.Date;
                f.To      = ToPicker.SelectedDate?.Date;
            }
            Close();
        }

        private void OnCancelClick(object? sender, RoutedEventArgs e) => Close();
    }
}
