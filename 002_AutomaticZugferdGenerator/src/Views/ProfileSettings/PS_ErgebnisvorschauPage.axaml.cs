/*
 * Lists the profile's sample PDFs in a combo box and, for the selected one, runs a preview
 * evaluation on a background thread, then shows its result in the page's text blocks and task
 * list. Refresh reloads the list and keeps the previous selection, while user selection changes
 * and the previous/next buttons go through OnFileChanged. Both paths start EvaluateAsync and store
 * its task in _running. _suppress stops the reload from triggering extra evaluations, and _version
 * lets only the newest evaluation write to the page. A successful evaluation also stores the
 * generated XML so the receipt button can open the viewer.
 */
using System;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Threading.Tasks;
using AutomaticZugferdGenerator.Localization;
using AutomaticZugferdGenerator.Services;
using AutomaticZugferdGenerator.ViewModels;
using Avalonia;
using Avalonia.Controls;
using Avalonia.Interactivity;
using InvoiceRecognition;
using PreviewDestination = PrisaRel.PreviewDestination;

namespace AutomaticZugferdGenerator.Views.ProfileSettings;

/// <summary>
/// Zeigt, was der Profil-Lauf für eine einzelne Stichproben-Datei tun würde,
/// ohne dabei etwas zu verändern, zu senden oder zu protokollieren. Die
/// eigentliche Berechnung steckt in <see cref="PrisaRel.ResultPreviewBuilder"/>,
/// diese Seite stellt nur dar.
/// </summary>
public partial class PS_ErgebnisvorschauPage : UserControl
{
    /// <summary>
    /// Supplies the profile, the rules and the rules-file check for every evaluation.
    /// </summary>
    readonly ProfileSettingsViewModel _vm;
    /// <summary>
    /// True only while Refresh swaps the items and selection, so the SelectionChanged events raised
    /// then start no evaluation; Refresh starts exactly one afterwards.
    /// </summary>
    bool _suppress;
    /// <summary>
    /// Counts started evaluations; a finished evaluation writes to the page only if its number is
    /// still the latest.
    /// </summary>
    int _version;

    // Quelle für die Beleg-Ansicht der aktuell ausgewerteten Stichprobe.
    byte[] _receiptXml;
    /// <summary>
    /// Seller name and PDF file name of the last successful evaluation, handed to the receipt
    /// viewer.
    /// </summary>
    string _receiptLeft = string.Empty;
    string _receiptName = string.Empty;

    /// <summary>
    /// Builds the page with its own new view model instead of one shared with other settings pages.
    /// </summary>
    public PS_ErgebnisvorschauPage() : this(new ProfileSettingsViewModel())
    {
    }

    /// <summary>
    /// Die zuletzt gestartete Auswertung. Die Berechnung läuft im Hintergrund;
    /// ein Test kann hierauf warten.
    /// </summary>
    Task _running = Task.CompletedTask;

    /// <summary>
    /// Returns the task of the most recent start only; a later selection replaces it, so an awaited
    /// earlier task may finish while a newer one still runs.
    /// </summary>
    public Task WaitForResultAsync() => _running;

    public PS_ErgebnisvorschauPage(ProfileSettingsViewModel vm)
    {
        _vm = vm;
        // Must run before anything touches FileCombo or the other named controls that Refresh
        // uses.
        InitializeComponent();

        // Beim Einblenden wird die Stichproben-Liste neu geladen.
        AttachedToVisualTree += (_, _) => Refresh();
    }

    void OnRefreshClick(object? sender, RoutedEventArgs e) => Refresh();

    void OnPrevFile(object? sender, RoutedEventArgs e) => Step(-1);

    void OnNextFile(object? sender, RoutedEventArgs e) => Step(1);

    void Step(int delta)
    {
        var n = FileCombo.ItemCount;
        if (n == 0)
            return;

        // Wraps around in both directions; adding n keeps the left operand non-negative for %.
        // Example with 3 files: index 0 and delta -1 gives (0 - 1 + 3) % 3 = 2. No selection (-1)
        // counts as 0, so Next lands on index 1.
        FileCombo.SelectedIndex = ((FileCombo.SelectedIndex < 0 ? 0 : FileCombo.SelectedIndex) + delta + n) % n;
    }

    void OnFileChanged(object? sender, SelectionChangedEventArgs e)
    {
        // Also reached when Step sets SelectedIndex.
        if (!_suppress)
            _running = EvaluateAsync();
    }

