/*
 * Binds an Avalonia settings page to a profile view model: the combo box selects the output format
 * (index 1 is XRechnung, any other index ZUGFeRD EN16931) and the checkbox toggles VAT-from-gross
 * rounding, each written straight back to the view model.
 */
using Avalonia.Controls;
using Avalonia.Interactivity;
using AutomaticZugferdGenerator.ViewModels;

using AutomaticZugferdGenerator.Localization;
namespace AutomaticZugferdGenerator.Views.ProfileSettings;

public partial class PS_AusgabePage : UserControl
{
    private readonly ProfileSettingsViewModel _vm;
    private bool _loading;

    /// <summary>
    /// Creates its own view model, so edits made here reach no other page.
    /// </summary>
    public PS_AusgabePage() : this(new ProfileSettingsViewModel()) { }

    public PS_AusgabePage(ProfileSettingsViewModel vm)
    {
        _vm = vm;
        InitializeComponent();
        // Mutes OnFormatChanged while the initial index is set, so merely loading cannot rewrite a
        // non-XRechnung format as ZugferdEn16931.
        _loading = true;
        FormatCombo.SelectedIndex = vm.Profile.OutputFormat == PrisaRel.OutputFormat.XRechnung ? 1 : 0;
        _loading = false;

        // Re-reads the rule on every attach, so the checkbox reflects changes made while the page
        // was detached.
        AttachedToVisualTree += (_, _) => VatRoundingCheck.IsChecked = _vm.Rules.VatFromGrossRounding;
    }

    private void OnVatRoundingClick(object sender, RoutedEventArgs e)
        => _vm.Rules.VatFromGrossRounding = VatRoundingCheck.IsChecked ?? false;

    private void OnFormatChanged(object sender, SelectionChangedEventArgs e)
    {
        if (_loading) return;
        _vm.Profile.OutputFormat = FormatCombo.SelectedIndex == 1
            ? PrisaRel.OutputFormat.XRechnung
            : PrisaRel.OutputFormat.ZugferdEn16931;
    }
}
