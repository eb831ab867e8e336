/*
 * Carries the outcome of the envelope check for one file in a shape that Newtonsoft.Json can
 * serialize. The two computed properties are marked JsonIgnore and left out of the output. Status
 * is set in one of two ways: the NotApplicable and NotChecked factories set it directly, or
 * FinalizeStatus derives it from the error, warning and information counts. Fill in those counts
 * before calling FinalizeStatus, because it reads them only at the moment it runs. IsChecked is
 * true only for statuses that FinalizeStatus can assign.
 */
using Newtonsoft.Json;

namespace MelroLia
{
    /// What the PDF envelope check established about one file.
    public class PdfEnvelopeInfo
    {
        public PdfEnvelopeStatus Status { get; set; }

        public string Message { get; set; } = string.Empty;

        public bool Encrypted { get; set; }

        /// The version the PDF declares, formatted as 1.7 or 2.0.
        public string PdfVersion { get; set; } = string.Empty;

        /// The pdfaid:part and pdfaid:conformance declared in the XMP metadata.
        public string PdfAPart { get; set; } = string.Empty;

        /// The pdfaid:part and pdfaid:conformance declared in the XMP metadata.
        public string PdfAConformance { get; set; } = string.Empty;

        public bool HasXmp { get; set; }

        public bool HasExtensionSchema { get; set; }

        public string ExtensionSchemaUri { get; set; } = string.Empty;

        public string ExtensionSchemaPrefix { get; set; } = string.Empty;

        public string FxDocumentType { get; set; } = string.Empty;

        public string FxConformanceLevel { get; set; } = string.Empty;

        public string FxDocumentFileName { get; set; } = string.Empty;

        public string FxVersion { get; set; } = string.Empty;

        public bool HasFxValues { get; set; }

        public string EmbeddedFileName { get; set; } = string.Empty;

        public string EmbeddedRelationship { get; set; } = string.Empty;

        public string EmbeddedMimeType { get; set; } = string.Empty;

        public bool EmbeddedInCatalogAf { get; set; }

        public int EmbeddedFileCount { get; set; }

        public bool HasOutputIntent { get; set; }

        public string InfoXmpMismatch { get; set; } = string.Empty;

        public int FontCount { get; set; }

        public int EmbeddedFontCount { get; set; }

        public int AnnotationFontsNotEmbedded { get; set; }

        public int AnnotationFileCount { get; set; }

        public string AnnotationFilePages { get; set; } = string.Empty;

        public int PageCount { get; set; }

        public int PagesScanned { get; set; }

        public bool HasJavaScript { get; set; }

        public bool HasLaunchAction { get; set; }

        public bool HasXfa { get; set; }

        /// The check results behind the status.  
        public int ErrorCount { get; set; }

        /// The check results behind the status.  
        public int WarningCount { get; set; }

        /// The check results behind the status.  
        public int InformationCount { get; set; }

        /// <summary>
        /// True exactly for Ok, Warnings and Invalid, the three values FinalizeStatus assigns.
        /// Results built by NotApplicable or NotChecked give false.
        /// </summary>
        [JsonIgnore]
        public bool IsChecked => Status == PdfEnvelopeStatus.Ok || Status == PdfEnvelopeStatus.Warnings || Status == PdfEnvelopeStatus.Invalid;

        [JsonIgnore]
        public string PdfALabel
        {
            get
            {
                // A label is built only when a part is known. For example, part "2" with
                // conformance "b" gives "PDF/A-2b", and an empty conformance gives "PDF/A-2".
                if (!string.IsNullOrEmpty(PdfAPart))
                {
                    return "PDF/A-" + PdfAPart + PdfAConformance;
                }
                return string.Empty;
            }
        }

        public void FinalizeStatus()
        {
            // Errors take precedence, and information results alone also count as Warnings. So 1
            // error with 5 warnings gives Invalid, while 0 errors, 0 warnings and 1 information
            // give Warnings. Any earlier Status is overwritten.
            Status = ErrorCount > 0 ? PdfEnvelopeStatus.Invalid : WarningCount > 0 || InformationCount > 0 ? PdfEnvelopeStatus.Warnings : PdfEnvelopeStatus.Ok;
        }

        public static PdfEnvelopeInfo NotApplicable()
        {
            // Every other property keeps its default, so strings are empty, counts are zero and
            // flags are false.
            return new PdfEnvelopeInfo { Status = PdfEnvelopeStatus.NotApplicable };
        }

        public static PdfEnvelopeInfo NotChecked(string message)
        {
            // A null message is stored as empty, which keeps Message non-null like the other
            // string properties.
            return new PdfEnvelopeInfo { Status = PdfEnvelopeStatus.NotChecked, Message = message ?? string.Empty };
        }
    }
}
