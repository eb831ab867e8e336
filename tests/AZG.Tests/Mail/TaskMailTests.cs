using System.Net;
using System.Net.Sockets;
using System.Runtime.CompilerServices;
using MailSink;
using MimeKit;
using PrisaRel;
using Xunit;

namespace AZG.Tests.Mail;

/// <summary>A profile's send-e-mail task (PrisaRel.TaskRunner) through the local SMTP server.</summary>
public class TaskMailTests
{
    private static string InvoiceXml([CallerFilePath] string source = "") => Path.Combine(Path.GetDirectoryName(source)!, "..", "Tasks", "invoice.xml");

    private static List<TaskResult> SendInvoice(string folder, int port)
    {
        string invoice = Path.Combine(folder, "RE-2025-0815.pdf");
        File.WriteAllBytes(invoice, "%PDF-1.7 Rechnung"u8.ToArray());
        var profile = new ProcessingProfile { Name = "Eingang" };
        profile.Tasks.Add(new ProfileTask { Type = TaskType.SendEmail, Recipient = "kunde@example.org", Subject = "Ihre Rechnung", Message = "Anbei die Rechnung." });
        var options = new AppOptions();
        options.Mail = new MailSettings { Host = "127.0.0.1", Port = port, Encryption = MailEncryption.None, SenderName = "Buchhaltung", SenderEmailAddress = "rechnung@example.org" };
        var context = new TaskContext
        {
            CurrentFile = invoice,
            Xml = File.ReadAllBytes(InvoiceXml()),
            OriginalFileName = Path.GetFileName(invoice),
            ProfileName = profile.Name,
        };
        return TaskRunner.Run(profile, context, new TaskEnvironment { Root = folder, Options = options });
    }

    [Fact]
    public void TheTaskDeliversTheInvoiceOrKeepsADraftWhenTheServerIsUnreachable()
    {
        string folder = Path.Combine(Path.GetTempPath(), "azg-taskmail-" + Guid.NewGuid().ToString("N"));
        Directory.CreateDirectory(folder);
        using (var sink = new SmtpSink(Path.Combine(folder, "sink")))
        {
            Assert.Equal(TaskOutcome.Success, SendInvoice(folder, sink.Port).Single().Status);
            MimeMessage received = MimeMessage.Load(Directory.GetFiles(Path.Combine(folder, "sink")).Single());
            Assert.Equal("Ihre Rechnung", received.Subject);
            Assert.Equal("RE-2025-0815.pdf", received.Attachments.OfType<MimePart>().Single().FileName);
        }

        var probe = new TcpListener(IPAddress.Loopback, 0);
        probe.Start();
        int closed = ((IPEndPoint)probe.LocalEndpoint).Port;
        probe.Stop();
        TaskResult failed = SendInvoice(folder, closed).Single();
        Assert.Equal(TaskOutcome.Error, failed.Status);
        Assert.StartsWith("Versand fehlgeschlagen: ", failed.Text);
    }
}
