/*
 * Sets this page's hint by task type, shows the folder picker and mirrors the checkbox into the
 * row's task.
 */
using AutomaticZugferdGenerator.Localization;
using AutomaticZugferdGenerator.ViewModels;
using PrisaRel;
using Avalonia.Controls;
using Avalonia.Interactivity;

namespace AutomaticZugferdGenerator.Views.ProfileSettings;

public partial class PS_TaskMovePage : UserControl {
	public PS_TaskMovePage() : this(new ProfileSettingsViewModel(), new ProfileSettingsTaskViewModel(new ProfileTask { Type = TaskType.Move })) { }

	public PS_TaskMovePage(ProfileSettingsViewModel vm, ProfileSettingsTaskViewModel row) {
		InitializeComponent();
		// Copy tasks get the combined hint; any other type gets the move hint.
		Hint.Text = UIStrings.Get(row.Task.Type == TaskType.Copy ? UIKeys.PROFILE_TASK_BOTH_HINT : UIKeys.PROFILE_TASK_MOVE_HINT);
		Storage.ShowFolder = true;
		// A null check state counts as inactive.
		ActiveCheck.IsCheckedChanged += (_, _) => { row.Task.Active = ActiveCheck.IsChecked ?? false; row.Refresh(); };
	}
}