    void Refresh()
    {
        var files = FilterPreviewHelper.SamplePdfs(_vm.Profile);

        EmptyHint.IsVisible = files.Count == 0;
        DetailBorder.IsVisible = files.Count > 0;

        // Die Auswahl bleibt beim Neuladen, solange die Datei noch da ist.
        _suppress = true;

        // Path of the old selection, compared case-insensitively; if it is no longer in the list
        // the first file is chosen, or nothing when the list is empty.
        var keep = (FileCombo.SelectedItem as SampleItem)?.Path;

        var items = files.Select(f => new SampleItem(f)).ToList();

        FileCombo.ItemsSource = items;
        FileCombo.SelectedItem = items.FirstOrDefault(i =>
                                     string.Equals(i.Path, keep, StringComparison.OrdinalIgnoreCase))
                                 ?? items.FirstOrDefault();

        _suppress = false;

        // Started explicitly, because the selection may be the same file as before and raise no
        // change event.
        _running = EvaluateAsync();
    }

    /// <summary>
    /// Wertet die gewählte Datei aus. Die Berechnung läuft im Hintergrund, damit
    /// die Seite ansprechbar bleibt; eine Antwort, die von einer neueren Auswahl
    /// überholt wurde, verfällt.
    /// </summary>
    async Task EvaluateAsync()
    {
        // Captured before the await so the check after it can tell whether a newer evaluation
        // started meanwhile.
        var version = ++_version;
        var pdf = (FileCombo.SelectedItem as SampleItem)?.Path;

        // Clears the old receipt and details first, so an early return never leaves the previous
        // file's result on screen.
        SetReceipt(null, null);
        DetailPanel.IsVisible = false;
        StatusText.IsVisible = true;

        if (pdf is null)
        {
            // Without a selected file, neither status nor details are shown.
            StatusText.IsVisible = false;
            return;
        }

        // Ohne Regeldatei lässt sich nichts auswerten.
        if (_vm.RulesFileExists is false)
        {
            // The status text stays visible with this message and the details stay hidden.
            StatusText.Text = UIStrings.Get("profile.preview.result.norules");
            return;
        }

        StatusText.Text = UIStrings.Get("profile.preview.result.checking");

        // Die Verkäuferangaben werden vor der Auswertung in die Regeln übernommen.
        _vm.ApplySellerToRules();

        // The rules are read back from their JSON form and the profile is cloned, so the
        // background work uses these objects rather than _vm.Rules and _vm.Profile.
        var rules = ExtractionRules.FromJson(_vm.Rules.ToJson());
        var profile = _vm.Profile.Clone();

        var env = new PrisaRel.TaskEnvironment
        {
            Root = AppData.Root,
            Options = AppData.Options
        };

        PrisaRel.ResultPreview? result = null;
        string error = null;

        try
        {
            // The await resumes on the UI thread, so the controls below may be set directly.
            result = await Task.Run(() =>
            {
                // Die PDF-Engine wird vor der Auswertung bereitgestellt.
                PrisaRel.PdfEngine.Initialize();

                return PrisaRel.ResultPreviewBuilder.Build(
                    profile, rules, pdf, AppData.WorkRoot, env, AppData.Log);
            });
        }
        catch (Exception ex)
        {
            // The inner exception's message is preferred when present, since it usually names the
            // real cause of a wrapped failure.
            error = (ex.InnerException ?? ex).Message;
        }

        // Example: evaluation 3 finishes after the user switched files and evaluation 4 started; 3
        // != 4, so its result is dropped.
        if (version != _version)
            return;

        if (result is null)
        {
            // Also reached if Build returns null without throwing; the message then carries an
            // empty error text.
            StatusText.Text = UIStrings.Format("profile.preview.result.error", error ?? string.Empty);
            return;
        }

        Render(result, profile);

        // Einen Beleg gibt es nur, wenn eine nicht abgewiesene Rechnung mit XML entsteht.
        var receiptAvailable = result.Conversion is { Rejected: false, Xml.Length: > 0 };

        _receiptLeft = rules.Seller.Name;
        _receiptName = Path.GetFileNameWithoutExtension(pdf);

        // Only a non-rejected conversion with non-empty XML enables the button; the tooltip key
        // tells which case applies.
        SetReceipt(receiptAvailable
                ? result.Conversion!.Xml
                : null, receiptAvailable
            ? "profile.preview.result.receipt.hint"
            : "profile.preview.result.receipt.none");

        StatusText.IsVisible = false;
        DetailPanel.IsVisible = true;
    }

