// Stand-in for DevExpress.Pdf (DevExpress PDF Document API): load, edit document information and
// attachments, attach a ZUGFeRD/Factur-X invoice, save and print – on PDFsharp.
using PdfSharp.Pdf;
using PdfSharp.Pdf.Advanced;
using PdfSharp.Pdf.IO;

namespace DevExpress.Pdf
{
    public sealed class PdfDocumentProcessor : IDisposable
    {
        private PdfSharp.Pdf.PdfDocument? native;
        private string? sourcePath;

        public PdfDocument Document => new(native ?? throw new InvalidOperationException("No document is loaded."));

        public void LoadDocument(string path)
        {
            sourcePath = path;
            Load(File.ReadAllBytes(path));
        }

        public void LoadDocument(Stream stream, bool detachStreamAfterLoadComplete)
        {
            var buffer = new MemoryStream();
            stream.CopyTo(buffer);
            Load(buffer.ToArray());
        }

        private void Load(byte[] bytes)
        {
            native?.Dispose();
            native = PdfReader.Open(new MemoryStream(bytes), PdfDocumentOpenMode.Modify);
        }

        public void SaveDocument(string path)
        {
            using var file = File.Create(path);
            SaveDocument(file);
        }

        public void SaveDocument(Stream stream)
        {
            var doc = native ?? throw new InvalidOperationException("No document is loaded.");
            PdfA.Save(doc, stream);
        }

        /// <summary>Removes the file from the EmbeddedFiles name tree and from every AF array.</summary>
        public void DeleteAttachment(PdfFileAttachment attachment)
        {
            var doc = native ?? throw new InvalidOperationException("No document is loaded.");
            PdfA.RemoveEmbeddedFile(doc, attachment.Specification);
        }

        /// <summary>Raised before a page is printed; the page orientation can be changed.</summary>
        public event EventHandler<PdfQueryPageSettingsEventArgs>? QueryPageSettings;

        /// <summary>Raised when a page is printed; the graphics can be transformed.</summary>
        public event EventHandler<PdfPrintPageEventArgs>? PrintPage;

        /// <summary>Sends the document to the printer host (see <see cref="PrinterHost"/>).</summary>
        public void Print(PdfPrinterSettings settings)
        {
            var doc = native ?? throw new InvalidOperationException("No document is loaded.");
            var pages = settings.PageNumbers is { Length: > 0 } numbers ? numbers : Enumerable.Range(1, doc.PageCount).ToArray();
            foreach (var number in pages)
            {
                var pageSettings = new PdfPageSettings(OperatingSystem.IsWindows() && settings.Settings.DefaultPageSettings.Landscape);
                QueryPageSettings?.Invoke(this, new PdfQueryPageSettingsEventArgs(number, pageSettings));
                PrintPage?.Invoke(this, new PdfPrintPageEventArgs(number, pageSettings));
            }
            PrinterHost.Print(SaveSelection(doc, pages), settings);
        }

        private static byte[] SaveSelection(PdfSharp.Pdf.PdfDocument doc, int[] pages)
        {
            using var output = new MemoryStream();
            if (pages.Length == doc.PageCount)
            {
                doc.Save(output, false);
                return output.ToArray();
            }
            using var copy = new MemoryStream();
            doc.Save(copy, false);
            var import = PdfReader.Open(copy, PdfDocumentOpenMode.Import);
            var selection = new PdfSharp.Pdf.PdfDocument();
            foreach (var number in pages.Where(n => n >= 1 && n <= import.PageCount))
                selection.AddPage(import.Pages[number - 1]);
            selection.Save(output, false);
            return output.ToArray();
        }

        public void Dispose() => native?.Dispose();
    }

    /// <summary>A loaded PDF document.</summary>
    public sealed class PdfDocument
    {
        internal PdfDocument(PdfSharp.Pdf.PdfDocument native) { Native = native; }

        internal PdfSharp.Pdf.PdfDocument Native { get; }

        public IList<PdfPage> Pages => Enumerable.Range(0, Native.PageCount).Select(i => new PdfPage(Native.Pages[i])).ToList();

        public IList<object> OutputIntents
            => (Native.Internals.Catalog.Elements.GetArray("/OutputIntents")?.Elements.Cast<object>() ?? Enumerable.Empty<object>()).ToList();

        /// <summary>The catalog's optional content properties (OCProperties), or null.</summary>
        public object? OptionalContentProperties => Native.Internals.Catalog.Elements.GetDictionary("/OCProperties");

