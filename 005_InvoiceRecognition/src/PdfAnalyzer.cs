/*
 * Reads a page's text data from a path, sets the path as its title when none exists, and wraps it
 * in a PdfDocument.
 */
namespace InvoiceRecognition;

public sealed class PdfAnalyzer
{
    private readonly DocumentLoader _loader = new();

    public PdfDocument Analyze(string path)
    {
        var data = _loader.ReadPage(path);
        
        if (data.GetTitle() == null)
        {
            data.SetTitle(path);
        }

        return new PdfDocument(data);
    }
}
