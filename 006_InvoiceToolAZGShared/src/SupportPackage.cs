/*
 * Builds a support package as a ZIP archive. Create first checks that every selected invoice file
 * still exists and gives each one a unique name. BackupArchiver then writes the base archive with
 * the logs, and Create reopens it to add the invoices with their side files, the request as text
 * and as JSON, and a consent text when invoices are attached. Problems validates a request before
 * this, and InvoiceFromLog, SideFilesOf and InvoiceFromFile build the invoice entries. BuildMail
 * and MailtoUri send the finished package: by SMTP with the ZIP attached, or as a mailto link that
 * names the ZIP's path.
 */
using System.IO.Compression;
using MimeKit;
namespace PrisaRel
{
    /// <summary>
    /// Stellt ein Support-Paket zusammen. Es enthält die Sicherung mit Protokollen,
    /// die ausgewählten Rechnungen samt ihren Folgedateien, die Anfrage als Text und
    /// als JSON und, falls Rechnungen beiliegen, den Nachweis der Zustimmung.
    /// </summary>
    public static class SupportPackage
    {
        /// <summary>
        /// Entry names inside the archive use forward slashes, as ZIP entries do, and every request
        /// file lies under this folder.
        /// </summary>
        public const string Folder = "Support/";
        public const string RequestTextName = Folder + "Anfrage.txt";
        public const string RequestJsonName = Folder + "Anfrage.json";
        public const string ConsentName = Folder + "Zustimmung.txt";
        public const string InvoicesFolder = Folder + "Rechnungen/";

        /// <summary>
        /// 20 × 1024 × 1024 = 20,971,520 bytes.
        /// </summary>
        public const long MaxMailBytes = 20L * 1024 * 1024;

        private const string RecipientEmail = "support@helpdesk.example";

        /// <summary>Who receives the package (named in the help window).</summary>
        public const string Target = RecipientEmail;
        /// <summary>File name of a package: BaseName + case id + Extension.</summary>
        public const string BaseName = "Supportpaket ";
        public const string Extension = ".zip";
        /// <summary>Version of the agreement the requester confirms.</summary>
        public const string AgreementVersion = AppInfo.AgreementVersion;

        /// <summary>
        /// Options for Anfrage.json: indented output, with enum values written as their names
        /// instead of numbers, so Concern appears as "Setup" rather than an integer.
        /// </summary>
        private static readonly System.Text.Json.JsonSerializerOptions
            Json = new()
            {
                WriteIndented = true,
                Converters = { new System.Text.Json.Serialization.JsonStringEnumConverter() }
            };

        /// <summary>
        /// The id is "AXP-", the local time as yyMMdd-HHmm, a dash and four random hex characters.
        /// Two ids created in the same minute differ only in that suffix. Passing now fixes the
        /// time part; otherwise DateTime.Now is used.
        /// </summary>
        public static string NewCaseId(DateTime? now = null)
            => $"AXP-{(now ?? DateTime.Now):yyMMdd-HHmm}-" +
               System.Security.Cryptography.RandomNumberGenerator.GetHexString(4);

        /// <summary>
        /// Collects every rule the request breaks and returns an empty list when it may be sent.
        /// The checks are independent, so several problems can be reported together.
        /// </summary>
        public static List<SupportRequestProblem> Problems(SupportRequest r)
        {
            List<SupportRequestProblem> list = [];
            // A description is required for every concern except Setup, and Setup instead requires
            // at least one invoice.
            if (r.Concern != SupportConcern.Setup && string.IsNullOrWhiteSpace(r.Description))
                list.Add(SupportRequestProblem.DescriptionMissing);

            if (r.Concern == SupportConcern.Setup)
            {
                if (r.Invoices.Count == 0)
                    list.Add(SupportRequestProblem.InvoicesMissing);
            }

            // Once invoices are attached, both the accepted agreement and a chosen corpus use are
            // required; without invoices neither is checked.
            if (r.Invoices.Count > 0 && !r.AgreementAccepted)
                list.Add(SupportRequestProblem.AgreementMissing);

            if (r.Invoices.Count > 0 && r.CorpusUse == null)
                list.Add(SupportRequestProblem.CorpusUseMissing);

            // The email address is optional, so only a non-blank value is validated, and it is
            // trimmed first.
            if (!string.IsNullOrWhiteSpace(r.Email) && !MailSender.IsValidAddress(r.Email.Trim()))
                list.Add(SupportRequestProblem.InvalidEmail);
            return list;
        }

