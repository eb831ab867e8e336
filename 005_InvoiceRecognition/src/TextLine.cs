using System.Collections.Generic;
using System.Linq;

internal sealed class TextLine
{
    /// <summary>
    /// Gets the items.
    /// </summary>
    public required List<SearchHit> Items { get; init; }
    /// <summary>
    /// Gets the bounding rectangle.
    /// </summary>
    public required PdfParserLibrary.DocumentModel.Rect Bounds { get; init; }
    /// <summary>
    /// Gets the text contained by the <see cref="Items"/>.
    /// </summary>
    public string Text => JoinedText();

    public string JoinedText()
    {
        return string.Join(" ", Items.Select(q => q.Label));
    }
}
