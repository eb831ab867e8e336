/*
 * Collects a service name, account and password, checks them, and then either registers the
 * processor service or only updates its logon credentials on a background thread, reporting the
 * outcome. The public constructor fills in the default service name and the current account for
 * full setup. ForCredentialsUpdate builds credentials mode with the name fixed, and with the
 * account fixed when one is supplied. Two readonly flags set at construction choose the helper
 * call, the texts shown and which fields SetBusy enables again. The dialog closes with true only
 * after the success message is acknowledged, and with false on Cancel.
 */
using AutomaticZugferdGenerator.Localization;
using AutomaticZugferdGenerator.Services;
using PrisaRel;
using Avalonia.Controls;
using Avalonia.Interactivity;
using Avalonia.Media;
using System.Threading.Tasks;

namespace AutomaticZugferdGenerator.Views
{
    /// <summary>Dialog that registers the processor service under the given account.</summary>
    public partial class ServiceSetupWindow : Window
    {
        /// <summary>
        /// True only in credentials mode: it picks UpdateServiceCredentials over SetUpService,
        /// skips the executable check and keeps the service name box disabled.
        /// </summary>
        private readonly bool _credentialsMode;
        /// <summary>
        /// True only when credentials mode received a non-empty account, so SetBusy(false) does not
        /// unlock a fixed account after a run.
        /// </summary>
        private readonly bool _accountLocked;

        public ServiceSetupWindow()
        {
            InitializeComponent();
            ServiceNameBox.Text = ServiceSetupHelper.ServiceName;
            AccountBox.Text = ServiceSetupHelper.GetCurrentAccountName();
        }

        /// <summary>Dialog that only updates the stored logon credentials of the already-registered processor
        /// service (no SCM registration); the service name and the account are fixed.</summary>
        private ServiceSetupWindow(string serviceName, string account)
        {
            InitializeComponent();
            _credentialsMode = true;
            Title = UIStrings.Get("service.credentialsTitle");
            DescriptionText.Text = UIStrings.Get("service.credentialsDescription");
            SetupButton.Content = UIStrings.Get("service.credentialsButton");
            ServiceNameBox.Text = serviceName;
            ServiceNameBox.IsEnabled = false;
            AccountBox.Text = account;
            // An empty account, including a null mapped at the factory, leaves the box editable so
            // one can be typed.
            _accountLocked = account.Length > 0;
            AccountBox.IsEnabled = !_accountLocked;
            AccountHintText.IsVisible = false;
        }

        /// <summary>
        /// A null account is turned into an empty string here, so the constructor's Length check
        /// cannot throw.
        /// </summary>
        public static ServiceSetupWindow ForCredentialsUpdate(string serviceName, string account)
            => new ServiceSetupWindow(serviceName, account ?? string.Empty);

        private async void OnSetupClick(object? sender, RoutedEventArgs e)
        {
            // Name and account are trimmed, but the password is taken as typed, so its spaces
            // count.
            string serviceName = ServiceNameBox.Text?.Trim() ?? string.Empty;
            string account = AccountBox.Text?.Trim() ?? string.Empty;
            string password = PasswordBox.Text ?? string.Empty;

            if (serviceName.Length == 0 || account.Length == 0 || password.Length == 0)
            {
                ShowStatus(UIStrings.Get("service.fieldsRequired"));
                return;
            }

            string exePath = AppManager.GetProcessorExePath();
            // Only full setup checks the processor executable; a credentials update passes no
            // executable path.
            if (!_credentialsMode && !ServiceSetupHelper.IsProcessorExeRunnable(exePath))
            {
                ShowStatus(UIStrings.Get("service.notExecutable"));
                return;
            }

            string dialogTitle = UIStrings.Get(_credentialsMode ? "service.credentialsTitle" : "service.setupTitle");
            // Hides the message from an earlier attempt before the new run starts.
            StatusText.IsVisible = false;
            SetBusy(true);
            try
            {
                // The helper runs off the UI thread so the window stays responsive, and its out
                // value is discarded; only the outcome drives the messages.
                ServiceSetupOutcome outcome = await Task.Run(() =>
                {
                    return _credentialsMode
                        ? ServiceSetupHelper.UpdateServiceCredentials(serviceName, account, password, out _)
                        : ServiceSetupHelper.SetUpService(serviceName, account, password,
                            exePath, AppData.Root, out _);
                });

                switch (outcome)
                {
                    case ServiceSetupOutcome.Success:
                        break;
                    case ServiceSetupOutcome.Cancelled:
                        // Cancel gives no message, and the dialog stays open with its fields
                        // re-enabled by the finally block.
                        return;
                    case ServiceSetupOutcome.InvalidCredentials:
                        ShowStatus(UIStrings.Get(_credentialsMode
                            ? "service.invalidCredentials" : "service.invalidCredentialsOrRight"));
                        return;
                    case ServiceSetupOutcome.SystemUnsupported:
                        ShowStatus(UIStrings.Get("service.unsupported"));
                        return;
                    case ServiceSetupOutcome.NotRegistered:
                        ShowStatus(UIStrings.Get("service.notRegistered"));
                        return;
                    // Any other outcome is reported as access denied.
                    default:
                        ShowStatus(UIStrings.Get("service.accessDenied"));
                        return;
                }

                await MessageDialog.ShowInfoAsync(this, dialogTitle,
                    UIStrings.Format(_credentialsMode ? "service.credentialsSuccess" : "service.success", serviceName));
                // The finally block still runs SetBusy(false) after this close.
                Close(true);
            }
            finally
            {
                SetBusy(false);
            }
        }

        private void OnCancelClick(object? sender, RoutedEventArgs e) => Close(false);

        private void ShowStatus(string message)
        {
            StatusText.Text = message;
            StatusText.IsVisible = true;
        }

        private void SetBusy(bool busy)
        {
            BusyBar.IsVisible = busy;
            SetupButton.IsEnabled = !busy;
            CancelButton.IsEnabled = !busy;
            // For example, in credentials mode with account "svc", only the password and the
            // buttons become enabled again.
            ServiceNameBox.IsEnabled = !busy && !_credentialsMode;
            AccountBox.IsEnabled = !busy && !_accountLocked;
            PasswordBox.IsEnabled = !busy;
        }
    }
}
