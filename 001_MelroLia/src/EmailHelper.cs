/*
 * Resolves the address for an email send task, trying three sources in order: a CSV lookup keyed
 * by a placeholder value, the invoice seller's address when enabled, then a caller-supplied
 * fallback. The chosen source comes back through an out parameter and can be turned into a
 * localized log suffix. Only a configured CSV path that does not exist sets an error. Otherwise an
 * empty result means no source produced an address.
 */
using CsvHelper;
using CsvHelper.Configuration;
using System;
using System.Globalization;
using System.IO;

namespace MelroLia
{
    public static class EmailHelper
    {
        public enum RecipientSource
        {
            None,
            Csv,
            Invoice,
            Fallback
        }

        /// <summary>
        /// Error is set only when a CSV path is configured but missing. With a blank path the CSV
        /// step simply finds nothing and the fallbacks run.
        /// </summary>
        public static string ResolveCsvRecipient(TaskSettingsSendEmail taskSettings, string resolvedPlaceholderValue, string resolvedFallbackAddress, out RecipientSource source, out string error)
        {
            source = RecipientSource.None;
            error = string.Empty;

            string csvPath = Watcher.ExpandPath(taskSettings.RecipientCSVFilePath);
            if (!string.IsNullOrWhiteSpace(taskSettings.RecipientCSVFilePath) && !File.Exists(csvPath))
            {
                error = string.Format(SharedGlobalStrings.ResourceManager.GetString("CSV_File_Not_Found_SkipEmail", SharedGlobalStrings.Culture) ?? "CSV recipient file not found \"{0}\". Sending skipped.", taskSettings.RecipientCSVFilePath);
                return string.Empty;
            }

            string fromCsv = GetRecipientEmailAddressByCSV(taskSettings, resolvedPlaceholderValue);
            if (!string.IsNullOrWhiteSpace(fromCsv))
            {
                source = RecipientSource.Csv;
                return fromCsv.Trim();
            }

            if (taskSettings.RecipientCSVFallbackToInvoice)
            {
                string fromInvoice = InvoicePropertyReader.Instance.GetSellerFallbackEmailAddress();
                if (!string.IsNullOrWhiteSpace(fromInvoice))
                {
                    source = RecipientSource.Invoice;
                    return fromInvoice.Trim();
                }
            }

            // A null or whitespace-only fallback ends with an empty string, source None and no
            // error.
            string fallback = (resolvedFallbackAddress ?? string.Empty).Trim();
            if (fallback.Length > 0)
            {
                source = RecipientSource.Fallback;
                return fallback;
            }

            return string.Empty;
        }

        /// <summary>
        /// Only Fallback and Invoice produce text, e.g. Fallback gives a leading space, the
        /// resource text or the key itself if none exists, and "!". Csv and None give an empty
        /// string.
        /// </summary>
        public static string GetRecipientSourceSuffix(RecipientSource source)
        {
            string log = null;
            switch (source)
            {
                case RecipientSource.Fallback:
                    log = "SentToFallbackAddress";
                    break;
                case RecipientSource.Invoice:
                    log = "SentToInvoiceEmailAddress";
                    break;
            }
            if (log == null) return string.Empty;
            return " " + (SharedGlobalStrings.ResourceManager.GetString(log, SharedGlobalStrings.Culture) ?? log) + "!";
        }

        public static string GetRecipientEmailAddressByCSV(TaskSettingsSendEmail taskSettings, string resolvedPlaceholderValue)
        {
            string csvPath = Watcher.ExpandPath(taskSettings.RecipientCSVFilePath);
            if (string.IsNullOrWhiteSpace(csvPath) || !File.Exists(csvPath)) return string.Empty;
            // Both sides are lowercased with the current culture, so matching ignores case.
            string lookupValue = (resolvedPlaceholderValue ?? string.Empty).ToLower();

            // FileShare.ReadWrite lets the file be read while another process still has it open
            // for writing.
            using (FileStream fs = new FileStream(csvPath, FileMode.Open, FileAccess.Read, FileShare.ReadWrite))
            {
                using (StreamReader sr = new StreamReader(fs))
                {
                    // The delimiter comes from the task settings, else the culture's list
                    // separator, else ";". With no header record the first row is searched too.
                    // The null handlers stop malformed rows from throwing here, which leaves the
                    // null checks below to catch short rows.
                    using (CsvReader csv = new CsvReader(sr, new CsvConfiguration(AppData.OriginalCulture)
                    {
                        Delimiter = !string.IsNullOrEmpty(taskSettings.RecipientCSVDelimiter) ? taskSettings.RecipientCSVDelimiter : AppData.OriginalCulture?.TextInfo.ListSeparator ?? ";",
                        HasHeaderRecord = false,
                        BadDataFound = null,
                        MissingFieldFound = null
                    }, false))
                    {
                        while (csv.Read())
                        {
                            // Column indices in the settings are 1-based, so index 1 reads field
                            // 0.
                            string field = csv.GetField(taskSettings.RecipientCSVIndexPlaceholder-1);
                            if (field == null) throw new Exception(SharedGlobalStrings.Wrong_recipientCSVIndexPlaceholder);
                            if (field.ToLower().Equals(lookupValue))
                            {
                                string result = csv.GetField(taskSettings.RecipientCSVIndexEmailAddress-1);
                                if (result == null) throw new Exception(SharedGlobalStrings.Wrong_recipientCSVIndexPlaceholder);
                                // The first matching row wins. The value is returned untrimmed,
                                // and ResolveCsvRecipient trims it.
                                return result;
                            }
                        }
                        return string.Empty;
                    }
                }
            }
        }

    }
}
