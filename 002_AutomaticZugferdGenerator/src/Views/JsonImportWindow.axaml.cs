/*
 * An Avalonia dialog that asks how to handle import conflicts and closes with true for OK or false
 * for Cancel.
 */
using Avalonia.Controls;

namespace AutomaticZugferdGenerator.Views;

public partial class JsonImportWindow : Window
{
    public JsonImportWindow()
    {
        InitializeComponent();
    }

    /// <summary>
    /// Overwrite wins over Skip; if neither radio is checked, AddAsCopy is the fallback.
    /// </summary>
    public PrisaRel.ImportConflictMode SelectedMode =>
        OverwriteRadio.IsChecked == true ? PrisaRel.ImportConflictMode.Overwrite :
        SkipRadio.IsChecked == true ? PrisaRel.ImportConflictMode.Skip :
        PrisaRel.ImportConflictMode.AddAsCopy;

    void OnOk(object? sender, Avalonia.Interactivity.RoutedEventArgs e) => Close(true);
    void OnCancel(object? sender, Avalonia.Interactivity.RoutedEventArgs e) => Close(false);
}
