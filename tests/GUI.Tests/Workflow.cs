using System.Linq;
using Avalonia;
using Avalonia.Controls;
using Avalonia.Headless;
using Avalonia.Interactivity;
using Avalonia.LogicalTree;
using Avalonia.Threading;
using AutomaticZugferdGenerator.Services;
using AutomaticZugferdGenerator.ViewModels;
using AutomaticZugferdGenerator.Views;
using InvoiceCore;
using InvoiceRecognition;
using PdfSharp.Drawing;
using PdfSharp.Fonts;
using PrisaRel;

// one headless Avalonia session at a time: the platform is process-wide
[assembly: Xunit.CollectionBehavior(DisableTestParallelization = true)]

namespace GUI.Tests;

/// <summary>A data root with the seller's profile and rules, invoices drawn like the recognition tests draw them, and the
/// main window as the app opens it (headless).</summary>
internal sealed class Workflow
{
    public readonly string Root = Directory.CreateTempSubdirectory("azg-gui-flow").FullName;
    public string Samples => Path.Combine(Root, "Muster");
    public string Input => Path.Combine(Root, "Eingang");
    public ProfileStore Store => new(Root);

    public Workflow()
    {
        Directory.CreateDirectory(Input);
        var rules = new ExtractionRules { Seller = new SellerConfig { Name = "Muster GmbH" } };
        rules.Fields["InvoiceNumber"] = new LabelRule { Labels = ["Rechnungsnummer"] };
        rules.Fields["InvoiceDate"] = new LabelRule { Labels = ["Rechnungsdatum"] };
        rules.Totals.Net = ["Nettobetrag"];
        rules.Totals.VatLabels = ["MwSt"];
        rules.Totals.Gross = ["Rechnungsbetrag"];
        rules.Buyer.SectionLabels = ["Rechnungsempfänger"];
        Directory.CreateDirectory(Samples);
        rules.Save(ExtractionRules.PathIn(Samples));
        Invoice(Path.Combine(Samples, "muster.pdf"), "RE-2024-0815");
    }

    public ProcessingProfile Profile() => new() { Name = "Muster GmbH", SampleFolder = Samples, InputFolder = Input, OutputFolder = Path.Combine(Root, "Ausgang"), TrainingCount = 0 };

    /// <summary>AZGProcessor's pass over the profiles' input folders; the log entries it writes.</summary>
    public List<LogEntry> Process()
    {
        var log = new ProcessingLog(Root);
        var entries = new List<LogEntry>();
        log.EntryAdded += entries.Add;
        new ProcessorService(Store, log, Path.Combine(Root, "Work")).RunOnce();
        return entries;
    }

    public static void Invoice(string file, string number, string buyer = "Beispiel AG", bool withDate = true)
    {
        if (GlobalFontSettings.FontResolver == null) GlobalFontSettings.FontResolver = new SansResolver();
        using (var document = new PdfSharp.Pdf.PdfDocument())
        {
            using var gfx = XGraphics.FromPdfPage(document.AddPage());
            var font = new XFont("Sans", 10);
            void Text(string text, double x, double y) => gfx.DrawString(text, font, XBrushes.Black, x, y);
            Text("Muster GmbH · Lindenweg 1 · 20095 Hamburg", 50, 110);
            Text("Rechnungsempfänger", 50, 130);
            Text(buyer, 50, 145);
            Text("Hauptstraße 5", 50, 160);
            Text("10115 Berlin", 50, 175);
            Text("Rechnungsnummer: " + number, 340, 145);
            if (withDate) Text("Rechnungsdatum: 15.03.2024", 340, 160);
            Text("Bestellnummer: PO-4711", 340, 190); // no rule reads it
            Text("Pos", 50, 270); Text("Beschreibung", 90, 270); Text("Menge", 300, 270); Text("Einzelpreis", 360, 270); Text("Gesamtpreis", 460, 270);
            Text("1", 50, 288); Text("Beratung", 90, 288); Text("10", 300, 288); Text("100,00", 360, 288); Text("1.000,00", 460, 288);
            Text("Nettobetrag", 340, 350); Text("1.000,00", 460, 350);
            Text("MwSt 19 %", 340, 366); Text("190,00", 460, 366);
            Text("Rechnungsbetrag", 340, 382); Text("1.190,00", 460, 382);
            document.Save(file);
        }
        File.SetLastWriteTimeUtc(file, DateTime.UtcNow.AddMinutes(-1)); // settled for the processor
    }

    /// <summary>One headless session for all the tests: sessions started and disposed one after another fail now and then.</summary>
    public static readonly HeadlessUnitTestSession Session = HeadlessUnitTestSession.StartNew(typeof(MainWindowTests));

    /// <summary>Runs <paramref name="job"/> on the UI thread with the main window open on this data root.</summary>
    public T WithMainWindow<T>(Func<MainWindow, MainWindowViewModel, T> job)
    {
        return Session.Dispatch(() =>
        {
            AppData.Initialize(Root);
            var vm = new MainWindowViewModel();
            var window = new MainWindow { DataContext = vm };
            window.Show();
            try { return job(window, vm); }
            finally { vm.Stop(); window.Close(); }
        }, CancellationToken.None).GetAwaiter().GetResult();
    }

    /// <summary>Opens the profile settings of the selected profile (or a new one) as the main window does.</summary>
    public static ProfileSettingsWindow OpenSettings(MainWindow window, MainWindowViewModel vm, bool isNew)
    {
        (isNew ? vm.NewProfileCommand : vm.EditProfileCommand).Execute(null);
        Pump();
        return window.OwnedWindows.OfType<ProfileSettingsWindow>().Single();
    }

    public static void Click(Window window, string label)
    {
        window.GetLogicalDescendants().OfType<Button>().First(b => b.Content as string == label).RaiseEvent(new RoutedEventArgs(Button.ClickEvent));
        Pump();
    }

    /// <summary>Runs the dispatcher until <paramref name="done"/> holds (background work posts back to it).</summary>
    public static void Pump(Func<bool>? done = null)
    {
        var until = DateTime.UtcNow.AddSeconds(30);
        do
        {
            Dispatcher.UIThread.RunJobs();
            if (done == null) return;
            Thread.Sleep(50);
        } while (!done() && DateTime.UtcNow < until);
    }

    public static string Texts(Control control) =>
        string.Join("\n", control.GetLogicalDescendants().OfType<TextBlock>().Select(t => t.Text));

    private sealed class SansResolver : IFontResolver
    {
        public FontResolverInfo ResolveTypeface(string familyName, bool bold, bool italic) => new("DejaVuSans");

        public byte[] GetFont(string faceName) => File.ReadAllBytes("/usr/share/fonts/truetype/dejavu/DejaVuSans.ttf");
    }
}
