/*
 * Opens PDF files through one shared loader and runs a ColumnAssigner over each opened document to
 * get PageTextData. That data is then turned into exported text, HTML, plain layout text or an
 * annotated page image. Each call reads the current settings object and the stored scale value at
 * the moment it runs. Text and HTML export receive a FieldDescriptor whose resolver reads regions
 * from the document while it is still open. Warmup passes a license key to the library's static
 * initializer.
 */
using System.Collections.Generic;
using System.Linq;
using PdfParserLibrary.DocumentModel;

internal sealed class DocumentLoader
{
    /// <summary>
    /// GetOptions returns this same instance, so changes made to it by a caller affect every later
    /// extraction until SetOptions replaces it.
    /// </summary>
    private TuningSettings _pdfParser = new TuningSettings();
    /// <summary>
    /// Despite the accessor names, this value is the default render scale. RenderPage uses it when
    /// zoom is null, and FindOutputRect uses it for region rendering, e.g. 2.0 unless it is
    /// changed.
    /// </summary>
    private double _lineTolerance = 2.0;
    /// <summary>
    /// Shared by every method, while each call opens and disposes its own document.
    /// </summary>
    private readonly PdfDocumentLoader _contentOperationParser = new PdfDocumentLoader();

    public static void Warmup(string licenseKey)
    {
        PdfDocumentLoader.InitializeLibrary(licenseKey);
    }

    public TuningSettings GetOptions()
    {
        return _pdfParser;
    }


    public void SetOptions(TuningSettings pdfParser)
    {
        _pdfParser = pdfParser;
    }

    public double GetFallbackFontSize()
    {
        return _lineTolerance;
    }

    public void SetFallbackFontSize(double lineTolerance)
    {
        _lineTolerance = lineTolerance;
    }

    /// <summary>
    /// Reads the specified PDF file and extracts its page text data.
    /// </summary>
    /// <param name="fileName">The name of the PDF file.</param>
    /// <returns>The extracted page text data.</returns>
    public PageTextData ReadPage(string fileName)
    {
        using (IInvoiceDocument document = _contentOperationParser.Open(fileName, null))
        {
            return new ColumnAssigner(GetOptions()).ExtractPage(document);
        }
    }

    
    public string ExtractText(string fileName, string label)
    {
        using (IInvoiceDocument document = _contentOperationParser.Open(fileName, null))
        {
            PageTextData pageTextData = new ColumnAssigner(GetOptions()).ExtractPage(document);

            // Export runs inside the using block because the resolver holds the open document and
            // may render regions from it during export.
            MarkdownExporter exporter = new MarkdownExporter { Options = CreateFieldDescriptor(document, label) };
            string result = exporter.Export(pageTextData);

            return result;
        }
    }

    public string ExtractMarkup(string fileName, string label)
    {
        using (IInvoiceDocument document = _contentOperationParser.Open(fileName, null))
        {
            PageTextData pageTextData = new ColumnAssigner(GetOptions()).ExtractPage(document);

            LegacyTextRenderer exporter = new LegacyTextRenderer { Options = CreateFieldDescriptor(document, label) };
            return exporter.GenerateHtml(pageTextData);
        }
    }

    public string ExtractPlainText(string fileName)
    {
        return new LayoutTextSerializer().BuildFormText(ReadPage(fileName));
    }


    public byte[] RenderPage(string fileName, int pageNumberZeroBased, double? zoom)
    {
        // A null zoom falls back to the stored value, e.g. RenderPage(f, 0, null) renders at 2.0
        // by default.
        double scale = zoom ?? GetFallbackFontSize();

        using IInvoiceDocument document = _contentOperationParser.Open(fileName, null);
        // The whole document is extracted only to reach this page's annotations, so
        // pageNumberZeroBased must be in range for both GetPage and Annotations.
        PageTextData pageTextData = new ColumnAssigner(GetOptions()).ExtractPage(document);

        using IInvoicePage page = document.GetPage(pageNumberZeroBased);
        PageBitmap bitmap = page.RenderBitmap(scale);
        Segment segment = new Segment(bitmap.GetWidth(), bitmap.GetHeight(), bitmap.GetStride(), bitmap.GetData());

        return new AnnotationRenderer().RenderToBytes(segment, pageTextData.Annotations[pageNumberZeroBased], scale);
    }

    /// <summary>
    /// Returns the pages in the same order as files. When detection is enabled and the filter
    /// yields at least one placement, the same pages are clustered a second time, and only the
    /// count of placements is used.
    /// </summary>
    public (IReadOnlyList<PageTextData>, LookupSnapshot) DeduplicateLines(IReadOnlyList<string> files, bool useInformationDetection)
    {
        List<PageTextData> pages = files.Select(ReadPage).ToList();
        ColumnClusterer clusterer = new ColumnClusterer(null);
        LookupSnapshot snapshot = clusterer.Cluster(pages);
        if (useInformationDetection && new PdfPageCandidateFilterService(null).BuildPlacements(pages, snapshot).Count > 0)
        {
            snapshot = clusterer.Cluster(pages);
        }
        return (pages, snapshot);
    }

    private FieldDescriptor CreateFieldDescriptor(IInvoiceDocument document, string label)
    {
        // Captures the document and this loader, so the scale is read when the resolver runs and
        // not when the descriptor is built.
        SearchContext context = new SearchContext
        {
            document = document,
            owner = this
        };

        // A null label gives exporters a null Options.
        if (label == null)
        {
            return null;
        }

        return new FieldDescriptor
        {
            Label = label,
            ValueResolver = context.FindOutputRect
        };
    }

    private sealed class SearchContext
    {
        public IInvoiceDocument document;
        public DocumentLoader owner;

        /// <summary>
        /// Tries the page's image bitmap for the quad first, then renders the region at the stored
        /// scale, and returns null only when both give null.
        /// </summary>
        internal Segment? FindOutputRect(int pageIndex, Rect rect)
        {
            using (IInvoicePage page = document.GetPage(pageIndex))
            {
                Quad quad = new Quad(rect.X, rect.Y, rect.Width, rect.Height);
                PageBitmap bitmap = page.GetImageBitmap(quad) ?? page.RenderRegion(quad, owner.GetFallbackFontSize());

                if (bitmap == null)
                {
                    return null;
                }

                return new Segment(bitmap.GetWidth(), bitmap.GetHeight(), bitmap.GetStride(), bitmap.GetData());
            }
        }
    }
}
