using System.IO;
using System.Linq;
using System.Threading.Tasks;
using Avalonia.Controls;
using Avalonia.Interactivity;
using Avalonia.Platform.Storage;
using PrisaRel;
using AutomaticZugferdGenerator.Localization;
using AutomaticZugferdGenerator.Services;

namespace AutomaticZugferdGenerator.Views;

/// <summary>
/// Hilfe-senden-Dialog: der Nutzer beschreibt das Anliegen, fügt Rechnungsdateien bei, prüft und
/// packt das Hilfepaket daraus. „Paket speichern" legt es im gewünschten Ordner ab;
/// „Per E-Mail senden" erstellt das Paket in einem Temp-Ordner und verschickt es aus STAMMDATEN ›
/// E-Mail heraus.
/// </summary>
public partial class SupportRequestWindow : Window
{
    private readonly string _root;
    private readonly System.Func<string>? _diagnostics;
    // Nach einem erfolgreichen Speichern — für die Folge-Aktionen auf dem Ergebnis-Bildschirm.
    private SupportRequest? _lastRequest;
    private string? _savedPath;

    // Während eine Aktion (Paket erstellen/senden) läuft, ist das Formular gesperrt.
    private bool _busy;

    // Erst nach dem Vorausfüllen im Konstruktor darf UpdateState schalten; ShowResult setzt es wieder zurück.
    private bool _ready;

    private readonly System.Collections.ObjectModel.ObservableCollection<SupportInvoice> _invoices = new();

    /// <summary>IDE-Vorschau — keine Profile, keine Rechnungen.</summary>
    public SupportRequestWindow() : this(SupportConcern.Problem, System.Array.Empty<string>(), null,
        System.Array.Empty<SupportInvoice>(), AppData.Root, null)
    { }

    /// <param name="concern">vorausgewählter Anlass</param>
    /// <param name="profiles">Namen der Profile für die Auswahl</param>
    /// <param name="profile">welches davon vorausgewählt ist; <see langword="null"/> wenn kein Profil geladen ist</param>
    /// <param name="invoices">Rechnungen, die schon beigefügt sind</param>
    /// <param name="root">Programmordner, aus dem das Paket erstellt wird</param>
    /// <param name="diagnostics">liefert den Diagnosetext fürs Paket; <see langword="null"/> in der IDE-Vorschau</param>
    public SupportRequestWindow(SupportConcern concern, System.Collections.Generic.IReadOnlyList<string> profiles,
        string? profile, System.Collections.Generic.IEnumerable<SupportInvoice> invoices, string root,
        System.Func<string>? diagnostics)
    {
        InitializeComponent(); // Verdrahtung der Steuerelemente; UpdateState() läuft am Ende (_ready = true)
        _root = root;
        _diagnostics = diagnostics;

        ConcernCombo.SelectedIndex = (int)concern;

        // Profil-Auswahl: erster Eintrag „— kein Profil —", dann die vom Aufrufer übergebenen Namen.
        var items = new System.Collections.Generic.List<string> { UIStrings.Get("Hilfe_KeinProfil") };
        items.AddRange(profiles);
        ProfileCombo.ItemsSource = items;
        var profileIndex = profile is null ? -1 : new System.Collections.Generic.List<string>(profiles).IndexOf(profile);
        ProfileCombo.SelectedIndex = profileIndex >= 0 ? profileIndex + 1 : 0;

        foreach (var i in invoices) _invoices.Add(i);
        InvoicesList.ItemsSource = _invoices;

        // Zustimmungstext mit der Fassung der Vereinbarung
        AgreementCheck.Content = UIStrings.Format("Hilfe_Zustimmung", SupportPackage.AgreementVersion);

        // Kontaktdaten aus den E-Mail-Einstellungen vorausfüllen — nur als Vorlage, immer bearbeitbar
        var contact = AppData.Options.Mail;
        NameBox.Text = contact.SenderName ?? string.Empty;
        EmailBox.Text = contact.SenderEmailAddress ?? string.Empty;

        _ready = true;
        UpdateState();
    }

    /// <summary>Nur für Bildschirmfotos der Hilfe: füllt das Formular mit Beispieldaten.</summary>
    public void FillForScreenshot()
    {
        DescriptionBox.Text = UIStrings.Get("Hilfe_Beschreibung_Beispiel");
        NameBox.Text = "Max Mustermann";
        CompanyBox.Text = "Muster GmbH";
        EmailBox.Text = "max@muster.example";
        PhoneBox.Text = "0170 1234567";
        AgreementCheck.IsChecked = true;
        CorpusUnlimitedRadio.IsChecked = true;
        UpdateState();
    }

