using InvoiceCore;
using InvoiceRecognition;
using MailSink;
using MimeKit;
using PrisaRel;
using Xunit;

namespace AZG.Tests.AZGProcessor;

/// <summary>A profile's monitored folder through ProcessorService.RunOnce and its loop on a data root of its own. (The e-invoice
/// files and their validation stop at hidden-text placeholders: InvoicePipeline's file suffixes, ValidationEngine's literals.)</summary>
[Collection("Service")]
public class FolderJobTests
{
    private static ProfileStore NewProfile(out string root, out string input)
    {
        root = Path.Combine(Path.GetTempPath(), "azg-folderjob-" + Guid.NewGuid().ToString("N"));
        string samples = Directory.CreateDirectory(Path.Combine(root, "Muster")).FullName;
        input = Directory.CreateDirectory(Path.Combine(root, "Eingang")).FullName;
        string output = Path.Combine(root, "Ausgang");
        var rules = Recognition.PdfInvoiceReaderTests.GermanRules(new ExtractionRules { Seller = new SellerConfig { Name = "Muster GmbH", Street = "Lindenweg 1", Postcode = "20095", City = "Hamburg", VatId = "DE123456789", Iban = "DE02120300000000202051" } });
        rules.Save(ExtractionRules.PathIn(samples));
        var store = new ProfileStore(root);
        store.Save(new ProcessingProfile { Name = "Muster", SampleFolder = samples, InputFolder = input, OutputFolder = output, TrainingCount = 0 });
        return store;
    }

    [Fact]
    public void InvoicesInTheInputFolderBecomeEInvoices()
    {
        ProfileStore store = NewProfile(out string root, out string input);
        string pdf = Path.Combine(input, "rechnung.pdf");
        Recognition.PdfInvoiceReaderTests.DrawInvoice(pdf);
        File.SetLastWriteTimeUtc(pdf, DateTime.UtcNow.AddMinutes(-1));
        File.WriteAllText(Path.Combine(input, "notiz.pdf"), "keine Rechnung");
        File.SetLastWriteTimeUtc(Path.Combine(input, "notiz.pdf"), DateTime.UtcNow.AddMinutes(-1));

        using var sink = new SmtpSink(Path.Combine(root, "sink"));
        var options = new AppOptions { NotifyOnErrors = true, RecipientsOnErrors = "it@example.org" };
        options.Mail = new MailSettings { Host = "127.0.0.1", Port = sink.Port, Encryption = MailEncryption.None, SenderEmailAddress = "azg@example.org" };
        options.Save(root);

        var log = new ProcessingLog(root);
        var entries = new List<LogEntry>();
        log.EntryAdded += entries.Add;
        Assert.Equal(2, new ProcessorService(store, log, Path.Combine(root, "Work")).RunOnce());

        // the invoice is read through PdfAnalyzer with the seller's rules; the file that is no PDF fails with the reader's reason
        LogEntry invoice = entries.Single(e => e.File == "rechnung.pdf");
        Assert.Equal(("RE-2024-0815", 1190m), (invoice.InvoiceNo, invoice.Gross));
        LogEntry note = entries.Single(e => e.File == "notiz.pdf");
        Assert.Equal(FileOutcome.Error, note.Outcome);
        Assert.Equal(Path.Combine(input, "Errors", "notiz.pdf"), note.MovedTo);
        Assert.Empty(Directory.GetFiles(input));

        // the error is reported to its recipients
        MimeMessage mail = MimeMessage.Load(Directory.GetFiles(Path.Combine(root, "sink")).Single());
        Assert.Equal("it@example.org", mail.To.Mailboxes.Single().Address);
        Assert.Contains("notiz.pdf", mail.TextBody ?? mail.HtmlBody);
    }

