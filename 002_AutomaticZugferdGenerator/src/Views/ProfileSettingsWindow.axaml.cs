/*
 * Hosts the dialog for editing a processing profile, in which three side lists (fixed categories,
 * post-processing, tasks) behave as one selection that tells the view model which page to show.
 * The view-model constructor wires the add-task menu, opening and closing hooks, and a one-second
 * timer that refreshes category labels while the window is open. OK and Apply validate, pass the
 * profile to the caller's save callback, save the rules and take a new backup. Cancel and the
 * title-bar close both restore that backup.
 */
using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using Avalonia.Controls;
using Avalonia.Input;
using Avalonia.Threading;
using AutomaticZugferdGenerator.Localization;
using AutomaticZugferdGenerator.Services;
using AutomaticZugferdGenerator.ViewModels;
using PrisaRel;

namespace AutomaticZugferdGenerator.Views;

public partial class ProfileSettingsWindow : Window
{
    /// <summary>
    /// Invoked with Vm.Profile once validation passes; it is null when the parameterless
    /// constructor is used, hence the null-conditional call.
    /// </summary>
    private readonly Action<ProcessingProfile> _save;
    /// <summary>
    /// Set while one selection handler clears the other two lists, so the SelectionChanged events
    /// raised by that clearing return early instead of clearing the first list again.
    /// </summary>
    private bool _suppressSelection;
    /// <summary>
    /// True only when OK or Cancel closed the window; OnClosing treats any other close as a cancel.
    /// </summary>
    private bool _closedViaButton;

    public ProfileSettingsWindow()
    {
        InitializeComponent();
        WindowSizeHelper.Restore(this);
        KeyDown += (_, e) =>
        {
            if (e.Key == Key.F1)
            {
                OpenContextHelp();
                e.Handled = true;
            }
        };
    }

    public ProfileSettingsWindow(ProfileSettingsViewModel vm, Action<ProcessingProfile> save) : this()
    {
        _save = save;
        DataContext = vm;
        // Goes through SelectedIndex so that OnCategorySelectionChanged runs and the lists stay in
        // step.
        vm.SelectCategoryRequested = i => CategoriesList.SelectedIndex = i;
        if (AddTaskButton.Flyout is MenuFlyout flyout)
        {
            flyout.Opening += OnAddTaskFlyoutOpening;
            // DataContext is already set here, so the menu is filled once before its first opening
            // and refilled on each opening.
            OnAddTaskFlyoutOpening(flyout, EventArgs.Empty);
        }
        // Selecting index 0 raises OnCategorySelectionChanged, so the first fixed category page is
        // shown on open.
        Opened += (_, _) => CategoriesList.SelectedIndex = 0;
        // The timer starts only after the rules are loaded and is stopped on close along with the
        // view model's status jobs.
        var statusTimer = new DispatcherTimer { Interval = TimeSpan.FromSeconds(1) };
        statusTimer.Tick += (_, _) => vm.RefreshCategoryLabels();
        Opened += (_, _) =>
        {
            vm.EnsureRulesLoaded();
            vm.RefreshCategoryLabels();
            statusTimer.Start();
        };
        Closed += (_, _) =>
        {
            statusTimer.Stop();
            vm.CancelStatusJobs();
        };
    }

    public bool Saved { get; private set; }

    /// <summary>Result for the caller: whether the (new) profile was saved.</summary>
    public sealed record Result(bool Create);

    public Result GetResult() => new(Saved);

    private void OnAddTaskFlyoutOpening(object? sender, EventArgs e)
    {
        if (sender is not MenuFlyout flyout || Vm == null)
            return;
        flyout.Items.Clear();
        foreach (var type in ProfileSettingsViewModel.AvailableTaskTypes)
        {
            // A separator is placed before the SendEmail entry, so the menu is split into groups
            // at that type.
            if (type == TaskType.SendEmail)
                flyout.Items.Add(new Separator());
            flyout.Items.Add(new MenuItem
            {
                FontSize = 11.5,
                Padding = new Avalonia.Thickness(8, 4),
                Header = ProfileSettingsTaskViewModel.DisplayNameOf(type),
                Command = Vm.AddTaskCommand,
                CommandParameter = type,
            });
        }
    }

    private void OnTaskSelectionChanged(object? sender, SelectionChangedEventArgs e)
    {
        if (_suppressSelection || TasksList.SelectedItem is not ProfileSettingsTaskViewModel item)
            return;
        _suppressSelection = true;
        CategoriesList.SelectedIndex = -1;
        PostProcessingList.SelectedIndex = -1;
        _suppressSelection = false;
        Vm?.SelectTask(item);
    }