        /// <summary>The entries of the document information beyond the standard ones.</summary>
        public PdfCustomProperties CustomProperties => new(Native.Info);

        public string? Author { get => Get("/Author"); set => Set("/Author", value); }
        public string? Title { get => Get("/Title"); set => Set("/Title", value); }
        public string? Subject { get => Get("/Subject"); set => Set("/Subject", value); }
        public string? Keywords { get => Get("/Keywords"); set => Set("/Keywords", value); }
        public string? Creator { get => Get("/Creator"); set => Set("/Creator", value); }
        public string? Producer { get => Get("/Producer"); set => Set("/Producer", value); }

        private string? Get(string key) => Native.Info.Elements.ContainsKey(key) ? Native.Info.Elements.GetString(key) : null;

        private void Set(string key, string? value)
        {
            if (value == null) Native.Info.Elements.Remove(key);
            else Native.Info.Elements.SetString(key, value);
        }

        public IEnumerable<PdfFileAttachment> FileAttachments
            => PdfA.EmbeddedFiles(Native).Select(f => new PdfFileAttachment(f.Name, f.Specification)).ToList();

        /// <summary>Embeds the invoice XML (factur-x.xml, for XRechnung xrechnung.xml) with its AFRelationship
        /// and writes the PDF/A-3b XMP metadata with the Factur-X extension schema.</summary>
        public void AttachZugferdInvoice(byte[] xml, PdfZugferdVersion version, PdfZugferdConformanceLevel level)
        {
            var fileName = level == PdfZugferdConformanceLevel.XRechnung ? "xrechnung.xml" : "factur-x.xml";
            var relationship = level == PdfZugferdConformanceLevel.XRechnung ? "Source" : "Alternative";
            PdfA.AddEmbeddedFile(Native, fileName, xml, "text/xml", "Factur-X/ZUGFeRD invoice", relationship);
            var levelText = level switch
            {
                PdfZugferdConformanceLevel.Minimum => "MINIMUM",
                PdfZugferdConformanceLevel.BasicWL => "BASIC WL",
                PdfZugferdConformanceLevel.Basic => "BASIC",
                PdfZugferdConformanceLevel.EN16931 => "EN 16931",
                PdfZugferdConformanceLevel.Extended => "EXTENDED",
                _ => "XRECHNUNG",
            };
            PdfA.Invoice.AddOrUpdate(Native, new PdfA.InvoiceFacts("INVOICE", fileName, "1.0", levelText));
            PdfA.MakePdfA3b(Native, new List<PdfConversionIssue>());
        }
    }

    public sealed class PdfPage
    {
        internal PdfPage(PdfSharp.Pdf.PdfPage page)
        {
            var box = page.Elements.ContainsKey("/CropBox") ? page.CropBox : page.MediaBox;
            CropBox = new PdfRectangle(box.X1, box.Y1, box.X2, box.Y2);
            Rotate = page.Rotate;
        }

        public PdfRectangle CropBox { get; }

        public int Rotate { get; }
    }

    public sealed class PdfRectangle
    {
        public PdfRectangle(double left, double bottom, double right, double top)
        {
            Left = left; Bottom = bottom; Right = right; Top = top;
        }

        public double Left { get; }
        public double Bottom { get; }
        public double Right { get; }
        public double Top { get; }
        public double Width => Math.Abs(Right - Left);
        public double Height => Math.Abs(Top - Bottom);
    }

    /// <summary>Custom entries of the document information dictionary.</summary>
    public sealed class PdfCustomProperties
    {
        private static readonly HashSet<string> Standard = new()
            { "/Title", "/Author", "/Subject", "/Keywords", "/Creator", "/Producer", "/CreationDate", "/ModDate", "/Trapped" };

        private readonly PdfDictionary info;

        internal PdfCustomProperties(PdfDictionary info) { this.info = info; }

        private List<string> Keys => info.Elements.Keys.Where(k => !Standard.Contains(k)).ToList();

        public int Count => Keys.Count;

        public void Clear()
        {
            foreach (var key in Keys) info.Elements.Remove(key);
        }
    }

    public sealed class PdfFileAttachment
    {
        internal PdfFileAttachment(string fileName, PdfDictionary specification)
        {
            FileName = fileName;
            Specification = specification;
        }

        internal PdfDictionary Specification { get; }

        public string FileName { get; }
    }
}
