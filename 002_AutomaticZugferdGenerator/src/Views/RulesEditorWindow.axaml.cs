/*
 * Code-behind for the rules editor window. It forwards page overlay clicks and edits, key presses,
 * DPI and viewport size changes, and window closing to the RulesEditorViewModel taken from
 * DataContext. OK, Apply and Cancel save or ask for confirmation depending on RulesDirty. Edits to
 * the labels box are debounced by a three-second timer and applied while keeping the text and
 * caret. The fields _saved and _closing carry state between the save, close and closing handlers.
 */
using System;
using System.ComponentModel;
using System.Diagnostics.CodeAnalysis;
using Avalonia.Controls;
using Avalonia.Input;
using Avalonia.Interactivity;
using Avalonia.Markup.Xaml;
using Avalonia.Threading;
using AutomaticZugferdGenerator.Controls;
using AutomaticZugferdGenerator.Localization;
using AutomaticZugferdGenerator.Services;
using AutomaticZugferdGenerator.ViewModels;

namespace AutomaticZugferdGenerator.Views;

public partial class RulesEditorWindow : Window
{
    /// <summary>
    /// Debounce timer. Each focused keystroke restarts it, and the tick handler stops it, so it
    /// fires once per pause in typing.
    /// </summary>
    private readonly DispatcherTimer _labelsTimer = new() { Interval = TimeSpan.FromSeconds(3) };
    /// <summary>
    /// True once any Save in this session returned non-null. It becomes the dialog result, so
    /// Cancel after an Apply still reports true.
    /// </summary>
    private bool _saved;
    /// <summary>
    /// Set just before Close so OnClosing lets a deliberate OK or Cancel through instead of
    /// intercepting it again.
    /// </summary>
    private bool _closing;

    // Das Feld, dessen Label-Versionen im Texteditor gerade bearbeitet werden.
    private FieldItem? _labelsItem;

    public RulesEditorWindow()
    {
        InitializeComponent();
        PageView.OverlayClicked += (_, key) => Vm?.SelectFieldByKey(key);
        PageView.OverlayEdited += async (_, edit) =>
        {
            if (Vm != null)
                await Vm.OnOverlayEditedAsync(edit);
        };
        KeyDown += (_, e) =>
        {
            // Enter is consumed only while a field is being drawn (DrawKey non-null); otherwise it
            // keeps its normal behaviour.
            if (e.Key == Key.Enter && Vm?.DrawKey != null)
            {
                Vm.DrawKey = null; // Feld-Zeichnen per Enter abschließen
                e.Handled = true;
            }
            else if (e.Key == Key.F1)
            {
                OnlineHelp.OpenForPageTypeName(nameof(RulesEditorWindow));
                e.Handled = true;
            }
        };
        Closed += (_, _) =>
        {
            // The folder watch is stopped before the work folder is cleaned up.
            Vm?.StopFolderWatch();
            Vm?.CleanupWorkFolder();
        };
        // Renderskala für die Seiten-Renderer (Live-Wechsel bei DPI-Änderung).
        Opened += (_, _) => Vm?.SetDeviceScale(RenderScaling);
        ScalingChanged += (_, _) => Vm?.SetDeviceScale(RenderScaling);
        // Viewport-Breite beobachten.
        PageScroll.SizeChanged += (_, _) => Vm?.SetViewportWidth(PageScroll.Bounds.Width);
        _labelsTimer.Tick += async (_, _) =>
        {
            // Stopping first makes each pause in typing cause only one apply.
            _labelsTimer.Stop();
            await ApplyLabelsWhileTypingAsync();
        };
    }

    /// <summary>
    /// Null when DataContext is not a RulesEditorViewModel, so every handler checks it.
    /// </summary>
    private RulesEditorViewModel? Vm => DataContext as RulesEditorViewModel;

    private void OnToggleLinesClick(object? sender, RoutedEventArgs e)
    {
        (DataContext as RulesEditorViewModel)?.ToggleLinesCommand.Execute(null);
        e.Handled = true;
    }

    /// <summary>
    /// Returns false only when Save throws, after showing the message. A missing view model or a
    /// null Save result still counts as success, but leaves _saved unchanged.
    /// </summary>
    private bool TrySave()
    {
        try
        {
            if (Vm?.Save() != null)
                _saved = true; // nur wenn die Datei wirklich geschrieben wurde
            return true;
        }
        catch (Exception ex)
        {
            MessageDialog.ShowInfoAsync(this, Title ?? string.Empty, ex.Message);
            return false;
        }
    }

    private void OnOkClick(object? sender, RoutedEventArgs e)
    {
        // OK speichert bei ungespeicherten Regeln;
        // bei einem Speicherfehler bleibt das Fenster offen.
        if (Vm?.RulesDirty == true && !TrySave())
            return;
        _closing = true;
        Close(_saved);
    }

