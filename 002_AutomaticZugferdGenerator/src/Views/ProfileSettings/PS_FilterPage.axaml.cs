/*
 * Binds a ProcessingProfile, received as DataContext, to the filter page's controls. When a
 * profile arrives, the mismatch-action combo is set from it under a loading guard, and then the
 * criteria list and preview are pointed at the profile's filter. Edits in the criteria list
 * refresh the preview and the view-model's category label. Combo changes write the chosen action
 * back to the stored profile.
 */
using Avalonia;
using Avalonia.Controls;
using Avalonia.Interactivity;
using Avalonia.LogicalTree;
using Avalonia.Markup.Xaml;
using Avalonia.Markup.Xaml.MarkupExtensions;
using Avalonia.Platform.Storage;
using AutomaticZugferdGenerator.Localization;
using AutomaticZugferdGenerator.ViewModels;
using PrisaRel;
using System.CodeDom.Compiler;
using Avalonia.Data;
using Avalonia.Markup.Xaml.Templates;
using Avalonia.Markup.Xaml.Styling;
using Avalonia.Data.Converters;
using System.Runtime.CompilerServices;
using System;
using Avalonia.Styling;
using Avalonia.Media;
using Avalonia.Media.Imaging;
using Avalonia.Controls.Primitives;
using Avalonia.Layout;
using Avalonia.Controls.Documents;

namespace AutomaticZugferdGenerator.Views.ProfileSettings
{
    // Filter sub-tab: edits the selected profile's filter criteria, shows a live preview of them,
    // and chooses what happens to documents that don't match.
    public partial class PS_FilterPage : UserControl
    {
        // Parameterless ctor for the designer; the accepting ctor receives the live view-model.
        public PS_FilterPage() : this(new ProfileSettingsViewModel()) { }

        private readonly ProfileSettingsViewModel _vm;
        /// <summary>
        /// Profile last received through DataContext; it is null until one arrives, and
        /// OnActionChanged writes nothing while it is null.
        /// </summary>
        private ProcessingProfile? _profile;
        /// <summary>
        /// True while the combo is being set from the profile, so the resulting selection change is
        /// not written back as a user edit.
        /// </summary>
        private bool _loading;

        public PS_FilterPage(ProfileSettingsViewModel vm)
        {
            _vm = vm;
            InitializeComponent();

            DataContextChanged += (_, _) =>
            {
                if (DataContext is not ProcessingProfile p) return;
                _profile = p;
                _loading = true;
                // Any action other than ProcessedFolder (index 1) or CustomFolder (index 2) shows
                // as index 0, which OnActionChanged maps to ErrorFolder.
                ActionCombo.SelectedIndex = p.FilterMismatchAction == FilterMismatchAction.ProcessedFolder ? 1
                    : p.FilterMismatchAction == FilterMismatchAction.CustomFolder ? 2 : 0;
                CustomFolderRow.IsVisible = ActionCombo.SelectedIndex == 2;
                _loading = false;
                CriteriaList.FilterSet = p.Filter;
                Preview.Configure(p, p.Filter);
            };

            CriteriaList.CriteriaChanged += (_, _) =>
            {
                Preview.Refresh();
                _vm.RefreshFilterCategoryLabel();
            };

            // Give the criteria list the page's height as its budget, so a long list scrolls internally.
            SizeChanged += (_, e) => CriteriaList.ApplyHeightBudget(e.NewSize.Height);
        }

        private void OnActionChanged(object? sender, SelectionChangedEventArgs e)
        {
            // Visibility is updated before the guard, so the custom-folder row follows the combo
            // even while loading.
            CustomFolderRow.IsVisible = ActionCombo.SelectedIndex == 2;
            if (_loading || _profile is null) return;
            _profile.FilterMismatchAction = ActionCombo.SelectedIndex switch
            {
                1 => FilterMismatchAction.ProcessedFolder,
                2 => FilterMismatchAction.CustomFolder,
                _ => FilterMismatchAction.ErrorFolder
            };
        }

        private async void OnBrowseFolder(object? sender, RoutedEventArgs e)
        {
            var topLevel = TopLevel.GetTopLevel(this);
            if (topLevel is null) return;
            var picked = await topLevel.StorageProvider.OpenFolderPickerAsync(new FolderPickerOpenOptions
            {
                Title = UIStrings.Get("lbl_select_custom_folder"),
                AllowMultiple = false
            });
            // Only the first picked folder is used. A cancelled dialog gives an empty list and a
            // folder without a local path gives null, and either leaves the text box unchanged.
            var path = picked.Count > 0 ? picked[0].TryGetLocalPath() : null;
            if (path is not null) CustomFolderBox.Text = path;
        }
    }
}
