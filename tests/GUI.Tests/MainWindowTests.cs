using System.Linq;
using Avalonia;
using Avalonia.Controls;
using Avalonia.Headless;
using Avalonia.LogicalTree;
using AutomaticZugferdGenerator;
using AutomaticZugferdGenerator.Services;
using AutomaticZugferdGenerator.ViewModels;
using AutomaticZugferdGenerator.Views;
using PrisaRel;
using Xunit;

namespace GUI.Tests;

public class MainWindowTests
{
    // The App's styles and resources under the headless platform; its default data root kept in a temp folder.
    public static AppBuilder BuildAvaloniaApp()
    {
        Environment.SetEnvironmentVariable("XDG_CONFIG_HOME", Directory.CreateTempSubdirectory("azg-gui-home").FullName);
        return AppBuilder.Configure<App>().UseSkia().UseHeadless(new AvaloniaHeadlessPlatformOptions { UseHeadlessDrawing = false }).WithInterFont();
    }

    [Fact]
    public void Main_window_lists_the_profiles_of_the_data_root()
    {
        var root = Directory.CreateTempSubdirectory("azg-gui-root").FullName;
        var store = new ProfileStore(root);
        store.Save(new ProcessingProfile { Name = "Muster GmbH", InputFolder = Path.Combine(root, "in") });
        store.Save(new ProcessingProfile { Name = "Beispiel AG", Enabled = false });

        using var session = HeadlessUnitTestSession.StartNew(typeof(MainWindowTests));
        var names = session.Dispatch(() =>
        {
            AppData.Initialize(root);
            var window = new MainWindow { DataContext = new MainWindowViewModel() };
            window.Show();
            var grid = window.GetLogicalDescendants().OfType<DataGrid>().First(g => g.ItemsSource == ((MainWindowViewModel)window.DataContext).Profiles);
            var shown = grid.ItemsSource!.Cast<ProfileItemViewModel>().Select(p => p.Name).ToList();
            window.Close();
            return shown;
        }, CancellationToken.None).GetAwaiter().GetResult();

        Assert.Equal(new[] { "Beispiel AG", "Muster GmbH" }, names);
    }
}
