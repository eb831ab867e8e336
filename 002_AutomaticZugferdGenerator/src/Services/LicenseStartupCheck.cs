using AutomaticZugferdGenerator.Views;
using PrisaRel;

namespace AutomaticZugferdGenerator.Services;

/// <summary>
/// Shows the demo state once at startup. While the demo period is active
/// only the remaining days are shown; after expiry the registration dialog
/// follows and the application closes when it is still not licensed.
/// </summary>
public static class LicenseStartupCheck
{
    private static bool _done;

    public static async Task RunIfPendingAsync(MainWindow? owner)
    {
        if (_done || Program.IsScreenshotMode) return;
        _done = true;

        try
        {
            AZGLManager lm = AZGLManager.Instance;
            if (lm.IsPurchased) return;

            int days = lm.DemoDaysRemaining(DateTime.Now);
            if (days > 0)
            {
                await MessageDialog.ShowInfoAsync(owner,
                    "Info",
                    Localization.UIStrings.Format("Info_RegNotValid_DemoPeriod", days));
                return;
            }

            await MessageDialog.ShowInfoAsync(owner,
                "Info",
                Localization.UIStrings.Get("Lbl_StartupDemoExpired"));

            var dlg = new RegistrationWindow
            {
                DataContext = new ViewModels.RegistrationViewModel()
            };
            await dlg.ShowDialog<bool>(owner!);

            if (!lm.IsValidOrInDemoPeriod(DateTime.Now))
            {
                if (Avalonia.Application.Current?.ApplicationLifetime
                    is Avalonia.Controls.ApplicationLifetimes.IClassicDesktopStyleApplicationLifetime life)
                    life.Shutdown();
            }
        }
        catch (Exception ex)
        {
            ErrorLog.Write("LicenseStartupCheck.RunIfPendingAsync", ex);
        }
    }
}
