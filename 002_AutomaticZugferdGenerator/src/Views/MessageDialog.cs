/*
 * Shows modal dialogs over an owner window and reports which button closed them. Each public
 * helper passes Show button labels paired with integers, 1 for accept and 0 for decline, then maps
 * the returned integer to its own answer. Show records the clicked value in a captured local and
 * reads the optional text box after closing.
 */
using Avalonia;
using Avalonia.Controls;
using Avalonia.Controls.Primitives;
using Avalonia.Layout;
using Avalonia.Media;
using AutomaticZugferdGenerator.Localization;

namespace AutomaticZugferdGenerator.Views;

/// <summary>Centralized message dialog helpers for the Avalonia UI.</summary>
public static class MessageDialog
{
    /// <summary>
    /// ContinueWith drops the result tuple so callers only await the dialog closing.
    /// </summary>
    public static Task ShowInfoAsync(Window owner, string title, string message)
        => Show(owner, title, message, new[] { (UIStrings.Get("Common_Ok"), 0) }).ContinueWith(_ => { });

    /// <summary>
    /// Without defaultResult no button is marked default or cancel, and any close other than the
    /// confirm button yields false.
    /// </summary>
    public static async Task<bool> ShowConfirmAsync(Window owner, string title, string message, string? confirmText = null)
        => (await Show(owner, title, message, new[] { (confirmText ?? UIStrings.Get("Common_Yes"), 1), (UIStrings.Get("Common_Cancel"), 0) })).Result == 1;

    /// <summary>
    /// Passing defaultResult 0 makes No the default and cancel button and focuses it on open.
    /// </summary>
    public static async Task<bool> ShowYesNoAsync(Window owner, string title, string message)
        => (await Show(owner, title, message, new[] { (UIStrings.Get("Common_Yes"), 1), (UIStrings.Get("Common_No"), 0) }, defaultResult: 0)).Result == 1;

    public static async Task<string?> ShowInputAsync(Window owner, string title, string prompt, string initial = "")
    {
        var box = new TextBox { Text = initial, Width = 420 };
        var (result, value) = await Show(owner, title, prompt, new[] { (UIStrings.Get("Common_Ok"), 1), (UIStrings.Get("Common_Cancel"), 0) }, box);
        // Cancel and closing the window both leave result 0, so only OK returns the text, which
        // may be empty.
        return result == 1 ? value : null;
    }

    private static async Task<(int Result, string Value)> Show(Window owner, string title, string message,
        (string Text, int Value)[] buttons, TextBox? input = null, int? defaultResult = null)
    {
        // Stays 0 when the window closes without a button click, which every caller treats as
        // decline.
        int result = 0;
        var dialog = new Window
        {
            Title = title,
            Width = 480,
            SizeToContent = SizeToContent.Height,
            CanResize = false,
            ShowInTaskbar = false,
            WindowStartupLocation = WindowStartupLocation.CenterOwner,
            FontFamily = new FontFamily("Segoe UI Variable"),
            FontSize = 12
        };

        var panel = new StackPanel { Margin = new Thickness(16), Spacing = 12 };
        panel.Children.Add(new TextBlock { Text = message, TextWrapping = TextWrapping.Wrap, MaxWidth = 440 });
        if (input != null) panel.Children.Add(input);

        var buttonPanel = new StackPanel { Orientation = Orientation.Horizontal, Spacing = 8, HorizontalAlignment = HorizontalAlignment.Right };
        foreach (var (text, value) in buttons)
        {
            var button = new Button { Content = text, MinWidth = 100, Padding = new Thickness(12, 6), HorizontalContentAlignment = HorizontalAlignment.Center };
            button.Classes.Add("OutlinedButton");
            button.Click += (_, _) => { result = value; dialog.Close(); };
            if (defaultResult.HasValue && value == defaultResult.Value)
            {
                button.IsDefault = true;
                // Cancel is set only when the default is the 0-valued button, so Escape never
                // means accept.
                button.IsCancel = value == 0;
                dialog.Opened += (_, _) => button.Focus();
            }
            buttonPanel.Children.Add(button);
        }
        panel.Children.Add(buttonPanel);
        dialog.Content = panel;

        await dialog.ShowDialog(owner);
        // Without an input box the returned value is an empty string.
        return (result, input?.Text ?? string.Empty);
    }
}
