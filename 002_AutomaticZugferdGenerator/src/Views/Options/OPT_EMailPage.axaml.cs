using Avalonia.Controls;
using Avalonia.Interactivity;
using AutomaticZugferdGenerator.Localization;
using AutomaticZugferdGenerator.Services;
using AutomaticZugferdGenerator.ViewModels;
using PrisaRel;
using System;
using System.Threading.Tasks;

namespace AutomaticZugferdGenerator.Views.Options;
/// <summary>
/// Configuration of the outgoing mail account, either SMTP or Exchange Online.
/// Most fields are bound to the model; the password and the combo boxes are
/// synchronised by hand.
/// </summary>
public partial class OPT_EMailPage : UserControl
{
  // remembers the last test recipient while the program runs
  private static string _lastTestAddress = string.Empty;

  // upper bound for the interactive sign-in
  private static readonly TimeSpan SignInTimeout = TimeSpan.FromMinutes(5);
  private readonly MailSettings _model;
  private bool _syncing;
  public OPT_EMailPage()
    : this(new OptionsViewModel())
  {
  }

  public OPT_EMailPage(OptionsViewModel vm)
  {
    InitializeComponent();
    _model = vm.Options.Mail;

    // deterministic screenshot: show the Exchange Online options populated
    if (Program.ScreenshotMailExchange)
    {
      _model.AccountType = MailAccountType.ExchangeOnline;
      _model.ExchangeOnline.Username = "invoices@company.example";
    }
    // deterministic screenshot: fill the SMTP fields with a placeholder account
    else if (Program.IsScreenshotMode && string.IsNullOrWhiteSpace(_model.Host))
    {
      _model.Host = "smtp.company.example";
      _model.UserName = "invoices@company.example";
      _model.SetPassword("SecretPassword");
      _model.SenderName = "Zugferd-Server";
      _model.SenderEmailAddress = "invoices@company.example";
    }

    DataContext = _model;
    // While this flag is set, the change handlers ignore the values written below. Without it,
    // they would store the password again and write the combo indices back into the model.
    _syncing = true;
    // Combo indices are the enum values, so the item order in the combo boxes must match the
    // declaration order of MailAccountType and MailEncryption.
    AccountTypeCombo.SelectedIndex = (int)_model.AccountType;
    PasswordBox.Text = _model.GetPassword();
    EncryptionCombo.SelectedIndex = (int)_model.Encryption;
    _syncing = false;
    UpdatePanels();
    // Neither refresh is awaited. Both methods catch and log their own exceptions, so the
    // constructor never waits on the network or the service lookup.
    RefreshGraphStatusAsync();
    RefreshServiceHintAsync();
  }
  // shows a hint when the background service cannot use the interactive sign-in
  private async Task RefreshServiceHintAsync()
  {
    // the processor, and with it the service, does not exist in the demo
    if (Program.IsScreenshotMode) return;
    try
    {
      var exe = AppManager.GetProcessorExePath();

      // looking up the service can take a while, so it runs off the UI thread
      var service = await Task.Run(() => exe is null ? null : ServiceLocator.Find(exe));
      if (service is null) return;
      if (ExchangeOnlineMail.ServiceCanUseSignIn(service.Account,
        ServiceSetupHelper.GetCurrentAccountName(), Environment.MachineName)) return;

      var account = ServiceLocator.IsLocalSystemAccount(service.Account)
        ? UIStrings.Get("mail_service_account_system") : service.Account;
      ServiceHintText.Text = UIStrings.Format("mail_eo_service_hint", account);
      ServiceHintBar.IsVisible = true;
    }
    catch (Exception ex) { ErrorLog.Write("OPT_EMailPage.RefreshServiceHintAsync()", ex); }
  }

  // the SMTP fields and the Graph status belong to one account type each
  private void UpdatePanels()
  {
    var exchange = _model.AccountType == MailAccountType.ExchangeOnline;
    SmtpPanel.IsVisible = !exchange;
    ExchangeOnlinePanel.IsVisible = exchange;
  }

  private void OnAccountTypeChanged(object? sender, SelectionChangedEventArgs e)
  {
    // SelectedIndex is -1 when the selection is cleared, and casting that to the enum would give
    // an undefined value.
    if (_syncing || AccountTypeCombo.SelectedIndex < 0) return;
    _model.AccountType = (MailAccountType)AccountTypeCombo.SelectedIndex;
    UpdatePanels();
    if (_model.AccountType == MailAccountType.ExchangeOnline) RefreshGraphStatusAsync();
  }

  private void OnPasswordChanged(object? sender, TextChangedEventArgs e)
  {
    if (!_syncing) _model.SetPassword(PasswordBox.Text ?? string.Empty);
  }

  private void OnEncryptionChanged(object? sender, SelectionChangedEventArgs e)
  {
    if (!_syncing && EncryptionCombo.SelectedIndex >= 0)
      _model.Encryption = (MailEncryption)EncryptionCombo.SelectedIndex;
  }

