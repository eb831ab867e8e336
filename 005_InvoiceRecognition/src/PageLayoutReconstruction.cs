/*
 * Data types for page layout reconstruction: ElementBase holds per-element state (bounds, opacity,
 * confidence, style, layer) that TextBlockGroup inherits, and SearchHit records one located label
 * on a page. ValuePair is a mutable pair of a column alignment and a value kind that compares by
 * value. PageTextData gathers document text properties and collections. TextBlockGroup holds lines
 * of items with one ValuePair per column and treats its first GetLeadingSkip() lines as header
 * rows, whose words JoinedRows joins per column.
 */
#nullable enable

using System.Runtime.CompilerServices;
using System.Text;
using PdfParserLibrary.DocumentModel;

internal abstract class ElementBase
{
    private ElementStyle? _style;
    private int _layer;
    /// <summary>
    /// Starts at 1 so a new element is fully opaque until SetOpacity changes it; no range is
    /// enforced on later values.
    /// </summary>
    private double _opacity = 1d;

    protected ElementBase()
    {
    }

    public Rect Bounds2 { get; set; }

    public double GetOpacity()
    {
        return _opacity;
    }

    public void SetOpacity(double value)
    {
        _opacity = value;
    }

    // how sure the layout reconstruction is of the element (1 = read as drawn)
    private double _confidence = 1d;

    public double GetConfidence() => _confidence;

    public void SetConfidence(double value) => _confidence = value;

    public ElementStyle? GetStyle()
    {
        return _style;
    }

    public void SetStyle(ElementStyle? value)
    {
        _style = value;
    }

    public int GetLayer()
    {
        return _layer;
    }

    public void SetLayer(int value)
    {
        _layer = value;
    }
}

/// <summary>
/// Every property is required and init-only, so a hit must be fully filled in an object initializer
/// and cannot change afterwards.
/// </summary>
internal sealed class SearchHit
{
    public required string Label { get; init; }

    public required Rect Area { get; init; }

    public required int PageIndex { get; init; }

    public required double Score { get; init; }
}

internal sealed class ValuePair : IEquatable<ValuePair>
{
    private ColumnAlignment _firstPart;
    private FieldValueKind _secondPart;

    public ValuePair(ColumnAlignment firstPart, FieldValueKind secondPart)
    {
        _firstPart = firstPart;
        _secondPart = secondPart;
    }

    /// <summary>
    /// Used only by Clone; it copies both parts, so later setter calls on the clone leave the
    /// original unchanged.
    /// </summary>
    private ValuePair(ValuePair original)
    {
        _firstPart = original._firstPart;
        _secondPart = original._secondPart;
    }

    private Type GetRuntimeType()
    {
        return typeof(ValuePair);
    }

    public ColumnAlignment GetFirstPart()
    {
        return _firstPart;
    }

    public void SetFirstPart(ColumnAlignment value)
    {
        _firstPart = value;
    }

    public FieldValueKind GetSecondPart()
    {
        return _secondPart;
    }

    public void SetSecondPart(FieldValueKind value)
    {
        _secondPart = value;
    }

    public override string ToString()
    {
        // The text is assembled from StringTable pieces, then PrintMembers appends both parts,
        // then a space and the closing brace.
        var builder = new StringBuilder(StringTable.Decode(-430485328));
        builder.Append(StringTable.Decode(-430503722));
        if (PrintMembers(builder))
        {
            builder.Append(' ');
        }

        builder.Append('}');
        return builder.ToString();
    }

    private bool PrintMembers(StringBuilder builder)
    {
        // Throws InsufficientExecutionStackException instead of overflowing the stack when
        // ToString runs deep in a call chain.
        RuntimeHelpers.EnsureSufficientExecutionStack();
        builder.Append(StringTable.Decode(-430485310));
        builder.Append(GetFirstPart().ToString());
        builder.Append(StringTable.Decode(-430485289));
        builder.Append(GetSecondPart().ToString());
        return true;
    }

    public static bool operator !=(ValuePair? left, ValuePair? right)
    {
        return !(left == right);
    }

    public static bool operator ==(ValuePair? left, ValuePair? right)
    {
        // Reference equality covers both-null and same-instance cases; a null left with a non-null
        // right gives false, and otherwise Equals decides.
        return (object?)left == right || (left is not null && left.Equals(right));
    }

    public override int GetHashCode()
    {
        // Mixes the type, first part and second part by multiply-and-add, matching the members
        // Equals compares; because setters change these parts, the hash changes too, so an
        // instance should not be mutated while it is a dictionary or set key.
        return (EqualityComparer<Type>.Default.GetHashCode(GetRuntimeType()) * -1521134295
                + EqualityComparer<ColumnAlignment>.Default.GetHashCode(_firstPart!)) * -1521134295
            + EqualityComparer<FieldValueKind>.Default.GetHashCode(_secondPart!);
    }

    public override bool Equals(object? obj)
    {
        return Equals(obj as ValuePair);
    }

    public bool Equals(ValuePair? other)
    {
        // Equal when same instance, or when the other is non-null, of the same type and both parts
        // match by their default comparers.
        return (object)this == other
            || (other is not null
                && GetRuntimeType() == other.GetRuntimeType()
                && EqualityComparer<ColumnAlignment>.Default.Equals(_firstPart, other._firstPart)
                && EqualityComparer<FieldValueKind>.Default.Equals(_secondPart, other._secondPart));
    }

    public ValuePair Clone()
    {
        return new ValuePair(this);
    }

