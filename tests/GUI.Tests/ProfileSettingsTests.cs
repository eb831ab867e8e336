using System.Linq;
using Avalonia.Controls;
using Avalonia.LogicalTree;
using AutomaticZugferdGenerator.Localization;
using AutomaticZugferdGenerator.ViewModels;
using AutomaticZugferdGenerator.Views.ProfileSettings;
using InvoiceRecognition;
using MelroLia;
using TaskType = PrisaRel.TaskType;
using PrisaRel;
using Xunit;

namespace GUI.Tests;

/// <summary>The profile settings as the main window opens them, one test per page group.</summary>
public class ProfileSettingsTests
{
    private static ProfileSettingsViewModel Settings(Window dialog) => (ProfileSettingsViewModel)dialog.DataContext!;

    [Fact]
    public void New_profile_without_its_folders_is_refused_then_saved_with_folders_and_master_data()
    {
        var flow = new Workflow();
        var (message, names) = flow.WithMainWindow((window, vm) =>
        {
            var dialog = Workflow.OpenSettings(window, vm, isNew: true);
            Workflow.Click(dialog, UIStrings.Get("Ok"));
            var box = dialog.OwnedWindows.Single();
            var message = Workflow.Texts(box);
            box.Close();

            var settings = Settings(dialog);
            settings.Profile.Name = "Muster GmbH";
            settings.Profile.SampleFolder = flow.Samples;
            settings.Profile.InputFolder = flow.Input;
            settings.Profile.OutputFolder = Path.Combine(flow.Root, "Ausgang");
            settings.SelectCategory(4); // master data: the sample folder's rules
            settings.Seller.Street = "Lindenweg 1";
            Workflow.Click(dialog, UIStrings.Get("Ok"));
            return (message, flow.Store.Load().Select(p => p.Name).ToList());
        });

        Assert.Contains("Input folder must point to an existing directory.", message);
        Assert.Contains("Output folder is required.", message);
        Assert.Equal(new[] { "Muster GmbH" }, names);
        var rules = ExtractionRules.Load(ExtractionRules.PathIn(flow.Samples));
        Assert.Equal(("Muster GmbH", "Lindenweg 1"), (rules.Seller.Name, rules.Seller.Street));
    }

    [Fact]
    public void A_task_added_in_the_settings_is_saved_with_the_profile()
    {
        var flow = new Workflow();
        flow.Store.Save(flow.Profile());
        flow.WithMainWindow((window, vm) =>
        {
            var dialog = Workflow.OpenSettings(window, vm, isNew: false);
            Settings(dialog).AddTaskCommand.Execute(TaskType.Move);
            Settings(dialog).SelectedTaskItem!.Task.FixedPath = Path.Combine(flow.Root, "Archiv");
            // "if the file already exists": the second item is the second choice of the task's option
            dialog.GetLogicalDescendants().OfType<ComboBox>().Single(c => c.Name == "ExistsCombo").SelectedIndex = 1;
            Workflow.Click(dialog, UIStrings.Get("Ok"));
            return 0;
        });

        var task = flow.Store.Load().Single().Tasks.Single();
        Assert.Equal((TaskType.Move, Path.Combine(flow.Root, "Archiv"), FileExistsOption.Overwrite), (task.Type, task.FixedPath, task.ExistsOption));
    }

    [Fact]
    public void A_file_the_filter_does_not_match_goes_to_the_folder_the_filter_names()
    {
        var flow = new Workflow();
        flow.Store.Save(flow.Profile());
        string foreign = Directory.CreateDirectory(Path.Combine(flow.Root, "Fremd")).FullName;
        var row = flow.WithMainWindow((window, vm) =>
        {
            var dialog = Workflow.OpenSettings(window, vm, isNew: false);
            var profile = Settings(dialog).Profile;
            // the criterion window stops at a hidden-text placeholder (its Icon); the criterion goes in as it would save it
            profile.Filter.Criteria.Add(new FilterCriteria { Property = FilterProperty.DocumentText, Operator = FilterOperator.Contains, TextValue = "Beispiel AG" });
            profile.FilterMismatchAction = FilterMismatchAction.CustomFolder;
            profile.FilterMismatchFolder = foreign;
            Settings(dialog).SelectCategory(3);
            Workflow.Pump();
            var row = (FilterCriteriaRow)dialog.GetLogicalDescendants().OfType<DataGrid>().First(g => g.ItemsSource is IEnumerable<FilterCriteriaRow>).ItemsSource!.Cast<object>().Single();
            Workflow.Click(dialog, UIStrings.Get("Ok"));
            return row.Description;
        });
        Workflow.Invoice(Path.Combine(flow.Input, "fremd.pdf"), "RE-2024-0903", buyer: "Andere AG");

        var entry = flow.Process().Single();

        Assert.Contains("\"Beispiel AG\"", row);
        Assert.Equal((FileOutcome.Filtered, Path.Combine(foreign, "fremd.pdf")), (entry.Outcome, entry.MovedTo));
        Assert.True(File.Exists(entry.MovedTo));
    }

