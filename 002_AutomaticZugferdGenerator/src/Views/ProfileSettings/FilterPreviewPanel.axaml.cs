/*
 * Previews how a profile's filter set evaluates against sample PDFs, hiding itself when the
 * profile, filter set or samples are missing. Evaluation runs on a background task over a cloned
 * filter set, and the results are posted back to the UI thread.
 */
using Avalonia.Controls;
using Avalonia.Interactivity;
using Avalonia.Threading;
using System.Threading.Tasks;
using AutomaticZugferdGenerator.Localization;
using PrisaRel;
using MelroLia;

namespace AutomaticZugferdGenerator.Views.ProfileSettings;

public partial class FilterPreviewPanel : UserControl
{
    private ProcessingProfile _profile;
    private FilterSet _filterSet;
    /// <summary>
    /// Each refresh that starts an evaluation increments this counter, and a posted result is
    /// applied only if its captured value is still current, so older evaluations are dropped.
    /// </summary>
    private int _version;

    public FilterPreviewPanel()
    {
        InitializeComponent();
        AttachedToVisualTree += (_, _) => Refresh();
    }

    public void Configure(ProcessingProfile profile, FilterSet filterSet)
    {
        _profile = profile;
        _filterSet = filterSet;
        Refresh();
    }

    public void Refresh()
    {
        if (_profile == null || _filterSet == null)
        {
            RootBorder.IsVisible = false;
            return;
        }

        var pdfs = FilterPreviewHelper.SamplePdfs(_profile);
        if (pdfs.Count == 0)
        {
            RootBorder.IsVisible = false;
            return;
        }

        RootBorder.IsVisible = true;
        BusyText.IsVisible = true;

        var version = ++_version;
        var profile = _profile;
        // The background task works on this snapshot, so later edits to _filterSet don't affect
        // it.
        var set = ProfileFilter.Clone(_filterSet);
        _ = Task.Run(() =>
        {
            var results = FilterPreviewHelper.Evaluate(profile, pdfs, set);
            Dispatcher.UIThread.Post(() =>
            {
                if (version != _version)
                    return;

                BusyText.IsVisible = false;
                PreviewGrid.ItemsSource = null;
                PreviewGrid.ItemsSource = FilterPreviewHelper.ToDisplayRows(results);
            });
        });
    }

    private void OnRefreshClick(object sender, RoutedEventArgs e) => Refresh();
}
