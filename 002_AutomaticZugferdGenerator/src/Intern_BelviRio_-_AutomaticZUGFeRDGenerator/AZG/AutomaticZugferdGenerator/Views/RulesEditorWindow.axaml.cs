/*
 * Avalonia window whose controls are built from its paired XAML markup when constructed.
 */
using Avalonia.Controls;
using Avalonia.Markup.Xaml;

namespace AutomaticZugferdGenerator.Views;

public partial class RulesEditorWindow : Window
{
    public RulesEditorWindow()
    {
        InitializeComponent();
    }

    private void InitializeComponent()
    {
        AvaloniaXamlLoader.Load(this);
    }
}
