using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Threading.Tasks;
using Avalonia;
using Avalonia.Controls;
using Avalonia.Media;
using AutomaticZugferdGenerator.Localization;
using AutomaticZugferdGenerator.Services;
using AutomaticZugferdGenerator.ViewModels;
using PrisaRel;
using CommunityToolkit.Mvvm.Input;

namespace AutomaticZugferdGenerator.Views;

/// <summary>
/// Freundlicher Verweis (Texte von <see cref="RejectionAdvice"/>, Feldnamen aus der App) plus eine Neubewertung der Datei.
/// Die Aktionen selbst laufen über <see cref="RejectionHelpHost"/>.
/// </summary>
public partial class RejectionHelpWindow : Window
{
    private readonly LogEntryViewModel? _entry;
    private ProcessingProfile? _profile;
    private readonly RejectionHelpHost? _host;
    private bool _busy;

    /// <summary>
    /// Für den Designer.
    /// </summary>
    public RejectionHelpWindow()
    {
        InitializeComponent();
    }

    /// <param name="entry">der Ablagen-Eintrag, über den das Fenster geöffnet wurde</param>
    /// <param name="profile">dessen Profil, oder <c>null</c> wenn es gelöscht wurde</param>
    /// <param name="host">die Aktionen des Fensters; <c>null</c> nur für den Designer</param>
    /// <param name="recheck">Datei beim Öffnen neu bewerten</param>
    public RejectionHelpWindow(LogEntryViewModel entry, ProcessingProfile? profile, RejectionHelpHost? host, bool recheck = true)
        : this()
    {
        _entry = entry;
        _profile = profile;
        _host = host;

        FileText.Text = entry.FileName;
        InfoText.Text = UIStrings.Format("Profil: {0} · Ergebnis: {1} · {2}",
            entry.ProfileName, entry.OutcomeText,
            entry.Entry.Time.ToString("g", System.Globalization.CultureInfo.CurrentCulture));

        // erst die gespeicherten Gründe, damit das Fenster gleich etwas Sinnvolles zeigt
        ShowAdvice(entry.Entry.Reasons);
        SetStatus(UIStrings.Get("Lege die Datei neu aus …"), null);

        if (recheck)
            Opened += async (_, _) => await RecheckAsync();
    }

    private static readonly IBrush OkBrush = new SolidColorBrush(Color.Parse("#0E7C3C"));
    private static readonly IBrush WarnBrush = new SolidColorBrush(Color.Parse("#B55F10"));

    private void SetStatus(string text, IBrush? background)
    {
        StatusText.Text = text;
        StatusBorder.Background = background ?? Brushes.Transparent;
    }

    /// <summary>
    /// Bewertet die abgelegte PDF mit demselben Prüfer wie der Neudurchlauf neu. Läuft im Hintergrund,
    /// damit das Fenster bedienbar bleibt.
    /// </summary>
    private async Task RecheckAsync()
    {
        if (_entry == null)
            return;

        var pdf = _entry.Entry.MovedTo;

        // das Profil jetzt nachschlagen statt dem beim Öffnen des Fensters mitgegebenen vertrauen:
        // sonst liefe die Prüfung gegen veraltete Einstellungen
        if (_profile != null)
        {
            try
            {
                _profile = AppData.Store.Load().FirstOrDefault(x => x.Id == _profile.Id) ?? _profile;
            }
            catch
            {
                // nicht lesbar: auf das Profil vertrauen, das beim Öffnen angezeigt wurde
            }
        }

        if (_profile == null)
        {
            SetStatus(UIStrings.Format("Das Profil „{0}“ existiert nicht mehr. Die Ablehnung kann nicht neu geprüft werden.", _entry.ProfileName), null);
            return;
        }

        if (string.IsNullOrEmpty(pdf) || !File.Exists(pdf))
        {
            SetStatus(UIStrings.Get("Die Datei liegt nicht mehr im Ablageordner und kann nicht neu geprüft werden."), null);
            return;
        }

        SetStatus(UIStrings.Get("Lege die Datei neu aus …"), null);

        var profile = _profile.Clone();       // unabhängig vom Profil im Fenster, auch auf einem Hintergrund-Thread
        ResultPreview? result = null;

        try
        {
            result = await Task.Run(() =>
            {
                PdfEngine.Initialize();

                var rules = profile.LoadExtractionRules();
                var environment = new TaskEnvironment { Root = AppData.Root, Options = AppData.Options };
                return ResultPreviewBuilder.Build(profile, rules, pdf, AppData.WorkRoot, environment, AppData.Log);
            });
        }
        catch (Exception e)
        {
            // das Hilfefenster darf nicht an einer Ausnahme der Prüfung scheitern
            ErrorLog.Write("Neue Prüfung der Ablehnung", e);
        }

        if (result == null)
        {
            SetStatus(UIStrings.Get("Die Datei ließ sich nicht neu prüfen."), null);
            return;
        }

        switch (result.Destination)
        {
            case PreviewDestination.Output:

                SetStatus(UIStrings.Get(_entry.CanReprocess
                    ? "Die Datei geht mit den aktuellen Einstellungen durch – „Neu durchlaufen“ legt sie erneut ab."
                    : "Die Datei geht mit den aktuellen Einstellungen durch."), OkBrush);
                ReprocessTopButton.IsVisible = _entry.CanReprocess;
                ShowAdvice(Array.Empty<string>());
                break;

            case PreviewDestination.Review:

                SetStatus(UIStrings.Get("Die Datei würde mit den aktuellen Einstellungen angehalten."), WarnBrush);
                ReprocessTopButton.IsVisible = false;
                ShowAdvice(_entry.Entry.Reasons);
                break;

            default:

                // neue Gründe der Prüfung bevorzugen, sonst die gespeicherten
                SetStatus(UIStrings.Get("Die Datei ginge mit den aktuellen Einstellungen weiter nicht durch."), WarnBrush);
                ReprocessTopButton.IsVisible = false;
                ShowAdvice(result.Reasons.Count > 0 ? result.Reasons : _entry.Entry.Reasons);
                break;
        }
    }

