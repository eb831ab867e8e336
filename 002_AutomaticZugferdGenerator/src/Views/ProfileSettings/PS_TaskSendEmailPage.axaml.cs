/*
 * Binds an email-send profile task to its editor controls. The constructor loads the recipient
 * type and CSV column numbers while a loading flag is set, then wires control events that write
 * straight back into the task. The fixed recipient is previewed at once by resolving placeholders.
 * CSV lookup settings are previewed through a 400 ms timer that restarts on each edit, so a burst
 * of typing triggers one lookup. Both previews need an example from StoragePreviewContext and are
 * cleared when none exists.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using Avalonia.Controls;
using Avalonia.Interactivity;
using Avalonia.Platform.Storage;
using Avalonia.Threading;
using AutomaticZugferdGenerator.Localization;
using AutomaticZugferdGenerator.Services;
using AutomaticZugferdGenerator.ViewModels;
using PrisaRel;

namespace AutomaticZugferdGenerator.Views.ProfileSettings;

/// <summary>
/// Configuration page for the email-send task: the recipient strategy (fixed
/// address or a lookup in an assigned CSV list), Cc/Bcc, subject and mail text.
/// </summary>
public partial class PS_TaskSendEmailPage : UserControl
{
    private readonly ProfileTask _task;
    /// <summary>
    /// Set while the constructor seeds the combo, so OnRecipientTypeChanged ignores the selection
    /// change this causes and does not write the task or run previews.
    /// </summary>
    private bool _loading;

    /// <summary>
    /// Builds a fresh view model and a new SendEmail task, so the page can be created without an
    /// existing profile.
    /// </summary>
    public PS_TaskSendEmailPage()
        : this(new ProfileSettingsViewModel(), new ProfileSettingsTaskViewModel(new ProfileTask
        {
            Type = TaskType.SendEmail
        }))
    {
    }

    /// <summary>
    /// Debounce timer: each CSV edit restarts the interval, and the preview runs only after 400 ms
    /// without further edits.
    /// </summary>
    private readonly Avalonia.Threading.DispatcherTimer _csvPreviewTimer = new()
    {
        Interval = TimeSpan.FromMilliseconds(400)
    };

    public PS_TaskSendEmailPage(ProfileSettingsViewModel vm, ProfileSettingsTaskViewModel row)
    {
        InitializeComponent();

        _task = row.Task;

        ActiveCheck.IsCheckedChanged += (_, _) =>
        {
            row.Task.Active = ActiveCheck.IsChecked == true;
            row.Refresh();
        };

        _loading = true;
        // Index 1 means Csv and any other index means Fixed, matching the mapping in
        // OnRecipientTypeChanged.
        RecipientTypeCombo.SelectedIndex = _task.RecipientType == RecipientType.Csv ? 1 : 0;
        // Stored columns below 1 are shown as 1; for example, a stored 0 appears as column 1. The
        // task keeps 0 until the user changes the value.
        CsvKeyColumnUpDown.Value = Math.Max(1, _task.RecipientCsvKeyColumn);
        CsvEmailColumnUpDown.Value = Math.Max(1, _task.RecipientCsvEmailColumn);
        _loading = false;
        ShowRecipientPanels();

        // These handlers are attached after seeding, so the initial values do not write back. A
        // cleared box (null value) leaves the task unchanged but still schedules a preview.
        CsvKeyColumnUpDown.ValueChanged += (_, e) =>
        {
            if (e.NewValue.HasValue)
                _task.RecipientCsvKeyColumn = (int)e.NewValue.Value;
            ScheduleCsvPreview();
        };
        CsvEmailColumnUpDown.ValueChanged += (_, e) =>
        {
            if (e.NewValue.HasValue)
                _task.RecipientCsvEmailColumn = (int)e.NewValue.Value;
            ScheduleCsvPreview();
        };
        CsvFallbackInvoiceCheck.IsCheckedChanged += (_, _) =>
        {
            _task.RecipientCsvFallbackToInvoice = CsvFallbackInvoiceCheck.IsChecked == true;
            ScheduleCsvPreview();
        };

        // Edits in these boxes only schedule a preview; they write nothing to _task here.
        foreach (var box in new[] { CsvFileBox, CsvKeyBox, CsvDelimiterBox, CsvFallbackBox })
        {
            box.TextChanged += (_, _) => ScheduleCsvPreview();
        }

        _csvPreviewTimer.Tick += (_, _) =>
        {
            // The timer is stopped first so the tick fires once rather than every 400 ms.
            _csvPreviewTimer.Stop();
            UpdateCsvPreview();
        };

        RecipientBox.TextChanged += (_, _) => UpdatePreview();
        // Both previews are recomputed each time the page is attached, not only when it is
        // constructed.
        AttachedToVisualTree += (_, _) =>
        {
            UpdatePreview();
            UpdateCsvPreview();
        };
        // Stops a pending tick from updating the page after it leaves the visual tree.
        DetachedFromVisualTree += (_, _) => _csvPreviewTimer.Stop();
    }

    /// <summary>
    /// Shows the panel matching the selected recipient strategy: the fixed
    /// address and its live preview, or the CSV lookup group.
    /// </summary>
    private void ShowRecipientPanels()
    {
        bool csv = _task.RecipientType == RecipientType.Csv;
        FixedRecipientPanel.IsVisible = !csv;
        CsvRecipientPanel.IsVisible = csv;
    }

    private void OnRecipientTypeChanged(object? sender, SelectionChangedEventArgs e)
    {
        // Also returns if the event arrives before the named combo is available.
        if (_loading || RecipientTypeCombo == null) return;
        _task.RecipientType = RecipientTypeCombo.SelectedIndex == 1
            ? RecipientType.Csv
            : RecipientType.Fixed;
        ShowRecipientPanels();
        UpdatePreview();
        UpdateCsvPreview();
    }

    private void UpdatePreview()
    {
        if (!StoragePreviewContext.HasExample)
        {
            RecipientPreviewBox.Text = string.Empty;
            return;
        }

        string value = Placeholders.Resolve(RecipientBox.Text, StoragePreviewContext.Context(), out List<string> unknown);

        // Unresolved placeholder names go on a second line; for example, an unknown "x" is shown
        // as «x» ?.
        RecipientPreviewBox.Text = unknown.Count > 0
            ? value + Environment.NewLine
              + string.Join(", ", unknown.Select(u => $"«{u}» ?"))
            : value;
    }

    private void ScheduleCsvPreview()
    {
        _csvPreviewTimer.Stop();
        _csvPreviewTimer.Start();
    }

    private void UpdateCsvPreview()
    {
        // In Fixed mode the CSV panel is hidden, so its text is left as it was.
        if (_task.RecipientType != RecipientType.Csv) return;

        if (!StoragePreviewContext.HasExample)
        {
            CsvPreviewBox.Text = string.Empty;
            return;
        }

        var resolution = RecipientCsv.Resolve(_task, StoragePreviewContext.Context());
        // An empty lookup key is shown as a dash so the arrow still has a left side.
        string keyText = resolution.Key.Length > 0 ? resolution.Key : "—";

        string preview;
        if (resolution.Failed)
        {
            preview = $"{keyText} → {UIStrings.Get("error")}  {resolution.Error}";
        }
        else
        {
            // The suffix tells the user whether the fallback text or the invoice's own key
            // supplied the addresses.
            string suffix = resolution.Origin switch
            {
                RecipientOrigin.Fallback => "  " + UIStrings.Get("fallbackUsed"),
                RecipientOrigin.Invoice => "  " + UIStrings.Get("fallbackKeyUsed"),
                _ => string.Empty
            };
            preview = $"{keyText} → {resolution.Addresses}{suffix}";
        }

        // The matched row is reported only when the addresses came from a CSV row and not from the
        // invoice.
        if (resolution.Origin != RecipientOrigin.Invoice && resolution.Row is { } row)
        {
            preview += Environment.NewLine + UIStrings.Format("matchedRow", row.Path, row.Key);
        }

        CsvPreviewBox.Text = preview;
    }

    private async void OnBrowseCsvClick(object? sender, RoutedEventArgs e)
    {
        var top = TopLevel.GetTopLevel(this);
        if (top == null) return;

        var files = await top.StorageProvider.OpenFilePickerAsync(new FilePickerOpenOptions
        {
            Title = UIStrings.Get("recipientCsvPicker"),
            AllowMultiple = false,
            FileTypeFilter =
            [
                new FilePickerFileType(UIStrings.Get("fileTypeCsv"))
                {
                    Patterns = ["*.csv", "*.txt"]
                },
                FilePickerFileTypes.All
            ]
        });

        // Only the first pick is used. Items without a local path leave the box unchanged; a new
        // path triggers a preview through TextChanged.
        string? path = files.FirstOrDefault()?.TryGetLocalPath();
        if (!string.IsNullOrEmpty(path))
            CsvFileBox.Text = path;
    }

    private void OnPlaceholderClick(object? sender, RoutedEventArgs e)
    {
        // The button's Tag names the target box, and any unrecognised tag falls back to
        // MessageBox.
        if (sender is not Button { Tag: string target }) return;

        var box = target switch
        {
            "RecipientBox" => RecipientBox,
            "CcBox" => CcBox,
            "BccBox" => BccBox,
            "SubjectBox" => SubjectBox,
            "CsvKeyBox" => CsvKeyBox,
            "CsvFallbackBox" => CsvFallbackBox,
            _ => MessageBox
        };
        PlaceholderMenu.ShowFor(sender as Control, box, new PlaceholderMenuOptions
        {
            IncludePathSeparator = false
        });
    }
}
