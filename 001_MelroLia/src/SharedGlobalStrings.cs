/*
 * Exposes named localized texts as static read-only properties, each resolved at call time through
 * the class's ResourceManager with resourceCulture, plus a key-based lookup in SharedStrings for
 * callers holding a key string. Every property passes its own name as the resource key and returns
 * whatever GetString yields, so a key absent from the resources surfaces as null.
 * SharedStrings.Get reads the same ResourceManager but with the Culture property, and instead of
 * null it returns the key itself, or an empty string for a null or empty key. No lookup result is
 * cached here; each access repeats the resource query.
 */
using System.Resources;

namespace MelroLia
{
    public partial class SharedGlobalStrings
    {
        /// <summary>
        /// Every property below follows the same shape: an internal static getter with no setter
        /// and no backing field, so the text is looked up anew on each read and reflects whatever
        /// culture resourceCulture holds at that moment.
        /// </summary>
        internal static string Success
        {
            // GetString searches the resource set for the given culture, then its parent cultures,
            // then the neutral resources; if resourceCulture is null it uses the calling thread's
            // current UI culture. A key found nowhere yields null, which this getter hands
            // straight to the caller.
            get => ResourceManager.GetString("Success", resourceCulture);
        }

        /// <summary>
        /// Key matching is exact and case-sensitive unless the ResourceManager's IgnoreCase is
        /// true, so "Error" and "error" would be different entries.
        /// </summary>
        internal static string Error
        {
            get => ResourceManager.GetString("Error", resourceCulture);
        }

        internal static string Warning
        {
            get => ResourceManager.GetString("Warning", resourceCulture);
        }

        internal static string Information
        {
            get => ResourceManager.GetString("Information", resourceCulture);
        }

        /// <summary>
        /// GetString throws MissingManifestResourceException when no usable resource set exists for
        /// the culture or its fallbacks, and InvalidOperationException when the entry under the key
        /// is not a string; neither is caught here, so such failures reach whoever reads the
        /// property.
        /// </summary>
        internal static string LoadImageError
        {
            get => ResourceManager.GetString("LoadImageError", resourceCulture);
        }

        internal static string UnknownError
        {
            get => ResourceManager.GetString("UnknownError", resourceCulture);
        }

        internal static string Invalid_CompanyObjectClass
        {
            get => ResourceManager.GetString("Invalid_CompanyObjectClass", resourceCulture);
        }

        internal static string Please_Login
        {
            get => ResourceManager.GetString("Please_Login", resourceCulture);
        }

        internal static string User_Not_Found
        {
            get => ResourceManager.GetString("User_Not_Found", resourceCulture);
        }

        internal static string User_No_Role
        {
            get => ResourceManager.GetString("User_No_Role", resourceCulture);
        }

        internal static string Login_Admin_Denied
        {
            get => ResourceManager.GetString("Login_Admin_Denied", resourceCulture);
        }

        internal static string Login_No_Permission
        {
            get => ResourceManager.GetString("Login_No_Permission", resourceCulture);
        }

        /// <summary>
        /// The property name and the key literal are independent: renaming the property leaves the
        /// lookup working, but changing the literal without changing the resource entry turns the
        /// result into null.
        /// </summary>
        internal static string Login_ConfigUrl_Not_Set
        {
            get => ResourceManager.GetString("Login_ConfigUrl_Not_Set", resourceCulture);
        }

        internal static string Login_License_Not_Found
        {
            get => ResourceManager.GetString("Login_License_Not_Found", resourceCulture);
        }

        internal static string Login_License_Not_Valid
        {
            get => ResourceManager.GetString("Login_License_Not_Valid", resourceCulture);
        }

        internal static string Login_Error_UnableToSetSessionId
        {
            get => ResourceManager.GetString("Login_Error_UnableToSetSessionId", resourceCulture);
        }

        internal static string Login_Error_UnableToGetDatabaseConnectionData
        {
            get => ResourceManager.GetString("Login_Error_UnableToGetDatabaseConnectionData", resourceCulture);
        }

        internal static string Login_Error_UnableToRetrieveUserFromDb
        {
            get => ResourceManager.GetString("Login_Error_UnableToRetrieveUserFromDb", resourceCulture);
        }

        internal static string Login_Error_UnableToRetrieveCompanyFromDb
        {
            get => ResourceManager.GetString("Login_Error_UnableToRetrieveCompanyFromDb", resourceCulture);
        }

        internal static string User_Or_Password_Wrong
        {
            get => ResourceManager.GetString("User_Or_Password_Wrong", resourceCulture);
        }

