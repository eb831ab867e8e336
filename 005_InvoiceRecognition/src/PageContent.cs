using System.Collections.Generic;
using PdfParserLibrary.DocumentModel;

internal sealed class PageContent
{
    private readonly Rect bounds;
    private readonly List<TextBlock> items;

    public PageContent()
    {
    }

    public required Rect Bounds
    {
        get
        {
            return bounds;
        }
        init
        {
            bounds = value;
        }
    }

    public required List<TextBlock> Items
    {
        get
        {
            return items;
        }
        init
        {
            items = value;
        }
    }

    /// <summary>
    /// True when the first cell of the row holds text.
    /// </summary>
    public bool StartsWithWord() => items.Count > 0 && !items[0].IsEmpty();

    /// <summary>
    /// The last cell of the row.
    /// </summary>
    public TextBlock LastCell() => items[items.Count - 1];
}
