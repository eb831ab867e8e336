using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Text;

namespace MelroLia
    {
    /// <summary>
    /// Entscheidet anhand der extrahierten Rechnungsdaten und der Automatisierungseinstellungen, ob und
    /// wie die Rechnung per SEPA überwiesen wird – und errechnet den Zahlbetrag (Skontoabzug, Ausführungsdatum).
    /// Jede Entscheidung gegen eine Zahlung wird mit einer für den Anwender bestimmten Begründung erklärt.
    /// </summary>
    public static class SepaPaymentPlanner
        {
        // Rechnungsarten, die nicht per SEPA überwiesen werden.
        private static readonly HashSet<int> CreditNoteTypeCodes = new HashSet<int> {
            81, 83, 261, 262, 296, 308, 381, 396, 420, 458, 532,
            };

        // Zahlungsarten, bei denen die Rechnung nicht per SEPA überwiesen wird.
        private static readonly HashSet<int> DirektzahlungsCodes = new HashSet<int> { 3, 31, 49, 59 };

        // Weitere Zahlungsarten, bei denen die Rechnung nicht per SEPA überwiesen wird.
        private static readonly HashSet<int> UeberweisungAndereArtCodes = new HashSet<int> {
            10, 20, 21, 22, 23, 24, 25, 26, 48, 54, 55, 57, 68, 97,
            };

        /// <summary>Plant die Zahlung einer Rechnung. Ein nicht automatisch zahlbarer Fall ergibt
        /// einen <see cref="SepaPlan"/> mit Begründung.</summary>
        public static SepaPlan Plan(SepaInvoiceData invoice, SepaPlanSettings settings, DateTime processingDate)
            {
            if (invoice == null) throw new ArgumentNullException(nameof(invoice));
            if (settings == null) throw new ArgumentNullException(nameof(settings));

            Boolean simplify = settings.ReplaceSpecialCharacters;

            // 0. Gutschriften werden nicht überwiesen.
            if (CreditNoteTypeCodes.Contains(invoice.TypeCode)) return SepaPlan.Skip(SharedGlobalStrings.SepaSkipCreditNote());

            // 1. Zahlungsarten, die keine Überweisung auslösen.
            Int32? code = invoice.PaymentMeansCode;
            if (code.HasValue)
                {
                Int32 meansCode = code.Value;
                if (DirektzahlungsCodes.Contains(meansCode)) return SepaPlan.Skip("Zahlung per Scheck oder in bar – eine Rechnung mit dieser Zahlungsart wird nicht per SEPA gezahlt.");
                if (UeberweisungAndereArtCodes.Contains(meansCode)) return SepaPlan.Skip(String.Format("Zahlungsart „{0}“ (Überweisung auf andere Art) ist ohne praktische Bedeutung für SEPA – die Rechnung wird nicht automatisch gezahlt.", String.IsNullOrWhiteSpace(invoice.PaymentMeansDescription) ? meansCode.ToString(CultureInfo.InvariantCulture) : invoice.PaymentMeansDescription));
                }


            // 2. Rechnung die nicht in Euro ausgestellt ist.
            String currency = (invoice.Currency ?? String.Empty).Trim().ToUpperInvariant();
            if (currency.Length > 0 && currency != "EUR") return SepaPlan.Skip(String.Format("Rechnung ist nicht in Euro ausgestellt (Währung „{0}“) – SEPA kann nur in Euro zahlen.", currency));

            // Zahlbetrag: fälliger Betrag, sonst Gesamtbetrag der Rechnung.
            Decimal? amount = invoice.DuePayableAmount ?? invoice.GrandTotalAmount;
            if (!amount.HasValue || amount.Value <= 0m) return SepaPlan.Skip("Rechnungsbetrag ist gleich hoch oder kleiner als Null.");

            Decimal amount_ = Math.Round(amount.Value, 2, MidpointRounding.AwayFromZero); // auf volle Cent runden

            if (amount_ > 999999999.99m) return SepaPlan.PostponePay(String.Format("Rechnungsbetrag ({0} EUR) übersteigt den SEPA-Höchstbetrag – die Rechnung muss manuell gezahlt werden.", amount_.ToString("N2", CultureInfo.CurrentCulture)));

            // 3. Bankverbindung (IBAN) des Gläubigers.
            String iban = SepaAccount.NormalizeIban(invoice.PayeeIban);
            if (iban.Length == 0) return SepaPlan.PostponePay("Keine Bankverbindung auf der Rechnung – die richtige Bankverbindung des Gläubigers ist unbekannt.");
            if (!SepaAccount.IsValidIban(iban)) return SepaPlan.PostponePay(String.Format("IBAN „{0}“ ist unzulässig (Länge oder Prüfsumme) – sie würde von der Bank abgelehnt.", invoice.PayeeIban?.Trim()));

            // 4. Keine Zahlung an das eigene Bankkonto.
            if (String.Equals(SepaAccount.NormalizeIban(settings.Debtor?.Iban), iban, StringComparison.Ordinal)) return SepaPlan.PostponePay(String.Format("Zahlung an das eigene Bankkonto (IBAN {0}, Bankgebühren, Kreditkartenabbuchung ...) ist technisch unmöglich und muss manuell gezahlt werden.", SepaAccount.FormatIban(iban)));

            // 5. Name des Gläubigers
            String creditorName = SepaText.CleanText(PreferFirst(invoice.PayeeAccountName, invoice.PayeeName, invoice.SellerName), SepaText.MaxNameLength, simplify);
            if (creditorName.Length == 0) return SepaPlan.PostponePay("Kein Name des Gläubigers auf der Rechnung angegeben – die Zahlung kann nicht ausgeführt werden.");

            // 6. Außerhalb des EWR ansässige Gläubiger → BIC und Anschrift erforderlich, sonst wird nicht gezahlt
            String bic = SepaAccount.IsValidBic(invoice.PayeeBic) ? SepaAccount.NormalizeBic(invoice.PayeeBic) : String.Empty;
            String creditorCountry = SepaAccount.GetCountry(iban);
            String creditorStreet = String.Empty, creditorPostCode = String.Empty, creditorTown = String.Empty, creditorCountryName = String.Empty;
            if (!SepaAccount.IsEeaCountry(creditorCountry))
                {
                if (bic.Length == 0) return SepaPlan.PostponePay(String.Format("Kein Bank-SWIFT/BIC auf der Rechnung zur Erreichbarkeit der Auslands-IBAN-Bankverbindung aus dem Nicht-EWR-Land „{0}“ angegeben.", creditorCountry));

                creditorTown = SepaText.CleanText(invoice.SellerTown, 35, simplify);
                creditorCountryName = (invoice.SellerCountry ?? String.Empty).Trim().ToUpperInvariant();

                if (creditorTown.Length == 0 || creditorCountryName.Length != 2 || !creditorCountryName.All(c => c is >= 'A' and <= 'Z')) return SepaPlan.PostponePay(String.Format("Kein maschinell auswertbarer Sitz des Nicht-EWR-Lieferanten (Ort und Ländercode) auf der Rechnung angegeben zur Erreichbarkeit der Auslands-IBAN-Bankverbindung aus dem Nicht-EWR-Land „{0}“.", creditorCountry));

                creditorStreet = SepaText.CleanText(invoice.SellerStreet, 70, simplify);
                creditorPostCode = SepaText.CleanText(invoice.SellerPostCode, 16, simplify);
                }

            // Ausführungsdatum: Fälligkeit abzüglich Vorlauf in Geschäftstagen, frühestens der nächste
            // Geschäftstag. „Sofort ausführen“ führt am nächsten Geschäftstag aus.
            Int32 businessDays = Math.Max(0, settings.BusinessDaysBeforeDueDate);
            DateTime today = TargetCalendar.NextAfter(processingDate);
            Boolean sofort = settings.ExecutionMode == TaskSettingsSepaCreditTransfer.ExecutionModes.Immediately;

            DateTime executionDate = today;

            if (!sofort && invoice.DueDate.HasValue)
                {
                DateTime gewuenscht = TargetCalendar.SubtractBusinessDays(invoice.DueDate.Value, businessDays);
                if (gewuenscht > today) executionDate = gewuenscht;
                }

            Int32 discountLeadDays = sofort ? 1 : businessDays;

            // 8. Skonto: es gilt der höchste Abzug, dessen Stichtag (Rechnungsdatum + Frist, abzüglich
            //    Vorlauf in Geschäftstagen) noch erreichbar ist. Die Zahlung wird dann zum Stichtag ausgeführt.
            Decimal discountAmount = 0m, discountPercent = 0m;

            if (settings.UseCashDiscount && invoice.InvoiceDate.HasValue && invoice.CashDiscounts != null)
                {
                foreach (SepaCashDiscount discount in invoice.CashDiscounts)
                    {
                    if (discount == null || discount.Days <= 0 || discount.Percent <= 0m || discount.Percent >= 100m) continue;

                    DateTime rechnungsdatum = invoice.InvoiceDate.Value.Date;
                    DateTime discountDate = TargetCalendar.SubtractBusinessDays(rechnungsdatum.AddDays(discount.Days), discountLeadDays);

                    if (discountDate < today) continue; // Stichtag nicht mehr erreichbar.

                    Decimal basisdatum = discount.BasisAmount ?? 0m;

                    if (basisdatum <= 0m) basisdatum = amount_;

                    Decimal berechtigterAbzug = Math.Round(basisdatum * discount.Percent / 100m, 2, MidpointRounding.AwayFromZero);

                    if (berechtigterAbzug <= 0m || berechtigterAbzug >= amount_ || berechtigterAbzug <= discountAmount) continue;

                    discountAmount = berechtigterAbzug;
                    discountPercent = discount.Percent;
                    executionDate = sofort ? today : discountDate;
                    }
                }

            Decimal payment = amount_ - discountAmount;

            // 7. Zahlungsverweis
            String remittance = PreferFirst(settings.RemittanceInformation, invoice.PaymentReference);

            if (remittance.Length == 0) remittance = invoice.InvoiceDate.HasValue
                    ? String.Format(CultureInfo.InvariantCulture, SharedGlobalStrings.SepaInvoiceReferenceWithDate(), invoice.InvoiceId?.Trim(), invoice.InvoiceDate.Value)
                    : String.Format(CultureInfo.InvariantCulture, SharedGlobalStrings.SepaInvoiceReference(), invoice.InvoiceId?.Trim());

            String reference = discountAmount > 0m ? String.Format(SharedGlobalStrings.SepaCashDiscountReference(), discountPercent.ToString("0.##", CultureInfo.CurrentCulture), discountAmount.ToString("N2", CultureInfo.CurrentCulture)) : String.Empty;

            var payment_ = new SepaPayment
                {
                ExecutionDate = executionDate,
                Debtor = settings.Debtor,
                CreditorName = creditorName,
                CreditorIban = iban,
                CreditorBic = bic,
                CreditorStreet = creditorStreet,
                CreditorPostCode = creditorPostCode,
                CreditorTown = creditorTown,
                CreditorCountry = creditorCountryName,
                Amount = payment,
                EndToEndId = SepaText.CleanReference(invoice.InvoiceId, SepaText.MaxReferenceLength),
                RemittanceInformation = BuildReference(remittance, reference, simplify),
                };

            return new SepaPlan
                {
                Outcome = SepaPlan.Outcomes.Pay,
                Payment = payment_,
                CashDiscountAmount = discountAmount,
                CashDiscountPercent = discountPercent,
                };
            }

        /// <summary>Kurzbeschreibung einer geplanten Zahlung (Betrag, Gläubiger, Ausführungsdatum, ggf. Skonto).</summary>
        public static String FormatSummary(SepaPlan plan)
            {
            if (plan?.Payment == null) return String.Empty;
            String amount = plan.Payment.Amount.ToString("N2", CultureInfo.CurrentCulture);
            String date = plan.Payment.ExecutionDate.ToString("d", CultureInfo.CurrentCulture);

            if (plan.CashDiscountAmount > 0m) return String.Format(SharedGlobalStrings.SepaSummaryWithCashDiscount(), amount, plan.Payment.CreditorName, date, plan.CashDiscountAmount.ToString("N2", CultureInfo.CurrentCulture));
            return String.Format(SharedGlobalStrings.SepaSummary(), amount, plan.Payment.CreditorName, date);
            }

        /// <summary>Verwendungszweck aus freiem Text und Skontovermerk, höchstens 140 Zeichen.
        /// Der Skontovermerk bleibt immer erhalten; der freie Text wird bei Bedarf gekürzt.</summary>
        private static String BuildReference(String freeText, String discount, Boolean simplify)
            {
            String reference = SepaText.CleanText(discount, SepaText.MaxRemittanceLength, simplify);
            if (reference.Length == 0) return SepaText.CleanText(freeText, SepaText.MaxRemittanceLength, simplify);

            String head = SepaText.CleanText(freeText, Math.Max(0, SepaText.MaxRemittanceLength - reference.Length - 2), simplify);
            return head.Length > 0 ? head + ", " + reference : reference;
            }

        /// <summary>Erster nicht leere Text der Liste (getrimmt), sonst eine leere Zeichenkette.</summary>
        private static String PreferFirst(params String[] values) => values.FirstOrDefault(value => !String.IsNullOrWhiteSpace(value))?.Trim() ?? String.Empty;
        }


    /// <summary>Register der ausgelösten SEPA-Zahlungen in einer tabulatorgetrennten Textdatei.
    /// </summary>
    public sealed class SepaPaymentRegister
        {
        /// <summary>Dateiname des Registers.</summary>
        public const String cFileName = "SepaZahlungsregister.txt";

        /// <summary>Dateipfad des Registers.</summary>
        public String FilePath => this.path;

        /// <summary>Dateipfad des Registers.</summary>
        private readonly String path;

        /// <summary>Legt ein Register für die angegebene Datei an.</summary>
        public SepaPaymentRegister(String path) => this.path = path;

        /// <summary>Sperre für Zugriffe auf die Registerdatei.</summary>
        private static readonly Object SyncRoot = new Object();

        /// <summary>Register im Anwendungsdatenverzeichnis.</summary>
        public static SepaPaymentRegister Current => new SepaPaymentRegister(AppData.GetAppDataPath(SepaPaymentRegister.cFileName));

        /// <summary>Sucht einen Eintrag des Registers nach dem Eindeutigkeitsschlüssel; bei mehreren
        /// Einträgen gilt der letzte. Gibt <c>true</c>, wenn ein Eintrag gefunden wurde, sonst <c>false</c>.</summary>
        public Boolean TryGet(String key, out SepaPaymentRegister.Entry entry)
            {
            entry = null;

            if (String.IsNullOrWhiteSpace(key)) return false;

            String key_ = SepaPaymentRegister.Sanitize(key);

            lock (SyncRoot)
                {
                if (!File.Exists(path)) return false;

                foreach (String line in File.ReadLines(path, Encoding.UTF8))
                    {
                    if (line.Length == 0 || line[0] == '#') continue;

                    String[] fields = line.Split('\t');

                    if (fields.Length >= 5 && fields[0] == key_)
                        {
                        entry = new SepaPaymentRegister.Entry
                            {
                            Key = fields[0],
                            RegisteredAt = ParseDate(fields[1], "yyyy-MM-dd HH:mm:ss"),
                            ExecutionDate = ParseDate(fields[2], "yyyy-MM-dd"),
                            Amount = Decimal.TryParse(fields[3], NumberStyles.Number, CultureInfo.InvariantCulture, out Decimal amount) ? amount : 0m,
                            FilePath = fields[4],
                            };
                        }
                    }
                }

            return entry != null;
            }

        /// <summary>Hängt einen Eintrag am Ende des Registers an und schreibt ihn auf den Datenträger.</summary>
        public void Add(SepaPaymentRegister.Entry entry)
            {
            if (entry == null || String.IsNullOrWhiteSpace(entry.Key))
                {
                throw new ArgumentException("Der Eintrag hat keinen Schlüssel.", nameof(entry));
                }

            String output = "\t";
            String data = String.Join(output, Sanitize(entry.Key), entry.RegisteredAt.ToString("yyyy-MM-dd HH:mm:ss", CultureInfo.InvariantCulture), entry.ExecutionDate.ToString("yyyy-MM-dd", CultureInfo.InvariantCulture), entry.Amount.ToString("0.00", CultureInfo.InvariantCulture), Sanitize(entry.FilePath)) + "\n";
            lock (SyncRoot)
                {
                String directory = Path.GetDirectoryName(path);

                if (!String.IsNullOrEmpty(directory)) Directory.CreateDirectory(directory);

                if (!File.Exists(path)) data = "# Schlüssel\tRegistriert\tAusführung\tBetrag\tDatei\n" + data;
                else if (!SepaPaymentRegister.EndsWithNewLine(path)) data = "\n" + data;

                FileHelper.AppendAllTextFlushed(path, data, new UTF8Encoding(false));
                }
            }

        /// <summary>Wahr, wenn die vorhandene Datei leer ist oder mit einem Zeilenumbruch endet.</summary>
        private static Boolean EndsWithNewLine(String filePath)
            {
            using FileStream stream = new FileStream(filePath, FileMode.Open, FileAccess.Read, FileShare.ReadWrite);

            if (stream.Length == 0)
                {
                return true;
                }

            stream.Seek(-1, SeekOrigin.End);

            return stream.ReadByte() == '\n';
            }

        /// <summary>Bereitet einen Feldwert für die tabulatorgetrennte Datei auf.</summary>
        private static String Sanitize(String value) => (value ?? String.Empty)
            .Replace('\t', ' ')
            .Replace('\r', ' ')
            .Replace('\n', ' ');

        /// <summary>Parst einen Datums-/Zeitwert des Registers; gibt <see cref="DateTime.MinValue"/> zurück, wenn der Wert nicht lesbar ist.</summary>
        private static DateTime ParseDate(String value, String format) => DateTime.TryParseExact(value, format, CultureInfo.InvariantCulture, DateTimeStyles.None, out DateTime result) ? result : DateTime.MinValue;

        /// <summary>Eintrag des Registers.</summary>
        public sealed class Entry
            {
            /// <summary>Eindeutigkeitsschlüssel der Zahlung.</summary>
            public String Key { get; init; } = String.Empty;

            /// <summary>Zeitpunkt der Registrierung.</summary>
            public DateTime RegisteredAt { get; init; }

            /// <summary>Ausführungsdatum der Zahlung.</summary>
            public DateTime ExecutionDate { get; init; }

            /// <summary>Zahlbetrag.</summary>
            public Decimal Amount { get; init; }

            /// <summary>Pfad der zugehörigen Datei.</summary>
            public String FilePath { get; init; } = String.Empty;
            }
        }
}
