/*
 * Drives the sample-based rule editor. A folder of invoice PDFs is loaded, and its rules are
 * either read from the folder or derived from the samples. Each file then runs through
 * InvoicePipeline.Process in the background, and the outcome is stored on its SampleFile.
 * Selecting a file rebuilds Fields and renders the current page with rectangles for located values
 * and drawn regions. Region, label and column-role edits change Rules, set RulesDirty and rerun
 * ReprocessAsync; Save is the only method here that writes the rules file. A version counter drops
 * results from superseded runs, a ten-second timer folds folder changes into Files, and
 * _navigating keeps list rebuilds from acting like user selections.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.IO;
using System.Linq;
using System.Text;
using System.Threading.Tasks;
using Avalonia;
using Avalonia.Controls;
using Avalonia.Media;
using Avalonia.Media.Imaging;
using Avalonia.Threading;
using PrisaRel;
using AutomaticZugferdGenerator.Controls;
using AutomaticZugferdGenerator.Localization;
using AutomaticZugferdGenerator.Services;
using AutomaticZugferdGenerator.Views.ProfileSettings;
using CommunityToolkit.Mvvm.ComponentModel;
using CommunityToolkit.Mvvm.Input;
using InvoiceCore;
using InvoiceRecognition;
using PelmeLor_;

namespace AutomaticZugferdGenerator.ViewModels;

/// <summary>
/// Sample-driven rule maintenance: pick a folder of invoice PDFs and the page
/// shows the converted result for the selected one, region by region. Editing
/// maps directly onto the real pipeline (extraction rules), so what appears
/// here is what processing produces.
/// </summary>
public partial class RulesEditorViewModel : ObservableObject
{
    /// <summary>
    /// Kept in path order, ordinal and ignoring case, both by the load sort and by the insertion in
    /// CheckFolderAsync. Each entry carries its own Result, Check, Error and Confirmed state from
    /// the last run that reached it.
    /// </summary>
    public ObservableCollection<SampleFile> Files { get; } = new();
    /// <summary>
    /// Rebuilt by ShowFile for the selected file. Position rows sit directly after the group header
    /// row, and only while the accordion is expanded.
    /// </summary>
    public ObservableCollection<FieldItem> Fields { get; } = new();

    /// <summary>The rules being edited. Null until a folder has been loaded.</summary>
    public ExtractionRules? Rules { get; private set; }

    /// <summary>
    /// Set by DeriveAsync only when the build reports inconsistent samples; every other derivation
    /// clears it.
    /// </summary>
    [ObservableProperty] private string _sampleWarning = string.Empty;

    /// <summary>
    /// Stays null until a load finds at least one file. CheckFolderAsync compares against it to
    /// drop a scan that outlived a folder switch.
    /// </summary>
    [ObservableProperty]
    [NotifyPropertyChangedFor(nameof(HasFolder))]
    private string? _folder;
    /// <summary>A sample folder is loaded.</summary>
    public bool HasFolder => Folder != null;
    /// <summary>
    /// Per-session subfolder that receives the conversion output. It is empty until a folder has
    /// been loaded, which is what CleanupWorkFolder checks before deleting.
    /// </summary>
    private string _workDir = string.Empty;
    /// <summary>
    /// Text appended to the status line that says where the current rules came from. It is set on
    /// load, on derivation and on save.
    /// </summary>
    private string _rulesNote = string.Empty;
    /// <summary>
    /// Zero-based page of the selected file. Rules and value sources count pages from one, so page
    /// numbers are computed as _pageIndex + 1.
    /// </summary>
    private int _pageIndex;
    /// <summary>
    /// Refreshed from the processed document and again from every render; NextPage uses it as its
    /// upper bound.
    /// </summary>
    private int _pageCount;
    /// <summary>
    /// Every ReprocessAsync increments this and compares it both on the worker thread and before
    /// applying results on the UI thread. Example: run 3 is busy when an edit starts run 4, so run
    /// 3 stops before its next file and writes no further results.
    /// </summary>
    private int _version; // invalidates stale background runs
    /// <summary>
    /// Starts with an empty name until LoadFolderAsync formats it with the profile or folder name.
    /// </summary>
    [ObservableProperty] private string _title = UIStrings.Format(dje_zLLAJE49MRS9T59YNTQT7TGK3NX3Y4H423A_ejd.dje_zB3AFXAQL_ejd(308839886), string.Empty);
    [ObservableProperty] private string _status = string.Empty;
    [ObservableProperty] private bool _seriesHasProblems;
    [ObservableProperty] private bool _seriesAllValid;
    [ObservableProperty] private bool _busy;
    /// <summary>
    /// Changing it rebuilds the whole view through OnSelectedFileChanged.
    /// </summary>
    [ObservableProperty] private SampleFile? _selectedFile;
    [ObservableProperty]
    [NotifyPropertyChangedFor(nameof(CanRemoveRegion), nameof(HasSelection))]
    private FieldItem? _selectedField;
    /// <summary>
    /// Bitmap of the current page only; it is null whenever the selected file has no result.
    /// </summary>
    [ObservableProperty] private Bitmap? _pageImage;
    /// <summary>
    /// Rectangles for the current page in PDF point coordinates, one per located value with a box
    /// plus each drawn region that found nothing.
    /// </summary>
    [ObservableProperty] private IReadOnlyList<OverlayRect> _overlays = Array.Empty<OverlayRect>();
    /// <summary>
    /// Key of the field emphasised on the page; it follows the selected field except during list
    /// rebuilds.
    /// </summary>
    [ObservableProperty] private string? _highlightKey;
    [ObservableProperty]
    [NotifyPropertyChangedFor(nameof(IsDrawing), nameof(DrawHint))]
    private string? _drawKey;
    /// <summary>A drawing mode is active — the next drag selects a region.</summary>
    public bool IsDrawing => DrawKey != null;
    /// <summary>The selected field has a user-defined box.</summary>
    public bool CanRemoveRegion => SelectedField != null && Rules?.Regions.ContainsKey(SelectedField.Key) == true;
    /// <summary>A field is selected.</summary>
    public bool HasSelection => SelectedField != null;
    /// <summary>Prompt shown while drawing.</summary>
    public string DrawHint => DrawKey != null
        ? UIStrings.Format(dje_zLLAJE49MRS9T59YNTQT7TGK3NX3Y4H423A_ejd.dje_zB3AFXAQL_ejd(308839561), FieldCatalog.Label(DrawKey))
        : string.Empty;
    [ObservableProperty] private string _pageLabel = dje_zLLAJE49MRS9T59YNTQT7TGK3NX3Y4H423A_ejd.dje_zB3AFXAQL_ejd(308865149);
    [ObservableProperty] private string _zoomLabel = dje_zLLAJE49MRS9T59YNTQT7TGK3NX3Y4H423A_ejd.dje_zB3AFXAQL_ejd(308839750);
    /// <summary>
    /// Zoom in rendered pixels per PDF point. SetZoom and ApplyFitWidth keep it between 0.5 and 4;
    /// 1.5 applies only until fit-width first sets it.
    /// </summary>
    [ObservableProperty] private double _pixelsPerPoint = 1.5;
    /// <summary>
    /// Device scale reported back by the renderer for the bitmap currently shown.
    /// </summary>
    [ObservableProperty] private double _pageBitmapScale = 1;
    [ObservableProperty] private string _deriveLog = string.Empty;
    [ObservableProperty] private string _checkText = string.Empty;
    /// <summary>
    /// Display scale passed to the renderer, clamped to 0.5–8 by SetDeviceScale.
    /// </summary>
    private double _deviceScale = 1;
    /// <summary>
    /// True until the user zooms by hand. After that, viewport resizes no longer change the zoom.
    /// </summary>
    private bool _fitWidth = true;
    /// <summary>
    /// Last reported viewport width. At zero, fit-width is skipped because there is nothing to fit
    /// to.
    /// </summary>
    private double _viewportWidth;
    /// <summary>
    /// True after any edit or derivation that Save has not yet written; UpdateStatus then adds a
    /// marker to the status text.
    /// </summary>
    [ObservableProperty] private bool _rulesDirty;
    [ObservableProperty] private string _confirmLabel = UIStrings.Get(dje_zLLAJE49MRS9T59YNTQT7TGK3NX3Y4H423A_ejd.dje_zB3AFXAQL_ejd(308839762));
    /// <summary>
    /// The confirm button state below is recomputed only by UpdateConfirmState.
    /// </summary>
    [ObservableProperty] private bool _confirmButtonEnabled;
    [ObservableProperty] private Geometry? _confirmIcon;
    [ObservableProperty] private IBrush _confirmIconBrush = new SolidColorBrush(Color.Parse(dje_zLLAJE49MRS9T59YNTQT7TGK3NX3Y4H423A_ejd.dje_zB3AFXAQL_ejd(308839611)));

    /// <summary>
    /// Position rows of the current file. They are kept here so PlaceLineItems can reinsert them in
    /// their original order after a collapse.
    /// </summary>
    private System.Collections.Generic.List<FieldItem> _lineItems = new();
    /// <summary>
    /// Builds the group header row for a given expanded state. It stays null when the current file
    /// has no position rows, which turns ToggleLines and PlaceLineItems into no-ops.
    /// </summary>
    private System.Func<bool, FieldItem>? _makeLinesGroup;
    /// <summary>Invoice positions start out accordioned, but once the user has toggled
    /// them that choice holds for the rest of the session — even across file switches,
    /// which rebuild the whole field list. Null means no decision yet this session.</summary>
    private bool? _linesExpandedByUser;
    /// <summary>
    /// Without a user decision, the accordion is expanded only for five or fewer positions: 3
    /// positions open expanded, 8 open collapsed.
    /// </summary>
    private bool LinesExpanded => _linesExpandedByUser ?? _lineItems.Count <= 5;

    /// <summary>Fixed key of the accordion header shown for the invoice positions.</summary>
    public const string LinesGroupKey = "Lines";

    /// <summary>
    /// Set while Fields is rebuilt, so OnSelectedFieldChanged does not cancel drawing, jump pages
    /// or move the highlight for selections made by code.
    /// </summary>
    private bool _navigating;
    /// <summary>
    /// Created on the first load and reused for later folders.
    /// </summary>
    private DispatcherTimer? _folderTimer;

    /// <summary>Loads a sample folder: picks the PDFs, uses the rules file in the folder
    /// when there is one, else derives draft rules from the samples, and processes the
    /// series. Only an explicit save writes the rules.</summary>
    public async Task LoadFolderAsync(string folder, string? profileName = null)
    {
        // Busy stays true through derivation and processing; ReprocessAsync clears it when its run
        // ends, and the early exits here clear it themselves.
        Busy = true;
        Status = UIStrings.Format(dje_zLLAJE49MRS9T59YNTQT7TGK3NX3Y4H423A_ejd.dje_zB3AFXAQL_ejd(308839917), folder);

        try
        {
            // Engine setup and the directory listing run on the thread pool. The case-insensitive
            // sort matches the insertion order CheckFolderAsync uses later.
            var pdfs = await Task.Run(() =>
            {
                PdfEngine.Initialize();
                return Directory.GetFiles(folder, dje_zLLAJE49MRS9T59YNTQT7TGK3NX3Y4H423A_ejd.dje_zB3AFXAQL_ejd(308870486))
                    .OrderBy(f => f, StringComparer.OrdinalIgnoreCase)
                    .ToList();
            });
            // An empty folder leaves the previous session untouched, including Folder, Files and
            // Rules.
            if (pdfs.Count == 0)
            {
                Status = UIStrings.Get(dje_zLLAJE49MRS9T59YNTQT7TGK3NX3Y4H423A_ejd.dje_zB3AFXAQL_ejd(308839934));
                Busy = false;
                return;
            }

            // The profile name wins when given, otherwise the last folder segment is used. The
            // trailing separator is trimmed so GetFileName does not return an empty name.
            Folder = folder;
            Title = UIStrings.Format(dje_zLLAJE49MRS9T59YNTQT7TGK3NX3Y4H423A_ejd.dje_zB3AFXAQL_ejd(308839886),
                string.IsNullOrWhiteSpace(profileName)
                    ? Path.GetFileName(folder.TrimEnd(Path.DirectorySeparatorChar))
                    : profileName!.Trim());
            // Work subfolders older than a day are removed before this session's folder, named
            // from the local time, is chosen.
            PurgeStaleWorkFolders(Path.Combine(AppData.WorkRoot, dje_zLLAJE49MRS9T59YNTQT7TGK3NX3Y4H423A_ejd.dje_zB3AFXAQL_ejd(308839901)));
            _workDir = Path.Combine(AppData.WorkRoot, dje_zLLAJE49MRS9T59YNTQT7TGK3NX3Y4H423A_ejd.dje_zB3AFXAQL_ejd(308839901),
                DateTime.Now.ToString(dje_zLLAJE49MRS9T59YNTQT7TGK3NX3Y4H423A_ejd.dje_zB3AFXAQL_ejd(308839727)));

            // SelectedFile is cleared so ReprocessAsync, called with selectFirst, can select
            // whichever file finishes first.
            Files.Clear();
            foreach (var p in pdfs)
                Files.Add(new SampleFile { Name = Path.GetFileName(p), Path = p });
            Fields.Clear();
            PageImage = null; Overlays = Array.Empty<OverlayRect>();
            SelectedFile = null;

            // A rules file is used only if it loads and is not empty. An empty one is still handed
            // to DeriveAsync as the base, so its seller profile carries over.
            var path = ExtractionRules.PathIn(folder);
            var loaded = File.Exists(path) ? ExtractionRules.Load(path) : null;
            if (loaded != null && !loaded.IsEmpty)
            {
                Rules = loaded;
                _rulesNote = UIStrings.Get(dje_zLLAJE49MRS9T59YNTQT7TGK3NX3Y4H423A_ejd.dje_zB3AFXAQL_ejd(308839733));
                DeriveLog = UIStrings.Format(dje_zLLAJE49MRS9T59YNTQT7TGK3NX3Y4H423A_ejd.dje_zB3AFXAQL_ejd(308839707), path, loaded.Fields.Count, loaded.Regions.Count);
                RulesDirty = false;
            }
            else
            {
                // Derived rules are treated as unsaved until Save writes them.
                await DeriveAsync(pdfs, loaded);
                _rulesNote = UIStrings.Get(dje_zLLAJE49MRS9T59YNTQT7TGK3NX3Y4H423A_ejd.dje_zB3AFXAQL_ejd(308839849));
                RulesDirty = true;
            }

            // The watch starts only after Rules is set, because CheckFolderAsync returns early
            // while Rules is null.
            StartFolderWatch();
            await ReprocessAsync(selectFirst: true);
        }
        catch (Exception ex)
        {
            // Any failure ends with the message in the status line. State assigned before the
            // failure is kept.
            Status = UIStrings.Format(dje_zLLAJE49MRS9T59YNTQT7TGK3NX3Y4H423A_ejd.dje_zB3AFXAQL_ejd(308839779), ex.Message);
            Busy = false;
        }
    }

    /// <summary>Checks every ten seconds whether PDFs were added to or removed
    /// from the folder; new files are folded in, removed ones dropped.</summary>
    private void StartFolderWatch()
    {
        // Timer and handler are created once, so repeated loads do not attach the Tick handler
        // twice.
        if (_folderTimer == null)
        {
            _folderTimer = new DispatcherTimer { Interval = TimeSpan.FromSeconds(10) };
            _folderTimer.Tick += async (_, _) => await CheckFolderAsync();
        }
        _folderTimer.Start();
    }

    /// <summary>Stops the folder watch; called when the editor window closes, so the
    /// timer can't keep running against a disposed editor.</summary>
    public void StopFolderWatch() => _folderTimer?.Stop();

    /// <summary>Removes this session's conversion output from the work folder — it is
    /// only worth keeping while rules are being edited.</summary>
    public void CleanupWorkFolder()
    {
        // An empty _workDir means no session was started. Delete failures are ignored, so closing
        // goes ahead regardless.
        try { if (_workDir.Length > 0 && Directory.Exists(_workDir)) Directory.Delete(_workDir, recursive: true); }
        catch { /* temp data; never block closing on it */ }
    }

    /// <summary>
    /// Deletes subfolders whose last write is more than a day old. Each deletion is wrapped
    /// separately, so one folder that cannot be removed does not stop the rest.
    /// </summary>
    private static void PurgeStaleWorkFolders(string parent)
    {
        try
        {
            if (!Directory.Exists(parent)) return;
            foreach (var dir in Directory.GetDirectories(parent))
                if (DateTime.UtcNow - Directory.GetLastWriteTimeUtc(dir) > TimeSpan.FromDays(1))
                    try { Directory.Delete(dir, recursive: true); } catch { }
        }
        catch { }
    }

    private async Task CheckFolderAsync()
    {
        // The folder is captured so a switch during the awaited comparison can be detected
        // afterwards.
        var folder = Folder;
        // Skipped while a load or run is busy; the next tick ten seconds later tries again.
        if (folder == null || Rules == null || Busy) return;
        var known = Files.Select(f => f.Path).ToList();
        var (added, removed) = await Task.Run(() => FolderProcessor.CompareSampleFolder(folder, known));
        // Checked again after the await, because a folder switch or a new run may have started
        // meanwhile.
        if (folder != Folder || Busy || (added.Count == 0 && removed.Count == 0)) return;

        // Copied with ToList so removal does not change the sequence being enumerated.
        foreach (var f in Files.Where(f => removed.Contains(f.Path)).ToList())
            Files.Remove(f);
        var freshArrivals = new List<SampleFile>();
        foreach (var p in added)
        {
            var f = new SampleFile { Name = Path.GetFileName(p), Path = p };
            // A linear scan finds the first entry that sorts after the new path. Example: with
            // a.pdf and c.pdf listed, B.pdf is inserted at index 1.
            var i = 0;
            while (i < Files.Count && StringComparer.OrdinalIgnoreCase.Compare(Files[i].Path, p) < 0) i++;
            Files.Insert(i, f);
            freshArrivals.Add(f);
        }
        // If the selection's PDF was removed, pick somewhere still visible —
        // preferring a file that already has its (re)computed result.
        if (SelectedFile != null && !Files.Contains(SelectedFile)) SelectedFile = null;
        // May stay null when no file has a result yet; ReprocessAsync with selectFirst then
        // selects the first new file to finish.
        SelectedFile ??= Files.FirstOrDefault(f => f.Result != null);

        // Only the new files are processed and the others keep their results. A removal alone just
        // recomputes the status line.
        if (freshArrivals.Count > 0) await ReprocessAsync(selectFirst: true, only: freshArrivals);
        else UpdateStatus();
    }

    private async Task DeriveAsync(System.Collections.Generic.List<string> pdfs, ExtractionRules? baseRules)
    {
        Status = UIStrings.Get(dje_zLLAJE49MRS9T59YNTQT7TGK3NX3Y4H423A_ejd.dje_zB3AFXAQL_ejd(308839870));
        // Callers reach this only after Folder is set.
        var name = Path.GetFileName(Folder!.TrimEnd(Path.DirectorySeparatorChar));
        // The editor's seller profile: existing rules are authoritative, else
        // detect it from the samples' embedded XML.
        var seller = baseRules?.Seller ?? AutoRules.SellerFromEmbeddedXml(pdfs) ?? new SellerConfig();
        // Sample selection and the rule build run on the thread pool. baseRules, possibly null, is
        // passed as the starting point.
        var result = await Task.Run(() =>
        {
            var samples = AutoRules.SelectSamples(pdfs, 6);
            return AutoRules.Build(name, samples, seller, baseRules);
        });
        // Rules is replaced as a whole by the build result.
        Rules = result.Rules;
        DeriveLog = string.Join(Environment.NewLine, result.Log);
        SampleWarning = result.SamplesInconsistent
            ? UIStrings.Format(dje_zLLAJE49MRS9T59YNTQT7TGK3NX3Y4H423A_ejd.dje_zB3AFXAQL_ejd(308839808), result.InvoiceNoFound, result.SampleCount, result.BuyersComplete)
            : string.Empty;
    }

    /// <summary>Processes the series with the current rules in the background.</summary>
    /// <param name="only">Process only these files, keeping the existing results of the rest.</param>
    private async Task ReprocessAsync(bool selectFirst = false, IEnumerable<SampleFile>? only = null)
    {
        // Does nothing before a folder and rules exist.
        if (Rules == null || Folder == null) return;
        // Claiming a new version makes any earlier run stop at its next check.
        var version = ++_version;
        Busy = true;
        Status = UIStrings.Get(dje_zLLAJE49MRS9T59YNTQT7TGK3NX3Y4H423A_ejd.dje_zB3AFXAQL_ejd(308839752));

        // The file list is copied, and rules, work folder and folder are captured, so later
        // changes to Files or Folder do not affect this run.
        var files = (only ?? Files).ToList();
        var rules = Rules;
        var workDir = _workDir;
        var folder = Folder;

        await Task.Run(async () =>
        {
            // One analyzer and one expected-XML list are shared by every file of the run.
            var parser = new PdfAnalyzer();
            var xmlFiles = RegressionCheck.ExpectedXmlFiles(folder);
            var options = new ConversionOptions { OutputDirectory = workDir };
            foreach (var f in files)
            {
                // Checked before each file, so a superseded run stops between files rather than
                // mid-file.
                if (version != _version) return;
                ConversionResult? r = null;
                ExpectedCheck? check = null;
                string? error = null;
                // A failure becomes the file's Error and the loop continues. If Evaluate throws
                // after Process succeeded, Result is kept and Check stays null.
                try
                {
                    r = InvoicePipeline.Process(f.Path, rules, options, parser);
                    check = RegressionCheck.Evaluate(r, xmlFiles);
                }
                catch (Exception ex) { error = ex.Message; }
                // Confirmation state comes only from whether the confirmed file exists for this
                // PDF.
                var confirmed = File.Exists(RegressionCheck.ConfirmedPathFor(f.Path, folder));

                // Results are applied on the UI thread, and each is awaited so updates arrive in
                // file order.
                await Dispatcher.UIThread.InvokeAsync(() =>
                {
                    // Checked again because a newer run may have started while this update was
                    // queued.
                    if (version != _version) return;
                    f.Result = r; f.Check = check; f.Error = error; f.Confirmed = confirmed;
                    // With selectFirst and nothing selected, the first finished file becomes the
                    // selection, which renders it through OnSelectedFileChanged. Otherwise only a
                    // selected file is refreshed, keeping its page and field.
                    if (selectFirst && SelectedFile == null) SelectedFile = f;
                    else if (ReferenceEquals(f, SelectedFile))
                    {
                        ShowFile(f, keepView: true);
                        UpdateConfirmState();
                    }
                });
            }
        });

        // A superseded run leaves Busy and the status line to the run that replaced it.
        if (version != _version) return;
        Busy = false;
        UpdateStatus();
    }

    /// <summary>Files that failed to process or whose result was rejected.</summary>
    private int ProblemCount =>
        Files.Count(f => f.Error != null || f.Result?.Rejected == true);
    /// <summary>
    /// A file can count here and in ProblemCount at the same time.
    /// </summary>
    private int InvalidCount => Files.Count(f => f.Result?.Validation.IsInvalid == true);

    private void UpdateStatus()
    {
        // Example: 10 files with 7 accepted, 2 rejected and 1 error give successful 7 and problems
        // 3, so SeriesAllValid is false.
        var successful = Files.Count(f => f.Result is { Rejected: false });
        var problems = ProblemCount;
        var confirmed = Files.Count(f => f.Confirmed);
        var invalid = InvalidCount;
        Status = UIStrings.Format(dje_zLLAJE49MRS9T59YNTQT7TGK3NX3Y4H423A_ejd.dje_zB3AFXAQL_ejd(308839579),
            Files.Count, successful, problems, confirmed, invalid, _rulesNote,
            RulesDirty ? UIStrings.Get(dje_zLLAJE49MRS9T59YNTQT7TGK3NX3Y4H423A_ejd.dje_zB3AFXAQL_ejd(308839663)) : string.Empty);
        // The flags must be set after Status is assigned, because OnStatusChanged clears both of
        // them.
        SeriesHasProblems = problems > 0 || invalid > 0;
        SeriesAllValid = !SeriesHasProblems && Files.Count > 0 && successful == Files.Count;
        UpdateConfirmState();
    }

    [RelayCommand]
    private async Task Derive()
    {
        // Re-derives from every listed file, using the current rules as the base.
        if (Folder == null || Rules == null) return;
        Busy = true;
        try
        {
            await DeriveAsync(Files.Select(f => f.Path).ToList(), Rules);
        }
        catch (Exception ex)
        {
            // If the build fails, Rules keeps its previous value because DeriveAsync assigns it
            // only after the build returns.
            Status = UIStrings.Format(dje_zLLAJE49MRS9T59YNTQT7TGK3NX3Y4H423A_ejd.dje_zB3AFXAQL_ejd(308839779), ex.Message);
            Busy = false;
            return;
        }
        _rulesNote = UIStrings.Get(dje_zLLAJE49MRS9T59YNTQT7TGK3NX3Y4H423A_ejd.dje_zB3AFXAQL_ejd(308839849));
        RulesDirty = true; // derived rules only count as a profile once saved
        await ReprocessAsync();
    }

    /// <summary>Writes the current rules (including any drawn regions) into the
    /// sample folder and returns the path written.</summary>
    public string? Save()
    {
        // Returns null when no folder or rules are loaded.
        if (Folder == null || Rules == null) return null;
        var path = ExtractionRules.PathIn(Folder);
        Rules.Save(path);
        RulesDirty = false;
        _rulesNote = UIStrings.Get(dje_zLLAJE49MRS9T59YNTQT7TGK3NX3Y4H423A_ejd.dje_zB3AFXAQL_ejd(308839733));
        UpdateStatus();
        // Assigned after UpdateStatus, so the save message replaces the summary and
        // OnStatusChanged clears the series flags.
        Status = UIStrings.Format(dje_zLLAJE49MRS9T59YNTQT7TGK3NX3Y4H423A_ejd.dje_zB3AFXAQL_ejd(308839664), path);
        return path;
    }

    [RelayCommand]
    private void DrawForSelected()
    {
        // Only editable keys can enter drawing mode.
        if (SelectedField != null && FieldCatalog.IsEditable(SelectedField.Key))
            DrawKey = SelectedField.Key;
    }

    [RelayCommand]
    private void CancelDraw() => DrawKey = null;

    /// <summary>A user-defined area was drawn or its handles dragged on the page.</summary>
    public async Task OnOverlayEditedAsync(OverlayEdit e)
    {
        if (Rules == null) return;
        // The region is recorded on the page currently shown, counted from one.
        var pageNo = _pageIndex + 1;
        // Any earlier region for this key is replaced. Coordinates are rounded to one decimal, so
        // 123.456 is stored as 123.5.
        Rules.Regions[e.Key] = new RegionRule
        {
            Page = pageNo,
            X = System.Math.Round(e.X, 1),
            Y = System.Math.Round(e.Y, 1),
            Width = System.Math.Round(e.Width, 1),
            Height = System.Math.Round(e.Height, 1),
        };
        // Drawing mode ends with the first completed region.
        DrawKey = null;
        RulesDirty = true;
        // Show the new box right away; the reprocess pass then refreshes
        // the overlays from its result.
        var updated = Overlays.Where(o => o.Key != e.Key).ToList();
        updated.Add(new OverlayRect(e.Key, FieldCatalog.Label(e.Key), e.X, e.Y, e.Width, e.Height,
                                    FieldCatalog.ColorOf(e.Key), IsEditable: true, IsUserDefined: true));
        Overlays = updated;
        // The drawn field stays emphasised while the page is reprocessed.
        HighlightKey = e.Key;
        await ReprocessAsync();
    }

    [RelayCommand]
    private async Task RemoveRegion()
    {
        if (Rules == null || SelectedField == null) return;
        // A field without a drawn region changes nothing and triggers no reprocess.
        if (!Rules.Regions.Remove(SelectedField.Key)) return;
        RulesDirty = true;
        await ReprocessAsync();
    }

    public async Task ApplyLabelsAsync(FieldItem item, string text)
    {
        if (Rules == null || !item.CanEditLabels) return;
        // One label per line: whitespace is trimmed, blank lines are dropped, and case-insensitive
        // duplicates keep their first spelling. "Total\r\n total \n\nSum" becomes Total and Sum.
        var labels = text.Split('\n').Select(l => l.Trim('\r', ' ', '\t'))
            .Where(l => l.Length > 0).Distinct(StringComparer.OrdinalIgnoreCase).ToList();
        var current = Rules.LabelsOf(item.Key) ?? new List<string>();
        // The comparison is case-sensitive, so a case-only change still counts as an edit. An
        // identical list skips the reprocess.
        if (current.SequenceEqual(labels, StringComparer.Ordinal)) return;
        Rules.SetLabels(item.Key, labels);
        // The editor text is rewritten with the normalised labels.
        item.LabelsText = string.Join(Environment.NewLine, labels);
        RulesDirty = true;
        await ReprocessAsync();
    }

    /// <summary>
    /// Requires an accepted result that is not confirmed yet.
    /// </summary>
    public bool CanConfirmExpected =>
        SelectedFile?.Result is { Rejected: false } && !SelectedFile.Confirmed;

    // Applies to the selected file only — never to the whole series.
    [RelayCommand(CanExecute = nameof(CanConfirmExpected))]
    private void ConfirmExpected()
    {
        var f = SelectedFile;
        // Runs the same checks as CanExecute; for a rejected result, only a status message is
        // produced and nothing is written.
        if (f?.Result == null || Folder == null) return;
        if (f.Result.Rejected)
        {
            Status = UIStrings.Get(dje_zLLAJE49MRS9T59YNTQT7TGK3NX3Y4H423A_ejd.dje_zB3AFXAQL_ejd(308839631));
            return;
        }
        var changed = RegressionCheck.ConfirmExpected(f.Result, Folder);
        f.Confirmed = true;
        // The check is evaluated again with a freshly read list of expected files.
        f.Check = RegressionCheck.Evaluate(f.Result, RegressionCheck.ExpectedXmlFiles(Folder));
        UpdateStatus();
        UpdateConfirmState();
        Status = UIStrings.Format(dje_zLLAJE49MRS9T59YNTQT7TGK3NX3Y4H423A_ejd.dje_zB3AFXAQL_ejd(308839466), changed);
    }

    private void UpdateConfirmState()
    {
        // With no files, the label shows no count; otherwise it shows confirmed out of total.
        var total = Files.Count;
        var done = Files.Count(f => f.Confirmed);
        var f = SelectedFile;

        // Confirms the currently selected file only, with its own count of how
        // many of the batch are already confirmed (independent steps).
        ConfirmLabel = total == 0
            ? UIStrings.Get(dje_zLLAJE49MRS9T59YNTQT7TGK3NX3Y4H423A_ejd.dje_zB3AFXAQL_ejd(308839762))
            : UIStrings.Format(f?.Confirmed == true ? dje_zLLAJE49MRS9T59YNTQT7TGK3NX3Y4H423A_ejd.dje_zB3AFXAQL_ejd(308839451) : dje_zLLAJE49MRS9T59YNTQT7TGK3NX3Y4H423A_ejd.dje_zB3AFXAQL_ejd(308839485), done, total);
        // Enabled whenever there is a result that is either confirmed or accepted.
        ConfirmButtonEnabled = f?.Result != null && (f.Confirmed || !f.Result.Rejected);
        // Green check when the file's result has been confirmed, red cross otherwise.
        var good = f?.Confirmed == true;
        // Resolved through the app root so it stays correct in secondary windows
        // (the Rules Editor is its own window).
        ConfirmIcon = Application.Current?.FindResource(good ? dje_zLLAJE49MRS9T59YNTQT7TGK3NX3Y4H423A_ejd.dje_zB3AFXAQL_ejd(308839540) : dje_zLLAJE49MRS9T59YNTQT7TGK3NX3Y4H423A_ejd.dje_zB3AFXAQL_ejd(308839522)) as Geometry;
        ConfirmIconBrush = new SolidColorBrush(Color.Parse(good ? dje_zLLAJE49MRS9T59YNTQT7TGK3NX3Y4H423A_ejd.dje_zB3AFXAQL_ejd(308839513) : dje_zLLAJE49MRS9T59YNTQT7TGK3NX3Y4H423A_ejd.dje_zB3AFXAQL_ejd(308839611)));
        // CanExecute depends on SelectedFile and Confirmed, so it is refreshed on every state
        // update.
        ConfirmExpectedCommand.NotifyCanExecuteChanged();
    }

    /// <summary>Discards the confirmation of the selected file entirely — the state
    /// as if never confirmed. The file appears as ✘ again and must be confirmed anew.</summary>
    public void WithdrawConfirmation()
    {
        var f = SelectedFile;
        // Does nothing unless the selected file is confirmed.
        if (f == null || Folder == null || !f.Confirmed) return;
        RegressionCheck.WithdrawConfirmation(f.Path, Folder);
        f.Confirmed = false;
        // The check is recomputed only when there is a result to compare.
        if (f.Result != null)
            f.Check = RegressionCheck.Evaluate(f.Result, RegressionCheck.ExpectedXmlFiles(Folder));
        UpdateStatus();
        Status = UIStrings.Format(dje_zLLAJE49MRS9T59YNTQT7TGK3NX3Y4H423A_ejd.dje_zB3AFXAQL_ejd(308839511), f.Name);
    }

    [RelayCommand]
    private void PrevFile() { int i = SelectedFile == null ? -1 : Files.IndexOf(SelectedFile); if (i > 0) SelectedFile = Files[i - 1]; }
    [RelayCommand]
    private void NextFile() { int i = SelectedFile == null ? -1 : Files.IndexOf(SelectedFile); if (i + 1 < Files.Count) SelectedFile = Files[i + 1]; }

    partial void OnStatusChanged(string value)
    {
        // Any new status clears the series flags until UpdateStatus sets them again.
        SeriesHasProblems = false;
        SeriesAllValid = false;
    }

    partial void OnSelectedFileChanged(SampleFile? value)
    {
        // A file change resets the page to the first one and clears the highlight.
        ShowFile(value, keepView: false);
        UpdateConfirmState();
    }

    partial void OnSelectedFieldChanged(FieldItem? value)
    {
        // Selections made by code during rebuilds are ignored here.
        if (_navigating) return;
        // Selecting a different field ends drawing mode for the previous key.
        if (DrawKey != null && value?.Key != DrawKey) DrawKey = null;
        // A field located on another page switches to that page. Missing-field rows have page 0
        // and never move the view.
        if (value != null && value.Source.Page >= 1 && value.Source.Page - 1 != _pageIndex)
        {
            _pageIndex = value.Source.Page - 1;
            RenderPage();
        }
        HighlightKey = value?.Key;
    }

    /// <summary>Shows a result and, when the processed file changed, renders it.</summary>
    private void ShowFile(SampleFile? f, bool keepView)
    {
        // The flag covers the whole rebuild, including the early return, because it is reset in
        // finally.
        _navigating = true;
        // When the view is kept, the selected or highlighted key is remembered so the same row can
        // be reselected after the rebuild.
        var keepKey = keepView ? (SelectedField?.Key ?? HighlightKey) : null;
        try
        {
            Fields.Clear();
            // Cleared so the selection never refers to a row removed by Clear.
            SelectedField = null;
            if (!keepView) HighlightKey = null;
            // Without a result, the page is cleared and the check text shows the processing error,
            // if any.
            if (f?.Result == null)
            {
                PageImage = null; Overlays = Array.Empty<OverlayRect>();
                PageLabel = dje_zLLAJE49MRS9T59YNTQT7TGK3NX3Y4H423A_ejd.dje_zB3AFXAQL_ejd(308865149);
                CheckText = f?.Error ?? string.Empty;
                return;
            }

            var m = f.Result.Model;
            // Line state is reset per file, but _linesExpandedByUser is not, so the session's
            // accordion choice survives file switches.
            _lineItems = new();
            _makeLinesGroup = null;
            // Ordered by catalog order, then page, then vertical position, so positions are listed
            // top to bottom.
            foreach (var kv in m.Sources.OrderBy(kv => FieldCatalog.Order(kv.Key))
                                    .ThenBy(kv => kv.Value.Page)
                                    .ThenBy(kv => kv.Value.Y))
            {
                // Position rows go to _lineItems; the first one also places the group header at
                // its position in Fields.
                var item = Item(kv.Key, FieldCatalog.ValueOf(kv.Key, m, kv.Value), kv.Value);
                if (!item.IsChild) Fields.Add(item);
                else
                {
                    if (_lineItems.Count == 0)
                    {
                        // All positions start collapsed behind one parent entry until we
                        // know there aren't too many of them.
                        var first = kv.Value;
                        // The header totals the line amounts of all positions and counts the
                        // source keys that carry the position prefix.
                        var sum = m.Lines.Sum(l => l.LineTotal).ToString(dje_zLLAJE49MRS9T59YNTQT7TGK3NX3Y4H423A_ejd.dje_zB3AFXAQL_ejd(308865029), System.Globalization.CultureInfo.GetCultureInfo(dje_zLLAJE49MRS9T59YNTQT7TGK3NX3Y4H423A_ejd.dje_zB3AFXAQL_ejd(308855965)));
                        var count = m.Sources.Keys.Count(k => k.StartsWith(dje_zLLAJE49MRS9T59YNTQT7TGK3NX3Y4H423A_ejd.dje_zB3AFXAQL_ejd(308865434), StringComparison.Ordinal));
                        // The factory captures count, sum and first source, so PlaceLineItems can
                        // rebuild the header for a new expanded state.
                        _makeLinesGroup = expanded => new FieldItem
                        {
                            Key = LinesGroupKey,
                            Label = UIStrings.Format(dje_zLLAJE49MRS9T59YNTQT7TGK3NX3Y4H423A_ejd.dje_zB3AFXAQL_ejd(308869650), count),
                            Value = UIStrings.Format(dje_zLLAJE49MRS9T59YNTQT7TGK3NX3Y4H423A_ejd.dje_zB3AFXAQL_ejd(308869734), sum),
                            Source = first,
                            SourceText = UIStrings.Get(dje_zLLAJE49MRS9T59YNTQT7TGK3NX3Y4H423A_ejd.dje_zB3AFXAQL_ejd(308869711)),
                            IsGroup = true,
                            Expanded = expanded,
                        };
                        // The header is added collapsed; PlaceLineItems then applies the actual
                        // expanded state.
                        Fields.Add(_makeLinesGroup(false));
                    }
                    _lineItems.Add(item);
                }
            }
            // When refreshing with a kept position key while the accordion is collapsed, the
            // accordion is opened so that row can be reselected, and this is recorded as the
            // user's choice.
            if (keepKey != null && keepKey.StartsWith(dje_zLLAJE49MRS9T59YNTQT7TGK3NX3Y4H423A_ejd.dje_zB3AFXAQL_ejd(308865434), StringComparison.Ordinal) && !LinesExpanded)
                _linesExpandedByUser = true;
            PlaceLineItems();

            // Drawn regions that found nothing yet still get a row.
            foreach (var r in Rules?.Regions.Where(r => !m.Sources.ContainsKey(r.Key)) ??
                              Enumerable.Empty<KeyValuePair<string, RegionRule>>())
                Fields.Add(Item(r.Key, UIStrings.Get(dje_zLLAJE49MRS9T59YNTQT7TGK3NX3Y4H423A_ejd.dje_zB3AFXAQL_ejd(308840378)),
                    new ValueSource(dje_zLLAJE49MRS9T59YNTQT7TGK3NX3Y4H423A_ejd.dje_zB3AFXAQL_ejd(308840321) + Math.Max(1, r.Value.Page), Math.Max(1, r.Value.Page),
                                    r.Value.X, r.Value.Y, r.Value.Width, r.Value.Height, string.Empty) { UserDefined = true }));
            // Editable keys with neither a source nor a region are listed as missing, with a
            // page-0 source.
            foreach (var k in FieldCatalog.EditableKeys)
                if (!m.Sources.ContainsKey(k) && Rules?.Regions.ContainsKey(k) != true)
                    Fields.Add(Item(k, UIStrings.Get(dje_zLLAJE49MRS9T59YNTQT7TGK3NX3Y4H423A_ejd.dje_zB3AFXAQL_ejd(308840350)),
                        new ValueSource(string.Empty, 0, 0, 0, 0, 0, string.Empty), missing: true));

            // The column mapping belongs to the table, not to one position row.
            var table = Fields.FirstOrDefault(x => x.Key == dje_zLLAJE49MRS9T59YNTQT7TGK3NX3Y4H423A_ejd.dje_zB3AFXAQL_ejd(308866950));
            // Column mapping is attached to the table row only when that row exists.
            if (table != null) FillColumns(table, m);

            CheckText = BuildCheckText(f, f.Result);

            // On refresh, the page is clamped to the new count: page index 3 with a two-page
            // result becomes 1. Otherwise the first page is shown.
            _pageCount = f.Result.Document.PageCount;
            _pageIndex = keepView ? Math.Clamp(_pageIndex, 0, Math.Max(0, _pageCount - 1)) : 0;
            RenderPage();
            // If the kept key is gone, the selection stays null. Reselection happens while
            // _navigating is set, so it does not jump pages.
            if (keepKey != null)
                SelectedField = Fields.FirstOrDefault(x => x.Key == keepKey);
        }
        finally { _navigating = false; }
    }

    /// <summary>The table columns: how each header was read and what role it backs.</summary>
    private void FillColumns(FieldItem item, InvoiceModel m)
    {
        // Picks one of three notes: header found, header cells read without a found header, or no
        // cells at all.
        item.ColumnsNote = UIStrings.Get(m.TableHeaderFound
            ? dje_zLLAJE49MRS9T59YNTQT7TGK3NX3Y4H423A_ejd.dje_zB3AFXAQL_ejd(308840403)
            : m.TableHeaderCells.Count > 0
                ? dje_zLLAJE49MRS9T59YNTQT7TGK3NX3Y4H423A_ejd.dje_zB3AFXAQL_ejd(308840393)
                : dje_zLLAJE49MRS9T59YNTQT7TGK3NX3Y4H423A_ejd.dje_zB3AFXAQL_ejd(308840420));
        var items = new System.Collections.Generic.List<ColumnItem>();
        foreach (var cell in m.TableHeaderCells)
        {
            // Choice 0 is the automatic role and choice k is TableRules.Roles[k - 1]; with 3 roles
            // a column offers 4 choices.
            var choices = new System.Collections.Generic.List<string>
            {
                UIStrings.Format(dje_zLLAJE49MRS9T59YNTQT7TGK3NX3Y4H423A_ejd.dje_zB3AFXAQL_ejd(308840248), ColumnItem.RoleName(cell.AutoRole)),
            };
            choices.AddRange(TableRules.Roles.Select(ColumnItem.RoleName));
            // Manual roles are looked up by header text, so they apply to every sample with the
            // same header.
            var chosen = Rules?.Table.RoleOf(cell.Text);
            var column = new ColumnItem
            {
                Text = cell.Text,
                Choices = choices,
                Manual = chosen != null,
                Changed = (col, index) => _ = ApplyColumnRoleAsync(
                    col.Text, index == 0 ? null : TableRules.Roles[index - 1]),
            };
            // A stored role missing from Roles yields IndexOf -1 and so shows choice 0.
            column.Init(chosen == null ? 0 : 1 + Array.IndexOf(TableRules.Roles, chosen));
            items.Add(column);
        }
        item.Columns = items;
    }

    /// <summary>Assigns a header a role by hand (null restores the automatic one)
    /// and re-reads the sample with the amended column mapping.</summary>
    public async Task ApplyColumnRoleAsync(string header, string? role)
    {
        // An unchanged role neither marks the rules dirty nor reprocesses.
        if (Rules == null || Rules.Table.RoleOf(header) == role) return;
        Rules.Table.SetColumnRole(header, role);
        RulesDirty = true;
        await ReprocessAsync();
    }

    private static string BuildCheckText(SampleFile f, ConversionResult r)
    {
        var sb = new StringBuilder();
        // The summary lists verdict, warnings, text-check failures and validation, then the
        // expected-result comparison, totals, timings, output path and infos.
        sb.AppendLine(UIStrings.Get(r.Rejected ? dje_zLLAJE49MRS9T59YNTQT7TGK3NX3Y4H423A_ejd.dje_zB3AFXAQL_ejd(308840221) : dje_zLLAJE49MRS9T59YNTQT7TGK3NX3Y4H423A_ejd.dje_zB3AFXAQL_ejd(308840201)));
        sb.AppendLine();
        sb.AppendLine(UIStrings.Format(dje_zLLAJE49MRS9T59YNTQT7TGK3NX3Y4H423A_ejd.dje_zB3AFXAQL_ejd(308840291), r.Model.Warnings.Count == 0 ? UIStrings.Get(dje_zLLAJE49MRS9T59YNTQT7TGK3NX3Y4H423A_ejd.dje_zB3AFXAQL_ejd(308840284)) : UIStrings.Format(dje_zLLAJE49MRS9T59YNTQT7TGK3NX3Y4H423A_ejd.dje_zB3AFXAQL_ejd(308840311), r.Model.Warnings.Count)));
        foreach (var w in r.Model.Warnings) sb.AppendLine(dje_zLLAJE49MRS9T59YNTQT7TGK3NX3Y4H423A_ejd.dje_zB3AFXAQL_ejd(308840101) + w);
        sb.AppendLine(UIStrings.Format(dje_zLLAJE49MRS9T59YNTQT7TGK3NX3Y4H423A_ejd.dje_zB3AFXAQL_ejd(308840116), r.TextCheckFailures.Count == 0 ? UIStrings.Get(dje_zLLAJE49MRS9T59YNTQT7TGK3NX3Y4H423A_ejd.dje_zB3AFXAQL_ejd(308840284)) : UIStrings.Format(dje_zLLAJE49MRS9T59YNTQT7TGK3NX3Y4H423A_ejd.dje_zB3AFXAQL_ejd(308840088), string.Join(dje_zLLAJE49MRS9T59YNTQT7TGK3NX3Y4H423A_ejd.dje_zB3AFXAQL_ejd(308860524), r.TextCheckFailures))));
        sb.AppendLine(UIStrings.Format(dje_zLLAJE49MRS9T59YNTQT7TGK3NX3Y4H423A_ejd.dje_zB3AFXAQL_ejd(308840174), r.Validation.Summary));
        foreach (var e in r.Validation.Errors) sb.AppendLine(dje_zLLAJE49MRS9T59YNTQT7TGK3NX3Y4H423A_ejd.dje_zB3AFXAQL_ejd(308840101) + e);
        sb.AppendLine();
        if (f.Check != null)
        {
            // The comparison heading depends on whether the file is confirmed, has an expected XML
            // (named by its file), or has none.
            sb.AppendLine(f.Confirmed
                    ? UIStrings.Get(dje_zLLAJE49MRS9T59YNTQT7TGK3NX3Y4H423A_ejd.dje_zB3AFXAQL_ejd(308839979))
                    : f.Check.HasExpected
                        ? UIStrings.Format(dje_zLLAJE49MRS9T59YNTQT7TGK3NX3Y4H423A_ejd.dje_zB3AFXAQL_ejd(308840134), Path.GetFileName(f.Check.ExpectedSource ?? string.Empty))
                        : UIStrings.Get(dje_zLLAJE49MRS9T59YNTQT7TGK3NX3Y4H423A_ejd.dje_zB3AFXAQL_ejd(308840178)));
            if (f.Check.HasExpected)
            {
                sb.AppendLine(UIStrings.Format(dje_zLLAJE49MRS9T59YNTQT7TGK3NX3Y4H423A_ejd.dje_zB3AFXAQL_ejd(308839986), RegressionCheck.OutcomeText(f.Check.Outcome).Replace(dje_zLLAJE49MRS9T59YNTQT7TGK3NX3Y4H423A_ejd.dje_zB3AFXAQL_ejd(308839943), string.Empty))
                              + (f.Check.SollValidation.Length > 0 ? UIStrings.Format(dje_zLLAJE49MRS9T59YNTQT7TGK3NX3Y4H423A_ejd.dje_zB3AFXAQL_ejd(308839952), f.Check.SollValidation) : string.Empty));
                // Only fields that differ are listed, each with its expected and actual value.
                foreach (var d in f.Check.Fields.Where(x => !x.Ok))
                    sb.AppendLine(dje_zLLAJE49MRS9T59YNTQT7TGK3NX3Y4H423A_ejd.dje_zB3AFXAQL_ejd(308840101) + UIStrings.Format(dje_zLLAJE49MRS9T59YNTQT7TGK3NX3Y4H423A_ejd.dje_zB3AFXAQL_ejd(308840059), d.Field, d.Expected, d.Actual));
            }
            sb.AppendLine();
        }
        // All four amounts use the same numeric format.
        sb.AppendLine(UIStrings.Format(dje_zLLAJE49MRS9T59YNTQT7TGK3NX3Y4H423A_ejd.dje_zB3AFXAQL_ejd(308840002), r.Model.Net.ToString(dje_zLLAJE49MRS9T59YNTQT7TGK3NX3Y4H423A_ejd.dje_zB3AFXAQL_ejd(308865029)), r.Model.Vat.ToString(dje_zLLAJE49MRS9T59YNTQT7TGK3NX3Y4H423A_ejd.dje_zB3AFXAQL_ejd(308865029)), r.Model.Gross.ToString(dje_zLLAJE49MRS9T59YNTQT7TGK3NX3Y4H423A_ejd.dje_zB3AFXAQL_ejd(308865029)), r.Model.Due.ToString(dje_zLLAJE49MRS9T59YNTQT7TGK3NX3Y4H423A_ejd.dje_zB3AFXAQL_ejd(308865029))));
        sb.AppendLine(UIStrings.Format(dje_zLLAJE49MRS9T59YNTQT7TGK3NX3Y4H423A_ejd.dje_zB3AFXAQL_ejd(308840022), r.Model.TableSource, r.MsAnalyze, r.MsRead, r.MsValidate));
        sb.AppendLine(UIStrings.Format(dje_zLLAJE49MRS9T59YNTQT7TGK3NX3Y4H423A_ejd.dje_zB3AFXAQL_ejd(308838842), r.XmlPath));
        if (r.Model.Infos.Count > 0)
        {
            sb.AppendLine();
            sb.AppendLine(UIStrings.Get(dje_zLLAJE49MRS9T59YNTQT7TGK3NX3Y4H423A_ejd.dje_zB3AFXAQL_ejd(308838795)));
            foreach (var i in r.Model.Infos) sb.AppendLine(dje_zLLAJE49MRS9T59YNTQT7TGK3NX3Y4H423A_ejd.dje_zB3AFXAQL_ejd(308840101) + i);
        }
        return sb.ToString();
    }

    private void RenderPage()
    {
        var f = SelectedFile;
        // Nothing is rendered without a result. A rendering error goes to the status line and
        // leaves the previous image in place.
        if (f?.Result == null) return;
        try
        {
            // Fit-width runs before rendering so the bitmap uses the updated zoom.
            ApplyFitWidth(f);
            var page = PdfRenderer.Render(f.Path, _pageIndex, PixelsPerPoint, _deviceScale);
            // The page count is refreshed from the renderer on every render.
            _pageCount = page.PageCount;
            PageBitmapScale = page.DeviceScale;
            PageImage = page.Bitmap;

            var pageNo = _pageIndex + 1;
            // Only sources on this page that carry a box get a rectangle.
            var overlays = f.Result.Model.Sources
                .Where(kv => kv.Value.Page == pageNo && kv.Value.HasBox)
                .Select(kv => new OverlayRect(kv.Key, FieldCatalog.Label(kv.Key),
                    kv.Value.X, kv.Value.Y, kv.Value.Width, kv.Value.Height, FieldCatalog.ColorOf(kv.Key),
                    FieldCatalog.IsEditable(kv.Key), kv.Value.UserDefined))
                .ToList();
            // Regions with nothing found yet (not part of the last result) — shown so
            // they can still be positioned.
            overlays.AddRange((Rules?.Regions ?? new Dictionary<string, RegionRule>())
                .Where(r => Math.Max(1, r.Value.Page) == pageNo && !f.Result.Model.Sources.ContainsKey(r.Key))
                .Select(r => new OverlayRect(r.Key,
                    FieldCatalog.Label(r.Key) + dje_zLLAJE49MRS9T59YNTQT7TGK3NX3Y4H423A_ejd.dje_zB3AFXAQL_ejd(308863940) + UIStrings.Get(dje_zLLAJE49MRS9T59YNTQT7TGK3NX3Y4H423A_ejd.dje_zB3AFXAQL_ejd(308838814)), r.Value.X, r.Value.Y, r.Value.Width, r.Value.Height,
                    FieldCatalog.ColorOf(r.Key), IsEditable: true, IsUserDefined: true)));
            Overlays = overlays;
            PageLabel = UIStrings.Format(dje_zLLAJE49MRS9T59YNTQT7TGK3NX3Y4H423A_ejd.dje_zB3AFXAQL_ejd(308838884), pageNo, _pageCount);
        }
        catch (Exception ex) { Status = UIStrings.Format(dje_zLLAJE49MRS9T59YNTQT7TGK3NX3Y4H423A_ejd.dje_zB3AFXAQL_ejd(308838903), ex.Message); }
    }

    /// <summary>Selects the field with that key (used by double-click on an overlay).</summary>
    public void SelectFieldByKey(string key)
    {
        // A click on a line-item overlay has to be able to reveal its row.
        if (key.StartsWith(dje_zLLAJE49MRS9T59YNTQT7TGK3NX3Y4H423A_ejd.dje_zB3AFXAQL_ejd(308865434), StringComparison.Ordinal) && !LinesExpanded &&
            _lineItems.Any(f => f.Key == key))
            ToggleLines();
        // Unknown keys leave the selection unchanged.
        var item = Fields.FirstOrDefault(f => f.Key == key);
        if (item != null) SelectedField = item;
    }

    /// <summary>Expands or collapses the invoice positions accordion.</summary>
    [RelayCommand]
    private void ToggleLines()
    {
        // Does nothing when the current file has no positions.
        if (_makeLinesGroup == null) return;
        // If the selected row is hidden by a collapse, the group header is selected instead.
        var keepKey = SelectedField?.Key;
        _linesExpandedByUser = !LinesExpanded;
        // Suppresses the page jump and highlight changes while rows move; the highlight is set
        // once afterwards.
        _navigating = true;
        try
        {
            PlaceLineItems();
            SelectedField = keepKey != null
                ? Fields.FirstOrDefault(x => x.Key == keepKey) ?? Fields.FirstOrDefault(x => x.Key == LinesGroupKey)
                : null;
        }
        finally { _navigating = false; }
        HighlightKey = SelectedField?.Key;
    }

    /// <summary>Shows or hides the positions to match the current expand state.</summary>
    private void PlaceLineItems()
    {
        if (_makeLinesGroup == null) return;
        // Finds the header, removes the child rows after it, swaps in a header with the current
        // state, and reinserts positions when expanded. Example: header at index 4 with 3
        // positions fills indices 5–7.
        var i = -1;
        for (var n = 0; n < Fields.Count; n++)
            if (Fields[n].Key == LinesGroupKey) { i = n; break; }
        if (i < 0) return;
        while (i + 1 < Fields.Count && Fields[i + 1].IsChild) Fields.RemoveAt(i + 1);
        Fields[i] = _makeLinesGroup(LinesExpanded);
        if (LinesExpanded)
            for (var n = 0; n < _lineItems.Count; n++) Fields.Insert(i + 1 + n, _lineItems[n]);
    }

    /// <summary>
    /// Position rows are recognised by key prefix. SourceText stays empty while no rules are
    /// loaded.
    /// </summary>
    private FieldItem Item(string key, string value, ValueSource source, bool missing = false) =>
        new()
        {
            Key = key, Label = FieldCatalog.Label(key), Value = value,
            Source = source, IsMissing = missing,
            IsChild = key.StartsWith(dje_zLLAJE49MRS9T59YNTQT7TGK3NX3Y4H423A_ejd.dje_zB3AFXAQL_ejd(308865434), StringComparison.Ordinal),
            SourceText = Rules == null ? string.Empty
                : AutomaticZugferdGenerator.Views.ProfileSettings.PS_DatenextrahierungPage.DescribeSource(Rules.DescribeSource(key), source.Label),
            LabelsText = string.Join(Environment.NewLine, Rules?.LabelsOf(key) ?? new System.Collections.Generic.List<string>()),
        };

    /// <summary>
    /// Page moves stop at the first and last page.
    /// </summary>
    [RelayCommand] private void NextPage() { if (_pageIndex + 1 < _pageCount) { _pageIndex++; RenderPage(); } }
    [RelayCommand] private void PrevPage() { if (_pageIndex > 0) { _pageIndex--; RenderPage(); } }
    public void SetDeviceScale(double scale)
    {
        // Changes below 0.001 are ignored to avoid a redundant render.
        scale = Math.Clamp(scale, 0.5, 8);
        if (Math.Abs(scale - _deviceScale) < 0.001) return;
        _deviceScale = scale;
        RenderPage();
    }
    /// <summary>
    /// Manual zoom turns off fit-width. Each step is a factor of 1.25, so 1.5 becomes 1.875.
    /// </summary>
    [RelayCommand] private void ZoomIn() { _fitWidth = false; SetZoom(PixelsPerPoint * 1.25); }
    [RelayCommand] private void ZoomOut() { _fitWidth = false; SetZoom(PixelsPerPoint / 1.25); }

    /// <summary>Zooms so the page spans the given viewport width again, and keeps
    /// doing so while the window is resized.</summary>
    public void SetViewportWidth(double width)
    {
        // Non-positive widths and changes under half a pixel are ignored, so small resize jitter
        // does not re-render.
        if (width <= 0 || Math.Abs(width - _viewportWidth) < 0.5) return;
        _viewportWidth = width;
        if (_fitWidth && SelectedFile?.Result != null) RenderPage();
    }

    private void ApplyFitWidth(SampleFile f)
    {
        if (!_fitWidth || _viewportWidth <= 0) return;
        var width = PdfRenderer.PageWidthPt(f.Path, _pageIndex);
        if (width <= 0) return;
        const double framePadding = 32, scrollbar = 20;
        // Example: a 1000 px viewport and a 595 pt page give (1000 − 52) / 595 ≈ 1.593, clamped to
        // 0.5–4.
        var target = Math.Clamp((_viewportWidth - framePadding - scrollbar) / width, 0.5, 4);
        // Changes under 0.005 are ignored so the label and zoom stay stable.
        if (Math.Abs(target - PixelsPerPoint) < 0.005) return;
        PixelsPerPoint = target;
        ZoomLabel = (PixelsPerPoint * 100).ToString(dje_zLLAJE49MRS9T59YNTQT7TGK3NX3Y4H423A_ejd.dje_zB3AFXAQL_ejd(308856539)) + dje_zLLAJE49MRS9T59YNTQT7TGK3NX3Y4H423A_ejd.dje_zB3AFXAQL_ejd(308865054);
    }
    private void SetZoom(double value)
    {
        // Clamping keeps repeated steps in range; 4 × 1.25 = 5 becomes 4.
        PixelsPerPoint = Math.Clamp(value, 0.5, 4);
        ZoomLabel = (PixelsPerPoint * 100).ToString(dje_zLLAJE49MRS9T59YNTQT7TGK3NX3Y4H423A_ejd.dje_zB3AFXAQL_ejd(308856539)) + dje_zLLAJE49MRS9T59YNTQT7TGK3NX3Y4H423A_ejd.dje_zB3AFXAQL_ejd(308865054);
        RenderPage();
    }
}