        internal static string Logout_Error_UnableToRetrieveUser
        {
            get => ResourceManager.GetString("Logout_Error_UnableToRetrieveUser", resourceCulture);
        }

        internal static string UsernameOrPasswordEmpty
        {
            get => ResourceManager.GetString("UsernameOrPasswordEmpty", resourceCulture);
        }

        internal static string NoRows
        {
            get => ResourceManager.GetString("NoRows", resourceCulture);
        }

        /// <summary>
        /// Because the properties are internal, code outside this assembly cannot reach them and
        /// must go through SharedStrings.Get with the key text instead, for example
        /// Get("Shutdown").
        /// </summary>
        internal static string Shutdown
        {
            get => ResourceManager.GetString("Shutdown", resourceCulture);
        }

        internal static string Error75_Password_Resets
        {
            get => ResourceManager.GetString("Error75_Password_Resets", resourceCulture);
        }

        internal static string SessionExpired
        {
            get => ResourceManager.GetString("SessionExpired", resourceCulture);
        }

        internal static string Error2752_Connection_Timeout
        {
            get => ResourceManager.GetString("Error2752_Connection_Timeout", resourceCulture);
        }

        internal static string SocketError
        {
            get => ResourceManager.GetString("SocketError", resourceCulture);
        }

        internal static string Ok
        {
            get => ResourceManager.GetString("Ok", resourceCulture);
        }

        internal static string Cancel
        {
            get => ResourceManager.GetString("Cancel", resourceCulture);
        }

        internal static string DatabaseGeneralError
        {
            get => ResourceManager.GetString("DatabaseGeneralError", resourceCulture);
        }

        internal static string Error_Deleting_DataInUseError
        {
            get => ResourceManager.GetString("Error_Deleting_DataInUseError", resourceCulture);
        }

        internal static string Error_Deleting_DataInUseTemplateError
        {
            get => ResourceManager.GetString("Error_Deleting_DataInUseTemplateError", resourceCulture);
        }

        internal static string ProcessNotFound
        {
            get => ResourceManager.GetString("ProcessNotFound", resourceCulture);
        }

        internal static string ProcessResultError
        {
            get => ResourceManager.GetString("ProcessResultError", resourceCulture);
        }

        internal static string Error_Deleting_DataInUsePriceListProductError
        {
            get => ResourceManager.GetString("Error_Deleting_DataInUsePriceListProductError", resourceCulture);
        }

        internal static string Error_Deleting_DataInUseSettings
        {
            get => ResourceManager.GetString("Error_Deleting_DataInUseSettings", resourceCulture);
        }

        internal static string Error_Deleting_DataInUseSettingsCAD
        {
            get => ResourceManager.GetString("Error_Deleting_DataInUseSettingsCAD", resourceCulture);
        }

        internal static string Error_Deleting_DataInUseNumberCircle
        {
            get => ResourceManager.GetString("Error_Deleting_DataInUseNumberCircle", resourceCulture);
        }

        internal static string Confirmation
        {
            get => ResourceManager.GetString("Confirmation", resourceCulture);
        }

        internal static string SomeDataCouldntBeSyncedIntoWOCIface
        {
            get => ResourceManager.GetString("SomeDataCouldntBeSyncedIntoWOCIface", resourceCulture);
        }

        internal static string PowerCloudIsUnreachableError
        {
            get => ResourceManager.GetString("PowerCloudIsUnreachableError", resourceCulture);
        }

        internal static string TransmitEmail
        {
            get => ResourceManager.GetString("TransmitEmail", resourceCulture);
        }

        internal static string Nothing_To_Transmit_Warning
        {
            get => ResourceManager.GetString("Nothing_To_Transmit_Warning", resourceCulture);
        }

        internal static string Error71_Agreement_Mail_Connection_Timeout
        {
            get => ResourceManager.GetString("Error71_Agreement_Mail_Connection_Timeout", resourceCulture);
        }

        internal static string MailSentAt
        {
            get => ResourceManager.GetString("MailSentAt", resourceCulture);
        }

        /// <summary>
        /// Inside SharedGlobalStrings this property named System hides the System namespace for
        /// unqualified names, so any namespace reference added to this class must be written as
        /// global::System.
        /// </summary>
        internal static string System
        {
            get => ResourceManager.GetString("System", resourceCulture);
        }

        internal static string Network
        {
            get => ResourceManager.GetString("Network", resourceCulture);
        }

        internal static string Printer
        {
            get => ResourceManager.GetString("Printer", resourceCulture);
        }