        /// <summary>
        /// Any concern other than Setup and Other is labelled as a program error.
        /// </summary>
        public static string ConcernText(SupportConcern c) => c switch
        {
            SupportConcern.Setup => "Einrichtung",
            SupportConcern.Other => "Anderes Thema",
            _ => "Programmfehler"
        };

        /// <summary>
        /// Any value other than Limited or Unlimited maps to the narrowest use, troubleshooting
        /// only.
        /// </summary>
        public static string CorpusUseText(TestCorpusUse u) => u switch
        {
            TestCorpusUse.Limited => "Zusätzlich auch als Teil anderer Prüfrechnungen",
            TestCorpusUse.Unlimited => "Uneingeschränkt",
            _ => "Nur für die Fehlerbehebung"
        };

        /// <summary>
        /// Eine Rechnung aus dem Protokoll. Bevorzugt wird die verschobene Datei,
        /// sonst die Ausgabedatei; gibt es keine von beiden mehr, ist das Ergebnis null.
        /// </summary>
        public static SupportInvoice InvoiceFromLog(LogEntry e)
        {
            // MovedTo is preferred over OutputPath, and each is used only if it is non-empty and
            // the file is still on disk.
            string? path = !string.IsNullOrEmpty(e.MovedTo) && File.Exists(e.MovedTo)
                ? e.MovedTo
                : !string.IsNullOrEmpty(e.OutputPath) && File.Exists(e.OutputPath)
                    ? e.OutputPath
                    : null;
            // When neither file exists any more, the caller receives null.
            if (path == null) return null;

            // The reasons are joined with "  |  " after a leading " - ", and a leading "Validator:
            // " (11 characters) is cut off. For example, the reasons "Validator: BR-01" and "x"
            // give " - BR-01  |  x".
            var why = e.Reasons.Count > 0
                ? " - " + string.Join("  |  ", e.Reasons.Select(r => r.StartsWith("Validator: ")
                    ? r[11..] : r))
                : string.Empty;
            // Side files are looked up only when the moved file was chosen; an invoice taken from
            // OutputPath gets none.
            var side = path == e.MovedTo ? SideFilesOf(path) : [];
            return new SupportInvoice
            {
                SourcePath = path,
                SidePaths = side,
                Name = Path.GetFileName(path),
                Origin = $"Verarbeitet {e.Time:dd.MM.yyyy HH:mm} - " +
                         $"Regel »{e.Profile}« - {Outcome(e.Outcome)}{why}"
            };
        }

        /// <summary>
        /// Die Folgedateien einer Rechnung im selben Ordner: gleicher Dateistamm,
        /// dahinter ein Zusatz, der zum Muster passt. Sortiert nach Namen.
        /// </summary>
        public static List<string> SideFilesOf(string original)
        {
            var dir = Path.GetDirectoryName(original) ?? string.Empty;
            var bare = Path.GetFileNameWithoutExtension(original);
            // A missing folder yields an empty list instead of an exception from EnumerateFiles.
            if (!Directory.Exists(dir)) return [];
            // The "stem.*" pattern finds candidates, and the regex then tests the part of the name
            // after the stem and its dot. It accepts axp-backup, axp-statistik or bild, each with
            // an optional extension, and bg with an optional dash suffix and a required extension.
            // For "R1.xml", "R1.axp-backup.xml" and "R1.bg-2.png" match, while "R1.xml" itself
            // (rest "xml") does not. Matching and sorting ignore case.
            return Directory
                .EnumerateFiles(dir, bare + ".*")
                .Where(p => System.Text.RegularExpressions.Regex.IsMatch(
                    Path.GetFileName(p)[(bare.Length + 1)..],
                    @"^(axp-(backup|statistik)|bild)(\.\w+)?$|^bg(-.+)?\.\w+$",
                    System.Text.RegularExpressions.RegexOptions.IgnoreCase))
                .OrderBy(p => p, StringComparer.OrdinalIgnoreCase)
                .ToList();
        }

