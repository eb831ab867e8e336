using System.Globalization;
using System.Net;
using System.Net.Sockets;
using MailSink;
using MelroLia;
using PdfSharp.Drawing;
using Xunit;

namespace AZG.Tests.AZGProcessor;

/// <summary>AZGProcessor from its entry point (StartupRunner.Main) on a data root of its own.</summary>
[Collection("Service")]
public class ProcessorStartTests
{
    private static string NewRoot()
    {
        string root = Path.Combine(Path.GetTempPath(), "azg-processor-" + Guid.NewGuid().ToString("N"));
        Directory.CreateDirectory(root);
        return root;
    }

    // Main points MelroLia's data folder at the data root and sets the product's culture; the other tests keep theirs.
    private static int Run(params string[] args)
    {
        string? appData = Environment.GetEnvironmentVariable("AXP2_APPDATA_OVERRIDE");
        var (culture, uiCulture) = (CultureInfo.CurrentCulture, CultureInfo.CurrentUICulture);
        try { return StartupRunner.Main(args); }
        finally
        {
            Environment.SetEnvironmentVariable("AXP2_APPDATA_OVERRIDE", appData);
            (CultureInfo.DefaultThreadCurrentCulture, CultureInfo.DefaultThreadCurrentUICulture) = (null, null);
            (CultureInfo.CurrentCulture, CultureInfo.CurrentUICulture) = (culture, uiCulture);
        }
    }

    [Fact]
    public void AOnePassRunsInTheDemoAndStopsOnceItHasRunOut()
    {
        string root = NewRoot();
        Assert.Equal(0, Run("-profile", root, "-once"));

        // the first use recorded by that start, moved 31 days back: the demo is over, nothing is processed
        string firstUse = Path.Combine(root, "FirstUse.dat");
        string[] entry = File.ReadAllText(firstUse).Trim().Split('=');
        File.WriteAllText(firstUse, entry[0] + "=" + DateTime.Parse(entry[1]).AddDays(-31).ToString("yyyy-MM-dd"));
        Assert.Equal(2, Run("-profile", root, "-once"));
    }

    [Fact]
    public void TheSelfTestPassesThroughTheRealClasses()
    {
        var probe = new TcpListener(IPAddress.Loopback, 0);
        probe.Start();
        int port = ((IPEndPoint)probe.LocalEndpoint).Port;
        probe.Stop();
        using var sink = new GraphSink(Path.Combine(NewRoot(), "sink"), port);
        Environment.SetEnvironmentVariable(GraphAuthHelper.GraphEndpointEnvironmentVariable, $"http://127.0.0.1:{port}/v1.0");

        var output = new StringWriter();
        TextWriter console = Console.Out;
        Console.SetOut(output);
        try { Run("-core"); }
        finally { Console.SetOut(console); }

        // every class round trip, the licence manager's probe and the Exchange Online session pass
        string[] lines = output.ToString().Split('\n', StringSplitOptions.TrimEntries);
        foreach (string check in new[] { "ProcessingProfile", "ExtractionRules", "AppOptions", "LogEntry", "8.3-Kurzformen", "Exchange-Online-Sitzung lädt ohne COM-Assembly" })
            Assert.Contains("[Bestanden] " + check, lines);
    }

    [Fact]
    public void VerifyPdfAPassesAPdfAndFailsAFileThatIsNone()
    {
        string root = NewRoot();
        string pdf = Path.Combine(root, "Rechnung.pdf");
        using (var document = new PdfSharp.Pdf.PdfDocument())
        {
            using (var g = XGraphics.FromPdfPage(document.AddPage()))
                g.DrawRectangle(XBrushes.Black, 72, 100, 120, 60);
            document.Save(pdf);
        }
        string text = Path.Combine(root, "Notiz.pdf");
        File.WriteAllText(text, "keine PDF-Datei");

        Assert.Equal(0, Run("-verifypdfa", pdf));
        Assert.Equal(1, Run("-verifypdfa", pdf, text));
    }
}
