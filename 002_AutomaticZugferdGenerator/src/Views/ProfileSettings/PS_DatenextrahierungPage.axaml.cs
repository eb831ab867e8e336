/*
 * Shows how one profile's extraction rules work on the sample PDFs in the profile's sample folder.
 * Refresh lists the PDFs and the rule status, then starts PreviewAsync for the selected file.
 * PreviewAsync reads the PDF and applies the rules on a background thread and shows the rows and a
 * first summary. It then continues the pipeline into a throwaway work folder and, if expected XML
 * data can be loaded, compares against it. A version counter shared by all previews stops runs
 * that a newer selection has overtaken from writing to the page. Editing rules saves pending
 * changes, opens the editor modally, then reloads the rules and refreshes.
 */
using System;
using System.IO;
using System.Linq;
using System.Threading.Tasks;
using AutomaticZugferdGenerator.Localization;
using AutomaticZugferdGenerator.Services;
using AutomaticZugferdGenerator.ViewModels;
using Avalonia.Controls;
using Avalonia.Interactivity;
using PrisaRel;
using InvoiceCore;
using InvoiceRecognition;

namespace AutomaticZugferdGenerator.Views.ProfileSettings;

/// <summary>
/// Datenextrahierung im Profil: die Regeln dieses Profils gegen eine
/// ausgewaehlte Beispiel-Rechnung pruefen; Bearbeiten oeffnet den Regel-Editor.
/// </summary>
public partial class PS_DatenextrahierungPage : UserControl
{
    /// <summary>
    /// Shared profile view model: it supplies the profile, the rules and their file state, and does
    /// the saving and reloading of rules.
    /// </summary>
    private readonly ProfileSettingsViewModel _vm;
    /// <summary>
    /// Raised at the start of each preview. Every run keeps its own number and, after each await,
    /// stops if the field has moved on. Example: file A starts as version 1, then B as version 2
    /// before A's read ends; A's run sees 1 != 2 and returns without touching the tables.
    /// </summary>
    private int _version;

    /// <summary>
    /// Parameterless form for the designer; it works on a fresh, unsaved view model.
    /// </summary>
    public PS_DatenextrahierungPage()
        : this(new ProfileSettingsViewModel())
    {
        // Entwurfsansicht
    }

    public PS_DatenextrahierungPage(ProfileSettingsViewModel vm)
    {
        _vm = vm;
        InitializeComponent();

        // Starts with empty tables so both tab headers show a count of zero before the first load.
        ShowRows((new System.Collections.Generic.List<Row>(),
            new System.Collections.Generic.List<Row>()));
        // Listing and previewing wait until the control is loaded and run again on every Loaded
        // event.
        Loaded += (_, _) => Refresh();
    }

    /// <summary>
    /// Sets exactly one of the three style classes and clears the other two, so old states never
    /// stay mixed.
    /// </summary>
    private void SetSummaryKind(SummaryKind kind)
    {
        SummaryText.Classes.Set("accepted", kind == SummaryKind.Accepted);
        SummaryText.Classes.Set("rejected", kind == SummaryKind.Rejected);
        SummaryText.Classes.Set("neutral", kind == SummaryKind.Neutral);
    }

    /// <summary>
    /// Beispiel-Ordner, Quelle der Rechnungs-Liste.
    /// </summary>
    private string Folder => _vm.Profile.SampleFolder?.Trim() ?? string.Empty;