    /// <summary>
    /// Stellt die erkannten Gründe als Karten mit den Hilfe-Aktionen dar.
    /// </summary>
    private void ShowAdvice(IEnumerable<string> reasons)
    {
        AdviceList.ItemsSource = RejectionAdvice.ClassifyAll(reasons)
            .Select(ItemOf).ToList();
    }

    /// <summary>
    /// Stellt einen Hinweis als Karte dar und bietet die zum Grund passenden Schaltflächen an:
    /// die Regeln, eine Profilseite, den Neudurchlauf, den Lauf-Bericht und die Online-Hilfe.
    /// </summary>
    private AdviceItem ItemOf(Advice a)
    {
        var buttons = new List<AdviceButton>();

        foreach (var action in a.Actions)
        {
            switch (action)
            {
                case AdviceAction.RulesEditor when _host != null && CanOpenEditor():

                    buttons.Add(new AdviceButton
                    {
                        Text = UIStrings.Get("Prüfung öffnen"),
                        Tip = UIStrings.Get("Trägt genau den Wert ein, der hier fehlt oder nicht passt. Über Prüfung prüfen wird die Datei erneut ausgelegt, bevor Sie sie speichern."),
                        Command = new AsyncRelayCommand(() => RunAsync(() => _host.OpenRulesEditor(this, a.FieldKey!), recheck: true))
                    });

                    break;

                case AdviceAction.ProfilePage when _host != null && _profile != null && a.ProfilePage.HasValue:

                    var page = a.ProfilePage.Value;
                    buttons.Add(new AdviceButton
                    {
                        Text = UIStrings.Get("Profil: " + page),
                        Command = new AsyncRelayCommand(() => RunAsync(() => _host.OpenProfilePage(this, page), recheck: true))
                    });

                    break;

                case AdviceAction.Reprocess when _host != null:

                    // nur anbieten, solange der Eintrag neu durchlaufen werden kann
                    if (_entry?.CanReprocess == true)
                    {
                        buttons.Add(new AdviceButton
                        {
                            Text = UIStrings.Get("Prüfung wiederholen"),
                            Command = new AsyncRelayCommand(() => RunAsync(_host.Reprocess, close: true))
                        });
                    }

                    break;

                case AdviceAction.Report:

                    var report = _entry?.ReportPath;
                    if (report != null)
                    {
                        buttons.Add(new AdviceButton
                        {
                            Text = UIStrings.Get("Lauf-Bericht öffnen"),
                            Command = new RelayCommand(() => AppData.OpenPath(report))
                        });
                    }

                    break;

                case AdviceAction.Help when a.HelpSlug != null:

                    var slug = a.HelpSlug;
                    buttons.Add(new AdviceButton
                    {
                        Text = UIStrings.Get("Online-Hilfe"),
                        Command = new RelayCommand(() => AppData.OpenUrl(OnlineHelp.ResolveChapterUrl(slug)))
                    });

                    break;
            }
        }

        // lange Gründe kürzen, damit die Karte nicht verrutscht
        var title = a.Reason.Length > 400 ? a.Reason[..400] + " …" : a.Reason;

        return new AdviceItem
        {
            Title = title,
            Explanation = UIStrings.Get("RejectionKind." + a.Kind),
            Buttons = buttons
        };
    }

    private bool CanOpenEditor()
    {
        if (_profile == null || _entry == null || string.IsNullOrWhiteSpace(_profile.SampleFolder))
            return false;

        // entweder die abgelegte Datei oder dieselbe Datei im Musterordner
        var movedTo = _entry.Entry.MovedTo;
        return (movedTo != null && File.Exists(movedTo))
               || File.Exists(Path.Combine(_profile.SampleFolder, SampleName(_entry)));
    }

    public static string SampleName(LogEntryViewModel e) => Path.GetFileName(e.Entry.MovedTo ?? e.FileName);

    /// <summary>
    /// Führt eine Schaltflächen-Aktion aus; solange sie läuft, werden weitere Aktionen ignoriert.
    /// </summary>
    private async Task RunAsync(Func<Task> action, bool recheck = false, bool close = false)
    {
        if (_busy)
            return;

        _busy = true;

        try
        {
            await action();

            if (close)
            {
                Close();
                return;
            }

            if (recheck)
                await RecheckAsync();
        }
        finally
        {
            _busy = false;
        }
    }

    private async void OnReprocessClick(object? sender, Avalonia.Interactivity.RoutedEventArgs e)
    {
        if (_host != null)
            await RunAsync(_host.Reprocess, close: true);
    }

    private async void OnSupportClick(object? sender, Avalonia.Interactivity.RoutedEventArgs e)
    {
        if (_host != null)
            await RunAsync(() => _host.PrepareSupport(this));
    }

    private void OnCloseClick(object? sender, Avalonia.Interactivity.RoutedEventArgs e)
    {
        Close();
    }
}
