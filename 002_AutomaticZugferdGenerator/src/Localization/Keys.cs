namespace AutomaticZugferdGenerator.Localization
{
    /// <summary>Keys of the Windows service page (Options).</summary>
    public static class LocKey
    {
        public const string OpGuideSetupService = "setup-windows-service"; // English slug of the guide
        public const string ServiceAskInternal = "ServiceAskInternal";
        public const string ServiceBroken = "ServiceBroken";
        public const string ServiceBtnInternal = "ServiceBtnInternal";
        public const string ServiceBtnLoginEnter = "ServiceBtnLoginEnter";
        public const string ServiceBtnRemove = "ServiceBtnRemove";
        public const string ServiceConfigMismatch = "ServiceConfigMismatch";
        public const string ServiceConfigOk = "ServiceConfigOk";
        public const string ServiceConfirmRemove = "ServiceConfirmRemove";
        public const string ServiceHintAccount = "ServiceHintAccount";
        public const string ServiceHintAdminAccount = "ServiceHintAdminAccount";
        public const string ServiceHintAutostart = "ServiceHintAutostart";
        public const string ServiceInternal = "ServiceInternal";
        public const string ServiceLastNone = "ServiceLastNone";
        public const string ServiceMisconfigured = "ServiceMisconfigured";
        public const string ServiceNoAccess = "ServiceNoAccess";
        public const string ServiceNoSetupExe = "ServiceNoSetupExe";
        public const string ServiceOffline = "ServiceOffline";
        public const string ServiceOkNoBeat = "ServiceOkNoBeat";
        public const string ServiceOperationFailed = "ServiceOperationFailed";
        public const string ServiceRemoved = "ServiceRemoved";
        public const string ServiceRepaired = "ServiceRepaired";
        public const string ServiceStartDelayed = "ServiceStartDelayed";
        public const string ServiceStartDisabled = "ServiceStartDisabled";
        public const string ServiceStartImmediate = "ServiceStartImmediate";
        public const string ServiceStartManual = "ServiceStartManual";
        public const string ServiceStartRejected = "ServiceStartRejected";
        public const string ServiceStartUnknown = "ServiceStartUnknown";
        public const string ServiceStarted = "ServiceStarted";
        public const string ServiceStatusLine = "ServiceStatusLine";
        public const string ServiceStatusRunning = "ServiceStatusRunning";
        public const string ServiceStatusStopped = "ServiceStatusStopped";
        public const string ServiceStopped = "ServiceStopped";
        public const string ServiceTitle = "ServiceTitle";
        public const string ServiceUntrusted = "ServiceUntrusted";
        public const string ServiceWorking = "ServiceWorking";
    }

    /// <summary>Keys of the About window, the registration status and the column roles.</summary>
    public static class Keys
    {
        public const string AboutCopyrightFormat = "AboutCopyrightFormat";
        public const string AboutLicenseFree = "AboutLicenseFree";
        public const string AboutLicensePro = "AboutLicensePro";
        public const string AboutValidationUnavailable = "AboutValidationUnavailable";
        public const string MapRoleNone = "MapRoleNone";
        public const string RegisterStatusInvalid = "RegisterStatusInvalid";
        public const string TabAbout = "TabAbout";
        public const string MapRoleElementPrefix = "MapRoleElement.";
    }

    /// <summary>Keys of the task pages of the profile settings.</summary>
    public static class UIKeys
    {
        public const string PROFILE_TASK_MOVE_HINT = "PROFILE_TASK_MOVE_HINT";
        public const string PROFILE_TASK_BOTH_HINT = "PROFILE_TASK_BOTH_HINT";
    }

    /// <summary>Keys of the extraction rules (fields of the invoice) that the data extraction page checks.</summary>
    public static class FieldKeys
    {
        public const string CurrencyCode = "CurrencyCode";
        public const string CustomerReference = "CustomerReference";
        public const string DueDate = "DueDate";
        public const string InvoiceDate = "InvoiceDate";
        public const string LeitwegId = "LeitwegId";
        public const string LeitwegIdEmpfaenger = "LeitwegIdEmpfaenger";
        public const string RecipientCountry = "RecipientCountry";
        public const string RecipientName = "RecipientName";
        public const string RecipientVatId = "RecipientVatId";
        public const string SellerName = "SellerName";
        public const string TotalTaxAmount = "TotalTaxAmount";
    }
}
