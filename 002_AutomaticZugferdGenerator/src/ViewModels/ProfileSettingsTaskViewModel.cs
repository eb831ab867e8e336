using AutomaticZugferdGenerator.Localization;
using PrisaRel;

namespace AutomaticZugferdGenerator.ViewModels;

/// <summary>A task row of the profile settings order list.</summary>
public sealed class ProfileSettingsTaskViewModel : ViewModelBase
{
    public ProfileSettingsTaskViewModel(ProfileTask task)
    {
        Task = task;
    }

    /// <summary>The represented task.</summary>
    public ProfileTask Task { get; }

    /// <summary>Localized name of the task type.</summary>
    public string DisplayName => DisplayNameOf(Task.Type);

    /// <summary>Localized name of a task type.</summary>
    public static string DisplayNameOf(TaskType type) => UIStrings.Get(type switch
    {
        TaskType.SendEmail => "Task.Email",
        TaskType.NetDirectory => "Task.NetDirectory",
        TaskType.Rename => "Task.Rename",
        TaskType.Move => "Task.Move",
        _ => "Task.CopyPdf"
    });

    /// <summary>Shows the "active" mark while the task is active.</summary>
    public string ActiveIndicator => Task.Active ? UIStrings.Get("ProfileSettings.TaskActive") : string.Empty;

    /// <summary>Notifies the grid after a change of the task.</summary>
    public void Refresh()
    {
        OnPropertyChanged(nameof(ActiveIndicator));
    }
}
