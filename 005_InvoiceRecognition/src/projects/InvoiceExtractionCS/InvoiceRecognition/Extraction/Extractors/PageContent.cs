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
}
