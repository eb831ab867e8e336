/*
 * Distinguishes XML input, PDF input, and XML extracted from a PDF.
 */
namespace MelroLia
{
    public enum ProcessingMode
    {
        Xml,
        Pdf,
        PdfExtractedXml,
    }
}
