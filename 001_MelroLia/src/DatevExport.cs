using System;
using System.Globalization;
using System.Text;

namespace MelroLia
{
    /// <summary>
    /// Writes bookings to DATEV booking batch files (format EXTF 700, category 21 "Buchungsstapel"),
    /// one file per month of the document date, and looks up bookings already exported.
    /// </summary>
    public static class DatevExport
    {
        private const string cColumnHeader = "Umsatz (ohne Soll/Haben-Kz);Soll/Haben-Kennzeichen;WKZ Umsatz;Kurs;Basis-Umsatz;WKZ Basis-Umsatz;Konto;Gegenkonto (ohne BU-Schlüssel);BU-Schlüssel;Belegdatum;Belegfeld 1;Belegfeld 2;Skonto;Buchungstext";
        private const int cColumnDocumentDate = 9;
        private const int cColumnDocumentField1 = 10;

        private static Encoding GetEncoding()
        {
            Encoding.RegisterProvider(CodePagesEncodingProvider.Instance);
            return Encoding.GetEncoding(1252);
        }

        /// <summary>File name of the booking batch that holds bookings of the given document date.</summary>
        public static string GetFileName(DateTime documentDate)
        {
            return $"EXTF_Buchungsstapel_{documentDate:yyyy-MM}.csv";
        }

        /// <summary>
        /// BU key (tax key) for a tax rate: 19 % and 7 % as output tax (outgoing invoices) or input tax (incoming invoices); empty otherwise.
        /// </summary>
        public static string GetTaxKeyForRate(decimal taxRate, TaskSettingsDatevExport.Directions direction)
        {
            bool outgoing = direction == TaskSettingsDatevExport.Directions.Outgoing;
            if (taxRate == 19m) return outgoing ? "3" : "9";
            if (taxRate == 7m) return outgoing ? "2" : "8";
            return string.Empty;
        }

        /// <summary>True if the file holds a booking with the document number and document date.</summary>
        public static bool ContainsBooking(string filePath, string documentNumber, DateTime documentDate)
        {
            if (!File.Exists(filePath)) return false;

            string date = documentDate.ToString("ddMM", CultureInfo.InvariantCulture);
            foreach (string line in File.ReadLines(filePath, GetEncoding()).Skip(2))
            {
                List<string> fields = SplitLine(line);
                if (fields.Count > cColumnDocumentField1 && fields[cColumnDocumentDate] == date
                    && string.Equals(fields[cColumnDocumentField1], documentNumber ?? string.Empty, StringComparison.OrdinalIgnoreCase))
                {
                    return true;
                }
            }

            return false;
        }

        /// <summary>
        /// Appends the bookings to the batch of the document date's month in the folder (created with its header if new) and returns its path.
        /// </summary>
        public static string AppendBookings(string folder, DateTime documentDate, OptionsDatev options, List<DatevBookingRow> bookings, DateTime processedDate)
        {
            Directory.CreateDirectory(folder);
            string filePath = Path.Combine(folder, GetFileName(documentDate));
            Encoding encoding = GetEncoding();

            StringBuilder sb = new StringBuilder();
            if (!File.Exists(filePath))
            {
                sb.Append(BuildHeader(documentDate, options, processedDate)).Append("\r\n");
                sb.Append(cColumnHeader).Append("\r\n");
            }
            else
            {
                FileHelper.UpdateBackupCopy(filePath);
            }

            foreach (DatevBookingRow row in bookings)
            {
                sb.Append(string.Join(";", new[]
                {
                    Math.Abs(row.GrossAmount).ToString("0.00", CultureInfo.GetCultureInfo("de-DE")),
                    Quote(row.GrossAmount < 0 ? (row.DebitCredit == "S" ? "H" : "S") : row.DebitCredit),
                    Quote("EUR"), string.Empty, string.Empty, string.Empty,
                    row.Account, row.ContraAccount, Quote(row.TaxKey),
                    row.DocumentDate.ToString("ddMM", CultureInfo.InvariantCulture),
                    Quote(Truncate(row.DocumentField1, 36)), Quote(string.Empty), string.Empty,
                    Quote(Truncate(row.BookingText, 60))
                })).Append("\r\n");
            }

            FileHelper.AppendAllTextFlushed(filePath, sb.ToString(), encoding);
            return filePath;
        }

        private static string BuildHeader(DateTime documentDate, OptionsDatev options, DateTime processedDate)
        {
            int startMonth = Math.Clamp(options.FiscalYearStartMonth, 1, 12);
            int fiscalYear = documentDate.Month >= startMonth ? documentDate.Year : documentDate.Year - 1;
            DateTime monthStart = new DateTime(documentDate.Year, documentDate.Month, 1);

            return string.Join(";", new[]
            {
                Quote("EXTF"), "700", "21", Quote("Buchungsstapel"), "13",
                processedDate.ToString("yyyyMMddHHmmssfff", CultureInfo.InvariantCulture), string.Empty,
                Quote("RE"), Quote(string.Empty), Quote(string.Empty),
                options.ConsultantNumber, options.ClientNumber,
                new DateTime(fiscalYear, startMonth, 1).ToString("yyyyMMdd", CultureInfo.InvariantCulture),
                options.AccountLength.ToString(CultureInfo.InvariantCulture),
                monthStart.ToString("yyyyMMdd", CultureInfo.InvariantCulture),
                monthStart.AddMonths(1).AddDays(-1).ToString("yyyyMMdd", CultureInfo.InvariantCulture),
                Quote("Rechnungen " + documentDate.ToString("yyyy-MM", CultureInfo.InvariantCulture)), Quote(string.Empty),
                "1", "0", "0", Quote("EUR")
            });
        }

        private static string Quote(string value) => "\"" + (value ?? string.Empty).Replace("\"", "\"\"") + "\"";

        private static string Truncate(string value, int maxLength) => value == null ? string.Empty : value.Length <= maxLength ? value : value.Substring(0, maxLength);

        private static List<string> SplitLine(string line)
        {
            List<string> fields = new List<string>();
            StringBuilder field = new StringBuilder();
            bool quoted = false;
            for (int i = 0; i < line.Length; i++)
            {
                char c = line[i];
                if (c == '"')
                {
                    if (quoted && i + 1 < line.Length && line[i + 1] == '"') { field.Append('"'); i++; }
                    else quoted = !quoted;
                }
                else if (c == ';' && !quoted) { fields.Add(field.ToString()); field.Clear(); }
                else field.Append(c);
            }
            fields.Add(field.ToString());
            return fields;
        }
    }
}