    public void Refresh()
    {
        var folder = Folder;
        // Keeps the previous selection before ItemsSource is replaced, so the same file can be
        // selected again afterwards.
        var selected = FileCombo.SelectedItem as string;

        // Only top-level *.pdf files, as bare names sorted case-insensitively. A missing folder,
        // including an empty path, gives an empty list.
        var files = Directory.Exists(folder)
            ? Directory.GetFiles(folder, "*.pdf", SearchOption.TopDirectoryOnly)
                .Select(Path.GetFileName)
                .OrderBy(f => f, StringComparer.OrdinalIgnoreCase)
                .ToList()
            : new System.Collections.Generic.List<string>();

        FileCombo.ItemsSource = files;
        // IndexOf returns -1 when the old file is gone or nothing was selected, and Math.Max turns
        // that into the first file. If this changes the selection, OnFileChanged also starts a
        // preview; the version counter lets only the newest run update the page.
        if (files.Count > 0)
            FileCombo.SelectedIndex = Math.Max(0, files.IndexOf(selected));

        // A missing rules file and an empty rule set both count as no rules. Otherwise the counts
        // of fields and regions are shown.
        if (!_vm.RulesFileExists || _vm.Rules.IsEmpty)
        {
            RulesText.Text = UIStrings.Format("ExtractionPage.RulesLine",
                UIStrings.Get("ExtractionPage.RulesMissing"));
        }
        else
        {
            RulesText.Text = UIStrings.Format("ExtractionPage.RulesLine",
                UIStrings.Format("ExtractionPage.RulesStatus",
                    _vm.Rules.Fields.Count, _vm.Rules.Regions.Count));
        }

        // With no PDFs there is nothing to preview: the summary stays neutral, the tables are
        // cleared and PreviewAsync is not started.
        if (files.Count == 0)
        {
            // Fehlender Ordner und leerer Ordner sehen anders aus.
            SummaryText.Text = Directory.Exists(folder)
                ? UIStrings.Get("ExtractionPage.FolderEmpty")
                : UIStrings.Get("ExtractionPage.FolderMissing");
            SetSummaryKind(SummaryKind.Neutral);
            ShowRows((new System.Collections.Generic.List<Row>(),
                new System.Collections.Generic.List<Row>()));
            return;
        }

        // Not awaited. PreviewAsync catches pipeline errors itself and shows them in the summary.
        _ = PreviewAsync();
    }

    /// <summary>
    /// Also fires when the selection is cleared; PreviewAsync then returns at once because there is
    /// no string item.
    /// </summary>
    private void OnFileChanged(object? sender, SelectionChangedEventArgs e) => _ = PreviewAsync();

    private void OnPrevFile(object? sender, RoutedEventArgs e)
    {
        // Stops at the first file. The index change then starts a preview through OnFileChanged.
        if (FileCombo.SelectedIndex > 0) FileCombo.SelectedIndex--;
    }

    private void OnNextFile(object? sender, RoutedEventArgs e)
    {
        // Stops at the last file, in the same way as OnPrevFile.
        if (FileCombo.SelectedIndex + 1 < FileCombo.ItemCount) FileCombo.SelectedIndex++;
    }

    private void OnOpenFile(object? sender, RoutedEventArgs e)
    {
        if (FileCombo.SelectedItem is string file)
            AppData.OpenPath(Path.Combine(Folder, file));
    }

    /// <summary>
    /// Async void because it is an event handler. Everything after the awaits runs back on the UI
    /// context.
    /// </summary>
    private async void OnEditRules(object? sender, RoutedEventArgs e)
    {
        // The dialogs below need an owner window. Without one the click does nothing.
        if (TopLevel.GetTopLevel(this) is not Window owner)
            return;

        var folder = Folder;
        if (folder.Length == 0 || !Directory.Exists(folder))
        {
            await MessageDialog.ShowInfoAsync(owner, _vm.WindowTitle,
                UIStrings.Get("ExtractionPage.FolderMissing"));
            return;
        }

        // Nicht gespeicherte Änderungen zuerst sichern.
        try
        {
            // If saving fails, the error text is shown and the editor is not opened.
            _vm.SaveRulesIfChanged();
        }
        catch (Exception ex)
        {
            await MessageDialog.ShowInfoAsync(owner, _vm.WindowTitle, ex.Message);
            return;
        }

        var editorVm = new RulesEditorViewModel();
        var editor = new RulesEditorWindow { DataContext = editorVm };
        // The editor loads the sample folder and profile name only once its window has opened.
        editor.Opened += async (_, _) => await editorVm.LoadFolderAsync(folder, _vm.Profile.Name);
        // Waits until the dialog closes. Its bool result is not used.
        await editor.ShowDialog<bool>(owner);

        // Takes in whatever the editor saved, then Refresh lists the files again and previews the
        // selection with the reloaded rules.
        _vm.ReloadRules();
        Refresh();
    }