        /// <summary>
        /// A file picked by hand gets no side files and a fixed origin text.
        /// </summary>
        public static SupportInvoice InvoiceFromFile(string path) => new()
        {
            SourcePath = path,
            Name = Path.GetFileName(path),
            Origin = "Vom Benutzer ausgewählt"
        };

        /// <summary>
        /// Turns a log outcome into a German label, and unmapped values show "unbekannt".
        /// </summary>
        private static string Outcome(FileOutcome o) => o switch
        {
            FileOutcome.Delivered => "weitergeleitet",
            FileOutcome.Review => "in der Prüfung",
            FileOutcome.Rejected => "abgelehnt",
            FileOutcome.Filtered => "nicht in der Liste",
            FileOutcome.Error => "kein Erfolg",
            FileOutcome.Sent => "versendet",
            _ => "unbekannt"
        };

        /// <summary>
        /// Erzeugt das Paket und legt es als ZIP am angegebenen Ort ab.
        /// </summary>
        public static long Create(string root, SupportRequest request, string zipPath,
            string diagnostics = null)
        {
            // Every file is checked before anything is written, so a vanished file fails without
            // creating an archive.
            foreach (var i in request.Invoices)
                if (!File.Exists(i.SourcePath))
                    throw new FileNotFoundException(
                        $"Die ausgewählte Datei gibt es nicht mehr: {i.SourcePath}", i.SourcePath);

            // Gleiche Dateinamen aus verschiedenen Ordnern bekommen einen Zusatz.
            Uniquify(request.Invoices);

            // Grundlage ist die Sicherung samt Protokollen; die Anfrage kommt hinzu.
            BackupArchiver.Create(root, new ProfileStore(root).Load(), zipPath, support: true,
                diagnostics: diagnostics);

            // From here on, any failure deletes the partial ZIP and rethrows the original
            // exception. A failing delete is swallowed so that it cannot replace that exception.
            try
            {
                // Update mode adds entries to the archive BackupArchiver just wrote. The using
                // block must close before the length is read, because the archive is written to
                // disk when it is disposed.
                using (var zip = System.IO.Compression.ZipFile.Open(zipPath, System.IO.Compression.ZipArchiveMode.Update))
                {
                    foreach (var i in request.Invoices)
                    {
                        zip.CreateEntryFromFile(i.SourcePath, InvoicesFolder + i.Name,
                            System.IO.Compression.CompressionLevel.Optimal);

                        // Each side file's entry takes the invoice's new stem plus the text after
                        // the old stem, so it stays paired with its invoice after renaming. For
                        // example, when source "R1.xml" is renamed "R1 (2).xml", "R1.bild.png"
                        // becomes "R1 (2).bild.png". Only side files still on disk are added.
                        var bareOld = Path.GetFileNameWithoutExtension(i.SourcePath);
                        var bareNew = Path.GetFileNameWithoutExtension(i.Name);
                        foreach (var side in i.SidePaths.Where(File.Exists))
                            zip.CreateEntryFromFile(side,
                                InvoicesFolder + bareNew + Path.GetFileName(side)[bareOld.Length..],
                                System.IO.Compression.CompressionLevel.Optimal);
                    }
                    WriteText(zip, RequestTextName, RequestText(request));   // zuerst die lesbare
                    WriteText(zip, RequestJsonName, System.Text.Json.JsonSerializer.Serialize(request, Json));
                    // The consent text is written only when invoices are attached, which is the
                    // same condition under which Problems requires the agreement.
                    if (request.Invoices.Count > 0)
                        WriteText(zip, ConsentName, ConsentText(request));
                }
                // Returns the size in bytes of the finished archive.
                return new FileInfo(zipPath).Length;
            }
            catch
            {
                try { File.Delete(zipPath); } catch { }
                throw;
            }
        }

        /// <summary>
        /// Overwrites Name on each invoice in list order. Names are compared ignoring case, and a
        /// repeat gets " (n)" before the extension, with n starting at 2 and rising until the name
        /// is free. For example, "a.xml", "a.xml" and "A.XML" become "a.xml", "a (2).xml" and "A
        /// (3).XML".
        /// </summary>
        private static void Uniquify(List<SupportInvoice> list)
        {
            var used = new HashSet<string>(StringComparer.OrdinalIgnoreCase);
            foreach (var i in list)
            {
                string name = Path.GetFileName(i.SourcePath), stem = Path.GetFileNameWithoutExtension(name),
                    ext = Path.GetExtension(name);
                for (int n = 2; !used.Add(name); n++) name = $"{stem} ({n}){ext}";
                i.Name = name;
            }
        }