    private ProfileSettingsViewModel? Vm => DataContext as ProfileSettingsViewModel;

    public Control? ActivePage => Vm?.ActivePageContent as Control;

    /// <summary>
    /// Uses one combined numbering across the three lists. With 5 fixed categories, 0–4 select a
    /// category, 5 selects the first post-processing item, 6 selects task 0 and 7 selects task 1.
    /// Negative or out-of-range indices are ignored.
    /// </summary>
    public void SelectCategory(int index)
    {
        if (Vm == null)
            return;
        if (index >= 0 && index < Vm.FixedCategories.Count)
            CategoriesList.SelectedIndex = index;
        else if (index == Vm.FixedCategories.Count)
            PostProcessingList.SelectedIndex = 0;
        else if (index > Vm.FixedCategories.Count && index - Vm.FixedCategories.Count - 1 < TasksList.ItemCount)
            TasksList.SelectedIndex = index - Vm.FixedCategories.Count - 1;
    }

    private void OnNextStepPressed(object? sender, PointerPressedEventArgs e)
    {
        if (DataContext is ProfileSettingsViewModel vm && vm.HasNextStep)
            SelectCategory(vm.NextStepPage);
    }

    private void OnCategorySelectionChanged(object? sender, SelectionChangedEventArgs e)
    {
        if (_suppressSelection || CategoriesList.SelectedIndex < 0)
            return;
        _suppressSelection = true;
        PostProcessingList.SelectedIndex = -1;
        TasksList.SelectedIndex = -1;
        _suppressSelection = false;
        Vm?.SelectCategory(CategoriesList.SelectedIndex);
    }

    private void OnPostProcessingSelectionChanged(object? sender, SelectionChangedEventArgs e)
    {
        if (_suppressSelection || PostProcessingList.SelectedIndex < 0)
            return;
        _suppressSelection = true;
        CategoriesList.SelectedIndex = -1;
        TasksList.SelectedIndex = -1;
        _suppressSelection = false;
        Vm?.SelectPostCategory(PostProcessingList.SelectedIndex);
    }

    // --- Context help -------------------------------------------------------

    // "?" hint — clicking it opens the help page for the CURRENT page.
    private void OnHelpHintPressed(object? sender, PointerPressedEventArgs e)
    {
        OpenContextHelp();
        e.Handled = true;
    }

    /// <summary>
    /// The help page is chosen by the type name of the active page control; the name is null when
    /// no page is active.
    /// </summary>
    private void OpenContextHelp() =>
        OnlineHelp.OpenForPageTypeName((Vm?.ActivePageContent as Control)?.GetType().Name);

    // --- Buttons ------------------------------------------------------------

    private async Task<bool> ApplyAsync()
    {
        if (Vm == null)
            return false;
        List<string> errors = Vm.Validate();
        if (errors.Count > 0)
        {
            await MessageDialog.ShowInfoAsync(this, Vm.WindowTitle,
                UIStrings.Get("ValidationProblems") + "\n" + string.Join("\n", errors));
            return false;
        }

        // The profile is saved before the rules, so if saving the rules fails the profile stays
        // saved while Saved remains false.
        _save?.Invoke(Vm.Profile);
        try
        {
            Vm.SaveRulesIfChanged();
        }
        catch (Exception ex)
        {
            // Profile already saved; only the rules failed -> stay in the dialog
            await MessageDialog.ShowInfoAsync(this, Vm.WindowTitle, ex.Message);
            return false;
        }

        // A later Cancel or close restores this applied state, not the state the dialog opened
        // with.
        Vm.RefreshBackup();
        Saved = true;
        return true;
    }

    private async void OnOkClick(object? sender, Avalonia.Interactivity.RoutedEventArgs e)
    {
        if (!await ApplyAsync())
            return;
        _closedViaButton = true;
        Close();
    }

    /// <summary>
    /// Unlike OK, Apply leaves the window open whether or not it succeeds.
    /// </summary>
    private async void OnApplyClick(object? sender, Avalonia.Interactivity.RoutedEventArgs e) => await ApplyAsync();

    private void OnCancelClick(object? sender, Avalonia.Interactivity.RoutedEventArgs e)
    {
        Vm?.RestoreBackup();
        _closedViaButton = true;
        Close();
    }

    protected override void OnClosing(WindowClosingEventArgs e)
    {
        // Every way of closing passes through here, so the window size is saved on each close.
        if (!_closedViaButton)
            Vm?.RestoreBackup(); // X cancels just like Cancel
        WindowSizeHelper.Save(this);
        base.OnClosing(e);
    }
}
