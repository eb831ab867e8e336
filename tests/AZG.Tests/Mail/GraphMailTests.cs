using System.Net;
using System.Net.Sockets;
using MailSink;
using MelroLia;
using MimeKit;
using PrisaRel;
using Xunit;

namespace AZG.Tests.Mail;

public class GraphMailTests
{
    [Fact]
    public void ExchangeOnlineMailArrivesAtTheGraphEndpoint()
    {
        string folder = Path.Combine(Path.GetTempPath(), "azg-graph-" + Guid.NewGuid().ToString("N"));
        Directory.CreateDirectory(folder);
        string invoice = Path.Combine(folder, "Rechnung 4712.pdf");
        File.WriteAllBytes(invoice, "%PDF-1.7 Rechnung"u8.ToArray());
        var probe = new TcpListener(IPAddress.Loopback, 0);
        probe.Start();
        int port = ((IPEndPoint)probe.LocalEndpoint).Port;
        probe.Stop();
        using var sink = new GraphSink(Path.Combine(folder, "sink"), port);
        Environment.SetEnvironmentVariable(GraphAuthHelper.GraphEndpointEnvironmentVariable, $"http://127.0.0.1:{port}/v1.0");
        Environment.SetEnvironmentVariable(GraphAuthHelper.TokenCacheFolderEnvironmentVariable, Path.Combine(folder, "tokens"));
        var settings = new MailSettings
        {
            AccountType = MailAccountType.ExchangeOnline,
            ExchangeOnline = { Username = "buchhaltung@example.org", ClientId = "11111111-2222-3333-4444-555555555555" },
        };

        MailSender.Send(settings, MailSender.Build(settings, new[] { "kunde@example.org" }, null, null, "Rechnung 4712", "Anbei die Rechnung.", new[] { invoice }));

        MimeMessage received = MimeMessage.Load(Directory.GetFiles(Path.Combine(folder, "sink")).Single());
        Assert.Equal("Rechnung 4712", received.Subject);
        Assert.Equal("buchhaltung@example.org", received.From.Mailboxes.Single().Address);
        Assert.Equal("Rechnung 4712.pdf", received.Attachments.OfType<MimePart>().Single().FileName);
    }
}
