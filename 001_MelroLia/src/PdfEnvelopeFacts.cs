/*
 * Holds values read from one PDF in settable properties and lists. Nothing in the class enforces
 * consistency between its fields. Two members compute from the stored data: PdfVersionText formats
 * the version number, and FindEmbeddedFile searches EmbeddedFiles.
 */
using System.Collections.Generic;

namespace MelroLia
{
    /// The raw facts read from a PDF, from which the envelope check is made.
    public sealed class PdfEnvelopeFacts
    {
        /// The declared version times ten, e.g. 17 for 1.7; 0 when unknown.
        public int PdfVersion { get; set; }

        public bool IsEncrypted { get; set; }

        public string Xmp { get; set; } = string.Empty;

        public int CatalogAfCount { get; set; }

        public bool HasEmbeddedFilesNameTree { get; set; }

        public int OutputIntentCount { get; set; }

        public List<PdfEmbeddedFileFacts> EmbeddedFiles { get; } = new List<PdfEmbeddedFileFacts>();

        public bool HasJavaScript { get; set; }

        public bool HasLaunchAction { get; set; }

        public bool HasXfa { get; set; }

        public int FontCount { get; set; }

        public int EmbeddedFontCount { get; set; }

        public int AnnotationFontCount { get; set; }

        public int AnnotationEmbeddedFontCount { get; set; }

        public List<PdfEmbeddedFileFacts> AnnotationFiles { get; } = new List<PdfEmbeddedFileFacts>();

        public int PageCount { get; set; }

        public int PagesScanned { get; set; }

        public Dictionary<string, string> Info { get; } = new Dictionary<string, string>();

        public List<string> ReadErrors { get; } = new List<string>();

        public bool Failed { get; set; }

        public string PdfVersionText
        {
            get
            {
                if (PdfVersion > 0)
                {
                    // Integer division and remainder split the stored number, so 17 gives "1" +
                    // "." + "7" = "1.7" and 20 gives "2.0".
                    return (PdfVersion / 10).ToString() + "." + (PdfVersion % 10).ToString();
                }
                // Zero, the unknown case, and any negative value give an empty string instead of a
                // version.
                return string.Empty;
            }
        }

        public PdfEmbeddedFileFacts FindEmbeddedFile(string name)
        {
            // A null or empty name returns null at once, without asking any file to match.
            if (string.IsNullOrEmpty(name))
            {
                return null;
            }
            // Files are tried in list order, and the first one whose Matches accepts the name is
            // returned. Later matches are ignored, and null comes back when none match.
            foreach (PdfEmbeddedFileFacts file in EmbeddedFiles)
            {
                if (file.Matches(name))
                {
                    return file;
                }
            }
            return null;
        }
    }
}
