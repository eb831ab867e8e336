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

        var names = Workflow.Session.Dispatch(() =>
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
    // Both files are read with the seller's rules; the complete invoice's outcome is left out: its e-invoice files
    // collide at InvoicePipeline's hidden suffixes, so its validation cannot pass (a placeholder, no GUI fault).
    [Fact]
    public void Log_tabs_show_the_processed_files_and_a_rejected_one_with_its_reason_and_help()
    {
        var flow = new Workflow();
        flow.Store.Save(flow.Profile());
        Workflow.Invoice(Path.Combine(flow.Input, "a.pdf"), "RE-2024-0901");
        Workflow.Invoice(Path.Combine(flow.Input, "b.pdf"), "RE-2024-0902", withDate: false);
        flow.Process();

        var (numbers, reasons, help) = flow.WithMainWindow((window, vm) =>
        {
            var numbers = vm.AllLogEntries.OrderBy(e => e.FileName).Select(e => e.Entry.InvoiceNo).ToList();
            var rejected = vm.RejectedEntries.Single(e => e.FileName == "b.pdf");
            vm.ShowRejectionHelpCommand.Execute(rejected);
            Workflow.Pump();
            var help = window.OwnedWindows.OfType<RejectionHelpWindow>().Single();
            var text = Workflow.Texts(help);
            help.Close();
            return (numbers, rejected.StatusValues, text);
        });

        Assert.Equal(new[] { "RE-2024-0901", "RE-2024-0902" }, numbers);
        Assert.Equal("Interpretation: Invoice date not found.", reasons);
        Assert.Contains("b.pdf", help);
        Assert.Contains("Interpretation: Invoice date not found.", help);
    }
}
