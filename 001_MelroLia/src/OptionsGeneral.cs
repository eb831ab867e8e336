/*
 * Holds the general application options and fills them with defaults when built. The constructor
 * derives two defaults from the machine: start-with-Windows from an environment variable, and
 * language from the installed UI culture. The Language setter turns two specific inputs into the
 * same two language codes that GetSystemLanguage can return.
 */
using System;
using System.Linq;
using PrisaRel;

namespace MelroLia
{
    public class OptionsGeneral
    {
        private string language;

        public OptionsGeneral()
        {
            // Theme, HideTutorialsButton and PasswordStorageMode are not set here, so they keep
            // their type defaults.
            StartWithWindows = GetDefaultStartWithWindows();
            StartToTray = false;
            MinimizeToTray = true;
            CloseToTray = true;
            Language = GetSystemLanguage();
            CentrallyManagedProfileFile = string.Empty;
            AllowEditingOfCentrallyManagedProfileFile = false;
        }

        public string Language
        {
            get => language;
            set
            {
                // Two specific inputs are mapped to the two codes GetSystemLanguage uses. Any
                // other value is stored as given, and null becomes empty, so the getter never
                // returns null after construction.
                if (value == dje_zT4FDWNJ2LGM6Y7KLQ3JSGDZ9W3XUN9667S_ejd.dje_zUDCQ73NU_ejd(1760354513))
                {
                    language = dje_zT4FDWNJ2LGM6Y7KLQ3JSGDZ9W3XUN9667S_ejd.dje_zUDCQ73NU_ejd(1760341050);
                }
                else if (value == dje_zT4FDWNJ2LGM6Y7KLQ3JSGDZ9W3XUN9667S_ejd.dje_zUDCQ73NU_ejd(1760354531))
                {
                    language = dje_zT4FDWNJ2LGM6Y7KLQ3JSGDZ9W3XUN9667S_ejd.dje_zUDCQ73NU_ejd(1760341037);
                }
                else
                {
                    language = value ?? string.Empty;
                }
            }
        }
        
        public AppTheme Theme { get; set; }
        public bool StartWithWindows { get; set; }
        public bool StartToTray { get; set; }
        public bool MinimizeToTray { get; set; }
        public bool CloseToTray { get; set; }
        public bool HideTutorialsButton { get; set; }
        public string CentrallyManagedProfileFile { get; set; }
        public bool AllowEditingOfCentrallyManagedProfileFile { get; set; }
        public PasswordStorageMode PasswordStorageMode { get; set; }

        /// <summary>
        /// Returns true when the variable is absent or its value does not begin with either of two
        /// prefixes. Returns false only on a prefix match.
        /// </summary>
        private static bool GetDefaultStartWithWindows()
        {
            try
            {
                if (!Environment.GetEnvironmentVariables().Contains(dje_zT4FDWNJ2LGM6Y7KLQ3JSGDZ9W3XUN9667S_ejd.dje_zUDCQ73NU_ejd(1760354541)))
                {
                    return true;
                }

                // A value shorter than three characters makes Substring throw; the catch below
                // then returns true.
                string processName = Environment.GetEnvironmentVariable(dje_zT4FDWNJ2LGM6Y7KLQ3JSGDZ9W3XUN9667S_ejd.dje_zUDCQ73NU_ejd(1760354541)).ToUpper().Substring(0, 3);

                if (processName == dje_zT4FDWNJ2LGM6Y7KLQ3JSGDZ9W3XUN9667S_ejd.dje_zUDCQ73NU_ejd(1760355075)
                    || processName == dje_zT4FDWNJ2LGM6Y7KLQ3JSGDZ9W3XUN9667S_ejd.dje_zUDCQ73NU_ejd(1760355081))
                {
                    return false;
                }

                return true;
            }
            catch
            {
                return true;
            }
        }

        /// <summary>
        /// Compares the culture's two-letter code to the first code, ignoring case. A match returns
        /// that code and anything else returns the second; an exception is logged and the first
        /// code is returned.
        /// </summary>
        public static string GetSystemLanguage()
        {
            try
            {
                return System.Globalization.CultureInfo.InstalledUICulture.TwoLetterISOLanguageName.Equals(dje_zT4FDWNJ2LGM6Y7KLQ3JSGDZ9W3XUN9667S_ejd.dje_zUDCQ73NU_ejd(1760341050), StringComparison.OrdinalIgnoreCase) ? dje_zT4FDWNJ2LGM6Y7KLQ3JSGDZ9W3XUN9667S_ejd.dje_zUDCQ73NU_ejd(1760341050) : dje_zT4FDWNJ2LGM6Y7KLQ3JSGDZ9W3XUN9667S_ejd.dje_zUDCQ73NU_ejd(1760341037);
            }
            catch (Exception ex)
            {
                ErrorLog.Instance.Add(new ErrorLogItem(ex, string.Empty));
                return dje_zT4FDWNJ2LGM6Y7KLQ3JSGDZ9W3XUN9667S_ejd.dje_zUDCQ73NU_ejd(1760341050);
            }
        }
    }
}
