using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using Avalonia;
using Avalonia.Media;
using Avalonia.Styling;
using AutomaticZugferdGenerator.Localization;
using PrisaRel;
using MelroLia;
using InvoiceRecognition;

namespace AutomaticZugferdGenerator.Views.ProfileSettings;

// Display model for the filter criteria grid in the profile settings edit dialog.
// Each row represents one FilterCriteria.
public sealed class FilterCriteriaRow
{
    public string Property { get; set; } = string.Empty;
    public string Operator { get; set; } = string.Empty;
    public string ValueDisplay { get; set; } = string.Empty;

    // The editable columns (Aktiv, Kette/Gruppe) write straight back into the source
    // FilterCriteria, so the model stays in sync with the grid.
    private bool _active;
    private int _connectorIndex;

    // The underlying model, or null when there is none.
    public FilterCriteria? Source { get; set; }

    // The grid's columns (FilterCriteriaListView.axaml): criterion, its property group, deactivated mark, and/or cell.
    public string Description => Source is null ? $"{Property} {Operator} {ValueDisplay}" : FilterCriteriaDisplayHelper.DescribeShort(Source);
    public string Category => Source is null ? string.Empty : FilterCriteriaDisplayHelper.GetGroupHeader(FilterCriteriaDisplayHelper.PropertyGroups.Where(g => g.Properties.Contains(Source.Property))
        .Select(g => g.Group).DefaultIfEmpty(FilterCriteriaDisplayHelper.Group.InvoiceData).First());
    public string Status => Active ? string.Empty : UIStrings.Get("ProfileSettings.FilterPlainText.Deactivated");
    public bool ShowConnector => !IsFirstRow;

    // "Aktiv" checkbox
    public bool Active
    {
        get => _active;
        set
        {
            if (_active == value) return;
            _active = value;
            if (Source is not null) Source.Active = value;
        }
    }

    // which group the row belongs to (the "#" column)
    public int GroupIndex { get; set; }

    // The ("Kette") cell of the very first row is locked - it would have no effect there.
    public bool IsFirstRow { get; set; }

    // Fired whenever the connector value actually changes, so the dialog can repaint the
    // color-zone borders (which depend on the whole GroupIndex/ConnectorIndex layout).
    public Action? OnConnectorChanged { get; set; }

    // ("Kette") <-> ("Gruppe") switch: 0 = Kette, 1 = Gruppe.
    public int ConnectorIndex
    {
        get => _connectorIndex;
        set
        {
            if (_connectorIndex == value) return;
            _connectorIndex = value;
            if (Source is not null) Source.Connector = value == 1 ? FilterLogicConnector.Or : FilterLogicConnector.And;
            OnConnectorChanged?.Invoke();
        }
    }
}

// Evaluates the current profile filter logic against a set of sample PDFs and produces a
// human-readable per-file reason for each result. Used by the "Trefferprüfung" window.
public static class FilterPreviewHelper
{
    // Light/dark-mode aware colors for the preview result texts (green=match, red=no match,
    // gray=couldn't evaluate). Picked at row-build time via the app's current theme variant.
    private static readonly SolidColorBrush GreenLight = new(Color.Parse("#1A7F37"));
    private static readonly SolidColorBrush RedLight = new(Color.Parse("#D1242F"));
    private static readonly SolidColorBrush GrayLight = new(Color.Parse("#6E7781"));
    private static readonly SolidColorBrush GreenDark = new(Color.Parse("#3FB950"));
    private static readonly SolidColorBrush RedDark = new(Color.Parse("#F85149"));
    private static readonly SolidColorBrush GrayDark = new(Color.Parse("#8B949E"));

    // All PDF files in the profile's sample folder (top level only), name-sorted.
    // Returns an empty list when no folder is configured or the folder doesn't exist - callers
    // must treat an empty list as "no data", never as "0 hits".
    public static List<string> SamplePdfs(ProcessingProfile profile)
    {
        try
        {
            if (string.IsNullOrWhiteSpace(profile.SampleFolder) || !Directory.Exists(profile.SampleFolder))
                return new List<string>();

            return Directory.GetFiles(profile.SampleFolder, "*.pdf", SearchOption.TopDirectoryOnly)
                .OrderBy(f => f, StringComparer.OrdinalIgnoreCase)
                .ToList();
        }
        catch
        {
            return new List<string>();
        }
    }

