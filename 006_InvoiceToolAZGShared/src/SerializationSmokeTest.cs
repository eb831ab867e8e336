/*
 * Checks that the app's saved settings and record types survive a JSON round trip with their
 * expected keys, and runs self checks of the 8.3 short-name probe, the PDF/A engine and the
 * Exchange Online session. RunAll builds one sample instance per type and passes each through
 * RoundTrip with one shared set of serializer options. It then runs the three self checks. Every
 * check logs one German pass/fail line and adds 0 or 1 to the returned failure count. VerifyPdfA
 * is a separate entry point that converts files supplied by the caller in a throwaway temp folder
 * and counts the ones that do not conform. If the caller omits the log delegate, all output is
 * discarded.
 */
namespace PrisaRel;

// roundtrip and key checks for the serialized shapes;
// catches serialized shape drift before it reaches a user's file

using InvoiceRecognition;
using System.Text.Encodings.Web;
using System.Text.Json;
using System.Text.Json.Serialization;

public static class SerializationSmokeTest
{
    private static readonly JsonSerializerOptions writeOptions =
        new()
        {
            WriteIndented = true,
            Converters = { new JsonStringEnumConverter() },
            Encoder = JavaScriptEncoder.UnsafeRelaxedJsonEscaping,
        };

    /// <summary>
    /// Returns the total number of failed checks, so 0 means everything passed. Each of the eleven
    /// round trips and three self checks adds at most 1, so the result ranges from 0 to 14.
    /// </summary>
    public static int RunAll(Action<string>? log = null)
    {
        // A no-op default lets every helper call log without null checks.
        log ??= _ => { };
        int failed = 0;
        // The expected keys cover only the top level of the profile; the nested task properties
        // are checked only by the round-trip equality.
        failed += RoundTrip(
            "ProcessingProfile",
            BuildProfile(),
            log,
            [
                "Name",
                "SampleFolder",
                "InputFolder",
                "OutputFolder",
                "OutputFormat",
                "TrainingCount",
                "Comment",
                "Locked",
                "LockReason",
                "Tasks",
            ]
        );
        failed += RoundTrip(
            "ExtractionRules",
            BuildRules(),
            log,
            [
                "Name",
                "Fields",
                "Regions",
                "Seller",
                "Buyer",
                "VatFromGrossRounding",
                "Totals",
                "ZeroRateCategory",
                "ZeroRateExemptionReason",
                "Table",
            ]
        );
        // The nested Mail and ExchangeOnline settings are not in the key list, so a renamed mail
        // property is caught only if it breaks round-trip equality.
        failed += RoundTrip(
            "AppOptions",
            new AppOptions
            {
                Language = "en-US",
                Theme = AppTheme.Dark,
                CheckIntervalSeconds = 7,
                ExternalProcessor = true,
                Mail = new MailSettings
                {
                    Host = "mail.contoso.de",
                    SenderEmailAddress = "ap@contoso.de",
                    Encryption = MailEncryption.StartTls,
                    AccountType = MailAccountType.ExchangeOnline,
                    ExchangeOnline = { Username = "ap@contoso.de", SharedMailboxAddress = "ap@contoso.de" },
                },
                NotifyOnRejected = true,
                RecipientsOnRejected = "ap@contoso.de",
                NotifyOnReview = true,
                NotifyOnTaskErrors = true,
                NotifyOnNoMatch = true,
                NotifyOnErrors = true,
                NotifyOnInactivity = true,
                InactivityDays = 9,
                RecipientsOnInactivity = "ops@contoso.de",
            },
            log,
            expectedKeys: [
                "Language",
                "Theme",
                "CheckIntervalSeconds",
                "ExternalProcessor",
                "Mail",
                "NotifyOnRejected",
                "RecipientsOnRejected",
                "NotifyOnReview",
                "NotifyOnTaskErrors",
                "NotifyOnNoMatch",
                "NotifyOnErrors",
                "NotifyOnInactivity",
                "InactivityDays",
                "RecipientsOnInactivity",
            ]
        );
        // Version, FirstSeenUtc and LastSeenUtc appear in the JSON only because one entry is
        // added; with an empty Entries list those three keys would be reported missing.
        failed += RoundTrip(
            "VersionHistory",
            new VersionHistory
            {
                Entries = { new VersionUse { Version = "1.0.0.0", FirstSeenUtc = new DateTime(2026, 11, 5, 8, 0, 0, DateTimeKind.Utc), LastSeenUtc = new DateTime(2026, 11, 6, 8, 0, 0, DateTimeKind.Utc) } },
            },
            log,
            expectedKeys: [
                "Entries",
                "Version",
                "FirstSeenUtc",
                "LastSeenUtc",
            ]
        );
        failed += RoundTrip(
            "EmailDraftInfo",
            new EmailDraftInfo
            {
                ProfileName = "Default",
                InvoiceNo = "RE-2026-001",
                To = "ap@contoso.de",
                Subject = "Ihre Rechnung",
                FileName = "RE-2026-001.pdf",
            },
            log,
            expectedKeys: [
                "ProfileName",
                "InvoiceNo",
                "To",
                "Subject",
                "FileName",
            ]
        );
        // Name and Origin come from the nested invoice. Description is never set, so it passes
        // only if the serializer writes it with a null value; writeOptions sets no ignore
        // condition, so nulls are written by default.
        failed += RoundTrip(
            "SupportRequest",
            new SupportRequest
            {
                CaseId = "AP-1000000-2026-04-0001",
                Concern = SupportConcern.Setup,
                CorpusUse = TestCorpusUse.Limited,
                AgreementAccepted = true,
                Invoices = { new SupportInvoice { Name = "RE-2026-001.pdf", Origin = @"C:\Rechnungen\RE-2026-001.pdf" } },
            },
            log,
            expectedKeys: [
                "CaseId",
                "Concern",
                "Description",
                "Invoices",
                "Name",
                "Origin",
                "CorpusUse",
                "AgreementAccepted",
            ]
        );
        // Only three properties are set, so Schema, ProfileHash and SampleHashes must come from
        // the type's own defaults or be written as nulls.
        failed += RoundTrip(
            "ProfilePackageManifest",
            new ProfilePackageManifest { ProfileName = "Default", SampleCount = 3, ConfirmedCount = 2 },
            log,
            expectedKeys: [
                "Schema",
                "ProfileName",
                "ProfileHash",
                "SampleHashes",
                "SampleCount",
                "ConfirmedCount",
            ]
        );
        failed += RoundTrip(
            "MailDeliveryState",
            new MailDeliveryState
            {
                FirstFailureUtc = new DateTime(2026, 11, 14, 8, 0, 0, DateTimeKind.Utc),
                LastFailureUtc = new DateTime(2026, 11, 14, 9, 0, 0, DateTimeKind.Utc),
                Failures = 3,
                LastError = @"C:\Rechnungen\RE-2026-001.pdf",
            },
            log,
            expectedKeys: [
                "FirstFailureUtc",
                "LastFailureUtc",
                "Failures",
                "LastError",
            ]
        );
        failed += RoundTrip(
            "DeliveredInvoice",
            new DeliveredInvoice
            {
                InvoiceNo = "RE-2026-001",
                InvoiceDate = new DateTime(2026, 11, 14),
                Gross = 1.5m,
                FileHash = "4c1e0b2a9f7d3e85",
                File = "RE-2026-001.pdf",
                OutputPath = @"C:\Rechnungen\RE-2026-001.pdf",
            },
            log,
            expectedKeys: [
                "InvoiceNo",
                "InvoiceDate",
                "Gross",
                "FileHash",
                "File",
                "OutputPath",
            ]
        );
        failed += RoundTrip(
            "OpenJob",
            new OpenJob
            {
                ProfileId = "sha256:c2f9a0b5d7e31f6a9c8b2d5e0f3a6c9b2e5d8f1a4c7b0e3d6f9a2c5b8e1d4f7a0",
                Stage = OpenJobStage.OriginalFiled,
                InputPath = "RE-2026-001.pdf",
                FileHash = "4c1e0b2a9f7d3e85",
                OutputPath = @"C:\Rechnungen\RE-2026-001.pdf",
                ProcessedPath = "Rechnung 0042.pdf",
                InvoiceNo = "RE-2026-001",
                Gross = 1.5m,
            },
            log,
            expectedKeys: [
                "ProfileId",
                "Stage",
                "InputPath",
                "FileHash",
                "OutputPath",
                "ProcessedPath",
                "InvoiceNo",
                "Gross",
            ]
        );
        failed += RoundTrip(
            "LogEntry",
            new LogEntry
            {
                Profile = "Default",
                File = "RE-2026-001.pdf",
                Outcome = FileOutcome.Review,
                InvoiceNo = "RE-2026-001",
                Gross = 1.5m,
                Reasons = { @"C:\Rechnungen\RE-2026-001.pdf" },
            },
            log,
            expectedKeys: [
                "Time",
                "Profile",
                "File",
                "Outcome",
                "InvoiceNo",
                "Gross",
                "Reasons",
            ]
        );
        // The self checks run after all round trips. Each catches its own exceptions, so a failing
        // check still lets the later ones run and be counted.
        failed += VirtualizationSelfCheck(log);
        failed += PdfAEngineSelfCheck(log);
        failed += ExchangeOnlineSelfCheck(log);
        // A single summary line follows the per-check lines, for example "Kurztest FEHLER: 2
        // Fehler" when two checks fail.
        log($"Kurztest {(failed == 0 ? "Bestanden" : "FEHLER")}: {failed} Fehler");
        return failed;
    }

