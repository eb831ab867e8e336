using System.Globalization;
using System.Xml.Linq;
using System.Xml.Schema;
using MailSink;
using MelroLia;
using MimeKit;
using Xunit;
using static AZG.Tests.Tasks.TaskChain;

namespace AZG.Tests.Tasks;

// One class: the tasks share InvoicePropertyReader.Instance and run one after the other.
public class TaskTests
{
    static string Text(string key) => SharedGlobalStrings.GetResourceManager().GetString(key)!;
    static void Succeeded(ProcessedItem item) => Assert.True(item.Status == ProcessedItem.ResultStatus.Success, item.Status + ": " + item.ErrorMessage);

    [Fact]
    public void Rename_UsesThePlaceholders_Move_AndCopy_StoreTheFile()
    {
        string input = NewInput(out string root);
        var rename = new TaskSettingsRename();
        rename.StorageManager.Filename = "{InvoiceId}_{SellerName}";
        var copy = new TaskSettingsCopy();
        copy.StorageManager.FixedPath = Path.Combine(root, "Kopie");
        var move = new TaskSettingsMove();
        move.StorageManager.FixedPath = Path.Combine(root, "Archiv");
        move.StorageManager.Subfolders = "{BuyerName}";

        List<ProcessedItem> items = Run(input, ProcessingMode.Xml, rename, copy, move);

        items.ForEach(Succeeded);
        Assert.Equal(Path.Combine(root, "in", "RE-2025-0815_Muster Büro GmbH.xml"), items[0].ResultText);
        Assert.Equal(File.ReadAllBytes(InvoiceXml()), File.ReadAllBytes(Path.Combine(root, "Kopie", "RE-2025-0815_Muster Büro GmbH.xml")));
        Assert.True(File.Exists(Path.Combine(root, "Archiv", "Kunde AG", "RE-2025-0815_Muster Büro GmbH.xml")));
        Assert.Empty(Directory.GetFiles(Path.Combine(root, "in")));
    }

    [Fact]
    public void Filter_DecidesWhetherTheTasksRun()
    {
        string input = NewInput(out string root);
        var profile = new Profile();
        profile.General.ProcessingMode = ProcessingMode.Xml;
        profile.Filter.Criteria.Add(new FilterCriteria { Property = FilterProperty.InvoiceSellerName, Operator = FilterOperator.Contains, TextValue = "Andere GmbH" });
        var copy = new TaskSettingsCopy { Active = true };
        copy.StorageManager.FixedPath = Path.Combine(root, "Kopie");
        profile.Tasks.List.Add(copy);
        var processor = new Processor { TaskExecutor = new TaskExecutor().Execute };

        Assert.Equal(Processor.ProcessOutcome.FilterNotMatched, processor.ProcessFileGuarded(profile, input, 60).Outcome);
        Assert.False(Directory.Exists(Path.Combine(root, "Kopie")));

        profile.Filter.Criteria[0].TextValue = "Muster Büro";
        Assert.Equal(Processor.ProcessOutcome.Processed, processor.ProcessFileGuarded(profile, input, 60, forceReprocess: true).Outcome);
        Assert.True(File.Exists(Path.Combine(root, "Kopie", "RE-2025-0815.xml")));
        // % is a wildcard inside the term too
        profile.Filter.Criteria[0].TextValue = "Muster%GmbH";
        Assert.Equal(Processor.ProcessOutcome.Processed, processor.ProcessFileGuarded(profile, input, 60, forceReprocess: true).Outcome);
        // a size limit of 2048 MB is more than an int's bytes
        profile.Filter.Criteria[0] = new FilterCriteria { Property = FilterProperty.FileSize, Operator = FilterOperator.LessThan, SizeSettings = new FileSizeFilter { Operator = FileSizeFilter.ComparisonOperators.LowerThan, Value1 = new FileSizeValue { Value = 2048, Unit = FileSizeValue.Units.MB } } };
        Assert.Equal(Processor.ProcessOutcome.Processed, processor.ProcessFileGuarded(profile, input, 60, forceReprocess: true).Outcome);
        // the attachment name filter joins terms with a whole "or"/"and" only
        Assert.False(Filter.IsValidProperty("Brand", "Bremen.pdf", Filter.ComparisonOperators.Contains, false));
        Assert.True(Filter.IsValidProperty("Rechnung or Gutschrift", "Gutschrift_1.pdf", Filter.ComparisonOperators.Contains, false));
    }

    [Fact]
    public void Delete_SendsTheFileToTheTrash()
    {
        var delete = new TaskSettingsDelete();
        delete.DeleteSettings.DeleteType = DeleteSettings.DeleteTypes.SendToRecycleBin;

        ProcessedItem item = RunOne(delete, out string root);

        Succeeded(item);
        Assert.False(File.Exists(item.ResultText));
        Assert.Contains(Directory.GetFiles(Path.Combine(Trash, "files")), f => File.ReadAllBytes(f).SequenceEqual(File.ReadAllBytes(InvoiceXml())));
    }

