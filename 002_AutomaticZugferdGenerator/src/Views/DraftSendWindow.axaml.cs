/*
 * Shows a list of email drafts, one row each, and sends them one after another when the user
 * clicks send. Each row's status text, a progress bar and a summary line are updated as it goes.
 * Each send runs on a thread-pool task using a copy of the mail settings taken once before the
 * loop. Between awaits the loop resumes on the UI thread, so it can update controls directly.
 * Successful sends are written to the application log, and failures show their error on the row. A
 * shared cancellation source and an in-progress flag link the send loop to the close button and to
 * window closing: while sending, closing only requests cancellation, which takes effect before the
 * next row or during a pause.
 */
using System;
using System.Collections.Generic;
using System.Threading;
using System.Threading.Tasks;
using Avalonia.Controls;
using Avalonia.Controls.Primitives;
using Avalonia.Interactivity;
using AutomaticZugferdGenerator.Localization;
using AutomaticZugferdGenerator.Services;
using PrisaRel;

namespace AutomaticZugferdGenerator.Views;

/// <summary>
/// Modal that sends a list of email drafts on demand, with per-row status and a progress bar.
/// </summary>
public partial class DraftSendWindow : Window
{
    /// <summary>
    /// Has two roles: the draft count above which the pause checkbox starts checked, and the
    /// fallback pause length in seconds when the numeric box is empty.
    /// </summary>
    public const int PauseDefaultAbove = 10;

    /// <summary>
    /// Pairs a draft with the status TextBlock of its list row, so the send loop can update that
    /// row by index without searching the list.
    /// </summary>
    private sealed class SendRow
    {
        public required EmailDraftInfo Info { get; init; }
        public required TextBlock Status { get; init; }
    }

    private readonly List<SendRow> _rows = new();
    /// <summary>
    /// True from the start of the send loop until it finishes; it blocks a second loop and makes
    /// closing cancel instead of close.
    /// </summary>
    private bool _isSending;
    private CancellationTokenSource? _cts;

    public DraftSendWindow() : this(new List<EmailDraftInfo>())
    {
    }

    public DraftSendWindow(List<EmailDraftInfo> drafts)
    {
        InitializeComponent();

        foreach (var d in drafts)
        {
            var row = new SendRow
            {
                Info = d,
                Status = new TextBlock
                {
                    Opacity = 0.8,
                    TextTrimming = Avalonia.Media.TextTrimming.CharacterEllipsis,
                    MaxWidth = 260,
                    Margin = new Avalonia.Thickness(12, 0, 0, 0),
                },
            };

            var grid = new Grid { ColumnDefinitions = new ColumnDefinitions("*,Auto") };
            var labelText = new TextBlock
            {
                Text = DraftsWindow.SendRowLabel(d),
                TextTrimming = Avalonia.Media.TextTrimming.CharacterEllipsis,
            };
            ToolTip.SetTip(labelText, labelText.Text);
            Grid.SetColumn(row.Status, 1);
            grid.Children.Add(labelText);
            grid.Children.Add(row.Status);
            MessagesList.Items.Add(new ListBoxItem { Content = grid, Focusable = false });
            _rows.Add(row);
        }

        // Math.Max keeps the maximum at least 1, so an empty list, as from the parameterless
        // constructor, doesn't give a zero-range progress bar.
        SendProgress.Maximum = Math.Max(1, _rows.Count);
        IntroText.Text = UIStrings.Format("draftsend.intro", _rows.Count);

        // More than PauseDefaultAbove drafts -> the pause between sends is
        // enabled by default.
        PauseCheck.IsChecked = _rows.Count > PauseDefaultAbove;
    }

    // ------------------------------------------------------------------ Send now