    public void Deconstruct(out ColumnAlignment firstPart, out FieldValueKind secondPart)
    {
        firstPart = GetFirstPart();
        secondPart = GetSecondPart();
    }
}

internal sealed class PageTextData
{
    private string? _title;
    private string? _author;
    private string? _subject;
    private string? _keywords;
    private string? _creator;

    public string? GetTitle()
    {
        return _title;
    }

    public void SetTitle(string? value)
    {
        _title = value;
    }

    public string? GetAuthor()
    {
        return _author;
    }

    public void SetAuthor(string? value)
    {
        _author = value;
    }

    public string? GetSubject()
    {
        return _subject;
    }

    public void SetSubject(string? value)
    {
        _subject = value;
    }

    public string? GetKeywords()
    {
        return _keywords;
    }

    public void SetKeywords(string? value)
    {
        _keywords = value;
    }

    public string? GetCreator()
    {
        return _creator;
    }

    public void SetCreator(string? value)
    {
        _creator = value;
    }

    public ColumnList Destinations { get; } = new ColumnList();

    public List<Candidate> Candidates { get; } = new List<Candidate>();

    public List<LayoutNode> Annotations { get; } = new List<LayoutNode>();
}

internal sealed class TextBlockGroup : ElementBase
{
    private int _leadingSkip;
    private int _trailingSkip;
    private int _columnCount;
    private bool _compacted;
    private bool _hyphenated;
    private int _pageNumber;

    /// <summary>
    /// Header rows come first (GetLeadingSkip() of them), body rows next, and GetTrailingSkip()
    /// rows at the end.
    /// </summary>
    public required List<PageContent> Lines { get; init; }

    /// <summary>
    /// The number of pairs fixes the column count that JoinedRows and GetColumnText work with.
    /// </summary>
    public required List<ValuePair> Pairs { get; init; }

    public int GetLeadingSkip()
    {
        return _leadingSkip;
    }

    public void SetLeadingSkip(int value)
    {
        _leadingSkip = value;
    }

    public int GetTrailingSkip()
    {
        return _trailingSkip;
    }

    public void SetTrailingSkip(int value)
    {
        _trailingSkip = value;
    }

    /// <summary>
    /// Example: 10 lines, leading skip 2, trailing skip 1 gives 7 body lines; nothing clamps the
    /// result, so skips larger than Lines.Count give a negative count.
    /// </summary>
    public int GetBodyCount()
    {
        return Lines.Count - GetLeadingSkip() - GetTrailingSkip();
    }

    public int GetColumnCount()
    {
        return _columnCount;
    }

    public void SetColumnCount(int value)
    {
        _columnCount = value;
    }

    public IReadOnlyList<string>? Text { get; set; }

    public IReadOnlyList<string?> JoinedRows
    {
        get
        {
            // With no header rows, the stored Text is returned as is, or an array of Pairs.Count
            // nulls when Text is unset.
            if (GetLeadingSkip() == 0)
            {
                return Text ?? new string?[Pairs.Count];
            }

            var joined = new string?[Pairs.Count];
            for (var column = 0; column < Pairs.Count; column++)
            {
                // Example: header words "Unit\n" and "Price" in one column become "Unit" and
                // "Price", joined as "Unit Price"; a column with no words yields an empty string,
                // stored as null.
                var value = string.Join(' ', GetColumnWords(column).Select(static word => word.Replace('\n', ' ').Trim()));
                joined[column] = value.Length > 0 ? value : null;
            }

            return joined;
        }
    }

    /// <summary>
    /// Reads only the header rows; lines too short to have this column, ignored items and empty
    /// texts are skipped, and the query runs lazily on each enumeration.
    /// </summary>
    public IEnumerable<string> GetColumnWords(int column)
    {
        return Lines
            .Take(GetLeadingSkip())
            .Where(line => column < line.Items.Count && !line.Items[column].IsIgnored())
            .Select(line => line.Items[column].GetText())
            .Where(static word => word.Length > 0);
    }

    public string? GetColumnText(int column)
    {
        // An out-of-range column returns null instead of throwing; in-range columns go through
        // JoinedRows, which rebuilds its array on every call when header rows exist.
        if (column < 0 || column >= Pairs.Count)
        {
            return null;
        }

        return JoinedRows[column];
    }

    public string? GetLineLabel(int line)
    {
        // Needs at least one column, an in-range line index and a line with items; any failure
        // gives null.
        if (GetColumnCount() < 1 || line < 0 || line >= Lines.Count || Lines[line].Items.Count == 0)
        {
            return null;
        }

        // The label is the first item's text with newlines turned into spaces and outer whitespace
        // trimmed, so a whitespace-only item gives null.
        var label = Lines[line].Items[0].GetText().Replace('\n', ' ').Trim();
        if (label.Length <= 0)
        {
            return null;
        }

        return label;
    }

    public bool IsCompacted()
    {
        return _compacted;
    }

    public void SetCompacted(bool value)
    {
        _compacted = value;
    }

    public bool IsHyphenated()
    {
        return _hyphenated;
    }

    public void SetHyphenated(bool value)
    {
        _hyphenated = value;
    }

    public int GetPageNumber()
    {
        return _pageNumber;
    }

    public void SetPageNumber(int value)
    {
        _pageNumber = value;
    }

    /// <summary>
    /// Returns 0 whatever the group's state.
    /// </summary>
    public int GetReserved()
    {
        return 0;
    }
}