        internal static string UnexpectedErrorHint
        {
            get => ResourceManager.GetString("UnexpectedErrorHint", resourceCulture);
        }

        internal static string TimeOut
        {
            get => ResourceManager.GetString("TimeOut", resourceCulture);
        }

        internal static string UnexpectedErrorOccurred
        {
            get => ResourceManager.GetString("UnexpectedErrorOccurred", resourceCulture);
        }

        internal static string UnexpectedErrorOccurredDetailsIn
        {
            get => ResourceManager.GetString("UnexpectedErrorOccurredDetailsIn", resourceCulture);
        }

        internal static string UnexpectedErrorTitle
        {
            get => ResourceManager.GetString("UnexpectedErrorTitle", resourceCulture);
        }

        internal static string About
        {
            get => ResourceManager.GetString("About", resourceCulture);
        }

        internal static string MessageSystemDateOffset
        {
            get => ResourceManager.GetString("MessageSystemDateOffset", resourceCulture);
        }

        internal static string Error_Module_Not_Activated
        {
            get => ResourceManager.GetString("Error_Module_Not_Activated", resourceCulture);
        }

        /// <summary>
        /// The Technology_Data_Installer entries are plain lookups like the rest; nothing in this
        /// class ties them together or fixes the order in which they are shown.
        /// </summary>
        internal static string Technology_Data_Installer_CheckingForMergeNecessity
        {
            get => ResourceManager.GetString("Technology_Data_Installer_CheckingForMergeNecessity", resourceCulture);
        }

        internal static string Technology_Data_Installer_NameOfOriginalUser
        {
            get => ResourceManager.GetString("Technology_Data_Installer_NameOfOriginalUser", resourceCulture);
        }

        internal static string Technology_Data_Installer_DownloadAndExtract
        {
            get => ResourceManager.GetString("Technology_Data_Installer_DownloadAndExtract", resourceCulture);
        }

        internal static string Technology_Data_Installer_NoMergeNecessary
        {
            get => ResourceManager.GetString("Technology_Data_Installer_NoMergeNecessary", resourceCulture);
        }

        internal static string Technology_Data_Installer_ImportingData
        {
            get => ResourceManager.GetString("Technology_Data_Installer_ImportingData", resourceCulture);
        }

        internal static string Technology_Data_Installer_InitiatingImport
        {
            get => ResourceManager.GetString("Technology_Data_Installer_InitiatingImport", resourceCulture);
        }

        /// <summary>
        /// The key literal keeps the spelling ImportNotSucessful exactly; the lookup depends on it
        /// matching the resource name, so changing the spelling on one side only makes this getter
        /// return null.
        /// </summary>
        internal static string Technology_Data_Installer_ImportNotSucessfulSelectAnotherZipfile
        {
            get => ResourceManager.GetString("Technology_Data_Installer_ImportNotSucessfulSelectAnotherZipfile", resourceCulture);
        }

        internal static string Technology_Data_Installer_UpdatingVersionNumberInCompanySetup
        {
            get => ResourceManager.GetString("Technology_Data_Installer_UpdatingVersionNumberInCompanySetup", resourceCulture);
        }

        internal static string UpdateCheck_RequestError
        {
            get => ResourceManager.GetString("UpdateCheck_RequestError", resourceCulture);
        }

        internal static string UpdateCheck_HttpError
        {
            get => ResourceManager.GetString("UpdateCheck_HttpError", resourceCulture);
        }

        internal static string UpdateCheck_UpdateAvailableTitle
        {
            get => ResourceManager.GetString("UpdateCheck_UpdateAvailableTitle", resourceCulture);
        }

        internal static string UpdateCheck_NoUpdateAvailableMessage
        {
            get => ResourceManager.GetString("UpdateCheck_NoUpdateAvailableMessage", resourceCulture);
        }

        internal static string TypeClean_Dialog_Caption
        {
            get => ResourceManager.GetString("TypeClean_Dialog_Caption", resourceCulture);
        }

        /// <summary>
        /// The text is returned unformatted; if the entry contains composite-format placeholders,
        /// filling them is left to the caller, for example through string.Format with the culture
        /// the text was read for.
        /// </summary>
        internal static string LicensingWizardPage_ValidationFailedErrorMessageFormat
        {
            get => ResourceManager.GetString("LicensingWizardPage_ValidationFailedErrorMessageFormat", resourceCulture);
        }

        internal static string LicensingWizardPage_ActivationFailedErrorMessageFormat
        {
            get => ResourceManager.GetString("LicensingWizardPage_ActivationFailedErrorMessageFormat", resourceCulture);
        }

