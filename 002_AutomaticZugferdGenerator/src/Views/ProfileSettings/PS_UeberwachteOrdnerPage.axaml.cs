/*
 * Lets the user pick folders for the profile's error, review and processed paths. Clicking a
 * browse button opens a folder picker and writes the chosen local path, by reflection, into the
 * ProcessingProfile property named in the button's Tag. The page then rebinds its DataContext and
 * rebuilds each text box's watermark from the profile's effective folder.
 */
using System;
using Avalonia;
using Avalonia.Controls;
using Avalonia.Interactivity;
using Avalonia.Markup.Xaml;
using Avalonia.Platform.Storage;
using AutomaticZugferdGenerator.Localization;
using AutomaticZugferdGenerator.ViewModels;
using PrisaRel;

namespace AutomaticZugferdGenerator.Views.ProfileSettings;

public partial class PS_UeberwachteOrdnerPage : UserControl
{
    private readonly ProfileSettingsViewModel _vm;

    /// <summary>
    /// Builds a fresh view model, so this page edits that model's profile.
    /// </summary>
    public PS_UeberwachteOrdnerPage() : this(new ProfileSettingsViewModel()) { }

    public PS_UeberwachteOrdnerPage(ProfileSettingsViewModel vm)
    {
        _vm = vm;
        InitializeComponent();
        // Watermarks are filled once the controls are loaded.
        Loaded += (_, _) => RefreshWatermarks();
    }

    private void RefreshWatermarks()
    {
        var profile = _vm.Profile;
        ErrorBox.Watermark     = UIStrings.Format("ps.monitored.watermark.default", profile.EffectiveErrorFolder);
        ReviewBox.Watermark    = UIStrings.Format("ps.monitored.watermark.default", profile.EffectiveReviewFolder);
        ProcessedBox.Watermark = UIStrings.Format("ps.monitored.watermark.default", profile.EffectiveProcessedFolder);
    }

    private async void OnBrowse(object? sender, RoutedEventArgs e)
    {
        var top = TopLevel.GetTopLevel(this);
        if (top is null) return;
        // Only buttons whose Tag is a string (a property name) are handled.
        if (sender is not Button { Tag: string property }) return;

        var storage = top.StorageProvider;
        var picked = await storage.OpenFolderPickerAsync(new FolderPickerOpenOptions
        {
            Title = UIStrings.Get("ps.monitored.pickfolder"),
            AllowMultiple = false
        });

        // A cancelled picker or a non-local folder yields null, leaving the profile unchanged.
        var path = picked.Count > 0 ? picked[0].TryGetLocalPath() : null;
        if (path is null) return;

        // An unknown property name makes GetProperty return null, so nothing is set.
        typeof(ProcessingProfile).GetProperty(property)?.SetValue(_vm.Profile, path);
        var current = DataContext;
        // Clearing and restoring DataContext makes the bindings read the new value.
        DataContext = null;
        DataContext = current;
        RefreshWatermarks();
    }
}
