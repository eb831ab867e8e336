/*
 * Hides the folder picker and mirrors the checkbox into the row's task, refreshing the row after
 * each change.
 */
using AutomaticZugferdGenerator.Localization;
using AutomaticZugferdGenerator.ViewModels;
using PrisaRel;
using Avalonia.Controls;
using Avalonia.Interactivity;

namespace AutomaticZugferdGenerator.Views.ProfileSettings;

public partial class PS_TaskRenamePage : UserControl {
	public PS_TaskRenamePage() : this(new ProfileSettingsViewModel(), new ProfileSettingsTaskViewModel(new ProfileTask())) { }

	public PS_TaskRenamePage(ProfileSettingsViewModel vm, ProfileSettingsTaskViewModel row) {
		InitializeComponent();
		Storage.ShowFolder = false;
		// An indeterminate (null) check state is stored as inactive.
		ActiveCheck.IsCheckedChanged += (_, _) => { row.Task.Active = ActiveCheck.IsChecked ?? false; row.Refresh(); };
	}
}