    private static int ExchangeOnlineSelfCheck(Action<string> log)
    {
        try
        {
            // A null return means success; any other string is the failure text appended to the
            // log line.
            string? failure = ExchangeOnlineMail.SelfCheck();
            log("[" + (failure == null ? "Bestanden" : "FEHLER") + "] Exchange-Online-Sitzung lädt ohne COM-Assembly"
                + (failure == null ? string.Empty : ": " + failure));
            return failure != null ? 1 : 0;
        }
        catch (Exception exception)
        {
            // The message of the inner exception is preferred, since an outer wrapper exception
            // usually carries the useful text one level down. Only one level is unwrapped.
            log("[FEHLER] Exchange-Online-Sitzung: " + (exception.InnerException ?? exception).Message);
            return 1;
        }
    }

    private static int PdfAEngineSelfCheck(Action<string> log)
    {
        try
        {
            // The engine is initialized before the conversion self check. The check passes only
            // when it returns an empty list of notes; each note is joined into the failure line
            // with "; ".
            PdfEngine.Initialize();
            System.Collections.Generic.List<string> notes = InvoiceCore.PdfAConversion.SelfCheck();
            log("[" + (notes.Count == 0 ? "Bestanden" : "FEHLER") + "] FlexCel-Profile und Schriftinhalte sind eingebettet"
                + (notes.Count == 0 ? string.Empty : ": " + string.Join("; ", notes)));
            return notes.Count != 0 ? 1 : 0;
        }
        catch (Exception exception)
        {
            log("[FEHLER] PDF/A: " + (exception.InnerException ?? exception).Message);
            return 1;
        }
    }

