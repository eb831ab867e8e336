/*
 * Lists every pending training review across all stored processing profiles in a grid and lets the
 * user confirm or reject the selected one, or open its original PDF, generated output or report.
 * Load rebuilds the grid from the profile store and then syncs the action buttons through
 * OnSelectionChanged. Confirming passes the review to TrainingReview.Confirm, writes a Delivered
 * log entry and shows the resulting notes and tasks. Rejecting asks for a reason first. Both
 * actions reload the list afterwards, whether they succeeded or failed.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using Avalonia.Controls;
using Avalonia.Interactivity;
using PrisaRel;
using AutomaticZugferdGenerator.Localization;
using AutomaticZugferdGenerator.Services;
using s2industries.ZUGFeRD;

namespace AutomaticZugferdGenerator.Views;

public partial class ReviewWindow : Window
{
    public ReviewWindow()
    {
        InitializeComponent();
        // Restores the saved window size before the grid is filled; OnClosing saves it again.
        WindowSizeHelper.Restore(this);
        Load();
    }

    /// <summary>
    /// One grid row, pairing a pending review with the profile it belongs to, because confirming
    /// and rejecting need both.
    /// </summary>
    public sealed class Item
    {
        public required ProcessingProfile Profile { get; init; }
        public required TrainingReview.ReviewItem Review { get; init; }

        public string ProfileName => Profile.Name;
        public string FileName => Path.GetFileName(Review.OriginalPdf);

        /// <summary>
        /// Takes the text from index 24 onward of the first line in the fields file that starts
        /// with the prefix. It is empty when the path is null, the file is missing, or no line
        /// matches.
        /// </summary>
        public string InvoiceNo => Review.Fields != null && File.Exists(Review.Fields)
            ? File.ReadLines(Review.Fields).FirstOrDefault(l => l.StartsWith("BT-1| "))?[24..] ?? string.Empty
            : string.Empty;

        public string TimeText => Review.Time.ToString("g", CultureInfo.CurrentCulture);
    }

    private Item? Selected => Grid.SelectedItem as Item;

    private void Load()
    {
        var items = new List<Item>();
        foreach (var profile in AppData.Store.Load())
            foreach (var review in TrainingReview.Pending(profile))
                items.Add(new Item { Profile = profile, Review = review });

        Grid.ItemsSource = items;
        EmptyText.IsVisible = items.Count == 0;
        if (items.Count > 0)
            Grid.SelectedIndex = 0;
        // Called directly because an empty list sets no selection, so the buttons must still be
        // disabled here.
        OnSelectionChanged(null, null);
    }

    private void OnSelectionChanged(object? sender, SelectionChangedEventArgs? e)
    {
        var item = Selected;
        ConfirmButton.IsEnabled = item != null;
        RejectButton.IsEnabled = item != null;
        OpenOutputButton.IsEnabled = item != null;
        OpenOriginalButton.IsEnabled = item != null;
        // The report link is optional per review, so this button depends on it rather than on
        // selection alone.
        OpenReportButton.IsEnabled = item?.Review.Report != null;
    }

    private async void OnConfirm(object? sender, RoutedEventArgs e)
    {
        var item = Selected;
        if (item == null) return;
        try
        {
            string invoiceNo = item.InvoiceNo;
            decimal? gross = null;
            // The invoice number from the XML takes precedence over the text-file value. Any
            // failure while reading it leaves the text value in place and the gross amount null.
            try
            {
                var invoice = item.Review.Xml != null && File.Exists(item.Review.Xml)
                    ? PlaceholderContext.LoadInvoice(File.ReadAllBytes(item.Review.Xml)) : null;
                if (invoice != null)
                {
                    if (!string.IsNullOrEmpty(invoice.InvoiceNo)) invoiceNo = invoice.InvoiceNo;
                    gross = invoice.GrandTotalAmount;
                }
            }
            catch { /* keep the text values */ }

            var result = TrainingReview.Confirm(item.Profile, item.Review, AppData.Store, TaskEnvironment.Load(AppData.Root));
            AppData.Log.Add(new LogEntry
            {
                Profile = item.ProfileName, File = item.FileName, Outcome = FileOutcome.Delivered,
                InvoiceNo = invoiceNo, Gross = gross, Reasons = result.Notes,
                OutputPath = result.OutputPath, MovedTo = result.ProcessedPath,
                Tasks = result.Tasks.Select(t => t.ToString()).ToList()
            });

            string path = result.OutputPath;
            // When there are no notes and no tasks, nothing is appended. Otherwise the notes come
            // first, then the tasks, one per line after a blank line.
            string tasks = result.Tasks.Count + result.Notes.Count == 0 ? string.Empty
                : "\n\n" + string.Join("\n", result.Notes.Concat(result.Tasks.Select(t => t.ToString())));
            await MessageDialog.ShowInfoAsync(this, UIStrings.Get("dlg.Review"), UIStrings.Format("dlg.Confirmed", path) + tasks);
        }
        catch (Exception ex)
        {
            await MessageDialog.ShowInfoAsync(this, UIStrings.Get("dlg.Review"), ex.Message);
        }

        // Reloads even after an error, so the grid reflects whatever state TrainingReview left
        // behind.
        Load();
    }

    private async void OnReject(object? sender, RoutedEventArgs e)
    {
        var item = Selected;
        if (item == null) return;
        string? reason = await MessageDialog.ShowInputAsync(
            this, UIStrings.Get("review.Reject").TrimEnd('…'), UIStrings.Get("review.RejectReasonPrompt"), string.Empty);
        // Null means the dialog was cancelled. An empty string still counts as a reason and
        // rejects the review.
        if (reason == null) return;
        try
        {
            TrainingReview.Reject(item.Profile, item.Review, reason);
        }
        catch (Exception ex)
        {
            await MessageDialog.ShowInfoAsync(this, UIStrings.Get("dlg.Review"), ex.Message);
        }

        Load();
    }

    private void OnOpenOutput(object? sender, RoutedEventArgs e)
    {
        if (Selected != null) AppData.OpenPath(Selected.Review.OutputFile);
    }

    private void OnOpenOriginal(object? sender, RoutedEventArgs e)
    {
        if (Selected != null) AppData.OpenPath(Selected.Review.OriginalPdf);
    }

    private void OnOpenReport(object? sender, RoutedEventArgs e)
    {
        if (Selected?.Review.Report != null) AppData.OpenPath(Selected.Review.Report);
    }

    private void OnCloseClick(object? sender, RoutedEventArgs e) => Close();

    protected override void OnClosing(WindowClosingEventArgs e)
    {
        WindowSizeHelper.Save(this);
        base.OnClosing(e);
    }
}
