/*
 * Runs a three-page licence registration wizard: page 0 takes a key, page 1 offers a manual
 * licence-file download, and page 2 shows the result. OnNext acts according to ActivePage. On the
 * key page it cleans the key, writes it to disk and asks the shared AZGLManager instance to reload
 * licences with a forced server refresh. A valid licence leads to success. Some rejection reasons
 * lead to the download page with a URL built from the key hash, and the rest lead to failure.
 */
using AutomaticZugferdGenerator.Services;
using PelmeLor_;
using PrisaRel;
using Decryption;
using Decryption.Version4;
using System;
using System.IO;
using System.Linq;
using System.Text;
using System.Text.Json;
using AutomaticZugferdGenerator.Localization;
using CommunityToolkit.Mvvm.ComponentModel;
using static PelmeLor_.dje_zLLAJE49MRS9T59YNTQT7TGK3NX3Y4H423A_ejd;

namespace AutomaticZugferdGenerator.ViewModels;

//Zeigt die Eintragungsseite an

public partial class RegistrationViewModel : ViewModelBase
{
    /// <summary>
    /// Page index: 0 is key entry, 1 is manual download, 2 is the result; on 2 or any other value,
    /// OnNext does nothing.
    /// </summary>
    [ObservableProperty] private int _activePage;
    [ObservableProperty] private string _licenseKey = string.Empty;
    [ObservableProperty] private string _licenseFileUrl = string.Empty;
    [ObservableProperty] private string _statusMessage = string.Empty;
    [ObservableProperty] private string _nextButtonText = UIStrings.Get(dje_zB3AFXAQL_ejd(308869964));
    [ObservableProperty] private bool _isSuccess;
    [ObservableProperty] private bool _backButtonVisible;

    public RegistrationViewModel()
    {
    }

    /// <summary>
    /// Only ShowSuccess sets this, and this class never resets it to false.
    /// </summary>
    public bool RegistrationSuccessful { get; private set; }

    /// <summary>The folder the licence file goes into (manual installation).</summary>
    public string AppDataPath => AppData.LicenseFolder;

    public void OnNext()
    {
        if (ActivePage == 0)
            ProcessKeyPage();
        else if (ActivePage == 1)
            ProcessLicenseFilePage();
    }

    /// <summary>
    /// Both the download page and a failed result return to key entry, and the typed key stays in
    /// LicenseKey.
    /// </summary>
    public void OnBack()
    {
        SetPage(0);
    }

    public void RetryDownload()
    {
        AZGLManager.Instance.ReadLicenseFilesAndNotify(AppData.LicenseFolder, true);
        // If the licence is still not valid, the page and status message stay unchanged.
        if (AZGLManager.Instance.Valid)
            ShowSuccess();
    }

    public void OpenAppDataFolder()
    {
        if (Directory.Exists(AppData.LicenseFolder))
            AppData.OpenPath(AppData.LicenseFolder);
    }

    public void OpenLicenseUrl()
    {
        if (LicenseFileUrl.Length > 0)
            AppData.OpenUrl(LicenseFileUrl);
    }

    public void OpenOrderPage()
    {
        AppData.OpenUrl(AppData.OrderUrl);
    }

    private void ProcessKeyPage()
    {
        // Keeps only letters and digits, so "AB-12 cd" becomes "AB12cd"; if nothing remains, the
        // method returns without changing page or message.
        var key = new string(LicenseKey.Where(char.IsLetterOrDigit).ToArray());
        if (string.IsNullOrWhiteSpace(key)) return;

        try
        {
            Directory.CreateDirectory(AppData.LicenseFolder);
            var licensePath = Path.Combine(AppData.LicenseFolder, dje_zB3AFXAQL_ejd(308869983));
            //lizenz möglichst sicher auf die platte schreiben
            File.WriteAllText(licensePath + dje_zB3AFXAQL_ejd(308869793), key, new UTF8Encoding(false));
            File.Move(licensePath + dje_zB3AFXAQL_ejd(308869793), licensePath, true);
        }
        catch (Exception ex)
        {
            // Any disk error goes straight to a failed result page showing the exception message.
            ErrorLog.Write(dje_zB3AFXAQL_ejd(308869820), ex);
            IsSuccess = false;
            StatusMessage = ex.Message;
            SetPage(2);
            return;
        }

        //lizenzen neu laden
        var lm = AZGLManager.Instance;
        // The reload happens after the write so that the new key file is read.
        lm.ReadLicenseFilesAndNotify(AppData.LicenseFolder, forceServerRefresh: true);
        if (lm.Valid)
        {
            ShowSuccess();
            return;
        }
        //nachricht erstellen und ggf. den download für die Lizenz angeignen 
        LogRejection(lm);
        if (RegistrationMessages.GetNeedsManualDownloadPage(lm.LastRejectReason))
        {
            var hash = HashProvider.GetLicenseKeyHash(key);
            // The whole URL is lowercased, including the hash and both fixed parts.
            LicenseFileUrl = (dje_zB3AFXAQL_ejd(308869788) + hash + dje_zB3AFXAQL_ejd(308869824)).ToLowerInvariant();
            SetPage(1);
            return;
        }

        ShowFailure(lm);
    }

    private void ProcessLicenseFilePage()
    {
        var lm = AZGLManager.Instance;
        lm.ReadLicenseFilesAndNotify(AppData.LicenseFolder, forceServerRefresh: true);
        if (lm.Valid)
        {
            ShowSuccess();
            return;
        }

        LogRejection(lm);
        ShowFailure(lm);
    }

    //die sache wird richtig angezeigt(valid)
    private void ShowSuccess()
    {
        IsSuccess = true;
        StatusMessage = UIStrings.Get(dje_zB3AFXAQL_ejd(308869844));
        RegistrationSuccessful = true;
        SetPage(2);
    }

    //die anzeige wenn was schief gelaufen ist
    private void ShowFailure(AZGLManager lm)
    {
        IsSuccess = false;
        StatusMessage = RegistrationMessages.GetFailureText(lm.LastRejectReason, lm.LastRejectDate);
        SetPage(2);
    }

    private static void LogRejection(AZGLManager lm)
    {
        ErrorLog.Write(LicenseDisplay.GetRejectLogText(lm.LastRejectReason, lm.LastRejectDate, lm.LastServerStatusCode), null);
    }

    /// <summary>
    /// Callers set IsSuccess before calling this, because back-button visibility reads it: it is
    /// shown on page 1 and on a failed page 2, and hidden on page 0 and after success.
    /// </summary>
    private void SetPage(int page)
    {
        ActivePage = page;
        // Page 2 gets its own button text, while pages 0 and 1 share the default one.
        NextButtonText = UIStrings.Get(page == 2 ? dje_zB3AFXAQL_ejd(308869681) : dje_zB3AFXAQL_ejd(308869964));
        BackButtonVisible = page == 1 || (page == 2 && !IsSuccess);
    }
}
