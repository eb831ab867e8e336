/*
 * Lists the saved e-mail drafts with one checkbox each, shows the selected draft's recipients,
 * subject, text and attachments in an editable preview, and writes edits back into the loaded MIME
 * message. LoadDrafts rebuilds the list and carries the checks and the selection over. Choosing a
 * row first saves the previously shown draft and then loads the new message. The fields _current,
 * _message and _dirty are shared by every handler: edits set _dirty, and SaveCurrentDraft writes
 * only when a draft is loaded and _dirty is set. Checked drafts can be deleted or passed to
 * DraftSendWindow, after which the list is reloaded.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Threading.Tasks;
using Avalonia;
using Avalonia.Controls;
using Avalonia.Interactivity;
using Avalonia.Layout;
using Avalonia.Media;
using AutomaticZugferdGenerator.Localization;
using AutomaticZugferdGenerator.Services;
using PrisaRel;
using Avalonia.Platform.Storage;
using Avalonia.VisualTree;
using InvoiceCore;
using MimeKit;

namespace AutomaticZugferdGenerator.Views;

public partial class DraftsWindow : Window
{
    /// <summary>
    /// Kept in the same order as DraftsList.Items, so a list index is also a _rows index;
    /// LoadDrafts relies on this when it turns FindIndex into SelectedIndex.
    /// </summary>
    private readonly List<Row> _rows = [];
    /// <summary>
    /// Set and cleared together with _message; both are null whenever the preview is empty.
    /// </summary>
    private EmailDraftInfo _current;
    private MimeMessage _message;
    /// <summary>
    /// True while header or body edits exist that SaveCurrentDraft has not yet written.
    /// </summary>
    private bool _dirty;

    public DraftsWindow()
    {
        InitializeComponent();
        WindowSizeHelper.Restore(this);
        KeyDown += (_, e) =>
        {
            if (e.Key == Avalonia.Input.Key.F1)
            {
                OnlineHelp.OpenForPageTypeName(nameof(DraftsWindow));
                e.Handled = true;
            }
        };

        // On this first call _rows is still empty, so every draft starts out checked.
        LoadDrafts();
    }

    /// <summary>Ordner für vorübergehend aus den Rohentwürfen geholte Dateien.</summary>
    private static string TempFolder => ViewTemp.Folder(nameof(DraftsWindow));

    /// <summary>Lädt die Entwurfsliste neu; Auswahl und Haken werden über das Neuladen hinweg getragen.</summary>
    private void LoadDrafts()
    {
        // The checked ids must be collected before _rows.Clear, because clearing discards the
        // checkboxes that hold this state.
        var checkedIds = new HashSet<string>(
            _rows.Where(r => r.Check.IsChecked == true).Select(r => r.Info.Id));
        // Any reload that starts with an empty list counts as a first load, so if the list was
        // empty before, all drafts found now come up checked.
        bool firstLoad = _rows.Count == 0;
        // The delete and send handlers null _current before reloading, so there selection falls
        // back to the first draft.
        var selectedId = _current?.Id;

        _rows.Clear();
        DraftsList.Items.Clear();

        foreach (var draft in EmailDrafts.List(AppData.Root))
        {
            var row = new Row
            {
                Info = draft,
                Check = new CheckBox
                {
                    IsChecked = firstLoad || checkedIds.Contains(draft.Id),
                    Margin = new Thickness(0, 0, 4, 0)
                }
            };
            // Each checkbox change refreshes the counts shown on the send and delete buttons.
            row.Check.IsCheckedChanged += (_, _) => UpdateButtonTexts();

            var item = new StackPanel { Orientation = Orientation.Horizontal };
            item.Children.Add(row.Check);
            item.Children.Add(new TextBlock
            {
                Text = RowLabel(draft),
                VerticalAlignment = VerticalAlignment.Center,
                TextTrimming = TextTrimming.CharacterEllipsis
            });

            // The Row is stored in Tag so the selection handler can get the draft info back from
            // the ListBoxItem.
            DraftsList.Items.Add(new ListBoxItem { Content = item, Tag = row });
            _rows.Add(row);
        }

        EmptyText.IsVisible = _rows.Count == 0;
        UpdateButtonTexts();

        if (_rows.Count > 0)
        {
            // Die bisherige Auswahl bleibt erhalten, sonst wird der erste Entwurf gewählt
            var index = selectedId is null ? 0 : _rows.FindIndex(r => r.Info.Id == selectedId);
            DraftsList.SelectedIndex = index >= 0 ? index : 0;
        }
        else
        {
            ClearPreview();
        }
    }

    private void OnDraftSelectionChanged(object sender, SelectionChangedEventArgs e)
    {
        // Pending edits of the draft still shown are written first; after _current and _message
        // are replaced they would be lost.
        SaveCurrentDraft();

        if (DraftsList.SelectedItem is not ListBoxItem { Tag: Row row })
        {
            ClearPreview();
            return;
        }

        try
        {
            _current = row.Info;
            _message = EmailDrafts.LoadMessage(AppData.Root, row.Info);

            ToBox.Text = _message.To.ToString();
            CcBox.Text = _message.Cc.ToString();
            BccBox.Text = _message.Bcc.ToString();
            SubjectBox.Text = _message.Subject ?? string.Empty;
            // A draft without a plain-text part shows its HTML source here; once the body is
            // edited, RebuildBody stores it as plain text only.
            BodyBox.Text = _message.TextBody ?? _message.HtmlBody ?? string.Empty;

            InfoText.Text = UIStrings.Format("DraftsWindowInfo",
                row.Info.ProfileName,
                row.Info.CreatedAt.ToString("g", CultureInfo.CurrentCulture),
                row.Info.InvoiceNo.Length > 0 ? row.Info.InvoiceNo : "-");
            FillAttachments();

            PreviewPanel.IsEnabled = true;
            // Filling the boxes above is not an edit, so the loaded draft starts out clean.
            _dirty = false;
        }
        catch (Exception ex)
        {
            ClearPreview();
            // The dialog is not awaited; the inner exception's message is shown when there is one.
            _ = MessageDialog.ShowInfoAsync(this, UIStrings.Get("DraftsWindowTitle"),
                (ex.InnerException ?? ex).Message);
        }
    }

    /// <summary>Leert die Vorschau und sperrt sie, bis ein neuer Entwurf gewählt ist.</summary>
    private void ClearPreview()
    {
        _current = null;
        _message = null;
        _dirty = false;

        ToBox.Text = CcBox.Text = BccBox.Text = SubjectBox.Text = BodyBox.Text = InfoText.Text = string.Empty;
        AttachmentsList.Items.Clear();
        // The tab header is reset to a count of zero attachments.
        AttachmentsTab.Header = UIStrings.Format("DraftsWindowAttachments", 0);
        PreviewPanel.IsEnabled = false;
    }

    private void FillAttachments()
    {
        AttachmentsList.Items.Clear();
        if (_message is null)
            return;

        var attachments = EmailDrafts.Attachments(_message);
        foreach (var (name, size) in attachments)
            AttachmentsList.Items.Add($"{name}  ({size / 1024.0:0.#} KB)");

        AttachmentsTab.Header = UIStrings.Format("DraftsWindowAttachments", attachments.Count);
        // Preselecting the first attachment gives the open and remove buttons a target.
        if (attachments.Count > 0)
            AttachmentsList.SelectedIndex = 0;
    }

    private void OnHeaderFieldLostFocus(object sender, RoutedEventArgs e)
    {
        // Leaving any header field marks the draft dirty even when nothing changed, so every focus
        // loss triggers a save.
        _dirty = true;
        SaveCurrentDraft();
    }

    /// <summary>Der Text im Nachrichtenfeld wird beim Verlassen des Feldes in die MIME-Nachricht übernommen.</summary>
    private void OnBodyLostFocus(object sender, RoutedEventArgs e)
    {
        // The same text/HTML fallback as in the display is used, so leaving the body unchanged
        // does not rebuild the MIME body.
        if (_message is null || (_message.TextBody ?? _message.HtmlBody ?? string.Empty) == (BodyBox.Text ?? string.Empty))
            return;

        RebuildBody();
        _dirty = true;
        SaveCurrentDraft();
    }

    /// <summary>Schreibt den bearbeiteten Kopf und Text in den Entwurf zurück.</summary>
    private void SaveCurrentDraft()
    {
        if (_current is null || _message is null || !_dirty)
            return;

        try
        {
            // All three fields are parsed before anything is cleared; a malformed address throws
            // here, leaves the message untouched and keeps _dirty set, so the next save tries
            // again.
            var to = Parse(ToBox.Text);
            var cc = Parse(CcBox.Text);
            var bcc = Parse(BccBox.Text);

            _message.To.Clear();
            _message.To.AddRange(to);
            _message.Cc.Clear();
            _message.Cc.AddRange(cc);
            _message.Bcc.Clear();
            _message.Bcc.AddRange(bcc);
            _message.Subject = SubjectBox.Text ?? string.Empty;

            EmailDrafts.SaveMessage(AppData.Root, _current, _message);
            _dirty = false;

            // Die Liste zeigt den neuen Empfänger sofort an
            if (DraftsList.SelectedItem is ListBoxItem { Content: StackPanel panel }
                && panel.Children.Count > 1
                && panel.Children[1] is TextBlock label)
            {
                // Child 1 is the label TextBlock placed after the checkbox in LoadDrafts.
                label.Text = RowLabel(_current);
            }
        }
        catch (Exception ex)
        {
            _ = MessageDialog.ShowInfoAsync(this, UIStrings.Get("DraftsWindowTitle"),
                (ex.InnerException ?? ex).Message);
        }
    }

    private static List<MailboxAddress> Parse(string text)
    {
        // MailboxAddress.Parse throws on a malformed address, which aborts the whole save in
        // SaveCurrentDraft.
        return MailSender.SplitAddresses(text).Select(MailboxAddress.Parse).ToList();
    }

    /// <summary>
    /// Baut den Mail-Rumpf aus dem Text im Nachrichtenfeld, dem vorhandenen Anhang
    /// und optional neuen oder entfernten Anhängen neu auf.
    /// </summary>
    private void RebuildBody(IEnumerable<string> addFiles = null, int removeIndex = -1)
    {
        if (_message is null)
            return;

        // The new body carries only a text part, so any HTML part of the draft is dropped.
        var body = new BodyBuilder { TextBody = BodyBox.Text ?? string.Empty };
        int index = 0;
        foreach (var attachment in _message.Attachments)
        {
            // Every existing attachment advances the index, and only the one at removeIndex is
            // skipped; the default -1 never matches. With three attachments and removeIndex 1,
            // attachments 0 and 2 are kept.
            if (index++ == removeIndex)
                continue;
            body.Attachments.Add(attachment);
        }

        if (addFiles is not null)
        {
            foreach (var file in addFiles)
                body.Attachments.Add(file);
        }

        // Replaces the whole body; the caller still has to mark the draft dirty and save it.
        _message.Body = body.ToMessageBody();
    }

    /// <summary>Zeigt an den Knöpfen unten, wie viele Entwürfe gehakt sind.</summary>
    private void UpdateButtonTexts()
    {
        int count = _rows.Count(r => r.Check.IsChecked == true);
        SendButton.Content = UIStrings.Format("DraftsWindowSend", count);
        DeleteButton.Content = UIStrings.Format("DraftsWindowDelete", count);
    }

    private void OnAttachmentDoubleTapped(object sender, Avalonia.Input.TappedEventArgs e)
    {
        // Nur ein Doppelklick auf einen Eintrag öffnet den Anhang, nicht einer auf die leere Liste
        if (e.Source is not Visual { } visual || visual.FindAncestorOfType<ListBoxItem>(true) is null)
            return;

        OpenAttachment(AttachmentsList.SelectedIndex);
    }

    /// <summary>
    /// The attachment at index 0 is opened as the invoice.
    /// </summary>
    private void OnOpenInvoiceClick(object sender, RoutedEventArgs e) => OpenAttachment(0);
    private void OnOpenAttachmentClick(object sender, RoutedEventArgs e) => OpenAttachment(AttachmentsList.SelectedIndex);

    private void OpenAttachment(int index)
    {
        // An index of -1, which means no attachment is selected, is ignored.
        if (_message is null || _current is null || index < 0)
            return;

        try
        {
            // Each draft extracts into its own subfolder of the temporary folder, which is cleaned
            // when the window closes.
            var folder = Path.Combine(TempFolder, _current.Id);
            var path = EmailDrafts.ExtractAttachment(_message, index, folder);
            if (path is not null)
                AppData.OpenPath(path);
        }
        catch (Exception ex)
        {
            _ = MessageDialog.ShowInfoAsync(this, UIStrings.Get("DraftsWindowTitle"),
                (ex.InnerException ?? ex).Message);
        }
    }

    /// <summary>
    /// Erzeugt aus der Rechnungs-XML des Entwurfs ein Rechnungsbild als PDF
    /// im temporären Ordner und öffnet es.
    /// </summary>
    private async void OnShowReceiptClick(object sender, RoutedEventArgs e)
    {
        if (_current is null)
            return;

        // A draft without stored invoice XML cannot be rendered and only gets an explanatory
        // message.
        byte[] xml = EmailDrafts.LoadXml(AppData.Root, _current);
        if (xml is null)
        {
            await MessageDialog.ShowInfoAsync(this, UIStrings.Get("DraftsWindowTitle"),
                UIStrings.Get("DraftsWindowForwardOnly"));
            return;
        }

        string path = Path.Combine(TempFolder, _current.Id, "Invoice.pdf");
        // The profile name is copied before the await, so the background work does not read
        // _current, which can change while it runs.
        string left = _current.ProfileName;
        Directory.CreateDirectory(Path.GetDirectoryName(path)!);
        // The local must be assigned before use, because the out assignment happens inside the
        // lambda.
        string error = string.Empty;
        // The PDF is built on a worker thread, so the window stays responsive.
        if (await Task.Run(() => VisualReceipt.TryCreate(xml, path, left, out error)))
            AppData.OpenPath(path);
        else
            await MessageDialog.ShowInfoAsync(this, UIStrings.Get("DraftsWindowTitle"), error);
    }

    private async void OnAddAttachmentClick(object sender, RoutedEventArgs e)
    {
        if (_message is null || _current is null)
            return;

        var files = await StorageProvider.OpenFilePickerAsync(new FilePickerOpenOptions
        {
            Title = UIStrings.Get("DraftsWindowAdd").TrimEnd('…'),
            AllowMultiple = true
        });
        // Files without a local path are dropped; a cancelled picker also leaves an empty list.
        var paths = files.Select(f => f.TryGetLocalPath()).Where(p => !string.IsNullOrEmpty(p)).Cast<string>().ToList();
        if (paths.Count == 0)
            return;

        // The body is rebuilt, marked dirty and saved before FillAttachments lists the attachments
        // again.
        RebuildBody(paths);
        _dirty = true;
        SaveCurrentDraft();
        FillAttachments();
    }

    private void OnRemoveAttachmentClick(object sender, RoutedEventArgs e)
    {
        if (_message is null || _current is null || AttachmentsList.SelectedIndex < 0)
            return;

        // The selected list index is used as the attachment's position in the message.
        RebuildBody(removeIndex: AttachmentsList.SelectedIndex);
        _dirty = true;
        SaveCurrentDraft();
        FillAttachments();
    }

    private void OnCheckAllClick(object sender, RoutedEventArgs e)
    {
        // Each change fires the checkbox's event, which updates the button counts.
        foreach (var row in _rows)
            row.Check.IsChecked = true;
    }

    private void OnUncheckAllClick(object sender, RoutedEventArgs e)
    {
        foreach (var row in _rows)
            row.Check.IsChecked = false;
    }

    private List<Row> CheckedRows() => _rows.Where(r => r.Check.IsChecked == true).ToList();

    private async void OnDeleteCheckedClick(object sender, RoutedEventArgs e)
    {
        var rows = CheckedRows();
        if (rows.Count == 0)
        {
            await MessageDialog.ShowInfoAsync(this, UIStrings.Get("DraftsWindowTitle"),
                UIStrings.Get("DraftsWindowNoCheck"));
            return;
        }

        if (!await MessageDialog.ShowYesNoAsync(this, UIStrings.Get("DraftsWindowTitle"),
            UIStrings.Format("DraftsWindowDeleteConfirm", rows.Count)))
            return;

        // Cleared so that no later SaveCurrentDraft writes a draft back after it has been deleted.
        _dirty = false;
        foreach (var row in rows)
            EmailDrafts.Delete(AppData.Root, row.Info);

        // With _current null, LoadDrafts selects the first remaining draft.
        _current = null;
        _message = null;
        LoadDrafts();
    }

    private async void OnSendClick(object sender, RoutedEventArgs e)
    {
        var rows = CheckedRows();
        if (rows.Count == 0)
        {
            await MessageDialog.ShowInfoAsync(this, UIStrings.Get("DraftsWindowTitle"),
                UIStrings.Get("DraftsWindowNoCheck"));
            return;
        }

        if (!AppData.Options.Mail.IsConfigured)
        {
            await MessageDialog.ShowInfoAsync(this, UIStrings.Get("DraftsWindowTitle"),
                UIStrings.Get("DraftsWindowNoSender"));
            return;
        }

        // The shown draft's edits are written before the checked drafts go to the send window.
        SaveCurrentDraft();
        await new DraftSendWindow(rows.Select(r => r.Info).ToList()).ShowDialog(this);

        // The state is reset and the list reloaded, since the send window may have changed which
        // drafts exist.
        _current = null;
        _message = null;
        _dirty = false;
        LoadDrafts();
    }

    private void OnCloseClick(object sender, RoutedEventArgs e) => Close();

    /// <summary>Anzeige eines Eintrags; der Betreff folgt, wenn er gesetzt ist.</summary>
    internal static string RowLabel(EmailDraftInfo draft)
    {
        // A blank or whitespace-only recipient shows a placeholder; otherwise the text is shown
        // untrimmed.
        var to = draft.To.Trim().Length > 0 ? draft.To : UIStrings.Get("DraftsWindowNoRecipient");
        return draft.Subject.Length > 0 ? $"{to} · {draft.Subject}" : to;
    }

    /// <summary>Anzeige eines Versand-Kandidaten: Empfänger und Käufer.</summary>
    internal static string SendRowLabel(EmailDraftInfo draft)
    {
        var to = draft.To.Trim().Length > 0 ? draft.To : UIStrings.Get("DraftsWindowNoRecipient");
        // The buyer name is added only when it has non-blank text, trimmed and with a wider
        // separator.
        if (draft.BuyerName.Trim().Length > 0)
            to += "  ·  " + draft.BuyerName.Trim();
        return draft.Subject.Length > 0 ? $"{to} · {draft.Subject}" : to;
    }

    protected override void OnClosing(WindowClosingEventArgs e)
    {
        // Unsaved edits are written before the window size is stored and the temporary files are
        // removed.
        SaveCurrentDraft();
        WindowSizeHelper.Save(this);
        ViewTemp.CleanFolder(TempFolder);
        base.OnClosing(e);
    }

    /// <summary>
    /// Pairs a draft's info with the checkbox shown for it in the list.
    /// </summary>
    private sealed class Row
    {
        public required EmailDraftInfo Info { get; init; }
        public required CheckBox Check { get; init; }
    }
}
