// Stand-in for DevExpress.Pdf: converts a PDF to PDF/A-3b (on PDFsharp, see PdfA) and reports
// what it changed (warnings) and what it could not mend (errors).
using PdfSharp.Pdf.IO;

namespace DevExpress.Pdf
{
    public sealed class PdfDocumentConverter : IDisposable
    {
        private readonly PdfSharp.Pdf.PdfDocument document;

        public PdfDocumentConverter(Stream stream, object? options, bool leaveOpen)
        {
            var buffer = new MemoryStream();
            stream.CopyTo(buffer);
            if (!leaveOpen) stream.Dispose();
            document = PdfReader.Open(new MemoryStream(buffer.ToArray()), PdfDocumentOpenMode.Modify);
        }

        public PdfConversionReport? ConversionReport { get; private set; }

        public void Convert(PdfCompatibility compatibility)
        {
            var issues = new List<PdfConversionIssue>();
            PdfA.MakePdfA3b(document, issues);
            var status = issues.Any(i => i.Severity == PdfConversionIssueSeverity.Error) ? PdfConversionStatus.Failure
                : issues.Any(i => i.Severity == PdfConversionIssueSeverity.Warning) ? PdfConversionStatus.PartialSuccess
                : PdfConversionStatus.Success;
            ConversionReport = new PdfConversionReport(status, issues);
        }

        public void SaveDocument(Stream stream)
        {
            PdfA.Save(document, stream);
        }

        public void Dispose() => document.Dispose();
    }

    public sealed class PdfConversionReport
    {
        internal PdfConversionReport(PdfConversionStatus status, IList<PdfConversionIssue> issues)
        {
            ConversionStatus = status;
            Issues = issues;
        }

        public PdfConversionStatus ConversionStatus { get; }

        public IList<PdfConversionIssue> Issues { get; }
    }

    public sealed class PdfConversionIssue
    {
        internal PdfConversionIssue(PdfConversionIssueSeverity severity, string message)
        {
            Severity = severity;
            Message = message;
        }

        public PdfConversionIssueSeverity Severity { get; }

        public string Message { get; }
    }

    public enum PdfCompatibility { Pdf, PdfA3b }

    public enum PdfConversionStatus { Success, PartialSuccess, Failure }

    public enum PdfConversionIssueSeverity { Information, Warning, Error }

    public enum PdfZugferdVersion { Version23 }

    public enum PdfZugferdConformanceLevel { Minimum, BasicWL, Basic, EN16931, Extended, XRechnung }
}

namespace DevExpress.Pdf.Localization
{
    /// <summary>Texts of the conversion issues.</summary>
    public static class PdfCoreLocalizer
    {
        public static string GetString(PdfCoreStringId id) => id switch
        {
            PdfCoreStringId.FontNotSubstitutable => "A font is not embedded and no substitute font is available for it.",
            PdfCoreStringId.FontSubstituted => "The font '{0}' was not embedded; '{1}' was embedded in its place.",
            PdfCoreStringId.JavaScriptRemoved => "JavaScript actions were removed.",
            _ => id.ToString(),
        };
    }

    /// <summary>Issue text ids; FontNotSubstitutable carries the number the callers use (144).</summary>
    public enum PdfCoreStringId
    {
        FontSubstituted = 143,
        FontNotSubstitutable = 144,
        JavaScriptRemoved = 145,
    }
}
