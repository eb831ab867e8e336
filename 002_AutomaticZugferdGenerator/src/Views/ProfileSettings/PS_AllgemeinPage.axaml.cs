/*
 * Holds two data shapes for a filter preview: a per-file result and a display row with a colour.
 * It also defines a page that passes each edit of its name box to the profile settings view model,
 * so the window title follows the typed name.
 */
using Avalonia.Controls;
using Avalonia.Media;
using AutomaticZugferdGenerator.ViewModels;

namespace AutomaticZugferdGenerator.Views.ProfileSettings;

/// <summary>Ein Filter-Vorschau-Ergebnis für eine einzelne Datei.</summary>
public sealed class FilterPreviewResult
{
    public string FileName     { get; set; } = string.Empty;
    public string FilePath     { get; set; } = string.Empty;
    public bool   Read         { get; set; }
    public bool   Matches      { get; set; }
    public string Reason       { get; set; } = string.Empty;
    public string ErrorMessage { get; set; } = string.Empty;
}

/// <summary>Anzeige-Zeile im Ergebnis-Panel.</summary>
public sealed class FilterPreviewRow
{
    public string FileName    { get; set; } = string.Empty;
    public string ResultText  { get; set; } = string.Empty;
    /// <summary>
    /// Gray stays the row colour until a caller sets another brush.
    /// </summary>
    public IBrush ResultBrush { get; set; } = Brushes.Gray;
}

public partial class PS_AllgemeinPage : UserControl
{
    private readonly ProfileSettingsViewModel _vm;

    /// <summary>
    /// Builds its own view model, so title updates reach a fresh instance that no other view
    /// shares.
    /// </summary>
    public PS_AllgemeinPage()
        : this(new ProfileSettingsViewModel())
    {
    }

    public PS_AllgemeinPage(ProfileSettingsViewModel vm)
    {
        _vm = vm;

        // _vm is assigned first, so any TextChanged raised while the markup loads already finds a
        // view model.
        InitializeComponent();
    }

    private void OnNameChanged(object? sender, TextChangedEventArgs e)
    {
        // Passes the text as it stands, which may be null.
        _vm.RefreshWindowTitle(NameTextBox.Text);
    }
}
