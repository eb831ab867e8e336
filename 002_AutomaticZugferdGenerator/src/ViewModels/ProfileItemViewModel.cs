using AutomaticZugferdGenerator.Localization;
using AutomaticZugferdGenerator.Services;
using PrisaRel;
using Avalonia.Media;
using CommunityToolkit.Mvvm.ComponentModel;
using System;
using System.Globalization;
using System.Linq;

namespace AutomaticZugferdGenerator.ViewModels;

/// <summary>
/// A profile row in the data grid: a view over a
/// <see cref="ProcessingProfile"/>, with the dynamic texts the grid needs
/// (creation date, training counter, format, status).
/// </summary>
public class ProfileItemViewModel : ObservableObject
{
    public ProfileItemViewModel(ProcessingProfile profile, Action<ProfileItemViewModel>? onActiveToggled = null)
    {
        Profile = profile;
        _onActiveToggled = onActiveToggled;
    }

    private readonly Action<ProfileItemViewModel>? _onActiveToggled;

    /// <summary>Newest processing time, shown like the creation time.</summary>
    public DateTime LastApplicationRaw { get; set; } = DateTime.MinValue;

    /// <summary>The profile this row represents.</summary>
    public ProcessingProfile Profile { get; }

    /// <summary>Backs the "active" check box; notifies the owner on change.</summary>
    public bool Active
    {
        get => Profile.Enabled;
        set
        {
            if (Profile.Enabled == value)
                return;
            Profile.Enabled = value;
            OnPropertyChanged(nameof(Active));
            RefreshAll();
            _onActiveToggled?.Invoke(this);
        }
    }

    public string Name => Profile.Name;

    public string Comment => Profile.Comment;

    public string FormatShort => UIStrings.Get(Profile.OutputFormat == OutputFormat.XRechnung ? "ProfileItem.FormatXRechnung" : "ProfileItem.FormatZugferd");

    public string MonitoredFoldersText => Profile.InputFolder;

    public string StatusText => UIStrings.Get(Profile.Enabled ? "ProfileItem.StatusEnabled" : "ProfileItem.StatusDisabled");

    public string CreatedModifiedText
        => Profile.CreationTime == DateTime.MinValue ? "-" : Profile.CreationTime.ToString(CultureInfo.CurrentCulture);

    public DateTime CreationTimeRaw => Profile.CreationTime;

    public string LastApplicationText
        => LastApplicationRaw == DateTime.MinValue ? "-" : LastApplicationRaw.ToString(CultureInfo.CurrentCulture);

    public string TrainingText
        => Profile.Locked ? UIStrings.Get("ProfileItem.TrainingLocked")
           : !Profile.InTraining ? UIStrings.Get("ProfileItem.TrainingInactive")
           : UIStrings.Format("ProfileItem.TrainingActive", Profile.TrainingCount - Profile.TrainingDone, Profile.TrainingCount);

    /// <summary>The profile colour for the grid; null, when the colour display is off, unset or invalid.</summary>
    public IBrush? ProfileColorBrush
    {
        get
        {
            if (!Profile.ShowColor || string.IsNullOrWhiteSpace(Profile.Color))
                return null;
            try
            {
                return new SolidColorBrush(Color.Parse(Profile.Color), 1d);
            }
            catch
            {
                return null;
            }
        }
    }

    /// <summary>True, when a profile colour brush is available.</summary>
    public bool HasProfileColor => ProfileColorBrush != null;

    /// <summary>True, when an enabled profile has validation problems, readiness warnings or is locked.</summary>
    public bool HasConfigWarning
        => Profile.Enabled && (Profile.Validate().Count > 0 || Profile.ReadinessWarnings().Count > 0 || Profile.Locked);

    /// <summary>Tool tip listing the configuration problems found by the validation and the file check.</summary>
    public string ConfigWarningText
    {
        get
        {
            if (Profile.Locked)
                return Profile.LockReason;
            var issues = Profile.Validate().Concat(Profile.ReadinessWarnings()).ToList();
            return issues.Count == 0 ? string.Empty
                : UIStrings.Format("ProfileItem.ConfigWarning", string.Join(Environment.NewLine, issues));
        }
    }

    /// <summary>True, when the profile is locked.</summary>
    public bool IsLocked => Profile.Locked;

    /// <summary>Notifies the grid that the whole row data changed (language switch, reload).</summary>
    public void RefreshAll()
    {
        OnPropertyChanged(nameof(Name));
        OnPropertyChanged(nameof(FormatShort));
        OnPropertyChanged(nameof(MonitoredFoldersText));
        OnPropertyChanged(nameof(StatusText));
        OnPropertyChanged(nameof(CreatedModifiedText));
        OnPropertyChanged(nameof(CreationTimeRaw));
        OnPropertyChanged(nameof(LastApplicationText));
        OnPropertyChanged(nameof(TrainingText));
        OnPropertyChanged(nameof(ProfileColorBrush));
        OnPropertyChanged(nameof(HasProfileColor));
        OnPropertyChanged(nameof(HasConfigWarning));
        OnPropertyChanged(nameof(ConfigWarningText));
        OnPropertyChanged(nameof(IsLocked));
        OnPropertyChanged(nameof(Active));
    }
}
