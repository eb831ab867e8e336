/*
 * Shows the version history with a new view model as its data context, closes on OK, and copies
 * the model's clipboard text on request.
 */
using Avalonia.Controls;
using Avalonia.Interactivity;
using AutomaticZugferdGenerator.ViewModels;

namespace AutomaticZugferdGenerator.Views;

public partial class VersionHistoryWindow : Window
{
    public VersionHistoryWindow()
    {
        InitializeComponent();
        DataContext = new VersionHistoryViewModel();
    }

    private void OnOkClick(object? sender, RoutedEventArgs e) => Close();

    /// <summary>
    /// The handler is async void, so the catch below keeps clipboard failures from escaping to the
    /// UI dispatcher.
    /// </summary>
    private async void OnCopyClick(object? sender, RoutedEventArgs e)
    {
        // Nothing is copied if the data context has been replaced by another type or no clipboard
        // is available.
        if (DataContext is not VersionHistoryViewModel vm || Clipboard is null)
            return;
        try
        {
            await Clipboard.SetTextAsync(vm.ClipboardText);
        }
        catch
        {
            // Clipboard unavailable — silently ignore.
        }
    }
}
