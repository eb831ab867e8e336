/*
 * Wraps page text data, showing its title as the source file path and counting pages by its
 * annotations.
 */
namespace InvoiceRecognition;

public sealed class PdfDocument
{
    private readonly PageTextData _data;

    internal PdfDocument(PageTextData data)
    {
        _data = data;
    }

    internal PageTextData GetDocument() => _data;

    public string? SourceFilePath
    {
        get => GetDocument().GetTitle();
        // Writes to the wrapped data's title, so it can replace the path that Analyze filled in.
        set => GetDocument().SetTitle(value);
    }

    public int PageCount => GetDocument().Annotations.Count;
}
