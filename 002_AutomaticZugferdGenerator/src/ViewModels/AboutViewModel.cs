using AutomaticZugferdGenerator.Localization;
using AutomaticZugferdGenerator.Services;
using MelroLia;
using PrisaRel;
using CommunityToolkit.Mvvm.ComponentModel;
using CommunityToolkit.Mvvm.Input;
using AppData = AutomaticZugferdGenerator.Services.AppData;

namespace AutomaticZugferdGenerator.ViewModels;

public partial class AboutViewModel : ViewModelBase
{
    [ObservableProperty]
    private string _registrationStatus = string.Empty;

    [ObservableProperty]
    private bool _showRegisterButton;

    public AboutViewModel()
    {
        RefreshRegistrationStatus();
    }

    public string WindowTitle => UIStrings.Get(Keys.TabAbout);

    public string ProductName => AppData.ProductName;

    public string VersionText => AppData.Version;

    /// <summary>
    /// The year comes from the local clock on each read.
    /// </summary>
    public string CopyrightText => UIStrings.Format(Keys.AboutCopyrightFormat, DateTime.Now.Year);

    public void RefreshRegistrationStatus()
    {
        try
        {
            AZGLManager manager = AZGLManager.Instance;
            // An invalid manager shows the invalid-status text with the last rejection reason and
            // date appended, and offers registration.
            if (manager.Valid)
            {
                RegistrationStatus = UIStrings.Get(manager.IsPurchased ? Keys.AboutLicensePro : Keys.AboutLicenseFree);
                // The register button is offered only while the license is not purchased.
                ShowRegisterButton = !manager.IsPurchased;
            }
            else
            {
                RegistrationStatus = RegistrationMessages.AppendShortReason(UIStrings.Get(Keys.RegisterStatusInvalid), manager.LastRejectReason, manager.LastRejectDate);
                ShowRegisterButton = true;
            }
        }
        catch (Exception ex)
        {
            // Any failure still leaves a way to register.
            RegistrationStatus = ex.Message;
            ShowRegisterButton = true;
        }
    }

    public string ValidationPackagesText
    {
        get
        {
            try
            {
                ValidationEngine engine = ValidationEngine.Instance;
                if (!engine.IsAvailable)
                {
                    return UIStrings.Get(Keys.AboutValidationUnavailable);
                }

                // Each package becomes one "Name: Version" line, joined by newlines.
                return string.Join("\n", engine.Catalog.Versions.Packages.Select(p => p.Name + ": " + p.Version));
            }
            catch (Exception ex)
            {
                return ex.Message;
            }
        }
    }

    [RelayCommand]
    private void OpenProductPage()
    {
        AppData.OpenUrl(AppData.ProductUrl);
    }

    [RelayCommand]
    private void OpenSupportPage()
    {
        AppData.OpenUrl(AppData.SupportUrl);
    }

    [RelayCommand]
    private void OpenOtherProductsPage()
    {
        AppData.OpenUrl(AppData.OtherProductsUrl);
    }

    [RelayCommand]
    private void OpenThirdPartyNotices()
    {
        string noticePath = Path.Combine(AppContext.BaseDirectory, "THIRD-PARTY-NOTICES.md");
        // If the file is absent, nothing happens and no error is shown.
        if (File.Exists(noticePath))
        {
            AppData.OpenPath(noticePath);
        }
    }
}
