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

    public List<TextLine> GetChildren() => Children;

    public Rect GetBounds() => Bounds;

    public void SetBounds(Rect value) => Bounds = value;

    public double GetRank() => Rank;

    public void SetRank(double value) => Rank = value;

    public double Left => Bounds.X;

    public double Top => Bounds.Y;

    public double Right => Bounds.Right;

    public double Bottom => Bounds.Bottom;

    public double Height => Bounds.Height;

    /// <summary>
    /// The lines (cells) of the region.
    /// </summary>
    public List<TextLine> Items => Children;

    /// <summary>
    /// The text of all lines, joined by blanks.
    /// </summary>
    public string Text => string.Join(" ", Children.Select(line => line.Text));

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