        internal static string LicensingWizardPage_From
        {
            get => ResourceManager.GetString("LicensingWizardPage_From", resourceCulture);
        }

        internal static string LicensingWizardPage_FirstName
        {
            get => ResourceManager.GetString("LicensingWizardPage_FirstName", resourceCulture);
        }

        internal static string LicensingWizardPage_LastName
        {
            get => ResourceManager.GetString("LicensingWizardPage_LastName", resourceCulture);
        }

        internal static string LicensingWizardPage_Company
        {
            get => ResourceManager.GetString("LicensingWizardPage_Company", resourceCulture);
        }

        internal static string LicensingWizardPage_EMail
        {
            get => ResourceManager.GetString("LicensingWizardPage_EMail", resourceCulture);
        }

        /// <summary>
        /// LicensingWizardPage_Departement, like every key here, must match the resource name
        /// letter for letter, including this spelling.
        /// </summary>
        internal static string LicensingWizardPage_Departement
        {
            get => ResourceManager.GetString("LicensingWizardPage_Departement", resourceCulture);
        }

        internal static string AccessDeniedExceptionMessage
        {
            get => ResourceManager.GetString("AccessDeniedExceptionMessage", resourceCulture);
        }

        /// <summary>
        /// The three ConsolePointerDisplayLengthUnit entries are independent lookups; choosing
        /// among millimeter, inch and pixel happens outside this class.
        /// </summary>
        internal static string ConsolePointerDisplayLengthUnitMillimeter
        {
            get => ResourceManager.GetString("ConsolePointerDisplayLengthUnitMillimeter", resourceCulture);
        }

        internal static string ConsolePointerDisplayLengthUnitInch
        {
            get => ResourceManager.GetString("ConsolePointerDisplayLengthUnitInch", resourceCulture);
        }

        internal static string ConsolePointerDisplayLengthUnitPixel
        {
            get => ResourceManager.GetString("ConsolePointerDisplayLengthUnitPixel", resourceCulture);
        }

        internal static string SaveAndClose
        {
            get => ResourceManager.GetString("SaveAndClose", resourceCulture);
        }

        /// <summary>
        /// Among the properties here, TimeSpan_Display has entries for day and year only; a key
        /// such as TimeSpan_Display_Month passed to SharedStrings.Get would come back as that key
        /// text unchanged if the resources lack it.
        /// </summary>
        internal static string TimeSpan_Display_Day
        {
            get => ResourceManager.GetString("TimeSpan_Display_Day", resourceCulture);
        }

        internal static string TimeSpan_Display_Year
        {
            get => ResourceManager.GetString("TimeSpan_Display_Year", resourceCulture);
        }

        internal static string UnableToOpenUrl_Message
        {
            get => ResourceManager.GetString("UnableToOpenUrl_Message", resourceCulture);
        }

        internal static string Column
        {
            get => ResourceManager.GetString("Column", resourceCulture);
        }

        internal static string Column_Value
        {
            get => ResourceManager.GetString("Column_Value", resourceCulture);
        }

        internal static string Column_NewValue
        {
            get => ResourceManager.GetString("Column_NewValue", resourceCulture);
        }

        /// <summary>
        /// Adding a text means adding both an entry in the resources and a property here with the
        /// same key; a property whose key has no entry compiles fine and returns null at run time.
        /// </summary>
        internal static string Column_SimulatedNewValue
        {
            get => ResourceManager.GetString("Column_SimulatedNewValue", resourceCulture);
        }
    }

    /// <summary>
    /// Gives access by key string, so callers can resolve keys chosen at run time, and the result
    /// is never null.
    /// </summary>
    public static class SharedStrings
    {
        /// <summary>
        /// Returns string.Empty for a null or empty key, the localized text when the key resolves,
        /// and otherwise the key itself. Example: Get("Ok") yields the entry stored under Ok,
        /// Get("NotAKey") yields "NotAKey", and Get(null) yields "".
        /// </summary>
        public static string Get(string key)
        {
            // Checked before the lookup because ResourceManager.GetString throws
            // ArgumentNullException for a null name; an empty key also stops here and never
            // reaches the resources.
            if (string.IsNullOrEmpty(key))
            {
                return string.Empty;
            }
            // Uses the Culture property rather than the resourceCulture field that the properties
            // read. The ?? fallback covers only a missing entry; a non-string entry or a missing
            // resource set still throws from GetString.
            return SharedGlobalStrings.ResourceManager.GetString(key, SharedGlobalStrings.Culture) ?? key;
        }
    }
}
