using System;

namespace PrisaRel;

/// <summary>
/// Customer-visible product and setup identity.
/// </summary>
public static class AppInfo
{
    public const string AppName = "Automatic ZUGFeRD Generator";
    public const string Publisher = "Ixvidex Software";

    public const int MajorVersion = 1;

    public const string LicenseAppName = "Automatic ZUGFeRD Generator 1";

        public const string DataFolderName = "Automatic ZUGFeRD Generator 1";
    public const string RegistryPath = @"SOFTWARE\Ixvidex Software\Automatic ZUGFeRD Generator";
    public const string SingleInstanceMutex = @"Local\AutomaticZugferdGenerator_SingleInstance";

    /// <summary>
    /// Primary product language for this brand variant: true =
    /// English customer-facing product texts; false = German.
    /// </summary>
    public const bool EnglishProductSite = false;
    public const string SupportEmail = "info@ixvidex-software.example";

    public const string AgreementVersion = "1.1 vom 09.11.2026";

    public const string AgreementUrl = "https://www.ixvidex-software.example/downloads/azg-auftragsverarbeitung.pdf";

    public const string ExchangeClientId = "YOUR_ENTRA_CLIENT_ID";

    public const string ProcessorExeName = "AZGProcessor.exe";

    /// <summary>Program name in the published version list.</summary>
    public const string ProgramName = "AutomaticZugferdGenerator";

    /// <summary>Subfolder of the data root for logs and diagnostics.</summary>
    public const string OutFolderName = "Logs";

    /// <summary>UI / ingestion feeder executable.</summary>
    public const string UiExeName = "AutomaticZugferdGenerator.exe";

    public const string ServiceDescription = "Automatic ZUGFeRD Generator - Verarbeitung im Hintergrund / background processing";

    public static string Version
    {
        get
        {
            var v = typeof(AppInfo).Assembly.GetName().Version;
            return v is null ? "1.0.0" : $"{v.Major}.{v.Minor}.{v.Build}";
        }
    }

    /// <summary>Customer-visible product name + version.</summary>
    public static string AppNamePlusVersion => $"Automatic ZUGFeRD Generator " + Version;
}