    private SupportRequest BuildRequest() => new()
    {
        Concern = (SupportConcern)System.Math.Max(0, ConcernCombo.SelectedIndex),
        Profile = ProfileCombo.SelectedIndex <= 0 ? string.Empty : ProfileCombo.SelectedItem as string ?? string.Empty,
        Description = DescriptionBox.Text ?? string.Empty,
        ContactName = NameBox.Text?.Trim() ?? string.Empty,
        Company = CompanyBox.Text?.Trim() ?? string.Empty,
        Email = EmailBox.Text?.Trim() ?? string.Empty,
        Phone = PhoneBox.Text?.Trim() ?? string.Empty,
        Invoices = new System.Collections.Generic.List<SupportInvoice>(_invoices),
        AgreementAccepted = AgreementCheck.IsChecked == true,
        AgreementVersion = SupportPackage.AgreementVersion,
        CorpusUse = CorpusNoneRadio.IsChecked == true ? TestCorpusUse.None
            : CorpusLimitedRadio.IsChecked == true ? TestCorpusUse.Limited
            : CorpusUnlimitedRadio.IsChecked == true ? TestCorpusUse.Unlimited : null
    };

    /// <summary>Schaltet Hinweise und Schaltflächen nach dem aktuellen Formularstand.</summary>
    private void UpdateState()
    {
        if (!_ready) return;
        var req = BuildRequest();
        // Zustimmung nur abfragen, wenn Rechnungen beigefügt sind
        ConsentPanel.IsVisible = req.Invoices.Count > 0;
        InvoicesHint.Text = UIStrings.Get(req.Concern switch
        {
            SupportConcern.Setup => "Hilfe_Rechnungen_Ergaenzung",
            SupportConcern.Other => "Hilfe_Rechnungen_Feedback",
            _ => "Hilfe_Rechnungen"
        });
        RemoveButton.IsEnabled = !_busy && InvoicesList.SelectedItems is { Count: > 0 };

        var problems = SupportPackage.Problems(req);
        ProblemsText.Text = string.Join("\n", System.Linq.Enumerable.Select(
            problems, p => "• " + UIStrings.Get("Hilfe_Problem_" + p)));
        ProblemsText.IsVisible = problems.Count > 0 && !_busy;

        var mailConfigured = AppData.Options.Mail.IsConfigured;
        SaveButton.IsEnabled = !_busy && problems.Count == 0;
        SendButton.IsEnabled = !_busy && problems.Count == 0 && mailConfigured;
        ToolTip.SetTip(SendButton, mailConfigured
            ? UIStrings.Format("Hilfe_Senden_Hinweis", SupportPackage.Target)
            : UIStrings.Get("Hilfe_Senden_Gesperrt"));
        CloseButton.IsEnabled = !_busy;
        FormPanel.IsEnabled = !_busy;
        if (!_busy) StatusText.Text = UIStrings.Format(mailConfigured ? "Hilfe_Status" : "Hilfe_Status_OhneMail",
            SupportPackage.Target);
    }

    private void OnConcernChanged(object sender, SelectionChangedEventArgs e) => UpdateState();
    private void OnInputChanged(object sender, RoutedEventArgs e) => UpdateState();
    private void OnInvoiceSelectionChanged(object sender, SelectionChangedEventArgs e) => UpdateState();

    private async void OnAddClick(object sender, RoutedEventArgs e)
    {
        var files = await StorageProvider.OpenFilePickerAsync(new FilePickerOpenOptions
        {
            Title = UIStrings.Get("Hilfe_Rechnungen_Wahl_Titel"),
            AllowMultiple = true,
            FileTypeFilter = new[] { new FilePickerFileType(UIStrings.Get("Hilfe_Rechnungen_Wahl_Typ")) { Patterns = new[] { "*.pdf" } } }
        });
        foreach (var f in files)
        {
            var path = f.TryGetLocalPath();
            if (path is null || _invoices.Any(i => System.StringComparer.OrdinalIgnoreCase.Equals(i.SourcePath, path))) continue;
            _invoices.Add(SupportPackage.InvoiceFromFile(path));
        }
        UpdateState();
    }

    private void OnRemoveClick(object sender, RoutedEventArgs e)
    {
        foreach (var i in InvoicesList.SelectedItems?.OfType<SupportInvoice>().ToList() ?? new System.Collections.Generic.List<SupportInvoice>())
            _invoices.Remove(i);
        UpdateState();
    }

    private void OnAgreementOpenClick(object? sender, RoutedEventArgs e)
        => AppData.OpenUrl(AppInfo.AgreementUrl);

    /// <summary>Gemeinsamer Beginn der Aktionen: Anfrage bauen, Fall-ID vergeben.</summary>
    private SupportRequest Prepare()
    {
        var request = BuildRequest();
        request.CreatedAt = System.DateTime.Now;
        request.CaseId = SupportPackage.NewCaseId(request.CreatedAt);
        return request;
    }

    /// <summary>Sperrt/entsperrt das Formular für laufende Arbeit und setzt die Statuszeile dazu.</summary>
    private void SetBusy(bool busy, string? status = null)
    {
        _busy = busy;
        UpdateState();
        if (status is not null) StatusText.Text = status;
    }