    private async Task PreviewAsync()
    {
        if (FileCombo.SelectedItem is not string file)
            return;

        var folder = Folder;
        var pdf = Path.Combine(folder, file);
        // The file may have been removed since the list was built.
        if (!File.Exists(pdf)) return;

        // Takes a new version before clearing the page, so any older run still in flight stops
        // writing to it.
        var version = ++_version;

        SummaryText.Text = UIStrings.Get("ExtractionPage.SummaryWorking");
        SetSummaryKind(SummaryKind.Neutral);
        ShowRows((new System.Collections.Generic.List<Row>(),
            new System.Collections.Generic.List<Row>()));

        // Even without rules, the version raised above has already made older runs obsolete, so
        // their results cannot come back.
        if (!_vm.RulesFileExists || _vm.Rules.IsEmpty)
        {
            SummaryText.Text = UIStrings.Get("ExtractionPage.RulesMissing");
            return;
        }

        // Runs before the rules are captured, so both pipeline stages and the seller warning in
        // SetSummary use the rules as they are after this call.
        _vm.ApplySellerToRules();
        var rules = _vm.Rules;

        // Ausgabe in einen eigenen Ordner unter der Arbeitswurzel, der danach
        // wieder geloescht wird.
        var work = Path.Combine(AppData.WorkRoot, "Vorschau", Guid.NewGuid().ToString("N"));

        // The work folder is only created by the pipeline. The finally block removes it on every
        // exit from this try, including the early version returns.
        try
        {
            // Erste Stufe: PDF lesen und Regeln anwenden.
            var read = await Task.Run(() =>
            {
                // Engine start-up and PDF reading run on the thread pool, so the UI stays
                // responsive.
                PdfEngine.Initialize();
                return InvoicePipeline.Read(pdf, rules, new PdfAnalyzer());
            });

            // Checked after every await: a newer preview owns the page.
            if (version != _version) return;

            // First rows without a comparison, shown before the slower second stage.
            ShowRows(BuildRows(read.Model, read.TextCheckFailures, rules, null));

            // Erste Antwort sofort: nicht bis zur Datenpruefung warten.
            if (read.RejectedByChecks)
                SetSummary(Rejected(read.RejectionReasons), SummaryKind.Rejected, rules);
            else
                SetSummary(UIStrings.Get("ExtractionPage.Pending"), SummaryKind.Neutral, rules);

            // Continues from the first stage's result instead of reading the PDF again, and writes
            // its output into the work folder.
            var result = await Task.Run(() =>
                InvoicePipeline.Continue(read, rules, new ConversionOptions
                {
                    OutputDirectory = work,
                }));

            if (version != _version) return;

            // Soll nur zum Vergleich; Fehler beim Laden lassen den Vergleich leer.
            System.Collections.Generic.List<FieldResult>? soll = null;
            string? sollSource = null;
            try
            {
                // Searches the folder's expected XML files for this PDF. sollSource reports where
                // the expected data came from. A null result means no comparison.
                var expected = await Task.Run(() => RegressionCheck.LoadExpected(
                    pdf, RegressionCheck.ExpectedXmlFiles(folder), out sollSource,
                    out _));
                if (expected != null)
                    soll = InvoiceComparer.Compare(expected, result.Descriptor);
            }
            catch
            {
                // kein verwertbares Soll: ohne Vergleich weiter
            }

            if (version != _version) return;

            // Replaces the first rows with rows that include the comparison, if one was possible.
            ShowRows(BuildRows(result.Model, result.TextCheckFailures, rules, soll));

            var text = result.Rejected ? Rejected(result.RejectionReasons) : UIStrings.Get("ExtractionPage.Accepted");
            // Example: if 2 compared fields are not Ok, a second line with the mismatch count 2
            // and the expected-data name is added.
            if (soll != null)
            {
                var wrong = soll.Count(f => !f.Ok);
                text += Environment.NewLine + (wrong == 0
                    ? UIStrings.Format("ExtractionPage.SollIdentical", SollName(sollSource, pdf))
                    : UIStrings.Format("ExtractionPage.Mismatches", wrong, SollName(sollSource, pdf)));
            }

            // Shown as rejected when the pipeline rejected the invoice or any compared field
            // differs. Otherwise it is shown as accepted.
            SetSummary(text,
                result.Rejected || soll?.Any(f => !f.Ok) == true
                    ? SummaryKind.Rejected : SummaryKind.Accepted, rules);
        }
        catch (Exception ex)
        {
            // Fehler nur anzeigen, wenn die Vorschau noch aktuell ist.
            if (version == _version)
            {
                SummaryText.Text = ex.Message;
                SetSummaryKind(SummaryKind.Rejected);
            }
        }
        finally
        {
            // Cleanup errors are ignored so they cannot hide the preview result.
            try { if (Directory.Exists(work)) Directory.Delete(work, true); }
            catch { }
        }
    }

