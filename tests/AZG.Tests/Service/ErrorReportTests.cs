using MailSink;
using MelroLia;
using MimeKit;
using Xunit;

namespace AZG.Tests.Service;

[Collection("Service")]
public class ErrorReportTests(ServiceRoot env)
{
    [Fact]
    public void ErrorLog_GroupsOneFailure_AndTheReportIsMailed()
    {
        var log = new ErrorLog { ApplicationName = ErrorLog.ApplicationNames.Processor };
        log.Add(new ErrorLogItem(new IOException("Cannot open '/in/RE-4711.pdf' after 3 tries")));
        log.Add(new ErrorLogItem(new IOException("Cannot open '/in/RE-4712.pdf' after 5 tries")));
        ErrorLogItem item = Assert.Single(ErrorLog.Load(ErrorLog.ApplicationNames.Processor).Items);
        Assert.Equal(2, item.OccurrenceCount);

        string report = ErrorLog.WriteErrorReport(null, null, env.Folder("Reports"));
        Assert.Contains("RE-4711.pdf", File.ReadAllText(report));

        using var sink = new SmtpSink(env.Folder("Sink"));
        Options.Instance.Transmissions = new OptionsTransmissions
        {
            Host = "127.0.0.1",
            Port = sink.Port,
            SMTPEncryption = SendSettings.SMTPEncryptions.None,
            SenderEmailAddress = "axp@example.org",
        };
        Assert.True(ErrorReportSender.TrySend(report, "support@example.org", out string error), error);
        MimeMessage mail = MimeMessage.Load(Directory.GetFiles(env.Folder("Sink")).Single());
        Assert.Equal(Path.GetFileName(report), mail.Attachments.OfType<MimePart>().Single().FileName);

        Options.Instance.ErrorReport.Recipients = string.Empty;
        Assert.False(ErrorReportSender.TrySend(report, null, out error));
        Assert.Contains("kein Empfänger", error);
    }
}
