using CommunityToolkit.Mvvm.ComponentModel;

namespace AutomaticZugferdGenerator.ViewModels;

/// <summary>
/// An entry in the settings navigation with a display label and a tooltip.
/// </summary>
public sealed partial class SettingsCategoryItem : ObservableObject
{
    public SettingsCategoryItem(string baseName)
    {
        BaseName = baseName;
        // The label starts as the base name until a localized text is set. ToString returns it, so
        // lists show the label.
        _label = baseName;
    }

    /// <summary>The entry's stable id, independent of the display language.</summary>
    public string BaseName { get; }

    [ObservableProperty]
    private string _label;

    [ObservableProperty]
    private string _tip = string.Empty;

    public override string ToString() => Label;
}
