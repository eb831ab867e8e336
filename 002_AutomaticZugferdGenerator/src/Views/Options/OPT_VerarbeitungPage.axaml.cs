/*
 * Options page that binds its controls to a view model's Options and shows the application root
 * folder, which a handler opens.
 */
using Avalonia.Controls;
using Avalonia.Interactivity;
using AutomaticZugferdGenerator.Services;
using AutomaticZugferdGenerator.ViewModels;
namespace AutomaticZugferdGenerator.Views.Options;

public partial class OPT_VerarbeitungPage : UserControl
{
    public OPT_VerarbeitungPage() : this(new OptionsViewModel()) { }
    public OPT_VerarbeitungPage(OptionsViewModel vm)
    {
        InitializeComponent();
        DataContext = vm.Options;
        RootBox.Text = AppData.DisplayRoot;
    }
    /// <summary>
    /// Opens Root itself, not the DisplayRoot text shown in RootBox.
    /// </summary>
    private void OnOpenRoot(object? sender, RoutedEventArgs e)
        => AppData.OpenPath(AppData.Root);
}