    private void OnApplyClick(object? sender, RoutedEventArgs e)
    {
        // Saves without closing. Errors are shown by TrySave and the window stays open.
        TrySave();
    }

    private async void OnCancelClick(object? sender, RoutedEventArgs e)
    {
        // Asks only when there are unsaved rules. Declining leaves the window open.
        if (Vm?.RulesDirty == true &&
            !await MessageDialog.ShowConfirmAsync(this, Title ?? string.Empty,
                UIStrings.Get("Editor.ConfirmCancel"), UIStrings.Get("Editor.ConfirmCancelTitle")))
            return;
        _closing = true;
        Close(_saved);
    }

    // Erste Betätigung bestätigt den aktuellen Datei-Zustand; die
    // Zurücknahme ist nur nach einer Warnung möglich.
    private async void OnConfirmClick(object? sender, RoutedEventArgs e)
    {
        if (Vm?.SelectedFile == null)
            return;
        if (!Vm.SelectedFile.Confirmed)
        {
            Vm.ConfirmExpectedCommand.Execute(null);
            return;
        }
        if (!await MessageDialog.ShowConfirmAsync(this, Title ?? string.Empty,
                UIStrings.Format("Editor.ConfirmWithdraw", Vm.SelectedFile.Name),
                UIStrings.Get("Editor.WithdrawTitle")))
            return;
        Vm.WithdrawConfirmation();
    }

    /// <summary>
    /// Derivation runs only after the user confirms it.
    /// </summary>
    private async void OnDeriveClick(object? sender, RoutedEventArgs e)
    {
        if (Vm == null)
            return;
        if (!await MessageDialog.ShowConfirmAsync(this, Title ?? string.Empty,
                UIStrings.Get("Editor.ConfirmDerive"), UIStrings.Get("Editor.ConfirmDeriveTitle")))
            return;
        await Vm.DeriveCommand.ExecuteAsync(null);
    }

    private async void OnLabelsLostFocus(object? sender, RoutedEventArgs e)
    {
        // Losing focus cancels the pending auto-commit and applies the text to the currently
        // selected field straight away.
        _labelsTimer.Stop();
        FieldItem? item = Vm?.SelectedField;
        if (item != null && sender is TextBox tb)
            await Vm!.ApplyLabelsAsync(item, tb.Text ?? string.Empty);
    }

    private void OnLabelsTextChanged(object? sender, TextChangedEventArgs e)
    {
        // Änderungen ohne Fokus werden ignoriert; jede Tastatureingabe
        // startet (neu) das 3-Sekunden-Auto-Commit.
        if (sender is not TextBox { IsFocused: true } ||
            Vm?.SelectedField is not { } item)
            return;
        _labelsItem = item;
        _labelsTimer.Stop();
        _labelsTimer.Start();
    }

    private async System.Threading.Tasks.Task ApplyLabelsWhileTypingAsync()
    {
        // Skipped if the selection changed since typing started, or if the box lost focus, because
        // the lost-focus handler has already applied the text.
        if (Vm == null || _labelsItem == null ||
            Vm.SelectedField?.Key != _labelsItem.Key || !LabelsBox.IsFocused)
            return;

        // Aktuellen Text und Cursor vor dem Anwenden sichern; Text nur bei
        // echter Abweichung neu setzen.
        string typed = LabelsBox.Text ?? string.Empty;
        int caret = LabelsBox.CaretIndex;
        string key = _labelsItem.Key;
        await Vm.ApplyLabelsAsync(Vm.SelectedField, typed);
        // The selection can change during the await. In that case the box belongs to another field
        // and is left alone.
        if (Vm.SelectedField?.Key != key)
            return;
        // Applying may rebind the box. The typed text is restored only if it differs, and the
        // caret is clamped to its length, so a caret of 12 in 10 characters becomes 10.
        if (LabelsBox.Text != typed)
            LabelsBox.Text = typed;

        LabelsBox.Focus();
        LabelsBox.CaretIndex = Math.Min(caret, typed.Length);
    }

    private void OnHelpHintPressed(object? sender, PointerPressedEventArgs e)
    {
        OnlineHelp.OpenForPageTypeName(nameof(RulesEditorWindow));
        e.Handled = true;
    }

    protected override void OnClosing(WindowClosingEventArgs e)
    {
        // Alt+F4/X verhalten sich wie Abbruch – bei ungespeicherten Regeln nachfragen.
        if (!_closing && Vm?.RulesDirty == true)
        {
            // The close is cancelled and routed through the Cancel path, which sets _closing and
            // calls Close again, so the second OnClosing passes through.
            e.Cancel = true;
            OnCancelClick(null, new RoutedEventArgs());
            return;
        }
        base.OnClosing(e);
    }
}