    [Fact]
    public void ALetterWithoutTotalsIsRejectedWithTheReadersReasonsAndAFileHeldOpenWaitsForTheNextPass()
    {
        ProfileStore store = NewProfile(out string root, out string input);
        string held = Path.Combine(input, "rechnung.pdf");
        Recognition.PdfInvoiceReaderTests.DrawInvoice(held);
        string letter = Path.Combine(input, "anschreiben.pdf");
        var document = new PdfSharp.Pdf.PdfDocument();
        var gfx = PdfSharp.Drawing.XGraphics.FromPdfPage(document.AddPage());
        gfx.DrawString("Sehr geehrte Damen und Herren, anbei unser Angebot.", new PdfSharp.Drawing.XFont("Sans", 10), PdfSharp.Drawing.XBrushes.Black, 50, 300);
        gfx.Dispose();
        document.Save(letter);
        foreach (string file in Directory.GetFiles(input)) File.SetLastWriteTimeUtc(file, DateTime.UtcNow.AddMinutes(-1));

        var log = new ProcessingLog(root);
        var entries = new List<LogEntry>();
        log.EntryAdded += entries.Add;
        var service = new ProcessorService(store, log, Path.Combine(root, "Work"));
        using (new FileStream(held, FileMode.Open, FileAccess.ReadWrite, FileShare.None))
            Assert.Equal(1, service.RunOnce());

        // the letter goes to the error folder with the reader's findings; the invoice another program holds stays
        LogEntry rejected = entries.Single();
        Assert.Equal(("anschreiben.pdf", FileOutcome.Rejected), (rejected.File, rejected.Outcome));
        Assert.Contains("Interpretation: Displayed net not found in the source invoice.", rejected.Reasons);
        Assert.Contains("Displayed gross not found", File.ReadAllText(Path.Combine(input, "Errors", "anschreiben_Abgelehnt.txt")));
        Assert.Equal([held], Directory.GetFiles(input));

        // released, it is taken on the next pass
        Assert.Equal(1, service.RunOnce());
        Assert.Equal(("rechnung.pdf", "RE-2024-0815"), (entries.Last().File, entries.Last().InvoiceNo));
        Assert.Empty(Directory.GetFiles(input));
    }

    [Fact]
    public void ASampleThatDeviatesFromItsReferenceLocksTheProfileAndTheErrorIsMailedOnce()
    {
        ProfileStore store = NewProfile(out string root, out string input);
        ProcessingProfile profile = store.Load().Single();
        string sample = Path.Combine(profile.SampleFolder, "rechnung.pdf");
        Recognition.PdfInvoiceReaderTests.DrawInvoice(sample);
        var run = InvoicePipeline.Process(sample, profile.LoadExtractionRules(), new ConversionOptions { OutputDirectory = Path.Combine(root, "Probe") });
        string reference = RegressionCheck.ConfirmExpected(run, profile.SampleFolder);
        File.WriteAllText(reference, File.ReadAllText(reference).Replace("RE-2024-0815", "RE-2024-0999"));
        string pdf = Path.Combine(input, "rechnung.pdf");
        File.Copy(sample, pdf);
        File.SetLastWriteTimeUtc(pdf, DateTime.UtcNow.AddMinutes(-1));

        using var sink = new SmtpSink(Path.Combine(root, "sink"));
        var options = new AppOptions { NotifyOnErrors = true, RecipientsOnErrors = "it@example.org" };
        options.Mail = new MailSettings { Host = "127.0.0.1", Port = sink.Port, Encryption = MailEncryption.None, SenderEmailAddress = "azg@example.org" };
        options.Save(root);
        var service = new ProcessorService(store, new ProcessingLog(root), Path.Combine(root, "Work"));
        var messages = new List<string>();
        service.Message += messages.Add;
        service.RunOnce();
        service.RunOnce();

        // the profile is locked with the deviation as its reason, the invoice stays in the input folder
        ProcessingProfile locked = store.Load().Single();
        Assert.True(locked.Locked);
        Assert.Contains("rechnung.pdf", locked.LockReason);
        Assert.Contains("Referenz RE-2024-0999, Lauf RE-2024-0815", locked.LockReason);
        Assert.Contains("Muster: gesperrt – " + locked.LockReason, messages);
        Assert.True(File.Exists(pdf));

        // the same error within the repeat interval is mailed once; once the interval has passed, again
        MimeMessage mail = MimeMessage.Load(Directory.GetFiles(Path.Combine(root, "sink")).Single());
        Assert.Contains(locked.LockReason, mail.TextBody);
        service.Notifier.RepeatInterval = TimeSpan.Zero;
        service.RunOnce();
        Assert.Equal(2, Directory.GetFiles(Path.Combine(root, "sink")).Length);
    }