    private async void OnSaveClick(object sender, RoutedEventArgs e)
    {
        var request = Prepare();
        var file = await StorageProvider.SaveFilePickerAsync(new FilePickerSaveOptions
        {
            Title = UIStrings.Get("Hilfe_Paket_Wahl_Titel"),
            SuggestedFileName = SupportPackage.BaseName + request.CaseId + SupportPackage.Extension,
            DefaultExtension = SupportPackage.Extension,
            FileTypeChoices = new[] { new FilePickerFileType(UIStrings.Get("Hilfe_Paket_Wahl_Typ")) { Patterns = [$"*{SupportPackage.Extension}"] } }
        });
        var path = file?.TryGetLocalPath();
        if (string.IsNullOrEmpty(path)) return;

        // Das Paket wird im Hintergrund erstellt — das kann einen Augenblick dauern
        SetBusy(true, UIStrings.Get("Hilfe_Paket_Wird"));
        try
        {
            await Task.Run(() => SupportPackage.Create(_root, request, path, _diagnostics?.Invoke()));
            _lastRequest = request;
            _savedPath = path;
            ShowResult(UIStrings.Get("Hilfe_Paket_Titel"),
                UIStrings.Format("Hilfe_Paket_Fertig", path, SupportPackage.Target, request.CaseId), true);
        }
        catch (System.Exception ex)
        {
            ErrorLog.Write(nameof(SupportRequestWindow), ex);
            SetBusy(false);
            StatusText.Text = UIStrings.Format("Hilfepaket nicht erstellt – {0}", (ex.InnerException ?? ex).Message);
            return;
        }
        SetBusy(false);
    }

    private async void OnSendClick(object sender, RoutedEventArgs e)
    {
        var request = Prepare();
        var settings = AppData.Options.Mail;
        // Eigener Ordner im Temp-Verzeichnis; das Paket darin wird danach in jedem Fall gelöscht
        var tempDir = System.IO.Path.Combine(System.IO.Path.GetTempPath(), "AutomaticZugferdGenerator", "Hilfe");
        var zip = System.IO.Path.Combine(tempDir, SupportPackage.BaseName + request.CaseId + SupportPackage.Extension);

        SetBusy(true, UIStrings.Get("Hilfe_Paket_Wird"));
        var sent = false;
        try
        {
            System.IO.Directory.CreateDirectory(tempDir);
            var size = await Task.Run(() => SupportPackage.Create(_root, request, zip, _diagnostics?.Invoke()));
            if (size > 20L * 1024 * 1024)
            {
                SetBusy(false);
                StatusText.Text = UIStrings.Format("Hilfe_Paket_ZuGross", size / (1024.0 * 1024), 20L);
                return;
            }

            StatusText.Text = UIStrings.Get("Hilfe_Sende");
            await Task.Run(() => MailSender.Send(AppData.Root, settings,
                SupportPackage.BuildMail(settings, request, zip)));
            sent = true;
        }
        catch (System.Exception ex)
        {
            ErrorLog.Write(nameof(SupportRequestWindow), ex);
            SetBusy(false);
            StatusText.Text = UIStrings.Format("Hilfe nicht gesendet – {0}", (ex.InnerException ?? ex).Message);
            return;
        }
        finally
        {
            try { if (System.IO.File.Exists(zip)) System.IO.File.Delete(zip); } catch { }
        }

        SetBusy(false);
        if (sent)
        {
            var senderAddress = settings.SenderEmailAddress?.Trim() ?? string.Empty;
            ShowResult(UIStrings.Get("Hilfe_Gesendet_Titel"),
                UIStrings.Format("Hilfe_Gesendet", SupportPackage.Target, senderAddress, request.CaseId), false);
        }
    }

    /// <summary>Zeigt im Fenster das Ergebnis des Versands bzw. der Paketerstellung statt des Formulars;
    /// die Folge-Schaltflächen (Ordner öffnen, Mail-Programm öffnen) nur, wenn gewünscht.
    /// Das Fenster schließt sich danach auf „Schließen".</summary>
    private void ShowResult(string title, string text, bool showButtons)
    {
        ResultTitle.Text = title;
        ResultText.Text = text;
        ResultButtons.IsVisible = showButtons;
        FormFrame.IsVisible = false;
        ResultPanel.IsVisible = true;
        ProblemsText.IsVisible = false;
        SendButton.IsVisible = false;
        SaveButton.IsVisible = false;
        StatusText.Text = string.Empty;
        CloseButton.Content = UIStrings.Get("Schließen");
        // UpdateState soll von hier an nichts mehr schalten (sonst Sperre durch _busy/Problems)
        _ready = false;
        CloseButton.IsEnabled = true;
    }

    private void OnOpenFolderClick(object sender, RoutedEventArgs e)
    {
        if (_savedPath is not null) AppData.ShowInExplorer(_savedPath);
    }

    private void OnOpenMailClick(object sender, RoutedEventArgs e)
    {
        if (_lastRequest is not null && _savedPath is not null)
            AppData.OpenUrl(SupportPackage.MailtoUri(_lastRequest, _savedPath));
    }

    private void OnCloseClick(object? sender, RoutedEventArgs e) => Close();
}