    private async void OnSendNowClick(object? sender, RoutedEventArgs e)
    {
        if (_isSending || _rows.Count == 0) return;
        _isSending = true;
        _cts = new CancellationTokenSource();
        SendNowButton.IsEnabled = false;
        PauseCheck.IsEnabled = PauseSecondsUpDown.IsEnabled = false;

        // Snapshot mail settings on the UI thread before sending on a pool thread.
        var settings = AppData.Options.Mail.Clone();

        int ok = 0, failed = 0;
        for (int i = 0; i < _rows.Count; i++)
        {
            // Cancellation is checked only here and during the pause; a send already running in
            // Task.Run is not interrupted.
            if (_cts.IsCancellationRequested) break;
            var row = _rows[i];
            row.Status.Text = UIStrings.Get("status.sending");
            StatusText.Text = UIStrings.Format("draftsend.sending", row.Info.To);

            // Initialized because the lambda's out argument is captured; on failure it holds the
            // text shown on the row and in its tooltip.
            string error = string.Empty;
            // Times this single send for the log record's DurationMs.
            var sw = System.Diagnostics.Stopwatch.StartNew();
            bool sentOk = await Task.Run(() =>
                EmailDrafts.Send(AppData.Root, row.Info, settings, out error));

            if (sentOk)
            {
                row.Status.Text = UIStrings.Get("draftsend.sent");
                row.Status.Classes.Set("ok", true);
                // Counts the success; the log record below stores an empty output or original path
                // as null rather than as an empty string.
                ok++;
                // Per-send receipt as its own log record.
                AppData.Log.Add(new LogEntry
                {
                    Profile = row.Info.ProfileName,
                    File = row.Info.FileName,
                    Outcome = FileOutcome.Sent,
                    InvoiceNo = row.Info.InvoiceNo,
                    Gross = row.Info.Gross,
                    OutputPath = row.Info.OutputPath.Length > 0 ? row.Info.OutputPath : null,
                    MovedTo = row.Info.OriginalPath.Length > 0 ? row.Info.OriginalPath : null,
                    DurationMs = sw.ElapsedMilliseconds,
                    Tasks = { TaskResult.DraftSentLine(row.Info.To) },
                });
            }
            else
            {
                row.Status.Text = $"{UIStrings.Get("draftsend.error")} — {error}";
                row.Status.Classes.Set("err", true);
                ToolTip.SetTip(row.Status, error);
                failed++;
            }
            // Progress counts processed rows, failed or not; after the third of five rows it reads
            // 3 of 5.
            SendProgress.Value = i + 1;

            // Optional pause between consecutive sends, skipped after the last
            // item. Canceling during the pause ends the loop.
            if (PauseCheck.IsChecked == true && i < _rows.Count - 1)
            {
                try
                {
                    // Seconds from the numeric box are truncated to int and multiplied by 1000, so
                    // 5 gives a 5000 ms wait and an empty box gives 10000 ms. The token lets Close
                    // or window closing cut the wait short.
                    await Task.Delay(
                        (int)(PauseSecondsUpDown.Value ?? PauseDefaultAbove) * 1000,
                        _cts.Token);
                }
                catch (OperationCanceledException) { break; }
            }
        }

        StatusText.Text = UIStrings.Format("draftsend.done", ok, failed);
        // Clearing the flag lets Close and window closing proceed normally again; the send and
        // pause controls are not re-enabled here.
        _isSending = false;
    }

    // ------------------------------------------------------------------ Close

    private void OnCloseClick(object? sender, RoutedEventArgs e)
    {
        if (_isSending)
        {
            // While sending, this button acts as cancel and leaves the window open; a click after
            // the loop ends closes it.
            _cts?.Cancel();
            return;
        }
        Close();
    }

    protected override void OnClosing(WindowClosingEventArgs e)
    {
        // Can't close while sending — cancel first; the loop stops before the
        // next row.
        if (_isSending)
        {
            _cts?.Cancel();
            // Vetoes the close so the awaited send loop keeps updating a live window; the user can
            // close it once the summary appears.
            e.Cancel = true;
            return;
        }
        base.OnClosing(e);
    }
}
