using System.Collections.Generic;
using System.Linq;
using PdfParserLibrary.DocumentModel;

// Elements the layout reconstruction puts on a page (LayoutNode) besides tables, fields and captures.

/// <summary>How an element stands on the page apart from the body text.</summary>
internal enum ElementStyle
{
    Header,
    Footer
}

/// <summary>
/// A block of text lines. Members, Lines and Runs are the lines under the names its readers use;
/// Bounds is the element's box (Bounds2).
/// </summary>
internal class Paragraph : ElementBase
{
    public List<TextLine> Members { get; set; } = new();

    public List<TextLine> Lines { get => Members; set => Members = value; }

    public List<TextLine> Runs { get => Members; set => Members = value; }

    public Rect Bounds => Bounds2;

    public double Width => Bounds2.Width;

    /// <summary>Index of the text row the block starts in.</summary>
    public int RowIndex { get; init; }

    /// <summary>Baseline (bottom) of that row.</summary>
    public double RowBaseline { get; init; }

    /// <summary>Column most of its text stands in.</summary>
    public int DominantColumn { get; set; }

    /// <summary>Size most of its text has.</summary>
    public double DominantSize { get; set; }

    private double? _fontSize;

    /// <summary>Size most of its text has (the words' sizes weighted by their length), unless set.</summary>
    public double FontSize
    {
        get => _fontSize ?? Members.SelectMany(line => line.Items).GroupBy(hit => hit.Score)
            .MaxBy(group => group.Sum(hit => hit.Label.Length))?.Key ?? 0;
        set => _fontSize = value;
    }

    public string FontName { get; set; } = string.Empty;

    public string JoinedText() => string.Join("\n", Members.Select(line => line.JoinedText()));

    public string JoinText() => JoinedText();

    public string GetText() => JoinedText();
}

/// <summary>The lines of one row band of the page.</summary>
internal sealed class ElementGroup : Paragraph
{
}

/// <summary>A paragraph set apart by its type: level, emphasis (visible flag) and font.</summary>
internal class VisualElement : Paragraph
{
    private bool _visible;

    /// <summary>Heading level, 1 the highest.</summary>
    public int Level { get; set; }

    public List<SearchHit> Spans { get; set; } = new();

    public string Text { get; set; } = string.Empty;

    public double FontHeight { get => FontSize; set => FontSize = value; }

    public bool GetVisible() => _visible;

    public void SetVisible(bool value) => _visible = value;
}

internal sealed class Heading : VisualElement
{
}

/// <summary>One entry of a list: its marker and lines.</summary>
internal sealed class Fragment
{
    public string Marker { get; init; } = string.Empty;

    public List<TextLine> Members { get; init; } = new();

    public List<TextLine> Runs => Members;

    public string Key => Marker;

    public string Render() => string.Join(" ", Members.Select(line => line.JoinedText()));
}

/// <summary>A list of labelled entries under a caption.</summary>
internal class LabeledList : ElementBase
{
    public string? Label { get; init; }

    public List<TaggedEntry> Items { get; init; } = new();
}

/// <summary>Signatory and signature lines.</summary>
internal sealed class SignatureBlock : LabeledList
{
}

/// <summary>A list block of the page: its tagged entries (item lines with their positions), with an optional label.</summary>
internal sealed class TaggedEntryGroup : ElementBase
{
    public required List<TaggedEntry> Items { get; init; }

    public string? Label { get; init; }

    /// <summary>Widens the box by <paramref name="margin"/> above and below, so the lines touching its edges lie inside.</summary>
    public void AdjustVerticalBounds(double margin)
        => Bounds2 = new Rect(Bounds2.X, Bounds2.Y - margin, Bounds2.Width, Bounds2.Height + 2 * margin);
}

/// <summary>
/// Tables that run on over page breaks: the first table of a page continues the last table of the page before
/// when both have the same number of columns. Keyed by the table the run starts with.
/// </summary>
internal static class TableContinuations
{
    public static Dictionary<TextBlockGroup, List<TextBlockGroup>> Collect(PageTextData data)
    {
        var result = new Dictionary<TextBlockGroup, List<TextBlockGroup>>();
        TextBlockGroup? head = null, last = null;
        foreach (var node in data.Annotations)
        {
            var tables = node.GetElements().OfType<TextBlockGroup>().ToList();
            if (tables.Count == 0)
            {
                head = last = null;
                continue;
            }

            if (head != null && last != null && tables[0].GetColumnCount() > 0 && tables[0].GetColumnCount() == last.GetColumnCount())
            {
                if (!result.TryGetValue(head, out var parts)) result[head] = parts = [];
                parts.Add(tables[0]);
                if (tables.Count > 1) head = tables[^1];
            }
            else
            {
                head = tables[^1];
            }
            last = tables[^1];
        }
        return result;
    }

    /// <summary>The tables that continue another, which are written with the table they continue.</summary>
    public static HashSet<TextBlockGroup> FlattenPairs(Dictionary<TextBlockGroup, List<TextBlockGroup>> continuations)
        => continuations.Values.SelectMany(parts => parts).ToHashSet();
}
