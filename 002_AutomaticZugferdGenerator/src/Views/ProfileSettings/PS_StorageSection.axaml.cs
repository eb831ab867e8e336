/*
 * Edits the storage settings of the ProfileTask held in the DataContext: the destination folder,
 * the filename pattern and what to do when the target file already exists. A change of context or
 * of the folder or filename text refreshes a preview path, which TaskRunner.TargetPath builds from
 * an example file. The exists-option combo maps to the enum through its item tags. It is read from
 * the model when the context changes and written back when the selection changes.
 */
using System;
using Avalonia;
using Avalonia.Controls;
using Avalonia.Interactivity;
using Avalonia.Platform.Storage;
using PrisaRel;
using AutomaticZugferdGenerator.Localization;
using AutomaticZugferdGenerator.Services;

namespace AutomaticZugferdGenerator.Views.ProfileSettings;

public partial class PS_StorageSection : UserControl {
    public PS_StorageSection() {
        InitializeComponent();
        // The combo is synced before the preview so that a new context shows its own exists
        // option.
        DataContextChanged += (_, _) => { SyncFromModel(); UpdatePreview(); };
        AttachedToVisualTree += (_, _) => UpdatePreview();
        FolderBox.TextChanged += (_, _) => UpdatePreview();
        FilenameBox.TextChanged += (_, _) => UpdatePreview();
    }

    private ProfileTask? Model => DataContext as ProfileTask;

    /// <summary>Shows or hides the destination-folder row.</summary>
    public bool ShowFolder {
        get => FolderPanel.IsVisible;
        set => FolderPanel.IsVisible = value;
    }

    public void UpdatePreview() {
        try {
            if (Model is null || !StoragePreviewContext.HasExample) { PreviewBox.Text = string.Empty; return; }
            // The preview uses a temporary task built from the current box text, so unsaved typing
            // shows at once. The folder counts only while its row is visible.
            var shown = new ProfileTask {
                Type = Model.Type,
                FixedPath = ShowFolder ? FolderBox.Text ?? string.Empty : string.Empty,
                Filename = FilenameBox.Text ?? string.Empty
            };
            PreviewBox.Text = TaskRunner.TargetPath(shown, StoragePreviewContext.ExampleFile, StoragePreviewContext.Context());
        } catch (Exception ex) {
            // A failed path build shows its error message here, preferring the inner exception.
            PreviewBox.Text = (ex.InnerException ?? ex).Message;
        }
    }

    private void OnFolderPlaceholderClick(object? sender, RoutedEventArgs e) {
        if (sender is Control c) PlaceholderMenu.ShowFor(c, FolderBox, null);
    }

    private void OnNamePlaceholderClick(object? sender, RoutedEventArgs e) {
        // The folder menu gets the default options. The filename menu leaves out the path
        // separator.
        if (sender is Control c) PlaceholderMenu.ShowFor(c, FilenameBox, new PlaceholderMenuOptions { IncludePathSeparator = false });
    }

    private async void OnBrowseFolder(object? sender, RoutedEventArgs e) {
        var top = TopLevel.GetTopLevel(this);
        if (top is null) return;
        var result = await top.StorageProvider.OpenFolderPickerAsync(new Avalonia.Platform.Storage.FolderPickerOpenOptions {
            Title = UIStrings.Get("storage.pickFolder"), AllowMultiple = false
        });
        var path = result.Count > 0 ? result[0].TryGetLocalPath() : null;
        if (string.IsNullOrEmpty(path)) return;
        // Setting FolderBox.Text also raises TextChanged, which refreshes the preview.
        if (Model is not null) Model.FixedPath = path;
        FolderBox.Text = path;
    }

    private void SyncFromModel() {
        if (Model is null) return;
        var value = "Option" + ((int)Model.ExistsOption + 1); // the items are tagged Option1..5 in the enum's order
        foreach (var item in ExistsCombo.Items) {
            if (item is ComboBoxItem ci && ci.Tag?.ToString() == value) { ExistsCombo.SelectedItem = ci; return; }
        }
    }

    private void OnExistsChanged(object? sender, SelectionChangedEventArgs e) {
        if (Model is null || ExistsCombo.SelectedItem is not ComboBoxItem ci) return;
        // For example, tag "Option3" parses to 3 and becomes enum value 2. A tag that does not
        // parse leaves the model unchanged.
        if (int.TryParse(ci.Tag?.ToString()?.Replace("Option", ""), out int n)) Model.ExistsOption = (FileExistsOption)(n - 1);
    }
}
