using Avalonia.Controls;
using Avalonia.Interactivity;
using AutomaticZugferdGenerator.ViewModels;
using PrisaRel;

namespace AutomaticZugferdGenerator.Views.ProfileSettings;

/// <summary>
/// Regression runner embedded in the profile detail pane. Replays the
/// sample invoices through this profile and states plainly
/// whether the result matches the confirmed XMLs.
/// </summary>
public partial class PS_RegressionPage : UserControl
{
    private readonly ProfileSettingsViewModel _vm;

    public PS_RegressionPage() : this(new ProfileSettingsViewModel()) { }

    public PS_RegressionPage(ProfileSettingsViewModel vm)
    {
        _vm = vm;
        InitializeComponent();
    }

    /// <summary>One fixture file and its outcome.</summary>
    public sealed record Row(string File, string Result);

    private async void OnRun(object? sender, RoutedEventArgs e) => await RunAsync();

    /// <summary>
    /// Run and present.
    /// </summary>
    public async Task RunAsync()
    {
        RunButton.IsEnabled = false;
        SummaryText.Text = Localization.UIStrings.Get("PM_Regression_Running");
        try
        {
            var profile = _vm.Profile;
            var rows = new List<Row>();

            // Run under the rules being edited, so the
            // check reflects the working profile before it is saved.
            InvoiceRecognition.ExtractionRules? liveRules = null;
            if (_vm.RulesFileExists)
            {
                _vm.ApplySellerToRules();
                liveRules = _vm.Rules;
            }

            var result = await Task.Run(() =>
            {
                PdfEngine.Initialize();
                return ProfileRegression.Run(profile, Services.AppData.WorkRoot, liveRules);
            });

            // Project each deviation to its invoice so every fixture shows
            // its own verdict next to the summary.
            var deviations = result.Deviations.ToDictionary(
                d => d.Split(':')[0], d => d);

            var expected = RegressionCheck.ExpectedXmlFiles(profile.SampleFolder);
            foreach (var pdf in Directory.Exists(profile.SampleFolder)
                ? Directory.GetFiles(profile.SampleFolder, "*.pdf").OrderBy(f => f)
                : Enumerable.Empty<string>())
            {
                var name = Path.GetFileName(pdf);
                var confirmed = File.Exists(RegressionCheck.ConfirmedPathFor(pdf, profile.SampleFolder))
                    && expected.Length != 0;
                rows.Add(new Row(name,
                    deviations.TryGetValue(name, out var d)
                        ? d[(name.Length + 1)..].Trim()
                        : confirmed ? Localization.UIStrings.Get("PM_Regression_Pass") : Localization.UIStrings.Get("PM_Regression_NoConfirmed")));
            }

            ResultGrid.ItemsSource = rows;
            SummaryText.Text = result.Summary;
            profile.Locked = !result.Passed && result.WithExpected > 0;
            profile.LockReason = profile.Locked
                ? Localization.UIStrings.Get("PM_Regression_Lock") + string.Join(Localization.UIStrings.Get("PM_Error_PrefixSeparator"), result.Deviations.Take(3))
                : string.Empty;
        }
        catch (Exception ex)
        {
            SummaryText.Text = ex.Message;
        }
        finally
        {
            RunButton.IsEnabled = true;
        }
    }
}
