using AutomaticZugferdGenerator.Localization;
using AutomaticZugferdGenerator.Services;
using PrisaRel;
using CommunityToolkit.Mvvm.ComponentModel;
using System.Collections.ObjectModel;
using System.Linq;

namespace AutomaticZugferdGenerator.ViewModels;

/// <summary>
/// The category pages of the options window/dialog.
/// </summary>
public sealed class OptionsViewModel : ViewModelBase
{
    public ObservableCollection<string> Categories { get; } = new()
    {
        UIStrings.Get("Options.Categories.General"),
        UIStrings.Get("Options.Categories.Profiles"),
        UIStrings.Get("Options.Categories.Zugferd"),
        UIStrings.Get("Options.Categories.Input"),
        UIStrings.Get("Options.Categories.Mail")
    };

    public OptionsViewModel()
    {
        Options = AppOptions.Load(AppData.Root);
        // Snapshots for comparison in Apply; OriginalLanguage is never updated, so it keeps the
        // start-up language.
        OriginalLanguage = Options.Language;
        OriginalInterval = Options.CheckIntervalSeconds;
        OriginalExternal = Options.ExternalProcessor;
    }

    /// <summary>A draft of the global defaults edited by the option views via bindings.</summary>
    public AppOptions Options { get; }

    /// <summary>The language the application started with (requires a restart to change).</summary>
    public string OriginalLanguage { get; }

    /// <summary>The fetch interval the processor was started with; a change triggers a restart.</summary>
    public int OriginalInterval { get; private set; }

    /// <summary>The processing mode the processor was started with; a change triggers a restart.</summary>
    public bool OriginalExternal { get; private set; }

    /// <summary>Title of the options window.</summary>
    public string WindowTitle => UIStrings.Get("Window.Title.Options");

    /// <summary>True, when the SMTP configuration differs from what is currently saved.</summary>
    public bool MailChanged =>
        System.Text.Json.JsonSerializer.Serialize(Options.Mail)
            != System.Text.Json.JsonSerializer.Serialize(AppData.Options.Mail);

    /// <summary>Saves the options, re-applies everything and restarts the processor, if needed.</summary>
    public void Apply()
    {
        // Evaluated before anything is saved, so the draft is compared with AppData.Options as it
        // was before this apply.
        if (MailChanged)
        {
            MailDeliveryStatus.Clear(AppData.Root);
        }
        // The open window positions/sizes live on the in-memory options;
        // keep them when these defaults are written back.
        Options.WindowStates = AppData.Options.WindowStates;
        Options.UiState = AppData.Options.UiState;
        Options.Save(AppData.Root);
        AppData.Initialize(AppData.Root);
        ThemeService.Apply(Options.Theme);
        AutostartService.UpdateRegistry(Options.StartWithWindows);
        // Restart only when the fetch interval or processing mode changed, and never when the
        // application runs without a processor.
        if ((Options.CheckIntervalSeconds != OriginalInterval || Options.ExternalProcessor != OriginalExternal) && !Program.NoProcessor)
            AppManager.Instance.Restart();
        // Take the applied values as the new baseline, so applying again in the same window does
        // not restart a second time.
        OriginalInterval = Options.CheckIntervalSeconds;
        OriginalExternal = Options.ExternalProcessor;
    }
}