    // Reads each file with the profile's extraction rules and evaluates the given FilterSet.
    // Per file, a failure to read (rules missing, PDF corrupt, ...) shows up as text - it must
    // never abort the whole run, hence the catch around each file.
    //
    // NOTE: pass the caller's CURRENT - possibly unsaved - FilterSet here, not a saved profile's.
    // This way the "Test hits" preview reflects exactly what the dialog is showing.
    public static List<FilterPreviewResult> Evaluate(ProcessingProfile profile, List<string> pdfs, MelroLia.FilterSet filterSet)
    {
        var results = new List<FilterPreviewResult>();

        ExtractionRules? rules = null;
        string? rulesError = null;
        try { rules = profile.LoadExtractionRules(); }
        catch (Exception ex) { rulesError = ex.Message; }

        PdfAnalyzer? analyzer = null;
        var evaluator = new ProfileFilterEvaluator();

        foreach (var pdfPath in pdfs)
        {
            var result = new FilterPreviewResult { FilePath = pdfPath, FileName = Path.GetFileName(pdfPath) };
            try
            {
                if (rules is null)
                {
                    result.ErrorMessage = rulesError ?? AutomaticZugferdGenerator.Localization.UIStrings.Get("settings.filterpreview.noExtractionRules");
                }
                else if (!File.Exists(pdfPath))
                {
                    result.ErrorMessage = AutomaticZugferdGenerator.Localization.UIStrings.Get("settings.filterpreview.fileNotFound");
                }
                else
                {
                    PdfEngine.Initialize();
                    analyzer ??= new PdfAnalyzer();

                    // Reuse the central read step so the preview extracts exactly what
                    // real processing would.
                    var read = InvoicePipeline.Read(pdfPath, rules, analyzer);
                    result.Read = true;

                    var report = evaluator.Explain(filterSet, FilterValues.From(pdfPath, read.Model, read.NormalizedText));
                    result.Matches = report.Matched;
                    result.Reason = FilterPreviewHelper.BuildReason(filterSet, report);
                }
            }
            catch (Exception ex)
            {
                result.ErrorMessage = ex.Message;
            }

            results.Add(result);
        }

        return results;
    }

    // Converts the evaluated files into the display rows of the test window, including a
    // theme-dependent brush per row.
    public static List<FilterPreviewRow> ToDisplayRows(List<FilterPreviewResult> results)
    {
        bool isDark = Avalonia.Application.Current?.ActualThemeVariant == ThemeVariant.Dark;
        var green = isDark ? GreenDark : GreenLight;
        var red = isDark ? RedDark : RedLight;
        var gray = isDark ? GrayDark : GrayLight;

        return results.Select(r =>
        {
            if (!string.IsNullOrEmpty(r.ErrorMessage))
            {
                return new FilterPreviewRow
                {
                    FileName = r.FileName,
                    ResultText = string.Format(AutomaticZugferdGenerator.Localization.UIStrings.Get("settings.filterpreview.error"), r.ErrorMessage),
                    ResultBrush = gray
                };
            }
            if (r.Matches)
            {
                return new FilterPreviewRow
                {
                    FileName = r.FileName,
                    ResultText = string.IsNullOrEmpty(r.Reason) ? AutomaticZugferdGenerator.Localization.UIStrings.Get("settings.filterpreview.matches") : r.Reason,
                    ResultBrush = green
                };
            }
            string noSuffix = string.IsNullOrEmpty(r.Reason) ? string.Empty : " - " + r.Reason + AutomaticZugferdGenerator.Localization.UIStrings.Get("settings.filterpreview.noSuffix");
            return new FilterPreviewRow
            {
                FileName = r.FileName,
                ResultText = AutomaticZugferdGenerator.Localization.UIStrings.Get("settings.filterpreview.noMatch") + noSuffix,
                ResultBrush = red
            };
        }).ToList();
    }

    // Short, readable reason WHY this FilterSet (always = the filter logic being configured in
    // the dialog, NOT any saved profile state) matched or not, for one file, e.g.
    // "Treffer (IBAN=DE...)". Thin wrapper around the shared MelroLia.FilterReasonBuilder;
    // only the UI language lives here.
    public static string BuildReason(MelroLia.FilterSet filterSet, FilterEvaluationReport report)
    {
        return MelroLia.FilterReasonBuilder.Build(filterSet, report, FilterCriteriaDisplayHelper.DescribeShort, new MelroLia.FilterReasonTexts
        {
            Matched = AutomaticZugferdGenerator.Localization.UIStrings.Get("settings.filterpreview.matches"),
            MatchedGroup = AutomaticZugferdGenerator.Localization.UIStrings.Get("settings.filterpreview.matchedGroup"),
            RowNotMet = AutomaticZugferdGenerator.Localization.UIStrings.Get("settings.filterpreview.rowNotMet"),
            MoreRows = AutomaticZugferdGenerator.Localization.UIStrings.Get("settings.filterpreview.moreRows"),
            Group = AutomaticZugferdGenerator.Localization.UIStrings.Get("settings.filterpreview.group"),
        });
    }
}