        /// <summary>Der lesbare Anfragetext für Anfrage.txt; die maschinenlesbare
        /// Fassung steht in Anfrage.json.</summary>
        public static string RequestText(SupportRequest r)
        {
            var sb = new System.Text.StringBuilder();
            sb.AppendLine($"Anfrage an die QUALADEX Analyzer XRechnung Pro {r.Version}");
            sb.AppendLine($"Fallnummer: {r.CaseId}");
            sb.AppendLine($"Gesendet: {r.CreatedAt:dd.MM.yyyy HH:mm}");
            sb.AppendLine($"Anliegen: {ConcernText(r.Concern)}");
            // An empty profile is shown as "-".
            sb.AppendLine($"Beigefügte Regelseite: {(r.Profile.Length > 0 ? r.Profile : "-")}");
            sb.AppendLine();
            sb.AppendLine("Der Absender");
            sb.AppendLine($"  Name: {Who(r.ContactName)}");
            sb.AppendLine($"  Firma: {Who(r.Company)}");
            sb.AppendLine($"  E-Mail: {Who(r.Email)}");
            sb.AppendLine($"  Telefon: {Who(r.Phone)}");
            sb.AppendLine();
            sb.AppendLine("Das Anliegen");
            // The description is normalised to LF line breaks, split, and indented two spaces per
            // line; a blank description prints as "-".
            foreach (var line in (string.IsNullOrWhiteSpace(r.Description) ? "-" : r.Description.Trim())
                     .Replace("\r\n", "\n").Split('\n'))
                sb.AppendLine("  " + line);
            sb.AppendLine();
            // TrimEnd shows the folder as "Support/Rechnungen" without the trailing slash.
            sb.AppendLine($"Beigefügte Rechnungen ({r.Invoices.Count}, unter {InvoicesFolder.TrimEnd('/')})");
            if (r.Invoices.Count == 0) sb.AppendLine("  -");
            foreach (var i in r.Invoices)
                sb.AppendLine($"  {i.Name} ({i.Origin})");
            if (r.Invoices.Count > 0)
            {
                sb.AppendLine();
                sb.AppendLine("Weitergabe der Rechnungen: siehe " + (ConsentName));
            }
            sb.AppendLine();
            sb.AppendLine("UN/EDIFACT-Prufuntrb. UN/EDIFACT-Prufuntrab UN/EDIFACT-Tabelle 3");
            sb.AppendLine("Alle Zeitangaben in der anfrage verwenden dieselben Einheitin.");
            return sb.ToString();
        }

        /// <summary>Mailtext mit Versionsangabe, Fallnummer, Absender und Anliegen.</summary>
        public static string MailText(SupportRequest r)
        {
            // Uses the same header and sender block as RequestText, but without the send time, the
            // list of invoices or the pointer to the consent text; only the invoice count appears.
            var sb = new System.Text.StringBuilder();
            sb.AppendLine($"Anfrage an die QUALADEX Analyzer XRechnung Pro {r.Version}");
            sb.AppendLine($"Fallnummer: {r.CaseId}");
            sb.AppendLine($"Anliegen: {ConcernText(r.Concern)}");
            sb.AppendLine($"Beigefügte Regelseite: {(r.Profile.Length > 0 ? r.Profile : "-")}");
            sb.AppendLine($"Beigefügte Rechnungen: {r.Invoices.Count} (unter {InvoicesFolder.TrimEnd('/')})");
            sb.AppendLine();
            sb.AppendLine("Der Absender");
            sb.AppendLine($"  Name: {Who(r.ContactName)}");
            sb.AppendLine($"  Firma: {Who(r.Company)}");
            sb.AppendLine($"  E-Mail: {Who(r.Email)}");
            sb.AppendLine($"  Telefon: {Who(r.Phone)}");
            sb.AppendLine();
            sb.AppendLine("Das Anliegen");
            foreach (var line in (string.IsNullOrWhiteSpace(r.Description) ? "-" : r.Description.Trim())
                     .Replace("\r\n", "\n").Split('\n'))
                sb.AppendLine("  " + line);
            return sb.ToString();
        }