    /// <summary>
    /// Name der Soll-XML, gegen die verglichen wird; ein Hinweis, wenn das Soll
    /// aus der PDF selbst stammt, und leer ohne Soll.
    /// </summary>
    private static string SollName(string? sollSource, string pdf)
        => sollSource is null
            ? string.Empty
            : !string.Equals(sollSource, pdf, StringComparison.OrdinalIgnoreCase)
                ? Path.GetFileName(sollSource)
                : UIStrings.Get("ExtractionPage.SollFromPdf");

    /// <summary>
    /// Puts the seller warning line in front of every summary while a required seller detail is
    /// blank.
    /// </summary>
    private void SetSummary(string text, SummaryKind kind, ExtractionRules rules)
    {
        SummaryText.Text = SellerIncomplete(rules.Seller)
            ? UIStrings.Get("ExtractionPage.SellerWarning") + Environment.NewLine + text
            : text;
        SetSummaryKind(kind);
    }

    /// <summary>Fehlt eine Pflichtangabe des Verkäufers?</summary>
    private static bool SellerIncomplete(SellerConfig s)
        => string.IsNullOrWhiteSpace(s.Name) || string.IsNullOrWhiteSpace(s.Postcode)
        || string.IsNullOrWhiteSpace(s.City) || string.IsNullOrWhiteSpace(s.VatId);

    /// <summary>Ablehnungsgründe, je einer pro Zeile.</summary>
    private static string Rejected(System.Collections.Generic.IEnumerable<string> reasons)
        => UIStrings.Format("ExtractionPage.Rejected",
            Environment.NewLine + string.Join(Environment.NewLine, reasons.Select(r => "• " + r)));

    /// <summary>
    /// Grids and tab header counts are always updated together, so a header always matches its
    /// table.
    /// </summary>
    private void ShowRows((System.Collections.Generic.List<Row> found,
        System.Collections.Generic.List<Row> missing) rows)
    {
        ValueGrid.ItemsSource = rows.found;
        MissingGrid.ItemsSource = rows.missing;
        FoundTab.Header = UIStrings.Format("ExtractionPage.TabFound", rows.found.Count);
        MissingTab.Header = UIStrings.Format("ExtractionPage.TabMissing", rows.missing.Count);
    }

