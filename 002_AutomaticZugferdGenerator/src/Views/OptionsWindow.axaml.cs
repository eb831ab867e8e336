/*
 * Runs the options dialog, where the selected entry in the category list decides which settings
 * page is shown. Pages are built on first selection, cached by index, and all share one view
 * model. OK and Apply both go through one apply step. It may first ask the user to confirm an
 * Exchange Online sign-in, then commits the view model and records that options were applied. The
 * caller reads GetResult to learn whether a restart is needed.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics.CodeAnalysis;
using System.Threading.Tasks;
using Avalonia.Controls;
using Avalonia.Input;
using AutomaticZugferdGenerator.Localization;
using AutomaticZugferdGenerator.Services;
using AutomaticZugferdGenerator.ViewModels;
using AutomaticZugferdGenerator.Views.Options;
using PrisaRel;

namespace AutomaticZugferdGenerator.Views;

public partial class OptionsWindow : Avalonia.Controls.Window
{
    private readonly OptionsViewModel _vm = new();
    /// <summary>
    /// Cache keyed by category index, so returning to a category reuses its page instance.
    /// </summary>
    private readonly Dictionary<int, Avalonia.Controls.UserControl> _pages = new();
    private bool _applied;

    /// <summary>Result for the caller: a changed language needs a restart.</summary>
    public sealed record Result(bool RestartNow);

    /// <summary>
    /// A restart is requested only if an apply succeeded and the language differs from
    /// OriginalLanguage.
    /// </summary>
    public Result GetResult() => new(_applied && _vm.Options.Language != _vm.OriginalLanguage);

    public OptionsWindow()
    {
        InitializeComponent();
        DataContext = _vm;
        Services.WindowSizeHelper.Restore(this);

        KeyDown += (_, e) =>
        {
            if (e.Key == Key.F1)
            {
                OpenContextHelp();
                e.Handled = true;
            }
        };
        // Setting index 0 on open raises the selection handler, which loads the first page.
        Opened += (_, _) => CategoriesList.SelectedIndex = 0;
    }

    private void OnCategorySelectionChanged(object? sender, SelectionChangedEventArgs e)
    {
        var index = CategoriesList.SelectedIndex;
        // SelectedIndex is -1 when nothing is selected.
        if (index < 0) return;
        if (!_pages.TryGetValue(index, out var page))
        {
            // Any index above 3 falls through to the backup page; for example, index 4 yields
            // OPT_BackupPage.
            page = index switch
            {
                0 => new OPT_AllgemeinPage(_vm),
                1 => new OPT_VerarbeitungPage(_vm),
                2 => new OPT_EMailPage(_vm),
                3 => new OPT_WindowsDienstPage(_vm),
                _ => new OPT_BackupPage(_vm),
            };
            _pages[index] = page;
        }
        PageTitle.Text = _vm.Categories[index];
        PageHost.Content = page;
    }

    /// <summary>Selects a category by index.</summary>
    public void SelectCategory(int index)
    {
        // Out-of-range indexes are ignored, so the current selection stays.
        if (index >= 0 && index < _vm.Categories.Count)
            CategoriesList.SelectedIndex = index;
    }

    private void OnHelpHintPressed(object? sender, PointerPressedEventArgs e)
    {
        OpenContextHelp();
        e.Handled = true;
    }

    private void OpenContextHelp()
    {
        // The help topic is chosen by the shown page's type name, or null when no page is hosted.
        OnlineHelp.OpenForPageTypeName((PageHost.Content as Control)?.GetType().Name);
    }

    private async Task<bool> ApplyAsync()
    {
        // Declining the sign-in prompt aborts before anything is committed, so OK leaves the
        // window open.
        if (!await ConfirmExchangeSignInAsync()) return false;
        // Read before _vm.Apply() so the comparison uses the values from before committing.
        var languageChanged = _vm.Options.Language != _vm.OriginalLanguage;
        _vm.Apply();
        _applied = true;
        if (languageChanged)
            await MessageDialog.ShowInfoAsync(this, UIStrings.Get("options.title"), UIStrings.Get("options.langHint"));
        return true;
    }

    private async Task<bool> ConfirmExchangeSignInAsync()
    {
        var mail = _vm.Options.Mail;
        // Only changed Exchange Online mail settings outside screenshot mode need the prompt.
        if (Program.IsScreenshotMode || mail.AccountType != MailAccountType.ExchangeOnline || !_vm.MailChanged)
            return true;

        var signedIn = false;
        // A failed check is logged and counted as not signed in, so the user is still asked.
        try { signedIn = await ExchangeOnlineMail.IsSignedInAsync(mail.ExchangeOnline); }
        catch (Exception ex) { ErrorLog.Write("OptionsWindow.ExchangeSignInCheck", ex); }
        if (signedIn) return true;

        var mailbox = mail.ExchangeOnline.Username.Trim();
        // A blank username picks the message without a mailbox name.
        var message = mailbox.Length == 0
            ? UIStrings.Get("mail.exchange.confirmSignInNoUser")
            : UIStrings.Format("mail.exchange.confirmSignIn", mailbox);
        return await MessageDialog.ShowConfirmAsync(this,
            UIStrings.Get("mail.exchange.confirmSignInTitle"),
            message,
            UIStrings.Get("common.signIn"));
    }

    private async void OnOkClick(object? sender, Avalonia.Interactivity.RoutedEventArgs e)
    {
        if (await ApplyAsync()) Close();
    }

    private async void OnApplyClick(object? sender, Avalonia.Interactivity.RoutedEventArgs e)
        => await ApplyAsync();

    private void OnCancelClick(object? sender, Avalonia.Interactivity.RoutedEventArgs e) => Close();

    protected override void OnClosing(Avalonia.Controls.WindowClosingEventArgs e)
    {
        // Runs on every close path, including Cancel and the title-bar button.
        Services.WindowSizeHelper.Save(this);
        base.OnClosing(e);
    }
}