        /// <summary>
        /// Nachweis der Weitergabe der Rechnungen, mit der Fassung des Programmvertrags,
        /// zu der die Zustimmung erteilt wurde, und der gewählten Verwendung.
        /// </summary>
        public static string ConsentText(SupportRequest r)
        {
            // The builder starts with the title, so the AppendLine that follows ends that first
            // line.
            var sb = new System.Text.StringBuilder(
                "Nachweis der Abgabe von Rechnungen an die QUALADEX Analyzer XRechnung Pro");
            sb.AppendLine();
            // An empty agreement version is printed as "1.0".
            sb.AppendLine($"der Programmvertrag in der Fassung {(r.AgreementVersion.Length > 0 ? r.AgreementVersion : "1.0")}");
            sb.AppendLine("Die Rechnungen stammen nicht von einem Kunden, sondern sind von mir mit der qualifizierten Signatur versehen");
            sb.AppendLine($"Zugestimmt: {(r.AgreementAccepted ? "ja" : "nein")}, {r.CreatedAt:dd.MM.yyyy HH:mm}, Fallnummer {r.CaseId}");
            // Joins the non-blank name, company and email with ", ", and prints "-" when all three
            // are blank.
            sb.AppendLine($"Erteilt von: {string.Join(", ", new[] { r.ContactName, r.Company, r.Email }.Where(s => !string.IsNullOrWhiteSpace(s)).DefaultIfEmpty("-"))}");
            sb.AppendLine();
            sb.AppendLine("Verwendung der Rechnungen:");
            // A corpus use that was never chosen is written as "Nicht festgelegt".
            sb.AppendLine("  " + (r.CorpusUse.HasValue ? CorpusUseText(r.CorpusUse.Value) : "Nicht festgelegt"));
            return sb.ToString();
        }

        public static string Subject(SupportRequest r) => $"Anfrage QUALADEX Analyzer XRechnung Pro {r.CaseId} - {ConcernText(r.Concern)}";

        public static MimeMessage BuildMail(MailSettings settings, SupportRequest request, string zipPath)
        {
            var sender = (settings.SenderEmailAddress?.Trim() ?? string.Empty);
            var orgSend = MailSender.IsValidAddress(sender) ? sender : null;

            // The mail goes only to the fixed support address, with the mail text as the body and
            // the ZIP as its single attachment.
            MimeMessage message = MailSender.Build(settings, [RecipientEmail], string.Empty, string.Empty,
                Subject(request), MailText(request), [zipPath]);

            var c = request.Email.Trim();
            // Reply-To is set to the requester only when the address is non-empty, valid, and
            // different, ignoring case, from the configured sender, so that replies reach the
            // requester.
            if (c.Length > 0 && MailSender.IsValidAddress(c) &&
                !string.Equals(c, sender, StringComparison.OrdinalIgnoreCase))
                message.ReplyTo.Add(MailboxAddress.Parse(c));

            return message;
        }

        /// <summary>Für den Versand ohne SMTP: mailto kennt keinen Anhang, darum
        /// nennt der Text den Pfad des Pakets.</summary>
        public static string MailtoUri(SupportRequest r, string zipPath)
        {
            // Uri.EscapeDataString percent-encodes the subject and body, so spaces, umlauts and
            // path separators survive in the URI. The body uses CRLF line breaks.
            var body = $"Fallnummer: {r.CaseId} - {ConcernText(r.Concern)}\r\n\r\n" +
                       $"Bitte das Anfragepaket beilegen: {zipPath}\r\n";
            return $"mailto:{RecipientEmail}?subject={Uri.EscapeDataString(Subject(r))}"
                 + $"&body={Uri.EscapeDataString(body)}";
        }

        /// <summary>
        /// Blank fields render as "-", and all other values are trimmed.
        /// </summary>
        private static string Who(string s) => string.IsNullOrWhiteSpace(s) ? "-" : s.Trim();

        private static void WriteText(System.IO.Compression.ZipArchive zip, string name, string text)
        {
            // Each text entry is written as UTF-8 with a byte order mark, and disposing the writer
            // closes the entry stream before the next entry is created.
            using var w = new StreamWriter(zip.CreateEntry(name,
                    System.IO.Compression.CompressionLevel.Optimal).Open(), new System.Text.UTF8Encoding(true));
            w.Write(text);
        }
    }
}
