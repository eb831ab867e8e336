using MailSink;
using MelroLia;
using MimeKit;
using Xunit;

namespace AZG.Tests.Mail;

public class SmtpMailTests
{
    [Fact]
    public void SendDeliversTheMessageWithTheInvoiceAttached()
    {
        string folder = Path.Combine(Path.GetTempPath(), "azg-smtp-" + Guid.NewGuid().ToString("N"));
        Directory.CreateDirectory(folder);
        string invoice = Path.Combine(folder, "Rechnung 4711.pdf");
        File.WriteAllBytes(invoice, "%PDF-1.7 Rechnung"u8.ToArray());
        using var sink = new SmtpSink(Path.Combine(folder, "sink"));
        var settings = new OptionsTransmissions
        {
            Host = "127.0.0.1",
            Port = sink.Port,
            SMTPEncryption = SendSettings.SMTPEncryptions.None,
            SenderName = "Buchhaltung",
            SenderEmailAddress = "rechnung@example.org",
        };

        EmailSenderSMTP.Send(settings, new[] { "kunde@example.org" }, "Rechnung 4711", "Anbei die Rechnung.", false, new[] { invoice }, out _);

        MimeMessage received = MimeMessage.Load(Directory.GetFiles(Path.Combine(folder, "sink")).Single());
        Assert.Equal("Rechnung 4711", received.Subject);
        Assert.Equal("kunde@example.org", received.To.Mailboxes.Single().Address);
        MimePart attachment = received.Attachments.OfType<MimePart>().Single();
        Assert.Equal("Rechnung 4711.pdf", attachment.FileName);
        using var content = new MemoryStream();
        attachment.Content.DecodeTo(content);
        Assert.Equal(File.ReadAllBytes(invoice), content.ToArray());
    }
}