    /// <summary>Hält die Quelle und macht die Schaltfläche entsprechend bedienbar.</summary>
    void SetReceipt(byte[] xml, string tipKey)
    {
        _receiptXml = xml;
        ReceiptButton.IsEnabled = xml is not null;

        ToolTip.SetTip(ReceiptButton, tipKey is null ? null : UIStrings.Get(tipKey));
    }

    /// <summary>Zeigt den Beleg der ausgewerteten Stichprobe an.</summary>
    async void OnShowReceiptClick(object? sender, RoutedEventArgs e)
    {
        // The viewer needs a Window as owner; inside any other top level nothing happens.
        if (_receiptXml is null
            || TopLevel.GetTopLevel(this) is not Window owner)
        {
            return;
        }

        // Disabled while the viewer is open, so the same receipt cannot be opened twice at once.
        ReceiptButton.IsEnabled = false;

        try
        {
            await VisualReceiptViewer.ShowAsync(owner, _receiptXml, _receiptLeft,
                                                _receiptName);
        }
        finally
        {
            // Re-enabled only if XML is still stored, because an evaluation started meanwhile may
            // have cleared it.
            ReceiptButton.IsEnabled = _receiptXml is not null;
        }
    }

    /// <summary>
    /// Each call sets all three style classes, so a block never keeps a class from a previous
    /// result.
    /// </summary>
    static void SetState(TextBlock t, bool ok, bool error, bool muted = false)
    {
        t.Classes.Set("Success", ok);
        t.Classes.Set("Error", error);
        t.Classes.Set("Muted", muted);
    }

    void Render(PrisaRel.ResultPreview r, PrisaRel.ProcessingProfile profile)
    {
        var culture = CultureInfo.CurrentCulture;
        var invoice = r.Model;

        BuyerText.Text = UIStrings.Format("profile.preview.result.buyer",
                                          string.IsNullOrWhiteSpace(invoice.BuyerName)
                                              ? "–"
                                              : invoice.BuyerName);

        // The gross amount is formatted with two decimals in the current culture, e.g. 1234.5
        // becomes "1234,50" under a German culture.
        InvoiceText.Text = UIStrings.Format("profile.preview.result.invoice",
            invoice.InvoiceNo.Length > 0 ? invoice.InvoiceNo : "–",
            invoice.InvoiceDate?.ToString("d", culture) ?? "–",
            invoice.Gross.ToString("0.00", culture));

        var rejected = r.Conversion.Rejected;

        ChecksText.Text = rejected
            ? UIStrings.Get("profile.preview.result.checks.reject") + "\n" +
              string.Join("\n", r.Conversion.RejectionReasons.Take(5).Select(x => "• " + x))
            : UIStrings.Get("profile.preview.result.checks.ok");

        SetState(ChecksText, ok: !rejected, error: rejected);

        // Der Grund sagt, welche Bedingung den Ausschlag gab.
        var why = r.FilterReport is null ? string.Empty :
                  FilterPreviewHelper.BuildReason(profile.Filter, r.FilterReport);

        // On a match the filter reason replaces the generic text when there is one; on a skip it
        // is appended in parentheses.
        FilterText.Text = r.FilterMatched
            ? (string.IsNullOrEmpty(why) ? UIStrings.Get("profile.preview.result.filter.match") : why)
            : UIStrings.Get("profile.preview.result.filter.skip") + (
                string.IsNullOrEmpty(why) ? string.Empty : " (" + why + ")");

        SetState(FilterText, ok: r.FilterMatched, error: !r.FilterMatched);

        var format = profile.OutputFormat == PrisaRel.OutputFormat.XRechnung
            ? UIStrings.Get("formatxr")
            : UIStrings.Get("formatzf");

        // Each destination maps to its own message; any other value lists the reasons the file
        // would not be processed.
        var destination = r.Destination switch
        {
            PreviewDestination.Output => UIStrings.Format(
                "profile.preview.result.destination.processed", format, r.DestinationPath) +
                "\n" + UIStrings.Format("profile.preview.result.destination.wouldmove", r.ProcessedFolder),

            PreviewDestination.Review => UIStrings.Format(
                "profile.preview.result.destination.output", r.DestinationPath),

            PreviewDestination.FilterMismatch => UIStrings.Format(
                "profile.preview.result.destination.filter", r.DestinationPath),

            PreviewDestination.Duplicate => UIStrings.Format(
                "profile.preview.result.destination.duplicate",
                invoice.InvoiceNo,
                r.PreviousDelivery?.Time.ToString("g", culture) ?? string.Empty,
                r.PreviousDelivery?.File ?? string.Empty,
                r.DestinationPath),

            PreviewDestination.Rejected => UIStrings.Format(
                "profile.preview.result.destination.error", r.DestinationPath),

            _ => UIStrings.Format(
                "profile.preview.result.destination.reject", string.Join(", ", r.Reasons))
        };

        // Output is shown as success, Review as neither success nor error, and every other
        // destination as an error.
        var ok = r.Destination == PreviewDestination.Output;
        var dangerous = r.Destination is not (PreviewDestination.Output
                                              or PreviewDestination.Review);

        DestinationText.Text = destination;
        SetState(DestinationText, ok: ok, error: dangerous);
        DestinationNote.IsVisible = r.CustomerNoAsBuyerReference;

        var moved = r.Destination is PreviewDestination.Output or PreviewDestination.Review;

        // The note appears only when tasks exist and the file would not go to the output; Review
        // uses its own wording.
        TasksNote.IsVisible = r.Tasks.Count > 0 &&
                              r.Destination is not PreviewDestination.Output;
        TasksNote.Text = r.Destination == PreviewDestination.Review
            ? UIStrings.Get("profile.preview.result.tasks.errornote")
            : UIStrings.Get("profile.preview.result.tasks.note");

        NoTasksText.IsVisible = r.Tasks.Count == 0;

        // Errors are highlighted only when the file would move; otherwise every row is muted, as
        // are skipped tasks.
        TasksItems.ItemsSource = r.Tasks.Select(t => new ResultPreviewRow
        {
            Marker = t.Kind switch
            {
                PrisaRel.TaskPreviewKind.Error   => "✗",
                PrisaRel.TaskPreviewKind.Skipped => "–",
                _                                 => "✓"
            },
            TaskName = ProfileSettingsTaskViewModel.DisplayNameOf(t.Task.Type),
            ActionText = ActionText(t),
            IsError = t.Kind == PrisaRel.TaskPreviewKind.Error && moved,
            IsMuted = !moved || t.Kind == PrisaRel.TaskPreviewKind.Skipped,
        }).ToList();
    }

