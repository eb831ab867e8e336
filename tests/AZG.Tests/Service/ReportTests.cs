using MailSink;
using MelroLia;
using MimeKit;
using Xunit;

namespace AZG.Tests.Service;

[Collection("Service")]
public class ReportTests(ServiceRoot env)
{
    [Fact]
    public void ScheduledReport_IsDue_StoredAndMailed()
    {
        var report = new OptionsReport { StoreReport = true, StorageDirectory = env.Folder("Berichte"), SendReport = true, Recipients = "chef@example.org", Interval = OptionsReport.Intervals.Day };
        DateTime now = new DateTime(2026, 3, 2, 9, 0, 0);
        Assert.True(ReportScheduler.IsDue(report, now, now.AddDays(-1)));
        Assert.False(ReportScheduler.IsDue(report, now, now.AddMinutes(-30)));

        InvoiceFileInfos.Instance.Initialize();
        var processed = new InvoiceFileInfo { OriginalFileType = InvoiceFileExtensions.pdf, ProcessedItems = { new ProcessedItem { TaskType = TaskType.Copy, Status = ProcessedItem.ResultStatus.Success, TimeStamp = now.AddDays(-1) } } };
        processed.OriginalPath[InvoiceFileExtensions.pdf] = new InvoiceFileInfo.PathParts { FolderPath = "/eingang", FileName = "RE-4711.pdf" };
        InvoiceFileInfos.Instance.AddOrUpdate(processed, true);
        using var sink = new SmtpSink(env.Folder("ReportSink"));
        Options.Instance.Transmissions = new OptionsTransmissions { Host = "127.0.0.1", Port = sink.Port, SMTPEncryption = SendSettings.SMTPEncryptions.None, SenderEmailAddress = "axp@example.org" };
        ReportSender.Result result = new ReportSender().CreateAndDeliver(report, now);

        Assert.True(result.Success, result.ErrorMessage);
        Assert.Equal(1, result.InvoiceCount);
        using (var workbook = new ClosedXML.Excel.XLWorkbook(result.SavedPath))
            Assert.NotEmpty(workbook.Worksheets);
        MimeMessage mail = MimeMessage.Load(Directory.GetFiles(env.Folder("ReportSink")).Single());
        Assert.Equal(Path.GetFileName(result.SavedPath), mail.Attachments.OfType<MimePart>().Single().FileName);
    }
}