    [Fact]
    public void Copy_DatesTheFileWithTheInvoiceDate_UnderAnyCulture()
    {
        var culture = CultureInfo.CurrentCulture;
        CultureInfo.CurrentCulture = CultureInfo.GetCultureInfo("en-US");
        try
        {
            string input = NewInput(out string root);
            var copy = new TaskSettingsCopy { DateManager = new DateManager() };
            copy.StorageManager.FixedPath = Path.Combine(root, "Kopie");
            copy.DateManager.ModificationDate.UpdateDate = true;
            copy.DateManager.ModificationDate.DateType = DateManager.DateTypes.InvoiceDate;
            Succeeded(Run(input, ProcessingMode.Xml, copy).Single());
            Assert.Equal(new DateTime(2025, 3, 14), File.GetLastWriteTime(Path.Combine(root, "Kopie", "RE-2025-0815.xml")).Date);
        }
        finally { CultureInfo.CurrentCulture = culture; }
    }

    [Fact]
    public void SaveAttachments_WritesTheEmbeddedFiles()
    {
        string input = NewInput(out string root);
        var task = new TaskSettingsSaveAttachments();
        task.StorageManager.FixedPath = Path.Combine(root, "Anlagen");

        ProcessedItem item = Run(input, ProcessingMode.Xml, task).Single();

        Succeeded(item);
        byte[] png = File.ReadAllBytes(Path.Combine(root, "Anlagen", "Lieferschein.png"));
        Assert.Equal(new byte[] { 0x89, (byte)'P', (byte)'N', (byte)'G' }, png[..4]);
    }

    [Fact]
    public void SaveExtract_WritesTheChosenValuesAsCsv()
    {
        string input = NewInput(out string root);
        var task = new TaskSettingsSaveExtract();
        task.StorageManager.FixedPath = Path.Combine(root, "Auszug");
        task.ExtractManager.CSVDelimiter = ";";
        task.ExtractManager.CSVColumnHeader = true;
        foreach (InvoiceProperties p in new[] { InvoiceProperties.InvoiceId, InvoiceProperties.SellerName, InvoiceProperties.DuePayableAmount })
            task.ExtractManager.CheckedRuleInfos.Add(new RuleInfo { PropertyType = RuleInfo.PropertyTypes.InvoiceProperty, InvoiceProperty = p });

        ProcessedItem item = Run(input, ProcessingMode.Xml, task).Single();

        Succeeded(item);
        string[] lines = File.ReadAllLines(Path.Combine(root, "Auszug", "RE-2025-0815.csv"));
        Assert.Equal(2, lines.Length);
        Assert.StartsWith("RE-2025-0815;Muster Büro GmbH;1", lines[1]);

        // a value holding the delimiter is quoted
        input = NewInput(out root);
        task.StorageManager.FixedPath = Path.Combine(root, "Auszug");
        task.ExtractManager.CSVDelimiter = "-";
        task.ExtractManager.CSVColumnHeader = false;
        Succeeded(Run(input, ProcessingMode.Xml, task).Single());
        Assert.StartsWith("\"RE-2025-0815\"-Muster Büro GmbH-1", File.ReadAllLines(Path.Combine(root, "Auszug", "RE-2025-0815.csv")).Single());
    }

    [Fact]
    public void SaveValidationReport_WritesTheReport()
    {
        string input = NewInput(out string root);
        var task = new TaskSettingsSaveValidationReport { Format = TaskSettingsSaveValidationReport.ReportFormats.HtmlAndXml };
        task.StorageManager.FixedPath = Path.Combine(root, "Berichte");

        ProcessedItem item = Run(input, ProcessingMode.Xml, task).Single();

        Succeeded(item);
        string html = File.ReadAllText(Assert.Single(Directory.GetFiles(Path.Combine(root, "Berichte"), "*.html")));
        Assert.Contains("RE-2025-0815", html);
        XDocument.Load(Assert.Single(Directory.GetFiles(Path.Combine(root, "Berichte"), "*.xml"))); // its declaration says the encoding it is saved in
    }

    [Fact]
    public void SaveAsPDFFile_WritesTheVisualization()
    {
        string input = NewInput(out string root);
        var task = new TaskSettingsSaveAsPDFFile();
        task.StorageManager.FixedPath = Path.Combine(root, "PDF");

        ProcessedItem item = Run(input, ProcessingMode.Xml, task).Single();

        Succeeded(item);
        using var pdf = UglyToad.PdfPig.PdfDocument.Open(Path.Combine(root, "PDF", "RE-2025-0815.pdf"));
        string text = string.Concat(pdf.GetPages().Select(p => p.Text));
        Assert.Contains("Fachbuch", text);
    }

