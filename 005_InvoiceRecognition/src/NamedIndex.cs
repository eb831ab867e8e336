/// <summary>
/// Holds a name, a level and an optional page index, all changeable through setters, and compares
/// instances by value over those three fields. Equals, GetHashCode and the == and != operators all
/// use the same type check and field comparisons, so instances with equal fields hash alike. If an
/// instance serves as a key in a hash-based collection, its fields must not change while it is
/// stored. ToString builds its text through PrintMembers, Clone copies through the private
/// constructor, and Deconstruct supports tuple-style unpacking.
/// </summary>
internal sealed class NamedIndex : System.IEquatable<NamedIndex>
{
    public NamedIndex(string name, int level, int? pageIndex)
    {
        _name = name;
        _level = level;
        _pageIndex = pageIndex;
    }

    private string _name;

    private int _level;

    private int? _pageIndex;

    /// <summary>
    /// Field-by-field copy used only by Clone; the result is a separate instance that shares the
    /// same name string.
    /// </summary>
    private NamedIndex(NamedIndex original)
    {
        _name = original._name;
        _level = original._level;
        _pageIndex = original._pageIndex;
    }

    /// <summary>
    /// The class is sealed, so both sides always report the same type and this check never fails an
    /// equality test.
    /// </summary>
    private System.Type EqualityContract()
        => typeof(NamedIndex);

    public string GetName()
        => this._name;

    public void SetName(string value)
        => this._name = value;

    public int GetLevel()
        => _level;

    public void SetLevel(int value)
        => this._level = value;

    public int? GetPageIndex()
        => _pageIndex;

    public void SetPageIndex(int? value)
        => this._pageIndex = value;

    public override string ToString()
    {
        var builder = new System.Text.StringBuilder(StringTable.Decode(-430481971));
        builder.Append(StringTable.Decode(-430503722));
        // PrintMembers always returns true, so a space always precedes the closing brace.
        if (PrintMembers(builder))
        {
            builder.Append(' ');
        }

        builder.Append('}');

        return builder.ToString();
    }
    private bool PrintMembers(System.Text.StringBuilder builder)
    {
        System.Runtime.CompilerServices.RuntimeHelpers.EnsureSufficientExecutionStack();

        builder.Append(StringTable.Decode(-430485120));
        builder.Append(GetName());

        builder.Append(StringTable.Decode(-430485103));
        builder.Append(GetLevel().ToString());

        builder.Append(StringTable.Decode(-430485088));
        // A null page index prints as an empty string, leaving nothing after its label.
        builder.Append(GetPageIndex().ToString());

        return true;
    }

    public static bool operator ==(NamedIndex left, NamedIndex right)
        => left is null ? right is null : left.Equals(right);

    public static bool operator !=(NamedIndex left, NamedIndex right)
        => !(left == right);

    public override int GetHashCode()
    {
        int hash = EqualityContract().GetHashCode();
        // Each step multiplies the running hash and adds one field's hash, wrapping on overflow,
        // so field order changes the result.
        hash = unchecked(hash * (-1521134295) + global::System.Collections.Generic.EqualityComparer<string>.Default.GetHashCode(_name));
        hash = unchecked(hash * (-1521134295) + global::System.Collections.Generic.EqualityComparer<int>.Default.GetHashCode(_level));
        hash = unchecked(hash * (-1521134295) + global::System.Collections.Generic.EqualityComparer<int?>.Default.GetHashCode(_pageIndex));

        return hash;
    }

    public override bool Equals(object obj) => this.Equals(obj as NamedIndex);

    /// <summary>
    /// A null argument, or an object of another type passed through the override above, returns
    /// false.
    /// </summary>
    public bool Equals(NamedIndex other)
        => other is not null &&
            EqualityContract() == other.EqualityContract() &&
            global::System.Collections.Generic.EqualityComparer<string>.Default.Equals(_name, other._name) &&
            global::System.Collections.Generic.EqualityComparer<int>.Default.Equals(_level, other._level) &&
            global::System.Collections.Generic.EqualityComparer<int?>.Default.Equals(_pageIndex, other._pageIndex);

    public NamedIndex Clone()
        => new NamedIndex(this);

    public void Deconstruct(out string name, out int level, out int? pageIndex)
    {
        name = GetName();
        level = GetLevel();
        pageIndex = GetPageIndex();
    }
}
