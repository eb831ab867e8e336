/*
 * Shows the profile's training-done count and, if the profile is locked, a panel with the lock
 * reason, all read from the view model when the control loads.
 */
using System;
using Avalonia.Controls;
using Avalonia.Interactivity;
using AutomaticZugferdGenerator.Localization;
using AutomaticZugferdGenerator.ViewModels;

namespace AutomaticZugferdGenerator.Views.ProfileSettings
{
    public partial class PS_EinlernphasePage : UserControl
    {
        private readonly ProfileSettingsViewModel _vm;

        public PS_EinlernphasePage() : this(new ProfileSettingsViewModel()) { }

        public PS_EinlernphasePage(ProfileSettingsViewModel vm)
        {
            _vm = vm;
            InitializeComponent();
            // Runs after InitializeComponent so the named controls exist; later profile changes
            // appear only on the next load.
            Loaded += (_, _) => Refresh();
        }

        private void Refresh()
        {
            DoneText.Text = UIStrings.Format("UI_PS_EINLERN_DONE", _vm.Profile.TrainingDone);
            LockPanel.IsVisible = _vm.Profile.Locked;
            // A null reason becomes empty, and each " | " separator becomes a line break, so "A |
            // B" shows on two lines.
            LockText.Text = _vm.Profile.Locked
                ? UIStrings.Format("UI_PS_EINLERN_LOCK_TXT",
                    (_vm.Profile.LockReason ?? string.Empty).Replace(" | ", Environment.NewLine))
                : string.Empty;
        }
    }
}