    // the short path probes add up to 0 + 1 + ... + 999; any other sum is a failure
    private static int VirtualizationSelfCheck(Action<string> log)
    {
        try
        {
            int sum = AZGLManager.VirtualizationSelfCheck();
            // The expected value is 999 × 1000 / 2 = 499500; any missing or doubled probe shifts
            // the sum and is reported with the actual value.
            bool ok = sum == 499500;
            log("[" + (ok ? "Bestanden" : "FEHLER") + "] 8.3-Kurzformen"
                + (ok ? string.Empty : $" (Prüfsumme {sum})"));
            return ok ? 0 : 1;
        }
        catch (Exception exception)
        {
            log("[FEHLER] 8.3-Kurzformen: " + (exception.InnerException ?? exception).Message);
            return 1;
        }
    }

    // Converts each file to PDF/A-3b in a temporary folder and logs the outcome.
    // Returns the number of files that did not conform.
    public static int VerifyPdfA(IReadOnlyList<string> files, Action<string>? log = null)
    {
        // An empty file list logs only the summary line and returns 0.
        log ??= _ => { };
        int failed = 0;
        // each conversion gets its own output path inside this folder
        string directory = Path.Combine(Path.GetTempPath(), "tryexe-selfcheck-" + Guid.NewGuid().ToString("N"));
        try
        {
            // If initialization or folder creation throws, no file is converted and the outer
            // catch records a single failure, whatever the number of files.
            PdfEngine.Initialize();
            Directory.CreateDirectory(directory);
            foreach (string file in files)
            {
                InvoiceCore.PdfAOutcome outcome;
                try
                {
                    // A fresh GUID name per file keeps outputs apart even when two inputs share a
                    // file name.
                    outcome = InvoiceCore.PdfAConversion.ConvertToPdfA3b(file, Path.Combine(directory, Guid.NewGuid().ToString("N") + ".pdf"));
                }
                catch (Exception exception)
                {
                    // An exception from one file becomes a non-conforming outcome carrying its
                    // message, so that file is counted and logged like any other failure and the
                    // loop continues with the next file.
                    outcome = new InvoiceCore.PdfAOutcome(false, "Failed", (exception.InnerException ?? exception).Message, string.Empty);
                }

                if (!outcome.IsPdfA)
                {
                    failed++;
                }

                // A passing file shows the converter's notes, or "konform" when it has none; a
                // failing file shows its status followed by the details.
                log($"[{(outcome.IsPdfA ? "Bestanden" : "FEHLER")}] {Path.GetFileName(file)}: {(outcome.IsPdfA ? (outcome.Notes.Length > 0 ? outcome.Notes : "konform") : outcome.Status + ": " + outcome.Details)}");
            }
        }
        catch (Exception exception)
        {
            // This can follow failures already counted inside the loop, so the total can exceed
            // the number of files by one.
            log("[FEHLER] PDF/A: " + (exception.InnerException ?? exception).Message);
            failed++;
        }
        finally
        {
            // Cleanup errors are swallowed, so a locked temp file cannot replace the computed
            // result with an exception.
            try
            {
                if (Directory.Exists(directory))
                {
                    Directory.Delete(directory, true);
                }
            }
            catch
            {
            }
        }

        // The return value counts failed files plus at most one setup failure.
        log($"Kurztest {(failed == 0 ? "Bestanden" : "FEHLER")}: {failed} Fehler");
        return failed;
    }