    /// <summary>
    /// Zeilen für beide Tabellen: erkannte Werte sowie bearbeitbare Felder
    /// ohne Wert.
    /// </summary>
    private static (System.Collections.Generic.List<Row> found,
        System.Collections.Generic.List<Row> missing) BuildRows(
        InvoiceModel model, System.Collections.Generic.List<string> textFailures,
        ExtractionRules rules, System.Collections.Generic.List<FieldResult>? soll)
    {
        // Erkannte Werte in Katalog- und Seitenreihenfolge.
        var found = new System.Collections.Generic.List<Row>();
        // Sorted by catalog position, then by page*10000+Y, so the page decides first while Y
        // stays below 10000. Example: page 1 at Y 500 gives 10500, page 2 at Y 20 gives 20020.
        foreach (var kv in model.Sources.OrderBy(kv => FieldCatalog.Order(kv.Key))
                     .ThenBy(kv => kv.Value.Page * 10000 + kv.Value.Y))
        {
            // The matched anchor label, when present, replaces the rule's own anchor list in the
            // source text.
            found.Add(new Row(kv.Key, FieldCatalog.Label(kv.Key),
                DescribeSource(rules.DescribeSource(kv.Key), kv.Value.Label),
                FieldCatalog.ValueOf(kv.Key, model, kv.Value), CheckTextFor(kv.Key, textFailures, soll)));
        }

        var missing = new System.Collections.Generic.List<Row>();
        // Missing rows are editable fields that have no source in the model, in catalog order.
        foreach (var field in FieldCatalog.EditableKeys.Where(k => !model.Sources.ContainsKey(k))
                     .OrderBy(FieldCatalog.Order))
        {
            // A differing compared field linked to this key takes priority. Otherwise the model
            // decides between the required and optional wording.
            var check = soll?.Any(f => SollFieldsFor(field).Any(x => x == f.Field && !f.Ok)) == true
                ? UIStrings.Get("ExtractionPage.CheckNoSoll")
                : UIStrings.Get(FieldCatalog.IsRequired(field, model) ? "ExtractionPage.CheckMissingRequired" : "ExtractionPage.CheckMissingOptional");
            missing.Add(new Row(field, FieldCatalog.Label(field),
                DescribeSource(rules.DescribeSource(field)), string.Empty, check));
        }

        return (found, missing);
    }

    /// <summary>
    /// Prueftext zu diesem Feld: der Soll-Vergleich hat Vorrang, sonst das
    /// Ergebnis der Textpruefung.
    /// </summary>
    private static string CheckTextFor(string key, System.Collections.Generic.List<string> textFailures,
        System.Collections.Generic.List<FieldResult>? soll)
    {
        // The comparison only takes priority when at least one comparison row is linked to this
        // key. Keys with no linked rows fall through to the text check.
        if (soll is not null)
        {
            var sollRows = soll.Where(f => SollFieldsFor(key).Contains(f.Field)).ToList();
            if (sollRows.Count > 0)
            {
                // Only the first differing row is reported, with its expected value shortened.
                var bad = sollRows.FirstOrDefault(f => !f.Ok);
                return bad is not null
                    ? UIStrings.Format("ExtractionPage.CheckExpectedDiffers", Shorten(bad.Expected))
                    : UIStrings.Get("ExtractionPage.CheckExpectedOk");
            }
        }

        // Text-check failures are matched by the start of their message. Only these five keys have
        // such a prefix.
        var probe = key switch
        {
            FieldKeys.DueDate => "Fälligkeitsdatum",
            FieldKeys.InvoiceDate => "Rechnungsdatum",
            FieldKeys.RecipientVatId => "USt-IdNr. Empfänger",
            FieldKeys.RecipientName => "Empfänger",
            FieldKeys.RecipientCountry => "Ländercode",
            _ => null,
        };
        // Any other key gets the no-check text.
        if (probe is null)
            return UIStrings.Get("ExtractionPage.CheckNoCheck");

        return textFailures.Any(f => f.StartsWith(probe, StringComparison.Ordinal))
            ? UIStrings.Get("ExtractionPage.CheckTextCheckMismatch")
            : UIStrings.Get("ExtractionPage.CheckTextCheckOk");
    }

    /// <summary>Kurze Form eines Soll-Werts fuer die Tabelle.</summary>
    private static string Shorten(string s) => s.Length <= 40 ? s : s[..37] + "…";