  private async void OnTestClick(object? sender, RoutedEventArgs e)
  {
    var owner = TopLevel.GetTopLevel(this) as Window;
    // Without an owner window no dialog can be shown, so the test is skipped.
    if (owner is null) return;

    var title = UIStrings.Get("mail_test_title");
    var recipient = await MessageDialog.ShowInputAsync(owner, title,
      UIStrings.Get("mail_test_question"), _lastTestAddress);
    // A cancelled or blank input keeps the previous address.
    if (string.IsNullOrWhiteSpace(recipient)) return;
    // This is static, so every instance of the page offers the trimmed address as the default.
    _lastTestAddress = recipient.Trim();

    // the test runs on a copy of the settings, off the UI thread
    var settings = _model.Clone();
    var subject = UIStrings.Format("mail_test_subject", AppData.AppNamePlusVersion);
    var body = UIStrings.Format("mail_test_body", AppData.AppNamePlusVersion);

    try
    {
      await Task.Run(() => MailSender.SendTest(settings, _lastTestAddress, subject, body));

      // a successful test clears a recorded delivery problem
      MailDeliveryStatus.Clear(AppData.Root);
      await MessageDialog.ShowInfoAsync(owner, title, UIStrings.Get("mail_test_ok"));
    }
    catch (Exception ex)
    {
      await MessageDialog.ShowInfoAsync(owner, title,
        UIStrings.Get("mail_test_failed") + Environment.NewLine
        + (ex.InnerException ?? ex).Message);
    }
  }

  /// <summary>
  /// Interactive Graph sign-in, limited by <see cref="SignInTimeout"/>.
  /// </summary>
  private async void OnGraphSignInClick(object? sender, RoutedEventArgs e)
  {
    var eo = _model.ExchangeOnline;
    // The typed address is stored first, because the sign-in can be clicked before the address box
    // has lost focus.
    eo.Username = (ExchangeAddressBox.Text ?? string.Empty).Trim();

    GraphStatusText.Text = UIStrings.Get("mail_graph_signing_in");
    SignInButton.IsEnabled = false;

    try
    {
      var signIn = ExchangeOnlineMail.SignInAsync(eo);
      // The timeout does not cancel the sign-in. The attempt keeps running in the background and
      // its result is discarded.
      if (await Task.WhenAny(signIn, Task.Delay(SignInTimeout)) != signIn)
      {
        // observe a late failure of the abandoned attempt
        signIn.ContinueWith(t => t.Exception, TaskContinuationOptions.OnlyOnFaulted);
        GraphStatusText.Text = UIStrings.Get("mail_graph_sign_in_timeout");
        return;
      }
      // The task has already finished here, so this only unwraps the account or rethrows the
      // failure into the catch below.
      var account = await signIn;

      // the consent can name a different address than the one typed
      eo.Username = account;
      ExchangeAddressBox.Text = account;
      GraphStatusText.Text = UIStrings.Format("mail_graph_signed_in", account);

      // a fresh consent is the fix for a delivery problem that came before it
      MailDeliveryStatus.Clear(AppData.Root);
    }
    catch (Exception ex)
    {
      ErrorLog.Write("OPT_EMailPage.OnGraphSignInClick()", ex);
      GraphStatusText.Text = UIStrings.Format("mail_graph_sign_in_failed",
        (ex.InnerException ?? ex).Message);
    }
    finally
    {
      // This re-enables the button on every path, including the timeout return.
      SignInButton.IsEnabled = true;
    }
  }

  private void OnExchangeAddressLostFocus(object? sender, RoutedEventArgs e)
  {
    _model.ExchangeOnline.Username = (ExchangeAddressBox.Text ?? string.Empty).Trim();
    RefreshGraphStatusAsync();
  }

  private async void OnGraphSignOutClick(object? sender, RoutedEventArgs e)
  {
    try { await ExchangeOnlineMail.SignOutAsync(_model.ExchangeOnline); }
    catch (Exception ex) { ErrorLog.Write("OPT_EMailPage.OnGraphSignOutClick()", ex); }
    // The status is reset even when sign-out threw. In that case the error goes only to the log.
    GraphStatusText.Text = UIStrings.Get("mail_graph_not_signed_in");
  }

  private async Task RefreshGraphStatusAsync()
  {
    var eo = _model.ExchangeOnline;
    try
    {
      // the screenshot must not depend on a token cache the user may or may not have
      bool signedIn = Program.IsScreenshotMode
        ? !string.IsNullOrWhiteSpace(eo.Username)
        : _model.AccountType == MailAccountType.ExchangeOnline
          && await ExchangeOnlineMail.IsSignedInAsync(eo);

      GraphStatusText.Text = signedIn
        ? UIStrings.Format("mail_graph_signed_in", eo.Username.Trim())
        : UIStrings.Get("mail_graph_not_signed_in");
    }
    catch (Exception ex)
    {
      ErrorLog.Write("OPT_EMailPage.RefreshGraphStatusAsync()", ex);
    }
  }
}