    [Fact]
    public void AStandstillIsMailedToTheMalfunctionRecipientsRepeatedAndItsEndNoticed()
    {
        string root = Directory.CreateTempSubdirectory("azg-malfunction-").FullName;
        using var sink = new SmtpSink(Path.Combine(root, "sink"));
        var options = new AppOptions { ReportMalfunction = true, MalfunctionRecipients = "alarm@example.org; leitung@example.org" };
        options.Mail = new MailSettings { Host = "127.0.0.1", Port = sink.Port, Encryption = MailEncryption.None, SenderEmailAddress = "azg@example.org" };

        // as the loop's CheckMalfunction joins them: the loop ticks on, the last pass was at minute 1, the alarm time is 5 minutes
        var tracker = new MalfunctionAlarmTracker();
        DateTime started = new(2026, 3, 2, 8, 0, 0, DateTimeKind.Utc), lastRun = started.AddMinutes(1);
        MalfunctionAlarmTracker.Transition At(int minute)
        {
            DateTime now = started.AddMinutes(minute);
            return tracker.Update(MalfunctionDetector.Evaluate(now, now, lastRun, 5, started).AnyStillstand, now, 5);
        }
        Assert.Equal([MalfunctionAlarmTracker.Transition.None, MalfunctionAlarmTracker.Transition.Notify, MalfunctionAlarmTracker.Transition.None, MalfunctionAlarmTracker.Transition.Notify],
            new[] { 5, 6, 10, 11 }.Select(At));
        Assert.True(MalfunctionNotifier.Report(root, options, MalfunctionNotifier.Message(lastRun.ToLocalTime()), out _));
        MimeMessage mail = MimeMessage.Load(Directory.GetFiles(Path.Combine(root, "sink")).Single());
        Assert.Equal(["alarm@example.org", "leitung@example.org"], mail.To.Mailboxes.Select(m => m.Address));
        Assert.Contains(root, mail.TextBody);

        lastRun = started.AddMinutes(12);
        Assert.Equal(MalfunctionAlarmTracker.Transition.Recovered, At(12));
    }

    [Fact]
    public void TheLoopWaitsForALicenceAndProcessesWithinTheDemo()
    {
        ProfileStore store = NewProfile(out string root, out string input);
        string pdf = Path.Combine(input, "rechnung.pdf");
        Recognition.PdfInvoiceReaderTests.DrawInvoice(pdf);
        File.SetLastWriteTimeUtc(pdf, DateTime.UtcNow.AddMinutes(-1));
        var service = new ProcessorService(store, new ProcessingLog(root), Path.Combine(root, "Work"));
        service.LicenseCheck = () =>
        {
            var manager = new AZGLManager();
            manager.ReadLicenseFiles(root, false);
            return manager.IsValidOrInDemoPeriod(DateTime.Now);
        };
        bool RunLoop(Func<bool> until)
        {
            using var cts = new CancellationTokenSource(TimeSpan.FromSeconds(30));
            Task loop = service.RunLoopAsync(TimeSpan.FromSeconds(1), cts.Token);
            bool reached = SpinWait.SpinUntil(until, TimeSpan.FromSeconds(25));
            cts.Cancel();
            loop.Wait();
            return reached;
        }

        // the demo ran out 31 days ago: the service waits for a licence and leaves the invoice where it is;
        // the log is pruned all the same to the retention of 90 days (month files)
        string[] months = [.. new[] { -5, -1 }.Select(n => Path.Combine(root, "Logs", DateTime.Today.AddMonths(n).ToString("yyyy-MM") + ".jsonl"))];
        foreach (string month in months) File.WriteAllText(month, "{}");
        File.WriteAllText(Path.Combine(root, "FirstUse.dat"), "Automatic ZUGFeRD Generator 1=" + DateTime.Now.AddDays(-31).ToString("yyyy-MM-dd"));
        Assert.True(RunLoop(() => ProcessorService.IsWaitingForLicense(root)));
        Assert.True(File.Exists(pdf));
        Assert.Equal([false, true], months.Select(File.Exists));

        // within the demo the next pass takes it
        File.Delete(Path.Combine(root, "FirstUse.dat"));
        Assert.True(RunLoop(() => !File.Exists(pdf)));
        Assert.False(service.WaitingForLicense);
    }

    [Fact]
    public void ASampleIsComparedWithItsOwnConfirmedXml()
    {
        RegressionCheck.LoadExpected("rechnung2.pdf", new[] { "Confirmed/rechnung.xml", "Confirmed/rechnung2.xml" }, out string? source, out _);
        Assert.Equal("Confirmed/rechnung2.xml", source);
    }

    [Fact]
    public void InvoiceNumbersDifferingInTheirLettersAreNoDuplicates()
    {
        var registry = new DeliveredRegistry(Directory.CreateTempSubdirectory("azg-reg-").FullName);
        registry.Add("p", new DeliveredInvoice { InvoiceNo = "GS-1001" });
        Assert.Null(registry.Find("p", "RE-1001", null, null, string.Empty));
        Assert.NotNull(registry.Find("p", "gs1001", null, null, string.Empty));
    }
}