    /// <summary>
    /// Soll-Zeilen, die zu diesem Regel-Schluessel gehoeren; manche Schluessel
    /// tragen mehrere.
    /// </summary>
    private static string[] SollFieldsFor(string key) => key switch
    {
        _ when key.StartsWith("OtherDates.", StringComparison.Ordinal)
            || key == FieldKeys.LeitwegId || key == FieldKeys.LeitwegIdEmpfaenger
            => ["VC.P11", "VC.I1.P1"],
        _ when key.StartsWith("Totals.", StringComparison.Ordinal)
            => ["VC.S2.P1"],
        _ when key.StartsWith("BankAccount.", StringComparison.Ordinal)
            => ["SE.SS.P1", "SE.SS.P2"],
        FieldKeys.DueDate
            => ["VC.P10"],
        FieldKeys.InvoiceDate
            => ["VC.P5"],
        FieldKeys.TotalTaxAmount
            => ["VC.S12_1.P1"],
        FieldKeys.SellerName
            => ["VC.I4.P1", "VC.I6.P1", "VC.I7.P1"],
        FieldKeys.CurrencyCode
            => ["VC.L1.P2"],
        FieldKeys.RecipientVatId
            => ["VC.I10.P1"],
        FieldKeys.RecipientName
            => ["VC.I11.P1"],
        FieldKeys.CustomerReference
            => ["VC.SN.P1"],
        FieldKeys.RecipientCountry
            => ["VC.I10.P2"],
        _ => [],
    };

    /// <summary>
    /// Quelle eines Werts als Satz; <paramref name="matchedLabel"/> ist der
    /// tatsaechlich gefundene Anker, sonst stehen die ersten Anker der Regel.
    /// </summary>
    public static string DescribeSource(RuleSource s, string? matchedLabel = null)
    {
        // The ?? operator binds looser than +, so a matched label is used as it is. Otherwise the
        // first three labels are joined. Example: five labels give "a, b, c …".
        var anchor = matchedLabel ?? string.Join(", ", s.Labels.Take(3))
            + (s.Labels.Count > 3 ? " …" : string.Empty);

        // Label and Pattern sources without labels, and Auto sources whose position is "Seite",
        // use wordings that name no anchor.
        return s.Kind switch
        {
            RuleSourceKind.Rectangle => UIStrings.Format("ExtractionPage.Source.Region", s.Page),

            RuleSourceKind.Label => s.Labels.Count != 0
                ? UIStrings.Format("ExtractionPage.Source.Anchor", anchor, AnchorWhere(s.Where))
                : UIStrings.Format("ExtractionPage.Source.AnchorNoLabel", AnchorWhere(s.Where)),

            RuleSourceKind.Auto => s.Where == "Seite"
                ? UIStrings.Get("ExtractionPage.Source.DerivedPage")
                : s.Labels.Count > 0
                    ? UIStrings.Format("ExtractionPage.Source.DerivedOrFallback", anchor)
                    : UIStrings.Get("ExtractionPage.Source.Derived"),

            RuleSourceKind.Fixed => UIStrings.Get("ExtractionPage.Source.Fixed"),

            RuleSourceKind.Pattern => s.Labels.Count > 0
                ? UIStrings.Format("ExtractionPage.Source.Pattern", anchor)
                : UIStrings.Get("ExtractionPage.Source.PatternNoLabel"),

            RuleSourceKind.Buyer => UIStrings.Format("ExtractionPage.Source.Label", anchor),

            RuleSourceKind.Profile => UIStrings.Get("ExtractionPage.Source.Profile"),

            _ => UIStrings.Get("ExtractionPage.Source.Unknown"),
        };
    }

    /// <summary>Lage des Werts zum Anker.</summary>
    private static string AnchorWhere(string? where) => where switch
    {
        "Below" => UIStrings.Get("ExtractionPage.Source.WhereBelow"),
        "Rechts" => UIStrings.Get("ExtractionPage.Source.WhereRight"),
        "Row" => UIStrings.Get("ExtractionPage.Source.WhereRow"),
        "Below+Rechts" => UIStrings.Get("ExtractionPage.Source.WhereBelowRight"),
        _ => UIStrings.Get("ExtractionPage.Source.WhereOverlap"),
    };

    /// <summary>
    /// One table row. Field is the catalog label, Value is empty for missing fields, and Check
    /// holds the comparison or text-check wording.
    /// </summary>
    public sealed record Row(string Key, string Field, string Source, string Value, string Check);

    /// <summary>
    /// Each value maps to one style class in SetSummaryKind.
    /// </summary>
    private enum SummaryKind
    {
        Neutral,
        Accepted,
        Rejected,
    }
}