    // serialize, parse back and serialize again: both forms must match,
    // and every expected key must appear in the serialized form
    private static int RoundTrip<T>(string typeName, T value, Action<string> log, string[] expectedKeys)
        where T : class
    {
        try
        {
            // Equality of the first and second serialized strings shows that deserialization
            // restores every written property, because any value lost on the way back would change
            // the second output.
            string json = JsonSerializer.Serialize(value, writeOptions);
            T? parsed = JsonSerializer.Deserialize<T>(json, writeOptions);
            string reserialized = JsonSerializer.Serialize(parsed, writeOptions);
            // A null parse also fails the check; it would reserialize as "null" and so not match
            // anyway.
            bool ok = json == reserialized && parsed != null;
            // Each key is searched as ordinal substring text across the whole JSON. A key found
            // only inside a longer key, a nested object or a string value therefore still counts
            // as present. For example, "Name" is satisfied by the nested invoice's Name property.
            string problems = string.Join(", ", expectedKeys.Where(key => !json.Contains(key, StringComparison.Ordinal)));
            if (problems.Length > 0)
            {
                ok = false;
            }

            // Missing keys are listed comma-separated after "fehlt:"; a mismatch in the round trip
            // alone logs FEHLER with no list.
            log($"[{(ok ? "Bestanden" : "FEHLER")}] {typeName}{(problems.Length > 0 ? " fehlt: " + problems : string.Empty)}");
            return ok ? 0 : 1;
        }
        catch (Exception exception)
        {
            // Serializer exceptions, such as an unsupported property type, count as one failure
            // for this type instead of aborting RunAll.
            log("[FEHLER] " + typeName + ": " + (exception.InnerException ?? exception).Message);
            return 1;
        }
    }

    /// <summary>
    /// The sample includes three tasks: a move with a placeholder path, a direct email saved as a
    /// draft, and an email whose recipient comes from a CSV column with a fallback address.
    /// Together they put optional task properties into the round trip.
    /// </summary>
    private static ProcessingProfile BuildProfile()
    {
        return new ProcessingProfile
        {
            Name = "Default",
            SampleFolder = @"C:\Rechnungen\Muster",
            InputFolder = @"C:\Rechnungen\Eingang",
            OutputFolder = @"C:\Rechnungen\Ausgang",
            OutputFormat = OutputFormat.ZugferdEn16931,
            TrainingCount = 3,
            Comment = @"C:\Rechnungen\RE-2026-001.pdf",
            Locked = true,
            LockReason = "Rechnung 0042.pdf",
            Tasks =
            {
                new ProfileTask { Type = TaskType.Move, FixedPath = @"Archiv/{FullYear}" },
                new ProfileTask { Type = TaskType.SendEmail, Recipient = "ap@contoso.de", SaveAsDraft = true },
                new ProfileTask { Type = TaskType.SendEmail, RecipientType = RecipientType.Csv, RecipientCsvFilePath = @"C:\Daten\empfaenger.csv", RecipientCsvEmailColumn = 3, RecipientCsvFallbackToInvoice = true, RecipientCsvFallbackAddress = "fallback@example.de" },
            },
        };
    }

    private static InvoiceRecognition.ExtractionRules BuildRules()
    {
        // Every dictionary and sub-object named in the expected keys gets at least one value, so
        // Fields, Regions, Seller and Table serialize with content rather than empty.
        ExtractionRules rules = new() { Name = "Default" };
        rules.Fields["InvoiceNo"] = new LabelRule { Labels = { "Rechnungsnummer" } };
        rules.Regions["InvoiceNo"] = new RegionRule { Page = 1, X = 10, Y = 20, Width = 100, Height = 12 };
        rules.Seller.Name = "Contoso GmbH";
        rules.VatFromGrossRounding = true;
        rules.ZeroRateCategory = "BrokeredService";
        rules.ZeroRateExemptionReason = "GoBD legal reference";
        // Setting a column role puts table data into the JSON, so that part of the rules is
        // exercised by the round-trip comparison.
        rules.Table.SetColumnRole("Steuerkennzeichen", "Tax code");
        return rules;
    }
}
