using System.Collections.Generic;
using System.Linq;
using PdfParserLibrary.DocumentModel;

/// <summary>
/// A rectangular area of a page with its text lines and a rank.
/// </summary>
internal sealed class Region
{
    public List<TextLine> Children { get; } = new List<TextLine>();

    public Rect Bounds { get; set; }

    public double Rank { get; set; }

    /// <summary>
    /// All hits of all lines, ordered by their horizontal position.
    /// </summary>
    public List<SearchHit> GetSortedDescendants()
    {
        return Children
            .SelectMany(line => line.Items)
            .OrderBy(hit => hit.Area.X)
            .ToList();
    }
}