    [Fact]
    public void SendEmail_DeliversTheInvoiceToTheSmtpServer()
    {
        string root = Path.Combine(Base, "smtp-" + Guid.NewGuid().ToString("N")[..6]);
        using var sink = new SmtpSink(root);
        string list = Path.Combine(Base, "verteiler-" + Guid.NewGuid().ToString("N")[..6] + ".txt");
        File.WriteAllLines(list, new[] { "einkauf@kunde.example", "archiv@kunde.example" });
        Options.Instance.DynamicQueryLists.Items.Add(new DynamicQueryList { Name = Path.GetFileNameWithoutExtension(list), Path = list });
        var task = new TaskSettingsSendEmail
        {
            CC = "{RecipientList:" + Path.GetFileNameWithoutExtension(list) + "}",
            RecipientFixedEmailAddress = "{BuyerContactEmailAddress}",
            Subject = "Rechnung {InvoiceId}",
            Message = "Anbei die Rechnung von {SellerName}.",
            UseCustomSendSettings = true,
            CustomSendSettings = new OptionsTransmissions { Host = "127.0.0.1", Port = sink.Port, SMTPEncryption = SendSettings.SMTPEncryptions.None, SenderEmailAddress = "ap@example.org" },
        };

        ProcessedItem item = RunOne(task, out _);

        Succeeded(item);
        MimeMessage mail = MimeMessage.Load(Assert.Single(Directory.GetFiles(root)));
        Assert.Equal("Rechnung RE-2025-0815", mail.Subject);
        Assert.Equal("buchhaltung@kunde.example", mail.To.Mailboxes.Single().Address);
        Assert.Equal(new[] { "einkauf@kunde.example", "archiv@kunde.example" }, mail.Cc.Mailboxes.Select(m => m.Address));
        Assert.Equal("RE-2025-0815.xml", mail.Attachments.OfType<MimePart>().Single().FileName);
    }

    [Fact]
    public void Print_AndPrintAttachments_GiveTheirJobsToThePrinter()
    {
        var before = Directory.GetFiles(Printer).ToHashSet();
        var print = new TaskSettingsPrint();
        print.PrintSettings.PrinterName = "Buero";
        var printAttachments = new TaskSettingsPrintAttachments();
        printAttachments.PrintSettings.PrinterName = "Buero";

        List<ProcessedItem> items = Run(NewInput(out _), ProcessingMode.Xml, print, printAttachments);

        items.ForEach(Succeeded);
        string[] jobs = Directory.GetFiles(Printer).Where(f => !before.Contains(f)).OrderBy(Path.GetExtension).ToArray();
        Assert.Equal(new[] { ".pdf", ".png" }, jobs.Select(Path.GetExtension));
        Assert.StartsWith("%PDF", File.ReadAllText(jobs[0])[..4]);
    }

    [Fact]
    public void SaveToDatabase_GoesUpToTheConnection_AndEndsWithItsError()
    {
        var connection = new DatabaseConnection { Name = "Buchhaltung", Authentication = SQLServerSettings.Authentifications.SQLServer, UserName = "azg" };
        connection.ServerInfo.ServerName = "127.0.0.1";
        connection.SetPassword("geheim");
        var connections = DatabaseConnections.Load();
        connections.List.Add(connection);
        connections.Save();
        var task = new TaskSettingsSaveToDatabase();
        task.SQLServerSettings.DatabaseConnectionId = connection.Id;
        task.SQLServerSettings.DatabaseName = "Rechnungen";
        task.SQLServerSettings.TableName = "Eingang";

        ProcessedItem item = RunOne(task, out _);

        Assert.Equal(ProcessedItem.ResultStatus.Error, item.Status);
        Assert.NotEqual(Text("dje_THECONNECTIONISNOTCONF"), item.ErrorMessage);
        Assert.Contains("127.0.0.1", SQLServerInfo.GetConnectionString(task.SQLServerSettings));
    }

    [Fact]
    public void DatevExport_BooksEachTaxRate()
    {
        string input = NewInput(out string root);
        Options.Instance.Datev.ConsultantNumber = "29098";
        Options.Instance.Datev.ClientNumber = "55003";
        var task = new TaskSettingsDatevExport { TargetFolder = Path.Combine(root, "DATEV"), Account = "70001", ContraAccount = "3400" };

        ProcessedItem item = Run(input, ProcessingMode.Xml, task).Single();

        Succeeded(item);
        string[] lines = File.ReadAllLines(Path.Combine(root, "DATEV", "EXTF_Buchungsstapel_2025-03.csv"), System.Text.Encoding.Latin1);
        Assert.StartsWith("1190,00;\"H\";\"EUR\";;;;3400;70001;", lines[2]);
        Assert.StartsWith("107,00;", lines[3]);
    }

