/*
 * Shows the app language and theme in two combo boxes, seeded from the view model's options, and
 * writes each user selection back into those options.
 */
using AutomaticZugferdGenerator.Localization;
using AutomaticZugferdGenerator.ViewModels;
using Avalonia.Controls;

namespace AutomaticZugferdGenerator.Views.Options;

public partial class OPT_AllgemeinPage : UserControl
{
    private readonly OptionsViewModel _vm;
    private readonly bool _loading;

    public OPT_AllgemeinPage() : this(new OptionsViewModel()) { }

    public OPT_AllgemeinPage(OptionsViewModel vm)
    {
        _vm = vm;
        InitializeComponent();
        DataContext = vm.Options;

        // Keeps the handlers from writing the constructor's initial selections back into the
        // options.
        _loading = true;
        var lang = string.IsNullOrEmpty(vm.Options.Language)
            ? PrisaRel.AppOptions.GetSystemLanguage()
            : vm.Options.Language;
        // An empty language falls back to the system one; any code starting with the German code
        // picks index 1, anything else index 0.
        LanguageCombo.SelectedIndex = lang.StartsWith(PrisaRel.LanguageCodes.German) ? 1 : 0;
        ThemeCombo.SelectedIndex    = (int)vm.Options.Theme;
        _loading = false;
    }

    private void OnLanguageChanged(object? sender, SelectionChangedEventArgs e)
    {
        if (_loading) return;
        _vm.Options.Language = LanguageCombo.SelectedIndex == 1 ? PrisaRel.LanguageCodes.German : PrisaRel.LanguageCodes.English;
    }

    private void OnThemeChanged(object? sender, SelectionChangedEventArgs e)
    {
        if (_loading) return;
        // Max turns a -1 "no selection" index into theme 0 before the cast to the enum.
        _vm.Options.Theme = (PrisaRel.AppTheme)System.Math.Max(0, ThemeCombo.SelectedIndex);
    }
}