    /// <summary>
    /// Was eine Aufgabe täte, als Text für die Aufgabenzeile.
    /// </summary>
    static string ActionText(PrisaRel.TaskPreview t)
    {
        // Missing attachments give an empty list text instead of failing.
        var attachments = string.Join(", ", t.Attachments ?? Array.Empty<string>());

        // A copy target adds an overwrite hint when the target already exists; other target kinds
        // and unchanged targets read as a move; unknown kinds show the task's error text.
        return t.Kind switch
        {
            PrisaRel.TaskPreviewKind.Target when t.Task.Type == PrisaRel.TaskType.Copy =>
                UIStrings.Format("mappingpreview.copy", t.Target) + (t.TargetExists ? UIStrings.Get("mappingpreview.overwrite") : ""),

            PrisaRel.TaskPreviewKind.Target or PrisaRel.TaskPreviewKind.Unchanged =>
                UIStrings.Format("mappingpreview.move", t.Target),

            PrisaRel.TaskPreviewKind.Email =>
                UIStrings.Format("mappingpreview.mail", t.Target, t.Subject, attachments),

            PrisaRel.TaskPreviewKind.Draft =>
                UIStrings.Format("mappingpreview.emailmessage", t.Target, t.Subject, attachments),

            PrisaRel.TaskPreviewKind.Letter or PrisaRel.TaskPreviewKind.DraftNotConfigured =>
                UIStrings.Format("mappingpreview.emailinline", t.Target, t.Subject, attachments),

            PrisaRel.TaskPreviewKind.Skipped =>
                UIStrings.Get("mappingpreview.notoutput"),

            _ => t.Error
        };
    }

    /// <summary>Eine Stichproben-Datei; angezeigt wird nur der Dateiname.</summary>
    private sealed record SampleItem(string Path)
    {
        /// <summary>
        /// The combo box shows items through ToString, so only the file name appears while Path
        /// keeps the full path for comparisons.
        /// </summary>
        public override string ToString() => System.IO.Path.GetFileName(Path);
    }
}