    [Fact]
    public void Result_preview_shows_the_recognised_fields_of_a_sample()
    {
        var flow = new Workflow();
        flow.Store.Save(flow.Profile());
        var text = flow.WithMainWindow((window, vm) =>
        {
            var dialog = Workflow.OpenSettings(window, vm, isNew: false);
            Settings(dialog).SelectPostCategory(0);
            var page = (Control)Settings(dialog).ActivePageContent!;
            Workflow.Pump(() => Workflow.Texts(page).Contains("RE-2024-0815"));
            return Workflow.Texts(page);
        });

        Assert.Contains("Beispiel AG", text);
        Assert.Contains("RE-2024-0815", text);
        Assert.Contains("1190", text);
    }

    [Fact]
    public void Regression_check_compares_the_samples_with_their_confirmed_xml_and_locks_the_profile_on_a_deviation()
    {
        var flow = new Workflow();
        flow.Store.Save(flow.Profile());
        // the confirmed reference of the sample is another invoice (RE-2025-0815)
        Directory.CreateDirectory(Path.Combine(flow.Samples, "Confirmed"));
        File.Copy(Path.Combine(AppContext.BaseDirectory, "../../../../AZG.Tests/Tasks/invoice.xml"), RegressionCheck.ConfirmedPathFor("muster.pdf", flow.Samples));
        var (rows, summary, reason) = flow.WithMainWindow((window, vm) =>
        {
            var dialog = Workflow.OpenSettings(window, vm, isNew: false);
            Settings(dialog).SelectCategory(ProfileSettingsViewModel.RegressionCategoryIndex);
            Workflow.Pump();
            var page = (Control)Settings(dialog).ActivePageContent!;
            var grid = page.GetLogicalDescendants().OfType<DataGrid>().Single();
            Workflow.Click(dialog, UIStrings.Get("PM_Regression_Run"));
            Workflow.Pump(() => grid.ItemsSource != null);
            var rows = grid.ItemsSource!.Cast<PS_RegressionPage.Row>().ToList();
            var summary = page.GetLogicalDescendants().OfType<TextBlock>().Single(t => t.Name == "SummaryText").Text;
            Workflow.Click(dialog, UIStrings.Get("Ok"));
            return (rows, summary, flow.Store.Load().Single().LockReason);
        });

        var row = rows.Single();
        Assert.Equal("muster.pdf", row.File);
        Assert.Contains("Referenz RE-2025-0815, Lauf RE-2024-0815", row.Result);
        Assert.Equal("1/1 Beispiele mit Referenz weichen ab", summary);
        Assert.StartsWith(UIStrings.Get("PM_Regression_Lock") + "muster.pdf: ", reason);
    }

    [Fact]
    public void A_sample_without_its_own_confirmed_xml_is_not_passed_and_saving_keeps_the_creation_time()
    {
        var flow = new Workflow();
        var profile = flow.Profile();
        profile.CreationTime = new DateTime(2020, 1, 2, 3, 4, 5);
        flow.Store.Save(profile);
        Workflow.Invoice(Path.Combine(flow.Samples, "zweite.pdf"), "RE-2024-0816");
        Directory.CreateDirectory(Path.Combine(flow.Samples, "Confirmed"));
        File.Copy(Path.Combine(AppContext.BaseDirectory, "../../../../AZG.Tests/Tasks/invoice.xml"), RegressionCheck.ConfirmedPathFor("muster.pdf", flow.Samples));
        var rows = flow.WithMainWindow((window, vm) =>
        {
            var dialog = Workflow.OpenSettings(window, vm, isNew: false);
            Settings(dialog).SelectCategory(ProfileSettingsViewModel.RegressionCategoryIndex);
            Workflow.Pump();
            var grid = ((Control)Settings(dialog).ActivePageContent!).GetLogicalDescendants().OfType<DataGrid>().Single();
            Workflow.Click(dialog, UIStrings.Get("PM_Regression_Run"));
            Workflow.Pump(() => grid.ItemsSource != null);
            var rows = grid.ItemsSource!.Cast<PS_RegressionPage.Row>().ToList();
            Workflow.Click(dialog, UIStrings.Get("Ok"));
            return rows;
        });

        Assert.Equal(UIStrings.Get("PM_Regression_NoConfirmed"), rows.Single(r => r.File == "zweite.pdf").Result);
        Assert.Equal(new DateTime(2020, 1, 2, 3, 4, 5), flow.Store.Load().Single().CreationTime);
    }
}