    [Fact]
    public void SepaCreditTransfer_WritesThePayment_AndAMistakeEndsTheChain()
    {
        string input = NewInput(out string root);
        var sepa = new TaskSettingsSepaCreditTransfer { TargetFolder = Path.Combine(root, "SEPA"), DebtorName = "Kunde AG", DebtorIban = "DE89370400440532013000" };

        ProcessedItem item = Run(input, ProcessingMode.Xml, sepa).Single();

        Succeeded(item);
        XNamespace ns = "urn:iso:std:iso:20022:tech:xsd:pain.001.001.03";
        XDocument file = XDocument.Load(Assert.Single(Directory.GetFiles(Path.Combine(root, "SEPA"))));
        var schemas = new XmlSchemaSet();
        schemas.Add(null, Path.Combine(Path.GetDirectoryName(InvoiceXml())!, "pain.001.001.03.subset.xsd"));
        file.Validate(schemas, (_, e) => Assert.Fail(e.Message));
        XElement tx = file.Descendants(ns + "CdtTrfTxInf").Single();
        Assert.Equal("1297.00", (string)tx.Element(ns + "Amt")!.Element(ns + "InstdAmt"));
        Assert.Equal("DE02120300000000202051", (string)tx.Element(ns + "CdtrAcct")!.Descendants(ns + "IBAN").Single());

        // checked mistakes: an empty target folder, a missing recipient
        var noFolder = new TaskSettingsSepaCreditTransfer { DebtorName = "Kunde AG", DebtorIban = "DE89370400440532013000" };
        var copy = new TaskSettingsCopy();
        copy.StorageManager.FixedPath = Path.Combine(root, "nie");
        List<ProcessedItem> items = Run(NewInput(out _), ProcessingMode.Xml, noFolder, copy);
        Assert.Equal((ProcessedItem.ResultStatus.Error, Text("dje_SEPATARGETFOLDERISMISSING_")), (items[0].Status, items[0].ErrorMessage));
        Assert.Equal(ProcessedItem.ResultStatus.Skipped, items[1].Status);

        item = RunOne(new TaskSettingsSendEmail { RecipientFixedEmailAddress = "" }, out _);
        Assert.Equal((ProcessedItem.ResultStatus.NoMatch, Text("dje_INVOICEHASNORECIPIEN")), (item.Status, item.ErrorMessage));
    }

    [Fact]
    public void PdfWithEmbeddedXml_ItsXmlIsTheAttachmentToSave()
    {
        NewInput(out string root);
        string pdf = Path.Combine(root, "in", "RE-2025-0815.pdf");
        var blank = new PdfSharp.Pdf.PdfDocument();
        blank.AddPage();
        blank.Save(pdf);
        s2industries.ZUGFeRD.PDF.InvoicePdfProcessor.SaveToPdf(pdf, s2industries.ZUGFeRD.ZUGFeRDVersion.Version23, s2industries.ZUGFeRD.Profile.EN16931,
            s2industries.ZUGFeRD.ZUGFeRDFormats.CII, pdf, s2industries.ZUGFeRD.InvoiceDescriptor.Load(InvoiceXml()));
        var task = new TaskSettingsSaveAttachments();
        task.StorageManager.FixedPath = Path.Combine(root, "XML");

        string pdf2 = Path.Combine(root, "in2", "RE-2025-0815.pdf");
        Directory.CreateDirectory(Path.GetDirectoryName(pdf2)!);
        File.Copy(pdf, pdf2);
        var saveXml = new TaskSettingsSaveFile();
        saveXml.StorageManager.FixedPath = Path.Combine(root, "Extrahiert");

        Succeeded(Run(pdf, ProcessingMode.Pdf, task).Single());
        Succeeded(Run(pdf2, ProcessingMode.PdfExtractedXml, saveXml).Single());

        Assert.Equal(File.ReadAllBytes(Path.Combine(root, "XML", "factur-x.xml")), File.ReadAllBytes(Path.Combine(root, "Extrahiert", "RE-2025-0815.xml")));

        XNamespace rsm = "urn:un:unece:uncefact:data:standard:CrossIndustryInvoice:100", ram = "urn:un:unece:uncefact:data:standard:ReusableAggregateBusinessInformationEntity:100";
        Assert.Equal("RE-2025-0815", XDocument.Load(Path.Combine(root, "XML", "factur-x.xml")).Descendants(rsm + "ExchangedDocument").Elements(ram + "ID").Single().Value);
    }
}
